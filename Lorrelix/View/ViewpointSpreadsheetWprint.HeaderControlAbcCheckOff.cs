/*
 * Builds one column of the viewpoint spreadsheet header for the ABC check-off layout, as a
 * vertical StackPanel of bordered cells. From top to bottom they hold an on/off checkbox, the
 * semester, the unit number, the unit name, an evaluation label row and three score rows. The
 * panel and checkbox get numbered names registered in stkHeader's namescope. The checkbox starts
 * from saved on/off info when some exists. The same shown values are also copied into an
 * ExcelDataColumn appended to ed.column, and the column width is added to chWidth, so each call
 * adds one column to both the on-screen header and the Excel-side records.
 */
using ClosedXML.Excel;
using Microsoft.Win32;
using Lorrelix.DBIO;
using System;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Resources;

namespace Lorrelix.View
{
    /// <summary>
    /// ViewpointSpreadsheetWprint.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewpointSpreadsheetWprint : UserControl
    {
        #region プライベートメソッド

        #region Header処理

        /// <summary>
        /// Returns a new panel on every call. count numbers the control names, wprint supplies the
        /// semester, unit number and unit name, and the three H scores fill the score rows.
        /// </summary>
        private StackPanel CreateHeaderControl_ABC_CHECK_OFF(int count, ViewPointHeaderInfoForSingakusya wprint,
            int fScoreChiH, int fScoreShiH, int totalScoreH, int fScoreChiK, int fScoreShiK, int totalScoreK)
        {
            StackPanel stkOn = new StackPanel();
            // The 0## format pads to at least three digits, so count 5 gives stkOn005 and count
            // 1234 gives stkOn1234.
            stkOn.Name = "stkOn" + count.ToString("0##");
            stkOn.Orientation = Orientation.Vertical;
            stkOn.Margin = new Thickness(0);
            // RegisterName throws if the name is already registered in stkHeader's namescope, so a
            // second call with the same count fails here unless the earlier name was unregistered.
            this.stkHeader.RegisterName(stkOn.Name, stkOn);

            CheckBox chkOn = new CheckBox();
            chkOn.Name = "chkOn" + count.ToString("0##");
            // Saved state is looked up only when count-1 is below the saved list's length. The
            // index into the list comes from the unit name through JudgeSaveCheckBoxInfoNumber,
            // not from count.
            if (count - 1 < _lstColumnOnOffInfo.Count)
            {
                int chkInfoNum = JudgeSaveCheckBoxInfoNumber(wprint.UnitName);
                chkOn.IsChecked = _lstColumnOnOffInfo[chkInfoNum].check;
            }
            else
            {
                // A column past the end of the saved list starts checked.
                chkOn.IsChecked = true;
            }
            // IsChecked is set above before any handler is attached, so the initial state raises
            // neither chkOnXXX_Checked nor chkOnXXX_Unchecked. Removing before adding matches by
            // method and target, which leaves at most one subscription of each handler.
            chkOn.RemoveHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(chkOnXXX_Checked));
            chkOn.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(chkOnXXX_Checked));
            chkOn.RemoveHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(chkOnXXX_Unchecked));
            chkOn.AddHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(chkOnXXX_Unchecked));
            chkOn.HorizontalAlignment = HorizontalAlignment.Center;
            chkOn.VerticalAlignment = VerticalAlignment.Center;
            this.stkHeader.RegisterName(chkOn.Name, chkOn);

            Border border3 = new Border();
            border3.BorderBrush = Brushes.Black;
            border3.BorderThickness = new Thickness(0, 1, 1, 0);
            border3.Height = 20;
            border3.Width = CST_GRD_WIDTH1;
            border3.Child = chkOn;
            stkOn.Children.Add(border3);

            TextBlock txtBlock9On = new TextBlock();
            txtBlock9On.Text = wprint.Semester.ToString();
            txtBlock9On.VerticalAlignment = VerticalAlignment.Center;
            txtBlock9On.HorizontalAlignment = HorizontalAlignment.Center;
            txtBlock9On.FontFamily = new FontFamily(CST_FONT_MS);
            txtBlock9On.FontSize = CST_FONT_SIZE1;
            Border border7 = new Border();
            border7.BorderBrush = Brushes.Black;
            border7.BorderThickness = new Thickness(0, 1, 1, 0);
            border7.Height = 20;
            border7.Width = CST_GRD_WIDTH1;
            border7.Child = txtBlock9On;
            stkOn.Children.Add(border7);

            TextBlock txtBlock11 = new TextBlock();
            // The unit number gets the 回 suffix, so 3 shows as 3回, and this exact text is later
            // copied into the Excel record.
            txtBlock11.Text = wprint.UnitNumber.ToString() + "回";
            txtBlock11.VerticalAlignment = VerticalAlignment.Center;
            txtBlock11.HorizontalAlignment = HorizontalAlignment.Center;
            txtBlock11.FontFamily = new FontFamily(CST_FONT_MS);
            txtBlock11.FontSize = CST_FONT_SIZE1;
            Border border8 = new Border();
            border8.BorderBrush = Brushes.Black;
            border8.BorderThickness = new Thickness(0, 1, 1, 0);
            border8.Height = 20;
            border8.Width = CST_GRD_WIDTH1;
            border8.Child = txtBlock11;
            stkOn.Children.Add(border8);

            TextBlock txtBlock13 = new TextBlock();
            txtBlock13.Text = wprint.UnitName;
            txtBlock13.TextAlignment = TextAlignment.Center;
            txtBlock13.VerticalAlignment = VerticalAlignment.Center;
            txtBlock13.HorizontalAlignment = HorizontalAlignment.Center;
            // Names of up to 10 characters use CST_FONT_SIZE4. A longer name, for example one of
            // 12 characters, switches to CST_FONT_SIZE5 and also shows its full text in a tooltip.
            if (txtBlock13.Text.Length <= 10)
            {
                txtBlock13.FontSize = CST_FONT_SIZE4;
            }
            else
            {
                txtBlock13.FontSize = CST_FONT_SIZE5;
                txtBlock13.ToolTip = txtBlock13.Text;
            }
            Border border13 = new Border();
            border13.BorderBrush = Brushes.Black;
            // This is the only cell in the upper block with a bottom edge, which closes that block
            // under the unit name. Unlike the 20-high rows, its height is CST_GRD_HEIGHT3.
            border13.BorderThickness = new Thickness(0, 1, 1, 1);
            border13.Height = CST_GRD_HEIGHT3;
            border13.Width = CST_GRD_WIDTH1;
            border13.Child = txtBlock13;
            stkOn.Children.Add(border13);

            // Each of the next four rows puts its content in a Grid with a single 34-wide column,
            // placed inside a border CST_GRD_WIDTH1 wide.
            Grid grd = new Grid();
            ColumnDefinition[] columnDef = new ColumnDefinition[3];
            columnDef[0] = new ColumnDefinition();
            columnDef[0].Width = new GridLength(34);
            grd.ColumnDefinitions.Add(columnDef[0]);
            //ラベル部分
            #region 評価Pラベル
            Label lbl7 = new Label();
            lbl7.Content = CST_HEADER_HYOUKAP;
            lbl7.FontFamily = new FontFamily(CST_FONT_MS);
            // The label uses a literal font size of 9 instead of one of the size constants.
            lbl7.FontSize = 9;
            Border border23 = new Border();
            border23.SetValue(Grid.ColumnProperty, 0);
            border23.SetValue(Grid.RowProperty, 0);
            border23.BorderBrush = Brushes.Black;
            border23.BorderThickness = new Thickness(0, 0, 1, 1);
            border23.Height = 20;
            border23.Width = 34;
            border23.Child = lbl7;
            grd.Children.Add(border23);
            #endregion
            Border border9 = new Border();
            border9.BorderBrush = Brushes.Black;
            border9.BorderThickness = new Thickness(0, 0, 1, 1);
            border9.Height = 20;
            border9.Width = CST_GRD_WIDTH1;
            border9.Child = grd;
            stkOn.Children.Add(border9);

            Grid grd2 = new Grid();
            ColumnDefinition[] columnDef2 = new ColumnDefinition[3];
            columnDef2[0] = new ColumnDefinition();
            columnDef2[0].Width = new GridLength(34);
            grd2.ColumnDefinitions.Add(columnDef2[0]);
            //前期部分
            #region 前期合計
            TextBlock txt1 = new TextBlock();
            // The score text is right-aligned within a CST_CHK_WIDTH2-wide block, and that block
            // is centered in the 34-wide cell.
            txt1.Text = fScoreChiH.ToString();
            txt1.FontFamily = new FontFamily(CST_FONT_MS);
            txt1.FontSize = CST_FONT_SIZE1;
            txt1.TextAlignment = TextAlignment.Right;
            txt1.VerticalAlignment = VerticalAlignment.Center;
            txt1.HorizontalAlignment = HorizontalAlignment.Center;
            txt1.Width = CST_CHK_WIDTH2;
            Border border33 = new Border();
            border33.SetValue(Grid.ColumnProperty, 0);
            border33.BorderBrush = Brushes.Black;
            border33.BorderThickness = new Thickness(0, 0, 1, 1);
            border33.Height = 20;
            border33.Width = 34;
            border33.Child = txt1;
            grd2.Children.Add(border33);
            #endregion
            Border border10 = new Border();
            border10.BorderBrush = Brushes.Black;
            border10.BorderThickness = new Thickness(0, 0, 1, 1);
            border10.Height = 20;
            border10.Width = CST_GRD_WIDTH1;
            border10.Child = grd2;
            stkOn.Children.Add(border10);

            Grid grd3 = new Grid();
            ColumnDefinition[] columnDef3 = new ColumnDefinition[3];
            columnDef3[0] = new ColumnDefinition();
            columnDef3[0].Width = new GridLength(34);
            grd3.ColumnDefinitions.Add(columnDef3[0]);
            //後期部分
            #region 後期合計
            TextBlock txt2 = new TextBlock();
            // The second score row has the same layout as the first and shows fScoreShiH.
            txt2.Text = fScoreShiH.ToString();
            txt2.FontFamily = new FontFamily(CST_FONT_MS);
            txt2.FontSize = CST_FONT_SIZE1;
            txt2.TextAlignment = TextAlignment.Right;
            txt2.VerticalAlignment = VerticalAlignment.Center;
            txt2.HorizontalAlignment = HorizontalAlignment.Center;
            txt2.Width = CST_CHK_WIDTH2;
            Border border43 = new Border();
            border43.SetValue(Grid.ColumnProperty, 0);
            border43.BorderBrush = Brushes.Black;
            border43.BorderThickness = new Thickness(0, 0, 1, 1);
            border43.Height = 20;
            border43.Width = 34;
            border43.Child = txt2;
            grd3.Children.Add(border43);
            #endregion
            Border border11 = new Border();
            border11.BorderBrush = Brushes.Black;
            border11.BorderThickness = new Thickness(0, 0, 1, 1);
            border11.Height = 20;
            border11.Width = CST_GRD_WIDTH1;
            border11.Child = grd3;
            stkOn.Children.Add(border11);

            Grid grd4 = new Grid();
            ColumnDefinition[] columnDef4 = new ColumnDefinition[3];
            columnDef4[0] = new ColumnDefinition();
            columnDef4[0].Width = new GridLength(34);
            grd4.ColumnDefinitions.Add(columnDef4[0]);
            //合計部分
            #region 合計
            TextBlock txt3 = new TextBlock();
            // totalScoreH is shown as passed in; it is not computed here from the two scores
            // above.
            txt3.Text = totalScoreH.ToString();
            txt3.FontFamily = new FontFamily(CST_FONT_MS);
            txt3.FontSize = CST_FONT_SIZE1;
            txt3.TextAlignment = TextAlignment.Right;
            txt3.VerticalAlignment = VerticalAlignment.Center;
            txt3.HorizontalAlignment = HorizontalAlignment.Center;
            txt3.Width = CST_CHK_WIDTH2;
            Border border53 = new Border();
            border53.SetValue(Grid.ColumnProperty, 0);
            border53.BorderBrush = Brushes.Black;
            border53.BorderThickness = new Thickness(0, 0, 1, 1);
            border53.Height = 20;
            border53.Width = 34;
            border53.Child = txt3;
            grd4.Children.Add(border53);
            #endregion
            Border border12 = new Border();
            border12.BorderBrush = Brushes.Black;
            border12.BorderThickness = new Thickness(0, 0, 1, 1);
            border12.Height = 20;
            border12.Width = CST_GRD_WIDTH1;
            border12.Child = grd4;
            stkOn.Children.Add(border12);

            #region EXCEL用作成
            // chWidth grows by border3's width, CST_GRD_WIDTH1, on each call, so it keeps a
            // running total across the columns built.
            chWidth = chWidth + (int)border3.Width;
            ExcelDataColumn column = new ExcelDataColumn();
            // Only an explicit true gives ☑; both false and a null indeterminate state give □. The
            // checkbox state is read once, at creation.
            if (chkOn.IsChecked == true)
            {
                column.dArea = "☑";
            }
            else
            {
                column.dArea = "□";
            }
            // The text is read back from the built controls, so the record matches what the header
            // shows, including the 回 suffix.
            column.semester = txtBlock9On.Text;
            column.unit = txtBlock11.Text;
            column.uName = txtBlock13.Text;
            column.eva1 = lbl7.Content.ToString();
            // The gray, veri and V fields stay empty in this layout; only the E score fields get
            // values.
            column.gray1 = string.Empty;
            column.veri1 = string.Empty;
            column.full1E = txt1.Text;
            column.gray2 = string.Empty;
            column.full1V = string.Empty;
            column.full2E = txt2.Text;
            column.gray3 = string.Empty;
            column.full2V = string.Empty;
            column.fullTE = txt3.Text;
            column.gray4 = string.Empty;
            column.fullTV = string.Empty;
            // eva2 and veri2 come straight from constants and judge is fixed text, not read from
            // any control.
            column.eva2 = CST_HEADER_HYOUKAP;
            column.judge = "判定";
            column.veri2 = CST_HEADER_KAKUNINP;
            // Records are appended in call order, so their order follows the order in which header
            // columns are built.
            ed.column.Add(column);
            #endregion
            // The names of stkOn and chkOn are already registered; the caller places the returned
            // panel.
            return stkOn;
        }

        #endregion


        #endregion

    }
}
