/*
 * Container that places one option control and one input control into its two grids on load and
 * passes Update, Save and Cancel through to the input control. It also subscribes to the main
 * window's ViewMoving event, so navigation is refused while this view is visible and the input
 * control still has unsaved changes.
 */
using Lorrelix.Model;
using Lorrelix.View.SubT1.UserItemView;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// UserSpecificInputBase.xaml の相互作用ロジック
    /// </summary>
    public partial class UserSpecificInputBase : UserControl
    {
        private UserControl[] _uc = null;
        private UserControl[] _ucOption = null;
        private MainWindow _mw = null;
        public UserSpecificInputBase(MainWindow mw)
        {
            InitializeComponent();
            // Each array holds exactly one control. The methods below use index 0 and cast it back
            // to its concrete type.
            this._ucOption = new UserControl[1]
            {
                new OptUserSpecificInput(this),
            };
            this._uc = new UserControl[1]
            {
                new UserSpecificInput(this),
            };
            this._mw = mw;
            _mw.ViewMoving += Parent_ViewMoving;
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.grdInputOption.Children.Add(this._ucOption[0]);
            this.grdInputOperation.Children.Add(this._uc[0]);
            this._uc[0].Visibility = Visibility.Visible;
            this._ucOption[0].Visibility = Visibility.Visible;
        }
        public MainWindow GetMainWindow()
        {
            return this._mw;
        }
        public void Update(int semester, int[] classes)
        {
            if (this._uc != null)
            {
                ((UserSpecificInput)_uc[0]).Update(semester, classes);
            }
        }
        public void Save()
        {
            // A false return from the input control is reported with a generic failure message,
            // and nothing is thrown to the caller.
            if (!((UserSpecificInput)_uc[0]).Save())
            {
                Dialog.Message.Show("保存に失敗しました。", Dialog.MessageType.Information);
            }
        }
        public void Cancel()
        {
            ((UserSpecificInput)_uc[0]).Cancel();
        }
        private void Parent_ViewMoving(object sender, MainWindow.MoveViewEventArgs e)
        {
            // Only a visible instance vetoes navigation, so a hidden one with pending edits does
            // not block moves made elsewhere.
            if (this.Visibility == Visibility.Visible)
            {
                if (((UserSpecificInput)_uc[0]).GetRequiedSaving())
                {
                    // 保存されていない場合は、遷移できない
                    e.MovePermit = false;
                }
            }
        }
    }
}
