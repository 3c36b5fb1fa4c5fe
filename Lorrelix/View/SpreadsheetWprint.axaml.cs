/*
 * Builds one vertically stacked header column for the spreadsheet view and records the same text
 * as an ExcelDataColumn for the report. CreateTerminateHeaderControl stacks six cells from top to
 * bottom: a check box, the name, a row of header labels, and three score rows. Each of the last
 * four is a three-cell grid whose middle cell is an empty dark gray label. Named elements are
 * registered in stkHeader's name scope, and the check state is restored from _lstColumnOnOffInfo
 * when saved info exists. Each call adds to the shared chWidth total and appends one entry to
 * ed.column, so both grow by one column per call.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lorrelix.View
{
    public partial class ViewpointSpreadsheetWprint : UserControl
    {
        /// <summary>
        /// ヘッダー部
        /// </summary>
        private StackPanel CreateTerminateHeaderControl(int count,        //通番
                                                              string name,         //終了名,
                                                              int fScoreChiH,
                                                              int fScoreShiH,
                                                              int totalScoreH,
                                                              int fScoreChiK,
                                                              int fScoreShiK,
                                                              int totalScoreK)
        {
            // Outer container for this column; every cell below is appended to it in display
            // order, so the order of the Children.Add calls is the visual order from top to
            // bottom.
            StackPanel stackpanel1 = new StackPanel();
            // The "0##" format pads count to at least three digits, so count 7 gives "stkOn007"
            // and count 1234 gives "stkOn1234"; the same suffix is used for the check box name,
            // which ties the two elements to one column.
            stackpanel1.Name = "stkOn" + count.ToString("0##");
            stackpanel1.Orientation = Orientation.Vertical;
            stackpanel1.Margin = new Thickness(0, 0, 0, 0);

            // Registering makes the panel findable by name through stkHeader's name scope. WPF
            // throws if the same name is already registered there, so each count must be used only
            // once per scope.
            this.stkHeader.RegisterName(stackpanel1.Name, stackpanel1);

            //チェックボックスの作成
            CheckBox cb = new CheckBox();
            // Same suffix as the panel name, so a column number maps to both its panel and its
            // check box.
            cb.Name = "chkOn" + count.ToString("0##");


            //ON/OFF情報が保存されていた場合は、それを適用する。
            int chkInfoCnt;


            // count is treated as 1-based here: saved info is used only while count - 1 is below
            // the number of saved entries. For example, with 2 saved entries, counts 1 and 2
            // restore the saved state, and count 3 falls to the default.
            if ((count - 1) < _lstColumnOnOffInfo.Count())
            {
                // The saved entry is looked up by name, not by position, so the index used on the
                // next line comes from JudgeSaveCheckBoxInfoNumber and may differ from count - 1.
                chkInfoCnt = JudgeSaveCheckBoxInfoNumber(name);
                cb.IsChecked = _lstColumnOnOffInfo[chkInfoCnt].check;
            }
            else
            {
                // Columns with no saved entry start checked.
                cb.IsChecked = true; // デフォルトはONにしておく
            }

            // いったんイベントをすべてクリアしてから登録
            cb.RemoveHandler(CheckBox.CheckedEvent, new RoutedEventHandler(this.chkOnXXX_Checked));
            cb.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(this.chkOnXXX_Checked));
            cb.RemoveHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(this.chkOnXXX_Unchecked));
            cb.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(this.chkOnXXX_Unchecked));

            cb.HorizontalAlignment = HorizontalAlignment.Center;
            cb.VerticalAlignment = VerticalAlignment.Center;

            // The check box is registered in the same scope as its panel, so it can be found later
            // by the "chkOn" name.
            this.stkHeader.RegisterName(cb.Name, cb);



            // Check box cell, 20 high, with only top and right edges drawn. Its width,
            // CST_CHK_WIDTH, is the one added to chWidth at the end.
            Border border1 = new Border()
            {
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(0, 1, 1, 0),
                Height = 20,
                Width = CST_CHK_WIDTH,
                Child = cb
            };
            stackpanel1.Children.Add(border1);

            // Name cell text; the same text is copied into the report entry as semester.
            TextBlock tb = new TextBlock();
            tb.Text = name;
            tb.VerticalAlignment = VerticalAlignment.Center;
            tb.HorizontalAlignment = HorizontalAlignment.Center;

            tb.FontFamily = new FontFamily(CST_FONT_MS);
            tb.FontSize = CST_FONT_SIZE1;
            // Name cell, 61 high with top, right and bottom edges; its fill comes from
            // GetBackgroundColor(name), so columns with the same name get the same color.
            Border border2 = new Border()
            {
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(0, 1, 1, 1),
                Height = 61,
                Width = CST_CHK_WIDTH,
                Child = tb,
                Background = GetBackgroundColor(name)
            };
            stackpanel1.Children.Add(border2);

            //-----------------------------

            Grid gridR = new Grid();
            // Every grid row below uses this three-column layout. The first column is one unit
            // narrower than the other two, and all four grids repeat these widths so their cells
            // line up vertically.
            ColumnDefinition[] cd = new ColumnDefinition[3];
            cd[0] = new ColumnDefinition();
            cd[1] = new ColumnDefinition();
            cd[2] = new ColumnDefinition();
            cd[0].Width = new GridLength(CST_GRD_WIDTH1 - 1);
            cd[1].Width = new GridLength(CST_GRD_WIDTH1);
            cd[2].Width = new GridLength(CST_GRD_WIDTH1);
            gridR.ColumnDefinitions.Add(cd[0]);
            gridR.ColumnDefinitions.Add(cd[1]);
            gridR.ColumnDefinitions.Add(cd[2]);

            //左区                
            Label labA1 = new Label();
            // Left header label; its content is also copied into the report entry as eva1.
            labA1.Content = CST_HEADER_HYOUKAP;
            labA1.FontFamily = new FontFamily(CST_FONT_MS);
            labA1.FontSize = 9;

            Border border3 = new Border();
            Grid.SetColumn(border3, 0);
            Grid.SetRow(border3, 0);
            border3.BorderBrush = Brushes.Black;
            border3.BorderThickness = new Thickness(0, 0, 1, 1);
            border3.Height = 20;
            // The left cell's border is fixed at 34 wide, while the middle and right cells use
            // CST_GRD_WIDTH1. The same pattern repeats in every score row.
            border3.Width = 34;
            border3.Child = labA1;

            // The middle cell of every row is an empty label on a dark gray fill; its empty
            // content is what the report receives as gray1 to gray4.
            Label labA2 = new Label();
            labA2.Content = "";
            labA2.FontFamily = new FontFamily(CST_FONT_MS);
            labA2.FontSize = 9;
            labA2.Background = Brushes.DarkGray;

            Border border4 = new Border();
            Grid.SetColumn(border4, 1);
            Grid.SetRow(border4, 0);
            border4.BorderBrush = Brushes.Black;
            border4.BorderThickness = new Thickness(0, 0, 1, 1);
            border4.Height = 20;
            border4.Width = CST_GRD_WIDTH1;
            border4.Child = labA2;

            Label labA3 = new Label();
            // Right header label; its content is copied to the report as veri1.
            labA3.Content = CST_HEADER_KAKUNINP;
            labA3.FontFamily = new FontFamily(CST_FONT_MS);
            labA3.FontSize = 9;

            Border border5 = new Border();
            Grid.SetColumn(border5, 2);
            Grid.SetRow(border5, 0);
            border5.BorderBrush = Brushes.Black;
            border5.BorderThickness = new Thickness(0, 0, 1, 1);
            border5.Height = 20;
            border5.Width = CST_GRD_WIDTH1;
            border5.Child = labA3;


            // Cells are placed by Grid.SetColumn, so the order in which they are added does not
            // change their positions.
            gridR.Children.Add(border3);
            gridR.Children.Add(border4);
            gridR.Children.Add(border5);

            #region 3行目
            // Wraps the header-label grid in a 20-high border of width CST_GRD_WIDTH2 so it spans
            // the three columns as one stacked row.
            Border border3_3 = new Border()
            {
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(0, 0, 1, 1),
                Height = 20,
                Width = CST_GRD_WIDTH2,
                Child = gridR
            };
            stackpanel1.Children.Add(border3_3);
            #endregion

            //-----------------------------

            Grid gridM = new Grid();
            ColumnDefinition[] cd2 = new ColumnDefinition[3];
            cd2[0] = new ColumnDefinition();
            cd2[1] = new ColumnDefinition();
            cd2[2] = new ColumnDefinition();
            cd2[0].Width = new GridLength(CST_GRD_WIDTH1 - 1);
            cd2[1].Width = new GridLength(CST_GRD_WIDTH1);
            cd2[2].Width = new GridLength(CST_GRD_WIDTH1);
            gridM.ColumnDefinitions.Add(cd2[0]);
            gridM.ColumnDefinitions.Add(cd2[1]);
            gridM.ColumnDefinitions.Add(cd2[2]);

            //左区                
            TextBlock lab2A1 = new TextBlock();
            // The H values are always shown as numbers, so an H value of -1 appears as "-1".
            lab2A1.Text = fScoreChiH.ToString();
            lab2A1.FontFamily = new FontFamily(CST_FONT_MS);
            lab2A1.FontSize = CST_FONT_SIZE1;
            lab2A1.TextAlignment = TextAlignment.Right;
            lab2A1.VerticalAlignment = VerticalAlignment.Center;
            lab2A1.HorizontalAlignment = HorizontalAlignment.Center;
            // A fixed text width with right alignment keeps digits of different lengths aligned on
            // their right edges inside the centered block.
            lab2A1.Width = CST_CHK_WIDTH2;

            Border border10 = new Border();
            Grid.SetColumn(border10, 0);
            border10.BorderBrush = Brushes.Black;
            border10.BorderThickness = new Thickness(0, 0, 1, 1);
            border10.Height = 20;
            border10.Width = 34;
            border10.Child = lab2A1;

            Label lab2A2 = new Label();
            lab2A2.Content = "";
            lab2A2.FontFamily = new FontFamily(CST_FONT_MS);
            lab2A2.FontSize = 9;
            lab2A2.Background = Brushes.DarkGray;

            Border border11 = new Border();
            Grid.SetColumn(border11, 1);
            border11.BorderBrush = Brushes.Black;
            border11.BorderThickness = new Thickness(0, 0, 1, 1);
            border11.Height = 20;
            border11.Width = CST_GRD_WIDTH1;
            border11.Child = lab2A2;

            TextBlock lab2A3 = new TextBlock();
            // For K values, -1 means blank: -1 is shown as an empty cell, and any other value,
            // such as 12, is shown as "12". The same rule applies to fScoreShiK and totalScoreK
            // below.
            lab2A3.Text = (fScoreChiK == -1) ? string.Empty : fScoreChiK.ToString();
            lab2A3.FontFamily = new FontFamily(CST_FONT_MS);
            lab2A3.FontSize = CST_FONT_SIZE1;
            lab2A3.TextAlignment = TextAlignment.Right;
            lab2A3.VerticalAlignment = VerticalAlignment.Center;
            lab2A3.HorizontalAlignment = HorizontalAlignment.Center;
            lab2A3.Width = CST_CHK_WIDTH2;

            Border border12 = new Border();
            Grid.SetColumn(border12, 2);
            border12.BorderBrush = Brushes.Black;
            border12.BorderThickness = new Thickness(0, 0, 1, 1);
            border12.Height = 20;
            border12.Width = CST_GRD_WIDTH1;
            border12.Child = lab2A3;


            gridM.Children.Add(border10);
            gridM.Children.Add(border11);
            gridM.Children.Add(border12);

            #region 2行目
            // This row of fScoreChiH and fScoreChiK is added after the header labels, so it sits
            // directly below them.
            Border border2_3 = new Border()
            {
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(0, 0, 1, 1),
                Height = 20,
                Width = CST_GRD_WIDTH2,
                Child = gridM
            };
            stackpanel1.Children.Add(border2_3);
            #endregion

            // Third row of values, built the same way: fScoreShiH on the left and fScoreShiK on
            // the right.
            Grid gridL = new Grid();
            ColumnDefinition[] cd3 = new ColumnDefinition[3];
            cd3[0] = new ColumnDefinition();
            cd3[1] = new ColumnDefinition();
            cd3[2] = new ColumnDefinition();
            cd3[0].Width = new GridLength(CST_GRD_WIDTH1 - 1);
            cd3[1].Width = new GridLength(CST_GRD_WIDTH1);
            cd3[2].Width = new GridLength(CST_GRD_WIDTH1);
            gridL.ColumnDefinitions.Add(cd3[0]);
            gridL.ColumnDefinitions.Add(cd3[1]);
            gridL.ColumnDefinitions.Add(cd3[2]);
            //左区
            TextBlock lab3A1 = new TextBlock();
            lab3A1.Text = fScoreShiH.ToString();
            lab3A1.FontFamily = new FontFamily(CST_FONT_MS);
            lab3A1.FontSize = CST_FONT_SIZE1;
            lab3A1.TextAlignment = TextAlignment.Right;
            lab3A1.VerticalAlignment = VerticalAlignment.Center;
            lab3A1.HorizontalAlignment = HorizontalAlignment.Center;
            lab3A1.Width = CST_CHK_WIDTH2;

            Border border16 = new Border();
            Grid.SetColumn(border16, 0);
            border16.BorderBrush = Brushes.Black;
            border16.BorderThickness = new Thickness(0, 0, 1, 1);
            border16.Height = 20;
            border16.Width = 34;
            border16.Child = lab3A1;

            Label lab3A2 = new Label();
            lab3A2.Content = "";
            lab3A2.FontFamily = new FontFamily(CST_FONT_MS);
            lab3A2.FontSize = 9;
            lab3A2.Background = Brushes.DarkGray;

            Border border17 = new Border();
            Grid.SetColumn(border17, 1);
            border17.BorderBrush = Brushes.Black;
            border17.BorderThickness = new Thickness(0, 0, 1, 1);
            border17.Height = 20;
            border17.Width = CST_GRD_WIDTH1;
            border17.Child = lab3A2;

            TextBlock lab3A3 = new TextBlock();
            // -1 leaves the cell empty, as with fScoreChiK.
            lab3A3.Text = (fScoreShiK == -1) ? string.Empty : fScoreShiK.ToString();
            lab3A3.FontFamily = new FontFamily(CST_FONT_MS);
            lab3A3.FontSize = CST_FONT_SIZE1;
            lab3A3.TextAlignment = TextAlignment.Right;
            lab3A3.VerticalAlignment = VerticalAlignment.Center;
            lab3A3.HorizontalAlignment = HorizontalAlignment.Center;
            lab3A3.Width = CST_CHK_WIDTH2;

            Border border18 = new Border();
            Grid.SetColumn(border18, 2);
            border18.BorderBrush = Brushes.Black;
            border18.BorderThickness = new Thickness(0, 0, 1, 1);
            border18.Height = 20;
            border18.Width = CST_GRD_WIDTH1;
            border18.Child = lab3A3;


            gridL.Children.Add(border16);
            gridL.Children.Add(border17);
            gridL.Children.Add(border18);

            #region 3行目
            Border border4_3 = new Border()
            {
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(0, 0, 1, 1),
                Height = 20,
                Width = CST_GRD_WIDTH2,
                Child = gridL
            };
            // Appended after the fScoreChi row, so the fScoreShi row sits below it.
            stackpanel1.Children.Add(border4_3);
            #endregion

            // Last row, built the same way: totalScoreH on the left and totalScoreK on the right.
            Grid gridK = new Grid();
            ColumnDefinition[] cd4 = new ColumnDefinition[3];
            cd4[0] = new ColumnDefinition();
            cd4[1] = new ColumnDefinition();
            cd4[2] = new ColumnDefinition();
            cd4[0].Width = new GridLength(CST_GRD_WIDTH1 - 1);
            cd4[1].Width = new GridLength(CST_GRD_WIDTH1);
            cd4[2].Width = new GridLength(CST_GRD_WIDTH1);
            gridK.ColumnDefinitions.Add(cd4[0]);
            gridK.ColumnDefinitions.Add(cd4[1]);
            gridK.ColumnDefinitions.Add(cd4[2]);
            //左区
            TextBlock lab4A1 = new TextBlock();
            lab4A1.Text = totalScoreH.ToString();
            lab4A1.FontFamily = new FontFamily(CST_FONT_MS);
            lab4A1.FontSize = CST_FONT_SIZE1;
            lab4A1.TextAlignment = TextAlignment.Right;
            lab4A1.VerticalAlignment = VerticalAlignment.Center;
            lab4A1.HorizontalAlignment = HorizontalAlignment.Center;
            lab4A1.Width = CST_CHK_WIDTH2;

            Border border22 = new Border();
            Grid.SetColumn(border22, 0);
            border22.BorderBrush = Brushes.Black;
            border22.BorderThickness = new Thickness(0, 0, 1, 1);
            border22.Height = 20;
            border22.Width = 34;
            border22.Child = lab4A1;

            Label lab4A2 = new Label();
            lab4A2.Content = "";
            lab4A2.FontFamily = new FontFamily(CST_FONT_MS);
            lab4A2.FontSize = 9;
            lab4A2.Background = Brushes.DarkGray;

            Border border23 = new Border();
            Grid.SetColumn(border23, 1);
            border23.BorderBrush = Brushes.Black;
            border23.BorderThickness = new Thickness(0, 0, 1, 1);
            border23.Height = 20;
            border23.Width = CST_GRD_WIDTH1;
            border23.Child = lab4A2;

            TextBlock lab4A3 = new TextBlock();
            // -1 leaves the total cell empty, as with the other K values.
            lab4A3.Text = (totalScoreK == -1) ? string.Empty : totalScoreK.ToString();
            lab4A3.FontFamily = new FontFamily(CST_FONT_MS);
            lab4A3.FontSize = CST_FONT_SIZE1;
            lab4A3.TextAlignment = TextAlignment.Right;
            lab4A3.VerticalAlignment = VerticalAlignment.Center;
            lab4A3.HorizontalAlignment = HorizontalAlignment.Center;
            lab4A3.Width = CST_CHK_WIDTH2;

            Border border24 = new Border();
            Grid.SetColumn(border24, 2);
            border24.BorderBrush = Brushes.Black;
            border24.BorderThickness = new Thickness(0, 0, 1, 1);
            border24.Height = 20;
            border24.Width = CST_GRD_WIDTH1;
            border24.Child = lab4A3;


            gridK.Children.Add(border22);
            gridK.Children.Add(border23);
            gridK.Children.Add(border24);

            #region 4行目
            Border border5_3 = new Border()
            {
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(0, 0, 1, 1),
                Height = 20,
                Width = CST_GRD_WIDTH2,
                Child = gridK
            };
            // Appending this border makes the total row the last cell of the column.
            stackpanel1.Children.Add(border5_3);
            #endregion

            // Only the check cell's width is added to the shared chWidth total. The cast truncates
            // any fraction, so a width of 40.6 would add 40.
            chWidth += (int)border1.Width;

            //帳票用データ
            ExcelDataColumn exColumn = new ExcelDataColumn();
            // The report mark reflects the state set above, restored or defaulted. Because
            // IsChecked is nullable, only an explicit true gives the checked mark.
            if (cb.IsChecked == true)
            {
                exColumn.dArea = "☑";
            }
            else
            {
                exColumn.dArea = "□";
            }
            // Report fields are read back from the built controls rather than from the parameters,
            // so the report carries exactly the shown text, including empty strings where a K
            // value was -1.
            exColumn.semester = tb.Text;
            // Unit and unit name have no value for this header column and are left empty.
            exColumn.unit = string.Empty;
            exColumn.uName = String.Empty;
            exColumn.eva1 = labA1.Content.ToString();
            exColumn.gray1 = labA2.Content.ToString();
            exColumn.veri1 = labA3.Content.ToString();
            // The left and right cells of each score row map to the E and V fields in pairs: full1
            // for the fScoreChi row, full2 for the fScoreShi row, and fullT for the total row.
            exColumn.full1E = lab2A1.Text;
            exColumn.gray2 = lab2A2.Content.ToString();
            exColumn.full1V = lab2A3.Text;
            exColumn.full2E = lab3A1.Text;
            exColumn.gray3 = lab3A2.Content.ToString();
            exColumn.full2V = lab3A3.Text;
            exColumn.fullTE = lab4A1.Text;
            exColumn.gray4 = lab4A2.Content.ToString();
            exColumn.fullTV = lab4A3.Text;
            // These three header texts are set directly rather than read from controls, and judge
            // is a fixed literal.
            exColumn.eva2 = CST_HEADER_HYOUKAP;
            exColumn.judge = "判定";
            exColumn.veri2 = CST_HEADER_KAKUNINP;
            // One entry is appended per call, in call order, so ed.column lists the header columns
            // in the order they were built.
            ed.column.Add(exColumn);

            // The caller is responsible for placing the returned panel in the layout.
            return stackpanel1;
        }

    }
}
