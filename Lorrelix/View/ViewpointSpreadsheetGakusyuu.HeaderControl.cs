/*
 * Builds one header column of the spreadsheet view as a vertical StackPanel of bordered cells: a
 * checkbox, semester, unit number and unit name, then a caption row and three score rows, each a
 * four-cell grid. The StackPanel and checkbox are registered by name on stkHeader, so each call
 * needs a distinct count; a repeated name makes RegisterName throw ArgumentException. After the
 * controls are built, the column width is added to chWidth and an ExcelDataColumn holding the same
 * texts is appended to ed.column, so the export data follows the on-screen header column for
 * column.
 */
using Lorrelix.DBIO;
using FenteRix;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lorrelix.View
{
    /// <summary>
    /// ViewpointSpreadsheetGakusyuu.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewpointSpreadsheetGakusyuu : UserControl
    {
        /// <summary>
        /// 表ヘッダー生成
        /// </summary>
        /// <param name="count">連番</param>
        /// <param name="wprint">ViewpointSpreadsheetGakusyuuヘッダー用構造体</param>
        /// <param name="fScoreChiS">知表面ページの合計点（オモテ）</param>
        /// <param name="fScoreShiS">視表面ページの合計点（オモテ）</param>
        /// <param name="totalScoreS">知識統合のすべての合計得点（オモテ）</param>
        /// <param name="fScoreChiB">知表面ページの合計点（知ウラ）</param>
        /// <param name="fScoreShiB">知表面ページの合計点（視ウラ）</param>
        /// <param name="totalScoreB">知識統合のすべての合計得点（ウラ）</param>
        /// <param name="totalTotalChi">知表面とウラの合計得点</param>
        /// <param name="totalTotalShi">視表面とウラの合計得点</param>
        /// <param name="TotalTotalChiShi">知表面と視ウラの合計得点</param>
        private StackPanel CreateHeaderControl(int count, ViewPointHeaderInfoForSingakusya wprint, int fScoreChiS, int fScoreShiS, int totalScoreS, int fScoreChiB, int fScoreShiB, int totalScoreB, int totalTotalChi, int totalTotalShi, int TotalTotalChiShi)
        {
            // The outer panel stacks the rows top to bottom; the caller receives it and decides
            // where it goes.
            StackPanel stk = new StackPanel();
            // The custom format "0##" pads the counter to at least three digits, so count 7 gives
            // "stkOn007" and count 1234 gives "stkOn1234".
            stk.Name = "stkOn" + count.ToString("0##");
            stk.Orientation = Orientation.Vertical;
            stk.Margin = new Thickness(0);
            // Registering the name on stkHeader lets this panel be looked up by name in that name
            // scope later; it must run after Name is set, because the registered key is that name.
            this.stkHeader.RegisterName(stk.Name, stk);

            //始めのチェックボックス
            CheckBox chk = new CheckBox();
            // The checkbox shares the three-digit suffix with its panel, so "chkOn007" pairs with
            // "stkOn007".
            chk.Name = "chkOn" + count.ToString("0##");
            // Saved on/off state is used only when the saved list has at least count entries
            // (count 3 needs three or more); otherwise the column starts checked.
            if (this._lstColumnOnOffInfo.Count > (count - 1))
            {
                // The saved entry is located through the unit name rather than by position, and
                // its index comes from JudgeSaveCheckBoxInfoNumber.
                int chkInfoNum = JudgeSaveCheckBoxInfoNumber(wprint.UnitName);
                chk.IsChecked = _lstColumnOnOffInfo[chkInfoNum].check;
            }
            else
            {
                chk.IsChecked = true;
            }

            // IsChecked is assigned before the handlers are attached, so setting the initial state
            // does not raise chkOnXXX_Checked or chkOnXXX_Unchecked; removing each handler before
            // adding it keeps it subscribed at most once.
            chk.RemoveHandler(CheckBox.CheckedEvent, new RoutedEventHandler(this.chkOnXXX_Checked));
            chk.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(this.chkOnXXX_Checked));
            chk.RemoveHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(this.chkOnXXX_Unchecked));
            chk.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(this.chkOnXXX_Unchecked));
            chk.HorizontalAlignment = HorizontalAlignment.Center;
            chk.VerticalAlignment = VerticalAlignment.Center;
            // The checkbox is registered in the same name scope as its panel, so both can be found
            // from stkHeader by their suffixed names.
            this.stkHeader.RegisterName(chk.Name, chk);

            Border bd1 = new Border();
            bd1.BorderBrush = Brushes.Black;
            // Only the top and right edges are drawn, so columns placed side by side share one
            // dividing line instead of drawing two.
            bd1.BorderThickness = new Thickness(0, 1, 1, 0);
            bd1.Height = 20;
            // Every cell of the top four rows uses CST_CHK_WIDTH, and this same width is what gets
            // added to chWidth at the end.
            bd1.Width = CST_CHK_WIDTH;
            bd1.Child = chk;
            stk.Children.Add(bd1);

            TextBlock tb1 = new TextBlock();
            // The semester number is shown as plain digits in the second row.
            tb1.Text = wprint.Semester.ToString();
            tb1.VerticalAlignment = VerticalAlignment.Center;
            tb1.HorizontalAlignment = HorizontalAlignment.Center;
            tb1.FontFamily = new FontFamily(CST_FONT_MS);
            tb1.FontSize = CST_FONT_SIZE1;
            Border bd2 = new Border();
            bd2.BorderBrush = Brushes.Black;
            bd2.BorderThickness = new Thickness(0, 1, 1, 0);
            bd2.Height = 20;
            bd2.Width = CST_CHK_WIDTH;
            bd2.Child = tb1;
            stk.Children.Add(bd2);

            TextBlock tb2 = new TextBlock();
            // The unit number gets the counter suffix "回", so 5 is shown as "5回".
            tb2.Text = wprint.UnitNumber.ToString() + "回";
            tb2.VerticalAlignment = VerticalAlignment.Center;
            tb2.HorizontalAlignment = HorizontalAlignment.Center;
            tb2.FontFamily = new FontFamily(CST_FONT_MS);
            tb2.FontSize = CST_FONT_SIZE1;
            Border bd3 = new Border();
            bd3.BorderBrush = Brushes.Black;
            bd3.BorderThickness = new Thickness(0, 1, 1, 0);
            bd3.Height = 20;
            bd3.Width = CST_CHK_WIDTH;
            bd3.Child = tb2;
            stk.Children.Add(bd3);

            TextBlock tb3 = new TextBlock();
            tb3.Text = wprint.UnitName;
            tb3.TextAlignment = TextAlignment.Center;
            tb3.VerticalAlignment = VerticalAlignment.Center;
            tb3.HorizontalAlignment = HorizontalAlignment.Center;
            // Names of up to 13 characters use CST_FONT_SIZE4; a 14-character name falls to the
            // smaller CST_FONT_SIZE5 and also gets a tooltip with the full text, so it stays
            // readable when squeezed.
            if (tb3.Text.Length <= 13)
            {
                tb3.FontSize = CST_FONT_SIZE4;
            }
            else
            {
                tb3.FontSize = CST_FONT_SIZE5;
                tb3.ToolTip = tb3.Text;
            }
            Border bd4 = new Border();
            bd4.BorderBrush = Brushes.Black;
            // Unlike the rows above, this cell also draws its bottom edge, closing off the name
            // block above the score grids, and its height comes from CST_GRD_HEIGHT3 rather than
            // 20.
            bd4.BorderThickness = new Thickness(0, 1, 1, 1);
            bd4.Height = CST_GRD_HEIGHT3;
            bd4.Width = CST_CHK_WIDTH;
            bd4.Child = tb3;
            stk.Children.Add(bd4);

            // The four fixed column widths add up to 34 + 35 + 35 + 35 = 139, which is the width
            // given to the wrapping border bd9, so the grid fills it exactly.
            Grid gd1 = new Grid();
            ColumnDefinition[] clmnRowDef1 = { new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition() };

            clmnRowDef1[0].Width = new GridLength(34);
            clmnRowDef1[1].Width = new GridLength(35);
            clmnRowDef1[2].Width = new GridLength(35);
            clmnRowDef1[3].Width = new GridLength(35);

            gd1.ColumnDefinitions.Add(clmnRowDef1[0]);
            gd1.ColumnDefinitions.Add(clmnRowDef1[1]);
            gd1.ColumnDefinitions.Add(clmnRowDef1[2]);
            gd1.ColumnDefinitions.Add(clmnRowDef1[3]);

            Label lab1 = new Label();
            // The first caption comes from CST_HEADER_SURFACE, while the second and third are
            // literal strings in this method.
            lab1.Content = CST_HEADER_SURFACE;
            lab1.FontFamily = new FontFamily(CST_FONT_MS);
            lab1.FontSize = 9;
            Border bd5 = new Border();
            // Each cell is placed by setting the Grid attached properties on its Border, not on
            // the Label inside it.
            bd5.SetValue(Grid.ColumnProperty, 0);
            bd5.SetValue(Grid.RowProperty, 0);
            bd5.BorderBrush = Brushes.Black;
            bd5.BorderThickness = new Thickness(0, 0, 1, 1);
            bd5.Height = 20;
            bd5.Width = 34;
            bd5.Child = lab1;

            Label lab2 = new Label();
            lab2.Content = "ｳﾗ面";
            lab2.FontFamily = new FontFamily(CST_FONT_MS);
            lab2.FontSize = 9;
            Border bd6 = new Border();
            bd6.SetValue(Grid.ColumnProperty, 1);
            bd6.SetValue(Grid.RowProperty, 0);
            bd6.BorderBrush = Brushes.Black;
            bd6.BorderThickness = new Thickness(0, 0, 1, 1);
            bd6.Height = 20;
            bd6.Width = 35;
            bd6.Child = lab2;

            Label lab3 = new Label();
            lab3.Content = "合計";
            lab3.FontFamily = new FontFamily(CST_FONT_MS);
            lab3.FontSize = 9;
            Border bd7 = new Border();
            bd7.SetValue(Grid.ColumnProperty, 2);
            bd7.SetValue(Grid.RowProperty, 0);
            bd7.BorderBrush = Brushes.Black;
            bd7.BorderThickness = new Thickness(0, 0, 1, 1);
            bd7.Height = 20;
            bd7.Width = 35;
            bd7.Child = lab3;

            // The fourth column of the caption row and of every score row holds an empty label on
            // a dark gray background, and its empty Content is what goes into the gray fields of
            // the export row.
            Label lab4 = new Label();
            lab4.Content = "";
            lab4.FontFamily = new FontFamily(CST_FONT_MS);
            lab4.FontSize = 9;
            lab4.Background = Brushes.DarkGray;
            Border bd8 = new Border();
            bd8.SetValue(Grid.ColumnProperty, 3);
            bd8.SetValue(Grid.RowProperty, 0);
            bd8.BorderBrush = Brushes.Black;
            bd8.BorderThickness = new Thickness(0, 0, 1, 1);
            bd8.Height = 20;
            bd8.Width = 35;
            bd8.Child = lab4;

            // Children are added in column order, but position comes from the Grid.Column values
            // already set, not from the order of adding.
            gd1.Children.Add(bd5);
            gd1.Children.Add(bd6);
            gd1.Children.Add(bd7);
            gd1.Children.Add(bd8);

            // Each four-cell grid is wrapped in a 139-wide border that draws right and bottom
            // edges, matching the outer lines of the rows above.
            Border bd9 = new Border();
            bd9.BorderBrush = Brushes.Black;
            bd9.BorderThickness = new Thickness(0, 0, 1, 1);
            bd9.Height = 20;
            bd9.Width = 139;
            bd9.Child = gd1;

            stk.Children.Add(bd9);

            // The first score row shows, left to right, fScoreChiS, fScoreChiB and totalTotalChi,
            // then a gray cell.
            Grid gd2 = new Grid();
            ColumnDefinition[] clmnRowDef2 = { new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition() };
            clmnRowDef2[0].Width = new GridLength(34);
            clmnRowDef2[1].Width = new GridLength(35);
            clmnRowDef2[2].Width = new GridLength(35);
            clmnRowDef2[3].Width = new GridLength(35);

            gd2.ColumnDefinitions.Add(clmnRowDef2[0]);
            gd2.ColumnDefinitions.Add(clmnRowDef2[1]);
            gd2.ColumnDefinitions.Add(clmnRowDef2[2]);
            gd2.ColumnDefinitions.Add(clmnRowDef2[3]);

            TextBlock text21 = new TextBlock();
            // The front score is printed as is, with no -1 check, so a -1 here would appear as the
            // text "-1".
            text21.Text = fScoreChiS.ToString();
            text21.FontFamily = new FontFamily(CST_FONT_MS);
            text21.FontSize = CST_FONT_SIZE1;
            text21.TextAlignment = TextAlignment.Right;
            text21.VerticalAlignment = VerticalAlignment.Center;
            text21.HorizontalAlignment = HorizontalAlignment.Center;
            // A fixed 18-wide, right-aligned text box centered in the cell keeps the units digits
            // lined up from row to row, so 7 and 42 end at the same x position.
            text21.Width = 18;
            Border bd21 = new Border();
            bd21.SetValue(Grid.ColumnProperty, 0);
            bd21.BorderBrush = Brushes.Black;
            bd21.BorderThickness = new Thickness(0, 0, 1, 1);
            bd21.Height = 20;
            bd21.Width = 34;
            bd21.Child = text21;

            TextBlock text22 = new TextBlock();
            // -1 marks a back score with no value; it is shown as an empty cell rather than "-1",
            // and the same empty string flows into the export row.
            text22.Text = fScoreChiB == -1 ? string.Empty : fScoreChiB.ToString();
            text22.FontFamily = new FontFamily(CST_FONT_MS);
            text22.FontSize = CST_FONT_SIZE1;
            text22.TextAlignment = TextAlignment.Right;
            text22.VerticalAlignment = VerticalAlignment.Center;
            text22.HorizontalAlignment = HorizontalAlignment.Center;
            text22.Width = 18;
            Border bd22 = new Border();
            bd22.SetValue(Grid.ColumnProperty, 1);
            bd22.BorderBrush = Brushes.Black;
            bd22.BorderThickness = new Thickness(0, 0, 1, 1);
            bd22.Height = 20;
            bd22.Width = 35;
            bd22.Child = text22;

            TextBlock text23 = new TextBlock();
            // The row total uses the same -1 rule, so the total cell can be blank while the front
            // cell still shows a number.
            text23.Text = totalTotalChi == -1 ? string.Empty : totalTotalChi.ToString();
            text23.FontFamily = new FontFamily(CST_FONT_MS);
            text23.FontSize = CST_FONT_SIZE1;
            text23.TextAlignment = TextAlignment.Right;
            text23.VerticalAlignment = VerticalAlignment.Center;
            text23.HorizontalAlignment = HorizontalAlignment.Center;
            text23.Width = 18;
            Border bd23 = new Border();
            bd23.SetValue(Grid.ColumnProperty, 2);
            bd23.BorderBrush = Brushes.Black;
            bd23.BorderThickness = new Thickness(0, 0, 1, 1);
            bd23.Height = 20;
            bd23.Width = 35;
            bd23.Child = text23;

            Label lab24 = new Label();
            lab24.Content = "";
            lab24.FontFamily = new FontFamily(CST_FONT_MS);
            lab24.FontSize = 9;
            lab24.Background = Brushes.DarkGray;
            Border bd24 = new Border();
            bd24.SetValue(Grid.ColumnProperty, 3);
            bd24.BorderBrush = Brushes.Black;
            bd24.BorderThickness = new Thickness(0, 0, 1, 1);
            bd24.Height = 20;
            bd24.Width = 35;
            bd24.Child = lab24;

            gd2.Children.Add(bd21);
            gd2.Children.Add(bd22);
            gd2.Children.Add(bd23);
            gd2.Children.Add(bd24);
            Border bd29 = new Border();
            bd29.BorderBrush = Brushes.Black;
            bd29.BorderThickness = new Thickness(0, 0, 1, 1);
            bd29.Height = 20;
            bd29.Width = 139;
            bd29.Child = gd2;
            stk.Children.Add(bd29);

            // The second score row repeats the same layout for fScoreShiS, fScoreShiB and
            // totalTotalShi.
            Grid gd3 = new Grid();
            ColumnDefinition[] clmnRowDef3 = { new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition() };
            clmnRowDef3[0].Width = new GridLength(34);
            clmnRowDef3[1].Width = new GridLength(35);
            clmnRowDef3[2].Width = new GridLength(35);
            clmnRowDef3[3].Width = new GridLength(35);

            gd3.ColumnDefinitions.Add(clmnRowDef3[0]);
            gd3.ColumnDefinitions.Add(clmnRowDef3[1]);
            gd3.ColumnDefinitions.Add(clmnRowDef3[2]);
            gd3.ColumnDefinitions.Add(clmnRowDef3[3]);
            TextBlock text31 = new TextBlock();
            text31.Text = fScoreShiS.ToString();
            text31.FontFamily = new FontFamily(CST_FONT_MS);
            text31.FontSize = CST_FONT_SIZE1;
            text31.TextAlignment = TextAlignment.Right;
            text31.VerticalAlignment = VerticalAlignment.Center;
            text31.HorizontalAlignment = HorizontalAlignment.Center;
            text31.Width = 18;
            Border bd31 = new Border();
            bd31.SetValue(Grid.ColumnProperty, 0);
            bd31.BorderBrush = Brushes.Black;
            bd31.BorderThickness = new Thickness(0, 0, 1, 1);
            bd31.Height = 20;
            bd31.Width = 34;
            bd31.Child = text31;

            TextBlock text32 = new TextBlock();
            // As in the row above, a back score of -1 gives an empty cell.
            text32.Text = fScoreShiB == -1 ? string.Empty : fScoreShiB.ToString();
            text32.FontFamily = new FontFamily(CST_FONT_MS);
            text32.FontSize = CST_FONT_SIZE1;
            text32.TextAlignment = TextAlignment.Right;
            text32.VerticalAlignment = VerticalAlignment.Center;
            text32.HorizontalAlignment = HorizontalAlignment.Center;
            text32.Width = 18;
            Border bd32 = new Border();
            bd32.SetValue(Grid.ColumnProperty, 1);
            bd32.BorderBrush = Brushes.Black;
            bd32.BorderThickness = new Thickness(0, 0, 1, 1);
            bd32.Height = 20;
            bd32.Width = 35;
            bd32.Child = text32;

            TextBlock text33 = new TextBlock();
            text33.Text = totalTotalShi == -1 ? string.Empty : totalTotalShi.ToString();
            text33.FontFamily = new FontFamily(CST_FONT_MS);
            text33.FontSize = CST_FONT_SIZE1;
            text33.TextAlignment = TextAlignment.Right;
            text33.VerticalAlignment = VerticalAlignment.Center;
            text33.HorizontalAlignment = HorizontalAlignment.Center;
            text33.Width = 18;
            Border bd33 = new Border();
            bd33.SetValue(Grid.ColumnProperty, 2);
            bd33.BorderBrush = Brushes.Black;
            bd33.BorderThickness = new Thickness(0, 0, 1, 1);
            bd33.Height = 20;
            bd33.Width = 35;
            bd33.Child = text33;

            Label lab34 = new Label();
            lab34.Content = "";
            lab34.FontFamily = new FontFamily(CST_FONT_MS);
            lab34.FontSize = 9;
            lab34.Background = Brushes.DarkGray;
            Border bd34 = new Border();
            bd34.SetValue(Grid.ColumnProperty, 3);
            bd34.BorderBrush = Brushes.Black;
            bd34.BorderThickness = new Thickness(0, 0, 1, 1);
            bd34.Height = 20;
            bd34.Width = 35;
            bd34.Child = lab34;

            gd3.Children.Add(bd31);
            gd3.Children.Add(bd32);
            gd3.Children.Add(bd33);
            gd3.Children.Add(bd34);
            Border bd39 = new Border();
            bd39.BorderBrush = Brushes.Black;
            bd39.BorderThickness = new Thickness(0, 0, 1, 1);
            bd39.Height = 20;
            bd39.Width = 139;
            bd39.Child = gd3;
            stk.Children.Add(bd39);

            // The last score row holds totalScoreS, totalScoreB and TotalTotalChiShi, with -1
            // blanked only for the second and third.
            Grid gd4 = new Grid();
            ColumnDefinition[] clmnRowDef4 = { new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition(), new ColumnDefinition() };
            clmnRowDef4[0].Width = new GridLength(34);
            clmnRowDef4[1].Width = new GridLength(35);
            clmnRowDef4[2].Width = new GridLength(35);
            clmnRowDef4[3].Width = new GridLength(35);

            gd4.ColumnDefinitions.Add(clmnRowDef4[0]);
            gd4.ColumnDefinitions.Add(clmnRowDef4[1]);
            gd4.ColumnDefinitions.Add(clmnRowDef4[2]);
            gd4.ColumnDefinitions.Add(clmnRowDef4[3]);
            TextBlock text41 = new TextBlock();
            text41.Text = totalScoreS.ToString();
            text41.FontFamily = new FontFamily(CST_FONT_MS);
            text41.FontSize = CST_FONT_SIZE1;
            text41.TextAlignment = TextAlignment.Right;
            text41.VerticalAlignment = VerticalAlignment.Center;
            text41.HorizontalAlignment = HorizontalAlignment.Center;
            text41.Width = 18;
            Border bd41 = new Border();
            bd41.SetValue(Grid.ColumnProperty, 0);
            bd41.BorderBrush = Brushes.Black;
            bd41.BorderThickness = new Thickness(0, 0, 1, 1);
            bd41.Height = 20;
            bd41.Width = 34;
            bd41.Child = text41;

            TextBlock text42 = new TextBlock();
            // A -1 here leaves the back total blank, matching the other back-score cells.
            text42.Text = totalScoreB == -1 ? string.Empty : totalScoreB.ToString();
            text42.FontFamily = new FontFamily(CST_FONT_MS);
            text42.FontSize = CST_FONT_SIZE1;
            text42.TextAlignment = TextAlignment.Right;
            text42.VerticalAlignment = VerticalAlignment.Center;
            text42.HorizontalAlignment = HorizontalAlignment.Center;
            text42.Width = 18;
            Border bd42 = new Border();
            bd42.SetValue(Grid.ColumnProperty, 1);
            bd42.BorderBrush = Brushes.Black;
            bd42.BorderThickness = new Thickness(0, 0, 1, 1);
            bd42.Height = 20;
            bd42.Width = 35;
            bd42.Child = text42;

            TextBlock text43 = new TextBlock();
            // The overall total follows the same -1 rule as the other total cells.
            text43.Text = TotalTotalChiShi == -1 ? string.Empty : TotalTotalChiShi.ToString();
            text43.FontFamily = new FontFamily(CST_FONT_MS);
            text43.FontSize = CST_FONT_SIZE1;
            text43.TextAlignment = TextAlignment.Right;
            text43.VerticalAlignment = VerticalAlignment.Center;
            text43.HorizontalAlignment = HorizontalAlignment.Center;
            text43.Width = 18;
            Border bd43 = new Border();
            bd43.SetValue(Grid.ColumnProperty, 2);
            bd43.BorderBrush = Brushes.Black;
            bd43.BorderThickness = new Thickness(0, 0, 1, 1);
            bd43.Height = 20;
            bd43.Width = 35;
            bd43.Child = text43;

            Label lab44 = new Label();
            lab44.Content = "";
            lab44.FontFamily = new FontFamily(CST_FONT_MS);
            lab44.FontSize = 9;
            lab44.Background = Brushes.DarkGray;
            Border bd44 = new Border();
            bd44.SetValue(Grid.ColumnProperty, 3);
            bd44.BorderBrush = Brushes.Black;
            bd44.BorderThickness = new Thickness(0, 0, 1, 1);
            bd44.Height = 20;
            bd44.Width = 35;
            bd44.Child = lab44;

            gd4.Children.Add(bd41);
            gd4.Children.Add(bd42);
            gd4.Children.Add(bd43);
            gd4.Children.Add(bd44);
            Border bd49 = new Border();
            bd49.BorderBrush = Brushes.Black;
            bd49.BorderThickness = new Thickness(0, 0, 1, 1);
            bd49.Height = 20;
            bd49.Width = 139;
            bd49.Child = gd4;
            stk.Children.Add(bd49);

            // Each call adds one column width (CST_CHK_WIDTH, read back from bd1) to the running
            // chWidth, so after n calls it has grown by n times that width.
            chWidth += (int)bd1.Width;

            // The export record is filled from the controls just built rather than from the
            // parameters again, so blanked -1 values and the caption texts match what is
            // displayed.
            ViewpointSpreadsheetGakusyuu.ExcelDataColumn excelDataColumn = new ViewpointSpreadsheetGakusyuu.ExcelDataColumn();
            // IsChecked is a nullable bool; only true gives "☑", and both false and null give "□".
            if (chk.IsChecked == true)
            {
                excelDataColumn.dArea = "☑";
            }
            else
            {
                excelDataColumn.dArea = "□";
            }
            // semester, unit and uName take the displayed texts, so unit already includes the "回"
            // suffix.
            excelDataColumn.semester = tb1.Text;
            excelDataColumn.unit = tb2.Text;
            excelDataColumn.uName = tb3.Text;
            // Content is set to a string on each of these labels, so ToString returns that same
            // text, and the gray labels give empty strings.
            excelDataColumn.fore1 = lab1.Content.ToString();
            excelDataColumn.back1 = lab2.Content.ToString();
            excelDataColumn.total1 = lab3.Content.ToString();
            excelDataColumn.gray1 = lab4.Content.ToString();
            // Score fields follow the grid layout: full1 is the first score row, full2 the second
            // and fullT the last, with F, B and T for front, back and total.
            excelDataColumn.full1F = text21.Text;
            excelDataColumn.full1B = text22.Text;
            excelDataColumn.full1T = text23.Text;
            excelDataColumn.gray2 = lab24.Content.ToString();

            excelDataColumn.full2F = text31.Text;
            excelDataColumn.full2B = text32.Text;
            excelDataColumn.full2T = text33.Text;
            excelDataColumn.gray3 = lab34.Content.ToString();

            excelDataColumn.fullTF = text41.Text;
            excelDataColumn.fullTB = text42.Text;
            excelDataColumn.fullTT = text43.Text;
            excelDataColumn.gray4 = lab44.Content.ToString();
            // These four captions are fixed literals and are not read from any control; fore2 is
            // always "オモテ面" while fore1 follows CST_HEADER_SURFACE.
            excelDataColumn.fore2 = "オモテ面";
            excelDataColumn.back2 = "ウラ面";
            excelDataColumn.total2 = "合計";
            excelDataColumn.judge = "判定";
            // Records are appended in call order, so their order in ed.column follows the order in
            // which header columns are created.
            ed.column.Add(excelDataColumn);

            // The panel is returned without being added to a parent here, even though its name and
            // the checkbox name are already registered on stkHeader.
            return stk;
        }
    }
}
