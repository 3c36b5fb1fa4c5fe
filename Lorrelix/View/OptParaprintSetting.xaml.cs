/*
 * A user control that holds no settings of its own and hands every action to the
 * ParaprintSettingBase given to its constructor: switching the view order, resetting to defaults,
 * applying the A-B or B-C cutoff, saving and cancelling. Both value boxes share one keystroke
 * filter that only lets through input keeping the box an integer from 0 to 100. The apply buttons
 * read their box again on click and pass the number with a CUT_POINT selector. The radio handlers
 * tolerate a null parent, but the button handlers expect one to have been supplied.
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
    /// OptParaprintSetting.xaml の相互作用ロジック
    /// </summary>
    public partial class OptParaprintSetting : UserControl
    {
        /// <summary>
        /// 一律設定メニューから呼ばれるクラス
        /// </summary>
        /// <param name="parent">親</param>
        public OptParaprintSetting(ParaprintSettingBase parent, int currentMaterialIdx)
        {
            InitializeComponent();

            this._parent = parent;

            // Both boxes use the same filter, so each typed character is checked against the whole
            // value it would produce before the box accepts it.
            this.txtValueAByB.PreviewTextInput += new TextCompositionEventHandler(this.textbox_PreviewTextInput);
            this.txtValueBByC.PreviewTextInput += new TextCompositionEventHandler(this.textbox_PreviewTextInput);
        }

        // 親
        private ParaprintSettingBase _parent = null;

        // パラプリント 一律設定の最大値と最小値
        private const int MAX_UNIFORM_SET = 100;
        /// <summary>
        /// The range is inclusive: 0 and 100 are both accepted by the keystroke filter.
        /// </summary>
        private const int MIN_UNIFORM_SET = 0;

        /// <summary>
        /// ユーザーコントロールロード処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// ラジオボタン（単元）選択後処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radByUnit_Checked(object sender, RoutedEventArgs e)
        {
            // 単元順に表示する
            this._parent?.ChangeView(ParaprintSettingBase.VIEW_TYPE.UNIT);
        }

        /// <summary>
        /// ラジオボタン（年/期）選択後処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radEachSemesterAndYear_Checked(object sender, RoutedEventArgs e)
        {
            // 期順(年→期)に表示する
            this._parent?.ChangeView(ParaprintSettingBase.VIEW_TYPE.SEMESTER);
        }

        /// <summary>
        /// 元に戻すボタン処理
        /// 一律指定値、表示値は初期値に戻します
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnReturnToInitialValue_Click(object sender, RoutedEventArgs e)
        {
            this._parent.SetDefault();
        }

        /// <summary>
        /// A以上B未満を一律で設定する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAtoBAdapt_Click(object sender, RoutedEventArgs e)
        {
            // An empty box or text that is not an integer makes the click do nothing, and no
            // message is shown.
            if (!int.TryParse(this.txtValueAByB.Text, out int value))
            {
                return;
            }
            // The number goes to the parent unchanged; the 0 to 100 bound is checked only while
            // typing.
            this._parent.SetCuttingPoint(ParaprintSettingBase.CUT_POINT.A_B, value);
        }

        /// <summary>
        /// B以上C未満を一律で設定する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBtoCAdapt_Click(object sender, RoutedEventArgs e)
        {
            if (!int.TryParse(this.txtValueBByC.Text, out int value))
            {
                return;
            }
            this._parent.SetCuttingPoint(ParaprintSettingBase.CUT_POINT.B_C, value);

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


        private void textbox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Converting only the typed text rejects anything that is not a number. For
                // example, "a" throws FormatException, and the catch below discards the character.
                Convert.ToInt32(e.Text);

                TextBox tb = (TextBox)e.OriginalSource;
                string strInputText;

                // When the box is empty or all of its text is selected, the typed text replaces
                // everything, so the candidate value is just the new input.
                if (tb.SelectedText.Equals(tb.Text))
                {
                    strInputText = e.Text;
                }
                else
                {
                    // Otherwise the input is inserted at the caret. For example, with "10" and the
                    // caret at the end, typing "0" gives "100", which is accepted, and typing one
                    // more "0" gives "1000", which is rejected.
                    strInputText = tb.Text.Insert(tb.SelectionStart, e.Text);
                }

                int result = Convert.ToInt32(strInputText);
                // The range checks throw so that out-of-range values reach the same catch as
                // unparsable ones.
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
                // Marking the event handled stops the character from reaching the TextBox, so its
                // text stays as it was.
                e.Handled = true;
            }
        }
    }
}
