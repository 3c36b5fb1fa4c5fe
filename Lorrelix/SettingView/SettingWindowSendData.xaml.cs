/*
 * A wizard page for the send-data option and the school's prefecture. It shares the model with its
 * parent window. On becoming visible, it loads the radio buttons and the combo index from the
 * model. Before either navigation button hands control to the parent, SaveSendData writes the
 * flag, the index and the name back.
 */
using System.Windows;
using System.Windows.Controls;

using Lorrelix.Common;
using Lorrelix.Model;

namespace Lorrelix.SettingView
{
    /// <summary>
    /// SettingWindowSendData.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingWindowSendData : UserControl
    {
        private InitialSettingWindow _parent;

        private Model.InitSetupModel Model;

        public SettingWindowSendData(InitialSettingWindow parent, ref InitSetupModel initSetupModel)
        {
            this.Model = initSetupModel;

            InitializeComponent();
            this._parent = parent;

            // 所在地の番号は Const.PREF_NAME の添字
            this.cmbPrefecture.ItemsSource = Const.PREF_NAME;
            // Index 0 is the default until the model supplies a stored number on visibility.
            this.cmbPrefecture.SelectedIndex = 0;
        }

        private void btnForward_Click(object sender, RoutedEventArgs e)
        {
            this.SaveSendData();

            this._parent.TransitPrev(this.GetType().Name);
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            this.SaveSendData();

            this._parent.TransitNext(this.GetType().Name);
        }

        private void SaveSendData()
        {
            // IsChecked is a nullable bool, so comparing it with true turns an indeterminate state
            // into false.
            this.Model.EnableSendingData = radSend.IsChecked == true;
            this.Model.PrefNumber = this.cmbPrefecture.SelectedIndex;
            this.Model.PrefName = (string)this.cmbPrefecture.SelectedItem;
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                radSend.IsChecked = this.Model.EnableSendingData;
                radNotSend.IsChecked = !this.Model.EnableSendingData;
                // A null PrefNumber selects index 0, the first PREF_NAME entry.
                this.cmbPrefecture.SelectedIndex = this.Model.PrefNumber ?? 0;
            }
        }
    }
}
