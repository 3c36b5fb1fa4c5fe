/*
 * Builds the narrow ("shrinked") header panels for one viewpoint spreadsheet, the matching
 * template columns of the DataGrid, and the DataTable whose column names those columns bind to.
 * Header panels are named "stkOff###" and "chkOff###" in stkHeader's name scope, and each has a
 * "stkOn###" partner, so stkHeader's child count divided by two gives the number of lesson
 * columns. MakeHeaderForGrid reads that count, so the header panels must be in place first. For
 * each pair it adds four columns bound to HP, JD, KP and SH names with the same three-digit suffix
 * that MakeDataTable gives its columns. bInd chooses between dgvViewPoint with four-row cells and
 * dgvViewPoint_IND_OFF with three-row cells. The two hide methods then read each column's check
 * flag from _lstColumnOnOffInfo to choose which header panel and which grid columns stay visible.
 */
#region　.

using Lorrelix.DBIO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Data;

#endregion .

namespace Lorrelix.View
{
    /// <summary>
    /// ViewpointSpreadsheetWprint.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewpointSpreadsheetWprint : UserControl
    {
        #region Private Method

        #region ヘッダ部作成に関する処理

        /// <summary>
        /// 縮小ヘッダ部を作成する
        /// </summary>
        /// <param name="count">ヘッダの列番号</param>
        /// <param name="wprint">授業情報</param>
        /// <returns>ヘッダ部分</returns>
        private StackPanel CreateShrinkedHeaderControl(int count, ViewPointHeaderInfoForSingakusya wprint)
        {

            // The narrow column is a vertical stack of eight 20-high cells, 160 in all. The
            // terminal variant below keeps this same total height, so the two kinds of column line
            // up row for row.
            StackPanel stkTemp = new StackPanel();  // スタックパネル
            // "0##" pads to at least three digits: count 7 gives "stkOff007" and 123 gives
            // "stkOff123". DeleteControlName and HideReducedHeader rebuild these exact names from
            // the pair index, so the format must stay the same in all three places.
            stkTemp.Name = "stkOff" + count.ToString("0##");
            stkTemp.Orientation = Orientation.Vertical;
            stkTemp.Margin = new Thickness(0.0);
            // The name is registered in stkHeader's name scope so that FindName can find the panel
            // later. Registering a name that is already present throws, so the old names must be
            // cleared with DeleteControlName before the header is rebuilt.
            stkHeader.RegisterName(stkTemp.Name, stkTemp);

            // チェックボックス処理。
            CheckBox chk = new CheckBox();
            // Uses the same "0##" suffix as the panel, so a checkbox and its panel share one
            // index.
            chk.Name = "chkOff" + count.ToString("0##");

            // チェックボックスの値を決める
            if (count - 1 < _lstColumnOnOffInfo.Count)
            {
                // The guard compares the column position with the length of the list. The list is
                // then read at the index that JudgeSaveCheckBoxInfoNumber returns for the unit
                // name, not at count - 1.
                int num = JudgeSaveCheckBoxInfoNumber(wprint.UnitName);
                chk.IsChecked = this._lstColumnOnOffInfo[num].check;
            }
            else
            {
                // Columns past the end of the saved on/off list start checked.
                chk.IsChecked = true;
            }

            // Checked and Unchecked both route to the chkOffXXX handlers. Removing before adding
            // leaves exactly one registration of each handler on this checkbox.
            chk.RemoveHandler(CheckBox.CheckedEvent, new RoutedEventHandler(chkOffXXX_Checked));
            chk.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(chkOffXXX_Checked));
            chk.RemoveHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(chkOffXXX_Unchecked));
            chk.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(chkOffXXX_Unchecked));
            chk.HorizontalAlignment = HorizontalAlignment.Center;
            chk.VerticalAlignment = VerticalAlignment.Center;
            // Registered under the same scope as the panel so the checkbox can also be found by
            // name.
            stkHeader.RegisterName(chk.Name, chk);

            // Each cell draws only its top and right edges (left, top, right, bottom = 0, 1, 1,
            // 0). Neighbouring cells then share one line instead of doubling it.
            Border brd1 = new Border();
            brd1.BorderBrush = Brushes.Black;
            brd1.BorderThickness = new Thickness(0.0, 1.0, 1.0, 0.0);
            brd1.Height = 20.0;
            brd1.Width = CST_CHK_SHRINKED_WIDTH;
            brd1.Child = chk;
            stkTemp.Children.Add(brd1);

            // Second cell: the semester value from the header info.
            TextBlock txb1 = new TextBlock();
            // 学期の値を決める。
            txb1.Text = wprint.Semester.ToString();
            txb1.VerticalAlignment = VerticalAlignment.Center;
            txb1.HorizontalAlignment = HorizontalAlignment.Center;
            // Font and size come from the class constants, so the narrow header text matches the
            // rest of the sheet.
            txb1.FontFamily = new FontFamily(CST_FONT_MS);
            txb1.FontSize = CST_FONT_SIZE1;
            Border brd2 = new Border();
            brd2.BorderBrush = Brushes.Black;
            brd2.BorderThickness = new Thickness(0.0, 1.0, 1.0, 0.0);
            brd2.Height = 20.0;
            brd2.Width = CST_CHK_SHRINKED_WIDTH;
            brd2.Child = txb1;
            stkTemp.Children.Add(brd2);

            // Third cell: the lesson number with "回" appended, so 3 becomes "3回".
            TextBlock txb2 = new TextBlock();
            // 授業の値を決める。
            txb2.Text = wprint.UnitNumber.ToString() + @"回";
            txb2.VerticalAlignment = VerticalAlignment.Center;
            txb2.HorizontalAlignment = HorizontalAlignment.Center;
            txb2.FontFamily = new FontFamily(CST_FONT_MS);
            txb2.FontSize = CST_FONT_SIZE1;
            Border brd3 = new Border();
            brd3.BorderBrush = Brushes.Black;
            brd3.BorderThickness = new Thickness(0.0, 1.0, 1.0, 0.0);
            brd3.Height = 20.0;
            brd3.Width = CST_CHK_SHRINKED_WIDTH;
            brd3.Child = txb2;
            stkTemp.Children.Add(brd3);

            // Cells four to eight are empty bordered boxes that fill out the 160-high stack.
            Border brd4 = new Border();
            brd4.BorderBrush = Brushes.Black;
            brd4.BorderThickness = new Thickness(0.0, 1.0, 1.0, 0.0);
            brd4.Height = 20.0;
            brd4.Width = CST_CHK_SHRINKED_WIDTH;
            stkTemp.Children.Add(brd4);

            Border brd5 = new Border();
            brd5.BorderBrush = Brushes.Black;
            brd5.BorderThickness = new Thickness(0.0, 1.0, 1.0, 0.0);
            brd5.Height = 20.0;
            brd5.Width = CST_CHK_SHRINKED_WIDTH;
            stkTemp.Children.Add(brd5);

            Border brd6 = new Border();
            brd6.BorderBrush = Brushes.Black;
            brd6.BorderThickness = new Thickness(0.0, 1.0, 1.0, 0.0);
            brd6.Height = 20.0;
            brd6.Width = CST_CHK_SHRINKED_WIDTH;
            stkTemp.Children.Add(brd6);

            Border brd7 = new Border();
            brd7.BorderBrush = Brushes.Black;
            brd7.BorderThickness = new Thickness(0.0, 1.0, 1.0, 0.0);
            brd7.Height = 20.0;
            brd7.Width = CST_CHK_SHRINKED_WIDTH;
            stkTemp.Children.Add(brd7);

            Border brd8 = new Border();
            brd8.BorderBrush = Brushes.Black;
            brd8.BorderThickness = new Thickness(0.0, 1.0, 1.0, 0.0);
            brd8.Height = 20.0;
            brd8.Width = CST_CHK_SHRINKED_WIDTH;
            stkTemp.Children.Add(brd8);

            // Adds this column's width to the running header width in chWidth. The cast truncates
            // any fraction of CST_CHK_SHRINKED_WIDTH.
            chWidth += (int)brd1.Width;

            // エクセル用データ
            ExcelDataColumn edc = new ExcelDataColumn();
            edc.dArea = chk.IsChecked == true ? "☑" : "□";
            edc.semester = txb1.Text;
            edc.unit = txb2.Text;

            edc.uName = string.Empty;
            edc.eva1 = string.Empty;
            edc.gray1 = string.Empty;
            edc.veri1 = string.Empty;
            edc.full1E = string.Empty;
            edc.gray2 = string.Empty;
            edc.full1V = string.Empty;
            edc.full2E = string.Empty;
            edc.gray3 = string.Empty;
            edc.full2V = string.Empty;
            edc.fullTE = string.Empty;
            edc.gray4 = string.Empty;
            edc.fullTV = string.Empty;
            edc.eva2 = string.Empty;
            edc.judge = string.Empty;
            edc.veri2 = string.Empty;

            // The caller receives the panel; its name and its checkbox name are already registered
            // in stkHeader.
            return stkTemp;

        }

        /// <summary>
        /// 縮小ヘッダ部作成を作成する。
        /// ※終末用
        /// </summary>
        /// <param name="count">ヘッダの列番号</param>
        /// <param name="name">制御名称</param>
        /// <returns>ヘッダ部分</returns>
        private StackPanel CreateShrinkedTerminateHeaderControl(int count, string name)
        {
            // Same naming and registration rules as CreateShrinkedHeaderControl, including the
            // three-digit suffix.
            StackPanel stkTemp = new StackPanel();  // スタックパネル
            stkTemp.Name = "stkOff" + count.ToString("0##");
            stkTemp.Orientation = Orientation.Vertical;
            stkTemp.Margin = new Thickness(0.0);
            stkHeader.RegisterName(stkTemp.Name, stkTemp);

            // チェックボックス処理。
            CheckBox chk = new CheckBox();
            // Shares the panel's suffix, as in the per-lesson column.
            chk.Name = "chkOff" + count.ToString("0##");

            int num;
            // Looks up the saved state by the control name passed in rather than by a unit name.
            // Positions past the saved list again default to checked.
            if (count - 1 < _lstColumnOnOffInfo.Count)
            {
                num = JudgeSaveCheckBoxInfoNumber(name);
                chk.IsChecked = this._lstColumnOnOffInfo[num].check;
            }
            else
            {
                chk.IsChecked = true;
            }
            // Same single registration of the Checked and Unchecked handlers as in the per-lesson
            // column.
            chk.RemoveHandler(CheckBox.CheckedEvent, new RoutedEventHandler(chkOffXXX_Checked));
            chk.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(chkOffXXX_Checked));
            chk.RemoveHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(chkOffXXX_Unchecked));
            chk.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(chkOffXXX_Unchecked));
            chk.HorizontalAlignment = HorizontalAlignment.Center;
            chk.VerticalAlignment = VerticalAlignment.Center;
            stkHeader.RegisterName(chk.Name, chk);

            // First cell holds the checkbox, 20 high, like every other header column.
            Border brd1 = new Border();
            brd1.BorderBrush = Brushes.Black;
            brd1.BorderThickness = new Thickness(0.0, 1.0, 1.0, 0.0);
            brd1.Height = 20.0;
            brd1.Width = CST_CHK_SHRINKED_WIDTH;
            brd1.Child = chk;
            stkTemp.Children.Add(brd1);

            // The text stays empty; this cell serves only as a coloured block.
            TextBlock txb1 = new TextBlock();
            // 学期の値を決める。
            txb1.Text = string.Empty;
            txb1.VerticalAlignment = VerticalAlignment.Center;
            txb1.HorizontalAlignment = HorizontalAlignment.Center;
            txb1.FontFamily = new FontFamily(CST_FONT_MS);
            txb1.FontSize = CST_FONT_SIZE1;
            Border brd2 = new Border();
            brd2.BorderBrush = Brushes.Black;
            brd2.BorderThickness = new Thickness(0.0, 1.0, 1.0, 0.0);
            // One 60-high cell takes the place of the semester, lesson and first empty rows (3 ×
            // 20). With 20 above and four 20-high cells below, the total is 20 + 60 + 80 = 160,
            // the same as the eight-cell column.
            brd2.Height = 60.0;
            brd2.Width = CST_CHK_SHRINKED_WIDTH;
            brd2.Child = txb1;
            // The fill colour is chosen by GetBackgroundColor from the same name used for the
            // saved check state.
            brd2.Background = GetBackgroundColor(name);
            stkTemp.Children.Add(brd2);

            Border brd3 = new Border();
            brd3.BorderBrush = Brushes.Black;
            brd3.BorderThickness = new Thickness(0.0, 1.0, 1.0, 0.0);
            brd3.Height = 20.0;
            brd3.Width = CST_CHK_SHRINKED_WIDTH;
            stkTemp.Children.Add(brd3);

            Border brd4 = new Border();
            brd4.BorderBrush = Brushes.Black;
            brd4.BorderThickness = new Thickness(0.0, 1.0, 1.0, 0.0);
            brd4.Height = 20.0;
            brd4.Width = CST_CHK_SHRINKED_WIDTH;
            stkTemp.Children.Add(brd4);

            Border brd5 = new Border();
            brd5.BorderBrush = Brushes.Black;
            brd5.BorderThickness = new Thickness(0.0, 1.0, 1.0, 0.0);
            brd5.Height = 20.0;
            brd5.Width = CST_CHK_SHRINKED_WIDTH;
            stkTemp.Children.Add(brd5);

            Border brd6 = new Border();
            brd6.BorderBrush = Brushes.Black;
            brd6.BorderThickness = new Thickness(0.0, 1.0, 1.0, 0.0);
            brd6.Height = 20.0;
            brd6.Width = CST_CHK_SHRINKED_WIDTH;
            stkTemp.Children.Add(brd6);

            // Adds to the same running header width as the per-lesson columns.
            chWidth += (int)brd1.Width;

            // エクセル用データ。
            ExcelDataColumn edc = new ExcelDataColumn();
            edc.dArea = chk.IsChecked == true ? "☑" : "□";
            edc.semester = txb1.Text;
            edc.unit = string.Empty;

            edc.uName = string.Empty;
            edc.eva1 = string.Empty;
            edc.gray1 = string.Empty;
            edc.veri1 = string.Empty;
            edc.full1E = string.Empty;
            edc.gray2 = string.Empty;
            edc.full1V = string.Empty;
            edc.full2E = string.Empty;
            edc.gray3 = string.Empty;
            edc.full2V = string.Empty;
            edc.fullTE = string.Empty;
            edc.gray4 = string.Empty;
            edc.fullTV = string.Empty;
            edc.eva2 = CST_HEADER_HYOUKAP;
            edc.judge = "判定";
            edc.veri2 = CST_HEADER_KAKUNINP;

            // Returns the panel with its name and its checkbox name already registered.
            return stkTemp;

        }

        /// <summary>
        /// 15回確認/検証ヘッダー部分の制御名称を削除する
        /// </summary>
        private void DeleteControlName()
        {
            // stkOnXXX　と stkOffXXX　が対の物
            int numStk = this.stkHeader.Children.Count / 2;

            // The pair count comes from the current child count, so with 7 children only indexes
            // 001 to 003 are cleared. Names are rebuilt from the index alone, not read from the
            // children.
            for (int i = 0; i < numStk; i++)
            {
                string index = (i + 1).ToString("0##");

                string stkOnName = "stkOn" + index;
                string stkOffName = "stkOff" + index;
                string chkOnName = "chkOn" + index;
                string chkOffName = "chkOff" + index;

                // All four names of one index share a single try. If one call throws, the error is
                // logged and the remaining names of that index stay registered, but the loop still
                // moves on to the next index.
                try
                {
                    this.stkHeader.UnregisterName(stkOnName);
                    this.stkHeader.UnregisterName(stkOffName);
                    this.stkHeader.UnregisterName(chkOnName);
                    this.stkHeader.UnregisterName(chkOffName);
                }
                catch (Exception err)
                {
                    // Failures are only logged, so the method returns normally even when some
                    // names were not removed.
                    SQliteDatabase.Log.Error(err);
                }

            }
        }


        #endregion

        #region DataGridTemplateに関する処理

        /// <summary>
        /// DGTのHeaderを作る
        /// ※15回目確認/検証分
        /// </summary>
        private void MakeHeaderForGrid()
        {
            // bInd decides which of the two grids is rebuilt. Every later step uses the same
            // choice, so the columns, templates and hide logic all refer to one grid.
            int numOfColumns;

            if (this.bInd)
                numOfColumns = this.dgvViewPoint.Columns.Count;
            else
                numOfColumns = this.dgvViewPoint_IND_OFF.Columns.Count;

            // 5列は「ＩＤ番号」「組」「性別」「番号」「名前」の5列
            for (int i = CST_FIXED_COLUMN_NUMBER; i < numOfColumns; i++)
            {
                // Always removes the column at index CST_FIXED_COLUMN_NUMBER. Each removal shifts
                // the next column down into that index, so after numOfColumns -
                // CST_FIXED_COLUMN_NUMBER passes only the fixed leading columns remain.
                if (this.bInd)
                    this.dgvViewPoint.Columns.Remove(this.dgvViewPoint.Columns[CST_FIXED_COLUMN_NUMBER]);
                else
                    this.dgvViewPoint_IND_OFF.Columns.Remove(this.dgvViewPoint_IND_OFF.Columns[CST_FIXED_COLUMN_NUMBER]);
            }

            // With no header panels there is nothing to add, so the grid keeps only its fixed
            // columns.
            if (this.stkHeader.Children.Count <= 0)
                return;

            // Four template columns are added per pair, so pair i lands at CST_FIXED_COLUMN_NUMBER
            // + 4*i + 0..3 in the order HP, JD, KP, SH. HideGridReducedHeder relies on that order.
            int numItems = this.stkHeader.Children.Count / 2; // / を2で割る はstkOnとstkOffで対になっている為

            for (int i = 0; i < numItems; i++)
            {
                // 現在カウント番号
                string currentCount = (i + 1).ToString("0##");

                //--------評価P
                // 列を作る。
                DataGridTemplateColumn dgtc = new DataGridTemplateColumn();
                // First column of the block, offset 0: the HP bindings.
                dgtc.Header = CST_HEADER_HYOUKAP;

                // 文字列を指定する。
                string BindKnowlage = "HPKnowledge" + currentCount;
                // Binding names must match the DataTable column names built in MakeDataTable,
                // including the three-digit suffix, or the cells stay blank.
                string BindThinking = "HPThinking" + currentCount;
                string BindSensitive = "HPSensitive" + currentCount;
                string BindTotal = "HPTotal" + currentCount;

                // テンプレートを作る。
                DataTemplate dt;
                // With bInd the cell has four rows (knowledge, thinking, sensitive, total);
                // otherwise it has three rows and the Sensitive name is not passed.
                if (this.bInd)
                    dt = CreateDataTemplateFactory(BindKnowlage, BindThinking, BindSensitive, BindTotal);
                else
                    dt = CreateDataTemplateFactory_IND_OFF(BindKnowlage, BindThinking, BindTotal);
                // Each column gets its own template instance, built from fresh factories.
                dgtc.CellTemplate = dt;

                // 列を追加する。
                if (this.bInd)
                    this.dgvViewPoint.Columns.Add(dgtc);
                else
                    this.dgvViewPoint_IND_OFF.Columns.Add(dgtc);
                //------判定
                // 列を作る。
                DataGridTemplateColumn dgtc2 = new DataGridTemplateColumn();
                // Offset 1: the JD bindings. HideGridReducedHeder hides this column when bJudgeABC
                // is false.
                dgtc2.Header = CST_HEADER_HANTEI;

                // The local names are reused for the JD set; only the prefix changes.
                BindKnowlage = "JDKnowledge" + currentCount;
                BindThinking = "JDThinking" + currentCount;
                BindSensitive = "JDSensitive" + currentCount;
                BindTotal = "JDTotal" + currentCount;

                // テンプレートを作る。
                DataTemplate dt2;
                if (this.bInd)
                    dt2 = CreateDataTemplateFactory(BindKnowlage, BindThinking, BindSensitive, BindTotal);
                else
                    dt2 = CreateDataTemplateFactory_IND_OFF(BindKnowlage, BindThinking, BindTotal);

                // The template for the JD column, built the same way as the HP template.
                dgtc2.CellTemplate = dt2;

                // 列を追加する。
                if (this.bInd)
                    this.dgvViewPoint.Columns.Add(dgtc2);
                else
                    this.dgvViewPoint_IND_OFF.Columns.Add(dgtc2);

                //---
                // 列を作る。
                DataGridTemplateColumn dgtc3 = new DataGridTemplateColumn();
                // Offset 2: the KP bindings. HideGridReducedHeder hides this column when bCheck is
                // false.
                dgtc3.Header = CST_HEADER_KAKUNINP;

                // The KP set of names, same suffix as above.
                BindKnowlage = "KPKnowledge" + currentCount;
                BindThinking = "KPThinking" + currentCount;
                BindSensitive = "KPSensitive" + currentCount;
                BindTotal = "KPTotal" + currentCount;

                // テンプレートを作る。
                DataTemplate dt3;
                if (this.bInd)
                    dt3 = CreateDataTemplateFactory(BindKnowlage, BindThinking, BindSensitive, BindTotal);
                else
                    dt3 = CreateDataTemplateFactory_IND_OFF(BindKnowlage, BindThinking, BindTotal);
                // The template for the KP column, built the same way as the others.
                dgtc3.CellTemplate = dt3;

                // 列を追加する。
                if (this.bInd)
                    this.dgvViewPoint.Columns.Add(dgtc3);
                else
                    this.dgvViewPoint_IND_OFF.Columns.Add(dgtc3);
                //---
                DataGridTemplateColumn dgtc4 = new DataGridTemplateColumn();
                // Offset 3: the SH bindings. HideGridReducedHeder shows this column only when the
                // header is unchecked.
                dgtc4.Header = CST_HEADER_SYUKUSYOU;

                // The SH set of names, same suffix as above.
                BindKnowlage = "SHKnowledge" + currentCount;
                BindThinking = "SHThinking" + currentCount;
                BindSensitive = "SHSensitive" + currentCount;
                BindTotal = "SHTotal" + currentCount;

                // テンプレートを作る。
                DataTemplate dt4;
                if (this.bInd)
                    dt4 = CreateDataTemplateFactory(BindKnowlage, BindThinking, BindSensitive, BindTotal);
                else
                    dt4 = CreateDataTemplateFactory_IND_OFF(BindKnowlage, BindThinking, BindTotal);
                // The template for the SH column, built the same way as the others.
                dgtc4.CellTemplate = dt4;

                // 列を追加する。
                if (this.bInd)
                    this.dgvViewPoint.Columns.Add(dgtc4);
                else
                    this.dgvViewPoint_IND_OFF.Columns.Add(dgtc4);
            }

        }

        /// <summary>
        /// DataTableを作る。
        /// ※15回確認／検証分
        /// </summary>
        /// <returns>DataTable</returns>
        private DataTable MakeDataTable(int headerCount)
        {
            // DataTableを作る。
            DataTable dtbl = new DataTable();

            // 列を追加する。
            dtbl.Columns.Add("StudentId", typeof(int));
            // The six fixed columns come first; StudentId and No are int, and the rest are
            // strings.
            dtbl.Columns.Add("ClassName", typeof(string));
            dtbl.Columns.Add("Gender", typeof(string));
            dtbl.Columns.Add("No", typeof(int));
            dtbl.Columns.Add("Name", typeof(string));
            dtbl.Columns.Add("ViewPoint", typeof(string));

            // Adds 16 string columns per header: four prefixes times four rows. With headerCount 2
            // the table has 6 + 32 = 38 columns. With headerCount 0 only the fixed six are added.
            for (int i = 0; i < headerCount; i++)
            {
                // 現在カウント番号。
                string currentCount = (i + 1).ToString("0##");

                // The suffix format "0##" must match the one MakeHeaderForGrid puts in its
                // bindings.
                string curName = "HPKnowledge" + currentCount;
                string curName2 = "HPThinking" + currentCount;
                string curName3 = "HPSensitive" + currentCount;
                string curName4 = "HPTotal" + currentCount;

                // Every row always gets all four names, even the Sensitive one, which three-row
                // templates never bind.
                AddStringColumnToDatatable(dtbl, curName);
                AddStringColumnToDatatable(dtbl, curName2);
                AddStringColumnToDatatable(dtbl, curName3);
                AddStringColumnToDatatable(dtbl, curName4);

                // The JD set for the same index.
                curName = "JDKnowledge" + currentCount;
                curName2 = "JDThinking" + currentCount;
                curName3 = "JDSensitive" + currentCount;
                curName4 = "JDTotal" + currentCount;

                AddStringColumnToDatatable(dtbl, curName);
                AddStringColumnToDatatable(dtbl, curName2);
                AddStringColumnToDatatable(dtbl, curName3);
                AddStringColumnToDatatable(dtbl, curName4);

                // The KP set for the same index.
                curName = "KPKnowledge" + currentCount;
                curName2 = "KPThinking" + currentCount;
                curName3 = "KPSensitive" + currentCount;
                curName4 = "KPTotal" + currentCount;

                AddStringColumnToDatatable(dtbl, curName);
                AddStringColumnToDatatable(dtbl, curName2);
                AddStringColumnToDatatable(dtbl, curName3);
                AddStringColumnToDatatable(dtbl, curName4);

                // The SH set for the same index.
                curName = "SHKnowledge" + currentCount;
                curName2 = "SHThinking" + currentCount;
                curName3 = "SHSensitive" + currentCount;
                curName4 = "SHTotal" + currentCount;

                AddStringColumnToDatatable(dtbl, curName);
                AddStringColumnToDatatable(dtbl, curName2);
                AddStringColumnToDatatable(dtbl, curName3);
                AddStringColumnToDatatable(dtbl, curName4);

            }

            // The table comes back with no rows; the caller fills it.
            return dtbl;

        }

        /// <summary>
        /// すでにあるDataTableにStringの列を追加する
        /// </summary>
        /// <param name="table">対象のデーターテーブル</param>
        /// <param name="coumnName">列名称</param>
        private void AddStringColumnToDatatable(DataTable table, string coumnName)
        {
            // A DataColumn name must be unique within its table, so adding the same name twice
            // throws.
            DataColumn dclm = new DataColumn();
            dclm.ColumnName = coumnName;
            dclm.DataType = typeof(string);
            // The empty-string default makes new rows show blank text rather than DBNull in the
            // bound TextBlocks.
            dclm.DefaultValue = string.Empty;
            table.Columns.Add(dclm);
        }

        /// <summary>
        /// DataTemplate作成
        /// </summary>
        /// <param name="bindKnowlage">知識・技能</param>
        /// <param name="bindThinking">思考・判断</param>
        /// <param name="bindSubjective">主体的な学習態度</param>
        /// <param name="bindScore">合計</param>
        /// <returns></returns>
        private StackPanel CreateDataTemplatePanel(string bindKnowlage, string bindThinking, string bindSubjective, string bindScore)
        {
            // Builds a live panel rather than a template. Unlike CreateTextBlockFactory, its text
            // blocks get no font size.
            StackPanel stkTemp = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0.0),
                Children =
                {
                    CreateTextBlock(bindKnowlage),
                    new Separator(),
                    CreateTextBlock(bindThinking),
                    new Separator(),
                    CreateTextBlock(bindSubjective),
                    new Separator(),
                    CreateTextBlock(bindScore)
                }
            };
            // The separators sit between the four bound rows: four text blocks and three
            // separators.
            return stkTemp;
        }

        /// <summary>
        /// DataTemplate作成
        /// </summary>
        /// <param name="bindKnowlage">知識・技能</param>
        /// <param name="bindThinking">思考・判断</param>
        /// <param name="bindSubjective">主体的な学習態度</param>
        /// <param name="bindScore">合計</param>
        /// <returns>データテンプレート</returns>
        private DataTemplate CreateDataTemplateFactory(string bindKnowlage, string bindThinking, string bindSubjective, string bindScore)
        {
            // A DataTemplate needs an element factory tree rather than a live element, so the grid
            // can build a new StackPanel for each cell.
            FrameworkElementFactory stkFactory = new FrameworkElementFactory(typeof(StackPanel));

            // The vertical orientation stacks the four values top to bottom inside one cell.
            stkFactory.SetValue(StackPanel.OrientationProperty, Orientation.Vertical);
            stkFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(0.0));
            // The order here sets the row order in each cell: knowledge, thinking, sensitive,
            // total, with a separator between each pair.
            stkFactory.AppendChild(CreateTextBlockFactory(bindKnowlage));
            stkFactory.AppendChild(CreateSeparatorFactory());
            stkFactory.AppendChild(CreateTextBlockFactory(bindThinking));
            stkFactory.AppendChild(CreateSeparatorFactory());
            stkFactory.AppendChild(CreateTextBlockFactory(bindSubjective));
            stkFactory.AppendChild(CreateSeparatorFactory());
            stkFactory.AppendChild(CreateTextBlockFactory(bindScore));

            // Setting VisualTree to the factory root makes the template produce this stack for
            // every cell.
            DataTemplate dt = new DataTemplate()
            {
                VisualTree = stkFactory
            };
            return dt;
        }

        /// <summary>
        /// DataTemplate作成
        /// </summary>
        /// <param name="bindKnowlage">評価１</param>
        /// <param name="bindThinking">評価２</param>
        /// <param name="bindScore">合計</param>
        /// <returns>DataTemplate</returns>
        private DataTemplate CreateDataTemplateFactory_IND_OFF(string bindKnowlage, string bindThinking, string bindScore)
        {
            // The three-row variant for dgvViewPoint_IND_OFF: two values and a total.
            FrameworkElementFactory stkFactory = new FrameworkElementFactory(typeof(StackPanel));

            stkFactory.SetValue(StackPanel.OrientationProperty, Orientation.Vertical);
            stkFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(0.0));

            // Three text blocks with two separators between them.
            stkFactory.AppendChild(CreateTextBlockFactory(bindKnowlage));
            stkFactory.AppendChild(CreateSeparatorFactory());
            stkFactory.AppendChild(CreateTextBlockFactory(bindThinking));
            stkFactory.AppendChild(CreateSeparatorFactory());
            stkFactory.AppendChild(CreateTextBlockFactory(bindScore));

            // Same template wrapping as the four-row version.
            DataTemplate dt = new DataTemplate()
            {
                VisualTree = stkFactory
            };
            return dt;
        }

        /// <summary>
        /// TextBlock作成。
        /// </summary>
        /// <param name="bindName">セル項目</param>
        /// <returns>テキストブロック</returns>
        private TextBlock CreateTextBlock(string bindName)
        {
            // The Binding path is resolved against the cell's data context, so bindName must be a
            // column name of the row's table.
            Binding bind = new Binding(bindName);
            // Fixed 20 height, as in the factory version, so the rows of each cell line up.
            TextBlock txb = new TextBlock()
            {
                Width = CST_CELL_TEXT_WIDTH,
                Height = 20,
                TextAlignment = TextAlignment.Right
            };
            // Attaches the Binding to the Text property so the text follows the value in the row.
            txb.SetBinding(TextBlock.TextProperty, bind);
            return txb;
        }

        /// <summary>
        /// テキストブロックのファクトリーを作る
        /// </summary>
        /// <param name="bindName">bind名</param>
        /// <returns>テキストブロック</returns>
        private FrameworkElementFactory CreateTextBlockFactory(string bindName)
        {
            // Each call returns a new factory; the same factory cannot be appended under two
            // parents.
            FrameworkElementFactory txbFactory = new FrameworkElementFactory(typeof(TextBlock));

            txbFactory.SetValue(FrameworkElement.WidthProperty, CST_CELL_TEXT_WIDTH);
            // 20.0 is a double literal because HeightProperty is typed double; the factory stores
            // the value with that type.
            txbFactory.SetValue(FrameworkElement.HeightProperty, 20.0);
            txbFactory.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
            // The factory version also sets the font size from CST_FONT_SIZE4, which the live
            // CreateTextBlock does not.
            txbFactory.SetValue(TextBlock.FontSizeProperty, CST_FONT_SIZE4);

            Binding bind = new Binding(bindName);
            // The Binding is stored as the Text value, so every TextBlock the template creates
            // binds to the named column of its own row.
            txbFactory.SetValue(TextBlock.TextProperty, bind);

            return txbFactory;
        }

        /// <summary>
        /// セパレーター作成
        /// </summary>
        /// <returns></returns>
        private FrameworkElementFactory CreateSeparatorFactory()
        {
            // A plain Separator factory, used between the rows of a cell.
            FrameworkElementFactory separator = new FrameworkElementFactory(typeof(Separator));
            return separator;
        }

        #endregion DataGridTemplateに関する処理

        #region その他


        /// <summary>
        /// ヘッダー部隠す
        /// </summary>
        private void HideReducedHeader()
        {
            // 観点とコントロールにが一つでも空いていたら処理終了
            if ((this.bInd && this.dgvViewPoint == null)
                || (!this.bInd && this.dgvViewPoint_IND_OFF == null))
                return;

            // 処理
            try
            {
                // stkOnXXX　と stkOffXXX　が対の物
                int numItems = this.stkHeader.Children.Count / 2;

                // With no pairs, the method stops before touching _lstColumnOnOffInfo or rName.
                if (numItems <= 0)
                    return;

                // For each pair i, rName[i] must give a name known to JudgeSaveCheckBoxInfoNumber.
                // If rName is shorter than the pair count, the exception is caught and logged
                // below.
                int num = 0;
                for (int i = 0; i < numItems; i++)
                {
                    num = JudgeSaveCheckBoxInfoNumber(this.rName[i]);

                    // Checked collapses the narrow "stkOff" panel and leaves the "stkOn" partner.
                    // Unchecked collapses "stkOn" and leaves the narrow panel, so exactly one
                    // panel of each pair is collapsed.
                    if (_lstColumnOnOffInfo[num].check)
                    {
                        // インデックス名
                        string stkOnName = "stkOff" + (i + 1).ToString("0##");

                        // The variable is named stkOnName but holds the "stkOff" name built above.
                        // FindName searches stkHeader's scope, where the creation methods
                        // registered the panels.
                        StackPanel stkTemp = this.stkHeader.FindName(stkOnName) as StackPanel;

                        // 見えなくする
                        if (stkTemp != null)
                            stkTemp.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // インデックス名
                        string stkOffName = "stkOn" + (i + 1).ToString("0##");

                        // A name that is not registered gives null, and the null check then skips
                        // the panel.
                        StackPanel stkTemp = this.stkHeader.FindName(stkOffName) as StackPanel;

                        // 見えなくする
                        if (stkTemp != null)
                            stkTemp.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception err)
            {
                // Errors are only logged here, with no message shown to the user.
                SQliteDatabase.Log.Error(err);
            }
        }

        /// <summary>
        /// DGT 見える化
        /// </summary>
        private void HideGridReducedHeder()
        {

            // 観点とコントロールにが一つでも空いていたら処理終了
            if ((this.bInd && this.dgvViewPoint == null)
                || (!this.bInd && this.dgvViewPoint_IND_OFF == null))
                return;

            // Column index is 5 + 4*i + offset, with offsets 0 HP, 1 JD, 2 KP and 3 SH. For i = 2
            // the block is columns 13 to 16. The literal 5 matches the layout from
            // MakeHeaderForGrid only while CST_FIXED_COLUMN_NUMBER is 5.
            try
            {
                // stkOnXXX　と stkOffXXX　が対の物
                int numItems = this.stkHeader.Children.Count / 2;

                // With no pairs, no column is touched.
                if (numItems <= 0)
                    return;

                int num = 0;
                for (int i = 0; i < numItems; i++)
                {
                    // The same lookup through rName[i] and JudgeSaveCheckBoxInfoNumber as
                    // HideReducedHeader, so the grid and the header panels follow the same flag.
                    num = JudgeSaveCheckBoxInfoNumber(this.rName[i]);
                    if (this.bInd)
                    {
                        // Checked shows the full block: HP and JD are made visible first, then
                        // narrowed by the two option flags.
                        if (this._lstColumnOnOffInfo[num].check)
                        {
                            // j covers offsets 0 and 1 (HP and JD). KP is not set visible here, so
                            // with bCheck true it keeps the visibility it already had.
                            for (int j = 0; j < 2; j++)
                            {
                                int GridCount = 5 + i * 4 + j;
                                this.dgvViewPoint.Columns[GridCount].Visibility = Visibility.Visible;
                            }

                            // With bJudgeABC false the JD column at offset 1 is hidden again right
                            // after being shown.
                            if (!this.bJudgeABC)
                            {
                                int GridCount = 5 + i * 4 + 1;
                                this.dgvViewPoint.Columns[GridCount].Visibility = Visibility.Hidden;
                            }

                            // With bCheck false the KP column at offset 2 is hidden.
                            if (!this.bCheck)
                            {
                                int GridCount = 5 + i * 4 + 2;
                                this.dgvViewPoint.Columns[GridCount].Visibility = Visibility.Hidden;
                            }
                            // The SH column is hidden whenever the header is checked. continue
                            // skips the unchecked branch below.
                            this.dgvViewPoint.Columns[5 + 4 * i + 3].Visibility = Visibility.Hidden;
                            continue;
                        }

                        // Unchecked hides HP, JD and KP (offsets 0 to 2) whatever bJudgeABC and
                        // bCheck are.
                        for (int j = 0; j < 3; j++)
                        {
                            int GridCount = 5 + i * 4 + j;
                            this.dgvViewPoint.Columns[GridCount].Visibility = Visibility.Hidden;
                        }

                        // Only the SH column at offset 3 stays visible for an unchecked header.
                        this.dgvViewPoint.Columns[5 + 4 * i + 3].Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // The same rules for dgvViewPoint_IND_OFF, with the same four-column
                        // spacing per header.
                        if (this._lstColumnOnOffInfo[num].check)
                        {
                            // HP and JD at offsets 0 and 1 are shown first, as in the bInd branch.
                            for (int j = 0; j < 2; j++)
                            {
                                int GridCount = 5 + i * 4 + j;
                                this.dgvViewPoint_IND_OFF.Columns[GridCount].Visibility = Visibility.Visible;
                            }

                            // bJudgeABC false hides JD again.
                            if (!this.bJudgeABC)
                            {
                                int GridCount = 5 + i * 4 + 1;
                                this.dgvViewPoint_IND_OFF.Columns[GridCount].Visibility = Visibility.Hidden;
                            }

                            // bCheck false hides KP.
                            if (!this.bCheck)
                            {
                                int GridCount = 5 + i * 4 + 2;
                                this.dgvViewPoint_IND_OFF.Columns[GridCount].Visibility = Visibility.Hidden;
                            }
                            // SH is hidden for a checked header before moving on.
                            this.dgvViewPoint_IND_OFF.Columns[5 + 4 * i + 3].Visibility = Visibility.Hidden;
                            continue;
                        }

                        // An unchecked header hides offsets 0 to 2.
                        for (int j = 0; j < 3; j++)
                        {
                            int GridCount = 5 + i * 4 + j;
                            this.dgvViewPoint_IND_OFF.Columns[GridCount].Visibility = Visibility.Hidden;
                        }

                        // Only SH stays visible for an unchecked header.
                        this.dgvViewPoint_IND_OFF.Columns[5 + 4 * i + 3].Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception err)
            {
                // An index past the grid's column count or past rName lands here. The error is
                // logged and its message is shown to the user, and the columns already changed
                // keep their new visibility.
                string msg = err.Message;
                SQliteDatabase.Log.Error(err);
                Lorrelix.Dialog.Message.Show(msg, Lorrelix.Dialog.MessageType.Information);
            }
        }


        #endregion その他

        #endregion
    }
}
