/*
 * A WPF option bar for the viewpoint input table. It gathers the target classes, the on/off state
 * of the confirmation-seal column and the aggregation period, and SetParameters writes them into
 * the parent's ParameterViewpointInput. After that, ReDisplayViewPointInputData asks the parent to
 * rebuild the table, which is why SetParameters is always called first. Saving, cancelling, Excel
 * output and navigation belong to the parent ViewpointInputBase; this control only asks the user
 * to confirm and then forwards the call. The _disableCalculation flag blocks redisplays while Init
 * fills the period combo.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FontAwesome.WPF;
using SQliteDatabase;
using Lorrelix.Dialog;
using Lorrelix.Common;
using Lorrelix.Model;

namespace Lorrelix.View
{
    /// <summary>
    /// 観点別入力画面のユーザーコントロール
    /// </summary>
    public partial class OptViewpointInput : UserControl
    {
        /// <summary>
        /// 親の観点別入力表
        /// </summary>
        private ViewpointInputBase _parent;

        /// <summary>
        /// 対象データのモデル
        /// </summary>
        private CurrentTargetModel _currentTargetModel;

        ///--------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        ///--------------------------------------------
        public OptViewpointInput(ViewpointInputBase parent)
        {
            InitializeComponent();
            // Every button handler and SetParameters reach the parent through this field, so the
            // control has no effect of its own beyond it.
            this._parent = parent;
            // This is the shared singleton, and its Material value picks the Init branch and the
            // redisplay variant.
            this._currentTargetModel = CurrentTargetModel.Instance;
        }

        ///----------------------------------------------------
        /// <summary>
        /// 学級選択ボタンが押下した時の処理
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        ///----------------------------------------------------
        private void btnClassSelection_Click(object sender, RoutedEventArgs e)
        {
            ///▼-------- 入力チェック　ここから --------▼
            string tmp_currentClass;
            // A blank or whitespace-only class box is treated as all classes, and the dialog gets
            // the all-classes marker as its current selection.
            if (this.txtClass.Text.Trim() == string.Empty)
            {
                tmp_currentClass = ClassDlg.CST_ALL_CLASS_STR;
            }
            else
            {
                tmp_currentClass = this.txtClass.Text;
            }

            //学級選択ダイアログ
            ClassResult tmp_class = ClassDlg.Show(CurrentTargetModel.Instance.Grade, ClassSelectType.Multiple, tmp_currentClass);
            // If the dialog returns no class names, the early return leaves the text box and the
            // table unchanged.
            if (tmp_class.ListClassName == null || tmp_class.ListClassName.Count == 0)
            {
                return;
            }
            else if (tmp_class.AllClass)
            {
                // For an all-classes result the marker string is stored instead of a list of every
                // class name, matching the default that Init sets.
                this.txtClass.Text = ClassDlg.CST_ALL_CLASS_STR;
            }
            else
            {
                // Otherwise the chosen names are stored as comma-separated text, which
                // SetParameters passes on as TargetClass.
                this.txtClass.Text = tmp_class.GetClassCSV();
            }
            ///▲-------- 入力チェック　ここまで --------▲

            try
            {
                ///▼-------- 観点別入力表再表示 --------▼
                this.SetParameters();
                // The parameters are rebuilt from the controls first, so the redisplay uses the
                // newly chosen classes.
                this.ReDisplayViewPointInputData();
                ///▲-------- 観点別入力表再表示 --------▲
            }
            catch { }
        }

        /// <summary>
        /// 保存ボタン押下時の処理
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Only an explicit Yes goes on to the parent's save; any other answer returns without
            // doing anything.
            if (Message.Show("観点別入力表を保存しますか？", MessageType.JudgmentYesNo) != MessageResult.Yes)
            {
                return;
            }

            this._parent.Save();
        }

        /// <summary>
        /// 入力取消ボタン押下時の処理
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Only an explicit Yes lets the parent discard the input; any other answer leaves it
            // as is.
            if (Message.Show("観点別入力表の入力を取り消しますか？", MessageType.JudgmentYesNo) != MessageResult.Yes)
            {
                return;
            }

            this._parent.Cancel();
        }

        ///----------------------------------------------------
        /// <summary>
        /// 画面の初期化処理
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        ///----------------------------------------------------
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The wait cursor covers the whole of Init, and the finally block restores the
                // default cursor even when Init throws.
                Mouse.OverrideCursor = Cursors.Wait;

                this.Init();
            }
            catch (System.Exception ex)
            {
                Log.Error(ex, "初期化処理で例外が発生しました。");
                // The failure is logged and shown rather than rethrown, so the control stays
                // loaded in whatever state Init reached.
                Message.Show("初期化処理で例外が発生しました。" + "\r\n" + ex.Message, MessageType.Information);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// 確認印欄の出力のOn/Off切り替え
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void stpKakuninPrint_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The icon and label show the state after the toggle: a true flag switches the display
            // to OFF, and the flag is inverted afterwards.
            if (this.kakuninPrintDisplayOnOff == true)
            {
                this.imageToggle.Icon = FontAwesomeIcon.ToggleOff;
                this.lblKakuninPrintState.Content = "OFF";
            }
            else
            {
                this.imageToggle.Icon = FontAwesomeIcon.ToggleOn;
                this.lblKakuninPrintState.Content = "ON";

            }
            this.kakuninPrintDisplayOnOff = !this.kakuninPrintDisplayOnOff;
            // When Init disables stpKakuninPrint, the panel receives no mouse input, so the toggle
            // stays fixed for those materials.
            this.SetParameters();
            this.ReDisplayViewPointInputData();
        }

        /// <summary>
        /// 集計期間の変更
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void cmbUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex in MakePeriodCombo raises this event during Init; the flag
            // drops that call, so no redisplay runs before loading finishes.
            if (this._disableCalculation == true)
            {
                return;
            }
            this.SetParameters();
            this.ReDisplayViewPointInputData();
        }

        /// <summary>
        /// Starts true, so the confirmation-seal column is shown unless Init turns it off for WP
        /// material.
        /// </summary>
        private bool kakuninPrintDisplayOnOff = true;
        /// <summary>
        /// Starts true, so selection events raised before Init completes are ignored.
        /// </summary>
        private bool _disableCalculation = true;
        private void Init()
        {
            this._disableCalculation = true;
            // Every load begins with the all-classes marker, whatever was entered before.
            this.txtClass.Text = ClassDlg.CST_ALL_CLASS_STR;

            ///▼-------- 集計期間の設定 --------▼
            this.MakePeriodCombo();

            ///▼-------- 確認印の入力状況の表示 --------▼
            if (this._currentTargetModel.Material == Materials.TYPE.G)
            {
                // For material G the toggle is locked and the flag keeps its current value.
                this.stpKakuninPrint.IsEnabled = false;
            }
            else if (this._currentTargetModel.Material == Materials.TYPE.WP &&
                     this._currentTargetModel.WPKakunin == false)
            {
                // For WP without WPKakunin the column is forced off and the toggle is locked, so
                // the user cannot switch it back on.
                this.kakuninPrintDisplayOnOff = false;
                this.imageToggle.Icon = FontAwesomeIcon.ToggleOff;
                this.lblKakuninPrintState.Content = "OFF";
                this.stpKakuninPrint.IsEnabled = false;
            }

            // The parent's parameters are filled with the initial class, toggle and period, with
            // no redisplay here.
            this.SetParameters();
            // Only once the parameters are set can later period changes trigger a recalculation.
            this._disableCalculation = false;
        }

        /// <summary>
        /// 集計期間の設定
        /// </summary>
        private void MakePeriodCombo()
        {
            // Four fixed entries are built: whole year first, then terms one to three. Name is
            // shown in the combo and Kind is the selected value.
            List<SemesterPeriod> periodList = new List<SemesterPeriod>();
            SemesterPeriod period = new SemesterPeriod();
            period.Kind = SemesterPeriod.SemesterType.All;
            period.Name = "年間";
            periodList.Add(period);

            period = new SemesterPeriod();
            period.Kind = SemesterPeriod.SemesterType.First;
            period.Name = "１学期";
            periodList.Add(period);

            period = new SemesterPeriod();
            period.Kind = SemesterPeriod.SemesterType.Second;
            period.Name = "２学期";
            periodList.Add(period);

            period = new SemesterPeriod();
            period.Kind = SemesterPeriod.SemesterType.Third;
            period.Name = "３学期";
            periodList.Add(period);

            this.cmbUnit.ItemsSource = periodList;
            this.cmbUnit.DisplayMemberPath = "Name";
            this.cmbUnit.SelectedValuePath = "Kind";

            ///▼-------- 1番目の集計期間を選択状態にする --------▼
            if (this.cmbUnit.Items.Count > 0)
            {
                // Index 0 picks the whole-year entry; this selection change is the one the
                // _disableCalculation flag absorbs.
                this.cmbUnit.SelectedIndex = 0;
            }
            else
            {
                this.cmbUnit.SelectedIndex = -1;
            }
            ///▲-------- 1番目の集計期間を選択状態にする --------▲
        }

        /// <summary>
        /// 観点別学習状況評価入力に使うパラメータ情報の作成
        /// </summary>
        private void SetParameters()
        {
            ///▼-------- 観点別学習状況評価入力クラスに値をセット --------▼
            this._parent.ParameterViewpointInput.ClearAll();
            // ClearAll runs first, so no value from the previous call carries over before the
            // three fields are set.
            this._parent.ParameterViewpointInput.TargetClass = this.txtClass.Text;
            this._parent.ParameterViewpointInput.DisplayKakuninPrint = this.kakuninPrintDisplayOnOff;

            // With no selection, the whole year is used as the semester.
            if (this.cmbUnit.SelectedIndex == -1)
            {
                this._parent.ParameterViewpointInput.SelectedSemester = SemesterPeriod.SemesterType.All;
            }
            else
            {
                // The cast relies on ItemsSource holding SemesterPeriod objects, as
                // MakePeriodCombo sets it.
                SemesterPeriod selectItem = (SemesterPeriod)this.cmbUnit.SelectedItem;
                this._parent.ParameterViewpointInput.SelectedSemester = selectItem.Kind;
            }
        }

        /// <summary>
        /// 観点別学習状況評価入力情報の再表示
        /// </summary>
        private void ReDisplayViewPointInputData()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // Pending UI work is pumped so the wait cursor actually appears before the
                // possibly long redisplay.
                this.DoEvents();

                // Material G uses the parent's G redisplay; every other material, WP included,
                // uses the W redisplay.
                if (this._currentTargetModel.Material == Materials.TYPE.G)
                {
                    this._parent.ReDisplayViewPointInputDataG();
                }
                else
                {
                    this._parent.ReDisplayViewPointInputDataW();
                }

            }
            catch (System.Exception ex)
            {
                Log.Error(ex);
                // Errors are logged and shown but not rethrown, and the finally block always
                // clears the wait cursor.
                Message.Show("例外が発生しました。" + "\r\n" + ex.Message, MessageType.Information);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// WaitCursorの表示状態。
        /// </summary>
        private void DoEvents()
        {
            //ダイアログのCloseボタンのクリック処理中でMouse.OverrideCursorにWaitCursorをいれても、
            //ダイアログの処理が終わってしまっており、画面に反映されないので
            //その辺を回避するために本プログラムの一部で呼んでます。

            Utility.DoEvents();
        }

        /// <summary>画面切替ボタン押下時の処理</summary>
        private void btnTransition_Click(object sender, RoutedEventArgs e)
        {
            // Goes through the parent's main window to the spreadsheet view, with no confirmation
            // or save beforehand.
            this._parent.GetMainWindow().GoViewpointSpreadsheet();
        }

        /// <summary>
        /// Excelフォーマットのコピーボタン押下時の処理
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void btnExcelFormatCopy_Click(object sender, RoutedEventArgs e)
        {
            // The Excel output is left entirely to the parent, without asking the user for
            // confirmation.
            this._parent.CreateExcelOutput();
        }
    }
}
