/*
 * Builds one column of the viewpoint spreadsheet header as a 70-pixel-wide vertical stack of eight
 * bordered rows, and records the same texts for Excel output. The rows hold an output on/off
 * checkbox, the semester, the unit number, the unit name, a row of two caption labels and three
 * rows of paired scores. The stack and its checkbox are registered in the stkHeader name scope
 * under names built from count, so they can be found by name later. Each call also adds to the
 * shared chWidth total and appends one entry to ed.column, so calling it once per column in order
 * keeps the width and the Excel column list in step with the header.
 */
using Lorrelix.DBIO;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace Lorrelix.View {
    public partial class ViewpointSpreadsheetWprint : UserControl {

        /// <summary>
        /// Returns the finished stack for one column and does not place it in any layout. Each
        /// score pair puts the H value in the left cell and the K value in the right cell. Passing
        /// -1 for a K value leaves its cell blank; an H value is always printed, -1 included.
        /// </summary>
        private StackPanel CreateHeaderControl_ABC_OFF(
                int count
                , ViewPointHeaderInfoForSingakusya wprint
                , int fScoreChiH
                , int fScoreShiH
                , int totalScoreH
                , int fScoreChiK
                , int fScoreShiK
                , int totalScoreK
                ) {
            StackPanel stackPanel1 = new StackPanel();
            // "0##" pads count to at least three digits, so count 5 gives "stkOn005" and count
            // 1234 gives "stkOn1234".
            stackPanel1.Name = "stkOn" + (count).ToString("0##");
            stackPanel1.Orientation = Orientation.Vertical;
            stackPanel1.Margin = new Thickness(0);
            // A WPF name scope takes each name once, so registering the same count twice on
            // stkHeader throws instead of replacing the earlier control.
            stkHeader.RegisterName(stackPanel1.Name, stackPanel1);

            // 1段目
            CheckBox chk = new CheckBox();
            // Shares the count-based suffix with the stack, so column 5 gets "chkOn005" and can be
            // paired with "stkOn005".
            chk.Name = "chkOn" + (count).ToString("0##");
            // スプレッドシートの列の出力ステータスの初期設定。
            if (count - 1 < _lstColumnOnOffInfo.Count) {
                // The saved state is taken from the index that JudgeSaveCheckBoxInfoNumber returns
                // for the unit name, not from count. That index must lie inside
                // _lstColumnOnOffInfo, or the lookup throws.
                int outputIndex = this.JudgeSaveCheckBoxInfoNumber(wprint.UnitName);
                chk.IsChecked = _lstColumnOnOffInfo[outputIndex].check;
            } else {
                // A column with no saved state starts out included in the output.
                chk.IsChecked = true;
            }
            // IsChecked is set above, before these handlers are attached, so setting the starting
            // state does not run chkOnXXX_Checked or chkOnXXX_Unchecked. Removing each handler
            // before adding it leaves exactly one subscription per event.
            chk.RemoveHandler(System.Windows.Controls.Primitives.ToggleButton.CheckedEvent, new RoutedEventHandler(chkOnXXX_Checked));
            chk.AddHandler(System.Windows.Controls.Primitives.ToggleButton.CheckedEvent, new RoutedEventHandler(chkOnXXX_Checked));
            chk.RemoveHandler(System.Windows.Controls.Primitives.ToggleButton.UncheckedEvent, new RoutedEventHandler(chkOnXXX_Unchecked));
            chk.AddHandler(System.Windows.Controls.Primitives.ToggleButton.UncheckedEvent, new RoutedEventHandler(chkOnXXX_Unchecked));
            chk.HorizontalAlignment = HorizontalAlignment.Center;
            chk.VerticalAlignment = VerticalAlignment.Center;

            // Registered separately from its stack because FindName looks up registered names, not
            // the parent-child tree.
            stkHeader.RegisterName(chk.Name, chk);

            Border b1 = new Border();
            b1.BorderBrush = System.Windows.Media.Brushes.Black;
            // Only the top and right lines are drawn. Stacked cells then share one horizontal
            // line, and neighbouring columns share one vertical line.
            b1.BorderThickness = new Thickness(0, 1, 1, 0);
            b1.Height = 20;
            b1.Width = 70;
            b1.Child = chk;
            stackPanel1.Children.Add(b1);

            // 2段目
            TextBlock block = new TextBlock();
            // The same TextBlock text is copied into the Excel entry below, so the screen and the
            // export show the same value.
            block.Text = wprint.Semester.ToString();
            block.VerticalAlignment = VerticalAlignment.Center;
            block.HorizontalAlignment = HorizontalAlignment.Center;
            block.FontFamily = new FontFamily(CST_FONT_MS);
            block.FontSize = CST_FONT_SIZE1;

            Border b2 = new Border();
            b2.BorderBrush = System.Windows.Media.Brushes.Black;
            b2.BorderThickness = new Thickness(0, 1, 1, 0);
            b2.Height = 20;
            b2.Width = 70;
            b2.Child = block;
            stackPanel1.Children.Add(b2);

            // 3段目
            TextBlock block2 = new TextBlock();
            // For example, unit number 7 is shown as "7回".
            block2.Text = wprint.UnitNumber.ToString() + "回";
            block2.VerticalAlignment = VerticalAlignment.Center;
            block2.HorizontalAlignment = HorizontalAlignment.Center;
            block2.FontFamily = new FontFamily(CST_FONT_MS);
            block2.FontSize = CST_FONT_SIZE1;
            Border b3 = new Border();
            b3.BorderBrush = System.Windows.Media.Brushes.Black;
            b3.BorderThickness = new Thickness(0, 1, 1, 0);
            b3.Height = 20;
            b3.Width = 70;
            b3.Child = block2;
            stackPanel1.Children.Add(b3);

            // 4段目
            TextBlock block3 = new TextBlock();
            block3.Text = wprint.UnitName;
            block3.TextAlignment = TextAlignment.Center;
            block3.VerticalAlignment = VerticalAlignment.Center;
            block3.HorizontalAlignment = HorizontalAlignment.Center;
            // A unit name of up to 10 characters uses CST_FONT_SIZE4. An 11-character name
            // switches to CST_FONT_SIZE5 and also gets a tooltip.
            if (block3.Text.Length <= 10) {
                block3.FontSize = CST_FONT_SIZE4;
            }
            else {
                // The full name is also shown as a tooltip, so text that still does not fit the
                // 70-pixel cell can be read in full.
                block3.FontSize = CST_FONT_SIZE5;
                block3.ToolTip = block3.Text;
            }

            Border b4 = new Border();
            b4.BorderBrush = System.Windows.Media.Brushes.Black;
            // This row also draws a bottom line, which closes the upper block of four rows before
            // the grid rows begin.
            b4.BorderThickness = new Thickness(0, 1, 1, 1);
            // This row is one pixel taller than the others, which leaves room for its extra bottom
            // line.
            b4.Height = 21;
            b4.Width = 70;
            b4.Child = block3;
            stackPanel1.Children.Add(b4);

            // 5段目
            Grid grid5 = new Grid();
            // Only two column definitions are added to the grid. A child whose Grid.Column is 2 is
            // therefore placed in the last column, the second one.
            ColumnDefinition[] cd5 = new ColumnDefinition[3];
            cd5[0] = new ColumnDefinition();
            cd5[1] = new ColumnDefinition();
            // The columns are 34 + 35 = 69 pixels wide. With the outer border's 1-pixel right
            // line, that fills the 70-pixel column width.
            cd5[0].Width = new System.Windows.GridLength(34);
            cd5[1].Width = new System.Windows.GridLength(35);
            grid5.ColumnDefinitions.Add(cd5[0]);
            grid5.ColumnDefinitions.Add(cd5[1]);

            Label label1 = new Label();
            label1.Content = CST_HEADER_HYOUKAP;
            label1.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            label1.FontSize = 9;
            Border b41 = new Border();
            b41.SetValue(Grid.ColumnProperty, 0);
            b41.SetValue(Grid.RowProperty, 0);
            b41.BorderBrush = System.Windows.Media.Brushes.Black;
            b41.BorderThickness = new Thickness(0, 0, 1, 1);
            b41.Height = 20;
            b41.Width = 34;
            b41.Child = label1;

            Label label2 = new Label();
            label2.Content = CST_HEADER_KAKUNINP;
            label2.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            label2.FontSize = 9;
            Border b42 = new Border();
            // Column index 2 is beyond the two defined columns, so the grid places this label in
            // the 35-pixel right column.
            b42.SetValue(Grid.ColumnProperty, 2);
            b42.SetValue(Grid.RowProperty, 0);
            b42.BorderBrush = System.Windows.Media.Brushes.Black;
            b42.BorderThickness = new Thickness(0, 0, 1, 1);
            b42.Height = 20;
            b42.Width = 35;
            b42.Child = label2;

            grid5.Children.Add(b41);
            grid5.Children.Add(b42);

            // This border and the ones under it draw right and bottom lines. After the upper
            // block, each lower row therefore closes itself with its own bottom line.
            Border b5 = new Border();
            b5.BorderBrush = System.Windows.Media.Brushes.Black;
            b5.BorderThickness = new Thickness(0, 0, 1, 1);
            b5.Height = 20;
            b5.Width = 70;
            b5.Child = grid5;
            stackPanel1.Children.Add(b5);

            // 6段目
            Grid grid6 = new Grid();
            ColumnDefinition[] cd6 = new ColumnDefinition[3];
            cd6[0] = new ColumnDefinition();
            cd6[1] = new ColumnDefinition();
            cd6[0].Width = new System.Windows.GridLength(34);
            cd6[1].Width = new System.Windows.GridLength(35);
            grid6.ColumnDefinitions.Add(cd6[0]);
            grid6.ColumnDefinitions.Add(cd6[1]);

            TextBlock block61 = new TextBlock();
            // The left cell always prints the number.
            block61.Text = fScoreChiH.ToString();
            block61.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            block61.FontSize = CST_FONT_SIZE1;
            block61.TextAlignment = TextAlignment.Right;
            block61.VerticalAlignment = VerticalAlignment.Center;
            block61.HorizontalAlignment = HorizontalAlignment.Center;
            block61.Width = CST_CHK_WIDTH2;

            Border b61 = new Border();
            b61.SetValue(Grid.ColumnProperty, 0);
            b61.BorderBrush = System.Windows.Media.Brushes.Black;
            b61.BorderThickness = new Thickness(0, 0, 1, 1);
            b61.Height = 20;
            b61.Width = 34;
            b61.Child = block61;

            TextBlock block62 = new TextBlock();
            // -1 in the right cell means there is no value to show, so the cell is left blank. Any
            // other number, including 0, is printed.
            block62.Text = (fScoreChiK == -1) ? string.Empty : fScoreChiK.ToString();
            block62.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            block62.FontSize = CST_FONT_SIZE1;
            block62.TextAlignment = TextAlignment.Right;
            block62.VerticalAlignment = VerticalAlignment.Center;
            block62.HorizontalAlignment = HorizontalAlignment.Center;
            block62.Width = CST_CHK_WIDTH2;
            Border b62 = new Border();
            b62.SetValue(Grid.ColumnProperty, 2);
            b62.BorderBrush = System.Windows.Media.Brushes.Black;
            b62.BorderThickness = new Thickness(0, 0, 1, 1);
            b62.Height = 20;
            b62.Width = 35;
            b62.Child = block62;

            grid6.Children.Add(b61);
            grid6.Children.Add(b62);

            Border b6 = new Border();
            b6.BorderBrush = System.Windows.Media.Brushes.Black;
            b6.BorderThickness = new Thickness(0, 0, 1, 1);
            b6.Height = 20;
            b6.Width = 70;
            b6.Child = grid6;
            stackPanel1.Children.Add(b6);

            // 7段目
            Grid grid7 = new Grid();
            ColumnDefinition[] cd7 = new ColumnDefinition[3];
            cd7[0] = new ColumnDefinition();
            cd7[1] = new ColumnDefinition();
            cd7[0].Width = new System.Windows.GridLength(34);
            cd7[1].Width = new System.Windows.GridLength(35);
            grid7.ColumnDefinitions.Add(cd7[0]);
            grid7.ColumnDefinitions.Add(cd7[1]);

            TextBlock block71 = new TextBlock();
            block71.Text = fScoreShiH.ToString();
            block71.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            block71.FontSize = CST_FONT_SIZE1;
            block71.TextAlignment = TextAlignment.Right;
            block71.VerticalAlignment = VerticalAlignment.Center;
            block71.HorizontalAlignment = HorizontalAlignment.Center;
            block71.Width = CST_CHK_WIDTH2;
            Border b71 = new Border();
            b71.SetValue(Grid.ColumnProperty, 0);
            b71.BorderBrush = System.Windows.Media.Brushes.Black;
            b71.BorderThickness = new Thickness(0, 0, 1, 1);
            b71.Height = 20;
            b71.Width = 34;
            b71.Child = block71;

            TextBlock block72 = new TextBlock();
            // Blanked on -1 in the same way as the previous row's right cell.
            block72.Text = (fScoreShiK == -1) ? string.Empty : fScoreShiK.ToString();
            block72.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            block72.FontSize = CST_FONT_SIZE1;
            block72.TextAlignment = TextAlignment.Right;
            block72.VerticalAlignment = VerticalAlignment.Center;
            block72.HorizontalAlignment = HorizontalAlignment.Center;
            block72.Width = CST_CHK_WIDTH2;
            Border b72 = new Border();
            b72.SetValue(Grid.ColumnProperty, 2);
            b72.BorderBrush = System.Windows.Media.Brushes.Black;
            b72.BorderThickness = new Thickness(0, 0, 1, 1);
            b72.Height = 20;
            b72.Width = 35;
            b72.Child = block72;

            grid7.Children.Add(b71);
            grid7.Children.Add(b72);
            Border b7 = new Border();
            b7.BorderBrush = System.Windows.Media.Brushes.Black;
            b7.BorderThickness = new Thickness(0, 0, 1, 1);
            b7.Height = 20;
            b7.Width = 70;
            b7.Child = grid7;
            stackPanel1.Children.Add(b7);

            // 8段目
            Grid grid8 = new Grid();
            ColumnDefinition[] cd8 = new ColumnDefinition[3];
            cd8[0] = new ColumnDefinition();
            cd8[1] = new ColumnDefinition();
            cd8[0].Width = new System.Windows.GridLength(34);
            cd8[1].Width = new System.Windows.GridLength(35);
            grid8.ColumnDefinitions.Add(cd8[0]);
            grid8.ColumnDefinitions.Add(cd8[1]);

            TextBlock block81 = new TextBlock();
            block81.Text = totalScoreH.ToString();
            block81.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            block81.FontSize = CST_FONT_SIZE1;
            block81.TextAlignment = TextAlignment.Right;
            block81.VerticalAlignment = VerticalAlignment.Center;
            block81.HorizontalAlignment = HorizontalAlignment.Center;
            block81.Width = CST_CHK_WIDTH2;
            Border b81 = new Border();
            b81.SetValue(Grid.ColumnProperty, 0);
            b81.BorderBrush = System.Windows.Media.Brushes.Black;
            b81.BorderThickness = new Thickness(0, 0, 1, 1);
            b81.Height = 20;
            b81.Width = 34;
            b81.Child = block81;

            TextBlock block82 = new TextBlock();
            // Blanked on -1 as well. The empty text is also what the Excel entry receives for
            // fullTV.
            block82.Text = (totalScoreK == -1) ? string.Empty : totalScoreK.ToString();
            block82.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            block82.FontSize = CST_FONT_SIZE1;
            block82.TextAlignment = TextAlignment.Right;
            block82.VerticalAlignment = VerticalAlignment.Center;
            block82.HorizontalAlignment = HorizontalAlignment.Center;
            block82.Width = CST_CHK_WIDTH2;
            Border b82 = new Border();
            b82.SetValue(Grid.ColumnProperty, 2);
            b82.BorderBrush = System.Windows.Media.Brushes.Black;
            b82.BorderThickness = new Thickness(0, 0, 1, 1);
            b82.Height = 20;
            b82.Width = 35;
            b82.Child = block82;

            grid8.Children.Add(b81);
            grid8.Children.Add(b82);
            Border b8 = new Border();
            b8.BorderBrush = System.Windows.Media.Brushes.Black;
            b8.BorderThickness = new Thickness(0, 0, 1, 1);
            b8.Height = 20;
            b8.Width = 70;
            b8.Child = grid8;
            stackPanel1.Children.Add(b8);

            // Adds 70 to the running header width on each call. Creating ten columns adds 700.
            chWidth += (int)b1.Width;

            // Excel用のデータ
            ViewpointSpreadsheetWprint.ExcelDataColumn edc
                = new ViewpointSpreadsheetWprint.ExcelDataColumn();
            // The mark reflects the checkbox state at the moment the column is built. Toggling it
            // later does not change this entry by itself.
            if (chk.IsChecked == true)
                edc.dArea = "☑";
            else
                edc.dArea = "□";
            // The Excel fields are read back from the controls just built, so blank K cells and
            // the "回" suffix carry over unchanged.
            edc.semester = block.Text;
            edc.unit = block2.Text;
            edc.uName = block3.Text;
            edc.eva1 = label1.Content.ToString();
            // The gray fields are always written as empty strings, one next to each label or score
            // pair.
            edc.gray1 = string.Empty;
            edc.veri1 = label2.Content.ToString();
            edc.full1E = block61.Text;
            edc.gray2 = string.Empty;
            edc.full1V = block62.Text;
            edc.full2E = block71.Text;
            edc.gray3 = string.Empty;
            edc.full2V = block72.Text;
            edc.fullTE = block81.Text;
            edc.gray4 = string.Empty;
            edc.fullTV = block82.Text;
            // These three header texts are written as fixed values and do not appear anywhere in
            // this column's on-screen stack.
            edc.eva2 = CST_HEADER_HYOUKAP;
            edc.judge = "判定";
            edc.veri2 = CST_HEADER_KAKUNINP;
            // Entries are appended in call order, so ed.column lines up with the order in which
            // header columns are created.
            ed.column.Add(edc);

            // The stack, its checkbox and the Excel entry have all been registered or recorded by
            // this point. Dropping the returned stack therefore still leaves its names in
            // stkHeader and its entry in ed.column.
            return stackPanel1;
        }

    }
}
