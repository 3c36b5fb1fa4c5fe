/*
 * Builds WPF header columns for a spreadsheet-style grid and records each column's contents for
 * export. CreateHeaderControl_ABC_OFF builds a per-unit column: a checkbox row, semester, unit
 * number and unit name, then four score cells. CreateTerminateHeaderControl builds a 70-wide
 * summary column: a colored name cell, then four score cells, each paired with a dark-gray blank
 * cell. Both methods register the panel and its checkbox by name in stkHeader and restore the
 * checkbox state from _lstColumnOnOffInfo. Both attach the shared chkOnXXX_Checked/Unchecked
 * handlers, add the column width to chWidth and append one ExcelDataColumn with the same texts to
 * ed.column. Each method returns its panel without attaching it to any parent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Lorrelix.DBIO;

namespace Lorrelix.View
{
    /// <summary>
    /// ViewpointSpreadsheetUser.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewpointSpreadsheetUser : UserControl
    {
        /// <summary>
        /// Builds one per-unit header column from wprint. Top to bottom: the on/off checkbox,
        /// semester, unit number, unit name, then fScoreChiH, fScoreShiH, fScoreIndH and
        /// totalScoreH, each in its own bordered cell. Besides returning the panel, it changes
        /// shared state: it registers names in stkHeader, adds to chWidth and appends an entry to
        /// ed.column.
        /// </summary>
        private StackPanel CreateHeaderControl_ABC_OFF(int count, 
                                        ViewPointHeaderInfoForUserDefine wprint, 
                                        int fScoreChiH,
                                        int fScoreShiH,
                                        int fScoreIndH,
                                        int totalScoreH)
        {
            StackPanel subStackPanel = new StackPanel();
            // The panel name is derived from count. RegisterName throws if stkHeader's name scope
            // already holds that name, so each call needs a count whose "stkOn" name is not
            // registered yet.
            subStackPanel.Name = "stkOn" + count.ToString("0##");
            subStackPanel.Orientation = Orientation.Vertical;
            subStackPanel.Margin = new Thickness(0);
            // Registering in stkHeader's name scope makes the panel findable by name, even though
            // it has no parent yet.
            stkHeader.RegisterName(subStackPanel.Name, subStackPanel);

            CheckBox childItem = new CheckBox();
            childItem.Name = "chkOn" + count.ToString("0##");
            // 以前保存しているチェックの値を復元する
            if (count - 1 < this._lstColumnOnOffInfo.Count)
            {
                // The count - 1 test only decides whether to restore; the saved entry itself is
                // chosen by unit name through JudgeSaveCheckBoxInfoNumber, not by position. With
                // three saved entries, count 3 restores (2 < 3) and count 4 takes the default
                // below (3 is not < 3).
                int no = JudgeSaveCheckBoxInfoNumber(wprint.UnitName);
                childItem.IsChecked = this._lstColumnOnOffInfo[no].check;
            }
            else
            {
                // A column past the end of the saved list starts out checked.
                childItem.IsChecked = true;
            }

            // IsChecked is assigned above, before any handler is attached, so restoring the saved
            // state raises Checked or Unchecked without reaching chkOnXXX_Checked or
            // chkOnXXX_Unchecked. Removing each handler before adding it keeps at most one
            // subscription per event on this checkbox.
            childItem.RemoveHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(chkOnXXX_Checked));
            childItem.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(chkOnXXX_Checked));

            childItem.RemoveHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(chkOnXXX_Unchecked));
            childItem.AddHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(chkOnXXX_Unchecked));

            childItem.HorizontalAlignment = HorizontalAlignment.Center;
            childItem.VerticalAlignment = VerticalAlignment.Center;

            // The checkbox goes into the same name scope under a "chkOn" name built from the same
            // count as its "stkOn" panel, so the two names pair up by number.
            stkHeader.RegisterName(childItem.Name, childItem);

            Border border = new Border();
            border.BorderBrush = Brushes.Black;
            // Thickness is left, top, right, bottom. These top cells draw only their top and right
            // edges, so each column supplies its own right line and relies on the column to its
            // left for the left one.
            border.BorderThickness = new Thickness(0, 1, 1, 0);
            border.Height = 20;
            // Every row of this column is CST_GRD_WIDTH1 wide, so the checkbox row's width stands
            // for the whole column when chWidth is updated near the end.
            border.Width = CST_GRD_WIDTH1;
            border.Child = childItem;
            subStackPanel.Children.Add(border);

            TextBlock textBlock1 = new TextBlock();
            // Semester and UnitNumber are shown through ToString(). The same strings are copied
            // into ExcelDataColumn later, so the export carries exactly the header text.
            textBlock1.Text = wprint.Semester.ToString();
            textBlock1.VerticalAlignment = VerticalAlignment.Center;
            textBlock1.HorizontalAlignment = HorizontalAlignment.Center;
            textBlock1.FontFamily = new FontFamily(CST_FONT_MS);
            textBlock1.FontSize = CST_FONT_SIZE1;

            Border border2 = new Border();
            border2.BorderBrush = Brushes.Black;
            border2.BorderThickness = new Thickness(0, 1, 1, 0);
            border2.Height = 20;
            border2.Width = CST_GRD_WIDTH1;
            border2.Child = textBlock1;
            subStackPanel.Children.Add(border2);

            TextBlock textBlock2 = new TextBlock();
            textBlock2.Text = wprint.UnitNumber.ToString();
            textBlock2.VerticalAlignment = VerticalAlignment.Center;
            textBlock2.HorizontalAlignment = HorizontalAlignment.Center;
            textBlock2.FontFamily = new FontFamily(CST_FONT_MS);
            textBlock2.FontSize = CST_FONT_SIZE1;

            Border border3 = new Border();
            border3.BorderBrush = Brushes.Black;
            border3.BorderThickness = new Thickness(0, 1, 1, 0);
            border3.Height = 20;
            border3.Width = CST_GRD_WIDTH1;
            border3.Child = textBlock2;
            subStackPanel.Children.Add(border3);

            TextBlock textBlock3 = new TextBlock();
            textBlock3.Text = wprint.UnitName;
            textBlock3.TextAlignment = TextAlignment.Center;
            textBlock3.VerticalAlignment = VerticalAlignment.Center;
            textBlock3.HorizontalAlignment = HorizontalAlignment.Center;
            // A unit name of up to 10 characters uses CST_FONT_SIZE4. A longer one, such as a
            // 12-character name, switches to CST_FONT_SIZE5 and gets a tooltip with the full text,
            // so it stays readable in the narrow cell.
            if (textBlock3.Text.Length <= 10)
            {
                textBlock3.FontSize = CST_FONT_SIZE4;
            }
            else
            {
                // 11文字以上
                textBlock3.FontSize = CST_FONT_SIZE5;
                textBlock3.ToolTip = textBlock3.Text;
            }

            Border border4 = new Border();
            border4.BorderBrush = Brushes.Black;
            // Among the label rows, only the unit-name cell draws a bottom edge, which closes the
            // label block. The score rows below draw right and bottom edges instead.
            border4.BorderThickness = new Thickness(0, 1, 1, 1);
            border4.Height = CST_GRD_HEIGHT3;
            border4.Width = CST_GRD_WIDTH1;
            border4.Child = textBlock3;
            subStackPanel.Children.Add(border4);

            // Each score row nests a one-column Grid, 34 wide, inside a CST_GRD_WIDTH1-wide
            // border. The number is right-aligned in a CST_CHK_WIDTH2-wide TextBlock. The same
            // pattern repeats for the other three score rows.
            Grid grid = new Grid();
            ColumnDefinition column1 = new ColumnDefinition();
            column1.Width = new GridLength(34);
            grid.ColumnDefinitions.Add(column1);

            TextBlock textBlock4 = new TextBlock();
            textBlock4.Text = fScoreChiH.ToString();
            textBlock4.FontFamily = new FontFamily(CST_FONT_MS);
            textBlock4.FontSize = CST_FONT_SIZE1;
            textBlock4.TextAlignment = TextAlignment.Right;
            textBlock4.VerticalAlignment = VerticalAlignment.Center;
            textBlock4.HorizontalAlignment = HorizontalAlignment.Center;
            textBlock4.Width = CST_CHK_WIDTH2;

            Border border5 = new Border();
            // Only this inner border sets Grid.RowProperty. In a single-row grid, row 0 is also
            // the default, so the other three score cells sit in the same place without it.
            border5.SetValue(Grid.ColumnProperty, 0);
            border5.SetValue(Grid.RowProperty, 0);
            border5.BorderBrush = Brushes.Black;
            border5.BorderThickness = new Thickness(0, 0, 1, 1);
            border5.Height = 20;
            border5.Width = 34;
            border5.Child = textBlock4;
            grid.Children.Add(border5);

            Border border6 = new Border();
            border6.BorderBrush = Brushes.Black;
            border6.BorderThickness = new Thickness(0, 0, 1, 1);
            border6.Height = 20;
            border6.Width = CST_GRD_WIDTH1;
            border6.Child = grid;
            subStackPanel.Children.Add(border6);

            Grid grid2 = new Grid();
            ColumnDefinition column2 = new ColumnDefinition();
            column2.Width = new GridLength(34);
            grid2.ColumnDefinitions.Add(column2);

            TextBlock textBlock5 = new TextBlock();
            textBlock5.Text = fScoreShiH.ToString();
            textBlock5.FontFamily = new FontFamily(CST_FONT_MS);
            textBlock5.FontSize = CST_FONT_SIZE1;
            textBlock5.TextAlignment = TextAlignment.Right;
            textBlock5.VerticalAlignment = VerticalAlignment.Center;
            textBlock5.HorizontalAlignment = HorizontalAlignment.Center;
            textBlock5.Width = CST_CHK_WIDTH2;

            Border border7 = new Border();
            border7.SetValue(Grid.ColumnProperty, 0);
            border7.BorderBrush = Brushes.Black;
            border7.BorderThickness = new Thickness(0, 0, 1, 1);
            border7.Height = 20;
            border7.Width = 34;
            border7.Child = textBlock5;
            grid2.Children.Add(border7);

            Border border8 = new Border();
            border8.BorderBrush = Brushes.Black;
            border8.BorderThickness = new Thickness(0, 0, 1, 1);
            border8.Height = 20;
            border8.Width = CST_GRD_WIDTH1;
            border8.Child = grid2;
            subStackPanel.Children.Add(border8);

            Grid grid3 = new Grid();
            ColumnDefinition column3 = new ColumnDefinition();
            column3.Width = new GridLength(34);
            grid3.ColumnDefinitions.Add(column3);

            TextBlock textBlock6 = new TextBlock();
            textBlock6.Text = fScoreIndH.ToString();
            textBlock6.FontFamily = new FontFamily(CST_FONT_MS);
            textBlock6.FontSize = CST_FONT_SIZE1;
            textBlock6.TextAlignment = TextAlignment.Right;
            textBlock6.VerticalAlignment = VerticalAlignment.Center;
            textBlock6.HorizontalAlignment = HorizontalAlignment.Center;
            textBlock6.Width = CST_CHK_WIDTH2;

            Border border9 = new Border();
            border9.SetValue(Grid.ColumnProperty, 0);
            border9.BorderBrush = Brushes.Black;
            border9.BorderThickness = new Thickness(0, 0, 1, 1);
            border9.Height = 20;
            border9.Width = 34;
            border9.Child = textBlock6;
            grid3.Children.Add(border9);

            Border border10 = new Border();
            border10.BorderBrush = Brushes.Black;
            border10.BorderThickness = new Thickness(0, 0, 1, 1);
            border10.Height = 20;
            border10.Width = CST_GRD_WIDTH1;
            border10.Child = grid3;
            subStackPanel.Children.Add(border10);

            Grid grid4 = new Grid();
            ColumnDefinition column4 = new ColumnDefinition();
            column4.Width = new GridLength(34);
            grid4.ColumnDefinitions.Add(column4);

            TextBlock textBlock12 = new TextBlock();
            textBlock12.Text = totalScoreH.ToString();
            textBlock12.FontFamily = new FontFamily(CST_FONT_MS);
            textBlock12.FontSize = CST_FONT_SIZE1;
            textBlock12.TextAlignment = TextAlignment.Right;
            textBlock12.VerticalAlignment = VerticalAlignment.Center;
            textBlock12.HorizontalAlignment = HorizontalAlignment.Center;
            textBlock12.Width = CST_CHK_WIDTH2;

            Border border11 = new Border();
            border11.SetValue(Grid.ColumnProperty, 0);
            border11.BorderBrush = Brushes.Black;
            border11.BorderThickness = new Thickness(0, 0, 1, 1);
            border11.Height = 20;
            border11.Width = 34;
            border11.Child = textBlock12;
            grid4.Children.Add(border11);

            Border border12 = new Border();
            border12.BorderBrush = Brushes.Black;
            border12.BorderThickness = new Thickness(0, 0, 1, 1);
            border12.Height = 20;
            border12.Width = CST_GRD_WIDTH1;
            border12.Child = grid4;
            subStackPanel.Children.Add(border12);

            // chWidth keeps a running total of the widths of the header columns built so far. Here
            // it grows by CST_GRD_WIDTH1, the checkbox row's width.
            chWidth += (int)(border.Width);

            ExcelDataColumn column0 = new ExcelDataColumn();
            // IsChecked is a bool?, so only true maps to ☑; false and null both give □. The mark
            // comes from the value just restored or defaulted above.
            if (childItem.IsChecked == true)
            {
                column0.dArea = "☑";
            }
            else
            {
                column0.dArea = "□";
            }
            column0.semester = textBlock1.Text;
            column0.unit = textBlock2.Text;
            column0.uName = textBlock3.Text;
            column0.full1 = textBlock4.Text;
            // The per-unit column has no gray cells, so each gray field stays empty. full1 through
            // fullT copy the strings shown in the four score rows, in the same order.
            column0.gray1 = string.Empty;
            column0.full2 = textBlock5.Text;
            column0.gray2 = string.Empty;
            column0.full3 = textBlock6.Text;
            column0.gray3 = string.Empty;
            column0.fullT = textBlock12.Text;
            column0.gray4 = string.Empty;
            column0.space = " ";
            // space and judge get the same fixed values for every column, whatever the input.
            column0.judge = "判定";

            // Each call appends exactly one entry, so ed.column lists columns in the order these
            // methods are called.
            this.ed.column.Add(column0);

            return subStackPanel;
        }

        /// <summary>
        /// Builds a summary column titled by name and sized at a fixed 70. It has a checkbox row, a
        /// 61-high name cell colored by GetBackgroundColor(name), then four score rows, each
        /// pairing the number with a dark-gray blank cell. Name registration, checkbox restore,
        /// handler wiring, chWidth and ed.column work as in CreateHeaderControl_ABC_OFF, with name
        /// in place of the unit name.
        /// </summary>
        private StackPanel CreateTerminateHeaderControl(int count, string name,
            int fScoreChiH, int fScoreShiH, int fScoreIndH, int totalScoreH)
        {
            StackPanel ret = new StackPanel();

            ret.Name = "stkOn" + count.ToString("0##");
            ret.Orientation = Orientation.Vertical;
            ret.Margin = new Thickness(0);
            this.stkHeader.RegisterName(ret.Name, ret);

            CheckBox chk = new CheckBox();
            chk.Name = "chkOn" + count.ToString("0##");
            if (count - 1 < this._lstColumnOnOffInfo.Count)
            {
                // The saved check state is looked up by this column's name, passed to the same
                // JudgeSaveCheckBoxInfoNumber used for unit names. The count - 1 test gates the
                // restore exactly as in the per-unit column.
                int no = JudgeSaveCheckBoxInfoNumber(name);
                chk.IsChecked = this._lstColumnOnOffInfo[no].check;
            }
            else
            {
                chk.IsChecked = true;
            }
            // As above, IsChecked is set before the handlers are attached, so the restored value
            // does not trigger them. Removing before adding keeps a single subscription.
            chk.RemoveHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(chkOnXXX_Checked));
            chk.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(chkOnXXX_Checked));

            chk.RemoveHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(chkOnXXX_Unchecked));
            chk.AddHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(chkOnXXX_Unchecked));

            chk.HorizontalAlignment = HorizontalAlignment.Center;
            chk.VerticalAlignment = VerticalAlignment.Center;

            this.stkHeader.RegisterName(chk.Name, chk);

            Border bd1 = new Border();
            bd1.BorderBrush = Brushes.Black;
            bd1.BorderThickness = new Thickness(0, 1, 1, 0);
            bd1.Height = 20;
            // This column is 70 wide instead of CST_GRD_WIDTH1. That 70, taken from bd1, is what
            // chWidth receives further down.
            bd1.Width = 70;
            bd1.Child = chk;
            ret.Children.Add(bd1);

            TextBlock txb1 = new TextBlock();
            txb1.Text = name;
            txb1.VerticalAlignment = VerticalAlignment.Center;
            txb1.HorizontalAlignment = HorizontalAlignment.Center;
            txb1.FontFamily = new FontFamily(CST_FONT_MS);
            txb1.FontSize = CST_FONT_SIZE1;

            Border bd2 = new Border();
            bd2.BorderBrush = Brushes.Black;
            bd2.BorderThickness = new Thickness(0, 1, 1, 1);
            // A single 61-high cell with top, right and bottom edges takes the place of the
            // semester, unit-number and unit-name rows of the per-unit column.
            bd2.Height = 61;
            bd2.Width = 70;
            bd2.Child = txb1;
            // The cell color depends only on name, through GetBackgroundColor. The text block on
            // top of it keeps its own default background.
            bd2.Background = GetBackgroundColor(name);
            ret.Children.Add(bd2);

            // Each score row here has two grid columns: 34 wide for the right-aligned number, and
            // CST_GRD_WIDTH1 wide for a dark-gray filler Label. The pattern repeats for the other
            // three scores.
            Grid grd1 = new Grid();
            ColumnDefinition colD1 = new ColumnDefinition();
            ColumnDefinition colD2 = new ColumnDefinition();
            colD1.Width = new GridLength(34);
            colD2.Width = new GridLength(CST_GRD_WIDTH1);
            grd1.ColumnDefinitions.Add(colD1);
            grd1.ColumnDefinitions.Add(colD2);

            TextBlock txb2 = new TextBlock();
            txb2.Text = fScoreChiH.ToString();
            txb2.FontFamily = new FontFamily(CST_FONT_MS);
            txb2.FontSize = CST_FONT_SIZE1;
            txb2.TextAlignment = TextAlignment.Right;
            txb2.VerticalAlignment = VerticalAlignment.Center;
            txb2.HorizontalAlignment = HorizontalAlignment.Center;
            txb2.Width = CST_CHK_WIDTH2;

            Border bd3 = new Border();
            bd3.SetValue(Grid.ColumnProperty, 0);
            bd3.SetValue(Grid.RowProperty, 0);
            bd3.BorderBrush = Brushes.Black;
            bd3.BorderThickness = new Thickness(0, 0, 1, 1);
            bd3.Height = 20;
            bd3.Width = 34;
            bd3.Child = txb2;

            Label label = new Label();
            // Content is an empty string, not null, so label.Content.ToString() further down
            // returns an empty gray field instead of throwing.
            label.Content = "";
            label.FontFamily = new FontFamily(CST_FONT_MS);
            label.FontSize = 9;
            label.Background = Brushes.DarkGray;

            Border bd4 = new Border();
            bd4.SetValue(Grid.ColumnProperty, 1);
            bd4.SetValue(Grid.RowProperty, 0);
            bd4.BorderBrush = Brushes.Black;
            bd4.BorderThickness = new Thickness(0, 0, 1, 1);
            bd4.Height = 20;
            bd4.Width = CST_GRD_WIDTH1;
            bd4.Child = label;

            // bd3 and bd4 already carry Grid.Column 0 and 1, so adding them here places the number
            // on the left and the gray filler on the right.
            grd1.Children.Add(bd3);
            grd1.Children.Add(bd4);

            // The outer border is 70 wide, matching the checkbox and name rows, so all rows of the
            // summary column line up.
            Border bd9 = new Border();
            bd9.BorderBrush = Brushes.Black;
            bd9.BorderThickness = new Thickness(0, 0, 1, 1);
            bd9.Height = 20;
            bd9.Width = 70;
            bd9.Child = grd1;
            ret.Children.Add(bd9);

            Grid grd2 = new Grid();
            ColumnDefinition colD3 = new ColumnDefinition();
            ColumnDefinition colD4 = new ColumnDefinition();
            colD3.Width = new GridLength(34);
            colD4.Width = new GridLength(CST_GRD_WIDTH1);
            grd2.ColumnDefinitions.Add(colD3);
            grd2.ColumnDefinitions.Add(colD4);

            TextBlock txb3 = new TextBlock();
            txb3.Text = fScoreShiH.ToString();
            txb3.FontFamily = new FontFamily(CST_FONT_MS);
            txb3.FontSize = CST_FONT_SIZE1;
            txb3.TextAlignment = TextAlignment.Right;
            txb3.VerticalAlignment = VerticalAlignment.Center;
            txb3.HorizontalAlignment = HorizontalAlignment.Center;
            txb3.Width = CST_CHK_WIDTH2;

            Border bd5 = new Border();
            bd5.SetValue(Grid.ColumnProperty, 0);
            bd5.BorderBrush = Brushes.Black;
            bd5.BorderThickness = new Thickness(0, 0, 1, 1);
            bd5.Height = 20;
            bd5.Width = 34;
            bd5.Child = txb3;

            Label label2 = new Label();
            label2.Content = "";
            label2.FontFamily = new FontFamily(CST_FONT_MS);
            label2.FontSize = 9;
            label2.Background = Brushes.DarkGray;

            Border bd6 = new Border();
            bd6.SetValue(Grid.ColumnProperty, 1);
            bd6.BorderBrush = Brushes.Black;
            bd6.BorderThickness = new Thickness(0, 0, 1, 1);
            bd6.Height = 20;
            bd6.Width = CST_GRD_WIDTH1;
            bd6.Child = label2;

            grd2.Children.Add(bd5);
            grd2.Children.Add(bd6);

            Border bd10 = new Border();
            bd10.BorderBrush = Brushes.Black;
            bd10.BorderThickness = new Thickness(0, 0, 1, 1);
            bd10.Height = 20;
            bd10.Width = 70;
            bd10.Child = grd2;
            ret.Children.Add(bd10);

            Grid grd3 = new Grid();
            ColumnDefinition colD5 = new ColumnDefinition();
            ColumnDefinition colD6 = new ColumnDefinition();
            colD5.Width = new GridLength(34);
            colD6.Width = new GridLength(CST_GRD_WIDTH1);
            grd3.ColumnDefinitions.Add(colD5);
            grd3.ColumnDefinitions.Add(colD6);

            TextBlock txb4 = new TextBlock();
            txb4.Text = fScoreIndH.ToString();
            txb4.FontFamily = new FontFamily(CST_FONT_MS);
            txb4.FontSize = CST_FONT_SIZE1;
            txb4.TextAlignment = TextAlignment.Right;
            txb4.VerticalAlignment = VerticalAlignment.Center;
            txb4.HorizontalAlignment = HorizontalAlignment.Center;
            txb4.Width = CST_CHK_WIDTH2;

            Border bd7 = new Border();
            bd7.SetValue(Grid.ColumnProperty, 0);
            bd7.BorderBrush = Brushes.Black;
            bd7.BorderThickness = new Thickness(0, 0, 1, 1);
            bd7.Height = 20;
            bd7.Width = 34;
            bd7.Child = txb4;

            Label label3 = new Label();
            label3.Content = "";
            label3.FontFamily = new FontFamily(CST_FONT_MS);
            label3.FontSize = 9;
            label3.Background = Brushes.DarkGray;

            Border bd8 = new Border();
            bd8.SetValue(Grid.ColumnProperty, 1);
            bd8.BorderBrush = Brushes.Black;
            bd8.BorderThickness = new Thickness(0, 0, 1, 1);
            bd8.Height = 20;
            bd8.Width = CST_GRD_WIDTH1;
            bd8.Child = label3;

            grd3.Children.Add(bd7);
            grd3.Children.Add(bd8);

            Border bd11 = new Border();
            bd11.BorderBrush = Brushes.Black;
            bd11.BorderThickness = new Thickness(0, 0, 1, 1);
            bd11.Height = 20;
            bd11.Width = 70;
            bd11.Child = grd3;
            ret.Children.Add(bd11);

            Grid grd4 = new Grid();
            ColumnDefinition colD7 = new ColumnDefinition();
            ColumnDefinition colD8 = new ColumnDefinition();
            colD7.Width = new GridLength(34);
            colD8.Width = new GridLength(CST_GRD_WIDTH1);
            grd4.ColumnDefinitions.Add(colD7);
            grd4.ColumnDefinitions.Add(colD8);

            TextBlock txb5 = new TextBlock();
            txb5.Text = totalScoreH.ToString();
            txb5.FontFamily = new FontFamily(CST_FONT_MS);
            txb5.FontSize = CST_FONT_SIZE1;
            txb5.TextAlignment = TextAlignment.Right;
            txb5.VerticalAlignment = VerticalAlignment.Center;
            txb5.HorizontalAlignment = HorizontalAlignment.Center;
            txb5.Width = CST_CHK_WIDTH2;

            Border bd14 = new Border();
            bd14.SetValue(Grid.ColumnProperty, 0);
            bd14.BorderBrush = Brushes.Black;
            bd14.BorderThickness = new Thickness(0, 0, 1, 1);
            bd14.Height = 20;
            bd14.Width = 34;
            bd14.Child = txb5;

            Label label4 = new Label();
            label4.Content = "";
            label4.FontFamily = new FontFamily(CST_FONT_MS);
            label4.FontSize = 9;
            label4.Background = Brushes.DarkGray;

            Border bd12 = new Border();
            bd12.SetValue(Grid.ColumnProperty, 1);
            bd12.BorderBrush = Brushes.Black;
            bd12.BorderThickness = new Thickness(0, 0, 1, 1);
            bd12.Height = 20;
            bd12.Width = CST_GRD_WIDTH1;
            bd12.Child = label4;

            grd4.Children.Add(bd14);
            grd4.Children.Add(bd12);

            Border bd13 = new Border();
            bd13.BorderBrush = Brushes.Black;
            bd13.BorderThickness = new Thickness(0, 0, 1, 1);
            bd13.Height = 20;
            bd13.Width = 70;
            bd13.Child = grd4;
            ret.Children.Add(bd13);

            // 幅計算に
            this.chWidth += (int)(bd1.Width);

            // As in the per-unit column, only IsChecked == true yields ☑. Here semester carries
            // the summary name and unit and uName stay empty. Each gray field copies its label's
            // empty Content, and the four full fields copy the score texts.
            ExcelDataColumn ec = new ExcelDataColumn();
            if (chk.IsChecked == true)
            {
                ec.dArea = "☑";
            }
            else
            {
                ec.dArea = "□";
            }
            ec.semester = txb1.Text;
            ec.unit = string.Empty;
            ec.uName = string.Empty;
            ec.full1 = txb2.Text;
            ec.gray1 = label.Content.ToString();
            ec.full2 = txb3.Text;
            ec.gray2 = label2.Content.ToString();
            ec.full3 = txb4.Text;
            ec.gray3 = label3.Content.ToString();
            ec.fullT = txb5.Text;
            ec.gray4 = label4.Content.ToString();
            ec.space = " ";
            ec.judge = "判定";

            // One entry per summary column is appended to the same list as the per-unit entries,
            // so its position follows the order of calls.
            this.ed.column.Add(ec);

            return ret;
        }
    }
}
