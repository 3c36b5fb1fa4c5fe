/*
 * A user control that hands view switching, resetting, cutoff application, saving, cancelling, row
 * add and remove, and moving to the evaluation setting screen to the UserItemSettingBase given to
 * its constructor. The add and remove row buttons are enabled only while the unit-order radio
 * button is checked. That state is set on load and again each time either radio button is checked.
 * The two value boxes accept only keystrokes that keep them an integer from 0 to 100. On apply,
 * text that does not parse is logged, and the user gets a message instead of a change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lorrelix.Dialog;
using SQliteDatabase;

namespace Lorrelix.View
{
    /// <summary>
    /// OptUserItemSetting.xaml の相互作用ロジック
    /// </summary>
    public partial class OptUserItemSetting : UserControl
    {
        /// <summary>
        /// 一律設定メニューから呼ばれるクラス
        /// </summary>
        /// <param name="parent">親</param>
        public OptUserItemSetting(UserItemSettingBase parent)
        {
            InitializeComponent();

            this._parent = parent;

            this.txtValueAByB.PreviewTextInput += new TextCompositionEventHandler(this.textbox_PreviewTextInput);
            this.txtValueBByC.PreviewTextInput += new TextCompositionEventHandler(this.textbox_PreviewTextInput);
        }

        /// <summary>
        /// ユーザーコントロールロード処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate state counts as unchecked and the
            // row buttons are disabled.
            if (this.radByItem.IsChecked == true)
            {
                this.AddRemoveButtonEnable(true);
            }
            else
            {
                this.AddRemoveButtonEnable(false);
            }
        }

        /// <summary>
        /// 戻す（表示に戻す）ボタン処理
        /// 一律指定値、表示値は初期値表示にて表示直前までの指定内容に戻します
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnReturnToInitialValue_Click(object sender, RoutedEventArgs e)
        {
            // The parent restores the displayed and uniform values.
            this._parent.SetDefault();
        }

        /// <summary>
        /// ラジオボタン（単元）選択後処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radByItem_Checked(object sender, RoutedEventArgs e)
        {
            // 単元順に表示する
            this._parent?.ChangeView(UserItemSettingBase.VIEW_TYPE.UNIT);
            // Row editing is allowed only in unit order; the semester handler below disables it
            // again.
            this.AddRemoveButtonEnable(true);
        }

        /// <summary>
        /// ラジオボタン（年/期）選択後処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radEachSemesterAndYear_Checked(object sender, RoutedEventArgs e)
        {
            // 期順(年→期)に表示する
            this._parent.ChangeView(UserItemSettingBase.VIEW_TYPE.SEMESTER);
            // The row buttons are disabled because rows can be added or removed only in unit
            // order.
            this.AddRemoveButtonEnable(false);
        }

        /// <summary>
        /// A以上B未満を一律で設定する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAtoBAdapt_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Empty or non-integer text makes int.Parse throw FormatException, which the catch
                // below handles, so the parent is not called.
                this._parent.SetCuttingPoint(UserItemSettingBase.CUT_POINT.A_B, int.Parse(this.txtValueAByB.Text));
            }
            catch (FormatException ex)
            {
                // The failure is logged as a warning, and the user is told to enter half-width
                // digits.
                SQliteDatabase.Log.Warn(ex);
                Message.Show(this.MSG_ERR_UNIFORM_SET_INVALID_INPUT, MessageType.Information);
            }
        }

        /// <summary>
        /// B以上C未満を一律で設定する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBtoCAdapt_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This works the same way as the A-B handler, but reads the B-C box and passes
                // CUT_POINT.B_C.
                this._parent.SetCuttingPoint(UserItemSettingBase.CUT_POINT.B_C, int.Parse(this.txtValueBByC.Text));
            }
            catch (FormatException ex)
            {
                SQliteDatabase.Log.Warn(ex);
                Message.Show(this.MSG_ERR_UNIFORM_SET_INVALID_INPUT, MessageType.Information);
            }
        }

        /// <summary>
        /// 保存処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            this._parent.Save();
        }

        /// <summary>
        /// 取消処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this._parent.Cancel();
        }

        /// <summary>
        /// 行の追加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddRow_Click(object sender, RoutedEventArgs e)
        {
            // The parent decides where the row goes; this button is enabled only in unit order.
            this._parent.AddUnitItem();
        }

        /// <summary>
        /// 行の削除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRemoveRow_Click(object sender, RoutedEventArgs e)
        {
            // The parent decides which row is removed; this button is enabled only in unit order.
            this._parent.RemoveUnitItem();
        }

        /// <summary>
        /// This is the same keystroke filter as in the paraprint control. It rejects any character
        /// whose resulting text is not an integer from 0 to 100.
        /// </summary>
        private void textbox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                Convert.ToInt32(e.Text);

                TextBox tb = (TextBox)e.OriginalSource;
                string strInputText;

                // An empty box also matches here, because both strings are "", so the first digit
                // typed becomes the whole candidate.
                if (tb.SelectedText.Equals(tb.Text))
                {
                    strInputText = e.Text;
                }
                else
                {
                    // The input is inserted at the caret, and any partly selected text stays in
                    // the candidate. For example, "5" followed by "0" gives "50", which is
                    // accepted.
                    strInputText = tb.Text.Insert(tb.SelectionStart, e.Text);
                }

                int result = Convert.ToInt32(strInputText);
                if (result < MIN_UNIFORM_SET)
                {
                    throw new Exception();
                }
                if (result > MAX_UNIFORM_SET)
                {
                    throw new Exception();
                }
            }
            catch
            {
                // Handling the event drops the character, so the box keeps its previous text.
                e.Handled = true;
            }
        }

        /// <summary>
        /// 評価設定の採点スキル画面へ遷移する
        /// </summary>
        /// <param name="sender">送信元オブジェクト</param>
        /// <param name="e">イベント</param>
        private void btnTransfer_Click(object sender, RoutedEventArgs e)
        {
            // The shared singleton index is set before the parent navigates, so the value is
            // already in place when the evaluation setting screen is opened.
            DisplayControlInfo.GetInstance().EvaluationSettingIndex = 0;             // 単元表示で設定
            this._parent.GoEvaluationSetting();

        }

        // 一律設定の最大値
        private const int MAX_UNIFORM_SET = 100;
        // 一律設定の最小値
        private const int MIN_UNIFORM_SET = 0;
        // 不正な一律値を入力した場合のエラーメッセージ
        private readonly string MSG_ERR_UNIFORM_SET_INVALID_INPUT
            = "一律指定の入力値が不正です。\n半角数値を入力してください。";

        // 親
        private UserItemSettingBase _parent = null;

        /// <summary>
        /// 追加、削除ボタンの活性を切り替える
        /// </summary>
        /// <param name="flag">引数指定フラグ</param>
        private void AddRemoveButtonEnable(bool flag)
        {
            // Checked handlers can run during InitializeComponent, before later named elements are
            // connected, so these fields may still be null.
            if (this.btnAddRow != null)
            {
                this.btnAddRow.IsEnabled = flag;
            }
            if (this.btnRemoveRow != null)
            {
                this.btnRemoveRow.IsEnabled = flag;
            }
        }
    }
}
