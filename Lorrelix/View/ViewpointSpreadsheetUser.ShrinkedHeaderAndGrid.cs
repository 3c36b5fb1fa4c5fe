/*
 * Builds, in code rather than markup, the header cells and data-grid columns of the viewpoint
 * spreadsheet. Each header builder returns a vertical StackPanel of fixed-height bordered rows. It
 * registers the panel and its checkbox in stkHeader's name scope and restores the checkbox state
 * from _lstColumnOnOffInfo. It also adds the column's width to chWidth and fills an
 * ExcelDataColumn that mirrors the cells as text. MakeDataTable and MakeHeaderForGrid share one
 * naming scheme: a prefix (HP, JD or SH), an area (Knowledge, Thinking, Sensitive, Total) and a
 * three-digit number, so each grid cell binds to a table column of the same name. The flag bInd
 * chooses between dgvViewPoint with four-row cells and dgvViewPoint_IND_OFF with three-row cells.
 */
using Newtonsoft.Json;
using FenteRix;
using Lorrelix.DBIO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Primitives = System.Windows.Controls.Primitives;
/// <summary>
/// 名前空間 Lorrelixシステムのビューを格納する名前空間
/// </summary>
namespace Lorrelix.View
{
    /// <summary>
    /// ViewpointSpreadsheetUser.xaml 的交互逻辑
    /// </summary>
    public partial class ViewpointSpreadsheetUser : UserControl
    {
        /// <summary>
        /// Builds the expanded panel for a terminal column. It stacks a checkbox row, a name row
        /// tinted by GetBackgroundColor, and four score rows showing fScoreChiH, fScoreShiH,
        /// fScoreIndH and totalScoreH in that order. The rows stack to 20 + 61 + 4 × 20 = 161
        /// units. It also appends a text description of the column to ed.column.
        /// </summary>
        private StackPanel CreateTerminateHeaderControl_ABC_OFF(int count, string name, int fScoreChiH, int fScoreShiH, int fScoreIndH, int totalScoreH)
        {
            StackPanel sp = new StackPanel();
            // The "0##" format pads to three digits, so count 7 gives "stkOn007" and count 12
            // gives "stkOn012". The checkbox gets the matching "chkOn007".
            sp.Name = "stkOn" + count.ToString("0##");
            sp.Orientation = System.Windows.Controls.Orientation.Vertical;
            sp.Margin = new Thickness(0);
            // Registering in stkHeader's name scope lets other code look the panel up by name. A
            // WPF name scope rejects a name that is already registered, so the same count cannot
            // be built twice until its names are unregistered.
            this.stkHeader.RegisterName(sp.Name, sp);
            CheckBox chk = new CheckBox();
            chk.Name = "chkOn" + count.ToString("0##");
            int iIndex = -1;
            // Saved states are read only for positions inside _lstColumnOnOffInfo. With three
            // saved entries, count 3 (position 2) restores the stored value, while count 4 falls
            // back to checked. The stored entry is looked up by header name, not by position.
            if ((count - 1) < this._lstColumnOnOffInfo.Count)
            {
                iIndex = this.JudgeSaveCheckBoxInfoNumber(name);
                chk.IsChecked = this._lstColumnOnOffInfo[iIndex].check;
            }
            else
            {
                chk.IsChecked = true;
            }
            // Detaching before attaching leaves exactly one Checked and one Unchecked
            // subscription. The expanded builder wires the On handlers, while the two shrinked
            // builders wire the Off handlers.
            chk.RemoveHandler(Primitives.ToggleButton.CheckedEvent, new System.Windows.RoutedEventHandler(chkOnXXX_Checked));
            chk.AddHandler(Primitives.ToggleButton.CheckedEvent, new RoutedEventHandler(chkOnXXX_Checked));
            chk.RemoveHandler(Primitives.ToggleButton.UncheckedEvent, new System.Windows.RoutedEventHandler(chkOnXXX_Unchecked));
            chk.AddHandler(Primitives.ToggleButton.UncheckedEvent, new RoutedEventHandler(chkOnXXX_Unchecked));
            chk.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            chk.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            stkHeader.RegisterName(chk.Name, chk);
            Border cbType = new Border();
            cbType.BorderBrush = Brushes.Black;
            cbType.BorderThickness = new Thickness(0, 1, 1, 0);
            cbType.Height = 20;
            // CST_GRD_WIDTH1 is the full width of an expanded column. This width is also what gets
            // added to chWidth at the end.
            cbType.Width = CST_GRD_WIDTH1;
            cbType.Child = chk;
            sp.Children.Add(cbType);
            TextBlock lbl = new TextBlock();
            lbl.Text = name;
            lbl.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            lbl.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            lbl.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            lbl.FontSize = CST_FONT_SIZE1;
            Border nameType = new Border();
            nameType.BorderBrush = Brushes.Black;
            nameType.BorderThickness = new Thickness(0, 1, 1, 1);
            // The name cell is three 20-unit rows plus one unit, 61 in all, and has borders at
            // both top and bottom. The shrinked terminal variant uses 60 with no bottom border.
            nameType.Height = 20 * 3 + 1;
            nameType.Width = CST_GRD_WIDTH1;
            nameType.Child = lbl;
            nameType.Background = this.GetBackgroundColor(name);
            sp.Children.Add(nameType);
            // Each score row is a one-column Grid 34 units wide holding a 34-wide bordered
            // TextBlock, wrapped in an outer Border of full column width. The same pattern repeats
            // for all four values. Right alignment inside a label of fixed width CST_CHK_WIDTH2
            // keeps the digits lined up between rows.
            Grid g1 = new Grid();
            ColumnDefinition[] gridColumn1 = new ColumnDefinition[1];
            gridColumn1[0] = new ColumnDefinition();
            gridColumn1[0].Width = new GridLength(34);
            g1.ColumnDefinitions.Add(gridColumn1[0]);
            TextBlock lab1 = new TextBlock();
            lab1.Text = fScoreChiH.ToString();
            lab1.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            lab1.FontSize = CST_FONT_SIZE1;
            lab1.TextAlignment = System.Windows.TextAlignment.Right;
            lab1.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            lab1.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            lab1.Width = CST_CHK_WIDTH2;
            Border cbType1 = new Border();
            // A Grid without RowDefinitions has a single row, so the later score cells land in row
            // 0 by default even though they do not set it.
            cbType1.SetValue(Grid.ColumnProperty, 0);
            cbType1.SetValue(Grid.RowProperty, 0);
            cbType1.BorderBrush = Brushes.Black;
            cbType1.BorderThickness = new Thickness(0, 0, 1, 1);
            cbType1.Height = 20;
            cbType1.Width = 34;
            cbType1.Child = lab1;
            g1.Children.Add(cbType1);
            Border nameType1 = new Border();
            nameType1.BorderBrush = Brushes.Black;
            nameType1.BorderThickness = new Thickness(0, 0, 1, 1);
            nameType1.Height = 20;
            nameType1.Width = CST_GRD_WIDTH1;
            nameType1.Child = g1;
            sp.Children.Add(nameType1);
            Grid g2 = new Grid();
            ColumnDefinition[] gridColumn2 = new ColumnDefinition[1];
            gridColumn2[0] = new ColumnDefinition();
            gridColumn2[0].Width = new GridLength(34);
            g2.ColumnDefinitions.Add(gridColumn2[0]);
            TextBlock lab2 = new TextBlock();
            lab2.Text = fScoreShiH.ToString();
            lab2.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            lab2.FontSize = CST_FONT_SIZE1;
            lab2.TextAlignment = System.Windows.TextAlignment.Right;
            lab2.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            lab2.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            lab2.Width = CST_CHK_WIDTH2;
            Border cbType2 = new Border();
            cbType2.SetValue(Grid.ColumnProperty, 0);
            cbType2.BorderBrush = Brushes.Black;
            cbType2.BorderThickness = new Thickness(0, 0, 1, 1);
            cbType2.Height = 20;
            cbType2.Width = 34;
            cbType2.Child = lab2;
            g2.Children.Add(cbType2);
            Border nameType2 = new Border();
            nameType2.BorderBrush = Brushes.Black;
            nameType2.BorderThickness = new Thickness(0, 0, 1, 1);
            nameType2.Height = 20;
            nameType2.Width = CST_GRD_WIDTH1;
            nameType2.Child = g2;
            sp.Children.Add(nameType2);
            // This third score row is filled from fScoreIndH and feeds full3 in the export
            // description, keeping screen order and export order the same.
            Grid gIND = new Grid();
            ColumnDefinition[] gridColumnIND = new ColumnDefinition[1];
            gridColumnIND[0] = new ColumnDefinition();
            gridColumnIND[0].Width = new GridLength(34);
            gIND.ColumnDefinitions.Add(gridColumnIND[0]);
            TextBlock labelIND = new TextBlock();
            labelIND.Text = fScoreIndH.ToString();
            labelIND.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            labelIND.FontSize = CST_FONT_SIZE1;
            labelIND.TextAlignment = System.Windows.TextAlignment.Right;
            labelIND.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            labelIND.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            labelIND.Width = CST_CHK_WIDTH2;
            Border cbTypeIND = new Border();
            cbTypeIND.SetValue(Grid.ColumnProperty, 0);
            cbTypeIND.BorderBrush = Brushes.Black;
            cbTypeIND.BorderThickness = new Thickness(0, 0, 1, 1);
            cbTypeIND.Height = 20;
            cbTypeIND.Width = 34;
            cbTypeIND.Child = labelIND;
            gIND.Children.Add(cbTypeIND);
            Border nameTypeIND = new Border();
            nameTypeIND.BorderBrush = Brushes.Black;
            nameTypeIND.BorderThickness = new Thickness(0, 0, 1, 1);
            nameTypeIND.Height = 20;
            nameTypeIND.Width = CST_GRD_WIDTH1;
            nameTypeIND.Child = gIND;
            sp.Children.Add(nameTypeIND);
            Grid g3 = new Grid();
            ColumnDefinition[] gridColumn3 = new ColumnDefinition[1];
            gridColumn3[0] = new ColumnDefinition();
            gridColumn3[0].Width = new GridLength(34);
            g3.ColumnDefinitions.Add(gridColumn3[0]);
            TextBlock lab3 = new TextBlock();
            lab3.Text = totalScoreH.ToString();
            lab3.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            lab3.FontSize = CST_FONT_SIZE1;
            lab3.TextAlignment = System.Windows.TextAlignment.Right;
            lab3.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            lab3.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            lab3.Width = CST_CHK_WIDTH2;
            Border cbType3 = new Border();
            cbType3.SetValue(Grid.ColumnProperty, 0);
            cbType3.BorderBrush = Brushes.Black;
            cbType3.BorderThickness = new Thickness(0, 0, 1, 1);
            cbType3.Height = 20;
            cbType3.Width = 34;
            cbType3.Child = lab3;
            g3.Children.Add(cbType3);
            Border nameType3 = new Border();
            nameType3.BorderBrush = Brushes.Black;
            nameType3.BorderThickness = new Thickness(0, 0, 1, 1);
            nameType3.Height = 20;
            nameType3.Width = CST_GRD_WIDTH1;
            nameType3.Child = g3;
            sp.Children.Add(nameType3);
            // chWidth grows by this column's checkbox-cell width, truncated to int. That is
            // CST_GRD_WIDTH1 here and CST_CHK_SHRINKED_WIDTH in the shrinked builders, so chWidth
            // accumulates the width of each header column these builders create.
            chWidth += (int)cbType.Width;
            ExcelDataColumn edc = new ExcelDataColumn();
            // The export marker mirrors the checkbox state set above: ☑ when checked, □ otherwise.
            // The cast unwraps the nullable IsChecked value.
            if ((bool)chk.IsChecked)
            {
                edc.dArea = "☑";
            }
            else
            {
                edc.dArea = "□";
            }
            // The fields are copied from the labels just built, so exported text matches the
            // screen. The name goes into semester, the four scores into full1, full2, full3 and
            // fullT, the gray fields stay empty, and a blank space plus the 判定 label close the
            // column.
            edc.semester = lbl.Text;
            edc.unit = String.Empty;
            edc.uName = String.Empty;
            edc.full1 = lab1.Text;
            edc.gray1 = String.Empty;
            edc.full2 = lab2.Text;
            edc.gray2 = String.Empty;
            edc.full3 = labelIND.Text;
            edc.gray3 = String.Empty;
            edc.fullT = lab3.Text;
            edc.gray4 = String.Empty;
            edc.space = " ";
            edc.judge = "判定";
            // Appending here means the export's column order follows the order in which this
            // builder is called.
            ed.column.Add(edc);
            return sp;
        }
        /// <summary>
        /// ヘッダー要列（学期、回数が表示されているエリア）の表示スタックパネルを作成する
        /// </summary>
        /// <param name="count">作成回数</param>
        /// <param name="wprint">ヘッダー情報</param>
        /// <returns>作成した要素</returns>
        private StackPanel CreateShrinkedHeaderControl(int count, ViewPointHeaderInfoForUserDefine wprint)
        {
            StackPanel sp = new StackPanel();
            // Shrinked panels use the Off prefix, e.g. "stkOff012" and "chkOff012". An On panel
            // and an Off panel with the same count therefore have different names in stkHeader's
            // name scope.
            sp.Name = "stkOff" + count.ToString("0##");
            sp.Orientation = System.Windows.Controls.Orientation.Vertical;
            sp.Margin = new Thickness(0);
            this.stkHeader.RegisterName(sp.Name, sp);
            CheckBox chk = new CheckBox();
            chk.Name = "chkOff" + count.ToString("0##");
            // Same restore rule as the expanded builders, except the saved entry is found by
            // wprint.UnitName.
            if ((count - 1) < this._lstColumnOnOffInfo.Count)
            {
                int iIndex = this.JudgeSaveCheckBoxInfoNumber(wprint.UnitName);
                chk.IsChecked = this._lstColumnOnOffInfo[iIndex].check;
            }
            else
            {
                chk.IsChecked = true;
            }
            // Shrinked checkboxes are wired to the Off handlers; the expanded terminal builder
            // wires the On ones.
            chk.RemoveHandler(Primitives.ToggleButton.CheckedEvent, new System.Windows.RoutedEventHandler(chkOffXXX_Checked));
            chk.AddHandler(Primitives.ToggleButton.CheckedEvent, new RoutedEventHandler(chkOffXXX_Checked));
            chk.RemoveHandler(Primitives.ToggleButton.UncheckedEvent, new System.Windows.RoutedEventHandler(chkOffXXX_Unchecked));
            chk.AddHandler(Primitives.ToggleButton.UncheckedEvent, new RoutedEventHandler(chkOffXXX_Unchecked));
            chk.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            chk.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            stkHeader.RegisterName(chk.Name, chk);
            Border cbType = new Border();
            cbType.BorderBrush = Brushes.Black;
            cbType.BorderThickness = new Thickness(0, 1, 1, 0);
            cbType.Height = 20;
            // Every cell in this column uses CST_CHK_SHRINKED_WIDTH, and that narrower width is
            // what this column adds to chWidth.
            cbType.Width = CST_CHK_SHRINKED_WIDTH;
            cbType.Child = chk;
            sp.Children.Add(cbType);
            TextBlock lblSemester = new TextBlock();
            // Row two shows the semester and row three shows the unit number followed by 回; for
            // example, UnitNumber 4 displays "4回".
            lblSemester.Text = wprint.Semester.ToString();
            lblSemester.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            lblSemester.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            lblSemester.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            lblSemester.FontSize = CST_FONT_SIZE1;
            Border cbType1 = new Border();
            cbType1.BorderBrush = Brushes.Black;
            cbType1.BorderThickness = new Thickness(0, 1, 1, 0);
            cbType1.Height = 20;
            cbType1.Width = CST_CHK_SHRINKED_WIDTH;
            cbType1.Child = lblSemester;
            sp.Children.Add(cbType1);
            TextBlock lblNumber = new TextBlock();
            lblNumber.Text = wprint.UnitNumber.ToString() + "回";
            lblNumber.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            lblNumber.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            lblNumber.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            lblNumber.FontSize = CST_FONT_SIZE1;
            Border cbType2 = new Border();
            cbType2.BorderBrush = Brushes.Black;
            cbType2.BorderThickness = new Thickness(0, 1, 1, 0);
            cbType2.Height = 20;
            cbType2.Width = CST_CHK_SHRINKED_WIDTH;
            cbType2.Child = lblNumber;
            sp.Children.Add(cbType2);
            // Five empty bordered cells fill out the column, giving eight 20-unit rows (160
            // units), the same height as the shrinked terminal column.
            Border cbType3 = new Border();
            cbType3.BorderBrush = Brushes.Black;
            cbType3.BorderThickness = new Thickness(0, 1, 1, 0);
            cbType3.Height = 20;
            cbType3.Width = CST_CHK_SHRINKED_WIDTH;
            sp.Children.Add(cbType3);
            Border cbType4 = new Border();
            cbType4.BorderBrush = Brushes.Black;
            cbType4.BorderThickness = new Thickness(0, 1, 1, 0);
            cbType4.Height = 20;
            cbType4.Width = CST_CHK_SHRINKED_WIDTH;
            sp.Children.Add(cbType4);
            Border cbType5 = new Border();
            cbType5.BorderBrush = Brushes.Black;
            cbType5.BorderThickness = new Thickness(0, 1, 1, 0);
            cbType5.Height = 20;
            cbType5.Width = CST_CHK_SHRINKED_WIDTH;
            sp.Children.Add(cbType5);
            Border cbType6 = new Border();
            cbType6.BorderBrush = Brushes.Black;
            cbType6.BorderThickness = new Thickness(0, 1, 1, 0);
            cbType6.Height = 20;
            cbType6.Width = CST_CHK_SHRINKED_WIDTH;
            sp.Children.Add(cbType6);
            Border cbType7 = new Border();
            cbType7.BorderBrush = Brushes.Black;
            cbType7.BorderThickness = new Thickness(0, 1, 1, 0);
            cbType7.Height = 20;
            cbType7.Width = CST_CHK_SHRINKED_WIDTH;
            sp.Children.Add(cbType7);
            chWidth += (int)cbType.Width;
            // The description keeps the semester and unit text from the labels and leaves every
            // score field, the space and the judge label empty. This differs from the terminal
            // builders, which set a blank space and 判定.
            ExcelDataColumn edc = new ExcelDataColumn();
            if ((bool)chk.IsChecked)
            {
                edc.dArea = "☑";
            }
            else
            {
                edc.dArea = "□";
            }
            edc.semester = lblSemester.Text;
            edc.unit = lblNumber.Text;
            edc.uName = String.Empty;
            edc.full1 = String.Empty;
            edc.gray1 = String.Empty;
            edc.full2 = String.Empty;
            edc.gray2 = String.Empty;
            edc.full3 = String.Empty;
            edc.gray3 = String.Empty;
            edc.fullT = String.Empty;
            edc.gray4 = String.Empty;
            edc.space = String.Empty;
            edc.judge = String.Empty;
            return sp;
        }
        /// <summary>
        /// 終端ヘッダー列の縮小表示スタックパネルを作成する
        /// </summary>
        /// <param name="count">作成回数</param>
        /// <param name="name">ヘッダー名称</param>
        /// <returns>作成した要素</returns>
        private StackPanel CreateShrinkedTerminateHeaderControl(int count, String name)
        {
            // Shrinked panel for a terminal column. It has a checkbox row, one 60-unit colored
            // cell in place of the semester and unit rows, and four empty 20-unit rows: 20 + 60 +
            // 4 × 20 = 160 units.
            StackPanel sp = new StackPanel();
            sp.Name = "stkOff" + count.ToString("0##");
            sp.Orientation = System.Windows.Controls.Orientation.Vertical;
            sp.Margin = new Thickness(0);
            this.stkHeader.RegisterName(sp.Name, sp);
            CheckBox chk = new CheckBox();
            chk.Name = "chkOff" + count.ToString("0##");
            if ((count - 1) < this._lstColumnOnOffInfo.Count)
            {
                // The saved state is looked up by the header name, under the same position guard
                // as the other builders.
                int iIndex = this.JudgeSaveCheckBoxInfoNumber(name);
                chk.IsChecked = this._lstColumnOnOffInfo[iIndex].check;
            }
            else
            {
                chk.IsChecked = true;
            }
            chk.RemoveHandler(Primitives.ToggleButton.CheckedEvent, new System.Windows.RoutedEventHandler(chkOffXXX_Checked));
            chk.AddHandler(Primitives.ToggleButton.CheckedEvent, new RoutedEventHandler(chkOffXXX_Checked));
            chk.RemoveHandler(Primitives.ToggleButton.UncheckedEvent, new System.Windows.RoutedEventHandler(chkOffXXX_Unchecked));
            chk.AddHandler(Primitives.ToggleButton.UncheckedEvent, new RoutedEventHandler(chkOffXXX_Unchecked));
            chk.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            chk.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            stkHeader.RegisterName(chk.Name, chk);
            Border cbType = new Border();
            cbType.BorderBrush = Brushes.Black;
            cbType.BorderThickness = new Thickness(0, 1, 1, 0);
            cbType.Height = 20;
            cbType.Width = CST_CHK_SHRINKED_WIDTH;
            cbType.Child = chk;
            sp.Children.Add(cbType);
            TextBlock lblSemester = new TextBlock();
            // The label text is empty, so in this narrow column the name appears only through the
            // background color GetBackgroundColor picks for it.
            lblSemester.Text = string.Empty;
            lblSemester.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            lblSemester.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            lblSemester.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
            lblSemester.FontSize = CST_FONT_SIZE1;
            Border cbType1 = new Border();
            cbType1.BorderBrush = Brushes.Black;
            cbType1.BorderThickness = new Thickness(0, 1, 1, 0);
            cbType1.Height = 20 * 3;
            cbType1.Width = CST_CHK_SHRINKED_WIDTH;
            cbType1.Child = lblSemester;
            cbType1.Background = this.GetBackgroundColor(name);
            sp.Children.Add(cbType1);
            Border cbType2 = new Border();
            cbType2.BorderBrush = Brushes.Black;
            cbType2.BorderThickness = new Thickness(0, 1, 1, 0);
            cbType2.Height = 20;
            cbType2.Width = CST_CHK_SHRINKED_WIDTH;
            sp.Children.Add(cbType2);
            Border cbType3 = new Border();
            cbType3.BorderBrush = Brushes.Black;
            cbType3.BorderThickness = new Thickness(0, 1, 1, 0);
            cbType3.Height = 20;
            cbType3.Width = CST_CHK_SHRINKED_WIDTH;
            sp.Children.Add(cbType3);
            Border cbType4 = new Border();
            cbType4.BorderBrush = Brushes.Black;
            cbType4.BorderThickness = new Thickness(0, 1, 1, 0);
            cbType4.Height = 20;
            cbType4.Width = CST_CHK_SHRINKED_WIDTH;
            sp.Children.Add(cbType4);
            Border cbType5 = new Border();
            cbType5.BorderBrush = Brushes.Black;
            cbType5.BorderThickness = new Thickness(0, 1, 1, 0);
            cbType5.Height = 20;
            cbType5.Width = CST_CHK_SHRINKED_WIDTH;
            sp.Children.Add(cbType5);
            // Only the checkbox cell's width, CST_CHK_SHRINKED_WIDTH, is added to chWidth; the
            // other cells share that width.
            chWidth += (int)cbType.Width;
            ExcelDataColumn edc = new ExcelDataColumn();
            if ((bool)chk.IsChecked)
            {
                edc.dArea = "☑";
            }
            else
            {
                edc.dArea = "□";
            }
            // semester is empty because the label is empty, while space and judge take the same
            // values as in the expanded terminal description.
            edc.semester = lblSemester.Text;
            edc.unit = String.Empty;
            edc.uName = String.Empty;
            edc.full1 = String.Empty;
            edc.gray1 = String.Empty;
            edc.full2 = String.Empty;
            edc.gray2 = String.Empty;
            edc.full3 = String.Empty;
            edc.gray3 = String.Empty;
            edc.fullT = String.Empty;
            edc.gray4 = String.Empty;
            edc.space = " ";
            edc.judge = "判定";
            return sp;
        }

        /// <summary>
        /// ヘッダー文字列からヘッダー・グリッド列を作成する
        /// </summary>
        private void MakeHeaderForGrid()
        {
            // bInd selects the grid to rebuild. dgvViewPoint gets four-row cells, and
            // dgvViewPoint_IND_OFF gets three-row cells without the Sensitive row.
            int iColumnNumber = 0;
            if (bInd)
            {
                iColumnNumber = dgvViewPoint.Columns.Count;
            }
            else
            {
                iColumnNumber = dgvViewPoint_IND_OFF.Columns.Count;
            }
            // Removing at index CST_FIXED_COLUMN_NUMBER each time works because every removal
            // shifts the next column into that slot. The loop runs column count minus the fixed
            // count times: with a fixed count of 3 and 12 columns, nine removals leave the first
            // three.
            for (int i = CST_FIXED_COLUMN_NUMBER; i < iColumnNumber; i++)
            {
                if (bInd)
                {
                    dgvViewPoint.Columns.Remove(dgvViewPoint.Columns[CST_FIXED_COLUMN_NUMBER]);
                }
                else
                {
                    dgvViewPoint_IND_OFF.Columns.Remove(dgvViewPoint_IND_OFF.Columns[CST_FIXED_COLUMN_NUMBER]);
                }
            }
            // With no header panels, the grid keeps only its fixed columns and no template columns
            // are added.
            if (this.stkHeader.Children.Count <= 0)
            {
                return;
            }
            // The number of header groups is half of stkHeader's child count, by integer division:
            // 10 children give 5 groups and 7 give 3. Each group adds three template columns.
            int iNumber = this.stkHeader.Children.Count / 2;
            for (int i = 0; i < iNumber; i++)
            {
                // This suffix must match MakeDataTable's numbering. For example, i = 0 gives
                // "001", so the first group binds HPKnowledge001, JDKnowledge001, SHKnowledge001
                // and so on.
                string number = (i + 1).ToString("0##");
                DataGridTemplateColumn dgtKnowledge = new DataGridTemplateColumn();
                // The first column of a group has a header of spaces only and binds the HP fields.
                dgtKnowledge.Header = "     ";
                string bindKnowlage = "HPKnowledge" + number;
                string bindThinking = "HPThinking" + number;
                string bindSubjective = "HPSensitive" + number;
                string bindScore = "HPTotal" + number;
                DataTemplate dtKnowledge;
                if (bInd)
                {
                    // With bInd, all four bindings go into the template. Otherwise the template
                    // receives only knowledge, thinking and score, so the Sensitive names are not
                    // bound in dgvViewPoint_IND_OFF.
                    dtKnowledge = this.CreateDataTemplateFactory(bindKnowlage, bindThinking, bindSubjective, bindScore);
                }
                else
                {
                    dtKnowledge = this.CreateDataTemplateFactory_IND_OFF(bindKnowlage, bindThinking, bindScore);
                }
                dgtKnowledge.CellTemplate = dtKnowledge;
                if (bInd)
                {
                    this.dgvViewPoint.Columns.Add(dgtKnowledge);
                }
                else
                {
                    this.dgvViewPoint_IND_OFF.Columns.Add(dgtKnowledge);
                }

                // The second column, headed CST_HEADER_HANTEI, binds the JD fields of the same
                // group number.
                DataGridTemplateColumn dgtJudge = new DataGridTemplateColumn();
                dgtJudge.Header = CST_HEADER_HANTEI;
                bindKnowlage = "JDKnowledge" + number;
                bindThinking = "JDThinking" + number;
                bindSubjective = "JDSensitive" + number;
                bindScore = "JDTotal" + number;
                DataTemplate dtJudge;
                if (bInd)
                {
                    dtJudge = this.CreateDataTemplateFactory(bindKnowlage, bindThinking, bindSubjective, bindScore);
                }
                else
                {
                    dtJudge = this.CreateDataTemplateFactory_IND_OFF(bindKnowlage, bindThinking, bindScore);
                }
                dgtJudge.CellTemplate = dtJudge;
                if (bInd)
                {
                    this.dgvViewPoint.Columns.Add(dgtJudge);
                }
                else
                {
                    this.dgvViewPoint_IND_OFF.Columns.Add(dgtJudge);
                }

                // The third column, headed CST_HEADER_SYUKUSYOU, binds the SH fields. After the
                // fixed columns, the grid therefore runs HP, JD, SH for 001, then HP, JD, SH for
                // 002, and so on.
                DataGridTemplateColumn dgtTotal = new DataGridTemplateColumn();
                dgtTotal.Header = CST_HEADER_SYUKUSYOU;
                bindKnowlage = "SHKnowledge" + number;
                bindThinking = "SHThinking" + number;
                bindSubjective = "SHSensitive" + number;
                bindScore = "SHTotal" + number;
                DataTemplate dtTotal;
                if (bInd)
                {
                    dtTotal = this.CreateDataTemplateFactory(bindKnowlage, bindThinking, bindSubjective, bindScore);
                }
                else
                {
                    dtTotal = this.CreateDataTemplateFactory_IND_OFF(bindKnowlage, bindThinking, bindScore);
                }
                dgtTotal.CellTemplate = dtTotal;
                if (bInd)
                {
                    this.dgvViewPoint.Columns.Add(dgtTotal);
                }
                else
                {
                    this.dgvViewPoint_IND_OFF.Columns.Add(dgtTotal);
                }
            }
        }
        /// <summary>
        /// データから聴取html列の数までのdatatableインスタンスを作成する
        /// </summary>
        /// <param name="headerCount">聴取html列の数</param>
        /// <returns>作成したdatatable</returns>
        private DataTable MakeDataTable(int headerCount)
        {
            // The table has six fixed columns, then 12 string columns per header: HP, JD and SH,
            // each with Knowledge, Thinking, Sensitive and Total. A headerCount of 2 gives 6 + 24
            // = 30 columns; 0 gives only the six fixed ones.
            DataTable result = new DataTable();
            result.Columns.Add("StudentId", typeof(int));
            result.Columns.Add("ClassName", typeof(string));
            result.Columns.Add("Gender", typeof(string));
            result.Columns.Add("No", typeof(int));
            result.Columns.Add("Name", typeof(string));
            result.Columns.Add("ViewPoint", typeof(string));
            for (int i = 0; i < headerCount; i++)
            {
                // Uses the same "0##" numbering and prefixes as MakeHeaderForGrid. A mismatch in
                // prefix, area or suffix would leave the grid's bindings with no column to read,
                // and those cells would show no value.
                string number = (i + 1).ToString("0##");
                string bindKnowlage = "HPKnowledge" + number;
                string bindThinking = "HPThinking" + number;
                string bindSubjective = "HPSensitive" + number;
                string bindScore = "HPTotal" + number;
                AddStringColumnToDatatable(result, bindKnowlage);
                AddStringColumnToDatatable(result, bindThinking);
                AddStringColumnToDatatable(result, bindSubjective);
                AddStringColumnToDatatable(result, bindScore);
                bindKnowlage = "JDKnowledge" + number;
                bindThinking = "JDThinking" + number;
                bindSubjective = "JDSensitive" + number;
                bindScore = "JDTotal" + number;
                AddStringColumnToDatatable(result, bindKnowlage);
                AddStringColumnToDatatable(result, bindThinking);
                AddStringColumnToDatatable(result, bindSubjective);
                AddStringColumnToDatatable(result, bindScore);
                bindKnowlage = "SHKnowledge" + number;
                bindThinking = "SHThinking" + number;
                bindSubjective = "SHSensitive" + number;
                bindScore = "SHTotal" + number;
                AddStringColumnToDatatable(result, bindKnowlage);
                AddStringColumnToDatatable(result, bindThinking);
                AddStringColumnToDatatable(result, bindSubjective);
                AddStringColumnToDatatable(result, bindScore);
            }
            return result;
        }
        /// <summary>
        /// 聴取html列の新規データテンプレート列を作成する
        /// </summary>
        /// <param name="bindKnowlage">知識・技能観点のバインド名称</param>
        /// <param name="bindThinking">思考・判断・表現のバインド名称</param>
        /// <param name="bindSubjective">主体的に学習に取り組む態度観点のバインド名称</param>
        /// <param name="bindScore">得点のバインド名称</param>
        /// <returns>作成したデータテンプレート列</returns>
        private DataTemplate CreateDataTemplateFactory(string bindKnowlage, string bindThinking, string bindSubjective, string bindScore)
        {
            // A FrameworkElementFactory describes the cell's visual tree rather than a live
            // element, so each row of the grid gets its own StackPanel built from this
            // description.
            FrameworkElementFactory sp = new FrameworkElementFactory(typeof(StackPanel));
            sp.SetValue(StackPanel.OrientationProperty, Orientation.Vertical);
            sp.SetValue(StackPanel.MarginProperty, new Thickness(0));
            // 知識・技能
            sp.AppendChild(this.CreateTextBlockFactory(bindKnowlage));
            // Separators go only between rows, so four values get three separators and the score
            // row ends the cell without one.
            sp.AppendChild(this.CreateSeparatorFactory());
            // 思考・判断・表現
            sp.AppendChild(this.CreateTextBlockFactory(bindThinking));
            sp.AppendChild(this.CreateSeparatorFactory());
            // 主体的に学習に取り組む態度
            sp.AppendChild(this.CreateTextBlockFactory(bindSubjective));
            sp.AppendChild(this.CreateSeparatorFactory());
            // 得点
            sp.AppendChild(this.CreateTextBlockFactory(bindScore));
            // The factory tree becomes the template's VisualTree, which MakeHeaderForGrid assigns
            // as a column's CellTemplate.
            DataTemplate dt = new DataTemplate();
            dt.VisualTree = sp;
            return dt;
        }
        /// <summary>
        /// 聴取html列の新規データテンプレート列を作成する Ind Off
        /// </summary>
        /// <param name="bindKnowlage">知識・技能観点のバインド名称</param>
        /// <param name="bindThinking">思考・判断・表現のバインド名称</param>
        /// <param name="bindScore">得点のバインド名称</param>
        /// <returns>作成したデータテンプレート列</returns>
        private DataTemplate CreateDataTemplateFactory_IND_OFF(string bindKnowlage, string bindThinking, string bindScore)
        {
            // Same construction as the four-row template minus the attitude row: three values with
            // two separators, used when bInd is false.
            FrameworkElementFactory sp = new FrameworkElementFactory(typeof(StackPanel));
            sp.SetValue(StackPanel.OrientationProperty, Orientation.Vertical);
            sp.SetValue(StackPanel.MarginProperty, new Thickness(0));
            // 知識・技能
            sp.AppendChild(this.CreateTextBlockFactory(bindKnowlage));
            sp.AppendChild(this.CreateSeparatorFactory());
            // 思考・判断・表現
            sp.AppendChild(this.CreateTextBlockFactory(bindThinking));
            sp.AppendChild(this.CreateSeparatorFactory());
            // 得点
            sp.AppendChild(this.CreateTextBlockFactory(bindScore));
            // The returned template serves the dgvViewPoint_IND_OFF columns built in
            // MakeHeaderForGrid.
            DataTemplate dt = new DataTemplate();
            dt.VisualTree = sp;
            return dt;
        }
    }
}
