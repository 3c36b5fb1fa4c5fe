/*
 * A WPF option panel for a per-subquestion input screen. It holds the class, unit, front/back
 * side, evaluation/confirmation print and cursor-direction choices. It copies them into the
 * parent's ParameterSubquestionInputH before asking the parent to read, save, cancel or redisplay.
 * Radio, combo and class changes all pass through ReDisplayQuestionData, which may ask to discard
 * unsaved input, fills the parameters and calls the parent's redisplay. The _clickDsabled* guards
 * silence handlers while controls are changed in code. The *_handle flags stop a rollback after a
 * declined redisplay from starting another redisplay.
 */
using Lorrelix.DBIO;
using Lorrelix.Dialog;
using Lorrelix.Model;
using Lorrelix.View.SubT1;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorrelix.View
{
    /// <summary>
    /// OptSubquestionInput.xaml の相互作用ロジック
    /// </summary>
    public partial class OptSubquestionInput : UserControl
    {
        /// <summary>メッセージ：単元が選択されていません。</summary>
        private const String CST_ERR_MSG_001 = "単元が選択されていません。";

        /// <summary>クラス選択FormのOKボタン押下なしは全組</summary>
        private const String CST_ALL_CLASS_STR = "全組";


        #region フィールド

        /// <summary>親となる小問別入力画面</summary>
        SubquestionInputBase _parent;

        /// <summary>現在のターゲット</summary>
        CurrentTargetModel _currentTargetModel;

        /// <summary>小問別ポップ画面の単元コンボボックス制御</summary>
        private bool _clickDsabledCmbUnit = true;

        /// <summary>小問別ポップ画面の評価用、確認用ラジオボタン制御</summary>
        private bool _clickDsabledEprint = true;
        /// <summary>
        /// Like the other _clickDsabled flags, it is true only while the constructor runs
        /// InitializeComponent, so a check state set in XAML does not reach the handler before
        /// _parent is assigned.
        /// </summary>
        private bool _clickDsabledCprint = true;

        /// <summary>小問別ポップ画面の表、裏面制御</summary>
        private bool _clickDsabledSurface = true;
        /// <summary>
        /// Cleared after InitializeComponent; from then on any programmatic change to the back
        /// radio runs radBackSide_Checked.
        /// </summary>
        private bool _clickDsabledBack = true;

        /// <summary>評価用/確認用ラジオボタン変更時の再表示可否</summary>
        private bool radEvalConf_handle = true;

        /// <summary>表/裏ラジオボタン変更時の再表示可否</summary>
        private bool radSide_handle = true;

        /// <summary>単元コンボボックス変更時の再表示可否</summary>
        private bool cmbUnit_handle = true;

        #endregion

        #region 小問別ポップ画面バインディングされたイベント
        /// <summary>
        /// Every guard is raised around InitializeComponent because XAML defaults can fire Checked
        /// or SelectionChanged while _parent is still null. The handlers would then call into
        /// _parent through ReDisplayQuestionData.
        /// </summary>
        public OptSubquestionInput(SubquestionInputBase parent)
        {
            _clickDsabledEprint = true;
            _clickDsabledCprint = true;
            _clickDsabledSurface = true;
            _clickDsabledBack = true;
            _clickDsabledCmbUnit = true;
            InitializeComponent();
            _clickDsabledEprint = false;
            _clickDsabledCprint = false;
            _clickDsabledSurface = false;
            _clickDsabledBack = false;
            _clickDsabledCmbUnit = false;
            _parent = parent;
            // The shared singleton supplies the grade, material and data codes read by
            // MakeUnitCombo, Init and the class dialog.
            _currentTargetModel = CurrentTargetModel.Instance;
        }

        /// <summary>
        /// グリッドフォーカスの移動方向を取得する。
        /// </summary>
        /// <returns>
        /// 方向種別
        ///  ParmSubquestionInputH.CursorMovingKind.VerticalMovement
        ///  ParmSubquestionInputH.CursorMovingKind.LateralMovement
        /// </returns>
        public ParmSubquestionInputH.CursorMovingKind GetGridFocusDirection()
        {
            // Only an explicit true picks vertical; unchecked or null falls to lateral. Init
            // checks radCursorDirection2, so the default result is VerticalMovement.
            if (this.radCursorDirection2.IsChecked == true)
            {
                return ParmSubquestionInputH.CursorMovingKind.VerticalMovement;
            }
            else
            {
                return ParmSubquestionInputH.CursorMovingKind.LateralMovement;
            }
        }
        #endregion

        #region クラス選択ボタン押下イベント
        /// <summary>
        ///クラス選択ボタン押下イベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void btnClassSelection_Click(object sender, RoutedEventArgs e)
        {
            // (1)選択状態生成
            String stateOfClass = String.Empty;
            // Blank or whitespace-only text is passed to the dialog as the all-classes string, so
            // the dialog opens with every class selected.
            if (txtClass.Text.Trim() == String.Empty)
            {
                stateOfClass = CST_ALL_CLASS_STR;
            }
            else
            {
                stateOfClass = txtClass.Text;
            }

            // (2)ダイアログ呼出
            ClassResult ret = ClassDlg.Show(_currentTargetModel.Grade, ClassSelectType.Multiple, stateOfClass);
            // A null or empty list is taken as nothing chosen: the class text and the display stay
            // unchanged.
            if (ret.ListClassName == null || ret.ListClassName.Count == 0)
            {
                return;
            }

            // (3)表示を入れ替えたときにエラーが有った場合クラス表示を元に戻す
            // 表示クラスを削除する前に入っていたクラスを保管しておく
            String _oldViewStr = txtClass.Text;

            // AllClass shows the fixed all-classes string; otherwise the names are joined, e.g.
            // ["1","3"] becomes "1,3".
            if (ret.AllClass == true)
            {
                // 全組なら、文字列置き換え
                txtClass.Text = CST_ALL_CLASS_STR;
            }
            else
            {
                // 組選択なら、それに応じた表示を行う
                txtClass.Text = GetClassCSV(ret.ListClassName);
            }

            // (4)クラス表示更新
            try
            {
                // The finally block resets the cursor on every path, including the early return
                // and the empty catch, which swallows any exception from the redisplay and keeps
                // the new class text.
                Mouse.OverrideCursor = Cursors.Wait;

                // (4-1)表示更新
                if (!ReDisplayQuestionData(radSurface.IsChecked.Value))
                {
                    //エラーが発生したら表示を元に戻す
                    txtClass.Text = _oldViewStr;
                    // Happens only when the user declined to discard unsaved input, so the text
                    // shows the classes still on screen.
                    return;
                }
            }
            catch
            {

            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        #endregion

        #region 読取ボタン押下イベント
        private void btnStartReading_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parameters are cleared first so no value from an earlier save or redisplay leaks
                // into the read.
                _parent.ParameterSubquestionInputH.ClearAll();

                // 取込向けパラメータクラスを作る
                _parent.ParameterSubquestionInputH.SurfaceFlg =
                    (radSurface.IsChecked == true) ? true : false;
                // The class text goes in as shown, so it may be the all-classes string rather than
                // a list.
                _parent.ParameterSubquestionInputH.TargetClass = txtClass.Text;    // クラス
                String unit = String.Empty;
                String printcode = String.Empty;

                // 一覧が選択されていない場合はエラー
                if (cmbUnit.SelectedIndex == -1) //(-1)は一番最初のIndexが""となるから
                {
                    // SelectedIndex is -1 only when MakeUnitCombo found no units. SurfaceFlg and
                    // TargetClass are already set at this point, but reading does not start.
                    Message.Show(CST_ERR_MSG_001);
                    return;
                }

                // (ユニット、PrintCode)選択された単元
                unit = ((UnitInfo)cmbUnit.SelectedItem).UnitDetail;
                // The side radio picks which of the unit's two print codes is passed on.
                if (radSurface.IsChecked.Value)
                {
                    printcode = ((UnitInfo)cmbUnit.SelectedItem).PrintCodeSurface;
                }
                else
                {
                    printcode = ((UnitInfo)cmbUnit.SelectedItem).PrintCodeBackSide;
                }

                // 取込向けパラメータクラスを作る
                _parent.ParameterSubquestionInputH.UnitSelection = unit;
                _parent.ParameterSubquestionInputH.PrintCode = printcode;

                // Control passes to the parent with the class text and true, after the parameters
                // above are complete.
                _parent.ChangeAutomaticReadingControl(txtClass.Text, true);
            }
            catch (Exception ex)
            {
                // Any failure is logged and shown with the exception text on a new line of the
                // message.
                SQliteDatabase.Log.Error(ex);
                Message.Show("読取ボタン押下処理の処理に失敗しました。\r\n" + ex.Message);
            }
        }
        #endregion

        #region 保存ボタン押下イベント
        /// <summary>
        /// 保存ボタンを押下した時の処理
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // DBには何も登録されていない場合は処理しない
            if (_parent.GetHandInputDataRowCount() <= 0)
            {
                // With no rows in the hand-input grid there is nothing to save, so no prompt is
                // shown.
                return;
            }

            // (1)保存にあたって必要なパラメータをセット
            _parent.ParameterSubquestionInputH.ClearAll();
            _parent.ParameterSubquestionInputH.SurfaceFlg =
                (radSurface.IsChecked == true) ? true : false;
            _parent.ParameterSubquestionInputH.TargetClass = txtClass.Text;       // クラス
            // The unit order is 1-based: index 0 gives 1. With no selection it would be 0, but the
            // check below then stops the save without a message.
            _parent.ParameterSubquestionInputH.UnitOrder = cmbUnit.SelectedIndex + 1;   // 単元順
            //取込向けパラメータクラスを作る
            String unit = String.Empty;
            String printcode = String.Empty;
            // 一覧が選択されていない場合はエラー
            if (cmbUnit.SelectedIndex == -1)		//(-1)は一番最初のIndexが""となるから
            {
                return;
            }
            if (radSurface.IsChecked.Value)
            {
                // Only the print code is set here; UnitSelection stays as cleared, unlike in the
                // read handler.
                printcode = ((UnitInfo)cmbUnit.SelectedItem).PrintCodeSurface;
            }
            else
            {
                printcode = ((UnitInfo)cmbUnit.SelectedItem).PrintCodeBackSide;
            }
            _parent.ParameterSubquestionInputH.PrintCode = printcode;

            // ワークシートを使う教科選択時のみワークシートの選択状態を取得
            if (CurrentTargetModel.Instance.Material == Lorrelix.Common.Materials.TYPE.WP)
            {
                // The worksheet kind is recorded only for the WP material. The confirmation radio
                // maps to Kakunin, and any other state, including unchecked, maps to Evaluation.
                if (radConfirmationPrint.IsChecked == true)
                {
                    _parent.ParameterSubquestionInputH.WPrint = ParmSubquestionInputH.WprintKind.Kakunin;
                }
                else
                {
                    _parent.ParameterSubquestionInputH.WPrint = ParmSubquestionInputH.WprintKind.Evaluation;
                }
            }
            else
            {
                // Other materials have no worksheet kind, so the parameter marks it unused.
                _parent.ParameterSubquestionInputH.WPrint = ParmSubquestionInputH.WprintKind.NoUseing;
            }
            // (2)保存前確認メッセージ
            if (Message.Show(
                "小問別入力表を保存しますか？\n観点別入力表の点数も更新されますがよろしいですか？",
                MessageType.JudgmentYesNo)
                != MessageResult.Yes)
            {
                // Any answer other than Yes aborts; the parameters set above stay in place until
                // the next ClearAll.
                return;
            }

            // (3)データ保存
            _parent.SaveSubquestionInputData(txtClass.Text);
        }
        #endregion

        #region 取り消しボタン押下イベント
        /// <summary>
        /// 取り消しボタンを押下した時の処理
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // DBには何も登録されていない場合は処理しない
            if (_parent.GetHandInputDataRowCount() <= 0)
            {
                // Same empty-grid guard as saving, so cancel is a no-op before any data is shown.
                return;
            }

            // (1)取り消し前確認メッセージ
            if (Message.Show(
                "小問別入力表の入力を取り消しますか？",
                MessageType.JudgmentYesNo)
                != MessageResult.Yes)
            {
                return;
            }

            // Calls the parent's redisplay directly, not this control's ReDisplayQuestionData.
            // This skips the unsaved-input prompt and reuses whatever parameters were last set.
            _parent.ReDisplayQuestionData(txtClass.Text);
        }
        #endregion

        #region 確認用ラジオボタンCheckedイベント
        /// <summary>
        /// 確認用ラジオボタンを押下した時の処理
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void radConfirmationPrint_Checked(object sender, RoutedEventArgs e)
        {
            // WPF raises Checked only on the newly checked button of the pair, so each radio has
            // its own handler.
            if (_clickDsabledCprint)
            {
                return;
            }

            // False only when this event comes from the rollback in the partner handler. Redisplay
            // is then skipped and the flag is re-armed below.
            if (this.radEvalConf_handle == true)
            {
                //① 単元を登録済みの値を再登録

                //現在のindex保持
                int idxTmp = this.cmbUnit.SelectedIndex;
                //単元変更時にビューを更新しないようにする。
                //（処理負荷軽減とラジオボタンの変更と単元変更のタイミング差異による通知エラー防止）
                _clickDsabledCmbUnit = true;
                // The unit list depends on the worksheet kind, so it is rebuilt with the guard
                // raised. MakeUnitCombo's own index change then triggers no redisplay.
                this.MakeUnitCombo();
                // Restoring the index also runs under the guard, so only the explicit redisplay
                // below runs.
                this.cmbUnit.SelectedIndex = idxTmp;
                //この処理するまで_clickDsabledCmbUnitはtrue。
                _clickDsabledCmbUnit = false;

                //② 表示処理
                if (!this.ReDisplayQuestionData(radSurface.IsChecked.Value))
                {
                    // Rollback when the user kept unsaved input. With the flag false, checking the
                    // evaluation radio runs radEvaluationPrint_Checked, which skips its redisplay
                    // and sets the flag back to true.
                    this.radEvalConf_handle = false;
                    this.radEvaluationPrint.IsChecked = true;
                    return;
                }
            }
            // Reached after a successful redisplay, after a skipped one, or when the guard branch
            // was not taken. It leaves the flag armed for the next real click.
            this.radEvalConf_handle = true;
            return;
        }
        #endregion

        #region 評価用ラジオボタンCheckedイベント
        /// <summary>
        /// 評価用ラジオボタンを押下した時の処理
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void radEvaluationPrint_Checked(object sender, RoutedEventArgs e)
        {
            // Mirror of radConfirmationPrint_Checked for the evaluation side; the same guard and
            // rollback flag are shared by both.
            if (_clickDsabledEprint)
            {
                return;
            }

            // A false flag means the confirmation handler just rolled back to this radio, so no
            // list rebuild or redisplay is wanted.
            if (this.radEvalConf_handle == true)
            {
                //① 単元を登録済みの値を再登録
                //現在のindex保持
                int idxTmp = this.cmbUnit.SelectedIndex;
                //単元変更時にビューを更新しないようにする。
                //（処理負荷軽減とラジオボタンの変更と単元変更のタイミング差異による通知エラー防止）
                _clickDsabledCmbUnit = true;
                // MakeUnitCombo reads radEvaluationPrint, which is now checked, so it loads the
                // evaluation worksheet units from BasicDataCode.
                this.MakeUnitCombo();
                // The previous position is reapplied to the rebuilt list while the combo guard is
                // still raised.
                this.cmbUnit.SelectedIndex = idxTmp;
                //この処理するまで_clickDsabledCmbUnitはtrue。
                _clickDsabledCmbUnit = false;

                //② 表示処理
                if (!this.ReDisplayQuestionData(radSurface.IsChecked.Value))
                {
                    // On a declined discard the confirmation radio is checked again under a
                    // lowered flag, so its handler does nothing but re-arm.
                    this.radEvalConf_handle = false;
                    this.radConfirmationPrint.IsChecked = true;
                    return;
                }
            }
            // Re-arms the shared flag after either outcome.
            this.radEvalConf_handle = true;
            return;
        }
        #endregion

        #region 表ラジオボタン押下イベント
        /// <summary>
        /// 表ラジオボタンを押下した時の処理
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void radSurface_Checked(object sender, RoutedEventArgs e)
        {
            // Set only during construction; afterwards every check of the front radio, including
            // Init's, reaches the code below.
            if (_clickDsabledSurface)
            {
                return;
            }

            if (this.radSide_handle == true)
            {
                // Passes true because the front side is the one being switched to; the print code
                // will be PrintCodeSurface.
                if (!this.ReDisplayQuestionData(true))
                {
                    // Rollback to the back radio, whose handler sees radSide_handle false and
                    // skips its redisplay.
                    this.radSide_handle = false;
                    this.radBackSide.IsChecked = true;
                    return;
                }
            }
            // Runs after success and after a rollback-triggered call, so the flag is true whenever
            // the user next clicks.
            this.radSide_handle = true;
        }
        #endregion

        #region 裏ラジオボタンチェックイベント
        /// <summary>
        /// 裏ラジオボタンを押下した時の処理
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void radBackSide_Checked(object sender, RoutedEventArgs e)
        {
            // Set only during construction, so back-side checks after that run the code below.
            if (_clickDsabledBack)
            {
                return;
            }

            if (this.radSide_handle == true)
            {
                // False selects PrintCodeBackSide in ReDisplayQuestionData.
                if (!this.ReDisplayQuestionData(false))
                {
                    // Mirror of the front-side rollback: the front handler is entered with the
                    // flag lowered and only re-arms it.
                    this.radSide_handle = false;
                    this.radSurface.IsChecked = true;
                    return;
                }
            }
            this.radSide_handle = true;
        }
        #endregion

        #region 単元コンボボックス変更イベント
        /// <summary>
        /// 単元コンボボックス変更Indexイベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void cmbUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Raised by Init and the worksheet radio handlers around MakeUnitCombo, so list
            // rebuilding does not redisplay.
            if (_clickDsabledCmbUnit)
            {
                return;
            }

            //エラー発生時はイベント発生しないように
            if (this.cmbUnit_handle == true)
            {
                // The redisplay always runs first because of short-circuit evaluation. Rollback
                // needs a failed redisplay, a previously selected item and a current selection
                // that differs from it. On a first selection nothing is removed, so a declined
                // redisplay keeps the new unit.
                if (!this.ReDisplayQuestionData(radSurface.IsChecked.Value)
                    && e.RemovedItems.Count > 0 && this.cmbUnit.SelectedItem != e.RemovedItems[0])
                {
                    // Restoring SelectedItem raises this event again; with the flag lowered that
                    // nested call skips redisplay and re-arms the flag at the end.
                    this.cmbUnit_handle = false;
                    this.cmbUnit.SelectedItem = e.RemovedItems[0];
                    return;
                }
            }
            this.cmbUnit_handle = true;
        }
        #endregion

        private void btnTransition_Click(object sender, RoutedEventArgs e)
        {
            // Moves to the spreadsheet view without checking for unsaved input here.
            _parent.GoSubquestionSpreadsheet();
        }

        #region 初期化
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント引数</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The wait cursor covers the whole Init, including any redisplays that its radio
                // changes trigger.
                Mouse.OverrideCursor = Cursors.Wait;

                // 初期化
                this.Init();
            }
            catch (Exception ex)
            {
                // The same text is logged with the exception and shown to the user.
                string message = "初期化処理で例外が発生しました。\r\n" + ex.Message;
                SQliteDatabase.Log.Error(ex, message);
                Message.Show(message);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Init()
        {
            // The panel starts on all classes, the same value the class dialog treats as all
            // selected.
            txtClass.Text = CST_ALL_CLASS_STR;

            // カーソル移動方向 「組み横移動」

            radCursorDirection2.IsChecked = true;

            //単元の形式「表面」
            radSurface.IsChecked = true;

            // 保存教科が学習の達成の場合は、評価用/確認用の選択を表示しない
            if (_currentTargetModel.Material.Equals(Lorrelix.Common.Materials.TYPE.GakusyuunoTassei))
            {
                // Hidden keeps the layout space, so the remaining controls do not move.
                grdEvalSelecttion.Visibility = Visibility.Hidden;
            }

            //保存教科がワークシートでワークシート未登録教科では項目を選択できない
            if (_currentTargetModel.Material == Lorrelix.Common.Materials.TYPE.WP && _currentTargetModel.WPKakunin == false)
            {
                // WP without the confirmation worksheet forces evaluation and locks both radios.
                // Because the guards are already cleared, a change here runs
                // radEvaluationPrint_Checked.
                grdEvalSelecttion.Visibility = Visibility.Visible;
                this.radEvaluationPrint.IsEnabled = false;
                this.radEvaluationPrint.IsChecked = true;
                this.radConfirmationPrint.IsEnabled = false;
            }
            // 保存教科がワークシートでワークシート登録教科では評価用/確認用の選択を表示する。
            if (_currentTargetModel.Material == Lorrelix.Common.Materials.TYPE.WP && _currentTargetModel.WPKakunin == true)
            {
                // WP with the confirmation worksheet enables both radios and starts on evaluation.
                // Materials other than these two keep the XAML visibility.
                grdEvalSelecttion.Visibility = Visibility.Visible;
                this.radEvaluationPrint.IsEnabled = true;
                this.radEvaluationPrint.IsChecked = true;
                this.radConfirmationPrint.IsEnabled = true;
            }

            // The guard keeps MakeUnitCombo's initial index change from starting a redisplay; Init
            // sets the parameters itself below.
            _clickDsabledCmbUnit = true;
            MakeUnitCombo();
            _clickDsabledCmbUnit = false;

            string printCode = string.Empty;
            // MakeUnitCombo leaves index 0 whenever it found any unit, so this branch means the
            // list is non-empty. The front code is used because Init checked the front radio.
            if (cmbUnit.SelectedIndex == 0)
            {
                printCode = ((UnitInfo)cmbUnit.SelectedItem).PrintCodeSurface;
                _parent.SelectedPrintCode = printCode;
                _parent.ParameterSubquestionInputH.PrintCode = _parent.SelectedPrintCode;

                // ユニット
                string unitCode = ((UnitInfo)cmbUnit.SelectedItem).UnitDetail;
                _parent.ParameterSubquestionInputH.UnitSelection = unitCode;
            }
            else
            {
                // With no units both codes are empty, which the read handler later reports as no
                // unit selected.
                _parent.SelectedPrintCode = string.Empty;
                _parent.ParameterSubquestionInputH.PrintCode = _parent.SelectedPrintCode;

                // ユニット
                string unitCode = string.Empty;
                _parent.ParameterSubquestionInputH.UnitSelection = unitCode;
            }
        }
        #endregion

        #region MakeUnitComboメソッド
        /// <summary>
        /// 単元コンボボックスを作成
        /// </summary>
        private void MakeUnitCombo()
        {
            string stuYear = _currentTargetModel.Grade.ToString();
            Lorrelix.Common.Materials.TYPE stuMaterial = _currentTargetModel.Material;

            // (1) 材料の判別
            DBOperation.BasicMaterial Material = DBOperation.BasicMaterial.Undefined;
            // Only GakusyuunoTassei and WP map to a DB material; any other material stays
            // Undefined.
            if (stuMaterial == Lorrelix.Common.Materials.TYPE.GakusyuunoTassei)
            {
                Material = DBOperation.BasicMaterial.GakusyuunoTassei;
            }
            else if (stuMaterial == Lorrelix.Common.Materials.TYPE.WP)
            {
                // 評価用確認用ラジオボタンが押されていれば↓
                if (radEvaluationPrint.IsChecked == true)
                {
                    // 評価用ワークシートの単元アイテムを取得
                    Material = DBOperation.BasicMaterial.WprintHyouka;
                }
                else
                {
                    // 確認用ワークシートの単元アイテム
                    Material = DBOperation.BasicMaterial.WprintKakunin;
                }
            }
            string Subject = _currentTargetModel.Subject.ToString();

            string BasicDataCode = String.Empty;
            // 項目未定の教科を除いて教科コードを取得
            if (Material == DBOperation.BasicMaterial.GakusyuunoTassei
                || Material == DBOperation.BasicMaterial.WprintHyouka)
            {
                // Only GakusyuunoTassei and evaluation worksheets use BasicDataCode; confirmation
                // worksheets and Undefined use BasicDataCode2.
                BasicDataCode = _currentTargetModel.BasicDataCode;
            }
            else
            {
                BasicDataCode = _currentTargetModel.BasicDataCode2;
            }

            // (2) 単元一覧の取得
            List<UnitInfo> lstUnit = DBOperation.GetUnitInformationForCombo(BasicDataCode);

            // (3) 単元コンボボックスのデータ設定
            this.cmbUnit.ItemsSource = lstUnit;
            // The selected value is the front print code and the text shown is the unit name. The
            // handlers read both codes from SelectedItem instead.
            this.cmbUnit.SelectedValuePath = "PrintCodeSurface";
            this.cmbUnit.DisplayMemberPath = "UnitDetail";

            // コンボボックスのデータがあれば最初の項目を選択
            if (this.cmbUnit.Items.Count > 0)
            {
                //選択項目を最初の項目にする
                this.cmbUnit.SelectedIndex = 0;
            }
            else
            {
                // The other handlers treat -1 as no unit chosen: reading shows an error, saving
                // returns silently, and redisplay sends empty codes.
                this.cmbUnit.SelectedIndex = -1;
            }
        }
        #endregion

        #region 表裏対応修正
        /// <summary>
        /// 取込印刷コードを表裏対応用に補正する
        /// </summary>
        /// <param name="printCode">コンボ選択項目の印刷コード</param>
        /// <param name="surface">表面ラジオボタンの状態</param>
        /// <returns>補正後の取込印刷コード</returns>
        private string CorrectPrintCode(string printCode, bool surface)
        {

            string printCodeString = string.Empty;

            // 補正処理開始
            try
            {
                string surfaceFlg = (surface == true) ? "1" : "2";
                printCodeString = printCode.Substring(0, printCode.Length - 1) + surfaceFlg;

            }
            // 共通の異常終了処理
            catch
            {
                printCodeString = String.Empty;
            }
            // 印刷コードを返す
            return printCodeString;
        }
        #endregion

        #region ReDisplayQuestionDataメソッド
        /// <summary>
        /// 再表示処理
        /// </summary>
        /// <param name="surface">表面ラジオボタンの状態</param>
        /// <returns>処理結果</returns>
        private bool ReDisplayQuestionData(bool surface)
        {
            // There is no catch, so exceptions reach the caller; the finally only restores the
            // cursor.
            try
            {
                // 未保存項目がある場合はメッセージ
                if (_parent.GetRequiredSaving())
                {
                    // Only an explicit No returns false; any other result continues and discards
                    // the unsaved input.
                    if (Message.Show(
                        "未保存の入力内容があります。\n表示項目を変更すると破棄されますがよろしいですか？",
                        MessageType.JudgmentYesNo)
                        == MessageResult.No)
                    {
                        return false;
                    }
                }
                // The wait cursor is set after the prompt so the question is not shown with a busy
                // cursor.
                Mouse.OverrideCursor = Cursors.Wait;

                // (1)保存にあたって必要なパラメータをセット
                _parent.ParameterSubquestionInputH.SurfaceFlg = (surface == true) ? true : false;
                // The class text is sent as displayed, including the all-classes string.
                _parent.ParameterSubquestionInputH.TargetClass = txtClass.Text;    // クラス

                // (2)取込向けパラメータクラスを作る
                string unit = string.Empty;
                string printcode = string.Empty;

                // 一覧が選択されている場合は取込向けパラメータクラスを作る
                if (cmbUnit.SelectedItem != null)
                {
                    //選択された単元
                    unit = ((UnitInfo)cmbUnit.SelectedItem).UnitDetail;
                    // The side comes from the argument, not the radio, because the side handlers
                    // pass the side being switched to.
                    if (surface)
                    {
                        printcode = ((UnitInfo)cmbUnit.SelectedItem).PrintCodeSurface;
                    }
                    else
                    {
                        printcode = ((UnitInfo)cmbUnit.SelectedItem).PrintCodeBackSide;
                    }
                }

                // With no unit selected, empty strings are sent, clearing any previous unit and
                // print code.
                _parent.ParameterSubquestionInputH.UnitSelection = unit;
                // The parent keeps its own copy of the print code; the parameter is set from that
                // copy so the two match.
                _parent.SelectedPrintCode = printcode;
                _parent.ParameterSubquestionInputH.PrintCode = _parent.SelectedPrintCode;

                // The parent reloads using the class text; the parameters above must be set before
                // this call.
                _parent.ReDisplayQuestionData(txtClass.Text);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
            // True means the reload ran. False is returned only when the user declined to discard
            // unsaved input.
            return true;
        }
        #endregion

        #region GetClassCSVメソッド
        /// <summary>
        /// 組選択情報を表示用文字列にして戻す
        /// </summary>
        /// <param name="lstClassName">　：　選択されたクラスリスト</param>
        /// <returns>：表示用文字列</returns>
        private string GetClassCSV(List<String> lstClassName)
        {

            // An empty list leaves this empty, and an empty string is returned.
            String result = String.Empty;

            // 選択されたクラス情報を表示用文字列に変更
            foreach (String className in lstClassName)
            {
                // Each name is followed by a comma, e.g. ["1","3"] gives "1,3,".
                result = result + className + ",";
            }
            // 最後のカンマを削除
            if (result.Trim() != String.Empty)
            {
                // Drops the single trailing comma: "1,3," becomes "1,3".
                result = result.Substring(0, result.Length - 1);
            }

            // Trimming removes outer spaces only; spaces inside names are kept.
            return result.Trim();
        }
        #endregion
    }
}
