/*
 * Hosts one option control and one material list control, created in the constructor and placed
 * into two grids on Loaded. UpdateData and CopyExcel are passed on to the list control. The
 * control also subscribes to the main window's ViewMoving event.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// EvaluationMaterialListBase.xaml の相互作用ロジック
    /// </summary>
    public partial class EvaluationMaterialListBase : UserControl
    {
        /// <summary>
        /// Each array holds one control, and slot 0 is cast back to its concrete type wherever it
        /// is used.
        /// </summary>
        private UserControl[] _uc;
        private UserControl[] _ucOption;
        private MainWindow _mw;

        public EvaluationMaterialListBase(MainWindow mw)
        {
            InitializeComponent();

            _ucOption = new UserControl[1];
            _ucOption[0] = new OptEvaluationMaterialList(this);

            _uc = new UserControl[1];
            _uc[0] = new EvaluationMaterialList(this);

            _mw = mw;
            _mw.ViewMoving += Parent_ViewMoving;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            grdInputOption.Children.Add(_ucOption[0]);
            grdInputOperation.Children.Add(_uc[0]);
            _uc[0].Visibility = Visibility.Visible;
            // Both controls are shown and placed in the visual tree before the option control's
            // UpdateData runs.
            _ucOption[0].Visibility = Visibility.Visible;
            ((OptEvaluationMaterialList)_ucOption[0]).UpdateData();
        }

        public void UpdateData(int clss, int semester, bool isUnit)
        {
            // _uc is assigned in the constructor, so after construction this call always reaches
            // the list control.
            if (_uc != null)
                ((EvaluationMaterialList)_uc[0]).UpdateData(clss, semester, isUnit);
        }

        /// <summary>
        /// 表示中の一覧をエクセル整形コピーする
        /// </summary>
        public void CopyExcel()
        {
            ((EvaluationMaterialList)_uc[0]).MaterialListView.CopyExcel();
        }

        /// <summary>
        /// Subscribed in the constructor; returns at once while this control is Hidden.
        /// </summary>
        private void Parent_ViewMoving(object sender, MainWindow.MoveViewEventArgs e)
        {
            if (this.Visibility == Visibility.Hidden)
            {
                return;
            }
        }
    }
}
