/*
 * Hosts a settings screen built from one option panel and one operation panel, each created with a
 * reference back to this host. Both panels are added to their grids only when the control loads.
 * Change checks, reloads and saves are passed on to the operation panel.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// SoftwareSettingsBase.xaml の相互作用ロジック
    /// </summary>
    public partial class SoftwareSettingsBase : UserControl
    {
        /// <summary>
        /// Index 0 holds the operation panel; the public methods cast it to SoftwareSettings1, so
        /// any other type there throws on cast.
        /// </summary>
        UserControl[] _uc;
        UserControl[] _ucOption;
        MainWindow _mw;

        /// <summary>
        /// MainWindow 取得
        /// </summary>
        public MainWindow GetMainwindow()
        {
            return _mw;
        }

        /// <summary>
        /// 変更があるかチェック
        /// </summary>
        public bool IsSettingChanged()
        {
            return ((SoftwareSettings1)_uc[0]).IsSettingChanged();
        }

        /// <summary>
        /// 設定リロード
        /// </summary>
        public void ReloadSeeting()
        {
            ((SoftwareSettings1)_uc[0]).Init();
        }

        /// <summary>
        /// 設定保存
        /// </summary>
        public void SaveSetting()
        {
            ((SoftwareSettings1)_uc[0]).SaveSetting();
        }
        public SoftwareSettingsBase(MainWindow mw)
        {
            InitializeComponent();
            _ucOption = new UserControl[1];
            _ucOption[0] = new OptSoftwareSettings(this);
            _uc = new UserControl[1];
            _uc[0] = new SoftwareSettings1(this);
            // The main window is stored after the panels are built, so a panel calling
            // GetMainwindow from its constructor would get null.
            _mw = mw;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The panels join the visual tree here on Loaded, not in the constructor.
            grdInputOption.Children.Add(_ucOption[0]);
            grdInputOperation.Children.Add(_uc[0]);
            _ucOption[0].Visibility = Visibility.Visible;
            _uc[0].Visibility = Visibility.Visible;
        }
    }
}
