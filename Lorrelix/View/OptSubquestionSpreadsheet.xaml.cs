/*
 * Options panel for a subquestion spreadsheet view owned by a parent control. On load, Init picks
 * the grade's first class, sets up the radio groups for the current teaching material and fills
 * the unit combo. After that, each user choice follows the same path: SetParameters rewrites the
 * parent's ParameterSubquestionSpreadsheet from the current control state, then
 * ReDisplaySubquestionSpreadSheet asks the parent to redraw in class mode or grade mode. The
 * _clickDsabled flags mute the change handlers while controls are being set up by code, so a
 * single user action causes only one redraw. Grade, subject, material and basic data codes come
 * from the shared CurrentTargetModel singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using FontAwesome.WPF;
using Lorrelix.Common;
using Lorrelix.DBIO;

namespace Lorrelix.View
{
    /// <summary>
    /// OptSubquestionSpreadsheet.xaml の相互作用ロジック
    /// </summary>
    public partial class OptSubquestionSpreadsheet : System.Windows.Controls.UserControl
    {
        private const string CST_ERR_MSG_001 = "単元が選択されていません。";

        #region フィールド
        /// <summary>
        /// Host view whose parameter object is filled by SetParameters and whose redraw, panel
        /// switch, print and copy methods the handlers call.
        /// </summary>
        private SubquestionSpreadsheetBase _parent;
        /// <summary>
        /// Toggle states for showing the nationwide and prefecture averages; both start off, are
        /// flipped by the stack panel click handlers and are copied into the parameters.
        /// </summary>
        private bool _nationwideAverageOnOff;
        private bool _prefectureAverageOnOff;
        /// <summary>
        /// Singleton captured in the constructor; it supplies the grade, material, WPKakunin flag
        /// and basic data codes that drive Init, MakeUnitCombo and SetParameters.
        /// </summary>
        private Model.CurrentTargetModel _currentTargetModel;

        /// <summary>
        /// While one of these flags is true, the matching Checked or SelectionChanged handler
        /// returns at once; _clickDsabledClass guards both radClass and radGrade, and
        /// _clickDsabledCmbUnit is raised around every MakeUnitCombo call.
        /// </summary>
        private bool _clickDsabledEprint = true;
        private bool _clickDsabledCprint = true;
        private bool _clickDsabledSurface = true;
        private bool _clickDsabledBack = true;
        private bool _clickDsabledCmbUnit = true;
        private bool _clickDsabledClass = true;
        #endregion

        //コンストラクタ
        public OptSubquestionSpreadsheet(SubquestionSpreadsheetBase parent)
        {
            // Handlers are muted while InitializeComponent builds the controls and unmuted
            // afterwards, so any Checked event raised by initial XAML state neither redraws nor
            // touches _parent, which is not yet assigned.
            _clickDsabledEprint = true;
            _clickDsabledCprint = true;
            _clickDsabledSurface = true;
            _clickDsabledBack = true;
            _clickDsabledCmbUnit = true;
            _clickDsabledClass = true;

            InitializeComponent();

            _clickDsabledEprint = false;
            _clickDsabledCprint = false;
            _clickDsabledSurface = false;
            _clickDsabledBack = false;
            _clickDsabledCmbUnit = false;
            _clickDsabledClass = false;

            this._parent = parent;

            this._currentTargetModel = Model.CurrentTargetModel.Instance;
        }



        /// <summary>
        /// Runs Init under a wait cursor; any exception is logged and shown to the user, and the
        /// cursor is always restored in finally.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;

                Init();
            }
            catch (Exception ex)
            {
                SQliteDatabase.Log.Error(ex);
                Dialog.Message.Show("初期化処理で例外が発生しました。" + "\r\n" + ex.Message, Dialog.MessageType.Information);
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }


        #region 選択部
        /// <summary>
        /// Nothing happens when the class box is blank, so this single-class picker only works once
        /// Init has filled in a class name.
        /// </summary>
        private void btnClassSelection_Click(object sender, RoutedEventArgs e)
        {
            if (this.txtClass.Text.Trim() == string.Empty)
            {
                return;
            }

            string selectedClassName = this.txtClass.Text;

            Dialog.ClassResult classResult = Dialog.ClassDlg.Show(this._currentTargetModel.Grade, Dialog.ClassSelectType.Single, selectedClassName);
            // A dialog result with no names or with the all-classes choice leaves the current
            // class and the display unchanged.
            if (classResult.ListClassName == null || classResult.ListClassName.Count == 0)
            {
                return;
            }

            if (classResult.AllClass == true)
            {
                return;
            }

            // For a single selection such as ["1組"], GetClassCSV gives "1組".
            this.txtClass.Text = this.GetClassCSV(classResult.ListClassName);

            try
            {
                System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;

                SetParameters();

                // ReDisplaySubquestionSpreadSheet catches its own exceptions and resets the cursor
                // itself, so the catch below only sees exceptions from SetParameters.
                this.ReDisplaySubquestionSpreadSheet();   //再作成
            }
            catch (Exception ex)
            {
                SQliteDatabase.Log.Error(ex);
                Dialog.Message.Show("例外発生 " + ex.Message, Dialog.MessageType.Information);
                return; //例外
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        private void btnTransition_Click(object sender, RoutedEventArgs e)
        {
            _parent.GoSubquestionInput();
        }


        /// <summary>
        /// Prints the parent's grdInputOperation element, which is the area that holds the
        /// spreadsheet.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Utility.PrintElement(_parent.grdInputOperation);
        }
        private void btnExcelFormatCopy_Click(object sender, RoutedEventArgs e)
        {
            _parent.CopyExcel();
        }

        /// <summary>
        /// Class mode enables the class picker and tells the parent to show its class panel before
        /// the parameters are rebuilt with DisplayClass true.
        /// </summary>
        private void radClass_Checked(object sender, RoutedEventArgs e)
        {
            if (_clickDsabledClass == true) return;

            this.btnClassSelection.IsEnabled = true;
            this._parent.ChangePanelToClass();
            SetParameters();
            this.ReDisplaySubquestionSpreadSheet();
        }

        /// <summary>
        /// Grade mode disables the class picker, because the grade-wide redraw does not depend on
        /// the selected class.
        /// </summary>
        private void radGrade_Checked(object sender, RoutedEventArgs e)
        {
            if (_clickDsabledClass == true) return;

            this.btnClassSelection.IsEnabled = false;
            this._parent.ChangePanelToGrade();
            SetParameters();
            this.ReDisplaySubquestionSpreadSheet();
        }

        private void stpNationalAverage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The icon and label follow the old state before the flag flips; for example, when the
            // flag is off the icon becomes ToggleOn, the label becomes ON and the flag becomes
            // true, so the display and the flag stay in step.
            if (_nationwideAverageOnOff)
            {
                this.imageToggleNationalAverage.Icon = FontAwesomeIcon.ToggleOff;
                this.lblNationalAverageState.Content = "OFF";
            }
            else
            {
                this.imageToggleNationalAverage.Icon = FontAwesomeIcon.ToggleOn;
                this.lblNationalAverageState.Content = "ON";
            }
            _nationwideAverageOnOff = !_nationwideAverageOnOff;

            SetParameters();

            this.ReDisplaySubquestionSpreadSheet();
        }

        private void stpPrefectureAverage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_prefectureAverageOnOff)
            {
                this.imageTogglePrefectureAverage.Icon = FontAwesomeIcon.ToggleOff;
                this.lblPrefectureAverageState.Content = "OFF";
            }
            else
            {
                this.imageTogglePrefectureAverage.Icon = FontAwesomeIcon.ToggleOn;
                this.lblPrefectureAverageState.Content = "ON";
            }
            _prefectureAverageOnOff = !_prefectureAverageOnOff;

            SetParameters();

            this.ReDisplaySubquestionSpreadSheet();
        }

        /// <summary>
        /// Evaluation and confirmation prints read units from different basic data codes, so the
        /// unit combo is rebuilt first, and the guard keeps that rebuild from triggering its own
        /// redraw.
        /// </summary>
        private void radEvaluationPrint_Checked(object sender, RoutedEventArgs e)
        {
            if (_clickDsabledEprint == true) return;

            this._clickDsabledCmbUnit = true;
            MakeUnitCombo();
            this._clickDsabledCmbUnit = false;

            SetParameters();

            this.ReDisplaySubquestionSpreadSheet();
        }

        private void radConfirmationPrint_Checked(object sender, RoutedEventArgs e)
        {
            if (_clickDsabledCprint == true) return;

            this._clickDsabledCmbUnit = true;
            MakeUnitCombo();
            this._clickDsabledCmbUnit = false;

            SetParameters();

            this.ReDisplaySubquestionSpreadSheet();
        }

        /// <summary>
        /// Choosing the front or back side only changes which print code SetParameters passes on
        /// for the Gakushuu material.
        /// </summary>
        private void radSurface_Checked(object sender, RoutedEventArgs e)
        {
            if (_clickDsabledSurface == true) return;

            SetParameters();

            this.ReDisplaySubquestionSpreadSheet();
        }

        private void radBackSide_Checked(object sender, RoutedEventArgs e)
        {
            if (_clickDsabledBack == true) return;

            SetParameters();

            this.ReDisplaySubquestionSpreadSheet();
        }


        private void cmbUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skipped while MakeUnitCombo is replacing the items; the caller of MakeUnitCombo runs
            // SetParameters and the redraw itself.
            if (_clickDsabledCmbUnit == true) return;
            SetParameters();
            ReDisplaySubquestionSpreadSheet();
        }

        #endregion

        #region メソッド

        private void Init()
        {
            // By now the guard flags are false, so setting radClass below raises radClass_Checked
            // when the check state actually changes.
            this.txtClass.Text = this.GetFirstClassName(Model.CurrentTargetModel.Instance.Grade);
            this.radClass.IsChecked = true;

            this.radSurface.IsChecked = true;
            // For Gakushuu the WP print group is hidden and the front side is selected; materials
            // other than Gakushuu and WP keep the group visibility from the markup.
            if (_currentTargetModel.Material == Common.Materials.TYPE.Gakushuu)
            {
                this.radSurface.IsChecked = true;
                this.grdWprintSelecttion.Visibility = Visibility.Collapsed;
            }

            // WP without confirmation prints: the side group is hidden and evaluation is selected
            // with confirmation disabled; the next block is the same except that confirmation can
            // be chosen.
            if (_currentTargetModel.Material == Common.Materials.TYPE.WP && _currentTargetModel.WPKakunin == false)
            {
                this.grdWprintSelecttion.Visibility = Visibility.Visible;
                this.grdSurfaceSelecttion.Visibility = Visibility.Collapsed;
                this.radEvaluationPrint.IsChecked = true;
                this.radConfirmationPrint.IsEnabled = false;
            }

            if (_currentTargetModel.Material == Common.Materials.TYPE.WP && _currentTargetModel.WPKakunin == true)
            {
                this.grdWprintSelecttion.Visibility = Visibility.Visible;
                this.grdSurfaceSelecttion.Visibility = Visibility.Collapsed;
                this.radEvaluationPrint.IsChecked = true;
                this.radConfirmationPrint.IsEnabled = true;
            }
            // Init fills in the parameters but does not redraw on its own.
            this._clickDsabledCmbUnit = true;
            MakeUnitCombo();
            this._clickDsabledCmbUnit = false;
            SetParameters();
        }
        /// <summary>
        /// Fills cmbUnit for the current material: Gakushuu maps to GakusyuunoTassei, WP maps to
        /// WprintHyouka or WprintKakunin depending on radEvaluationPrint, and any other material
        /// stays Undefined.
        /// </summary>
        private void MakeUnitCombo()
        {
            int grade = _currentTargetModel.Grade;
            Common.Materials.TYPE material = _currentTargetModel.Material;
            DBOperation.BasicMaterial basicMaterial = DBOperation.BasicMaterial.Undefined;

            if (material == Materials.TYPE.Gakushuu)
            {
                basicMaterial = DBOperation.BasicMaterial.GakusyuunoTassei;
            }
            else if (material == Materials.TYPE.WP)
            {
                if (radEvaluationPrint.IsChecked == true)
                {
                    basicMaterial = DBOperation.BasicMaterial.WprintHyouka;
                }
                else
                {
                    basicMaterial = DBOperation.BasicMaterial.WprintKakunin;
                }
            }

            int subject = _currentTargetModel.Subject;
            string basicDataCode = string.Empty;
            // GakusyuunoTassei and WprintHyouka read BasicDataCode; every other case,
            // WprintKakunin and Undefined included, reads BasicDataCode2.
            if (basicMaterial == DBOperation.BasicMaterial.GakusyuunoTassei || basicMaterial == DBOperation.BasicMaterial.WprintHyouka)
            {
                basicDataCode = _currentTargetModel.BasicDataCode;
            }
            else
            {
                basicDataCode = _currentTargetModel.BasicDataCode2;
            }

            var list = DBOperation.GetUnitInformationForCombo(basicDataCode);
            this.cmbUnit.ItemsSource = list;
            // Items display UnitDetail and use PrintCodeSurface as the selected value;
            // SetParameters reads the whole UnitInfo from SelectedItem.
            this.cmbUnit.SelectedValuePath = "PrintCodeSurface";
            this.cmbUnit.DisplayMemberPath = "UnitDetail";
            // The first unit is selected when there are any; an empty list leaves no selection,
            // and SetParameters then sends empty unit and print codes.
            if (this.cmbUnit.Items.Count > 0)
            {
                this.cmbUnit.SelectedIndex = 0;
            }
            else
            {
                this.cmbUnit.SelectedIndex = -1;
            }
        }


        private void ReDisplaySubquestionSpreadSheet()
        {
            try
            {
                System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
                // Lets the UI process pending work, such as showing the wait cursor, before the
                // parent's redraw blocks the thread.
                DoEvents();

                // radClass decides the redraw: class mode uses the class view, otherwise the
                // parent redraws for the whole grade.
                if (this.radClass.IsChecked.Value == true)
                {
                    this._parent.ReDisplaySubquestionSpreadSheetClass();
                }
                else
                {
                    this._parent.ReDisplaySubquestionSpreadSheetClassSchool();
                }
            }
            catch (Exception ex)
            {
                SQliteDatabase.Log.Error(ex);
                Dialog.Message.Show("例外発生 " + ex.Message, Dialog.MessageType.Information);
                return;
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Joins the names with commas and then drops the trailing comma; for example ["1","2"]
        /// builds "1,2," and returns "1,2", and an empty list returns an empty string.
        /// </summary>
        private string GetClassCSV(List<string> lstClassName)
        {
            string ret = string.Empty;
            foreach (string s in lstClassName)
            {
                ret += s + ",";
            }

            if (ret.Trim() != string.Empty)
            {
                ret = ret.Substring(0, ret.Length - 1);
            }

            return ret.Trim();
        }

        /// <summary>
        /// 学年の先頭クラス名を取得
        /// </summary>
        /// <param name="grade"></param>
        /// <returns></returns>
        private string GetFirstClassName(int grade)
        {
            return DBOperation.GetFirstClassName(grade);
        }


        /// <summary>
        /// ClearAll runs first, and every field below is then set again from the controls;
        /// MaterialNo is only assigned for Gakushuu and WP materials.
        /// </summary>
        private void SetParameters()
        {
            _parent.ParameterSubquestionSpreadsheet.ClearAll();
            _parent.ParameterSubquestionSpreadsheet.TargetClass = txtClass.Text;

            // WPrint is Kakunin whenever the evaluation radio is not checked, including for non-WP
            // materials.
            _parent.ParameterSubquestionSpreadsheet.WPrint = radEvaluationPrint.IsChecked == true ? View.SubT2.ParmSubquestionSpreadsheet.WprintKind.Evaluation : View.SubT2.ParmSubquestionSpreadsheet.WprintKind.Kakunin;
            _parent.ParameterSubquestionSpreadsheet.DisplayClass = radClass.IsChecked == true ? true : false;
            _parent.ParameterSubquestionSpreadsheet.DisplayPrefectureAverage = _prefectureAverageOnOff;
            _parent.ParameterSubquestionSpreadsheet.DisplayNationwideAverage = _nationwideAverageOnOff;

            string unit = string.Empty;
            string printCodeSurface = string.Empty;
            string printCodeBackSide = string.Empty;
            bool surfaceOn = radSurface.IsChecked == true ? true : false;
            _parent.ParameterSubquestionSpreadsheet.SurfaceFlg = surfaceOn;
            //教科書、評価、確認
            if (_currentTargetModel.Material == Common.Materials.TYPE.Gakushuu)
            {
                _parent.ParameterSubquestionSpreadsheet.MaterialNo = 1;
            }
            if (_currentTargetModel.Material == Common.Materials.TYPE.WP)
            {
                if (radEvaluationPrint.IsChecked == true)
                {
                    _parent.ParameterSubquestionSpreadsheet.MaterialNo = 2;
                }
                else
                {
                    _parent.ParameterSubquestionSpreadsheet.MaterialNo = 3;
                }
            }

            if (this.cmbUnit.SelectedItem != null)
            {
                unit = ((UnitInfo)this.cmbUnit.SelectedItem).UnitDetail;
                // For MaterialNo 1, PrintCodeS carries the code of the chosen side and PrintCodeB
                // is empty; for example, with the back side checked, PrintCodeS gets the unit's
                // PrintCodeBackSide. WP materials pass both codes whatever side is chosen.
                if (_parent.ParameterSubquestionSpreadsheet.MaterialNo == 1)
                {
                    if (surfaceOn)
                    {
                        printCodeSurface = ((UnitInfo)this.cmbUnit.SelectedItem).PrintCodeSurface;
                        printCodeBackSide = string.Empty;
                    }
                    else
                    {
                        printCodeSurface = ((UnitInfo)this.cmbUnit.SelectedItem).PrintCodeBackSide;
                        printCodeBackSide = string.Empty;
                    }
                }
                else
                {
                    printCodeSurface = ((UnitInfo)this.cmbUnit.SelectedItem).PrintCodeSurface;
                    printCodeBackSide = ((UnitInfo)this.cmbUnit.SelectedItem).PrintCodeBackSide;
                }
            }

            _parent.ParameterSubquestionSpreadsheet.UnitSelection = unit;
            _parent.ParameterSubquestionSpreadsheet.PrintCodeS = printCodeSurface;
            _parent.ParameterSubquestionSpreadsheet.PrintCodeB = printCodeBackSide;
        }

        private void DoEvents()
        {
            Utility.DoEvents();
        }
        #endregion
    }
}
