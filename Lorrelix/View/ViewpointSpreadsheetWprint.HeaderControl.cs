/*
 * Builds one header column of the viewpoint spreadsheet as a vertical StackPanel of bordered
 * cells, and records the same cell texts as an ExcelDataColumn appended to ed.column. The top cell
 * is a checkbox whose starting state is looked up in _lstColumnOnOffInfo by unit name, falling
 * back to checked, and whose Checked and Unchecked events go to chkOnXXX_Checked and
 * chkOnXXX_Unchecked. Below it come the semester, unit number and unit name cells, then four
 * three-column grid rows: a heading row and three score rows with the H value on the left, a gray
 * filler in the middle and the K value on the right. The panel and checkbox are registered by name
 * in stkHeader's name scope, and each call adds the column's checkbox width to the shared chWidth
 * total.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Lorrelix.DBIO;

namespace Lorrelix.View
{
    public partial class ViewpointSpreadsheetWprint : UserControl
    {
        /// <summary>
        /// ヘッダー用にStackPanelを作る
        /// </summary>
        private StackPanel CreateHeaderControl(int count, ViewPointHeaderInfoForSingakusya wprint, int fScoreChiH, int fScoreShiH, int totalScoreH, int fScoreChiK, int fScoreShiK, int totalScoreK) 
        {
            StackPanel stkBase = new StackPanel();
            // The format "000" zero-pads count to three digits, so count 7 gives "stkOn007" and
            // count 1234 gives "stkOn1234"; the checkbox below uses the same suffix, pairing the
            // two names.
            stkBase.Name = $"stkOn{count:000}";
            stkBase.Orientation = Orientation.Vertical;
            stkBase.Margin = new System.Windows.Thickness(0);
            // Registering lets other code reach the panel through the name scope by name;
            // NameScope rejects a name that is already registered there, so each count value can
            // be used only once per scope.
            this.stkHeader.RegisterName(stkBase.Name, stkBase);

            #region ヘッダー１行目
            CheckBox chkOn = new CheckBox();
            chkOn.Name = $"chkOn{count:000}";

            // count is treated as 1-based here: with count 3 and five saved entries, 2 < 5 and the
            // saved state is used; count 6 with five entries takes the default branch instead.
            if (count - 1 < _lstColumnOnOffInfo.Count)
            {
                // The saved entry is found by the unit name, not by position, so count only
                // decides whether a lookup happens; the returned order is used directly as the
                // list index.
                int order = JudgeSaveCheckBoxInfoNumber(wprint.UnitName);
                chkOn.IsChecked = _lstColumnOnOffInfo[order].check;
            }
            else
            {
                //チェックボックス初期値true
                chkOn.IsChecked = true;
            }

            /** 
            * チェックボックスの処理
            * 以前のイベントが残るため、一度外してから登録
            **/
            chkOn.RemoveHandler(CheckBox.CheckedEvent, new RoutedEventHandler(this.chkOnXXX_Checked));
            // IsChecked was already set above before any handler is attached, so the initial state
            // does not raise chkOnXXX_Checked or chkOnXXX_Unchecked; assigning it after these
            // lines would fire the handler for every newly built column.
            chkOn.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(this.chkOnXXX_Checked));
            chkOn.RemoveHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(this.chkOnXXX_Unchecked));
            chkOn.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(this.chkOnXXX_Unchecked));

            chkOn.HorizontalAlignment = HorizontalAlignment.Center;
            chkOn.VerticalAlignment = VerticalAlignment.Center;
            // The checkbox gets its own entry in the same name scope, so both "stkOnNNN" and
            // "chkOnNNN" must be free for this count.
            this.stkHeader.RegisterName(chkOn.Name, chkOn);

            Border borderOn1 = new Border();
            borderOn1.BorderBrush = System.Windows.Media.Brushes.Black;
            // Thickness is (left, top, right, bottom), so this cell draws only its top and right
            // edges.
            borderOn1.BorderThickness = new Thickness(0, 1, 1, 0);
            borderOn1.Height = 20;
            // Every single-cell row uses CST_CHK_WIDTH, which keeps the first four rows the same
            // width; this is also the width later added to chWidth.
            borderOn1.Width = CST_CHK_WIDTH;
            borderOn1.Child = chkOn;
            stkBase.Children.Add(borderOn1);
            #endregion

            #region ヘッダー2行目
            TextBlock t1 = new TextBlock();
            // Semester is shown through its default ToString, and the same text is copied to the
            // Excel column below.
            t1.Text = wprint.Semester.ToString();
            t1.VerticalAlignment = VerticalAlignment.Center;
            t1.HorizontalAlignment = HorizontalAlignment.Center;
            t1.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            t1.FontSize = CST_FONT_SIZE1;

            Border border1 = new Border();
            border1.BorderBrush = System.Windows.Media.Brushes.Black;
            border1.BorderThickness = new Thickness(0, 1, 1, 0);
            border1.Height = 20;
            border1.Width = CST_CHK_WIDTH;
            border1.Child = t1;
            stkBase.Children.Add(border1);
            #endregion

            #region ヘッダー3行目
            TextBlock t2 = new TextBlock();
            // The unit number gets the "回" suffix, so a UnitNumber of 5 shows as "5回".
            t2.Text = wprint.UnitNumber.ToString() + "回";
            t2.VerticalAlignment = VerticalAlignment.Center;
            t2.HorizontalAlignment = HorizontalAlignment.Center;
            t2.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            t2.FontSize = CST_FONT_SIZE1;

            Border border2 = new Border();
            border2.BorderBrush = System.Windows.Media.Brushes.Black;
            border2.BorderThickness = new Thickness(0, 1, 1, 0);
            border2.Height = 20;
            border2.Width = CST_CHK_WIDTH;
            border2.Child = t2;
            stkBase.Children.Add(border2);
            #endregion

            #region ヘッダー4行目
            TextBlock t3 = new TextBlock();
            t3.Text = wprint.UnitName;
            t3.TextAlignment = TextAlignment.Center;
            t3.VerticalAlignment = VerticalAlignment.Center;
            t3.HorizontalAlignment = HorizontalAlignment.Center;
            // Names of up to 10 characters use CST_FONT_SIZE4; a 12-character name takes the else
            // branch, gets the smaller CST_FONT_SIZE5 and a tooltip carrying the full text. Unlike
            // the other text cells, no font family is set here.
            if (t3.Text.Length <= 10)
            {
                t3.FontSize = CST_FONT_SIZE4;
            }
            else
            {
                t3.FontSize = CST_FONT_SIZE5;
                t3.ToolTip = t3.Text;
            }

            Border border3 = new Border();
            border3.BorderBrush = System.Windows.Media.Brushes.Black;
            // This is the only single-cell row that also draws a bottom edge, closing the upper
            // block before the grid rows, whose cells draw right and bottom edges only.
            border3.BorderThickness = new Thickness(0, 1, 1, 1);
            // The unit-name row uses CST_GRD_HEIGHT3 instead of the fixed 20 used by every other
            // row, leaving room for longer names.
            border3.Height = CST_GRD_HEIGHT3;
            border3.Width = CST_CHK_WIDTH;
            border3.Child = t3;
            stkBase.Children.Add(border3);
            #endregion

            #region ヘッダー5行目
            // Each grid row has a fixed 34-wide left column and two CST_GRD_WIDTH1 columns; rows 5
            // to 8 repeat this same layout so their cells line up vertically.
            Grid grid5 = new Grid();
            ColumnDefinition[] cLumn5 = new ColumnDefinition[3];
            cLumn5[0] = new ColumnDefinition();
            cLumn5[1] = new ColumnDefinition();
            cLumn5[2] = new ColumnDefinition();
            cLumn5[0].Width = new GridLength(34);
            cLumn5[1].Width = new GridLength(CST_GRD_WIDTH1);
            cLumn5[2].Width = new GridLength(CST_GRD_WIDTH1);
            grid5.ColumnDefinitions.Add(cLumn5[0]);
            grid5.ColumnDefinitions.Add(cLumn5[1]);
            grid5.ColumnDefinitions.Add(cLumn5[2]);

            Label label0 = new Label();
            // The heading row labels the left column with CST_HEADER_HYOUKAP and the right column
            // with CST_HEADER_KAKUNINP; the middle cell is a blank gray filler.
            label0.Content = CST_HEADER_HYOUKAP;
            label0.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            label0.FontSize = 9;

            Border borderEva1 = new Border();
            // The grid defines no rows, so everything sits in its single implicit row and Row 0 is
            // simply that row.
            borderEva1.SetValue(Grid.ColumnProperty, 0);
            borderEva1.SetValue(Grid.RowProperty, 0);
            borderEva1.BorderBrush = System.Windows.Media.Brushes.Black;
            borderEva1.BorderThickness = new Thickness(0, 0, 1, 1);
            borderEva1.Height = 20;
            borderEva1.Width = 34;
            borderEva1.Child = label0;



            // The empty gray label only fills the middle column; its empty content is still copied
            // into the Excel column as gray1.
            Label label1 = new Label();
            label1.Content = "";
            label1.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            label1.FontSize = 9;
            label1.Background = System.Windows.Media.Brushes.DarkGray;

            Border borderGray1 = new Border();
            borderGray1.SetValue(Grid.ColumnProperty, 1);
            borderGray1.SetValue(Grid.RowProperty, 0);
            borderGray1.BorderBrush = System.Windows.Media.Brushes.Black;
            borderGray1.BorderThickness = new Thickness(0, 0, 1, 1);
            borderGray1.Height = 20;
            borderGray1.Width = CST_GRD_WIDTH1;
            borderGray1.Child = label1;

            Label label3 = new Label();
            label3.Content = CST_HEADER_KAKUNINP; 
            label3.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            label3.FontSize = 9;

            Border borderVeri1 = new Border();
            borderVeri1.SetValue(Grid.ColumnProperty, 2);
            borderVeri1.SetValue(Grid.RowProperty, 0);
            borderVeri1.BorderBrush = System.Windows.Media.Brushes.Black;
            borderVeri1.BorderThickness = new Thickness(0, 0, 1, 1);
            borderVeri1.Height = 20;
            borderVeri1.Width = CST_GRD_WIDTH1;
            borderVeri1.Child = label3;

            grid5.Children.Add(borderEva1);
            grid5.Children.Add(borderGray1);
            grid5.Children.Add(borderVeri1);

            Border borderFull1 = new Border();
            borderFull1.BorderBrush = System.Windows.Media.Brushes.Black;
            borderFull1.BorderThickness = new Thickness(0, 0, 1, 1);
            borderFull1.Height = 20;
            // The outer border of each grid row is fixed at 104 regardless of the column widths
            // inside it.
            borderFull1.Width = 104d;
            borderFull1.Child = grid5;
            stkBase.Children.Add(borderFull1);
            #endregion

            #region ヘッダー6行目
            Grid grid6 = new Grid();
            ColumnDefinition[] cLumn6 = new ColumnDefinition[3];
            cLumn6[0] = new ColumnDefinition();
            cLumn6[1] = new ColumnDefinition();
            cLumn6[2] = new ColumnDefinition();
            cLumn6[0].Width = new GridLength(34);
            cLumn6[1].Width = new GridLength(CST_GRD_WIDTH1);
            cLumn6[2].Width = new GridLength(CST_GRD_WIDTH1);
            grid6.ColumnDefinitions.Add(cLumn6[0]);
            grid6.ColumnDefinitions.Add(cLumn6[1]);
            grid6.ColumnDefinitions.Add(cLumn6[2]);

            TextBlock t6E = new TextBlock();
            // The left value is converted as is, with no blank substitution, so an H score of -1
            // shows as "-1".
            t6E.Text = fScoreChiH.ToString(); 
            t6E.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            t6E.FontSize = CST_FONT_SIZE1;
            t6E.TextAlignment = TextAlignment.Right;
            t6E.VerticalAlignment = VerticalAlignment.Center;
            t6E.HorizontalAlignment = HorizontalAlignment.Center;
            // The fixed CST_CHK_WIDTH2 width combined with right alignment keeps numbers
            // right-aligned inside a box that is centered in the cell.
            t6E.Width = CST_CHK_WIDTH2; 

            Border border6E = new Border();
            border6E.SetValue(Grid.ColumnProperty, 0);
            border6E.BorderBrush = System.Windows.Media.Brushes.Black;
            border6E.BorderThickness = new Thickness(0, 0, 1, 1);
            border6E.Height = 20;
            border6E.Width = 34;
            border6E.Child = t6E;

            Label label6G = new Label();
            label6G.Content = "";
            label6G.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            label6G.FontSize = 9;
            label6G.Background = System.Windows.Media.Brushes.DarkGray;

            Border border6G = new Border();
            border6G.SetValue(Grid.ColumnProperty, 1);
            border6G.BorderBrush = System.Windows.Media.Brushes.Black;
            border6G.BorderThickness = new Thickness(0, 0, 1, 1);
            border6G.Height = 20;
            border6G.Width = CST_GRD_WIDTH1;
            border6G.Child = label6G;

            TextBlock t6V = new TextBlock();
            // -1 marks a missing K score and shows an empty cell: -1 gives "", while 0 gives "0".
            t6V.Text =fScoreChiK == -1 ? string.Empty : fScoreChiK.ToString();
            t6V.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            t6V.FontSize = CST_FONT_SIZE1;
            t6V.TextAlignment = TextAlignment.Right;
            t6V.VerticalAlignment = VerticalAlignment.Center;
            t6V.HorizontalAlignment = HorizontalAlignment.Center;
            t6V.Width = CST_CHK_WIDTH2;

            Border border6V = new Border();
            border6V.SetValue(Grid.ColumnProperty, 2);
            border6V.BorderBrush = System.Windows.Media.Brushes.Black;
            border6V.BorderThickness = new Thickness(0, 0, 1, 1);
            border6V.Height = 20;
            border6V.Width = CST_GRD_WIDTH1;
            border6V.Child = t6V;

            grid6.Children.Add(border6E);
            grid6.Children.Add(border6G);
            grid6.Children.Add(border6V);

            Border borderFull2 = new Border();
            borderFull2.BorderBrush = System.Windows.Media.Brushes.Black;
            borderFull2.BorderThickness = new Thickness(0, 0, 1, 1);
            borderFull2.Height = 20;
            borderFull2.Width = 104d;
            borderFull2.Child = grid6;
            stkBase.Children.Add(borderFull2);
            #endregion

            #region ヘッダー7行目
            Grid grid7 = new Grid();
            ColumnDefinition[] cLumn7 = new ColumnDefinition[3];
            cLumn7[0] = new ColumnDefinition();
            cLumn7[1] = new ColumnDefinition();
            cLumn7[2] = new ColumnDefinition();
            cLumn7[0].Width = new GridLength(34);
            cLumn7[1].Width = new GridLength(CST_GRD_WIDTH1);
            cLumn7[2].Width = new GridLength(CST_GRD_WIDTH1);
            grid7.ColumnDefinitions.Add(cLumn7[0]);
            grid7.ColumnDefinitions.Add(cLumn7[1]);
            grid7.ColumnDefinitions.Add(cLumn7[2]);

            TextBlock t7E = new TextBlock();
            // The second score row repeats the first one's layout, with fScoreShiH on the left.
            t7E.Text = fScoreShiH.ToString(); 
            t7E.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            t7E.FontSize = CST_FONT_SIZE1;
            t7E.TextAlignment = TextAlignment.Right;
            t7E.VerticalAlignment = VerticalAlignment.Center;
            t7E.HorizontalAlignment = HorizontalAlignment.Center;
            t7E.Width = CST_CHK_WIDTH2; 

            Border border7E = new Border();
            border7E.SetValue(Grid.ColumnProperty, 0);
            border7E.BorderBrush = System.Windows.Media.Brushes.Black;
            border7E.BorderThickness = new Thickness(0, 0, 1, 1);
            border7E.Height = 20;
            border7E.Width = 34;
            border7E.Child = t7E;

            Label label7G= new Label();
            label7G.Content = "";
            label7G.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            label7G.FontSize = 9;
            label7G.Background = System.Windows.Media.Brushes.DarkGray;

            Border border7G = new Border();
            border7G.SetValue(Grid.ColumnProperty, 1);
            border7G.BorderBrush = System.Windows.Media.Brushes.Black;
            border7G.BorderThickness = new Thickness(0, 0, 1, 1);
            border7G.Height = 20;
            border7G.Width = CST_GRD_WIDTH1;
            border7G.Child = label7G;

            TextBlock t7V = new TextBlock();
            // Same -1-to-blank rule as the row above, applied to fScoreShiK.
            t7V.Text =fScoreShiK == -1 ? string.Empty : fScoreShiK.ToString(); 
            t7V.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            t7V.FontSize = CST_FONT_SIZE1;
            t7V.TextAlignment = TextAlignment.Right;
            t7V.VerticalAlignment = VerticalAlignment.Center;
            t7V.HorizontalAlignment = HorizontalAlignment.Center;
            t7V.Width = CST_CHK_WIDTH2; 

            Border border7V = new Border();
            border7V.SetValue(Grid.ColumnProperty, 2);
            border7V.BorderBrush = System.Windows.Media.Brushes.Black;
            border7V.BorderThickness = new Thickness(0, 0, 1, 1);
            border7V.Height = 20;
            border7V.Width = CST_GRD_WIDTH1;
            border7V.Child = t7V;

            grid7.Children.Add(border7E);
            grid7.Children.Add(border7G);
            grid7.Children.Add(border7V);

            Border borderFull3 = new Border();
            borderFull3.BorderBrush = System.Windows.Media.Brushes.Black;
            borderFull3.BorderThickness = new Thickness(0, 0, 1, 1);
            borderFull3.Height = 20;
            borderFull3.Width = 104d;
            borderFull3.Child = grid7;
            stkBase.Children.Add(borderFull3);

            #endregion

            #region ヘッダー8行目
            Grid grid8 = new Grid();
            ColumnDefinition[] cLumn8 = new ColumnDefinition[3];
            cLumn8[0] = new ColumnDefinition();
            cLumn8[1] = new ColumnDefinition();
            cLumn8[2] = new ColumnDefinition();
            cLumn8[0].Width = new GridLength(34);
            cLumn8[1].Width = new GridLength(CST_GRD_WIDTH1);
            cLumn8[2].Width = new GridLength(CST_GRD_WIDTH1);
            grid8.ColumnDefinitions.Add(cLumn8[0]);
            grid8.ColumnDefinitions.Add(cLumn8[1]);
            grid8.ColumnDefinitions.Add(cLumn8[2]);

            TextBlock t8E = new TextBlock();
            // The third score row holds the totals; totalScoreH is shown as is, like the other H
            // values.
            t8E.Text = totalScoreH.ToString(); 
            t8E.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            t8E.FontSize = CST_FONT_SIZE1;
            t8E.TextAlignment = TextAlignment.Right;
            t8E.VerticalAlignment = VerticalAlignment.Center;
            t8E.HorizontalAlignment = HorizontalAlignment.Center;
            t8E.Width = CST_CHK_WIDTH2; 
            

            Border border8E = new Border();
            border8E.SetValue(Grid.ColumnProperty, 0);
            border8E.BorderBrush = System.Windows.Media.Brushes.Black;
            border8E.BorderThickness = new Thickness(0, 0, 1, 1);
            border8E.Height = 20;
            border8E.Width = 34;
            border8E.Child = t8E;

            Label label8G = new Label();
            label8G.Content = "";
            label8G.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            label8G.FontSize = 9;
            label8G.Background = System.Windows.Media.Brushes.DarkGray;

            Border border8G = new Border();
            border8G.SetValue(Grid.ColumnProperty, 1);
            border8G.BorderBrush = System.Windows.Media.Brushes.Black;
            border8G.BorderThickness = new Thickness(0, 0, 1, 1);
            border8G.Height = 20;
            border8G.Width = CST_GRD_WIDTH1;
            border8G.Child = label8G;

            TextBlock t8V = new TextBlock();
            // Same -1-to-blank rule, applied to totalScoreK.
            t8V.Text = totalScoreK == -1 ? string.Empty : totalScoreK.ToString();
            t8V.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            t8V.FontSize = CST_FONT_SIZE1;
            t8V.TextAlignment = TextAlignment.Right;
            t8V.VerticalAlignment = VerticalAlignment.Center;
            t8V.HorizontalAlignment = HorizontalAlignment.Center;
            t8V.Width = CST_CHK_WIDTH2;

            Border border8V = new Border();
            border8V.SetValue(Grid.ColumnProperty, 2);
            border8V.BorderBrush = System.Windows.Media.Brushes.Black;
            border8V.BorderThickness = new Thickness(0, 0, 1, 1);
            border8V.Height = 20;
            border8V.Width = CST_GRD_WIDTH1;
            border8V.Child = t8V;

            grid8.Children.Add(border8E);
            grid8.Children.Add(border8G);
            grid8.Children.Add(border8V);

            Border borderFull4 = new Border();
            borderFull4.BorderBrush = System.Windows.Media.Brushes.Black;
            borderFull4.BorderThickness = new Thickness(0, 0, 1, 1);
            borderFull4.Height = 20;
            borderFull4.Width = 104d;
            borderFull4.Child = grid8;
            stkBase.Children.Add(borderFull4);

            #endregion
            // Only the checkbox cell width is added, not the 104 used by the grid rows; the cast
            // truncates any fractional part of CST_CHK_WIDTH.
            chWidth += (int)borderOn1.Width;

            #region Excelに格納
            // The Excel column reads back the texts from the controls just built rather than from
            // the parameters, so the exported cells match what is shown, including blanks for -1 K
            // scores.
            ExcelDataColumn col = new ExcelDataColumn();
            // IsChecked is a nullable bool, so only true gives "☑", while false or null gives "□";
            // this is the state at build time, and this method does not update it later.
            col.dArea = chkOn.IsChecked == true ? "☑" : "□";
            col.semester = t1.Text;
            col.unit = t2.Text;
            // The full unit name is stored even when the on-screen cell shrinks its font and moves
            // the text into a tooltip.
            col.uName = t3.Text;
            col.eva1 = label0.Content.ToString();
            col.gray1 = label1.Content.ToString();
            col.veri1 = label3.Content.ToString();
            col.full1E = t6E.Text;
            col.gray2 = label6G.Content.ToString();
            col.full1V = t6V.Text;
            col.full2E = t7E.Text;
            col.gray3 = label7G.Content.ToString();
            col.full2V = t7V.Text;
            col.fullTE = t8E.Text;
            col.gray4 = label8G.Content.ToString();
            col.fullTV = t8V.Text;
            // These last three fields hold fixed heading texts that this method does not display
            // in the header.
            col.eva2 = CST_HEADER_HYOUKAP;
            col.judge = "判定";
            col.veri2 = CST_HEADER_KAKUNINP;
            // One column is appended per call, so the order of calls decides the order of the
            // Excel columns.
            ed.column.Add(col);
            #endregion

            // The panel is returned without being added to stkHeader here, even though its name is
            // already registered in stkHeader's name scope.
            return stkBase;
        }
    }
}
