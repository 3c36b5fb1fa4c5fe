/*
 * Builds, for the print spreadsheet view, one vertical header column per call: a checkbox cell, a
 * cell showing the item name on a name-dependent background, then four 20-high rows holding an
 * evaluation caption and three integer scores. Both builders register the panel and its checkbox
 * by numbered name in stkHeader's name scope, restore the checkbox state from _lstColumnOnOffInfo
 * when a saved entry covers the position, and wire the shared check and uncheck handlers. Each
 * call also adds the column's width to chWidth and appends a matching ExcelDataColumn to
 * ed.column, so the calling order fixes the record order and the running width. The first builder
 * makes double-width columns with a dark gray second cell in each row; the ABC builder makes
 * single-width columns with no gray cells.
 */
using Microsoft.Win32;
using NetOffice.ExcelApi;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NetOffice.ExcelApi.Enums;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Collections.Concurrent;
using FenteRix;
using System.Drawing.Printing;

namespace Lorrelix.View
{
    /// <summary>
    /// ViewpointSpreadsheetWprint.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewpointSpreadsheetWprint : UserControl
    {
        /// <summary>
        /// Returns one double-width header column (2 × CST_GRD_WIDTH1) for the item at position
        /// count, showing fScoreChiH, fScoreShiH and totalScoreH. The panel is returned rather than
        /// added to any parent here, but its names are already registered and its record already
        /// appended to ed.column when this returns.
        /// </summary>
        private StackPanel CreateTerminateHeaderControl_CHECK_OFF(int count
                                                                , string name
                                                                , int fScoreChiH
                                                                , int fScoreShiH
                                                                , int totalScoreH
                                                                , int fScoreChiK
                                                                , int fScoreShiK
                                                                , int totalScoreK)
        {
            // The custom format "0##" pads to at least three digits: count 5 gives "stkOn005",
            // count 12 gives "stkOn012", and count 1234 gives "stkOn1234".
            StackPanel _result = new StackPanel()
            {
                Name = "stkOn" + count.ToString("0##"),
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0),
            };
            // Registering in stkHeader's name scope lets the panel be found by name later; WPF
            // throws if the name is already registered, so the same count must not be built twice
            // in one scope unless the earlier name is unregistered first. The ABC builder uses the
            // same prefixes, so both builders share one numbering.
            this.stkHeader.RegisterName(_result.Name, _result);
            System.Windows.Controls.CheckBox chk;
            {
                // The checkbox uses the same padded count as its panel, so the two pair up as
                // stkOnNNN and chkOnNNN.
                chk = new System.Windows.Controls.CheckBox()
                {
                    Name = "chkOn" + count.ToString("0##"),
                };
                // A saved state is used only when count - 1 falls inside the saved list. For
                // example, with three saved entries, count 3 gives 2 < 3 and restores, while count
                // 4 takes the default. The entry read is the one JudgeSaveCheckBoxInfoNumber
                // returns for the name, not entry count - 1.
                if (count - 1 < _lstColumnOnOffInfo.Count)
                {
                    int cnt = JudgeSaveCheckBoxInfoNumber(name);
                    chk.IsChecked = _lstColumnOnOffInfo[cnt].check;
                }
                else
                {
                    // Positions beyond the saved entries start checked.
                    chk.IsChecked = true;
                }

                // IsChecked is assigned above, before these handlers are attached, so setting the
                // initial state does not run chkOnXXX_Checked or chkOnXXX_Unchecked for this box.
                // Removing each handler before adding it keeps a single subscription per event; on
                // a freshly created checkbox the removal finds nothing.
                chk.RemoveHandler(System.Windows.Controls.Primitives.ToggleButton.CheckedEvent, new RoutedEventHandler(this.chkOnXXX_Checked));
                chk.AddHandler(System.Windows.Controls.Primitives.ToggleButton.CheckedEvent, new RoutedEventHandler(this.chkOnXXX_Checked));
                chk.RemoveHandler(System.Windows.Controls.Primitives.ToggleButton.UncheckedEvent, new RoutedEventHandler(this.chkOnXXX_Unchecked));
                chk.AddHandler(System.Windows.Controls.Primitives.ToggleButton.UncheckedEvent, new RoutedEventHandler(this.chkOnXXX_Unchecked));
                chk.HorizontalAlignment = HorizontalAlignment.Center;
                chk.VerticalAlignment = VerticalAlignment.Center;
                // The checkbox is registered under the same duplicate-name rule as the panel.
                this.stkHeader.RegisterName(chk.Name, chk);
                // The top cell draws its top and right edges. No cell in the column draws a left
                // edge, so columns placed side by side meet on a single line instead of a doubled
                // one.
                Border bor = new Border()
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 1, 1, 0),
                    Height = 20,
                    Width = CST_GRD_WIDTH1 * 2,
                    Child = chk
                };
                _result.Children.Add(bor);
            }

            // The item name is shown as given and is later copied into the record's semester field
            // from this TextBlock's Text.
            TextBlock tblK = new TextBlock()
            {
                Text = name,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                FontFamily = new FontFamily(CST_FONT_MS),
                FontSize = CST_FONT_SIZE1,
            };
            // The name cell is 61 high, so with the checkbox cell and four 20-high rows the column
            // stacks to 20 + 61 + 4 × 20 = 161. This border's Width is also what gets added to
            // chWidth at the end.
            var _borderOn1Ci = new Border()
            {
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(0, 1, 1, 1),
                Height = 61,
                Width = CST_GRD_WIDTH1 * 2,
                Child = tblK,
                Background = this.GetBackgroundColor(name),
            };
            _result.Children.Add(_borderOn1Ci);
            Label label;
            Label label1;
            {
                // Each row is a two-column grid of widths W - 1 and W (W = CST_GRD_WIDTH1),
                // totalling 2W - 1. That fits inside the 2W outer border less its 1-unit right
                // edge; for example, W = 30 gives 29 + 30 = 59 inside a 60-wide border.
                Grid grd = new Grid();
                ColumnDefinition[] columndef = new ColumnDefinition[3];
                columndef[0] = new ColumnDefinition();
                columndef[1] = new ColumnDefinition();
                columndef[0].Width = new System.Windows.GridLength(CST_GRD_WIDTH1 - 1);
                columndef[1].Width = new System.Windows.GridLength(CST_GRD_WIDTH1);
                grd.ColumnDefinitions.Add(columndef[0]);
                grd.ColumnDefinitions.Add(columndef[1]);

                //-評価P
                label = new Label
                {
                    Content = CST_HEADER_HYOUKAP,
                    FontFamily = new FontFamily(CST_FONT_MS),
                    FontSize = 9
                };
                // The caption cell is W - 1 wide to match its grid column, and draws only right
                // and bottom edges like every row cell below it.
                Border bor1 = new Border
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                    Height = 20,
                    Width = CST_GRD_WIDTH1 - 1,
                    Child = label
                };
                Grid.SetColumn(bor1, 0);
                Grid.SetRow(bor1, 0);
                // The dark gray right cell has empty content; that empty string later becomes
                // gray1 in the record.
                label1 = new Label
                {
                    Content = "",
                    FontFamily = new FontFamily(CST_FONT_MS),
                    FontSize = 9,
                    Background = Brushes.DarkGray,
                };
                Border bor2 = new Border
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                    Height = 20,
                    Width = CST_GRD_WIDTH1,
                    Child = label1
                };
                Grid.SetColumn(bor2, 1);
                Grid.SetRow(bor2, 0);

                grd.Children.Add(bor1);
                grd.Children.Add(bor2);
                // The outer row border is 2W wide, the same width as the checkbox and name cells
                // above it, so all rows line up in one column.
                Border bor0 = new Border()
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                    Height = 20,
                    Width = CST_GRD_WIDTH1 * 2,
                    Child = grd
                };
                _result.Children.Add(bor0);
            }
            
            //-第１観点学年
            TextBlock tbl1E;
            Label lbl1Gray;
            {
                // This row repeats the caption row's two-column layout, with the first score in
                // the left cell.
                Grid grd = new Grid();
                ColumnDefinition[] columndef = new ColumnDefinition[3];
                columndef[0] = new ColumnDefinition();
                columndef[1] = new ColumnDefinition();
                columndef[0].Width = new System.Windows.GridLength(CST_GRD_WIDTH1 - 1);
                columndef[1].Width = new System.Windows.GridLength(CST_GRD_WIDTH1);
                grd.ColumnDefinitions.Add(columndef[0]);
                grd.ColumnDefinitions.Add(columndef[1]);
                // The score is right-aligned inside a block of width CST_CHK_WIDTH2, and that
                // block is centred in the cell.
                tbl1E = new TextBlock
                {
                    Text = fScoreChiH.ToString(),
                    FontFamily = new FontFamily(CST_FONT_MS),
                    FontSize = CST_FONT_SIZE1,
                    TextAlignment = TextAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Width = CST_CHK_WIDTH2
                };
                Border bor1E = new Border
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                    Height = 20,
                    Width = CST_GRD_WIDTH1 - 1,
                    Child = tbl1E
                };
                Grid.SetColumn(bor1E, 0);
                // The empty gray filler's content becomes gray2 in the record.
                lbl1Gray = new Label
                {
                    Content = "",
                    FontFamily = new FontFamily(CST_FONT_MS),
                    FontSize = 9,
                    Background = Brushes.DarkGray,
                };
                Border bor1Gray = new Border
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                    Height = 20,
                    Width = CST_GRD_WIDTH1,
                    Child = lbl1Gray
                };
                Grid.SetColumn(bor1Gray, 1);
                grd.Children.Add(bor1E);
                grd.Children.Add(bor1Gray);
                Border bor1 = new Border()
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                    Height = 20,
                    Width = CST_GRD_WIDTH1 * 2,
                    Child = grd
                };
                _result.Children.Add(bor1);
            }

            //-第２観点学年
            TextBlock tbl2E;
            Label lbl2Gray;
            {
                // This row has the same layout again, with the second score on the left.
                Grid grd = new Grid();
                ColumnDefinition[] columndef = new ColumnDefinition[3];
                columndef[0] = new ColumnDefinition();
                columndef[1] = new ColumnDefinition();
                columndef[0].Width = new System.Windows.GridLength(CST_GRD_WIDTH1 - 1);
                columndef[1].Width = new System.Windows.GridLength(CST_GRD_WIDTH1);
                grd.ColumnDefinitions.Add(columndef[0]);
                grd.ColumnDefinitions.Add(columndef[1]);
                tbl2E = new TextBlock
                {
                    Text = fScoreShiH.ToString(),
                    FontFamily = new FontFamily(CST_FONT_MS),
                    FontSize = CST_FONT_SIZE1,
                    TextAlignment = TextAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Width = CST_CHK_WIDTH2
                };
                Border bor2E = new Border
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                    Height = 20,
                    Width = CST_GRD_WIDTH1 - 1,
                    Child = tbl2E
                };
                Grid.SetColumn(bor2E, 0);
                // The empty gray filler's content becomes gray3 in the record.
                lbl2Gray = new Label
                {
                    Content = "",
                    FontFamily = new FontFamily(CST_FONT_MS),
                    FontSize = 9,
                    Background = Brushes.DarkGray,
                };
                Border bor2Gray = new Border
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                    Height = 20,
                    Width = CST_GRD_WIDTH1,
                    Child = lbl2Gray
                };
                Grid.SetColumn(bor2Gray, 1);
                grd.Children.Add(bor2E);
                grd.Children.Add(bor2Gray);
                Border bor2 = new Border()
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                    Height = 20,
                    Width = CST_GRD_WIDTH1 * 2,
                    Child = grd
                };
                _result.Children.Add(bor2);
            }

            //-合計
            TextBlock tblTotalE;
            Label lblTotalGray;
            {
                // The last row has the same layout; totalScoreH is shown exactly as passed and is
                // not computed from the two scores here.
                Grid grd = new Grid();
                ColumnDefinition[] columndef = new ColumnDefinition[3];
                columndef[0] = new ColumnDefinition();
                columndef[1] = new ColumnDefinition();
                columndef[0].Width = new System.Windows.GridLength(CST_GRD_WIDTH1 - 1);
                columndef[1].Width = new System.Windows.GridLength(CST_GRD_WIDTH1);
                grd.ColumnDefinitions.Add(columndef[0]);
                grd.ColumnDefinitions.Add(columndef[1]);
                tblTotalE = new TextBlock
                {
                    Text = totalScoreH.ToString(),
                    FontFamily = new FontFamily(CST_FONT_MS),
                    FontSize = CST_FONT_SIZE1,
                    TextAlignment = TextAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Width = CST_CHK_WIDTH2
                };
                Border borTotalE = new Border
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                    Height = 20,
                    Width = CST_GRD_WIDTH1 - 1,
                    Child = tblTotalE
                };
                Grid.SetColumn(borTotalE, 0);
                // The empty gray filler's content becomes gray4 in the record.
                lblTotalGray = new Label
                {
                    Content = "",
                    FontFamily = new FontFamily(CST_FONT_MS),
                    FontSize = 9,
                    Background = Brushes.DarkGray,
                };
                Border borTotalGray = new Border
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                    Height = 20,
                    Width = CST_GRD_WIDTH1,
                    Child = lblTotalGray
                };
                Grid.SetColumn(borTotalGray, 1);
                grd.Children.Add(borTotalE);
                grd.Children.Add(borTotalGray);
                Border borTotal = new Border()
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                    Height = 20,
                    Width = CST_GRD_WIDTH1 * 2,
                    Child = grd
                };
                _result.Children.Add(borTotal);
            }

            //-保存用Excel情報更新
            this.chWidth += (int)_borderOn1Ci.Width;
            // The record is filled from the texts of the controls just built, so the saved values
            // and the displayed values are the same strings.
            var exCol = new ExcelDataColumn();
            // IsChecked is nullable; only true gives ☑, while false or null gives □. The state is
            // captured at build time, and this method does not revisit the record after a later
            // toggle.
            if (chk.IsChecked == true)
            {
                exCol.dArea = "☑";
            }
            else
            {
                exCol.dArea = "□";
            }
            exCol.semester = tblK.Text;
            // Fields with no counterpart in this header column are stored as empty strings.
            exCol.unit = string.Empty;
            exCol.uName = string.Empty;
            // eva1 takes the caption label's content, which was set from CST_HEADER_HYOUKAP, so
            // eva1 and eva2 hold the same text.
            exCol.eva1 = label.Content.ToString();
            exCol.gray1 = label1.Content.ToString();
            exCol.veri1 = string.Empty;
            exCol.full1E = tbl1E.Text;
            exCol.gray2 = lbl1Gray.Content.ToString();
            exCol.full1V = string.Empty;
            exCol.full2E = tbl2E.Text;
            exCol.gray3 = lbl2Gray.Content.ToString();
            exCol.full2V = string.Empty;
            exCol.fullTE = tblTotalE.Text;
            exCol.gray4 = lblTotalGray.Content.ToString();
            exCol.fullTV = string.Empty;
            exCol.eva2 = CST_HEADER_HYOUKAP;
            // The judge and veri2 columns are fixed texts and do not depend on the item.
            exCol.judge = "判定";
            exCol.veri2 = CST_HEADER_KAKUNINP;
            // Appending ties each record's position in ed.column to the order in which columns are
            // built.
            this.ed.column.Add(exCol);
            return _result;
        }

        /// <summary>
        /// Builds the same sequence as the double-width builder, but at single width W: each row
        /// has one W - 1 cell inside a W-wide border, and there are no gray cells. The record's
        /// gray fields are therefore blank strings rather than label contents, and the panel and
        /// checkbox use the same stkOn and chkOn numbering.
        /// </summary>
        private StackPanel CreateTerminateHeaderControl_ABC_CHECK_OFF(int count
                                                                , string name
                                                                , int fScoreChiH
                                                                , int fScoreShiH
                                                                , int totalScoreH
                                                                , int fScoreChiK
                                                                , int fScoreShiK
                                                                , int totalScoreK)
        {
            StackPanel _result = new StackPanel()
            {
                Name = "stkOn" + count.ToString("0##"),
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0),
            };
            // The registration follows the same duplicate-name rule; a count already used by
            // either builder in this scope makes registration throw.
            this.stkHeader.RegisterName(_result.Name, _result);
            System.Windows.Controls.CheckBox chk;
            {
                chk = new System.Windows.Controls.CheckBox()
                {
                    Name = "chkOn" + count.ToString("0##"),
                };
                // The saved state is restored by the same rule as in the double-width builder, and
                // positions past the saved list default to checked.
                if (count - 1 < _lstColumnOnOffInfo.Count)
                {
                    int cnt = JudgeSaveCheckBoxInfoNumber(name);
                    chk.IsChecked = _lstColumnOnOffInfo[cnt].check;
                }
                else
                {
                    chk.IsChecked = true;
                }

                // As above, the handlers are attached only after the initial IsChecked is set, and
                // each is removed before being added so that exactly one remains.
                chk.RemoveHandler(System.Windows.Controls.Primitives.ToggleButton.CheckedEvent, new RoutedEventHandler(this.chkOnXXX_Checked));
                chk.AddHandler(System.Windows.Controls.Primitives.ToggleButton.CheckedEvent, new RoutedEventHandler(this.chkOnXXX_Checked));
                chk.RemoveHandler(System.Windows.Controls.Primitives.ToggleButton.UncheckedEvent, new RoutedEventHandler(this.chkOnXXX_Unchecked));
                chk.AddHandler(System.Windows.Controls.Primitives.ToggleButton.UncheckedEvent, new RoutedEventHandler(this.chkOnXXX_Unchecked));
                chk.HorizontalAlignment = HorizontalAlignment.Center;
                chk.VerticalAlignment = VerticalAlignment.Center;
                this.stkHeader.RegisterName(chk.Name, chk);
                // The checkbox cell is W wide here, matching the single-width rows below it.
                Border bor = new Border()
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 1, 1, 0),
                    Height = 20,
                    Width = CST_GRD_WIDTH1,
                    Child = chk
                };
                _result.Children.Add(bor);
            }

            TextBlock tblK = new TextBlock()
            {
                Text = name,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                FontFamily = new FontFamily(CST_FONT_MS),
                FontSize = CST_FONT_SIZE1,
            };
            // The name cell is W wide and 61 high, so chWidth grows by W for this column, for
            // example 30 when W = 30.
            var _borderOn1Ci = new Border()
            {
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(0, 1, 1, 1),
                Height = 61,
                Width = CST_GRD_WIDTH1,
                Child = tblK,
                Background = this.GetBackgroundColor(name),
            };
            _result.Children.Add(_borderOn1Ci);
            Label label;
            {
                // The grid has one column of W - 1, which fits inside the W-wide border less its
                // 1-unit right edge.
                Grid grd = new Grid();
                ColumnDefinition[] columndef = new ColumnDefinition[3];
                columndef[0] = new ColumnDefinition();
                columndef[0].Width = new System.Windows.GridLength(CST_GRD_WIDTH1 - 1);
                grd.ColumnDefinitions.Add(columndef[0]);

                //-評価P
                label = new Label
                {
                    Content = CST_HEADER_HYOUKAP,
                    FontFamily = new FontFamily(CST_FONT_MS),
                    FontSize = 9
                };
                Border bor1 = new Border
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                    Height = 20,
                    Width = CST_GRD_WIDTH1 - 1,
                    Child = label
                };
                Grid.SetColumn(bor1, 0);
                Grid.SetRow(bor1, 0);

                grd.Children.Add(bor1);
                Border bor0 = new Border()
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                    Height = 20,
                    Width = CST_GRD_WIDTH1,
                    Child = grd
                };
                _result.Children.Add(bor0);
            }

            //-第１観点学年
            TextBlock tbl1E;
            {
                // The first score row has one W - 1 cell only, with no gray filler beside it.
                Grid grd = new Grid();
                ColumnDefinition[] columndef = new ColumnDefinition[3];
                columndef[0] = new ColumnDefinition();
                columndef[0].Width = new System.Windows.GridLength(CST_GRD_WIDTH1 - 1);
                grd.ColumnDefinitions.Add(columndef[0]);
                tbl1E = new TextBlock
                {
                    Text = fScoreChiH.ToString(),
                    FontFamily = new FontFamily(CST_FONT_MS),
                    FontSize = CST_FONT_SIZE1,
                    TextAlignment = TextAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Width = CST_CHK_WIDTH2
                };
                Border bor1E = new Border
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                    Height = 20,
                    Width = CST_GRD_WIDTH1 - 1,
                    Child = tbl1E
                };
                Grid.SetColumn(bor1E, 0);
                grd.Children.Add(bor1E);
                Border bor1 = new Border()
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                    Height = 20,
                    Width = CST_GRD_WIDTH1,
                    Child = grd
                };
                _result.Children.Add(bor1);
            }

            //-第２観点学年
            TextBlock tbl2E;
            {
                // The second score row follows the same single-cell layout.
                Grid grd = new Grid();
                ColumnDefinition[] columndef = new ColumnDefinition[3];
                columndef[0] = new ColumnDefinition();
                columndef[0].Width = new System.Windows.GridLength(CST_GRD_WIDTH1 - 1);
                grd.ColumnDefinitions.Add(columndef[0]);
                tbl2E = new TextBlock
                {
                    Text = fScoreShiH.ToString(),
                    FontFamily = new FontFamily(CST_FONT_MS),
                    FontSize = CST_FONT_SIZE1,
                    TextAlignment = TextAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Width = CST_CHK_WIDTH2
                };
                Border bor2E = new Border
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                    Height = 20,
                    Width = CST_GRD_WIDTH1 - 1,
                    Child = tbl2E
                };
                Grid.SetColumn(bor2E, 0);
                grd.Children.Add(bor2E);
                Border bor2 = new Border()
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                    Height = 20,
                    Width = CST_GRD_WIDTH1,
                    Child = grd
                };
                _result.Children.Add(bor2);
            }

            //-合計
            TextBlock tblTotalE;
            {
                // The total row uses the same single-cell layout and shows totalScoreH as passed.
                Grid grd = new Grid();
                ColumnDefinition[] columndef = new ColumnDefinition[3];
                columndef[0] = new ColumnDefinition();
                columndef[0].Width = new System.Windows.GridLength(CST_GRD_WIDTH1 - 1);
                grd.ColumnDefinitions.Add(columndef[0]);
                tblTotalE = new TextBlock
                {
                    Text = totalScoreH.ToString(),
                    FontFamily = new FontFamily(CST_FONT_MS),
                    FontSize = CST_FONT_SIZE1,
                    TextAlignment = TextAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Width = CST_CHK_WIDTH2
                };
                Border borTotalE = new Border
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                    Height = 20,
                    Width = CST_GRD_WIDTH1 - 1,
                    Child = tblTotalE
                };
                Grid.SetColumn(borTotalE, 0);
                grd.Children.Add(borTotalE);
                Border borTotal = new Border()
                {
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                    Height = 20,
                    Width = CST_GRD_WIDTH1,
                    Child = grd
                };
                _result.Children.Add(borTotal);
            }

            //-保存用Excel情報更新
            this.chWidth += (int)_borderOn1Ci.Width;
            var exCol = new ExcelDataColumn();
            // Only IsChecked == true records ☑; an unchecked or null state records □.
            if (chk.IsChecked == true)
            {
                exCol.dArea = "☑";
            }
            else
            {
                exCol.dArea = "□";
            }
            exCol.semester = tblK.Text;
            exCol.unit = string.Empty;
            exCol.uName = string.Empty;
            exCol.eva1 = label.Content.ToString();
            // The gray fields are set directly to empty strings because this layout has no gray
            // cells; every other field is filled the same way as in the double-width builder.
            exCol.gray1 = string.Empty;
            exCol.veri1 = string.Empty;
            exCol.full1E = tbl1E.Text;
            exCol.gray2 = string.Empty;
            exCol.full1V = string.Empty;
            exCol.full2E = tbl2E.Text;
            exCol.gray3 = string.Empty;
            exCol.full2V = string.Empty;
            exCol.fullTE = tblTotalE.Text;
            exCol.gray4 = string.Empty;
            exCol.fullTV = string.Empty;
            exCol.eva2 = CST_HEADER_HYOUKAP;
            exCol.judge = "判定";
            exCol.veri2 = CST_HEADER_KAKUNINP;
            // The record is appended in call order, alongside any records added by the
            // double-width builder.
            this.ed.column.Add(exCol);
            return _result;
        }

    }
}
