/*
 * Builds one column of the user-defined viewpoint header as a vertical stack of bordered cells: a
 * check box, the semester, the unit number, the unit name, then four rows that each pair a
 * full-score figure with an empty dark gray cell. The stack and check box are registered by name
 * in stkHeader's name scope. The check box's starting state comes from _lstColumnOnOffInfo. Each
 * call adds the column's width to chWidth and appends a matching ExcelDataColumn to ed.column, so
 * calls should run in the order the columns appear.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    public partial class ViewpointSpreadsheetUser : UserControl
    {
        /// <summary>
        /// UUC用列ヘッダーコントロール生成
        /// </summary>
        private StackPanel CreateHeaderControl(int count, Lorrelix.DBIO.ViewPointHeaderInfoForUserDefine wprint, 
                                               int fScoreChiH, int fScoreShiH, int fScoreIndH, int totalScoreH)
        {
            // The name uses the format "0##", which pads to at least three digits: count 5 gives
            // "stkOn005", 12 gives "stkOn012", and 1234 stays "stkOn1234".
            StackPanel stkv = new StackPanel();
            stkv.Name = "stkOn" + count.ToString("0##");
            stkv.Orientation = Orientation.Vertical;
            stkv.Margin = new Thickness(0);
            // WPF's RegisterName throws if the name is already in stkHeader's scope, so building
            // the same count twice without unregistering it first fails here.
            stkHeader.RegisterName(stkv.Name, stkv);

            CheckBox chk = new CheckBox();
            chk.Name = "chkOn" + count.ToString("0##");
            // This comparison only decides whether a saved state exists. The saved entry itself is
            // looked up by unit name, not by position. With 3 saved entries, count 4 gives 3 < 3,
            // which is false, so the new column starts checked. Count 2 takes the lookup instead.
            if (count - 1 < _lstColumnOnOffInfo.Count)
            {
                int num = JudgeSaveCheckBoxInfoNumber(wprint.UnitName);
                // IsChecked is assigned before the handlers are attached below, so restoring the
                // saved state does not raise chkOnXXX_Checked or chkOnXXX_Unchecked.
                chk.IsChecked = _lstColumnOnOffInfo[num].check;
            }
            else
            {
                chk.IsChecked = true;
            }
            // Removing each handler before adding it keeps it from being attached twice. On a
            // freshly created CheckBox the removal does nothing.
            chk.RemoveHandler(CheckBox.CheckedEvent, new RoutedEventHandler(chkOnXXX_Checked));
            chk.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(chkOnXXX_Checked));
            chk.RemoveHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(chkOnXXX_Unchecked));
            chk.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(chkOnXXX_Unchecked));
            chk.HorizontalAlignment = HorizontalAlignment.Center;
            chk.VerticalAlignment = VerticalAlignment.Center;
            // The check box goes into the same name scope as its stack, so both can be found later
            // by the shared three-digit suffix.
            stkHeader.RegisterName(chk.Name, chk);

            Border border1 = new Border();
            border1.BorderBrush = System.Windows.Media.Brushes.Black;
            // Only the top and right edges are drawn here. The top four cells share this pattern,
            // and only the name cell below adds a bottom edge.
            border1.BorderThickness = new Thickness(0, 1, 1, 0);
            border1.Height = 20;
            border1.Width = 70;
            border1.Child = chk;
            stkv.Children.Add(border1);

            // The semester and unit number are shown with ToString() and are also the strings
            // copied into the export row at the end.
            TextBlock txbStmNo = new TextBlock();
            txbStmNo.Text = wprint.Semester.ToString();
            txbStmNo.VerticalAlignment = VerticalAlignment.Center;
            txbStmNo.HorizontalAlignment = HorizontalAlignment.Center;
            txbStmNo.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            txbStmNo.FontSize = CST_FONT_SIZE1;
            Border border2 = new Border();
            border2.BorderBrush = System.Windows.Media.Brushes.Black;
            border2.BorderThickness = new Thickness(0, 1, 1, 0);
            border2.Height = 20;
            border2.Width = 70;
            border2.Child = txbStmNo;
            stkv.Children.Add(border2);

            TextBlock txbUnitNo = new TextBlock();
            txbUnitNo.Text = wprint.UnitNumber.ToString();
            txbUnitNo.VerticalAlignment = VerticalAlignment.Center;
            txbUnitNo.HorizontalAlignment = HorizontalAlignment.Center;
            txbUnitNo.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            txbUnitNo.FontSize = CST_FONT_SIZE1;
            Border border3 = new Border();
            border3.BorderBrush = System.Windows.Media.Brushes.Black;
            border3.BorderThickness = new Thickness(0, 1, 1, 0);
            border3.Height = 20;
            border3.Width = 70;
            border3.Child = txbUnitNo;
            stkv.Children.Add(border3);

            // Unlike the other text blocks, this one sets no FontFamily, so it uses whatever font
            // it inherits.
            TextBlock txbName = new TextBlock();
            txbName.Text = wprint.UnitName;
            txbName.TextAlignment = TextAlignment.Center;
            txbName.VerticalAlignment = VerticalAlignment.Center;
            txbName.HorizontalAlignment = HorizontalAlignment.Center;
            // Names of up to 10 characters use CST_FONT_SIZE4. Longer names switch to
            // CST_FONT_SIZE5 and get a tooltip carrying the full text. An 11-character name
            // therefore gets the tooltip.
            if (txbName.Text.Length <= 10)
            {
                txbName.FontSize = CST_FONT_SIZE4;
            }
            else
            {
                txbName.FontSize = CST_FONT_SIZE5;
                txbName.ToolTip = txbName.Text;
            }
            Border border4 = new Border();
            border4.BorderBrush = System.Windows.Media.Brushes.Black;
            // This thickness of (0,1,1,1) closes the name cell at the bottom. The score rows below
            // draw only right and bottom edges, so the line between them is not doubled.
            border4.BorderThickness = new Thickness(0, 1, 1, 1);
            border4.Height = CST_GRD_HEIGHT3;
            border4.Width = 70;
            border4.Child = txbName;
            stkv.Children.Add(border4);

            // The inner column widths must fill the outer border. The outer border7 is 70 wide
            // with a 1-pixel right edge, leaving 69 pixels, and 34 + 35 = 69. Changing one width
            // without the other leaves a gap or clips the gray cell.
            Grid grd = new Grid();
            ColumnDefinition[] ked = new ColumnDefinition[2];
            for (int index = 0; index < 2; index++)
            {
                ked[index] = new ColumnDefinition();
            }
            ked[0].Width = new GridLength(34);
            ked[1].Width = new GridLength(35);
            grd.ColumnDefinitions.Add(ked[0]);
            grd.ColumnDefinitions.Add(ked[1]);

            TextBlock txbFullChi = new TextBlock();
            txbFullChi.Text = fScoreChiH.ToString();
            txbFullChi.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            txbFullChi.FontSize = CST_FONT_SIZE1;
            txbFullChi.TextAlignment = TextAlignment.Right;
            txbFullChi.VerticalAlignment = VerticalAlignment.Center;
            txbFullChi.HorizontalAlignment = HorizontalAlignment.Center;
            txbFullChi.Width = CST_CHK_WIDTH2;
            Border border5 = new Border();
            // Only this row sets Grid.Row explicitly. In the other three rows the attached
            // property keeps its default of 0, which gives the same placement.
            border5.SetValue(Grid.ColumnProperty, 0);
            border5.SetValue(Grid.RowProperty, 0);
            border5.BorderBrush = System.Windows.Media.Brushes.Black;
            border5.BorderThickness = new Thickness(0, 0, 1, 1);
            border5.Height = 20;
            border5.Width = 34;
            border5.Child = txbFullChi;
            // The gray cell is a Label with empty content. That empty string is copied into
            // excelData.gray1, so the export carries a blank in the matching position.
            Label lblGrayChi = new Label();
            lblGrayChi.Content = "";
            lblGrayChi.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            lblGrayChi.FontSize = 9;
            lblGrayChi.Background = System.Windows.Media.Brushes.DarkGray;
            Border border6 = new Border();
            border6.SetValue(Grid.ColumnProperty, 1);
            border6.SetValue(Grid.RowProperty, 0);
            border6.BorderBrush = System.Windows.Media.Brushes.Black;
            border6.BorderThickness = new Thickness(0, 0, 1, 1);
            border6.Height = 20;
            border6.Width = 35;
            border6.Child = lblGrayChi;
            grd.Children.Add(border5);
            grd.Children.Add(border6);

            Border border7 = new Border();
            border7.BorderBrush = System.Windows.Media.Brushes.Black;
            border7.BorderThickness = new Thickness(0, 0, 1, 1);
            border7.Height = 20;
            border7.Width = 70;
            border7.Child = grd;
            stkv.Children.Add(border7);

            // This is the second score row, built the same way as the first from fScoreShiH, with
            // the same 34/35 split inside a 70-wide border.
            Grid grd2 = new Grid();
            ColumnDefinition[] ked2 = new ColumnDefinition[2];
            for (int index = 0; index < 2; index++)
            {
                ked2[index] = new ColumnDefinition();
            }
            ked2[0].Width = new GridLength(34);
            ked2[1].Width = new GridLength(35);
            grd2.ColumnDefinitions.Add(ked2[0]);
            grd2.ColumnDefinitions.Add(ked2[1]);

            TextBlock txbFullShi = new TextBlock();
            txbFullShi.Text = fScoreShiH.ToString();
            txbFullShi.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            txbFullShi.FontSize = CST_FONT_SIZE1;
            txbFullShi.TextAlignment = TextAlignment.Right;
            txbFullShi.VerticalAlignment = VerticalAlignment.Center;
            txbFullShi.HorizontalAlignment = HorizontalAlignment.Center;
            txbFullShi.Width = CST_CHK_WIDTH2;
            Border border8 = new Border();
            border8.SetValue(Grid.ColumnProperty, 0);
            border8.BorderBrush = System.Windows.Media.Brushes.Black;
            border8.BorderThickness = new Thickness(0, 0, 1, 1);
            border8.Height = 20;
            border8.Width = 34;
            border8.Child = txbFullShi;
            Label lblGrayShi = new Label();
            lblGrayShi.Content = "";
            lblGrayShi.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            lblGrayShi.FontSize = 9;
            lblGrayShi.Background = System.Windows.Media.Brushes.DarkGray;
            Border border9 = new Border();
            border9.SetValue(Grid.ColumnProperty, 1);
            border9.BorderBrush = System.Windows.Media.Brushes.Black;
            border9.BorderThickness = new Thickness(0, 0, 1, 1);
            border9.Height = 20;
            border9.Width = 35;
            border9.Child = lblGrayShi;
            grd2.Children.Add(border8);
            grd2.Children.Add(border9);

            Border border10 = new Border();
            border10.BorderBrush = System.Windows.Media.Brushes.Black;
            border10.BorderThickness = new Thickness(0, 0, 1, 1);
            border10.Height = 20;
            border10.Width = 70;
            border10.Child = grd2;
            stkv.Children.Add(border10);

            // This is the third score row, built from fScoreIndH with the identical cell layout.
            Grid grd3 = new Grid();
            ColumnDefinition[] ked3 = new ColumnDefinition[2];
            for (int index = 0; index < 2; index++)
            {
                ked3[index] = new ColumnDefinition();
            }
            ked3[0].Width = new GridLength(34);
            ked3[1].Width = new GridLength(35);
            grd3.ColumnDefinitions.Add(ked3[0]);
            grd3.ColumnDefinitions.Add(ked3[1]);

            TextBlock txbFullInd = new TextBlock();
            txbFullInd.Text = fScoreIndH.ToString();
            txbFullInd.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            txbFullInd.FontSize = CST_FONT_SIZE1;
            txbFullInd.TextAlignment = TextAlignment.Right;
            txbFullInd.VerticalAlignment = VerticalAlignment.Center;
            txbFullInd.HorizontalAlignment = HorizontalAlignment.Center;
            txbFullInd.Width = CST_CHK_WIDTH2;
            Border border11 = new Border();
            border11.SetValue(Grid.ColumnProperty, 0);
            border11.BorderBrush = System.Windows.Media.Brushes.Black;
            border11.BorderThickness = new Thickness(0, 0, 1, 1);
            border11.Height = 20;
            border11.Width = 34;
            border11.Child = txbFullInd;
            Label lblGrayInd = new Label();
            lblGrayInd.Content = "";
            lblGrayInd.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            lblGrayInd.FontSize = 9;
            lblGrayInd.Background = System.Windows.Media.Brushes.DarkGray;
            Border border12 = new Border();
            border12.SetValue(Grid.ColumnProperty, 1);
            border12.BorderBrush = System.Windows.Media.Brushes.Black;
            border12.BorderThickness = new Thickness(0, 0, 1, 1);
            border12.Height = 20;
            border12.Width = 35;
            border12.Child = lblGrayInd;
            grd3.Children.Add(border11);
            grd3.Children.Add(border12);

            Border border13 = new Border();
            border13.BorderBrush = System.Windows.Media.Brushes.Black;
            border13.BorderThickness = new Thickness(0, 0, 1, 1);
            border13.Height = 20;
            border13.Width = 70;
            border13.Child = grd3;
            stkv.Children.Add(border13);

            // This is the fourth score row, built from totalScoreH. It is the last child of the
            // stack.
            Grid grd4 = new Grid();
            ColumnDefinition[] ked4 = new ColumnDefinition[2];
            for (int index = 0; index < 2; index++)
            {
                ked4[index] = new ColumnDefinition();
            }
            ked4[0].Width = new GridLength(34);
            ked4[1].Width = new GridLength(35);
            grd4.ColumnDefinitions.Add(ked4[0]);
            grd4.ColumnDefinitions.Add(ked4[1]);

            TextBlock txbFullTotal = new TextBlock();
            txbFullTotal.Text = totalScoreH.ToString();
            txbFullTotal.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            txbFullTotal.FontSize = CST_FONT_SIZE1;
            txbFullTotal.TextAlignment = TextAlignment.Right;
            txbFullTotal.VerticalAlignment = VerticalAlignment.Center;
            txbFullTotal.HorizontalAlignment = HorizontalAlignment.Center;
            txbFullTotal.Width = CST_CHK_WIDTH2;
            Border border14 = new Border();
            border14.SetValue(Grid.ColumnProperty, 0);
            border14.BorderBrush = System.Windows.Media.Brushes.Black;
            border14.BorderThickness = new Thickness(0, 0, 1, 1);
            border14.Height = 20;
            border14.Width = 34;
            border14.Child = txbFullTotal;
            Label lblGrayTotal = new Label();
            lblGrayTotal.Content = "";
            lblGrayTotal.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            lblGrayTotal.FontSize = 9;
            lblGrayTotal.Background = System.Windows.Media.Brushes.DarkGray;
            Border border15 = new Border();
            border15.SetValue(Grid.ColumnProperty, 1);
            border15.BorderBrush = System.Windows.Media.Brushes.Black;
            border15.BorderThickness = new Thickness(0, 0, 1, 1);
            border15.Height = 20;
            border15.Width = 35;
            border15.Child = lblGrayTotal;
            grd4.Children.Add(border14);
            grd4.Children.Add(border15);

            Border border16 = new Border();
            border16.BorderBrush = System.Windows.Media.Brushes.Black;
            border16.BorderThickness = new Thickness(0, 0, 1, 1);
            border16.Height = 20;
            border16.Width = 70;
            border16.Child = grd4;
            stkv.Children.Add(border16);

            // Each header adds the check-box cell's width of 70 to the running total, so after
            // three calls chWidth has grown by 210. Every row uses that same width, so it stands
            // for the whole column.
            chWidth = chWidth + (int)border1.Width;

            ExcelDataColumn excelData = new ExcelDataColumn();
            // IsChecked is a nullable bool. Comparing it with true sends both false and null to
            // the empty-box symbol.
            if (chk.IsChecked == true)
            {
                // The export row records the check state as it is at creation time. Later toggles
                // of the check box do not change this entry from within this method.
                excelData.dArea = "☑";
            }
            else
            {
                excelData.dArea = "□";
            }
            // The export fields are read back from the controls just built rather than from the
            // parameters, so they match the displayed text exactly.
            excelData.semester = txbStmNo.Text;
            excelData.unit = txbUnitNo.Text;
            excelData.uName = txbName.Text; 
            excelData.full1 = txbFullChi.Text;
            // Each gray Content was set to an empty string, so ToString() yields an empty string
            // here.
            excelData.gray1 = lblGrayChi.Content.ToString();
            excelData.full2 = txbFullShi.Text;
            excelData.gray2 = lblGrayShi.Content.ToString();
            excelData.full3 = txbFullInd.Text;
            excelData.gray3 = lblGrayInd.Content.ToString();
            excelData.fullT = txbFullTotal.Text;
            excelData.gray4 = lblGrayTotal.Content.ToString();
            // The space and judge fields are fixed literals that are the same for every column.
            excelData.space = " ";
            excelData.judge = "判定";
            // Entries are appended in call order, so the order of ed.column follows the order in
            // which the headers are created.
            ed.column.Add(excelData);

            // The returned stack has no parent yet. Its name and the check box's name are already
            // registered in stkHeader's scope whether or not it is attached.
            return stkv;
        }
        
    }
}
