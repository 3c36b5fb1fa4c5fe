/*
 * A page of the initial setting wizard that chooses the data save folder. It shares the model
 * passed in by reference with the parent window. The constructor presets SavePath, and the text
 * box shows it each time the page becomes visible. The folder picker and both navigation buttons
 * write the path back to the model before the buttons ask the parent to move, passing this class's
 * name.
 */
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using Microsoft.WindowsAPICodePack.Dialogs;

using Lorrelix.Model;

namespace Lorrelix.SettingView
{
    /// <summary>
    /// SettingWindowSaveDest.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingWindowSaveDest : UserControl
    {
        #region 定数

        // 省略時のデータ保存先(App が起動時に作成する)
        private const string CST_FOLDER_DATA = "Data";

        #endregion

        private InitialSettingWindow _parent;

        private Model.InitSetupModel Model;

        public SettingWindowSaveDest(InitialSettingWindow parent, ref InitSetupModel initSetupModel)
        {
            this.Model = initSetupModel;

            InitializeComponent();
            this._parent = parent;

            // Example: an executable in C:\App gives C:\App\Data. If GetParent returns null, the
            // null concatenates as empty and the path becomes \Data.
            this.Model.SavePath = Directory.GetParent(Assembly.GetExecutingAssembly().Location)?.ToString() + "\\" + CST_FOLDER_DATA;
        }

        private void btnForward_Click(object sender, RoutedEventArgs e)
        {
            // The text is trimmed so spaces typed around the path do not end up in the stored
            // SavePath.
            this.Model.SavePath = this.txtSavePath.Text.Trim();

            this._parent.TransitPrev(this.GetType().Name);
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // 保存先フォルダーが無い場合は確認画面のOKで報告される
            this.Model.SavePath = this.txtSavePath.Text.Trim();

            this._parent.TransitNext(this.GetType().Name);
        }

        private void btnRef_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new CommonOpenFileDialog
            {
                InitialDirectory = this.Model.SavePath,
                Title = "データ保存先フォルダーを選択してください。",
                IsFolderPicker = true
            };

            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                this.txtSavePath.Text = dialog.FileName;
                // The box and the model are both updated, so the chosen folder survives even if
                // the page is left without further typing.
                this.Model.SavePath = dialog.FileName;
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                this.txtSavePath.Text = this.Model.SavePath;
            }
        }
    }
}
