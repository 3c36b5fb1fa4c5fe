/*
 * Lets the user turn automatic backup on or off and choose the backup folder, writing both into
 * the shared InitSetupModel. On load it puts a default folder named BackupData, beside the running
 * assembly, into the text box and the model. The browse and Next buttons accept a folder only when
 * SoftwareSettings1.CheckWritePermit passes. Back stores only the on/off choice, Next stores both,
 * and each then passes this control's type name to the parent window. When the control becomes
 * visible again, its controls are refilled from the model.
 */
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using Microsoft.WindowsAPICodePack.Dialogs;

using Lorrelix.Dialog;
using Lorrelix.Model;
using Lorrelix.View;

namespace Lorrelix.SettingView
{
    /// <summary>
    /// SettingWindowBackUp.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingWindowBackUp: UserControl
    {
        #region 定数

        private const string CST_FOLDER_BACKUPDATA = "BackupData";

        #endregion

        private InitialSettingWindow _parent;

        private Model.InitSetupModel Model;

        public SettingWindowBackUp(InitialSettingWindow parent, ref InitSetupModel initSetupModel)
        {
            this.Model = initSetupModel;

            InitializeComponent ();
            this._parent = parent;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The default is the executing assembly's folder plus \BackupData, so
            // C:\App\Lorrelix.exe gives C:\App\BackupData. If GetParent returns null, the
            // concatenation yields just \BackupData. The model's path is overwritten every time
            // this handler runs.
            var defaultBackupFolder = Directory.GetParent(Assembly.GetExecutingAssembly().Location)?.ToString() + "\\" + CST_FOLDER_BACKUPDATA;

            txtBackupPath.Text = defaultBackupFolder;

            Model.BackupPath = defaultBackupFolder;
        }

        private void btnForward_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate radio counts as enabled. The path
            // is not stored on the way back.
            this.Model.EnableBackup = radEnable.IsChecked ?? true;

            this._parent.TransitPrev(this.GetType().Name);
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // The check runs before anything is stored, so a failed check leaves both model values
            // unchanged and keeps the user on this step.
            if (!SoftwareSettings1.CheckWritePermit(this.txtBackupPath.Text.Trim()))
            {
                Message.Show
                    (
                    "自動バックアップフォルダーに書き込み権限がありません。\n" +
                    "設定を変更してください。"
                    , MessageType.Information);
                return;
            }

            this.Model.EnableBackup = radEnable.IsChecked ?? true;
            // The folder checked above is the one stored, also when it was typed in.
            this.Model.BackupPath = this.txtBackupPath.Text.Trim();

            this._parent.TransitNext(this.GetType().Name);
        }

        private void btnRef_Click(object sender, RoutedEventArgs e)
        {
            var defaultBackupFolder = Directory.GetParent(Assembly.GetExecutingAssembly().Location)?.ToString() + "\\" + CST_FOLDER_BACKUPDATA;

            var dialog = new CommonOpenFileDialog
            {
                InitialDirectory = defaultBackupFolder,
                Title = "バックアップ先フォルダーを選択してください。",
                IsFolderPicker = true
            };

            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                // A picked folder that fails the check changes neither the text box nor the model.
                if (Lorrelix.View.SoftwareSettings1.CheckWritePermit(dialog.FileName))
                {
                    this.txtBackupPath.Text = dialog.FileName;
                    this.Model.BackupPath = dialog.FileName;
                }
                else
                {
                    Message.Show("選択されたフォルダに書き込み権限がありません。", MessageType.Information);
                }
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                radEnable.IsChecked = this.Model.EnableBackup;
                this.txtBackupPath.Text = this.Model.BackupPath;
            }
        }
    }
}
