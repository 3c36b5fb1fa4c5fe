/*
 * Builds one column of the 学習状況 spreadsheet header as a vertical StackPanel and records the same
 * column's texts for the Excel export. CreateTerminateHeaderControl stacks an on/off CheckBox, a
 * subject-name cell and four 20-pixel grid rows: captions, then three rows of scores, each split
 * into オモテ, ウラ, 合計 and a gray cell. It reads shared state: it takes the initial check state from
 * _lstColumnOnOffInfo when the column lies within the saved range. It also writes shared state: it
 * registers names in stkHeader's name scope, adds to chWidth and appends an ExcelDataColumn to
 * ed.column. Each call therefore adds exactly one screen column and one export record, in call
 * order.
 */
using ClosedXML.Excel;
using Microsoft.WindowsAPICodePack.Dialogs;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Lorrelix.View
{
    public partial class ViewpointSpreadsheetGakusyuu : UserControl
    {
        // 学習状況スプレッドシート　UserControl

        /// <summary>
        /// ヘッダー部のスプレッドシートコントロール作成
        /// </summary>
        private StackPanel CreateTerminateHeaderControl(int count, string name, int fScoreChiS, int fScoreShiS, int totalScoreS, int fScoreChiB, int fScoreShiB, int totalScoreB, int totalTotalChi, int totalTotalShi, int TotalTotalChiShi)
        {
            // The panel stacks six rows top to bottom: the checkbox cell (20), the subject name
            // cell (60) and four grid rows (20 each), for a total height of 160.
            var stkTerminateHeader = new StackPanel();
            // The "0##" custom format pads to at least three digits: count 5 gives "stkOn005", and
            // count 1234 gives "stkOn1234". The checkbox below uses the same suffix, so the two
            // names can be paired by count.
            stkTerminateHeader.Name = "stkOn" + count.ToString("0##");
            stkTerminateHeader.Orientation = Orientation.Vertical;
            stkTerminateHeader.Margin = new Thickness(0);
            // Registering in stkHeader's name scope lets other handlers find the panel by name.
            // WPF throws ArgumentException if the same name is already registered, so each count
            // must be unique per stkHeader for as long as the name stays registered.
            stkHeader.RegisterName(stkTerminateHeader.Name, stkTerminateHeader);

            //スプレッドシートのヘッダー部分のコントロールを作成

            //スプレッドシートON/OFF CheckBox
            var chkTerminateOnOff = new CheckBox();
            // The checkbox gets the same three-digit suffix as its panel, for example "chkOn005".
            chkTerminateOnOff.Name = "chkOn" + count.ToString("0##");

            //チェックされた？　
            if (count - 1 < _lstColumnOnOffInfo.Count)
            {
                //画面の列数情報以下なら、ファイルから読み込んできた情報に合わせる
                int num = JudgeSaveCheckBoxInfoNumber(name);
                // count is treated as a 1-based column position. With three saved entries, counts
                // 1–3 take their state from the saved list and count 4 falls to the else branch
                // and starts checked. The saved entry is looked up by subject name through
                // JudgeSaveCheckBoxInfoNumber, not by count. A reordered column therefore keeps
                // its own saved state.
                chkTerminateOnOff.IsChecked = new Nullable<bool>(_lstColumnOnOffInfo[num].check);

            }
            else
            {
                //画面の列数情報を越したら通常どおり追加のみ
                chkTerminateOnOff.IsChecked = new Nullable<bool>(true);
            }

            //スプレッドシートOn/Offチェック
            chkTerminateOnOff.RemoveHandler(CheckBox.CheckedEvent, new RoutedEventHandler(chkOnXXX_Checked));
            // The handlers are attached only after IsChecked has been set. Setting the initial
            // value therefore raises Checked/Unchecked with no handler listening, and only later
            // user toggles reach chkOnXXX_Checked and chkOnXXX_Unchecked.
            chkTerminateOnOff.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(chkOnXXX_Checked));

            chkTerminateOnOff.RemoveHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(chkOnXXX_Unchecked));
            chkTerminateOnOff.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(chkOnXXX_Unchecked));

            chkTerminateOnOff.HorizontalAlignment = HorizontalAlignment.Center;
            chkTerminateOnOff.VerticalAlignment = VerticalAlignment.Center;

            //チェックボックスの名前をセット
            stkHeader.RegisterName(chkTerminateOnOff.Name, chkTerminateOnOff);

            //スプレッドシートON/OFF Border
            var bdrChk = new Border();
            // Black lines are drawn only on the top and right edges (Thickness is left, top,
            // right, bottom). A left edge must come from whatever is placed to the left of this
            // column.
            bdrChk.BorderBrush = Brushes.Black;
            bdrChk.BorderThickness = new Thickness(0, 1, 1, 0);
            bdrChk.Height = 20;
            // The checkbox cell and the name cell share CST_CHK_WIDTH. This is also the only width
            // added to chWidth at the end of the method.
            bdrChk.Width = CST_CHK_WIDTH;
            bdrChk.Child = chkTerminateOnOff;
            stkTerminateHeader.Children.Add(bdrChk);

            //教科名 Label
            var lblKyokaName = new TextBlock();
            lblKyokaName.Text = name;
            lblKyokaName.VerticalAlignment = VerticalAlignment.Center;
            lblKyokaName.HorizontalAlignment = HorizontalAlignment.Center;
            lblKyokaName.FontFamily = new FontFamily(CST_FONT_MS);
            lblKyokaName.FontSize = CST_FONT_SIZE1;

            //教科名 Border
            var bdrLblKyokaName = new Border();
            bdrLblKyokaName.BorderBrush = Brushes.Black;
            bdrLblKyokaName.BorderThickness = new Thickness(0, 1, 1, 0);
            // The name cell is three rows tall (60), which gives the subject name room above the
            // 20-pixel score rows.
            bdrLblKyokaName.Height = 60;
            bdrLblKyokaName.Width = CST_CHK_WIDTH;
            bdrLblKyokaName.Child = lblKyokaName;
            // The name cell's background comes from GetBackgroundColor keyed by the subject name,
            // so the colour follows the name and not the position.
            bdrLblKyokaName.Background = GetBackgroundColor(name);
            stkTerminateHeader.Children.Add(bdrLblKyokaName);

            //Grid1
            var grd1 = new Grid();
            // Every grid in this method uses the same four column widths, 34 plus three times
            // CST_GRD_WIDTH1. This keeps the オモテ, ウラ, 合計 and gray cells vertically aligned across
            // all four rows.
            var gCol = new ColumnDefinition[4];
            gCol[0] = new ColumnDefinition();
            gCol[1] = new ColumnDefinition();
            gCol[2] = new ColumnDefinition();
            gCol[3] = new ColumnDefinition();

            gCol[0].Width = new GridLength(34);
            gCol[1].Width = new GridLength(CST_GRD_WIDTH1);
            gCol[2].Width = new GridLength(CST_GRD_WIDTH1);
            gCol[3].Width = new GridLength(CST_GRD_WIDTH1);

            grd1.ColumnDefinitions.Add(gCol[0]);
            grd1.ColumnDefinitions.Add(gCol[1]);
            grd1.ColumnDefinitions.Add(gCol[2]);
            grd1.ColumnDefinitions.Add(gCol[3]);

            //オモテ面 Label
            var lblSurfaceName = new Label();
            // The オモテ caption comes from CST_HEADER_SURFACE, while the other captions are
            // literals. Whatever the constant holds is what ends up in fore1 of the export record.
            lblSurfaceName.Content = CST_HEADER_SURFACE;
            lblSurfaceName.FontFamily = new FontFamily(CST_FONT_MS);
            lblSurfaceName.FontSize = 9;

            //オモテ面 Border
            Border bdrOmotemen = new Border();
            // The grid defines no rows, so row 0 is its single implicit row. Grid.Column alone
            // decides which of the four cells this border fills.
            bdrOmotemen.SetValue(Grid.ColumnProperty, 0);
            bdrOmotemen.SetValue(Grid.RowProperty, 0);
            bdrOmotemen.BorderBrush = Brushes.Black;
            // The caption cells draw top, right and bottom lines. The score cells below draw only
            // right and bottom lines, so the lines between rows are not doubled.
            bdrOmotemen.BorderThickness = new Thickness(0, 1, 1, 1);
            bdrOmotemen.Height = 20;
            bdrOmotemen.Width = 34;
            bdrOmotemen.Child = lblSurfaceName;

            //ウラ面 Label
            var lblBackSurfaceName = new Label();
            lblBackSurfaceName.Content = "ｳﾗ面";
            lblBackSurfaceName.FontFamily = new FontFamily(CST_FONT_MS);
            lblBackSurfaceName.FontSize = 9;

            //ウラ面 Border
            Border bdrUramen = new Border();
            bdrUramen.SetValue(Grid.ColumnProperty, 1);
            bdrUramen.SetValue(Grid.RowProperty, 0);
            bdrUramen.BorderBrush = Brushes.Black;
            bdrUramen.BorderThickness = new Thickness(0, 1, 1, 1);
            bdrUramen.Height = 20;
            bdrUramen.Width = CST_GRD_WIDTH1;
            bdrUramen.Child = lblBackSurfaceName;

            //合計 Label
            var lblTotalName = new Label();
            lblTotalName.Content = "合計";
            lblTotalName.FontFamily = new FontFamily(CST_FONT_MS);
            lblTotalName.FontSize = 9;

            //合計 Border
            Border bdrTotal = new Border();
            bdrTotal.SetValue(Grid.ColumnProperty, 2);
            bdrTotal.SetValue(Grid.RowProperty, 0);
            bdrTotal.BorderBrush = Brushes.Black;
            bdrTotal.BorderThickness = new Thickness(0, 1, 1, 1);
            bdrTotal.Height = 20;
            bdrTotal.Width = CST_GRD_WIDTH1;
            bdrTotal.Child = lblTotalName;

            //空白 Label
            var lblGrayName = new Label();
            // The fourth column in each row is an empty Label on DarkGray. Its empty Content is
            // also exported as gray1..gray4.
            lblGrayName.Content = "";
            lblGrayName.FontFamily = new FontFamily(CST_FONT_MS);
            lblGrayName.FontSize = 9;
            lblGrayName.Background = Brushes.DarkGray;

            //空白 Border
            Border bdrGray = new Border();
            bdrGray.SetValue(Grid.ColumnProperty, 3);
            bdrGray.SetValue(Grid.RowProperty, 0);
            bdrGray.BorderBrush = Brushes.Black;
            bdrGray.BorderThickness = new Thickness(0, 1, 1, 1);
            bdrGray.Height = 20;
            bdrGray.Width = CST_GRD_WIDTH1;
            bdrGray.Child = lblGrayName;

            // The order of the Children.Add calls does not place the cells. Their Grid.Column
            // values, 0 to 3, decide the position.
            grd1.Children.Add(bdrOmotemen);
            grd1.Children.Add(bdrUramen);
            grd1.Children.Add(bdrTotal);
            grd1.Children.Add(bdrGray);

            //教科名の中身 Border
            var bdrKyokaName = new Border();
            bdrKyokaName.BorderBrush = Brushes.Black;
            bdrKyokaName.BorderThickness = new Thickness(0, 0, 1, 1);
            bdrKyokaName.Height = 20;
            // The inner grid sits inside a border of width CST_GRD_WIDTH2. Whether the four
            // columns fit exactly depends on how that constant relates to 34 plus three times
            // CST_GRD_WIDTH1.
            bdrKyokaName.Width = CST_GRD_WIDTH2;
            bdrKyokaName.Child = grd1;
            stkTerminateHeader.Children.Add(bdrKyokaName);

            //Grid2
            var grd2 = new Grid();
            var gCol2 = new ColumnDefinition[4];
            gCol2[0] = new ColumnDefinition();
            gCol2[1] = new ColumnDefinition();
            gCol2[2] = new ColumnDefinition();
            gCol2[3] = new ColumnDefinition();

            gCol2[0].Width = new GridLength(34);
            gCol2[1].Width = new GridLength(CST_GRD_WIDTH1);
            gCol2[2].Width = new GridLength(CST_GRD_WIDTH1);
            gCol2[3].Width = new GridLength(CST_GRD_WIDTH1);

            grd2.ColumnDefinitions.Add(gCol2[0]);
            grd2.ColumnDefinitions.Add(gCol2[1]);
            grd2.ColumnDefinitions.Add(gCol2[2]);
            grd2.ColumnDefinitions.Add(gCol2[3]);

            //素点(オモテ面) TextBlock
            var lblFullScoreF = new TextBlock();
            // The first data row shows fScoreChiS, fScoreChiB and totalTotalChi. The オモテ value is
            // printed as given, with no -1 check, so -1 here would appear as "-1".
            lblFullScoreF.Text = fScoreChiS.ToString();
            lblFullScoreF.FontFamily = new FontFamily(CST_FONT_MS);
            lblFullScoreF.FontSize = CST_FONT_SIZE1;
            lblFullScoreF.TextAlignment = TextAlignment.Right;
            lblFullScoreF.VerticalAlignment = VerticalAlignment.Center;
            lblFullScoreF.HorizontalAlignment = HorizontalAlignment.Center;
            lblFullScoreF.Width = CST_CHK_WIDTH2;
            //Border
            Border bdrFullScoreF = new Border();
            bdrFullScoreF.SetValue(Grid.ColumnProperty, 0);
            bdrFullScoreF.BorderBrush = Brushes.Black;
            bdrFullScoreF.BorderThickness = new Thickness(0, 0, 1, 1);
            bdrFullScoreF.Height = 20;
            bdrFullScoreF.Width = 34;
            bdrFullScoreF.Child = lblFullScoreF;

            //素点(ウラ面) TextBlock
            var lblFullScoreB = new TextBlock();
            // -1 marks an empty ウラ value. For example, fScoreChiB = -1 leaves the cell blank,
            // while 0 prints "0".
            lblFullScoreB.Text = fScoreChiB == -1 ? string.Empty : fScoreChiB.ToString();      //該当教科未履修の場合はブランク
            lblFullScoreB.FontFamily = new FontFamily(CST_FONT_MS);
            lblFullScoreB.FontSize = CST_FONT_SIZE1;
            lblFullScoreB.TextAlignment = TextAlignment.Right;
            lblFullScoreB.VerticalAlignment = VerticalAlignment.Center;
            lblFullScoreB.HorizontalAlignment = HorizontalAlignment.Center;
            lblFullScoreB.Width = CST_CHK_WIDTH2;
            //Border
            Border bdrFullScoreB = new Border();
            bdrFullScoreB.SetValue(Grid.ColumnProperty, 1);
            bdrFullScoreB.BorderBrush = Brushes.Black;
            bdrFullScoreB.BorderThickness = new Thickness(0, 0, 1, 1);
            bdrFullScoreB.Height = 20;
            bdrFullScoreB.Width = CST_GRD_WIDTH1;
            bdrFullScoreB.Child = lblFullScoreB;

            //素点（合計） TextBlock
            var lblTotalFullScoreT = new TextBlock();
            // The 合計 cell of this row shows totalTotalChi, blanked by the same -1 rule.
            lblTotalFullScoreT.Text = totalTotalChi == -1 ? string.Empty : totalTotalChi.ToString();      //該当教科未履修の場合はブランク
            lblTotalFullScoreT.FontFamily = new FontFamily(CST_FONT_MS);
            lblTotalFullScoreT.FontSize = CST_FONT_SIZE1;
            lblTotalFullScoreT.TextAlignment = TextAlignment.Right;
            lblTotalFullScoreT.VerticalAlignment = VerticalAlignment.Center;
            lblTotalFullScoreT.HorizontalAlignment = HorizontalAlignment.Center;
            lblTotalFullScoreT.Width = CST_CHK_WIDTH2;
            //Border
            Border bdrFullScoreT = new Border();
            bdrFullScoreT.SetValue(Grid.ColumnProperty, 2);
            bdrFullScoreT.BorderBrush = Brushes.Black;
            bdrFullScoreT.BorderThickness = new Thickness(0, 0, 1, 1);
            bdrFullScoreT.Height = 20;
            bdrFullScoreT.Width = CST_GRD_WIDTH1;
            bdrFullScoreT.Child = lblTotalFullScoreT;

            //空白2 Label
            var lblGray2Name = new Label();
            lblGray2Name.Content = "";
            lblGray2Name.FontFamily = new FontFamily(CST_FONT_MS);
            lblGray2Name.FontSize = 9;
            lblGray2Name.Background = Brushes.DarkGray;

            //空白2 Border
            Border bdrGray2 = new Border();
            bdrGray2.SetValue(Grid.ColumnProperty, 3);
            bdrGray2.BorderBrush = Brushes.Black;
            bdrGray2.BorderThickness = new Thickness(0, 0, 1, 1);
            bdrGray2.Height = 20;
            bdrGray2.Width = CST_GRD_WIDTH1;
            bdrGray2.Child = lblGray2Name;

            // The four cells are added here, and the row is then wrapped and stacked below the
            // caption row.
            grd2.Children.Add(bdrFullScoreF);
            grd2.Children.Add(bdrFullScoreB);
            grd2.Children.Add(bdrFullScoreT);
            grd2.Children.Add(bdrGray2);

            //素点の中身 Border
            var bdrFullScore = new Border();
            bdrFullScore.BorderBrush = Brushes.Black;
            bdrFullScore.BorderThickness = new Thickness(0, 0, 1, 1);
            bdrFullScore.Height = 20;
            bdrFullScore.Width = CST_GRD_WIDTH2;
            bdrFullScore.Child = grd2;
            stkTerminateHeader.Children.Add(bdrFullScore);

            //Grid3
            var grd3 = new Grid();
            var gCol3 = new ColumnDefinition[4];
            gCol3[0] = new ColumnDefinition();
            gCol3[1] = new ColumnDefinition();
            gCol3[2] = new ColumnDefinition();
            gCol3[3] = new ColumnDefinition();

            gCol3[0].Width = new GridLength(34);
            gCol3[1].Width = new GridLength(CST_GRD_WIDTH1);
            gCol3[2].Width = new GridLength(CST_GRD_WIDTH1);
            gCol3[3].Width = new GridLength(CST_GRD_WIDTH1);

            grd3.ColumnDefinitions.Add(gCol3[0]);
            grd3.ColumnDefinitions.Add(gCol3[1]);
            grd3.ColumnDefinitions.Add(gCol3[2]);
            grd3.ColumnDefinitions.Add(gCol3[3]);

            //観点別Border 表面TextBlock
            var lblTokutenScoreF = new TextBlock();
            // The second data row shows fScoreShiS, fScoreShiB and totalTotalShi in the same
            // 34/WIDTH1 layout. As in the first row, the オモテ value has no -1 check.
            lblTokutenScoreF.Text = fScoreShiS.ToString();
            lblTokutenScoreF.FontFamily = new FontFamily(CST_FONT_MS);
            lblTokutenScoreF.FontSize = CST_FONT_SIZE1;
            lblTokutenScoreF.TextAlignment = TextAlignment.Right;
            lblTokutenScoreF.VerticalAlignment = VerticalAlignment.Center;
            lblTokutenScoreF.HorizontalAlignment = HorizontalAlignment.Center;
            lblTokutenScoreF.Width = CST_CHK_WIDTH2;
            //観点別Border 表面Border
            Border bdrTokutenScoreF = new Border();
            bdrTokutenScoreF.SetValue(Grid.ColumnProperty, 0);
            bdrTokutenScoreF.BorderBrush = Brushes.Black;
            bdrTokutenScoreF.BorderThickness = new Thickness(0, 0, 1, 1);
            bdrTokutenScoreF.Height = 20;
            bdrTokutenScoreF.Width = 34;
            bdrTokutenScoreF.Child = lblTokutenScoreF;

            //観点別Border 裏面TextBlock
            var lblTokutenScoreB = new TextBlock();
            // A ウラ value of -1 is shown as blank.
            lblTokutenScoreB.Text = fScoreShiB == -1 ? string.Empty : fScoreShiB.ToString();      //該当教科未履修の場合はブランク
            lblTokutenScoreB.FontFamily = new FontFamily(CST_FONT_MS);
            lblTokutenScoreB.FontSize = CST_FONT_SIZE1;
            lblTokutenScoreB.TextAlignment = TextAlignment.Right;
            lblTokutenScoreB.VerticalAlignment = VerticalAlignment.Center;
            lblTokutenScoreB.HorizontalAlignment = HorizontalAlignment.Center;
            lblTokutenScoreB.Width = CST_CHK_WIDTH2;
            //観点別Border 裏面Border
            Border bdrTokutenScoreB = new Border();
            bdrTokutenScoreB.SetValue(Grid.ColumnProperty, 1);
            bdrTokutenScoreB.BorderBrush = Brushes.Black;
            bdrTokutenScoreB.BorderThickness = new Thickness(0, 0, 1, 1);
            bdrTokutenScoreB.Height = 20;
            bdrTokutenScoreB.Width = CST_GRD_WIDTH1;
            bdrTokutenScoreB.Child = lblTokutenScoreB;

            //観点別Border 合計TextBlock
            var lblTotalTokutenScoreT = new TextBlock();
            // The 合計 cell uses totalTotalShi, blank on -1.
            lblTotalTokutenScoreT.Text = totalTotalShi == -1 ? string.Empty : totalTotalShi.ToString();      //該当教科未履修の場合はブランク
            lblTotalTokutenScoreT.FontFamily = new FontFamily(CST_FONT_MS);
            lblTotalTokutenScoreT.FontSize = CST_FONT_SIZE1;
            lblTotalTokutenScoreT.TextAlignment = TextAlignment.Right;
            lblTotalTokutenScoreT.VerticalAlignment = VerticalAlignment.Center;
            lblTotalTokutenScoreT.HorizontalAlignment = HorizontalAlignment.Center;
            lblTotalTokutenScoreT.Width = CST_CHK_WIDTH2;
            //観点別Border 合計Border
            Border bdrTotalTokutenScoreT = new Border();
            bdrTotalTokutenScoreT.SetValue(Grid.ColumnProperty, 2);
            bdrTotalTokutenScoreT.BorderBrush = Brushes.Black;
            bdrTotalTokutenScoreT.BorderThickness = new Thickness(0, 0, 1, 1);
            bdrTotalTokutenScoreT.Height = 20;
            bdrTotalTokutenScoreT.Width = CST_GRD_WIDTH1;
            bdrTotalTokutenScoreT.Child = lblTotalTokutenScoreT;

            //グレー色Border 灰Label
            var lblGray3Name = new Label();
            lblGray3Name.Content = "";
            lblGray3Name.FontFamily = new FontFamily(CST_FONT_MS);
            lblGray3Name.FontSize = 9;
            lblGray3Name.Background = Brushes.DarkGray;
            //グレー色Border 灰Border
            Border bdrGray3 = new Border();
            bdrGray3.SetValue(Grid.ColumnProperty, 3);
            bdrGray3.BorderBrush = Brushes.Black;
            bdrGray3.BorderThickness = new Thickness(0, 0, 1, 1);
            bdrGray3.Height = 20;
            bdrGray3.Width = CST_GRD_WIDTH1;
            bdrGray3.Child = lblGray3Name;

            grd3.Children.Add(bdrTokutenScoreF);
            grd3.Children.Add(bdrTokutenScoreB);
            grd3.Children.Add(bdrTotalTokutenScoreT);
            grd3.Children.Add(bdrGray3);

            //観点別評価Border
            var bdrTokutenScore = new Border();
            bdrTokutenScore.BorderBrush = Brushes.Black;
            bdrTokutenScore.BorderThickness = new Thickness(0, 0, 1, 1);
            bdrTokutenScore.Height = 20;
            bdrTokutenScore.Width = CST_GRD_WIDTH2;
            bdrTokutenScore.Child = grd3;
            stkTerminateHeader.Children.Add(bdrTokutenScore);

            //Grid4
            var grd4 = new Grid();
            var gCol4 = new ColumnDefinition[4];
            gCol4[0] = new ColumnDefinition();
            gCol4[1] = new ColumnDefinition();
            gCol4[2] = new ColumnDefinition();
            gCol4[3] = new ColumnDefinition();

            gCol4[0].Width = new GridLength(34);
            gCol4[1].Width = new GridLength(CST_GRD_WIDTH1);
            gCol4[2].Width = new GridLength(CST_GRD_WIDTH1);
            gCol4[3].Width = new GridLength(CST_GRD_WIDTH1);

            grd4.ColumnDefinitions.Add(gCol4[0]);
            grd4.ColumnDefinitions.Add(gCol4[1]);
            grd4.ColumnDefinitions.Add(gCol4[2]);
            grd4.ColumnDefinitions.Add(gCol4[3]);

            //合計Border 表面TextBlock
            var lblTotalScoreF = new TextBlock();
            // The third data row takes totalScoreS, totalScoreB and TotalTotalChiShi. The
            // parameters are not listed in row order: the first three ints are the オモテ column, the
            // next three the ウラ column and the last three the 合計 column.
            lblTotalScoreF.Text = totalScoreS.ToString();
            lblTotalScoreF.FontFamily = new FontFamily(CST_FONT_MS);
            lblTotalScoreF.FontSize = CST_FONT_SIZE1;
            lblTotalScoreF.TextAlignment = TextAlignment.Right;
            lblTotalScoreF.VerticalAlignment = VerticalAlignment.Center;
            lblTotalScoreF.HorizontalAlignment = HorizontalAlignment.Center;
            lblTotalScoreF.Width = CST_CHK_WIDTH2;
            //合計Border 表面Border
            Border bdrTotalScoreF = new Border();
            bdrTotalScoreF.SetValue(Grid.ColumnProperty, 0);
            bdrTotalScoreF.BorderBrush = Brushes.Black;
            bdrTotalScoreF.BorderThickness = new Thickness(0, 0, 1, 1);
            bdrTotalScoreF.Height = 20;
            bdrTotalScoreF.Width = 34;
            bdrTotalScoreF.Child = lblTotalScoreF;

            //合計Border 裏面TextBlock
            var lblTotalScoreB = new TextBlock();
            // A ウラ value of -1 is shown as blank here as well.
            lblTotalScoreB.Text = totalScoreB == -1 ? string.Empty : totalScoreB.ToString();    //該当教科未履修の場合はブランク

            lblTotalScoreB.FontFamily = new FontFamily(CST_FONT_MS);
            lblTotalScoreB.FontSize = CST_FONT_SIZE1;
            lblTotalScoreB.TextAlignment = TextAlignment.Right;
            lblTotalScoreB.VerticalAlignment = VerticalAlignment.Center;
            lblTotalScoreB.HorizontalAlignment = HorizontalAlignment.Center;
            lblTotalScoreB.Width = CST_CHK_WIDTH2;
            //合計Border 裏面Border
            var bdrTotalScoreB = new Border();
            bdrTotalScoreB.SetValue(Grid.ColumnProperty, 1);
            bdrTotalScoreB.BorderBrush = Brushes.Black;
            bdrTotalScoreB.BorderThickness = new Thickness(0, 0, 1, 1);
            bdrTotalScoreB.Height = 20;
            bdrTotalScoreB.Width = CST_GRD_WIDTH1;
            bdrTotalScoreB.Child = lblTotalScoreB;

            //合計Border 合計TextBlock
            var lblTotalTotal = new TextBlock();
            // The bottom-right score cell uses TotalTotalChiShi with the same -1 blanking.
            lblTotalTotal.Text = TotalTotalChiShi == -1 ? string.Empty : TotalTotalChiShi.ToString();      //該当教科未履修の場合はブランク
            lblTotalTotal.FontFamily = new FontFamily(CST_FONT_MS);
            lblTotalTotal.FontSize = CST_FONT_SIZE1;
            lblTotalTotal.TextAlignment = TextAlignment.Right;
            lblTotalTotal.VerticalAlignment = VerticalAlignment.Center;
            lblTotalTotal.HorizontalAlignment = HorizontalAlignment.Center;
            lblTotalTotal.Width = CST_CHK_WIDTH2;
            //合計Border 合計Border
            var bdrTotalTotal = new Border();
            bdrTotalTotal.SetValue(Grid.ColumnProperty, 2);
            bdrTotalTotal.BorderBrush = Brushes.Black;
            bdrTotalTotal.BorderThickness = new Thickness(0, 0, 1, 1);
            bdrTotalTotal.Height = 20;
            bdrTotalTotal.Width = CST_GRD_WIDTH1;
            bdrTotalTotal.Child = lblTotalTotal;

            //グレー Label
            var lblGray4Name = new Label();
            lblGray4Name.Content = "";
            lblGray4Name.FontFamily = new FontFamily(CST_FONT_MS);
            lblGray4Name.FontSize = 9;
            lblGray4Name.Background = Brushes.DarkGray;
            //グレー Border
            Border bdrGray4 = new Border();
            bdrGray4.SetValue(Grid.ColumnProperty, 3);
            bdrGray4.BorderBrush = Brushes.Black;
            bdrGray4.BorderThickness = new Thickness(0, 0, 1, 1);
            bdrGray4.Height = 20;
            bdrGray4.Width = CST_GRD_WIDTH1;
            bdrGray4.Child = lblGray4Name;

            grd4.Children.Add(bdrTotalScoreF);
            grd4.Children.Add(bdrTotalScoreB);
            grd4.Children.Add(bdrTotalTotal);
            grd4.Children.Add(bdrGray4);

            //合計Border
            var bdrTotalScore = new Border();
            bdrTotalScore.BorderBrush = Brushes.Black;
            bdrTotalScore.BorderThickness = new Thickness(0, 0, 1, 1);
            bdrTotalScore.Height = 20;
            bdrTotalScore.Width = CST_GRD_WIDTH2;
            bdrTotalScore.Child = grd4;
            stkTerminateHeader.Children.Add(bdrTotalScore);

            // Each call adds only the checkbox column width to chWidth, not CST_GRD_WIDTH2. The
            // int cast truncates, so a width of 45.5 would add 45. Calling the method twice for
            // the same column counts its width twice.
            chWidth = chWidth + (int)bdrChk.Width;

            //プロパティ用エクセルデータ
            var exDataColumn = new ExcelDataColumn();
            // IsChecked is nullable, and only an explicit true gives ☑. The state is read once at
            // build time, so this record reflects the initial state and not later clicks.
            if (chkTerminateOnOff.IsChecked == true)
            {
                exDataColumn.dArea = "☑";
            }
            else
            {
                exDataColumn.dArea = "□";
            }
            // semester receives the subject name shown in the name cell. unit and uName are left
            // empty for this kind of column.
            exDataColumn.semester = lblKyokaName.Text;          //教科名タイトル
            exDataColumn.unit = string.Empty;          //要らないのでブランク
            exDataColumn.uName = string.Empty;          //要らないのでブランク
            // The caption fields are copied from the labels built above, so the export uses
            // exactly the texts shown in the header.
            exDataColumn.fore1 = lblSurfaceName.Content.ToString();       //オモテ面
            exDataColumn.back1 = lblBackSurfaceName.Content.ToString();   //ウラ面
            exDataColumn.total1 = lblTotalName.Content.ToString();         //合計
            exDataColumn.gray1 = lblGrayName.Content.ToString();          //空白
            // The score fields copy the TextBlock texts after the -1 blanking. The export
            // therefore shows the same blanks as the screen, rather than -1.
            exDataColumn.full1F = lblFullScoreF.Text;            //素点オモテ
            exDataColumn.full1B = lblFullScoreB.Text;            //素点ウラ
            exDataColumn.full1T = lblTotalFullScoreT.Text;            //素点合計
            exDataColumn.gray2 = lblGray2Name.Content.ToString();         //空白
            exDataColumn.full2F = lblTokutenScoreF.Text;             //観点別オモテ
            exDataColumn.full2B = lblTokutenScoreB.Text;             //観点別ウラ
            exDataColumn.full2T = lblTotalTokutenScoreT.Text;              //観点別合計
            exDataColumn.gray3 = lblGray3Name.Content.ToString();         //空白
            exDataColumn.fullTF = lblTotalScoreF.Text;               //合計素点オモテ
            exDataColumn.fullTB = lblTotalScoreB.Text;               //合計素点ウラ
            exDataColumn.fullTT = lblTotalTotal.Text;                //合計素点合計
            exDataColumn.gray4 = lblGray4Name.Content.ToString();         //空白

            // These second-level captions and 判定 are fixed literals, independent of the labels
            // above. They stay the same for every column.
            exDataColumn.fore2 = "オモテ面";   //オモテ面　t2
            exDataColumn.back2 = "ウラ面";     //ウラ面　t2
            exDataColumn.total2 = "合計";     //合計　t2
            exDataColumn.judge = "判定";      //判定　t3
            // Each call appends one record to ed.column. The export columns therefore follow the
            // order in which the header columns are created.
            ed.column.Add(exDataColumn);      //２行は一緒だが＞＞前者が教科名(見出しにになる)、後者がオモテ・ウラ・合計、判定に）

            // This method does not add the returned panel to any parent. The caller must place it
            // in the visual tree, while its names are already registered in stkHeader's scope.
            return stkTerminateHeader;
        }

    }
}
