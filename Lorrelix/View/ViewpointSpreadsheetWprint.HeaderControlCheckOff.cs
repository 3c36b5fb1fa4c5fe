/*
 * Builds one header column of the evaluation spreadsheet for the layout in which the evaluation
 * and verification columns are hidden, and records the same column for xlsx output. The column is
 * a vertical StackPanel of fixed 70-wide cells: a show/hide checkbox, the semester, the unit
 * count, the unit name, an evaluation title row, two score rows and a total row. The checkbox and
 * panel are registered by name in the stkHeader name scope. The checkbox state is restored from
 * _lstColumnOnOffInfo when an entry exists. The method then adds the column width to chWidth and
 * appends an ExcelDataColumn to ed.column, so each call leaves both the screen header and the
 * export data one column longer.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.WindowsAPICodePack.Dialogs;
using Lorrelix.DBIO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Encodings.Web;
using System.Collections.Concurrent;

namespace Lorrelix.View
{
    /// <summary>
    /// ViewpointSpreadsheetWprint.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewpointSpreadsheetWprint : UserControl
    {
        /// <summary>評価・確認列非表示</summary>
        private StackPanel CreateHeaderControl_CHECK_OFF(int count, ViewPointHeaderInfoForSingakusya wprint, int fScoreChiH, int fScoreShiH, int totalScoreH, int fScoreChiK, int fScoreShiK, int totalScoreK)
        {
            // スタックパネルのインスタンスを作成
            StackPanel stkOn = new StackPanel();
            // The custom format "0##" pads the number to three digits, so count 7 gives
            // "stkOn007"; the checkbox below uses the same suffix, which ties the two controls to
            // the same column number.
            stkOn.Name = "stkOn" + count.ToString("0##");
            stkOn.Orientation = System.Windows.Controls.Orientation.Vertical;
            stkOn.Margin = new System.Windows.Thickness(0d);
            // RegisterName throws if the name is already registered in this scope, so building a
            // column twice with the same count needs the earlier names unregistered first.
            this.stkHeader.RegisterName(stkOn.Name, stkOn); // Xaml上に作っていないため、追加
            // チェック有無のチェックボックス
            CheckBox chkOn = new CheckBox();
            chkOn.Name = "chkOn" + count.ToString("0##");
            // count is treated as 1-based here. The test only asks whether the saved list has at
            // least count entries; the entry actually read is chosen by unit name, not by
            // position. For example, count 3 with a two-entry list goes to the else branch and the
            // box starts checked.
            if ((count - 1) < _lstColumnOnOffInfo.Count)
            {
                // 観点毎情報に存在したら退避された情報から表示設定を取得する
                int _idx = JudgeSaveCheckBoxInfoNumber(wprint.UnitName);
                // There is no range check on _idx here, so JudgeSaveCheckBoxInfoNumber must return
                // a valid index into _lstColumnOnOffInfo. IsChecked is set before the Checked and
                // Unchecked handlers are attached, so restoring the saved state does not run
                // chkOnXXX_Checked or chkOnXXX_Unchecked.
                chkOn.IsChecked = _lstColumnOnOffInfo[_idx].check;
            }
            else
            {
                // 取得できなかった場合は表示に設定する
                chkOn.IsChecked = true;
            }
            // 連続作成に対応するため、一度イベントを削除
            chkOn.RemoveHandler(CheckBox.CheckedEvent, new RoutedEventHandler(this.chkOnXXX_Checked));
            // チェックが全部入った場合のイベントを設定
            chkOn.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(this.chkOnXXX_Checked));
            // 連続作成に対応するため、一度イベントを削除
            chkOn.RemoveHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(this.chkOnXXX_Unchecked));
            // チェックが１つ以上外れた場合のイベントを設定
            chkOn.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(this.chkOnXXX_Unchecked));
            chkOn.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            chkOn.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            // Registered in the same scope as the panel and under the same three-digit suffix, so
            // the same uniqueness rule applies.
            this.stkHeader.RegisterName(chkOn.Name, chkOn); // Xaml上に作っていないため、追加
            System.Windows.Controls.Border border1 = new System.Windows.Controls.Border();
            border1.BorderBrush = System.Windows.Media.Brushes.Black;
            // Each header cell draws only its top and right edges. Every row is 70 wide, so the
            // cells stack into one aligned column.
            border1.BorderThickness = new System.Windows.Thickness(0d, 1d, 1d, 0d);
            border1.Height = 20d;
            border1.Width = 70d;
            border1.Child = chkOn;
            // The order of Children.Add calls fixes the vertical order of the rows: checkbox,
            // semester, unit count, unit name, evaluation title, first score, second score, total.
            stkOn.Children.Add(border1);
            // 学期
            TextBlock txtBlock1 = new TextBlock();
            txtBlock1.Text = wprint.Semester.ToString();
            txtBlock1.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            txtBlock1.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            txtBlock1.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            txtBlock1.FontSize = CST_FONT_SIZE1;
            System.Windows.Controls.Border border2 = new System.Windows.Controls.Border();
            border2.BorderBrush = System.Windows.Media.Brushes.Black;
            border2.BorderThickness = new System.Windows.Thickness(0d, 1d, 1d, 0d);
            border2.Height = 20d;
            border2.Width = 70d;
            border2.Child = txtBlock1;
            stkOn.Children.Add(border2);
            // 回
            TextBlock txtBlock2 = new TextBlock();
            // UnitNumber 3 is shown as "3回"; the same text is later copied to ed_col.unit.
            txtBlock2.Text = wprint.UnitNumber.ToString() + "回";
            txtBlock2.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            txtBlock2.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            txtBlock2.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            txtBlock2.FontSize = CST_FONT_SIZE1;
            System.Windows.Controls.Border border3 = new System.Windows.Controls.Border();
            border3.BorderBrush = System.Windows.Media.Brushes.Black;
            border3.BorderThickness = new System.Windows.Thickness(0d, 1d, 1d, 0d);
            border3.Height = 20d;
            border3.Width = 70d;
            border3.Child = txtBlock2;
            stkOn.Children.Add(border3);
            // 単元
            TextBlock txtBlock3 = new TextBlock();
            txtBlock3.Text = wprint.UnitName;
            txtBlock3.TextAlignment = System.Windows.TextAlignment.Center;
            txtBlock3.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            txtBlock3.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            // The length is the string's character count. A name of 10 or fewer characters gets
            // CST_FONT_SIZE4. A 12-character name gets CST_FONT_SIZE5 plus a tooltip holding the
            // full name.
            if (txtBlock3.Text.Length <= 10) txtBlock3.FontSize = CST_FONT_SIZE4;
            else
            {
                txtBlock3.FontSize = CST_FONT_SIZE5;
                txtBlock3.ToolTip = txtBlock3.Text;
            }
            System.Windows.Controls.Border border4 = new System.Windows.Controls.Border();
            border4.BorderBrush = System.Windows.Media.Brushes.Black;
            border4.BorderThickness = new System.Windows.Thickness(0d, 1d, 1d, 1d);    // 評価・確認列と接するため、色を濃くするため1にしている。
            // This is the only row in the column whose height comes from a constant instead of 20.
            border4.Height = CST_GRD_HEIGHT3;
            border4.Width = 70d;
            border4.Child = txtBlock3;
            stkOn.Children.Add(border4);

            // 観点評価
            // 評価欄（観点評価）
            Grid gridevaH = new Grid();
            // The grid gets two columns: 34 wide for the title or score cell, and CST_GRD_WIDTH1
            // for the gray cell. Both sit inside the 70-wide outer border below.
            ColumnDefinition[] columnDefHevaH = new ColumnDefinition[3];
            columnDefHevaH[0] = new ColumnDefinition();
            columnDefHevaH[1] = new ColumnDefinition();
            columnDefHevaH[0].Width = new GridLength(34d);
            columnDefHevaH[1].Width = new GridLength(CST_GRD_WIDTH1);
            gridevaH.ColumnDefinitions.Add(columnDefHevaH[0]);
            gridevaH.ColumnDefinitions.Add(columnDefHevaH[1]);

            Label lblTitleEvaH = new Label();
            lblTitleEvaH.Content = CST_HEADER_HYOUKAP;
            lblTitleEvaH.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            lblTitleEvaH.FontSize = 9d;
            System.Windows.Controls.Border borderTitleEvaH = new System.Windows.Controls.Border();
            // Grid.Column and Grid.Row are attached properties, so they are set on the border that
            // is the grid's direct child, not on the label.
            borderTitleEvaH.SetValue(Grid.ColumnProperty, 0);
            borderTitleEvaH.SetValue(Grid.RowProperty, 0);
            borderTitleEvaH.BorderBrush = System.Windows.Media.Brushes.Black;
            borderTitleEvaH.BorderThickness = new System.Windows.Thickness(0d, 0d, 1d, 1d);
            borderTitleEvaH.Height = 20d;
            borderTitleEvaH.Width = 34d;
            borderTitleEvaH.Child = lblTitleEvaH;

            Label lblEvaH = new Label();
            lblEvaH.Content = "";
            lblEvaH.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            lblEvaH.FontSize = 9d;
            // The empty DarkGray label fills the second cell of each of the four grids. Its empty
            // Content is what later goes into gray1 through gray4.
            lblEvaH.Background = System.Windows.Media.Brushes.DarkGray;
            System.Windows.Controls.Border borderEvaH = new System.Windows.Controls.Border();
            borderEvaH.SetValue(Grid.ColumnProperty, 1);
            borderEvaH.SetValue(Grid.RowProperty, 0);
            borderEvaH.BorderBrush = System.Windows.Media.Brushes.Black;
            borderEvaH.BorderThickness = new System.Windows.Thickness(0d, 0d, 1d, 1d);
            borderEvaH.Height = 20d;
            borderEvaH.Width = CST_GRD_WIDTH1;
            borderEvaH.Child = lblEvaH;

            gridevaH.Children.Add(borderTitleEvaH);
            gridevaH.Children.Add(borderEvaH);

            // Inner cells draw right and bottom edges, and the wrapping border draws the same
            // edges around the whole 70-wide row.
            System.Windows.Controls.Border borderGridevaH = new System.Windows.Controls.Border();
            borderGridevaH.BorderBrush = System.Windows.Media.Brushes.Black;
            borderGridevaH.BorderThickness = new System.Windows.Thickness(0d, 0d, 1d, 1d);
            borderGridevaH.Height = 20d;
            borderGridevaH.Width = 70d;
            borderGridevaH.Child = gridevaH;
            stkOn.Children.Add(borderGridevaH);

            // １層
            Grid grid1h = new Grid();
            ColumnDefinition[] columnDefcol1h = new ColumnDefinition[3];
            columnDefcol1h[0] = new ColumnDefinition();
            columnDefcol1h[1] = new ColumnDefinition();
            columnDefcol1h[0].Width = new System.Windows.GridLength(34d);
            columnDefcol1h[1].Width = new System.Windows.GridLength(CST_GRD_WIDTH1);
            grid1h.ColumnDefinitions.Add(columnDefcol1h[0]);
            grid1h.ColumnDefinitions.Add(columnDefcol1h[1]);

            TextBlock txtBoxH1 = new TextBlock();
            // The first score is shown as passed in. It is right-aligned in a fixed CST_CHK_WIDTH2
            // width so that the digits line up from column to column.
            txtBoxH1.Text = fScoreChiH.ToString();
            txtBoxH1.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            txtBoxH1.FontSize = CST_FONT_SIZE1;
            txtBoxH1.TextAlignment = TextAlignment.Right;
            txtBoxH1.VerticalAlignment = VerticalAlignment.Center;
            txtBoxH1.HorizontalAlignment = HorizontalAlignment.Center;
            txtBoxH1.Width = CST_CHK_WIDTH2;
            System.Windows.Controls.Border border1h = new System.Windows.Controls.Border();
            border1h.SetValue(Grid.ColumnProperty, 0);
            border1h.BorderBrush = System.Windows.Media.Brushes.Black;
            border1h.BorderThickness = new System.Windows.Thickness(0d, 0d, 1d, 1d);
            border1h.Height = 20d;
            border1h.Width = 34d;
            border1h.Child = txtBoxH1;

            Label lblB1h = new Label();
            lblB1h.Content = "";
            lblB1h.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            lblB1h.FontSize = 9d;
            lblB1h.Background = System.Windows.Media.Brushes.DarkGray;
            System.Windows.Controls.Border blankb1h = new System.Windows.Controls.Border();
            blankb1h.SetValue(Grid.ColumnProperty, 1);
            blankb1h.BorderBrush = System.Windows.Media.Brushes.Black;
            blankb1h.BorderThickness = new System.Windows.Thickness(0d, 0d, 1d, 1d);
            blankb1h.Height = 20d;
            blankb1h.Width = CST_GRD_WIDTH1;
            blankb1h.Child = lblB1h;

            grid1h.Children.Add(border1h);
            grid1h.Children.Add(blankb1h);

            System.Windows.Controls.Border borderGrid1h = new System.Windows.Controls.Border();
            borderGrid1h.BorderBrush = System.Windows.Media.Brushes.Black;
            borderGrid1h.BorderThickness = new System.Windows.Thickness(0d, 0d, 1d, 1d);
            borderGrid1h.Height = 20d;
            borderGrid1h.Width = 70d;
            borderGrid1h.Child = grid1h;
            stkOn.Children.Add(borderGrid1h);

            // ２層
            Grid grid2h = new Grid();
            ColumnDefinition[] columnDefcol2h = new ColumnDefinition[3];
            columnDefcol2h[0] = new ColumnDefinition();
            columnDefcol2h[1] = new ColumnDefinition();
            columnDefcol2h[0].Width = new System.Windows.GridLength(34d);
            columnDefcol2h[1].Width = new System.Windows.GridLength(CST_GRD_WIDTH1);
            grid2h.ColumnDefinitions.Add(columnDefcol2h[0]);
            grid2h.ColumnDefinitions.Add(columnDefcol2h[1]);

            TextBlock txtBoxH2 = new TextBlock();
            // The second score comes straight from fScoreShiH, with the same alignment as the
            // first.
            txtBoxH2.Text = fScoreShiH.ToString();
            txtBoxH2.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            txtBoxH2.FontSize = CST_FONT_SIZE1;
            txtBoxH2.TextAlignment = TextAlignment.Right;
            txtBoxH2.VerticalAlignment = VerticalAlignment.Center;
            txtBoxH2.HorizontalAlignment = HorizontalAlignment.Center;
            txtBoxH2.Width = CST_CHK_WIDTH2;
            System.Windows.Controls.Border border2h = new System.Windows.Controls.Border();
            border2h.SetValue(Grid.ColumnProperty, 0);
            border2h.BorderBrush = System.Windows.Media.Brushes.Black;
            border2h.BorderThickness = new System.Windows.Thickness(0d, 0d, 1d, 1d);
            border2h.Height = 20d;
            border2h.Width = 34d;
            border2h.Child = txtBoxH2;

            Label lblB2 = new Label();
            lblB2.Content = "";
            lblB2.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            lblB2.FontSize = 9d;
            lblB2.Background = System.Windows.Media.Brushes.DarkGray;
            System.Windows.Controls.Border blankb2 = new System.Windows.Controls.Border();
            blankb2.SetValue(Grid.ColumnProperty, 1);
            blankb2.BorderBrush = System.Windows.Media.Brushes.Black;
            blankb2.BorderThickness = new System.Windows.Thickness(0d, 0d, 1d, 1d);
            blankb2.Height = 20d;
            blankb2.Width = CST_GRD_WIDTH1;
            blankb2.Child = lblB2;

            grid2h.Children.Add(border2h);
            grid2h.Children.Add(blankb2);

            System.Windows.Controls.Border borderGrid2h = new System.Windows.Controls.Border();
            borderGrid2h.BorderBrush = System.Windows.Media.Brushes.Black;
            borderGrid2h.BorderThickness = new System.Windows.Thickness(0d, 0d, 1d, 1d);
            borderGrid2h.Height = 20d;
            borderGrid2h.Width = 70d;
            borderGrid2h.Child = grid2h;
            stkOn.Children.Add(borderGrid2h);

            // 合計
            Grid gridTotalH = new Grid();
            ColumnDefinition[] columnDefcolTotalH = new ColumnDefinition[3];
            columnDefcolTotalH[0] = new ColumnDefinition();
            columnDefcolTotalH[1] = new ColumnDefinition();
            columnDefcolTotalH[0].Width = new System.Windows.GridLength(34d);
            columnDefcolTotalH[1].Width = new System.Windows.GridLength(CST_GRD_WIDTH1);
            gridTotalH.ColumnDefinitions.Add(columnDefcolTotalH[0]);
            gridTotalH.ColumnDefinitions.Add(columnDefcolTotalH[1]);

            TextBlock txtBoxTotalH = new TextBlock();
            // The total is taken from totalScoreH as given. It is not computed from the two scores
            // here, so the caller decides whether it equals their sum.
            txtBoxTotalH.Text = totalScoreH.ToString();
            txtBoxTotalH.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            txtBoxTotalH.FontSize = CST_FONT_SIZE1;
            txtBoxTotalH.TextAlignment = TextAlignment.Right;
            txtBoxTotalH.VerticalAlignment = VerticalAlignment.Center;
            txtBoxTotalH.HorizontalAlignment = HorizontalAlignment.Center;
            txtBoxTotalH.Width = CST_CHK_WIDTH2;
            System.Windows.Controls.Border borderTotalH = new System.Windows.Controls.Border();
            borderTotalH.SetValue(Grid.ColumnProperty, 0);
            borderTotalH.BorderBrush = System.Windows.Media.Brushes.Black;
            borderTotalH.BorderThickness = new System.Windows.Thickness(0d, 0d, 1d, 1d);
            borderTotalH.Height = 20d;
            borderTotalH.Width = 34d;
            borderTotalH.Child = txtBoxTotalH;

            Label lblBtotalH = new Label();
            lblBtotalH.Content = "";
            lblBtotalH.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            lblBtotalH.FontSize = 9d;
            lblBtotalH.Background = System.Windows.Media.Brushes.DarkGray;
            System.Windows.Controls.Border borderBtotalH = new System.Windows.Controls.Border();
            borderBtotalH.SetValue(Grid.ColumnProperty, 1);
            borderBtotalH.BorderBrush = System.Windows.Media.Brushes.Black;
            borderBtotalH.BorderThickness = new System.Windows.Thickness(0d, 0d, 1d, 1d);
            borderBtotalH.Height = 20d;
            borderBtotalH.Width = CST_GRD_WIDTH1;
            borderBtotalH.Child = lblBtotalH;

            gridTotalH.Children.Add(borderTotalH);
            gridTotalH.Children.Add(borderBtotalH);

            System.Windows.Controls.Border borderGridTotalH = new System.Windows.Controls.Border();
            borderGridTotalH.BorderBrush = System.Windows.Media.Brushes.Black;
            borderGridTotalH.BorderThickness = new System.Windows.Thickness(0d, 0d, 1d, 1d);
            borderGridTotalH.Height = 20d;
            borderGridTotalH.Width = 70d;
            borderGridTotalH.Child = gridTotalH;
            stkOn.Children.Add(borderGridTotalH);

            // Ｘｌｓｘ出力用
            this.chWidth += (int)border1.Width;
            ExcelDataColumn ed_col = new ExcelDataColumn();
            // IsChecked is a nullable bool, and only true gives "☑"; false and null both give "□".
            // The mark reflects the state at build time, and toggling the box later does not
            // change this ed_col.
            if (chkOn.IsChecked == true)
            {
                ed_col.dArea = "☑";
            }
            else
            {
                ed_col.dArea = "□";
            }
            // The export fields copy the text shown on screen, so the xlsx row matches the header,
            // for example "3回" for the unit.
            ed_col.semester = txtBlock1.Text;
            ed_col.unit = txtBlock2.Text;
            ed_col.uName = txtBlock3.Text;
            // Content holds the strings assigned above, so ToString returns the title constant
            // and, for the gray cells, an empty string.
            ed_col.eva1 = lblTitleEvaH.Content.ToString();
            ed_col.gray1 = lblEvaH.Content.ToString();
            // The verification values are left empty, because this layout shows no verification
            // figures and only the gray blanks.
            ed_col.veri1 = string.Empty;
            // The same score text is placed in full1E, full2E and fullTE, following the existing
            // note that the report uses the viewpoint evaluation.
            ed_col.full1E = txtBoxH1.Text;  //レポート評価は観点評価のを使用する
            ed_col.gray2 = lblB1h.Content.ToString();
            ed_col.full1V = string.Empty;
            ed_col.full2E = txtBoxH2.Text;  //レポート評価は観点評価のを使用する
            ed_col.gray3 = lblB2.Content.ToString();
            ed_col.full2V = string.Empty;
            ed_col.fullTE = txtBoxTotalH.Text;  //レポート評価は観点評価のを使用する
            ed_col.gray4 = lblBtotalH.Content.ToString();
            ed_col.fullTV = string.Empty;
            // The evaluation and verification headings and the literal "判定" are fixed, whatever
            // the column's data.
            ed_col.eva2 = CST_HEADER_HYOUKAP;
            ed_col.judge = "判定";
            ed_col.veri2 = CST_HEADER_KAKUNINP ;

            // Columns are appended in call order, and nothing checks for duplicates, so building
            // the same unit twice exports it twice.
            ed.column.Add(ed_col);
            // The returned panel has no parent yet; it is only in the name scope until the caller
            // places it.
            return stkOn;
        }
    }
}
