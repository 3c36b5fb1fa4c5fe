/*
 * Builds one column of a header for a score sheet and records the same texts for a spreadsheet
 * export. The column is a vertical StackPanel of black-edged cells: a checkbox, the semester, the
 * unit number, the unit name, a three-cell sub-header, and three rows of three score cells. The
 * panel and its checkbox are registered by name in stkHeader's name scope, and the checkbox starts
 * from the saved on/off list when that list is long enough. Each call also widens chWidth and
 * appends one ExcelDataColumn to ed.column. The caller must place the returned panel itself.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Media;
using Lorrelix.DBIO;
using Reactive.Bindings;
using System.Reactive.Linq;
using Newtonsoft.Json;
using NetOffice.ExcelApi;
using System.Text.Json;
using Reactive.Bindings.Extensions;
using System.Windows.Xps.Packaging;
using System.Windows.Annotations;
using ClosedXML.Excel;
using FenteRix;
using FontAwesome.WPF;
using Border = System.Windows.Controls.Border;
using CheckBox = System.Windows.Controls.CheckBox;
using Label = System.Windows.Controls.Label;

namespace Lorrelix.View
{
    /// <summary>
    /// ViewpointSpreadsheetGakusyuu.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewpointSpreadsheetGakusyuu : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// count numbers the column and goes into the control names. wprint supplies the semester,
        /// unit number and unit name. The nine ints fill a 3x3 grid: the Chi row is fScoreChiS,
        /// fScoreChiB, totalTotalChi; the Shi row is fScoreShiS, fScoreShiB, totalTotalShi; the
        /// last row is totalScoreS, totalScoreB, TotalTotalChiShi. In the second and third cells of
        /// each row, -1 means "show nothing".
        /// </summary>
        private StackPanel CreateHeaderControl_ABC_OFF(int count, DBIO.ViewPointHeaderInfoForSingakusya wprint, int fScoreChiS, int fScoreShiS, int totalScoreS,
            int fScoreChiB, int fScoreShiB, int totalScoreB, int totalTotalChi, int totalTotalShi, int TotalTotalChiShi)
        {
            System.Windows.Controls.StackPanel newStack = new StackPanel();
            // In the custom format "0##" the leftmost 0 fixes three digits, so count 7 gives
            // "stkOn007", 42 gives "stkOn042" and 1234 gives "stkOn1234".
            newStack.Name = "stkOn" + count.ToString("0##");
            newStack.Orientation = System.Windows.Controls.Orientation.Vertical;
            newStack.Margin = new Thickness(0);
            // RegisterName only adds the name to stkHeader's scope so the panel can be found by
            // name later; it does not add the panel to the visual tree. WPF throws if the name is
            // already registered in that scope, so each count must be unique unless earlier names
            // were unregistered first.
            stkHeader.RegisterName(newStack.Name, newStack);

            CheckBox newCheckBox = new CheckBox();
            // Uses the same three-digit padding as the panel, so column 7's checkbox is
            // "chkOn007".
            newCheckBox.Name = "chkOn" + count.ToString("0##");
            // The saved on/off list is used only when it has an entry at position count-1. For
            // example, with 5 saved entries, columns 1 to 5 take the saved state and column 6
            // falls to the default.
            if (count - 1 < _lstColumnOnOffInfo.Count)
            {
                // The list is indexed by the number JudgeSaveCheckBoxInfoNumber gives for the unit
                // name, not by count-1. So the saved state follows the unit name rather than the
                // column position.
                int chkInfoNum = JudgeSaveCheckBoxInfoNumber(wprint.UnitName);
                newCheckBox.IsChecked = _lstColumnOnOffInfo[chkInfoNum].check;
            }
            else
            {
                // Columns beyond the saved list start checked.
                newCheckBox.IsChecked = true;
            }
            // Each handler is removed before it is added, so the checkbox holds exactly one
            // registration per event. On a freshly created checkbox the removal finds nothing and
            // has no effect.
            newCheckBox.RemoveHandler(CheckBox.CheckedEvent, new RoutedEventHandler(chkOnXXX_Checked));
            newCheckBox.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(chkOnXXX_Checked));
            newCheckBox.RemoveHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(chkOnXXX_Unchecked));
            newCheckBox.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(chkOnXXX_Unchecked));
            newCheckBox.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            newCheckBox.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            // The checkbox is registered separately from its panel, so both names are reserved in
            // stkHeader's scope by this call.
            stkHeader.RegisterName(newCheckBox.Name, newCheckBox);

            Border newBorderChk = new Border();
            newBorderChk.BorderBrush = System.Windows.Media.Brushes.Black;
            // The top and right edges are drawn and the left edge is not. The neighbouring
            // column's right edge or the surrounding layout supplies the line on the left.
            newBorderChk.BorderThickness = new Thickness(0, 1, 1, 0);
            newBorderChk.Height = 20;
            newBorderChk.Width = 104;/////////////////2019.09.04
            // 105 matches every other row of this column and is the value added to chWidth at the
            // end.
            newBorderChk.Width = 105;/////////////////2019.09.04
            newBorderChk.Child = newCheckBox;
            newStack.Children.Add(newBorderChk);

            TextBlock newHeaderSemester = new TextBlock();
            newHeaderSemester.Text = wprint.Semester.ToString();
            newHeaderSemester.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            newHeaderSemester.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            newHeaderSemester.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            newHeaderSemester.FontSize = CST_FONT_SIZE1;
            Border newBorderSemester = new Border();
            newBorderSemester.BorderBrush = System.Windows.Media.Brushes.Black;
            newBorderSemester.BorderThickness = new Thickness(0, 1, 1, 0);
            newBorderSemester.Height = 20;
            newBorderSemester.Width = 105;/////////////////2019.09.04
            newBorderSemester.Child = newHeaderSemester;
            newStack.Children.Add(newBorderSemester);

            TextBlock newHeaderUnitNum = new TextBlock();
            // The unit number gets the literal "回" appended, so 3 shows as "3回". The same text is
            // copied into the export record.
            newHeaderUnitNum.Text = wprint.UnitNumber.ToString() + "回";
            newHeaderUnitNum.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            newHeaderUnitNum.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            newHeaderUnitNum.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            newHeaderUnitNum.FontSize = CST_FONT_SIZE1;
            Border newBorderUnitNum = new Border();
            newBorderUnitNum.BorderBrush = System.Windows.Media.Brushes.Black;
            newBorderUnitNum.BorderThickness = new Thickness(0, 1, 1, 0);
            newBorderUnitNum.Height = 20;
            newBorderUnitNum.Width = 105;/////////////////2019.09.04
            newBorderUnitNum.Child = newHeaderUnitNum;
            newStack.Children.Add(newBorderUnitNum);

            TextBlock newHeaderTitle = new TextBlock();
            newHeaderTitle.Text = wprint.UnitName;
            newHeaderTitle.TextAlignment = System.Windows.TextAlignment.Center;
            newHeaderTitle.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            newHeaderTitle.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            // A name of up to 13 characters uses CST_FONT_SIZE4. A longer one switches to
            // CST_FONT_SIZE5 and gets a tooltip. For example, a 14-character name is drawn in the
            // other size, and its full text is also shown on hover.
            if (newHeaderTitle.Text.Length <= 13)
            {
                newHeaderTitle.FontSize = CST_FONT_SIZE4;
            }
            else
            {
                newHeaderTitle.FontSize = CST_FONT_SIZE5;
                newHeaderTitle.ToolTip = newHeaderTitle.Text;
            }
            Border newBorderTitle = new Border();
            newBorderTitle.BorderBrush = System.Windows.Media.Brushes.Black;
            // This row also draws its bottom edge. The rows below set no top edge, so this line
            // separates the title block from the score grid.
            newBorderTitle.BorderThickness = new Thickness(0, 1, 1, 1);
            // The title row is the only row whose height comes from CST_GRD_HEIGHT3; every other
            // row is fixed at 20.
            newBorderTitle.Height = CST_GRD_HEIGHT3;
            newBorderTitle.Width = 105;
            newBorderTitle.Child = newHeaderTitle;
            newStack.Children.Add(newBorderTitle);

            // The three-column layout (34, then CST_GRD_WIDTH1 twice) is rebuilt identically for
            // newGrid2, newGrid3 and newGrid4, so the cells line up vertically. Changing one
            // grid's widths without the others would misalign the columns.
            Grid newGrid1 = new Grid();
            ColumnDefinition def1x = new ColumnDefinition();
            ColumnDefinition def2x = new ColumnDefinition();
            ColumnDefinition def3x = new ColumnDefinition();
            def1x.Width = new GridLength(34);
            def2x.Width = new GridLength(CST_GRD_WIDTH1);
            def3x.Width = new GridLength(CST_GRD_WIDTH1);
            newGrid1.ColumnDefinitions.Add(def1x);
            newGrid1.ColumnDefinitions.Add(def2x);
            newGrid1.ColumnDefinitions.Add(def3x);

            Label newLabel1 = new Label();
            // The first sub-header text comes from CST_HEADER_SURFACE, while the other two are
            // literals. All three are copied into edc.fore1, edc.back1 and edc.total1.
            newLabel1.Content = CST_HEADER_SURFACE;
            newLabel1.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            newLabel1.FontSize = 9;
            Border newBorderhd = new Border();
            // The attached Grid.Column and Grid.Row values are set through SetValue. Each grid has
            // no row definitions, so row 0 is the only row.
            newBorderhd.SetValue(Grid.ColumnProperty, 0);
            newBorderhd.SetValue(Grid.RowProperty, 0);
            newBorderhd.BorderBrush = System.Windows.Media.Brushes.Black;
            newBorderhd.BorderThickness = new Thickness(0, 0, 1, 1);
            newBorderhd.Height = 20;
            newBorderhd.Width = 34;
            newBorderhd.Child = newLabel1;

            Label newLabel2 = new Label();
            newLabel2.Content = "ｳﾗ面";
            newLabel2.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            newLabel2.FontSize = 9;
            Border newBorderhd2 = new Border();
            newBorderhd2.SetValue(Grid.ColumnProperty, 1);
            newBorderhd2.SetValue(Grid.RowProperty, 0);
            newBorderhd2.BorderBrush = System.Windows.Media.Brushes.Black;
            newBorderhd2.BorderThickness = new Thickness(0, 0, 1, 1);
            newBorderhd2.Height = 20;
            newBorderhd2.Width = CST_GRD_WIDTH1;
            newBorderhd2.Child = newLabel2;

            Label newLabel3 = new Label();
            newLabel3.Content = "合計";
            newLabel3.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            newLabel3.FontSize = 9;
            Border newBorderhd3 = new Border();
            newBorderhd3.SetValue(Grid.ColumnProperty, 2);
            newBorderhd3.SetValue(Grid.RowProperty, 0);
            newBorderhd3.BorderBrush = System.Windows.Media.Brushes.Black;
            newBorderhd3.BorderThickness = new Thickness(0, 0, 1, 1);
            newBorderhd3.Height = 20;
            newBorderhd3.Width = CST_GRD_WIDTH1;
            newBorderhd3.Child = newLabel3;

            newGrid1.Children.Add(newBorderhd);
            newGrid1.Children.Add(newBorderhd2);
            newGrid1.Children.Add(newBorderhd3);
            // Each grid is wrapped in a 105-wide border so it lines up with the single-cell rows
            // above.
            Border newBorderHeader2 = new Border();
            newBorderHeader2.BorderBrush = System.Windows.Media.Brushes.Black;
            newBorderHeader2.BorderThickness = new Thickness(0, 0, 1, 1);
            newBorderHeader2.Height = 20;
            newBorderHeader2.Width = 105;
            newBorderHeader2.Child = newGrid1;
            newStack.Children.Add(newBorderHeader2);

            // First score row, filled from the Chi values.
            Grid newGrid2 = new Grid();
            ColumnDefinition def1x2 = new ColumnDefinition();
            ColumnDefinition def2x2 = new ColumnDefinition();
            ColumnDefinition def3x2 = new ColumnDefinition();
            def1x2.Width = new GridLength(34);
            def2x2.Width = new GridLength(CST_GRD_WIDTH1);
            def3x2.Width = new GridLength(CST_GRD_WIDTH1);
            newGrid2.ColumnDefinitions.Add(def1x2);
            newGrid2.ColumnDefinitions.Add(def2x2);
            newGrid2.ColumnDefinitions.Add(def3x2);
            TextBlock newLabel1_2 = new TextBlock();
            // The first cell of each score row has no -1 check, so a -1 passed here is shown as
            // "-1".
            newLabel1_2.Text = fScoreChiS.ToString();
            newLabel1_2.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            newLabel1_2.FontSize = CST_FONT_SIZE1;
            newLabel1_2.TextAlignment = System.Windows.TextAlignment.Right;
            newLabel1_2.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            newLabel1_2.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            newLabel1_2.Width = CST_CHK_WIDTH2;
            Border newBorderhd_2 = new Border();
            newBorderhd_2.SetValue(Grid.ColumnProperty, 0);
            newBorderhd_2.BorderBrush = System.Windows.Media.Brushes.Black;
            newBorderhd_2.BorderThickness = new Thickness(0, 0, 1, 1);
            newBorderhd_2.Height = 20;
            newBorderhd_2.Width = 34;
            newBorderhd_2.Child = newLabel1_2;

            TextBlock newLabel2_2 = new TextBlock();
            // -1 leaves the cell blank instead of printing "-1". The blank text is also what goes
            // into the export record.
            if (fScoreChiB == -1)
            {
                newLabel2_2.Text = string.Empty;
            }
            else
            {
                newLabel2_2.Text = fScoreChiB.ToString();
            }
            newLabel2_2.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            newLabel2_2.FontSize = CST_FONT_SIZE1;
            newLabel2_2.TextAlignment = System.Windows.TextAlignment.Right;
            newLabel2_2.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            newLabel2_2.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            newLabel2_2.Width = CST_CHK_WIDTH2;
            Border newBorderhd2_2 = new Border();
            newBorderhd2_2.SetValue(Grid.ColumnProperty, 1);
            newBorderhd2_2.BorderBrush = System.Windows.Media.Brushes.Black;
            newBorderhd2_2.BorderThickness = new Thickness(0, 0, 1, 1);
            newBorderhd2_2.Height = 20;
            newBorderhd2_2.Width = CST_GRD_WIDTH1;
            newBorderhd2_2.Child = newLabel2_2;

            TextBlock newLabel3_2 = new TextBlock();
            // The third cell of this row shows totalTotalChi, not a sum computed here. Every
            // displayed value arrives already calculated.
            if (totalTotalChi == -1)
            {
                newLabel3_2.Text = string.Empty;
            }
            else
            {
                newLabel3_2.Text = totalTotalChi.ToString();
            }
            newLabel3_2.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            newLabel3_2.FontSize = CST_FONT_SIZE1;
            newLabel3_2.TextAlignment = System.Windows.TextAlignment.Right;
            newLabel3_2.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            newLabel3_2.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            newLabel3_2.Width = CST_CHK_WIDTH2;
            Border newBorderhd3_2 = new Border();
            newBorderhd3_2.SetValue(Grid.ColumnProperty, 2);
            newBorderhd3_2.BorderBrush = System.Windows.Media.Brushes.Black;
            newBorderhd3_2.BorderThickness = new Thickness(0, 0, 1, 1);
            newBorderhd3_2.Height = 20;
            newBorderhd3_2.Width = CST_GRD_WIDTH1;
            newBorderhd3_2.Child = newLabel3_2;

            newGrid2.Children.Add(newBorderhd_2);
            newGrid2.Children.Add(newBorderhd2_2);
            newGrid2.Children.Add(newBorderhd3_2);
            Border newBorderHeader2_2 = new Border();
            newBorderHeader2_2.BorderBrush = System.Windows.Media.Brushes.Black;
            newBorderHeader2_2.BorderThickness = new Thickness(0, 0, 1, 1);
            newBorderHeader2_2.Height = 20;
            newBorderHeader2_2.Width = 105;
            newBorderHeader2_2.Child = newGrid2;
            newStack.Children.Add(newBorderHeader2_2);

            // Second score row, built the same way from the Shi values.
            Grid newGrid3 = new Grid();
            ColumnDefinition def1x3 = new ColumnDefinition();
            ColumnDefinition def2x3 = new ColumnDefinition();
            ColumnDefinition def3x3 = new ColumnDefinition();
            def1x3.Width = new GridLength(34);
            def2x3.Width = new GridLength(CST_GRD_WIDTH1);
            def3x3.Width = new GridLength(CST_GRD_WIDTH1);
            newGrid3.ColumnDefinitions.Add(def1x3);
            newGrid3.ColumnDefinitions.Add(def2x3);
            newGrid3.ColumnDefinitions.Add(def3x3);
            TextBlock newLabel1_3 = new TextBlock();
            newLabel1_3.Text = fScoreShiS.ToString();
            newLabel1_3.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            newLabel1_3.FontSize = CST_FONT_SIZE1;
            newLabel1_3.TextAlignment = System.Windows.TextAlignment.Right;
            newLabel1_3.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            newLabel1_3.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            newLabel1_3.Width = CST_CHK_WIDTH2;
            Border newBorderhd_3 = new Border();
            newBorderhd_3.SetValue(Grid.ColumnProperty, 0);
            newBorderhd_3.BorderBrush = System.Windows.Media.Brushes.Black;
            newBorderhd_3.BorderThickness = new Thickness(0, 0, 1, 1);
            newBorderhd_3.Height = 20;
            newBorderhd_3.Width = 34;
            newBorderhd_3.Child = newLabel1_3;

            TextBlock newLabel2_3 = new TextBlock();
            // As in the row above, -1 in the second or third cell gives an empty string.
            if (fScoreShiB == -1)
            {
                newLabel2_3.Text = string.Empty;
            }
            else
            {
                newLabel2_3.Text = fScoreShiB.ToString();
            }
            newLabel2_3.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            newLabel2_3.FontSize = CST_FONT_SIZE1;
            newLabel2_3.TextAlignment = System.Windows.TextAlignment.Right;
            newLabel2_3.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            newLabel2_3.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            newLabel2_3.Width = CST_CHK_WIDTH2;
            Border newBorderhd2_3 = new Border();
            newBorderhd2_3.SetValue(Grid.ColumnProperty, 1);
            newBorderhd2_3.BorderBrush = System.Windows.Media.Brushes.Black;
            newBorderhd2_3.BorderThickness = new Thickness(0, 0, 1, 1);
            newBorderhd2_3.Height = 20;
            newBorderhd2_3.Width = CST_GRD_WIDTH1;
            newBorderhd2_3.Child = newLabel2_3;

            TextBlock newLabel3_3 = new TextBlock();
            if (totalTotalShi == -1)
            {
                newLabel3_3.Text = string.Empty;
            }
            else
            {
                newLabel3_3.Text = totalTotalShi.ToString();
            }
            newLabel3_3.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            newLabel3_3.FontSize = CST_FONT_SIZE1;
            newLabel3_3.TextAlignment = System.Windows.TextAlignment.Right;
            newLabel3_3.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            newLabel3_3.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            newLabel3_3.Width = CST_CHK_WIDTH2;
            Border newBorderhd3_3 = new Border();
            newBorderhd3_3.SetValue(Grid.ColumnProperty, 2);
            newBorderhd3_3.BorderBrush = System.Windows.Media.Brushes.Black;
            newBorderhd3_3.BorderThickness = new Thickness(0, 0, 1, 1);
            newBorderhd3_3.Height = 20;
            newBorderhd3_3.Width = CST_GRD_WIDTH1;
            newBorderhd3_3.Child = newLabel3_3;

            newGrid3.Children.Add(newBorderhd_3);
            newGrid3.Children.Add(newBorderhd2_3);
            newGrid3.Children.Add(newBorderhd3_3);
            Border newBorderHeader2_3 = new Border();
            newBorderHeader2_3.BorderBrush = System.Windows.Media.Brushes.Black;
            newBorderHeader2_3.BorderThickness = new Thickness(0, 0, 1, 1);
            newBorderHeader2_3.Height = 20;
            newBorderHeader2_3.Width = 105;
            newBorderHeader2_3.Child = newGrid3;
            newStack.Children.Add(newBorderHeader2_3);

            // Third score row, showing totalScoreS, totalScoreB and TotalTotalChiShi.
            Grid newGrid4 = new Grid();
            ColumnDefinition def1x4 = new ColumnDefinition();
            ColumnDefinition def2x4 = new ColumnDefinition();
            ColumnDefinition def3x4 = new ColumnDefinition();
            def1x4.Width = new GridLength(34);
            def2x4.Width = new GridLength(CST_GRD_WIDTH1);
            def3x4.Width = new GridLength(CST_GRD_WIDTH1);
            newGrid4.ColumnDefinitions.Add(def1x4);
            newGrid4.ColumnDefinitions.Add(def2x4);
            newGrid4.ColumnDefinitions.Add(def3x4);
            TextBlock newLabel1_4 = new TextBlock();
            newLabel1_4.Text = totalScoreS.ToString();
            newLabel1_4.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            newLabel1_4.FontSize = CST_FONT_SIZE1;
            newLabel1_4.TextAlignment = System.Windows.TextAlignment.Right;
            newLabel1_4.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            newLabel1_4.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            newLabel1_4.Width = CST_CHK_WIDTH2;
            Border newBorderhd_4 = new Border();
            newBorderhd_4.SetValue(Grid.ColumnProperty, 0);
            newBorderhd_4.BorderBrush = System.Windows.Media.Brushes.Black;
            newBorderhd_4.BorderThickness = new Thickness(0, 0, 1, 1);
            newBorderhd_4.Height = 20;
            newBorderhd_4.Width = 34;
            newBorderhd_4.Child = newLabel1_4;

            TextBlock newLabel2_4 = new TextBlock();
            if (totalScoreB == -1)
            {
                newLabel2_4.Text = string.Empty;
            }
            else
            {
                newLabel2_4.Text = totalScoreB.ToString();
            }
            newLabel2_4.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            newLabel2_4.FontSize = CST_FONT_SIZE1;
            newLabel2_4.TextAlignment = System.Windows.TextAlignment.Right;
            newLabel2_4.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            newLabel2_4.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            newLabel2_4.Width = CST_CHK_WIDTH2;
            Border newBorderhd2_4 = new Border();
            newBorderhd2_4.SetValue(Grid.ColumnProperty, 1);
            newBorderhd2_4.BorderBrush = System.Windows.Media.Brushes.Black;
            newBorderhd2_4.BorderThickness = new Thickness(0, 0, 1, 1);
            newBorderhd2_4.Height = 20;
            newBorderhd2_4.Width = CST_GRD_WIDTH1;
            newBorderhd2_4.Child = newLabel2_4;

            TextBlock newLabel3_4 = new TextBlock();
            // TotalTotalChiShi is the only value in the last cell, and it is blanked on -1 like
            // the other right-hand cells.
            if (TotalTotalChiShi == -1)
            {
                newLabel3_4.Text = string.Empty;
            }
            else
            {
                newLabel3_4.Text = TotalTotalChiShi.ToString();
            }
            newLabel3_4.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            newLabel3_4.FontSize = CST_FONT_SIZE1;
            newLabel3_4.TextAlignment = System.Windows.TextAlignment.Right;
            newLabel3_4.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            newLabel3_4.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            newLabel3_4.Width = CST_CHK_WIDTH2;
            Border newBorderhd3_4 = new Border();
            newBorderhd3_4.SetValue(Grid.ColumnProperty, 2);
            newBorderhd3_4.BorderBrush = System.Windows.Media.Brushes.Black;
            newBorderhd3_4.BorderThickness = new Thickness(0, 0, 1, 1);
            newBorderhd3_4.Height = 20;
            newBorderhd3_4.Width = CST_GRD_WIDTH1;
            newBorderhd3_4.Child = newLabel3_4;

            newGrid4.Children.Add(newBorderhd_4);
            newGrid4.Children.Add(newBorderhd2_4);
            newGrid4.Children.Add(newBorderhd3_4);
            Border newBorderHeader2_4 = new Border();
            newBorderHeader2_4.BorderBrush = System.Windows.Media.Brushes.Black;
            newBorderHeader2_4.BorderThickness = new Thickness(0, 0, 1, 1);
            newBorderHeader2_4.Height = 20;
            newBorderHeader2_4.Width = 105;
            newBorderHeader2_4.Child = newGrid4;
            newStack.Children.Add(newBorderHeader2_4);

            // chWidth grows by 105 per call. For example, building four columns adds 420, so the
            // running total depends on how many times this runs before chWidth is next reset.
            this.chWidth = this.chWidth + (int)newBorderChk.Width;

            // The export record reads its values back from the controls just built, so the sheet
            // carries the same strings as the screen, including blanks for -1 values.
            ExcelDataColumn edc = new ExcelDataColumn();
            // Comparing against true treats a null state as unchecked. The mark reflects the state
            // at creation time only, as far as this method goes.
            if (newCheckBox.IsChecked == true)
            {
                edc.dArea = "☑";
            }
            else
            {
                edc.dArea = "□";
            }
            edc.semester = newHeaderSemester.Text;
            edc.unit = newHeaderUnitNum.Text;
            edc.uName = newHeaderTitle.Text;
            // Content.ToString() copies the sub-header texts, including the value of
            // CST_HEADER_SURFACE.
            edc.fore1 = newLabel1.Content.ToString();
            edc.back1 = newLabel2.Content.ToString();
            edc.total1 = newLabel3.Content.ToString();
            // The gray fields are always empty strings; one follows each block of sub-header or
            // score values.
            edc.gray1 = String.Empty;
            edc.full1F = newLabel1_2.Text;
            edc.full1B = newLabel2_2.Text;
            edc.full1T = newLabel3_2.Text;
            edc.gray2 = String.Empty;
            edc.full2F = newLabel1_3.Text;
            edc.full2B = newLabel2_3.Text;
            edc.full2T = newLabel3_3.Text;
            edc.gray3 = String.Empty;
            edc.fullTF = newLabel1_4.Text;
            edc.fullTB = newLabel2_4.Text;
            edc.fullTT = newLabel3_4.Text;
            edc.gray4 = String.Empty;
            // These four texts are fixed literals that do not depend on the column. fore2 is a
            // literal, while fore1 comes from CST_HEADER_SURFACE.
            edc.fore2 = "オモテ面";
            edc.back2 = "ウラ面";
            edc.total2 = "合計";
            edc.judge = "判定";
            // One record is appended per call with no duplicate check, so ed.column follows call
            // order, and building the same column twice adds two records.
            this.ed.column.Add(edc);
            // The panel is returned without a parent, and the caller must add it to the header.
            return newStack;
        }
    }
}
