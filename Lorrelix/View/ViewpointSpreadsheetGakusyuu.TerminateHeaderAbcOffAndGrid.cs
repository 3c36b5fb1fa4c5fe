/*
 * Builds the WPF header panels and the matching data-grid columns and table for a viewpoint
 * evaluation sheet. CreateTerminateHeaderControl_ABC_OFF makes one header panel per call: a
 * checkbox, a title and a grid of three score rows. It registers the panel and checkbox names in
 * stkHeader's name scope and appends a matching export record to ed.column. MakeDataTable and
 * MakeHeaderForGrid build table column names and cell bindings from the same five prefixes and
 * three-digit index, so each grid cell finds its column. DeleteControlName unregisters those
 * names, and HideReducedHeader collapses one of each header's on/off panels from saved check
 * state. Counts assume stkHeader holds two children per header.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace Lorrelix.View
{
    /// <summary>
    /// ViewpointSpreadsheetGakusyuu.xaml の相互作用ロジック
    /// </summary> 
    public partial class ViewpointSpreadsheetGakusyuu : UserControl, IComponentConnector
    {
        /// <summary>
        /// スプレット：単元・小単元を終了ヘッダの作成
        /// </summary>
        /// <param name="count">繰返し用パラメータ</param>
        /// <param name="name">小単元の終了名</param>
        /// <param name="fScoreChiS">表：オモテ面 ガデータ</param>
        /// <param name="fScoreShiS">表：オモテ面 シデータ</param>
        /// <param name="totalScoreS">表：オモテ面 合計データ</param>
        /// <param name="fScoreChiB">表：ウラ面 ガデータ</param>
        /// <param name="fScoreShiB">表：ウラ面 シデータ</param>
        /// <param name="totalScoreB">表：ウラ面 合計データ</param>
        /// <param name="totalTotalChi">表：全合計 ガデータ</param>
        /// <param name="totalTotalShi">表：全合計 シデータ</param>
        /// <param name="TotalTotalChiShi">表：全合計 合計データ</param>
        /// <returns>ヘッダのコントローラー</returns>
        private StackPanel CreateTerminateHeaderControl_ABC_OFF(int count, string name
          , int fScoreChiS, int fScoreShiS, int totalScoreS   // オモテ面 ガシデータ:Fore, Back
          , int fScoreChiB, int fScoreShiB, int totalScoreB   // ウラ面   ガシデータ:Fore, Back
          , int totalTotalChi, int totalTotalShi, int TotalTotalChiShi)  // スコア合計 ガシデータ:Fore, Back
        {
            // 大きな親I Stack
            var rtnStackpaen = new StackPanel();
            // The "0##" format pads the one-based count to at least three digits, so count 7 gives
            // "stkOn007" and 1234 gives "stkOn1234"; DeleteControlName and HideReducedHeader
            // rebuild exactly this name.
            rtnStackpaen.Name = "stkOn" + count.ToString("0##");
            rtnStackpaen.Orientation = Orientation.Vertical;
            rtnStackpaen.Margin = new Thickness(0);
            // Registering the name lets stkHeader.FindName return this panel later; registering
            // the same name twice in one scope throws, so names from a previous build must be
            // removed with DeleteControlName first.
            stkHeader.RegisterName(rtnStackpaen.Name, rtnStackpaen);

            //----------------------------------------------------------
            // チェックボックス
            //----------------------------------------------------------
            var chBox = new CheckBox();
            // Uses the same padded index as the panel, so the checkbox for count 7 is "chkOn007".
            chBox.Name = "chkOn" + count.ToString("0##");
            // OFFの情報 取得
            int p = 0;
            // Count is one-based, so with five saved entries counts 1 to 5 look up saved state and
            // count 6 falls to the default; the entry itself is found by header name, not by
            // position.
            if (count - 1 < _lstColumnOnOffInfo.Count)
            {
                // The returned value is used directly as an index into _lstColumnOnOffInfo, so it
                // must be a valid position in that list.
                p = JudgeSaveCheckBoxInfoNumber(name);
                chBox.IsChecked = _lstColumnOnOffInfo[p].check;
            }
            else
            {
                // Headers beyond the saved list start checked.
                chBox.IsChecked = true;
            }
            // IsChecked is set above before any handler is attached, so giving the box its
            // starting state does not raise chkOnXXX_Checked. Each remove-then-add pair leaves the
            // handler attached once, even if this sequence is repeated on the same box.
            chBox.RemoveHandler(CheckBox.CheckedEvent, new RoutedEventHandler(chkOnXXX_Checked));
            chBox.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(chkOnXXX_Checked));
            chBox.RemoveHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(chkOnXXX_Unchecked));
            chBox.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(chkOnXXX_Unchecked));
            chBox.HorizontalAlignment = HorizontalAlignment.Center;
            chBox.VerticalAlignment = VerticalAlignment.Center;
            // The checkbox is registered separately from its panel so it can be looked up by name
            // on its own, and DeleteControlName must unregister it as well.
            stkHeader.RegisterName(chBox.Name, chBox);

            // The header is a vertical stack of six bordered rows: checkbox 20, title 60, caption
            // row 20 and three score rows of 20 each, 160 units in all.
            var borderCheckBox = new Border();
            borderCheckBox.BorderBrush = Brushes.Black;
            // Thickness runs left, top, right, bottom, so only the top and right edges are drawn
            // here.
            borderCheckBox.BorderThickness = new Thickness(0, 1, 1, 0);
            borderCheckBox.Height = 20;
            borderCheckBox.Width = 105.5;
            borderCheckBox.Child = chBox;
            rtnStackpaen.Children.Add(borderCheckBox);

            //----------------------------------------------------------
            // 小単元名 ヘッダーテーブル用空
            //----------------------------------------------------------
            var txBlock = new TextBlock();
            // The title shows the name argument unchanged; the same text is copied into the export
            // record's semester field below.
            txBlock.Text = name;
            txBlock.VerticalAlignment = VerticalAlignment.Center;
            txBlock.HorizontalAlignment = HorizontalAlignment.Center;
            txBlock.FontFamily = new FontFamily(CST_FONT_MS);
            txBlock.FontSize = CST_FONT_SIZE1;
            var borderTrName = new Border();
            borderTrName.BorderBrush = Brushes.Black;
            borderTrName.BorderThickness = new Thickness(0, 1, 1, 0);
            borderTrName.Height = 60;
            borderTrName.Width = 105.5;
            borderTrName.Child = txBlock;
            // 色を付ける
            borderTrName.Background = GetBackgroundColor(name);
            // The title cell's background comes from GetBackgroundColor, chosen by the header
            // name.
            rtnStackpaen.Children.Add(borderTrName);

            //----------------------------------------------------------
            // ガ・シ・ガシ ヘッダ
            //----------------------------------------------------------
            var subGrid = new Grid();
            // Three equal columns of CST_GRD_WIDTH1 hold the front-side, back-side and total
            // captions; each score row below repeats this layout so its cells line up under these
            // captions.
            var column = new ColumnDefinition[3];
            column[0] = new ColumnDefinition();
            column[1] = new ColumnDefinition();
            column[2] = new ColumnDefinition();
            column[0].Width = new GridLength(CST_GRD_WIDTH1);
            column[1].Width = new GridLength(CST_GRD_WIDTH1);
            column[2].Width = new GridLength(CST_GRD_WIDTH1);
            subGrid.ColumnDefinitions.Add(column[0]);
            subGrid.ColumnDefinitions.Add(column[1]);
            subGrid.ColumnDefinitions.Add(column[2]);

            // オモテ面
            var laSurface = new Label();
            // The caption comes from CST_HEADER_SURFACE, and the export record reads it back from
            // this label's Content.
            laSurface.Content = CST_HEADER_SURFACE; // "オモテ面";
            laSurface.FontFamily = new FontFamily(CST_FONT_MS);
            laSurface.FontSize = 9;
            var borderSurface = new Border();
            borderSurface.SetValue(Grid.ColumnProperty, 0);
            borderSurface.SetValue(Grid.RowProperty, 0);
            borderSurface.BorderBrush = Brushes.Black;
            borderSurface.BorderThickness = new Thickness(0, 1, 1, 1);
            borderSurface.Height = 20;
            borderSurface.Width = CST_GRD_WIDTH1;
            borderSurface.Child = laSurface;
            // ウラ面
            var laBackSide = new Label();
            // The back-side caption is a half-width literal. The export record's back1 copies this
            // text, while back2 gets the full-width literal further down.
            laBackSide.Content = "ｳﾗ面"; // "ウラ面";
            laBackSide.FontFamily = new FontFamily(CST_FONT_MS);
            laBackSide.FontSize = 9;
            var borderBackSide = new Border();
            borderBackSide.SetValue(Grid.ColumnProperty, 1);
            borderBackSide.SetValue(Grid.RowProperty, 0);
            borderBackSide.BorderBrush = Brushes.Black;
            borderBackSide.BorderThickness = new Thickness(0, 1, 1, 1);
            borderBackSide.Height = 20;
            borderBackSide.Width = CST_GRD_WIDTH1;
            borderBackSide.Child = laBackSide;
            // 合計ヘッダ
            var laTotalHeader = new Label();
            laTotalHeader.Content = "合計";// "合計";
            laTotalHeader.FontFamily = new FontFamily(CST_FONT_MS);
            laTotalHeader.FontSize = 9;
            var borderTotalHeader = new Border();
            borderTotalHeader.SetValue(Grid.ColumnProperty, 2);
            borderTotalHeader.SetValue(Grid.RowProperty, 0);
            borderTotalHeader.BorderBrush = Brushes.Black;
            borderTotalHeader.BorderThickness = new Thickness(0, 1, 1, 1);
            borderTotalHeader.Height = 20;
            borderTotalHeader.Width = CST_GRD_WIDTH1;
            borderTotalHeader.Child = laTotalHeader;
            subGrid.Children.Add(borderSurface);
            subGrid.Children.Add(borderBackSide);
            subGrid.Children.Add(borderTotalHeader);
            var borderHeaderGrid = new Border();
            borderHeaderGrid.BorderBrush = Brushes.Black;
            borderHeaderGrid.BorderThickness = new Thickness(0, 0, 1, 1);
            borderHeaderGrid.Height = 20;
            // The outer border is a fixed 104.75 wide regardless of the three column widths inside
            // it, and it draws only the right and bottom edges around the caption row.
            borderHeaderGrid.Width = 104.75;
            borderHeaderGrid.Child = subGrid;
            rtnStackpaen.Children.Add(borderHeaderGrid);

            //------------------------------
            // 地球
            //------------------------------
            var grid1 = new Grid();
            // First score row: front-side value, back-side value, then the overall total passed as
            // totalTotalChi.
            var colGrid1 = new ColumnDefinition[3];
            colGrid1[0] = new ColumnDefinition();
            colGrid1[1] = new ColumnDefinition();
            colGrid1[2] = new ColumnDefinition();
            colGrid1[0].Width = new GridLength(CST_GRD_WIDTH1);
            colGrid1[1].Width = new GridLength(CST_GRD_WIDTH1);
            colGrid1[2].Width = new GridLength(CST_GRD_WIDTH1);
            grid1.ColumnDefinitions.Add(colGrid1[0]);
            grid1.ColumnDefinitions.Add(colGrid1[1]);
            grid1.ColumnDefinitions.Add(colGrid1[2]);
            // 地球：オモテ面
            var tbFore = new TextBlock();
            // The front-side value is always printed, so a -1 here shows as "-1" rather than a
            // blank cell.
            tbFore.Text = fScoreChiS.ToString();
            tbFore.FontFamily = new FontFamily(CST_FONT_MS);
            tbFore.FontSize = CST_FONT_SIZE1;
            tbFore.TextAlignment = TextAlignment.Right;
            tbFore.VerticalAlignment = VerticalAlignment.Center;
            tbFore.HorizontalAlignment = HorizontalAlignment.Center;
            tbFore.Width = CST_CHK_WIDTH2;
            var borderFore = new Border();
            borderFore.SetValue(Grid.ColumnProperty, 0);
            borderFore.BorderBrush = Brushes.Black;
            borderFore.BorderThickness = new Thickness(0, 0, 1, 1);
            borderFore.Height = 20;
            borderFore.Width = CST_GRD_WIDTH1;
            borderFore.Child = tbFore;
            // 地球：ウラ面
            var tbBack = new TextBlock();
            // -1 means no back-side value: fScoreChiB = -1 leaves the cell empty, and 12 shows
            // "12".
            tbBack.Text = fScoreChiB == -1 ? string.Empty : fScoreChiB.ToString();
            tbBack.FontFamily = new FontFamily(CST_FONT_MS);
            tbBack.FontSize = CST_FONT_SIZE1;
            tbBack.TextAlignment = TextAlignment.Right;
            tbBack.VerticalAlignment = VerticalAlignment.Center;
            tbBack.HorizontalAlignment = HorizontalAlignment.Center;
            tbBack.Width = CST_CHK_WIDTH2;
            var borderBack = new Border();
            borderBack.SetValue(Grid.ColumnProperty, 1);
            borderBack.BorderBrush = Brushes.Black;
            borderBack.BorderThickness = new Thickness(0, 0, 1, 1);
            borderBack.Height = 20;
            borderBack.Width = CST_GRD_WIDTH1;
            borderBack.Child = tbBack;
            // 地球：オモテ面＋○
            var tbTotal = new TextBlock();
            // The same -1 rule blanks the third column, which shows totalTotalChi rather than a
            // sum computed here.
            tbTotal.Text = totalTotalChi == -1 ? string.Empty : totalTotalChi.ToString();
            tbTotal.FontFamily = new FontFamily(CST_FONT_MS);
            tbTotal.FontSize = CST_FONT_SIZE1;
            tbTotal.TextAlignment = TextAlignment.Right;
            tbTotal.VerticalAlignment = VerticalAlignment.Center;
            tbTotal.HorizontalAlignment = HorizontalAlignment.Center;
            tbTotal.Width = CST_CHK_WIDTH2;
            var borderTotal = new Border();
            borderTotal.SetValue(Grid.ColumnProperty, 2);
            borderTotal.BorderBrush = Brushes.Black;
            borderTotal.BorderThickness = new Thickness(0, 0, 1, 1);
            borderTotal.Height = 20;
            borderTotal.Width = CST_GRD_WIDTH1;
            borderTotal.Child = tbTotal;
            //地球：ヘッダへ設定
            grid1.Children.Add(borderFore);
            grid1.Children.Add(borderBack);
            grid1.Children.Add(borderTotal);
            var borderGrid1 = new Border();
            borderGrid1.BorderBrush = Brushes.Black;
            borderGrid1.BorderThickness = new Thickness(0, 0, 1, 1);
            borderGrid1.Height = 20;
            borderGrid1.Width = 104.75;
            borderGrid1.Child = grid1;
            rtnStackpaen.Children.Add(borderGrid1);

            //------------------------------
            // 資質
            //------------------------------
            var gridRow2 = new Grid();
            var colGridRow2 = new ColumnDefinition[3];
            colGridRow2[0] = new ColumnDefinition();
            colGridRow2[1] = new ColumnDefinition();
            colGridRow2[2] = new ColumnDefinition();
            colGridRow2[0].Width = new GridLength(CST_GRD_WIDTH1);
            colGridRow2[1].Width = new GridLength(CST_GRD_WIDTH1);
            colGridRow2[2].Width = new GridLength(CST_GRD_WIDTH1);
            gridRow2.ColumnDefinitions.Add(colGridRow2[0]);
            gridRow2.ColumnDefinitions.Add(colGridRow2[1]);
            gridRow2.ColumnDefinitions.Add(colGridRow2[2]);
            // 資質：オモテ面 
            var tbFore2 = new TextBlock();
            // Second row repeats the first row's layout with fScoreShiS, fScoreShiB and
            // totalTotalShi; only the front value is printed even when it is -1.
            tbFore2.Text = fScoreShiS.ToString();
            tbFore2.FontFamily = new FontFamily(CST_FONT_MS);
            tbFore2.FontSize = CST_FONT_SIZE1;
            tbFore2.TextAlignment = TextAlignment.Right;
            tbFore2.VerticalAlignment = VerticalAlignment.Center;
            tbFore2.HorizontalAlignment = HorizontalAlignment.Center;
            tbFore2.Width = CST_CHK_WIDTH2;
            var borderFore2 = new Border();
            borderFore2.SetValue(Grid.ColumnProperty, 0);
            borderFore2.BorderBrush = Brushes.Black;
            borderFore2.BorderThickness = new Thickness(0, 0, 1, 1);
            borderFore2.Height = 20;
            borderFore2.Width = CST_GRD_WIDTH1;
            borderFore2.Child = tbFore2;
            // 資質：ウラ面 
            var tbBack2 = new TextBlock();
            // A back-side value of -1 leaves this cell empty.
            tbBack2.Text = fScoreShiB == -1 ? string.Empty : fScoreShiB.ToString();
            tbBack2.FontFamily = new FontFamily(CST_FONT_MS);
            tbBack2.FontSize = CST_FONT_SIZE1;
            tbBack2.TextAlignment = TextAlignment.Right;
            tbBack2.VerticalAlignment = VerticalAlignment.Center;
            tbBack2.HorizontalAlignment = HorizontalAlignment.Center;
            tbBack2.Width = CST_CHK_WIDTH2;
            var borderBack2 = new Border();
            borderBack2.SetValue(Grid.ColumnProperty, 1);
            borderBack2.BorderBrush = Brushes.Black;
            borderBack2.BorderThickness = new Thickness(0, 0, 1, 1);
            borderBack2.Height = 20;
            borderBack2.Width = CST_GRD_WIDTH1;
            borderBack2.Child = tbBack2;
            // 資質：オモテ面＋ウラ面
            var tbTotal2 = new TextBlock();
            // A -1 total leaves this cell empty as well.
            tbTotal2.Text = totalTotalShi == -1 ? string.Empty : totalTotalShi.ToString();
            tbTotal2.FontFamily = new FontFamily(CST_FONT_MS);
            tbTotal2.FontSize = CST_FONT_SIZE1;
            tbTotal2.TextAlignment = TextAlignment.Right;
            tbTotal2.VerticalAlignment = VerticalAlignment.Center;
            tbTotal2.HorizontalAlignment = HorizontalAlignment.Center;
            tbTotal2.Width = CST_CHK_WIDTH2;
            var borderTotal2 = new Border();
            borderTotal2.SetValue(Grid.ColumnProperty, 2);
            borderTotal2.BorderBrush = Brushes.Black;
            borderTotal2.BorderThickness = new Thickness(0, 0, 1, 1);
            borderTotal2.Height = 20;
            borderTotal2.Width = CST_GRD_WIDTH1;
            borderTotal2.Child = tbTotal2;
            // 資質：ヘッダへ設定
            gridRow2.Children.Add(borderFore2);
            gridRow2.Children.Add(borderBack2);
            gridRow2.Children.Add(borderTotal2);
            var borderGrid2 = new Border();
            borderGrid2.BorderBrush = Brushes.Black;
            borderGrid2.BorderThickness = new Thickness(0, 0, 1, 1);
            borderGrid2.Height = 20;
            borderGrid2.Width = 104.75;
            borderGrid2.Child = gridRow2;
            rtnStackpaen.Children.Add(borderGrid2);

            //------------------------------
            // 総合
            //------------------------------
            var gridRow3 = new Grid();
            var colGridRow3 = new ColumnDefinition[3];
            colGridRow3[0] = new ColumnDefinition();
            colGridRow3[1] = new ColumnDefinition();
            colGridRow3[2] = new ColumnDefinition();
            colGridRow3[0].Width = new GridLength(CST_GRD_WIDTH1);
            colGridRow3[1].Width = new GridLength(CST_GRD_WIDTH1);
            colGridRow3[2].Width = new GridLength(CST_GRD_WIDTH1);
            gridRow3.ColumnDefinitions.Add(colGridRow3[0]);
            gridRow3.ColumnDefinitions.Add(colGridRow3[1]);
            gridRow3.ColumnDefinitions.Add(colGridRow3[2]);
            // 総合：オモテ面 
            var tbFore3 = new TextBlock();
            // Third row shows totalScoreS, totalScoreB and TotalTotalChiShi with the same rule:
            // front always printed, back and total blank at -1.
            tbFore3.Text = totalScoreS.ToString();
            tbFore3.FontFamily = new FontFamily(CST_FONT_MS);
            tbFore3.FontSize = CST_FONT_SIZE1;
            tbFore3.TextAlignment = TextAlignment.Right;
            tbFore3.VerticalAlignment = VerticalAlignment.Center;
            tbFore3.HorizontalAlignment = HorizontalAlignment.Center;
            tbFore3.Width = CST_CHK_WIDTH2;
            var borderFore3 = new Border();
            borderFore3.SetValue(Grid.ColumnProperty, 0);
            borderFore3.BorderBrush = Brushes.Black;
            borderFore3.BorderThickness = new Thickness(0, 0, 1, 1);
            borderFore3.Height = 20;
            borderFore3.Width = CST_GRD_WIDTH1;
            borderFore3.Child = tbFore3;
            // 総合：ウラ面
            var tbBack3 = new TextBlock();
            // Blank when totalScoreB is -1.
            tbBack3.Text = totalScoreB == -1 ? string.Empty : totalScoreB.ToString();
            tbBack3.FontFamily = new FontFamily(CST_FONT_MS);
            tbBack3.FontSize = CST_FONT_SIZE1;
            tbBack3.TextAlignment = TextAlignment.Right;
            tbBack3.VerticalAlignment = VerticalAlignment.Center;
            tbBack3.HorizontalAlignment = HorizontalAlignment.Center;
            tbBack3.Width = CST_CHK_WIDTH2;
            var borderBack3 = new Border();
            borderBack3.SetValue(Grid.ColumnProperty, 1);
            borderBack3.BorderBrush = Brushes.Black;
            borderBack3.BorderThickness = new Thickness(0, 0, 1, 1);
            borderBack3.Height = 20;
            borderBack3.Width = CST_GRD_WIDTH1;
            borderBack3.Child = tbBack3;
            // 総合：オモテ面＋ウラ面
            var tbTotal3 = new TextBlock();
            // Blank when TotalTotalChiShi is -1.
            tbTotal3.Text = TotalTotalChiShi == -1 ? string.Empty : TotalTotalChiShi.ToString();
            tbTotal3.FontFamily = new FontFamily(CST_FONT_MS);
            tbTotal3.FontSize = CST_FONT_SIZE1;
            tbTotal3.TextAlignment = TextAlignment.Right;
            tbTotal3.VerticalAlignment = VerticalAlignment.Center;
            tbTotal3.HorizontalAlignment = HorizontalAlignment.Center;
            tbTotal3.Width = CST_CHK_WIDTH2;
            var borderTotal3 = new Border();
            borderTotal3.SetValue(Grid.ColumnProperty, 2);
            borderTotal3.BorderBrush = Brushes.Black;
            borderTotal3.BorderThickness = new Thickness(0, 0, 1, 1);
            borderTotal3.Height = 20;
            borderTotal3.Width = CST_GRD_WIDTH1;
            borderTotal3.Child = tbTotal3;
            gridRow3.Children.Add(borderFore3);
            gridRow3.Children.Add(borderBack3);
            gridRow3.Children.Add(borderTotal3);
            var borderGrid3 = new Border();
            borderGrid3.BorderBrush = Brushes.Black;
            borderGrid3.BorderThickness = new Thickness(0, 0, 1, 1);
            borderGrid3.Height = 20;
            borderGrid3.Width = 104.75;
            borderGrid3.Child = gridRow3;
            rtnStackpaen.Children.Add(borderGrid3);

            // The cast drops the fraction, so each header adds 105 to chWidth, not 105.5; three
            // headers add 315.
            chWidth += (int)borderCheckBox.Width;

            // 保存用の情報
            ExcelDataColumn work = new ExcelDataColumn();
            // IsChecked is nullable, and only an explicit true counts as ticked; false and null
            // both store the empty box mark.
            if (chBox.IsChecked == true)
            { work.dArea = "☑"; }
            else
            { work.dArea = "□"; }
            // The record is taken from the controls just built, so blanked -1 values arrive here
            // as empty strings. Nothing in this method updates it when the box is toggled later.
            work.semester = txBlock.Text;
            work.unit = string.Empty;
            work.uName = string.Empty;
            // Caption fields read the label contents back as text, so a change to the captions
            // above changes the exported text too.
            work.fore1 = laSurface.Content.ToString();
            work.back1 = laBackSide.Content.ToString();
            work.total1 = laTotalHeader.Content.ToString();
            work.gray1 = string.Empty;
            // The nine score fields follow the same row and column order as the three score rows
            // on screen.
            work.full1F = tbFore.Text;
            work.full1B = tbBack.Text;
            work.full1T = tbTotal.Text;
            work.gray2 = string.Empty;
            work.full2F = tbFore2.Text;
            work.full2B = tbBack2.Text;
            work.full2T = tbTotal2.Text;
            work.gray3 = string.Empty;
            work.fullTF = tbFore3.Text;
            work.fullTB = tbBack3.Text;
            work.fullTT = tbTotal3.Text;
            work.gray4 = string.Empty;
            // Second caption set is written as fixed strings rather than read from the labels.
            work.fore2 = "オモテ面";
            work.back2 = "ウラ面";
            work.total2 = "合計";
            work.judge = "判定";
            // One record per call, appended in the order headers are built, so the position of a
            // record in ed.column matches the build order of its header.
            ed.column.Add(work);

            // 終了
            return rtnStackpaen;
        }

        /// <summary>
        /// コントロール名を削除する
        /// </summary>
        private void DeleteControlName()
        {
            // Each header is assumed to put two panels into stkHeader (an on and an off panel).
            // Integer division gives the header count: 6 children give indices 001 to 003, and 7
            // also gives 3.
            int numStk = stkHeader.Children.Count / 2;
            for (int i = 0; i < numStk; i++)
            {
                // Same padded index as the builders use, so the names match those passed to
                // RegisterName.
                string index = (i + 1).ToString("0##");
                string stkOnName = "stkOn" + index;
                string stkOffName = "stkOff" + index;
                string chkOnName = "chkOn" + index;
                string chkOffName = "chkOff" + index;
                // All four names share one try block: if one is not registered, UnregisterName
                // throws, the remaining names for that index are skipped, and the error is logged
                // before the loop moves to the next index.
                try
                {
                    stkHeader.UnregisterName(stkOnName);
                    stkHeader.UnregisterName(stkOffName);
                    stkHeader.UnregisterName(chkOnName);
                    stkHeader.UnregisterName(chkOffName);
                }
                catch (Exception errException)
                {
                    // Errors are logged and swallowed, so the method always returns normally.
                    SQliteDatabase.Log.Error(errException);
                }
            }
        }

        /// <summary>
        /// 観点評価表：ヘッダー部を作成
        /// </summary>
        private void MakeHeaderForGrid()
        {
            // 一旦削除
            int tmpCnt = this.dgvViewPoint.Columns.Count;
            // Keeps the first five grid columns and removes the rest. Removing index 5 repeatedly
            // works because later columns shift down: with 20 columns the loop runs 15 times and
            // leaves 5.
            for (int i = 5; i < tmpCnt; i++)
            {
                this.dgvViewPoint.Columns.Remove(this.dgvViewPoint.Columns[5]);
            }

            // With no header panels the grid is left with only its first five columns.
            if (stkHeader.Children.Count <= 0) { return; }

            // ヘッダー設定
            int numItems = stkHeader.Children.Count / 2;
            // Adds five template columns per header, so three headers (six stkHeader children) add
            // 15 columns, 20 in total.
            for (int i = 0; i < numItems; i++)
            {
                string wNo = (i + 1).ToString("0##");
                // オモテ面 ヘッダー生成
                var wTemplateKnowledge = new DataGridTemplateColumn();
                // Binding names here must match the column names MakeDataTable creates for the
                // same index, or the cell's text bindings find no value.
                wTemplateKnowledge.Header = CST_HEADER_SURFACE; // "オモテ面";
                // Each column's cell binds three values stacked vertically, named Knowledge,
                // Thinking and Total under the column's prefix; for header 2 the front-side column
                // uses SFKnowledge002, SFThinking002 and SFTotal002.
                var bindingKnowledge = "SFKnowledge" + wNo;
                var bindingThinking = "SFThinking" + wNo;
                var bindingTotal = "SFTotal" + wNo;
                // Each column gets its own template because the binding names differ per column
                // and index.
                var wTSurface = CreateDataTemplateFactory(bindingKnowledge, bindingThinking, bindingTotal);
                wTemplateKnowledge.CellTemplate = wTSurface;
                this.dgvViewPoint.Columns.Add(wTemplateKnowledge);

                // ウラ面 ヘッダー生成
                var wTemplateThinking = new DataGridTemplateColumn();
                wTemplateThinking.Header = CST_HEADER_BACKSIDE; // "ウラ面";
                bindingKnowledge = "BSKnowledge" + wNo;
                bindingThinking = "BSThinking" + wNo;
                bindingTotal = "BSTotal" + wNo;
                var wTUra = CreateDataTemplateFactory(bindingKnowledge, bindingThinking, bindingTotal);
                wTemplateThinking.CellTemplate = wTUra;
                this.dgvViewPoint.Columns.Add(wTemplateThinking);

                // 合計 ヘッダー生成
                var wTemplateOver = new DataGridTemplateColumn();
                wTemplateOver.Header = CST_HEADER_TOTAL; // "合計";
                bindingKnowledge = "TOKnowledge" + wNo;
                bindingThinking = "TOThinking" + wNo;
                bindingTotal = "TOTotal" + wNo;
                var wTTotal = CreateDataTemplateFactory(bindingKnowledge, bindingThinking, bindingTotal);
                wTemplateOver.CellTemplate = wTTotal;
                this.dgvViewPoint.Columns.Add(wTemplateOver);

                // 判定ヘッダー
                var wTemplateHantei = new DataGridTemplateColumn();
                wTemplateHantei.Header = CST_HEADER_HANTEI; // "判定";
                bindingKnowledge = "JDKnowledge" + wNo;
                bindingThinking = "JDThinking" + wNo;
                bindingTotal = "JDTotal" + wNo;
                var wTJudge = CreateDataTemplateFactory(bindingKnowledge, bindingThinking, bindingTotal);
                wTemplateHantei.CellTemplate = wTJudge;
                this.dgvViewPoint.Columns.Add(wTemplateHantei);

                // 観点名 ヘッダー生成
                var wTemplateSyukusyou = new DataGridTemplateColumn();
                wTemplateSyukusyou.Header = CST_HEADER_SYUKUSYOU;
                bindingKnowledge = "SHKnowledge" + wNo;
                bindingThinking = "SHThinking" + wNo;
                bindingTotal = "SHTotal" + wNo;
                var wTSyukusyou = CreateDataTemplateFactory(bindingKnowledge, bindingThinking, bindingTotal);
                wTemplateSyukusyou.CellTemplate = wTSyukusyou;
                this.dgvViewPoint.Columns.Add(wTemplateSyukusyou);
            }
        }

        /// <summary>
        /// 観点評価：Table作成メソッド
        /// </summary>
        /// <param name="headerCount">Header数</param>
        /// <returns>観点評価　ヘッダー部</returns>
        private DataTable MakeDataTable(int headerCount)
        {
            // Six fixed columns come first, followed by fifteen string columns per header, so
            // headerCount 2 gives 36 columns.
            var table = new DataTable();
            table.Columns.Add("StudentId", typeof(int));
            table.Columns.Add("ClassName", typeof(string));
            table.Columns.Add("Gender", typeof(string));
            table.Columns.Add("No", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("ViewPoint", typeof(string));
            // headerCount should equal the number of headers MakeHeaderForGrid builds, so every
            // cell binding it creates has a matching column.
            for (int i = 0; i < headerCount; i++)
            {
                // Same three-digit padding as the grid bindings: index 1 gives "001".
                var wNo = (i + 1).ToString("0##");
                // オモテ面
                var bindingKnowledge = "SFKnowledge" + wNo;
                var bindingThinking = "SFThinking" + wNo;
                var bindingTotal = "SFTotal" + wNo;
                // Prefixes and suffixes here follow the same order as MakeHeaderForGrid: SF, BS,
                // TO, JD, SH, each with Knowledge, Thinking and Total.
                AddStringColumnToDatatable(table, bindingKnowledge);
                AddStringColumnToDatatable(table, bindingThinking);
                AddStringColumnToDatatable(table, bindingTotal);

                // ウラ面
                bindingKnowledge = "BSKnowledge" + wNo;
                bindingThinking = "BSThinking" + wNo;
                bindingTotal = "BSTotal" + wNo;
                AddStringColumnToDatatable(table, bindingKnowledge);
                AddStringColumnToDatatable(table, bindingThinking);
                AddStringColumnToDatatable(table, bindingTotal);

                // 合計
                bindingKnowledge = "TOKnowledge" + wNo;
                bindingThinking = "TOThinking" + wNo;
                bindingTotal = "TOTotal" + wNo;
                AddStringColumnToDatatable(table, bindingKnowledge);
                AddStringColumnToDatatable(table, bindingThinking);
                AddStringColumnToDatatable(table, bindingTotal);

                // 判定
                bindingKnowledge = "JDKnowledge" + wNo;
                bindingThinking = "JDThinking" + wNo;
                bindingTotal = "JDTotal" + wNo;
                AddStringColumnToDatatable(table, bindingKnowledge);
                AddStringColumnToDatatable(table, bindingThinking);
                AddStringColumnToDatatable(table, bindingTotal);

                // 観点
                bindingKnowledge = "SHKnowledge" + wNo;
                bindingThinking = "SHThinking" + wNo;
                bindingTotal = "SHTotal" + wNo;
                AddStringColumnToDatatable(table, bindingKnowledge);
                AddStringColumnToDatatable(table, bindingThinking);
                AddStringColumnToDatatable(table, bindingTotal);
            }
            return table;
        }

        /// <summary>
        /// 観点評価：Table作成メソッド
        /// </summary>
        /// <param name="table">テーブル</param>
        /// <param name="coumnName">カラム名</param>
        private void AddStringColumnToDatatable(DataTable table, string coumnName)
        {
            var column = new DataColumn();
            column.ColumnName = coumnName;
            column.DataType = typeof(string);
            // An empty-string default means new rows show blank cells instead of DBNull until a
            // value is set.
            column.DefaultValue = string.Empty;
            // Adding a column whose name already exists in the table throws, so each name may be
            // added only once per table.
            table.Columns.Add(column);
        }

        /// <summary>
        /// 観点評価：
        /// DataTemplateを作成(観点,思考,判断,知識)
        /// </summary>
        /// <param name="bindKnowlage">バインドさせる知識の名前</param>
        /// <param name="bindThinking">バインドさせる思考の名前</param>
        /// <param name="bindScore">バインドさせる点数の名前</param>
        /// <returns>観点,思考,判断,知識のDataTemplate</returns>
        private DataTemplate CreateDataTemplateFactory(string bindKnowlage, string bindThinking, string bindScore)
        {
            // The factory describes a vertical stack with three text blocks and two separators
            // between them; WPF builds a new copy of that tree for each cell that uses the
            // template.
            var stackPanel = new FrameworkElementFactory(typeof(StackPanel));
            stackPanel.SetValue(StackPanel.OrientationProperty, Orientation.Vertical);
            stackPanel.SetValue(StackPanel.MarginProperty, new Thickness(0));

            // オモテ面
            stackPanel.AppendChild(this.CreateTextBlockFactory(bindKnowlage));
            // A separator follows the first and second values, not the third.
            stackPanel.AppendChild(this.CreateSeparatorFactory());

            // ウラ面
            stackPanel.AppendChild(this.CreateTextBlockFactory(bindThinking));
            stackPanel.AppendChild(this.CreateSeparatorFactory());

            // オモテ面＋ウラ面
            stackPanel.AppendChild(this.CreateTextBlockFactory(bindScore));

            // The factory tree becomes the template's visual tree, so each cell gets its own stack
            // whose text blocks bind to the row's data.
            var dataTemplate = new DataTemplate() { VisualTree = stackPanel };
            return dataTemplate;
        }

        /// <summary>
        /// 観点評価：エレメントTextBlockからFrameworkElementFactoryを作成
        /// </summary>
        /// <param name="bindName">バインドさせる名前</param>
        /// <returns>TextBlockFactory</returns>
        private FrameworkElementFactory CreateTextBlockFactory(string bindName)
        {
            // Builds a right-aligned text block of fixed size whose Text is bound to bindName on
            // the row's data context.
            var textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
            textBlockFactory.SetValue(TextBlock.WidthProperty, CST_CELL_TEXT_WIDTH);
            // Height is given as 20.0 because values set on a FrameworkElementFactory must already
            // have the property's type, and an int would fail for this double property.
            textBlockFactory.SetValue(TextBlock.HeightProperty, 20.0);
            textBlockFactory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
            textBlockFactory.SetValue(TextBlock.FontSizeProperty, CST_FONT_SIZE4);
            // The path is relative to the row's data context, so bindName must be a column name in
            // the bound table, such as "SFKnowledge001".
            var binding = new System.Windows.Data.Binding(bindName);
            textBlockFactory.SetValue(TextBlock.TextProperty, binding);
            return textBlockFactory;
        }

        /// <summary>
        /// 観点評価：エレメントSeparatorからFrameworkElementFactoryを作成
        /// </summary>
        /// <returns>SeparatorFactory</returns>
        private FrameworkElementFactory CreateSeparatorFactory()
        {
            // A plain Separator with default settings draws the line between two stacked values.
            var sep = new FrameworkElementFactory(typeof(Separator));
            return sep;
        }

        /// <summary>
        /// 保存済みのチェック状況に応じてヘッダを非表示にする
        /// </summary>
        private void HideReducedHeader()
        {
            // Any exception, such as rName or the saved list being shorter than the header count,
            // is logged; headers after the failing one are then left unchanged.
            try
            {
                // Assumes two panels per header in stkHeader, as in DeleteControlName.
                int numItems = this.stkHeader.Children.Count / 2;
                if (numItems <= 0) { return; }
                int chkInfoNum = 0;
                for (int i = 0; i < numItems; i++)
                {
                    // 保存済みのチェック状況を取得する
                    chkInfoNum = JudgeSaveCheckBoxInfoNumber(this.rName[i]);
                    // Saved checked state hides the off panel and leaves the on panel; unchecked
                    // hides the on panel. Only one panel per header is collapsed here, and the
                    // other keeps whatever visibility it already has.
                    if (_lstColumnOnOffInfo[chkInfoNum].check == true)
                    {
                        // For header index 0 this looks up "stkOff001".
                        var wName1 = "stkOff" + (i + 1).ToString("0##");
                        // FindName returns null for an unregistered name, and the type pattern
                        // skips the header without error.
                        if (this.stkHeader.FindName(wName1) is StackPanel wST1)
                        {
                            wST1.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        // For header index 0 this looks up "stkOn001", the panel
                        // CreateTerminateHeaderControl_ABC_OFF registers.
                        var wName2 = "stkOn" + (i + 1).ToString("0##");
                        if (this.stkHeader.FindName(wName2) is StackPanel wST1)
                        {
                            wST1.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            catch (Exception errException)
            {
                // Errors are only logged, so the method always returns normally even when some
                // headers were not processed.
                SQliteDatabase.Log.Error(errException);
            }
        }
    }
}
