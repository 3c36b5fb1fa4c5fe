using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace Lorrelix.View {
    /// <summary>
    /// ViewpointSpreadsheetWprint.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewpointSpreadsheetWprint : UserControl {
        #region 定数
#if false // ViewpointSpreadsheetWprint.xaml.cs に同じ宣言がある
        private const double CST_CHK_WIDTH2 = 18;
        private const string CST_FONT_MS = "ＭＳ ゴシック";
        private const double CST_FONT_SIZE1 = 12;
        private const double CST_GRD_WIDTH1 = 35;
        private const string CST_HEADER_HYOUKAP = "評価P";
        private const string CST_HEADER_KAKUNINP = "確認P";
#endif
        #endregion

    #region メンバ変数
#if false // ViewpointSpreadsheetWprint.xaml.cs に同じ宣言がある
        private List<ColumnOnOffInfo> _lstColumnOnOffInfo;                              // 列の表示非表示情報格納用
        private int chWidth;                                                            // スプレッドウィンドウのサイズ
        private ExcelData ed;
#endif
        #endregion

        #region SpreadSheet列出力部
     
        /// <summary>
        /// Builds one header column for a viewpoint: a show/hide checkbox, the name, a label row,
        /// then three rows of evaluation/confirmation scores, each 70 wide. A confirmation score of
        /// -1 is shown blank. Side effects: registers two names on stkHeader, adds the width to
        /// chWidth and appends one ExcelDataColumn to ed.column, so calling it twice for the same
        /// count throws on the duplicate name registration.
        /// </summary>
        private StackPanel CreateTerminateHeaderControl_ABC_OFF(int count, string name, int fScoreChiH, int fScoreShiH, int totalScoreH, int fScoreChiK, int fScoreShiK, int totalScoreK) {

            // スタックパネル生成
            StackPanel stk = new StackPanel();
            // "0##" pads to three digits, e.g. count 7 gives "stkOn007", so names sort and stay
            // unique for counts up to 999.
            stk.Name = "stkOn" + count.ToString("0##");
            stk.Orientation = System.Windows.Controls.Orientation.Vertical;
            stk.Margin = new Thickness(0);
            // Registering the name lets the control be found later by name through stkHeader's
            // name scope; the name must not already be registered there.
            stkHeader.RegisterName(stk.Name, stk);

            // チェックボックス生成
            CheckBox chk = new CheckBox();
            chk.Name = "chkOn" + count.ToString("0##");
            // Saved on/off state is only used when count is within the stored list; the index is
            // then looked up by name rather than taken from count, so the saved entry follows the
            // viewpoint even if column order changes. Columns beyond the list default to shown.
            if (count - 1 < _lstColumnOnOffInfo.Count) {
                int number = JudgeSaveCheckBoxInfoNumber(name);
                chk.IsChecked = _lstColumnOnOffInfo[number].check;
            } else {
                chk.IsChecked = true;
            }
            // Removing before adding keeps exactly one handler attached even if the same checkbox
            // passes through here again. IsChecked is set above, before the handlers are attached,
            // so restoring the saved state does not fire them.
            chk.RemoveHandler(CheckBox.CheckedEvent, new RoutedEventHandler(chkOnXXX_Checked));
            chk.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(chkOnXXX_Checked));
            chk.RemoveHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(chkOnXXX_Unchecked));
            chk.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(chkOnXXX_Unchecked));
            chk.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            chk.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            stkHeader.RegisterName(chk.Name, chk);

            // チェックボックスのボーダー設定
            Border bord0 = new Border();
            bord0.BorderBrush = Brushes.Black;
            bord0.BorderThickness = new Thickness(0, 1, 1, 0);
            bord0.Height = 20;
            bord0.Width = 70;
            bord0.Child = chk;
            stk.Children.Add(bord0);

            // 列名の文字列設定
            TextBlock txt1 = new TextBlock();
            txt1.Text = name;
            txt1.VerticalAlignment = VerticalAlignment.Center;
            txt1.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            txt1.FontFamily = new FontFamily(CST_FONT_MS);
            txt1.FontSize = CST_FONT_SIZE1;

            // 列名の文字列のボーダー設定
            Border bord1 = new Border();
            bord1.BorderBrush = Brushes.Black;
            bord1.BorderThickness = new Thickness(0, 1, 1, 1);
            bord1.Height = 61;
            bord1.Width = 70;
            bord1.Child = txt1;
            bord1.Background = GetBackgroundColor(name);
            stk.Children.Add(bord1);

            // 評価P・確認Pラベル用
            Grid grd2 = new Grid();
            // Only two of the three slots are created and added, so the grid has columns 0 and 1.
            // Cells set to column 2 below are placed in the last column, 1, by WPF's clamping.
            ColumnDefinition[] clmn2 = new ColumnDefinition[3];
            clmn2[0] = new ColumnDefinition();
            clmn2[1] = new ColumnDefinition();
            // 34 + 35 = 69, which leaves 1 for the parent border's right edge inside the 70-wide
            // column.
            clmn2[0].Width = new GridLength(34);
            clmn2[1].Width = new GridLength(CST_GRD_WIDTH1);
            grd2.ColumnDefinitions.Add(clmn2[0]);
            grd2.ColumnDefinitions.Add(clmn2[1]);

            // 評価P
            Label lbl1 = new Label();
            lbl1.Content = CST_HEADER_HYOUKAP;
            lbl1.FontFamily = new FontFamily(CST_FONT_MS);
            lbl1.FontSize = 9;
            Border bord2 = new Border();
            bord2.SetValue(Grid.ColumnProperty, 0);
            bord2.SetValue(Grid.RowProperty, 0);
            bord2.BorderBrush = Brushes.Black;
            bord2.BorderThickness = new Thickness(0, 0, 1, 1);
            bord2.Height = 20;
            bord2.Width = 34;
            bord2.Child = lbl1;

            // 確認P
            Label lbl2 = new Label();
            lbl2.Content = CST_HEADER_KAKUNINP;
            lbl2.FontFamily = new FontFamily(CST_FONT_MS);
            lbl2.FontSize = 9;
            Border bord3 = new Border();
            // Column 2 does not exist, so WPF puts this cell in column 1, next to the evaluation
            // label.
            bord3.SetValue(Grid.ColumnProperty, 2);
            bord3.SetValue(Grid.RowProperty, 0);
            bord3.BorderBrush = Brushes.Black;
            bord3.BorderThickness = new Thickness(0, 0, 1, 1);
            bord3.Height = 20;
            bord3.Width = 35;
            bord3.Child = lbl2;

            grd2.Children.Add(bord2);
            grd2.Children.Add(bord3);
            Border bord_h2 = new Border();
            bord_h2.BorderBrush = Brushes.Black;
            bord_h2.BorderThickness = new Thickness(0, 0, 1, 1);
            bord_h2.Height = 20;
            bord_h2.Width = 70;
            bord_h2.Child = grd2;
            stk.Children.Add(bord_h2);

            // 得点化（知）用
            Grid grd1 = new Grid();
            ColumnDefinition[] clmn1 = new ColumnDefinition[3];
            clmn1[0] = new ColumnDefinition();
            clmn1[1] = new ColumnDefinition();
            clmn1[0].Width = new GridLength(34);
            clmn1[1].Width = new GridLength(CST_GRD_WIDTH1);
            grd1.ColumnDefinitions.Add(clmn1[0]);
            grd1.ColumnDefinitions.Add(clmn1[1]);

            // 得点化（知）
            TextBlock txt2 = new TextBlock();
            txt2.Text = fScoreChiH.ToString();
            txt2.FontFamily = new FontFamily(CST_FONT_MS);
            txt2.FontSize = CST_FONT_SIZE1;
            txt2.TextAlignment = TextAlignment.Right;
            txt2.VerticalAlignment = VerticalAlignment.Center;
            txt2.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            txt2.Width = CST_CHK_WIDTH2;
            Border bord4 = new Border();
            bord4.SetValue(Grid.ColumnProperty, 0);
            bord4.BorderBrush = Brushes.Black;
            bord4.BorderThickness = new Thickness(0, 0, 1, 1);
            bord4.Height = 20;
            bord4.Width = 34;
            bord4.Child = txt2;

            // 得点化（知・確認P）
            TextBlock txt4 = new TextBlock();
            // -1 means there is no confirmation score; it is shown as an empty cell instead of
            // "-1". The evaluation scores have no such case and always print their number.
            txt4.Text = fScoreChiK == -1 ? string.Empty : fScoreChiK.ToString();
            txt4.FontFamily = new FontFamily(CST_FONT_MS);
            txt4.FontSize = CST_FONT_SIZE1;
            txt4.TextAlignment = TextAlignment.Right;
            txt4.VerticalAlignment = VerticalAlignment.Center;
            txt4.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            txt4.Width = CST_CHK_WIDTH2;
            Border bord6 = new Border();
            // Lands in grid column 1 (see the column note above), to the right of the evaluation
            // score.
            bord6.SetValue(Grid.ColumnProperty, 2);
            bord6.BorderBrush = Brushes.Black;
            bord6.BorderThickness = new Thickness(0, 0, 1, 1);
            bord6.Height = 20;
            bord6.Width = 35;
            bord6.Child = txt4;

            grd1.Children.Add(bord4);
            grd1.Children.Add(bord6);
            Border bord1_h = new Border();
            bord1_h.BorderBrush = Brushes.Black;
            bord1_h.BorderThickness = new Thickness(0, 0, 1, 1);
            bord1_h.Height = 20;
            bord1_h.Width = 70;
            bord1_h.Child = grd1;
            stk.Children.Add(bord1_h);

            // 得点化（思）用
            Grid grd3 = new Grid();
            ColumnDefinition[] clmn3 = new ColumnDefinition[3];
            clmn3[0] = new ColumnDefinition();
            clmn3[1] = new ColumnDefinition();
            clmn3[0].Width = new GridLength(34);
            clmn3[1].Width = new GridLength(CST_GRD_WIDTH1);
            grd3.ColumnDefinitions.Add(clmn3[0]);
            grd3.ColumnDefinitions.Add(clmn3[1]);

            // 得点化（思）
            TextBlock txt3 = new TextBlock();
            txt3.Text = fScoreShiH.ToString();
            txt3.FontFamily = new FontFamily(CST_FONT_MS);
            txt3.FontSize = CST_FONT_SIZE1;
            txt3.TextAlignment = TextAlignment.Right;
            txt3.VerticalAlignment = VerticalAlignment.Center;
            txt3.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            txt3.Width = CST_CHK_WIDTH2;
            Border bord5 = new Border();
            bord5.SetValue(Grid.ColumnProperty, 0);
            bord5.BorderBrush = Brushes.Black;
            bord5.BorderThickness = new Thickness(0, 0, 1, 1);
            bord5.Height = 20;
            bord5.Width = 34;
            bord5.Child = txt3;

            // 得点化（思・確認P）
            TextBlock txt6 = new TextBlock();
            // Same -1-means-blank rule as the first confirmation score.
            txt6.Text = fScoreShiK == -1 ? string.Empty : fScoreShiK.ToString();
            txt6.FontFamily = new FontFamily(CST_FONT_MS);
            txt6.FontSize = CST_FONT_SIZE1;
            txt6.TextAlignment = TextAlignment.Right;
            txt6.VerticalAlignment = VerticalAlignment.Center;
            txt6.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            txt6.Width = CST_CHK_WIDTH2;
            Border bord7 = new Border();
            bord7.SetValue(Grid.ColumnProperty, 2);
            bord7.BorderBrush = Brushes.Black;
            bord7.BorderThickness = new Thickness(0, 0, 1, 1);
            bord7.Height = 20;
            bord7.Width = 35;
            bord7.Child = txt6;

            grd3.Children.Add(bord5);
            grd3.Children.Add(bord7);
            Border bord2_h = new Border();
            bord2_h.BorderBrush = Brushes.Black;
            bord2_h.BorderThickness = new Thickness(0, 0, 1, 1);
            bord2_h.Height = 20;
            bord2_h.Width = 70;
            bord2_h.Child = grd3;
            stk.Children.Add(bord2_h);

            // 合計用
            Grid grd4 = new Grid();
            ColumnDefinition[] clmn4 = new ColumnDefinition[3];
            clmn4[0] = new ColumnDefinition();
            clmn4[1] = new ColumnDefinition();
            clmn4[0].Width = new GridLength(34);
            clmn4[1].Width = new GridLength(CST_GRD_WIDTH1);
            grd4.ColumnDefinitions.Add(clmn4[0]);
            grd4.ColumnDefinitions.Add(clmn4[1]);

            // 合計
            TextBlock txt5 = new TextBlock();
            txt5.Text = totalScoreH.ToString();
            txt5.FontFamily = new FontFamily(CST_FONT_MS);
            txt5.FontSize = CST_FONT_SIZE1;
            txt5.TextAlignment = TextAlignment.Right;
            txt5.VerticalAlignment = VerticalAlignment.Center;
            txt5.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            txt5.Width = CST_CHK_WIDTH2;
            Border bord6_1 = new Border();
            bord6_1.SetValue(Grid.ColumnProperty, 0);
            bord6_1.BorderBrush = Brushes.Black;
            bord6_1.BorderThickness = new Thickness(0, 0, 1, 1);
            bord6_1.Height = 20;
            bord6_1.Width = 34;
            bord6_1.Child = txt5;

            // 合計（確認P）
            TextBlock txt7 = new TextBlock();
            // Same -1-means-blank rule; totalScoreH above is always printed.
            txt7.Text = totalScoreK == -1 ? string.Empty : totalScoreK.ToString();
            txt7.FontFamily = new FontFamily(CST_FONT_MS);
            txt7.FontSize = CST_FONT_SIZE1;
            txt7.TextAlignment = TextAlignment.Right;
            txt7.VerticalAlignment = VerticalAlignment.Center;
            txt7.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            txt7.Width = CST_CHK_WIDTH2;
            Border bord7_1 = new Border();
            bord7_1.SetValue(Grid.ColumnProperty, 2);
            bord7_1.BorderBrush = Brushes.Black;
            bord7_1.BorderThickness = new Thickness(0, 0, 1, 1);
            bord7_1.Height = 20;
            bord7_1.Width = 35;
            bord7_1.Child = txt7;

            grd4.Children.Add(bord6_1);
            grd4.Children.Add(bord7_1);
            Border bord3_h = new Border();
            bord3_h.BorderBrush = Brushes.Black;
            bord3_h.BorderThickness = new Thickness(0, 0, 1, 1);
            bord3_h.Height = 20;
            bord3_h.Width = 70;
            bord3_h.Child = grd4;
            stk.Children.Add(bord3_h);

            // 列の幅を加算
            chWidth += (int)bord0.Width;

            // 記録用に情報を格納
            ExcelDataColumn excelDataColumn = new ExcelDataColumn();
            // IsChecked is a nullable bool; comparing to true treats both unchecked and null as
            // unchecked in the export.
            if(chk.IsChecked == true){
                excelDataColumn.dArea = "☑";
            } else {
                excelDataColumn.dArea = "□";
            } 
            // The export fields are copied from the controls' displayed text, so blank
            // confirmation scores are also exported blank rather than as -1.
            excelDataColumn.semester = txt1.Text; // 列名
            excelDataColumn.unit = string.Empty;
            excelDataColumn.uName = string.Empty;
            excelDataColumn.eva1 = lbl1.Content.ToString(); // 評価P
            excelDataColumn.gray1 = string.Empty;
            excelDataColumn.veri1 = lbl2.Content.ToString(); // 確認P
            excelDataColumn.full1E = txt2.Text;
            excelDataColumn.gray2 = string.Empty;
            excelDataColumn.full1V = txt4.Text;
            excelDataColumn.full2E = txt3.Text;
            excelDataColumn.gray3 = string.Empty;
            excelDataColumn.full2V = txt6.Text;
            excelDataColumn.fullTE = txt5.Text;
            excelDataColumn.gray4 = string.Empty;
            excelDataColumn.fullTV = txt7.Text;
            // These repeat the same headings as eva1 and veri1, for a second heading row in the
            // export.
            excelDataColumn.eva2 = CST_HEADER_HYOUKAP;
            excelDataColumn.judge = "判定";
            excelDataColumn.veri2 = CST_HEADER_KAKUNINP;
            ed.column.Add(excelDataColumn);

            return stk;
        }
        #endregion
    }
}
