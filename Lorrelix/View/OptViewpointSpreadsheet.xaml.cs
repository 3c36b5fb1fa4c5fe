/*
 * Holds the option panel for the viewpoint spreadsheet. It keeps a class filter, a period combo,
 * an achievement-rate standard choice and six ON/OFF display toggles. It copies all of them into
 * the parent's ParameterViewpointSpreadsheet and asks the parent to redraw. User events flip a
 * private bool and its caret icon and label, then call SetParameters and ReDisplayViewPointSheet.
 * The redraw picks the U, G or W method from radUser and the material type. Init runs on Loaded
 * and holds _disableCalculation true so the combo and standard radio handlers do nothing while the
 * panel is set up. Switching between learner and question mode resets everything through
 * InitUserControl.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Lorrelix.Common;
using Lorrelix.Dialog;
using Lorrelix.Model;

namespace Lorrelix.View
{
    /// <summary>
    /// OptViewpointSpreadsheet.xaml の相互作用ロジック
    /// </summary>
    public partial class OptViewpointSpreadsheet : UserControl
    {
        #region 定数

        /// <summary>
        /// Text shown in txtClass when no class subset is chosen. SetParameters passes it unchanged
        /// as TargetClass, and it is also the preselection sent to the class dialog when the box is
        /// blank.
        /// </summary>
        const string CST_ALL_CLASS_STR = "全組";

        #endregion

        #region メンバー

        /// <summary>
        /// 親ページクラス
        /// </summary>
        private ViewpointSpreadsheetBase _parent;
        /// <summary>
        /// Shared singleton read at event time for Material, WPKakunin and Grade. Material decides
        /// which toggle panels are enabled and which of the parent's U/G/W redraw and copy methods
        /// is called.
        /// </summary>
        private CurrentTargetModel _currentTargetModel;
        /// <summary>
        /// 個別ＯＮＯＦＦ状態
        /// </summary>
        private bool _independentOnOff = true;
        /// <summary>
        /// 確認印刷ＯＮＯＦＦ状態
        /// </summary>
        private bool _kakuninnPrintOnOff = true;
        /// <summary>
        /// ＡＢＣ判定ＯＮＯＦＦ状態
        /// </summary>
        private bool _aBCJudgmentOnOff = true;
        /// <summary>
        /// 児童生徒番号表示ＯＮＯＦＦ状態
        /// </summary>
        private bool _studentDispOnOff = true;
        /// <summary>
        /// 組平均表示ＯＮＯＦＦ状態
        /// </summary>
        private bool _classAverageOnOff = true;
        /// <summary>
        /// 全校平均表示ＯＮＯＦＦ状態
        /// </summary>
        private bool _gradeAverageOnOff = true;

        /// <summary>
        /// 変更による自動計算不可フラグ
        /// </summary>
        private bool _disableCalculation = true;

        #endregion

        /// <summary>
        /// ｺﾝｽﾄﾗｸﾀ
        /// </summary>
        /// <param name="parent"></param>
        public OptViewpointSpreadsheet(ViewpointSpreadsheetBase parent)
        {
            InitializeComponent();

            // Kept so every handler can write ParameterViewpointSpreadsheet and trigger redraws on
            // the owning page.
            _parent = parent;
            _currentTargetModel = CurrentTargetModel.Instance;
        }

        /// <summary>
        /// 初期表示設定
        /// </summary>
        public void Init()
        {
            // Suppresses the cmbPeriod and standard radio handlers while MakePeriodCombo and the
            // IsChecked assignments below raise their events, so no redraw runs on half-set state.
            // The radSingakusya handler has no such guard, so checking it here (when it was
            // unchecked) resets the toggles and redraws.
            _disableCalculation = true;

            //画面初期表示設定
            radSingakusya.IsChecked = true;
            // Rebuilds the period list and selects index 0 (whole year) on every Init.
            MakePeriodCombo();
            // GP locks the independent and confirmation-print toggles. WP without WPKakunin locks
            // confirmation print and also forces it OFF, with the same icon and label as a manual
            // OFF. Any other material changes neither panel here.
            if (_currentTargetModel.Material == Materials.TYPE.GP)
            {
                stpIndependent.IsEnabled = false;
                stpKakuninPrint.IsEnabled = false;
            }
            else if (_currentTargetModel.Material == Materials.TYPE.WP)
            {
                if (!_currentTargetModel.WPKakunin)
                {
                    stpKakuninPrint.IsEnabled = false;
                    this._kakuninnPrintOnOff = false;
                    this.imageToggleKakuninnPrint.Icon = FontAwesome.WPF.FontAwesomeIcon.CaretDown;
                    this.lblKakuninnPrintState.Content = "OFF";
                }
            }
            // Resets the class filter to all classes.
            txtClass.Text = CST_ALL_CLASS_STR;

            // These four toggles stay usable for every material.
            stpABCJudgment.IsEnabled = true;
            stpStudentDisp.IsEnabled = true;
            stpClassAverage.IsEnabled = true;
            stpGradeAverage.IsEnabled = true;

            // Its Checked handler returns early because _disableCalculation is still true.
            radNumberOfTimesStandard.IsChecked = true;

            // Pushes the reset state into the parent before the flag is cleared. From here on,
            // combo and radio changes redraw immediately.
            SetParameters();
            this._disableCalculation = false;
        }
        /// <summary>
        /// Loadedイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF can raise Loaded again when the control re-enters the visual tree. Each time,
            // Init returns the panel to its defaults.
            this.Init();
        }
        /// <summary>
        /// 対象表示選択ボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClassSelection_Click(object sender, RoutedEventArgs e)
        {
            string classes = string.Empty;
            // A blank box is treated as all classes so the dialog always receives a preselection.
            if (txtClass.Text.Trim() == string.Empty)
            {
                //全組
                classes = CST_ALL_CLASS_STR;
            }
            else
            {
                classes = txtClass.Text;
            }

            // Opens the class dialog for the current grade in multiple-selection mode, seeded with
            // the current text.
            ClassResult result = ClassDlg.Show(_currentTargetModel.Grade, ClassSelectType.Multiple, classes);
            // A null or empty list counts as cancel. The text and parameters stay as they were.
            if (result.ListClassName == null || result.ListClassName.Count == 0)
            {
                //ｷｬﾝｾﾙ
                return;
            }

            // When every class was picked, the constant is shown instead of a long list.
            if (result.AllClass)
            {
                txtClass.Text = CST_ALL_CLASS_STR;
            }
            else
            {
                // For example, ["1","3"] becomes "1,3".
                txtClass.Text = GetClassCSV(result.ListClassName);
            }

            try
            {
                // Errors from SetParameters are logged here. ReDisplayViewPointSheet catches and
                // logs its own.
                this.SetParameters();
                this.ReDisplayViewPointSheet();
            }
            catch (Exception ex)
            {
                SQliteDatabase.Log.Error(ex);
            }

        }
        /// <summary>
        /// 印刷ボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Prints the parent's sheet grid, not this option panel.
            Utility.PrintElement(_parent.grdInputOperation);
        }
        /// <summary>
        /// エクセル整形コピーボタンクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExcelFormatCopy_Click(object sender, RoutedEventArgs e)
        {
            // The same choice as ReDisplayViewPointSheet. Question mode (radUser) always copies
            // with CopyExcelU. Otherwise GP uses CopyExcelG and every other material uses
            // CopyExcelW.
            if (this._currentTargetModel.Material == Materials.TYPE.GP)
            {
                if (radUser.IsChecked == true)
                {
                    _parent.CopyExcelU();
                }
                else
                {
                    _parent.CopyExcelG();
                }
            }
            else
            {
                if (radUser.IsChecked == true)
                {
                    //学習者ﾍﾟｰｼﾞ
                    _parent.CopyExcelU();
                }
                else
                {
                    //学習者ﾍﾟｰｼﾞ以外
                    _parent.CopyExcelW();
                }
            }
        }
        /// <summary>
        /// 学習者単位選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radSingakusya_Checked(object sender, RoutedEventArgs e)
        {
            // Returns every toggle, the class, the period and the standard to defaults before
            // switching mode.
            InitUserControl();
            // 問単位で無効にした達成率の規準を戻す
            radNumberOfTimesStandard.IsEnabled = true;
            // Undoes the lock that question mode puts on both standard radios.
            radTermStandard.IsEnabled = true;

            // Skips the material logic if the event arrives before the constructor has assigned
            // the singleton.
            if (this._currentTargetModel != null)
            {
                if (this._currentTargetModel.Material == Materials.TYPE.GP)
                {
                    // Learner mode for GP: independent and confirmation print are locked, then the
                    // page switches panels and redraws with the G method.
                    this.stpIndependent.IsEnabled = false;
                    this.stpKakuninPrint.IsEnabled = false;
                    this._parent?.ChangePanelToSingakusya();
                    this._parent.ReDisplayViewPointSheetG();
                }
                else if (this._currentTargetModel.Material == Materials.TYPE.WP)
                {
                    // InitUserControl just turned confirmation print back ON. Without WPKakunin it
                    // is forced OFF again, and SetParameters reruns so the parameter object
                    // matches.
                    if (!this._currentTargetModel.WPKakunin)
                    {
                        this.stpKakuninPrint.IsEnabled = false;
                        this._kakuninnPrintOnOff = false;
                        this.imageToggleKakuninnPrint.Icon = FontAwesome.WPF.FontAwesomeIcon.CaretDown;
                        this.lblKakuninnPrintState.Content = "OFF";
                        this.SetParameters();
                        this._parent?.ChangePanelToSingakusya();
                        this._parent.ReDisplayViewPointSheetW();
                    }
                    else
                    {
                        // With WPKakunin, confirmation print is still locked in learner mode but
                        // keeps the ON value from the reset.
                        this.stpKakuninPrint.IsEnabled = false;
                        this._parent?.ChangePanelToSingakusya();
                        this._parent.ReDisplayViewPointSheetW();
                    }
                }
            }
        }
        /// <summary>
        /// 問単位選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radUser_Checked(object sender, RoutedEventArgs e)
        {
            // Question mode starts from the same defaults as learner mode.
            this.InitUserControl();

            // Question mode always uses the term standard and locks both radios. Because
            // _disableCalculation is normally false by now, this raises radTermStandard_Checked,
            // which pushes parameters and redraws with the U method before the panel switch below.
            radNumberOfTimesStandard.IsChecked = false;
            radTermStandard.IsChecked = true;

            radNumberOfTimesStandard.IsEnabled = false;
            radTermStandard.IsEnabled = false;

            // In question mode the independent toggle is usable for every material, while
            // confirmation print is always locked.
            this.stpIndependent.IsEnabled = true;
            this.stpKakuninPrint.IsEnabled = false;
            _parent?.ChangePanelToUser();

            _parent.ReDisplayViewPointSheetU();
        }
        /// <summary>
        /// 個別［ＯＮ・ＯＦＦ］選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void stpIndependent_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Each toggle follows one pattern: ON shows CaretRight and "ON", OFF shows CaretDown
            // and "OFF". The icon is chosen from the old value, then the flag flips. Unlike the
            // combo and radios, toggles redraw without checking _disableCalculation.
            if (this._independentOnOff)
            {
                this.imageToggleIndependent.Icon = FontAwesome.WPF.FontAwesomeIcon.CaretDown;
                this.lblIndependentState.Content = "OFF";
            }
            else
            {
                this.imageToggleIndependent.Icon = FontAwesome.WPF.FontAwesomeIcon.CaretRight;
                this.lblIndependentState.Content = "ON";
            }

            // Flipped after the display change, so the icon and the flag stay in step.
            this._independentOnOff = !this._independentOnOff;

            SetParameters();
            ReDisplayViewPointSheet();
        }
        /// <summary>
        /// 確認印刷［ＯＮ・ＯＦＦ］選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void stpKakuninPrint_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicks are only received while stpKakuninPrint is enabled, and it is disabled in
            // every mode-change path above.
            if (this._kakuninnPrintOnOff)
            {
                this.imageToggleKakuninnPrint.Icon = FontAwesome.WPF.FontAwesomeIcon.CaretDown;
                this.lblKakuninnPrintState.Content = "OFF";
            }
            else
            {
                this.imageToggleKakuninnPrint.Icon = FontAwesome.WPF.FontAwesomeIcon.CaretRight;
                this.lblKakuninnPrintState.Content = "ON";
            }

            this._kakuninnPrintOnOff = !this._kakuninnPrintOnOff;

            SetParameters();
            ReDisplayViewPointSheet();
        }
        /// <summary>
        /// ＡＢＣ判定［ＯＮ・ＯＦＦ］選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void stpABCJudgment_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Same pattern as the independent toggle, for ABC judgment.
            if (this._aBCJudgmentOnOff)
            {
                this.imageToggleABCJudgment.Icon = FontAwesome.WPF.FontAwesomeIcon.CaretDown;
                this.lblABCJudgmentState.Content = "OFF";
            }
            else
            {
                this.imageToggleABCJudgment.Icon = FontAwesome.WPF.FontAwesomeIcon.CaretRight;
                this.lblABCJudgmentState.Content = "ON";
            }

            this._aBCJudgmentOnOff = !this._aBCJudgmentOnOff;

            SetParameters();
            ReDisplayViewPointSheet();
        }
        /// <summary>
        /// 児童生徒番号表示［ＯＮ・ＯＦＦ］選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void stpStudentDisp_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Same pattern, for showing student numbers.
            if (this._studentDispOnOff)
            {
                this.imageToggleStudentDisp.Icon = FontAwesome.WPF.FontAwesomeIcon.CaretDown;
                this.lblStudentDispState.Content = "OFF";
            }
            else
            {
                this.imageToggleStudentDisp.Icon = FontAwesome.WPF.FontAwesomeIcon.CaretRight;
                this.lblStudentDispState.Content = "ON";
            }

            this._studentDispOnOff = !this._studentDispOnOff;

            SetParameters();
            ReDisplayViewPointSheet();
        }
        /// <summary>
        /// 組平均表示［ＯＮ・ＯＦＦ］選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void stpClassAverage_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Same pattern, for the class average rows.
            if (this._classAverageOnOff)
            {
                this.imageToggleClassAverage.Icon = FontAwesome.WPF.FontAwesomeIcon.CaretDown;
                this.lblClassAverageState.Content = "OFF";
            }
            else
            {
                this.imageToggleClassAverage.Icon = FontAwesome.WPF.FontAwesomeIcon.CaretRight;
                this.lblClassAverageState.Content = "ON";
            }

            this._classAverageOnOff = !this._classAverageOnOff;

            SetParameters();
            ReDisplayViewPointSheet();
        }
        /// <summary>
        /// 全校平均表示［ＯＮ・ＯＦＦ］選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void stpGradeAverage_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Same pattern, for the grade-wide average rows.
            if (this._gradeAverageOnOff)
            {
                this.imageToggleGradeAverage.Icon = FontAwesome.WPF.FontAwesomeIcon.CaretDown;
                this.lblGradeAverageState.Content = "OFF";
            }
            else
            {
                this.imageToggleGradeAverage.Icon = FontAwesome.WPF.FontAwesomeIcon.CaretRight;
                this.lblGradeAverageState.Content = "ON";
            }

            this._gradeAverageOnOff = !this._gradeAverageOnOff;

            SetParameters();
            ReDisplayViewPointSheet();
        }
        /// <summary>
        /// 期間コンボ変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbPeriod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // True during Init, while MakePeriodCombo sets ItemsSource and SelectedIndex. A later
            // SelectedIndex = 0 from InitUserControl does redraw if the index actually changes.
            if (this._disableCalculation)
            {
                return;
            }

            SetParameters();
            ReDisplayViewPointSheet();
        }
        /// <summary>
        /// 達成率　規準：回数「基準」変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radNumberOfTimesStandard_Checked(object sender, RoutedEventArgs e)
        {
            if (this._disableCalculation)
            {
                return;
            }

            SetParameters();
            ReDisplayViewPointSheet();
        }
        /// <summary>
        /// 達成率　規準：学期「満点要素基準」変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radTermStandard_Checked(object sender, RoutedEventArgs e)
        {
            if (this._disableCalculation)
            {
                return;
            }

            SetParameters();
            ReDisplayViewPointSheet();
        }
        /// <summary>
        /// 期間コンボ作成
        /// </summary>
        private void MakePeriodCombo()
        {
            // Four fixed entries in order: whole year, then terms one to three. Index 0 is the
            // whole year.
            List<SemesterPeriod> list = new List<SemesterPeriod>();

            SemesterPeriod add = new SemesterPeriod();
            add.Kind = SemesterPeriod.SemesterType.All;
            add.Name = "年間";
            list.Add(add);

            add = new SemesterPeriod();
            add.Kind = SemesterPeriod.SemesterType.First;
            add.Name = "１学期";
            list.Add(add);

            add = new SemesterPeriod();
            add.Kind = SemesterPeriod.SemesterType.Second;
            add.Name = "２学期";
            list.Add(add);

            add = new SemesterPeriod();
            add.Kind = SemesterPeriod.SemesterType.Third;
            add.Name = "３学期";
            list.Add(add);


            cmbPeriod.ItemsSource = list;
            // The combo shows Name. SetParameters reads the selected SemesterPeriod's Kind.
            cmbPeriod.DisplayMemberPath = "Name";
            cmbPeriod.SelectedValuePath = "Kind";

            // The list built above has four items, so index 0 (whole year) is selected.
            if (cmbPeriod.Items.Count > 0)
            {
                cmbPeriod.SelectedIndex = 0;
            }
            else
            {
                cmbPeriod.SelectedIndex = -1;
            }
        }
        /// <summary>
        /// 組名をカンマ区切り文字列で返す 
        /// </summary>
        /// <param name="lstClassName"></param>
        /// <returns></returns>
        private string GetClassCSV(List<string> lstClassName)
        {
            // Appends each name with a trailing comma, then drops the last comma. For example,
            // ["1","3"] gives "1,3," and then "1,3". An empty list returns "".
            string className = string.Empty;
            foreach (string member in lstClassName)
            {
                className += member + ",";
            }

            if (className.Trim() != string.Empty)
            {
                className = className.Substring(0, className.Length - 1);

            }

            // The final Trim also strips spaces at the very start and end of the joined text.
            return className.Trim();
        }
        /// <summary>
        /// パラメータセット
        /// </summary>
        private void SetParameters()
        {
            // Cleared first, so the parameter object holds only what is set below from this
            // panel's current state.
            _parent.ParameterViewpointSpreadsheet.ClearAll();

            this._parent.ParameterViewpointSpreadsheet.TargetClass = this.txtClass.Text;
            // A null IsChecked counts as false. True means the term (full-score) standard, false
            // the count standard.
            this._parent.ParameterViewpointSpreadsheet.DisplayStandard = this.radTermStandard.IsChecked.HasValue ? this.radTermStandard.IsChecked.Value : false;
            this._parent.ParameterViewpointSpreadsheet.DisplayIndependent = this._independentOnOff;
            this._parent.ParameterViewpointSpreadsheet.DisplayKakuninPrint = this._kakuninnPrintOnOff;
            this._parent.ParameterViewpointSpreadsheet.DisplayABCJudgment = this._aBCJudgmentOnOff;
            this._parent.ParameterViewpointSpreadsheet.DisplayStudentDisp = this._studentDispOnOff;
            this._parent.ParameterViewpointSpreadsheet.DisplayClassAverage = this._classAverageOnOff;
            this._parent.ParameterViewpointSpreadsheet.DisplayGradeAverage = this._gradeAverageOnOff;

            // With no selection the whole year is used. Otherwise SelectedItem must be a
            // SemesterPeriod from the list built in MakePeriodCombo.
            if (cmbPeriod.SelectedIndex == -1)
            {
                this._parent.ParameterViewpointSpreadsheet.SelectedSemester = SemesterPeriod.SemesterType.All;
            }
            else
            {
                SemesterPeriod sp = (SemesterPeriod)cmbPeriod.SelectedItem;
                this._parent.ParameterViewpointSpreadsheet.SelectedSemester = sp.Kind;
            }
        }
        /// <summary>
        /// 観点別集計表再表示
        /// </summary>
        private void ReDisplayViewPointSheet()
        {
            try
            {
                // Shows the wait cursor, then pumps pending UI work so the cursor appears before
                // the possibly long redraw.
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                DoEvents();

                // Same U/G/W choice as the Excel copy: radUser gives U, else GP gives G and any
                // other material gives W.
                if (this._currentTargetModel.Material == Materials.TYPE.GP)
                {
                    if (radUser.IsChecked == true)
                    {
                        //学習者ﾍﾟｰｼﾞ
                        _parent.ReDisplayViewPointSheetU();

                    }
                    else
                    {
                        _parent.ReDisplayViewPointSheetG();
                    }
                }
                else
                {
                    if (radUser.IsChecked == true)
                    {
                        //学習者ﾍﾟｰｼﾞ
                        _parent.ReDisplayViewPointSheetU();

                    }
                    else
                    {
                        //学習者ﾍﾟｰｼﾞ以外
                        _parent.ReDisplayViewPointSheetW();
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged so a redraw failure does not escape the UI event handler.
                SQliteDatabase.Log.Error(ex);
            }
            finally
            {
                // Restores the normal cursor even when the redraw throws.
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }


        /// <summary>
        /// 表示設定を初期状態に戻す
        /// </summary>
        private void InitUserControl()
        {
            // Each named control is null-checked, so the reset can run even if it is called before
            // XAML has assigned the fields. The bool flags are always reset.
            this._independentOnOff = true;
            if (this.imageToggleIndependent != null)
            {
                this.imageToggleIndependent.Icon = FontAwesome.WPF.FontAwesomeIcon.CaretRight;
            }

            if (this.lblIndependentState != null)
            {
                this.lblIndependentState.Content = "ON";
            }

            this._kakuninnPrintOnOff = true;
            if (this.imageToggleKakuninnPrint != null)
            {
                this.imageToggleKakuninnPrint.Icon = FontAwesome.WPF.FontAwesomeIcon.CaretRight;
            }

            if (this.lblKakuninnPrintState != null)
            {
                this.lblKakuninnPrintState.Content = "ON";
            }

            this._aBCJudgmentOnOff = true;
            if (this.imageToggleABCJudgment != null)
            {
                this.imageToggleABCJudgment.Icon = FontAwesome.WPF.FontAwesomeIcon.CaretRight;
            }
            if (this.lblABCJudgmentState != null)
            {
                this.lblABCJudgmentState.Content = "ON";
            }

            this._studentDispOnOff = true;
            if (this.imageToggleStudentDisp != null)
            {
                this.imageToggleStudentDisp.Icon = FontAwesome.WPF.FontAwesomeIcon.CaretRight;
            }
            if (this.lblStudentDispState != null)
            {
                this.lblStudentDispState.Content = "ON";
            }

            this._classAverageOnOff = true;
            if (this.imageToggleClassAverage != null)
            {
                this.imageToggleClassAverage.Icon = FontAwesome.WPF.FontAwesomeIcon.CaretRight;
            }
            if (this.lblClassAverageState != null)
            {
                this.lblClassAverageState.Content = "ON";
            }

            this._gradeAverageOnOff = true;
            if (this.imageToggleGradeAverage != null)
            {
                this.imageToggleGradeAverage.Icon = FontAwesome.WPF.FontAwesomeIcon.CaretRight;
            }

            if (this.lblGradeAverageState != null)
            {
                this.lblGradeAverageState.Content = "ON";
            }

            // Restores the count standard, the default used by Init.
            if (this.radNumberOfTimesStandard != null && this.radTermStandard != null)
            {
                this.radNumberOfTimesStandard.IsChecked = true;
                this.radTermStandard.IsChecked = false;
            }

            if (this.txtClass != null)
            {
                this.txtClass.Text = CST_ALL_CLASS_STR;
            }

            // _parent is null until the constructor assigns it. Changing SelectedIndex here raises
            // cmbPeriod_SelectionChanged, which redraws when _disableCalculation is false.
            if (this._parent != null)
            {
                cmbPeriod.SelectedIndex = 0;
                // Set directly in case the selection event was suppressed or did not fire.
                this._parent.ParameterViewpointSpreadsheet.SelectedSemester = SemesterPeriod.SemesterType.All;
            }


            // Uses the WPF logical Parent, not _parent. Parameters are pushed only once the
            // control is attached to an element tree.
            if (this.Parent != null)
            {
                this.SetParameters();
            }


        }
        private void DoEvents()
        {
            // Lets queued dispatcher work, such as the cursor change, run before continuing.
            Utility.DoEvents();
        }
        private void btnTransition_Click(object sender, RoutedEventArgs e)
        {
            // Leaves this screen for the viewpoint input screen through the main window held by
            // the parent page.
            _parent.GetMainWindow().GoViewpointInput();
        }
    }
}
