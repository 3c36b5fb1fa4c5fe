/*
 * Keeps a three-way choice between no selection, the 教材準拠 button and the W-Print button, and
 * colours the two buttons to show it. Each click handler reads the stored state and, if the
 * transition is allowed, calls ChangeButtonState. ChangeButtonState swaps the button backgrounds,
 * turns chkWithKakuninPrint on or off, and then records the new state. The Loaded handler puts
 * everything back to no selection and disables btnReset; it is enabled again after the first
 * selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lorrelix.View
{
    /// <summary>
    /// 教材準拠教材の選択を行うユーザーコントロールです。
    /// </summary>
    public partial class TeachingMaterialComplianceMaterialSelection : UserControl
    {
        /// <summary>
        /// Assigned once in the constructor from its argument.
        /// </summary>
        TeachingMaterialComplianceBase _parent;

        /// <summary>教材準拠ボタンの現在の選択状態を保持する変数(0:未選択,1:教材準拠選択,2:W-Print)</summary>
        private int _btnSelectedState;

        /// <summary>
        /// Used for the background of a button that is not chosen; _selectedColor (SkyBlue) marks
        /// the chosen one.
        /// </summary>
        private readonly Color _unSelectedColor = Colors.White;

        private readonly Color _selectedColor = Colors.SkyBlue;

        /// <summary>
        /// Each button has its own selected brush and unselected brush, all built in the
        /// constructor, so ChangeButtonState only swaps Background between ready-made brush
        /// objects.
        /// </summary>
        SolidColorBrush _brushGakusyuunoTassei;
        SolidColorBrush _brushWprint;
        SolidColorBrush _brushUnSelectedGakusyuu;
        SolidColorBrush _brushUnSelectedWprint;

        public TeachingMaterialComplianceMaterialSelection(TeachingMaterialComplianceBase parent)
        {
            // InitializeComponent runs before anything else so that the controls named in XAML
            // exist before any handler touches them.
            InitializeComponent();

            this._parent = parent;

            _brushGakusyuunoTassei = new SolidColorBrush(_selectedColor);
            _brushWprint = new SolidColorBrush(_selectedColor);

            _brushUnSelectedGakusyuu = new SolidColorBrush(_unSelectedColor);
            _brushUnSelectedWprint = new SolidColorBrush(_unSelectedColor);
        }

        /// <summary>
        /// ロード時のイベントハンドラです。
        /// 未選択状態に初期化します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The state is reset on every load, so the control shows no selection and a disabled
            // reset button even if it is loaded again later.
            SelectionState current = SelectionState.UnSeleted;
            _btnSelectedState = (int)current;
            btnReset.IsEnabled = false;
            ChangeButtonState(current);
        }


        /// <summary>
        /// "教材準拠"のクリックハンドラ
        /// 教材準拠が未選択なら教材準拠を選択し
        /// "W-Print対応"が選択されていたら"教材準拠"を選択する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnGakusyuuNoTassei_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the unselected and W-Print states switch to 教材準拠; a second click while 教材準拠
                // is already chosen matches no branch and changes nothing.
                if (this._btnSelectedState == (int)SelectionState.UnSeleted)//未選択なら教材準拠を選択
                {
                    SelectionState current = SelectionState.GakusyuuNoTassei;
                    ChangeButtonState(current);
                    this.btnReset.IsEnabled = true;
                }
                else if ((this._btnSelectedState == (int)SelectionState.Wprint))//"W-Print対応"が選択されていたら"教材準拠"を選択する
                {
                    SelectionState current = SelectionState.GakusyuuNoTassei;
                    ChangeButtonState(current);

                    this.btnReset.IsEnabled = true;
                }

            }
            catch
            {

            }

        }
        /// <summary>
        /// W-Printが押されてたときのイベント
        /// W-Printが未選択なら選択し
        /// 教材準拠が選択されてたら"W-Print対応"を選択する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnWprint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Like the 教材準拠 handler, a repeated click while W-Print is already chosen falls
                // through both branches and leaves the state as it is.
                if (this._btnSelectedState == (int)SelectionState.UnSeleted) //未選択だったら
                {
                    SelectionState current = SelectionState.Wprint;
                    ChangeButtonState(current);
                    this.btnReset.IsEnabled = true;
                }
                else if ((this._btnSelectedState == (int)SelectionState.GakusyuuNoTassei))
                {
                    SelectionState current = SelectionState.Wprint;
                    ChangeButtonState(current);
                    this.btnReset.IsEnabled = true;
                }

            }
            catch
            {
            }
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// ボタンの状態を変更する
        /// </summary>
        /// <param name="state">変更する対象</param>
        private void ChangeButtonState(SelectionState state)
        {

            // chkWithKakuninPrint is enabled only in the W-Print state; for example, moving from
            // W-Print to 教材準拠 disables it again.
            if ((state == SelectionState.GakusyuuNoTassei))//教材準拠だったら
            {

                btnGakusyuuNoTassei.Background = _brushGakusyuunoTassei;
                btnWprint.Background = _brushUnSelectedWprint;
                this.chkWithKakuninPrint.IsEnabled = false;
            }
            else if ((state == SelectionState.Wprint))//W-Printたったら
            {
                btnWprint.Background = _brushWprint;
                btnGakusyuuNoTassei.Background = _brushUnSelectedGakusyuu;
                this.chkWithKakuninPrint.IsEnabled = true;
            }
            else if ((state == SelectionState.UnSeleted))//未選択だったら
            {
                btnWprint.Background = _brushUnSelectedWprint;
                btnGakusyuuNoTassei.Background = _brushUnSelectedGakusyuu;
                this.chkWithKakuninPrint.IsEnabled = false;

            }
            else//どっちでもなかったら
            {
                // An undefined value, such as a cast integer 3, returns before _btnSelectedState
                // is written, so both the stored state and the button colours stay as they were.
                return;
            }

            //状態の切り替え
            this._btnSelectedState = (int)state;
        }

        /// <summary>
        /// 現在の選択状態
        /// </summary>
        private enum SelectionState
        {
            /// <summary>
            /// These numbers are what _btnSelectedState holds, which is why the handlers compare
            /// against casts of these members.
            /// </summary>
            UnSeleted = 0,
            GakusyuuNoTassei = 1,
            Wprint = 2
        }
    }
}
