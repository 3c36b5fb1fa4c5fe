/*
 * A settings page that shows the stored data folder, backup folder, school-affairs choice and two
 * on/off switches, and runs backup, restore, reset, program update and anonymized export of the
 * database. Init copies values from the DisplayControlInfo singleton into the controls,
 * IsSettingChanged compares the controls with that singleton, and SaveSetting checks the new
 * folders, may move the database file, writes AppConfig and shuts the application down. Restore
 * and reset work on files in the current data folder, naming copies with a millisecond timestamp
 * plus an 8-character random suffix, and use a step counter to undo partial file moves before
 * rethrowing. Each successful save, restore or reset ends by closing the main window with
 * CloseRequest set and then calling Application.Current.Shutdown.
 */
using FontAwesome.WPF;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Linq;
using System.Windows.Shapes;
using Lorrelix.Dialog;
using System.Data.SQLite;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Diagnostics;
using System.Data;
using System.Data.Common;
using System.Net;
using System.IO.Compression;
using System.Threading.Tasks;
using SQliteDatabase;
using Newtonsoft.Json.Serialization;
using System.Text.Encodings;
using System.Text.Json;
using System.Text.Encodings.Web;
using System.Text.Unicode;
using System.Text.Json.Serialization;

namespace Lorrelix.View
{
	/// <summary>
	/// SoftwareSettings1.xaml の相互作用ロジック
	/// </summary>
	public partial class SoftwareSettings1 : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// IsDatabaseFile compares exactly 13 ASCII bytes against this text, so its length must
		/// stay equal to the buffer length used there; it is the first 13 characters of the
		/// standard SQLite file header string.
		/// </summary>
		private const string CST_SQLITE_MARK = "SQLite format";

		private const string CST_MSG_NO_SQLITE_1 = "選択されたファイルは当プログラムで使用している";
		private const string CST_MSG_NO_SQLITE_2 = "データ保存ファイルではありません。";
		private const string CST_MSG_001 = "データ保存先のフォルダーを選択してください。";
		private const string CST_MSG_002 = "バックアップ先のフォルダーを選択してください。";
		private const string CST_MSG_003 = "自動バックアップ先のフォルダー";
		private const string CST_MSG_004 = "データ保存先のフォルダー";
		/// <summary>
		/// Filled in DoBakupData with CST_MSG_003 and CST_MSG_004 as the two folder descriptions.
		/// </summary>
		private const string CST_MSG_005 = "{0} もしくは {1}は指定できません。";
		private const string CST_MSG_006 = "バックアップ処理に失敗しました。";
		private const string CST_MSG_007 = "バックアップ先フォルダーは以下でよろしいですか？";
		private const string CST_MSG_008 = "バックアップ先に同名のファイルが存在します。上書きしてもいいですか？";
		private const string CST_MSG_009 = "バックアップが正常に終了しました";
		private const string CST_MSG_010 = "リストアする前に、このPC以外でLorrelixプログラムを";
		private const string CST_MSG_011 = "動かしていないのを確かめてください。";
		private const string CST_MSG_012 = "初期化する前に、このPC以外でLorrelixプログラムを";

		private const string CST_MSG_013 = "リストアするデータベースを選択してください。";
		private const string CST_MSG_014 = "リストア対象のファイル名の拡張子が.dbではありません。";
		private const string CST_MSG_015 = "リストア対象のファイル名がAppMainで始まっていません。";
		private const string CST_MSG_016 = "指定されたリストア対象ファイルは現在使用中の";
		private const string CST_MSG_017 = "データベースと同一のため指定できません。";
		private const string CST_MSG_018 = "選択されたバックアップファイルでデータベースを復元します。";
		private const string CST_MSG_018_1 = "復元後は当プログラムは終了します。";
		private const string CST_MSG_019 = "(このPC以外でLorrelixプログラムを動かしていないのを再度確認してください。)";
		private const string CST_MSG_020 = "リストア処理に失敗しました。";
		private const string CST_MSG_021 = "リストア処理が正常に終了しました。";
		private const string CST_MSG_022 = "初期化を実行すると保存されているデータは全て破棄されて初期状態に戻り";
		private const string CST_MSG_023 = "当プログラムは終了します。初期化を実行しますか？";
		private const string CST_MSG_024 = "初期化処理に失敗しました。";
		private const string CST_MSG_025 = "初期化処理が正常に終了しました。";
		private const string CST_MSG_026 = "新たに設定された保存先フォルダーが見つかりません。";
		private const string CST_MSG_027 = "既存の保存先フォルダーが見つかりません。";
		private const string CST_MSG_028 = "既存の保存先フォルダー内にデータベースが存在しません。";
		private const string CST_MSG_029 = "新たな保存先の容量が不足しています。";
		private const string CST_MSG_030 = "設定の保存に失敗しました";
		private const string CST_MSG_031 = "新たに設定されたデータバックアップフォルダーが見つかりません。";
		private const string CST_MSG_032 = "設置が保存されました。当プログラムは終了します。";
		private const string CST_MSG_033 = "自動バックアップフォルダに書き込み権限がありません。";
		public const string CST_MSG_034 = "選択されたフォルダに書き込み権限がありません。";

		/// <summary>
		/// The hosting settings container, used to ask whether anything changed and to reach the
		/// main window for shutdown.
		/// </summary>
		private SoftwareSettingsBase _parent;
		/// <summary>
		/// Holds the auto-backup switch state that SaveSetting writes; the icon and label are
		/// changed together with it by the click handler and SetAutoBackUpState.
		/// </summary>
		private bool _autoBackUpOnOff = true;
		/// <summary>
		/// Same role as _autoBackUpOnOff, for the send-data switch.
		/// </summary>
		private bool _sendDataOnOff = true;
		/// <summary>
		/// Singleton holding the settings currently in effect; every "changed" check compares the
		/// controls against it.
		/// </summary>
		private DisplayControlInfo _dspCntlInfo;

		/// <summary>
		/// Parallel to _schoolAffairsNumbers: entry i in one goes with entry i in the other.
		/// </summary>
		private readonly string[] _schoolAffairsNames = { "設定しない", "スズキ教育ソフト／スズキ校務シリーズ", "EDUCOM／マネージャーC4th", "その他1" };
		/// <summary>
		/// Numbers are not in list order, so combo position and stored value differ; for example
		/// the third entry stores 3 and the fourth stores 2.
		/// </summary>
		private readonly string[] _schoolAffairsNumbers = { "0", "1", "3", "2" };
		private List<SchoolAffairsItem> _listSchoolAffairsItem;

		/// <summary>
		/// The 36 characters (10 digits and 26 capital letters) GetRandomString draws from.
		/// </summary>
		private static readonly string[] _randData = new string[] {
			"0", "1", "2", "3", "4", "5", "6", "7", "8", "9",
			"A", "B", "C", "D", "E", "F", "G", "H", "I", "J",
			"K", "L", "M", "N", "O", "P", "Q", "R", "S", "T",
			"U", "V", "W", "X", "Y", "Z" };
		/// <summary>
		/// Combo box item; the property names must match the "Number" and "Name" strings given to
		/// SelectedValuePath and DisplayMemberPath.
		/// </summary>
		private class SchoolAffairsItem
		{
			public string Number { get; set; }
			public string Name { get; set; }
			public SchoolAffairsItem()
			{

			}
		}

		/// <summary>
		/// Must sit at the top level of the extracted update archive; its full path is handed to
		/// App.UpdateProgram.
		/// </summary>
		public readonly string UPDATE_PROGRAM = "LorrelixUpdate.exe";
		/// <summary>
		/// Path inside the extracted archive whose file version is compared with the running
		/// assembly's version.
		/// </summary>
		public readonly string UPDATE_EXE = "TargetDirectory\\Lorrelix.exe";
		private const string CST_MSG_CLOSE_WINDOW1 = "当プログラムの更新が選択されました。";
		private const string CST_MSG_CLOSE_WINDOW2 = "プログラムの更新にはアプリケーションを終了する必要があります。";
		private const string CST_MSG_CLOSE_WINDOW3 = "終了すると修正中のデータが全て破棄されます。終了しますか？";

		//コンストラクター
		public SoftwareSettings1(SoftwareSettingsBase parent)
		{
			InitializeComponent();

			// The settings singleton is read once here; Init later reads its properties each time
			// it runs.
			_parent = parent;
			_dspCntlInfo = DisplayControlInfo.GetInstance();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init()
		{
			// Called on Loaded and again by Cancel, so it must fully overwrite every control,
			// including rebuilding the combo box list.
			this.txtStorageDestination.Text = this._dspCntlInfo.SaveDestinationFolder;
			this.txtBackupDestination.Text = this._dspCntlInfo.BackupFolder;
			MakeScoolAffairsCombobox((int)this._dspCntlInfo.SchoolAffairs);
			// The Set methods repaint a switch only when the stored value differs from the current
			// field.
			SetAutoBackUpState(this._dspCntlInfo.BackupEnable);
			SetSendFlg(this._dspCntlInfo.SendEnable);
		}

		/// <summary>
		/// 設定変更中かの判定
		/// </summary>
		/// <returns>true : 設定変更中、false : 変更なし</returns>
		public bool IsSettingChanged()
		{
			//データ保存先の変更確認
			if (this.txtStorageDestination.Text.Trim() != this._dspCntlInfo.SaveDestinationFolder.Trim())
			{
				return true;
			}
			//バックアップ先ふぉるだの変更確認
			if (this.txtBackupDestination.Text.Trim() != this._dspCntlInfo.BackupFolder.Trim())
			{
				return true;
			}
			//校務支援ソフト
			if (this.GetCurrentSchoolAffairsValue() != (int)this._dspCntlInfo.SchoolAffairs)
			{
				return true;
			}
			//自動バックアップ設定の変更確認
			if (this.GetCurrentAutoBackUpStateValue() != this._dspCntlInfo.BackupEnable)
			{
				return true;
			}
			//上長送信機能設定の変更確認
			if (this.GetCurrentSendFlgValue() != this._dspCntlInfo.SendEnable)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// 設定保存
		/// </summary>
		public void SaveSetting()
		{
			// Order matters: the backup folder is checked first, then the database is moved, and
			// only then is AppConfig written, so any early return leaves the stored configuration
			// untouched.
			string strMsg = string.Empty;

			try
			{
				//バックアップ先ふぉるだの変更確認
				if (this.txtBackupDestination.Text.Trim() != this._dspCntlInfo.BackupFolder.Trim())
				{
					if (!Directory.Exists(this.txtBackupDestination.Text.Trim()))
					{
						strMsg = "設定の保存に失敗しました" + "\r\n" + "新たに設定されたデータバックアップフォルダーが見つかりません。";
						Lorrelix.Dialog.Message.Show(strMsg, Lorrelix.Dialog.MessageType.Information);
						return;
					}

					//バックアップ先の書き込み権限の確認
					if (!SoftwareSettings1.CheckWritePermit(this.txtBackupDestination.Text.Trim()))
					{
						strMsg = "設定の保存に失敗しました" + "\r\n" + SoftwareSettings1.CST_MSG_033;
						Lorrelix.Dialog.Message.Show(strMsg, Lorrelix.Dialog.MessageType.Information);
						return;
					}
				}

				//データ保存先の変更確認
				if (this.txtStorageDestination.Text.Trim() != this._dspCntlInfo.SaveDestinationFolder.Trim())
				{
					//保存フォルダ直下のDBを移動
					int retid = MoveDatabase();
					// MoveDatabase returns 0 on success, -1 for a missing new folder, -2 for a
					// missing old folder, -3 for a missing database file and -4 for too little
					// space; any other negative value also gets the space message.
					if (retid < 0)
					{
						if (retid == -1)
						{
							strMsg = CST_MSG_026;
						}
						else if (retid == -2)
						{
							strMsg = CST_MSG_027;
						}
						else if (retid == -3)
						{
							strMsg = CST_MSG_028;
						}
						else
						{
							strMsg = CST_MSG_029;
						}
						strMsg = "設定の保存に失敗しました" + "\r\n" + strMsg;
						Lorrelix.Dialog.Message.Show(strMsg, Lorrelix.Dialog.MessageType.Information);
						return;
					}
				}

				//データ保存先、バックアップ先ふぉるだ、自動バックアップ設定を保存
				SQliteDatabase.AppConfig cfg = SQliteDatabase.AppConfig.GetInstance();

				cfg.DataPath = this.txtStorageDestination.Text.Trim();
				cfg.BackupPath = this.txtBackupDestination.Text.Trim();
				cfg.BackupFlag = this.GetCurrentAutoBackUpStateValue();
				cfg.SendFlag = this.GetCurrentSendFlgValue();
				cfg.SchoolAffairs = this.GetCurrentSchoolAffairsValue();
				cfg.Save();

				strMsg = SoftwareSettings1.CST_MSG_032;
				Lorrelix.Dialog.Message.Show(strMsg, Lorrelix.Dialog.MessageType.Information);
				// Same shutdown sequence as after restore and reset: flag the main window, close
				// it, then end the application.
				this._parent.GetMainwindow().CloseRequest = true;
				this._parent.GetMainwindow().Close();
				Application.Current.Shutdown();

				return;
			}
			catch (Exception ex)
			{
				// Exceptions from MoveDatabase's copy or delete also end up here, with the
				// exception text added under the fixed heading and logged.
				strMsg = "設定の保存に失敗しました" + "\r\n";
				strMsg += ex.Message;
				SQliteDatabase.Log.Error(ex, strMsg);
				Lorrelix.Dialog.Message.Show(strMsg, Lorrelix.Dialog.MessageType.Information);
			}
		}



		/// <summary>
		/// ロード時の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			this.Init();
		}

		/// <summary>
		/// 自動バックアップ切替
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void stpAutoBackUp_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// The icon and label are switched to the opposite of the current field before the
			// field is flipped, so all three stay in step.
			if (_autoBackUpOnOff == true)
			{
				this.imageToggleAutoBackup.Icon = FontAwesomeIcon.ToggleOff;
				this.lblAutoBackupState.Content = "OFF";
			}
			else
			{
				this.imageToggleAutoBackup.Icon = FontAwesomeIcon.ToggleOn;
				this.lblAutoBackupState.Content = "ON";
			}
			_autoBackUpOnOff = !_autoBackUpOnOff;
		}

		private void stpSendData_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Same flip logic as the auto-backup switch, for the send-data switch.
			if (_sendDataOnOff == true)
			{
				this.imageToggleSendData.Icon = FontAwesomeIcon.ToggleOff;
				this.lblSendDataState.Content = "OFF";
			}
			else
			{
				this.imageToggleSendData.Icon = FontAwesomeIcon.ToggleOn;
				this.lblSendDataState.Content = "ON";
			}
			_sendDataOnOff = !_sendDataOnOff;
		}

		/// <summary>
		/// データ保存先指定
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnRefDataFolder_Click(object sender, RoutedEventArgs e)
		{
			string defaultPath;

			//既存のパスがあればスラッシュをはずす
			if (this.txtStorageDestination.Text.Trim() != string.Empty)
			{
				// GetDirectoryName yields the parent of the current folder, so the dialog starts
				// one level up: "C:\Data\App" gives "C:\Data", while "C:\Data\App\" with a
				// trailing separator gives "C:\Data\App".
				defaultPath = System.IO.Path.GetDirectoryName(this.txtStorageDestination.Text);
			}
			else
			{
				defaultPath = string.Empty;
			}

			//フォルダ指定ダイアログを出す
			System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			folderBrowserDialog.SelectedPath = defaultPath;
			folderBrowserDialog.Description = SoftwareSettings1.CST_MSG_001;

			System.Windows.Forms.DialogResult dr = folderBrowserDialog.ShowDialog();
			if (dr == System.Windows.Forms.DialogResult.OK)
			{
				//書き込み権情報の取得
				if (!SoftwareSettings1.CheckWritePermit(folderBrowserDialog.SelectedPath))
				{
					Lorrelix.Dialog.Message.Show(SoftwareSettings1.CST_MSG_034, Lorrelix.Dialog.MessageType.Information);
					return;
				}
				this.txtStorageDestination.Text = folderBrowserDialog.SelectedPath;
			}
		}

		/// <summary>
		/// データバックアップ先指定ボタン押下
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnRefBacupFolder_Click_1(object sender, RoutedEventArgs e)
		{
			string defaultPath;

			//既存のパスがあればスラッシュをはずす
			if (this.txtBackupDestination.Text.Trim() != string.Empty)
			{
				// Same parent-folder start point as the data folder picker.
				defaultPath = System.IO.Path.GetDirectoryName(this.txtBackupDestination.Text);
			}
			else
			{
				defaultPath = string.Empty;
			}

			//フォルダ指定ダイアログを出す
			System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			folderBrowserDialog.SelectedPath = defaultPath;
			folderBrowserDialog.Description = SoftwareSettings1.CST_MSG_002;

			System.Windows.Forms.DialogResult dr = folderBrowserDialog.ShowDialog();
			if (dr == System.Windows.Forms.DialogResult.OK)
			{
				//書き込み権限の確認
				if (!SoftwareSettings1.CheckWritePermit(folderBrowserDialog.SelectedPath))
				{
					Lorrelix.Dialog.Message.Show(SoftwareSettings1.CST_MSG_034, Lorrelix.Dialog.MessageType.Information);
					return;
				}

				this.txtBackupDestination.Text = folderBrowserDialog.SelectedPath;
			}
		}

		/// <summary>
		/// リストア実行
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnRestore_Click(object sender, RoutedEventArgs e)
		{
			string strMsg;

			//リストア警告表示
			strMsg = "リストアする前に、このPC以外でLorrelixプログラムを" + "\r\n" + "動かしていないのを確かめてください。";
			Lorrelix.Dialog.Message.Show(strMsg, Lorrelix.Dialog.MessageType.Information);

			//リストア元の選択
			var appMainManeger = SQliteDatabase.AppMainManeger.DATA_SOURCE;
			string orgRestoreFileExt = System.IO.Path.GetExtension(appMainManeger).ToLower();
			string appMainWithout = System.IO.Path.GetFileNameWithoutExtension(appMainManeger);

			strMsg = "リストアするデータベースを選択してください。";
			Microsoft.Win32.OpenFileDialog ofdlg = new Microsoft.Win32.OpenFileDialog();
			ofdlg.Title = strMsg;
			ofdlg.Filter = "データベースファイル (*.db)|*.db|全てのファイル (*.*)|*.*";

			bool? result;
			// Each rejected file shows a message and reopens the dialog; the loop exits only on a
			// valid file or when the dialog is cancelled.
			while (true)
			{
				result = ofdlg.ShowDialog();
				if (result != true)
				{
					return;
				}

				//拡張子を確認
				string restoreFileName = System.IO.Path.GetFileName(ofdlg.FileName);
				string restoreFileExt = System.IO.Path.GetExtension(restoreFileName).ToLower();

				//拡張子.dbのファイルであること
				if (restoreFileExt != orgRestoreFileExt)
				{
					strMsg = "リストア対象のファイル名の拡張子が.dbではありません。";
					Lorrelix.Dialog.Message.Show(strMsg, Lorrelix.Dialog.MessageType.Information);
					continue;
				}

				//指定されたファイル名は、AppMainで始まっているもの
				if (restoreFileName.ToLower().StartsWith(appMainWithout.ToLower()) == false)
				{
					strMsg = "リストア対象のファイル名がAppMainで始まっていません。";
					Lorrelix.Dialog.Message.Show(strMsg, Lorrelix.Dialog.MessageType.Information);
					continue;
				}

				//現在使用中のAppMain.dbではないもの
				string fileName = Utility.AddDirectorySeparatorChar(this._dspCntlInfo.SaveDestinationFolder) + appMainManeger;
				if (fileName.ToLower() == ofdlg.FileName.ToLower())
				{
					strMsg = "指定されたリストア対象ファイルは現在使用中の" + "\r\n" + "データベースと同一のため指定できません。";
					Lorrelix.Dialog.Message.Show(strMsg, Lorrelix.Dialog.MessageType.Information);
					continue;
				}

				//SQLiteデータベースのヘッダを確認するなど
				if (this.IsDatabaseFile(ofdlg.FileName) == false)
				{
					strMsg = CST_MSG_NO_SQLITE_1 + "\r\n" + CST_MSG_NO_SQLITE_2;
					Lorrelix.Dialog.Message.Show(strMsg, Lorrelix.Dialog.MessageType.Information);
					continue;
				}

				break;
			}

			//リストアを確認
			strMsg = "選択されたバックアップファイルでデータベースを復元します。" + "\r\n" +
					  "復元後は当プログラムは終了します。" + "\r\n" +
					  "(このPC以外でLorrelixプログラムを動かしていないのを再度確認してください。)";

			// Only an explicit Yes continues; any other dialog result leaves the database
			// untouched.
			var msgresult = Lorrelix.Dialog.Message.Show(strMsg, MessageType.JudgmentYesNo);
			if(msgresult != MessageResult.Yes)
			{
				return;
			}

			//リストア
			try
			{
				// DoRestore undoes its own partial file changes before rethrowing, so the catch
				// below only reports the failure.
				DoRestore(ofdlg.FileName);

				strMsg = CST_MSG_021;
				Lorrelix.Dialog.Message.Show(strMsg, MessageType.Information);

				//アプリケーション終了
				this._parent.GetMainwindow().CloseRequest = true;
				this._parent.GetMainwindow().Close();

				Application.Current.Shutdown();
			}
			catch (Exception ex)
			{
				strMsg = CST_MSG_020;
				strMsg += "\r\n";
				strMsg += ex.Message;
				SQliteDatabase.Log.Error(ex, strMsg);
				Lorrelix.Dialog.Message.Show(strMsg, MessageType.Information);
			}
		}

		/// <summary>
		/// バックアップ実行
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnBackup_Click_1(object sender, RoutedEventArgs e)
		{
			BackupProc();
		}

		/// <summary>
		/// Static so the update handler can require a backup first. Returns false when the folder
		/// dialog is cancelled or the folder is not writable; once a writable folder is chosen it
		/// returns true whether or not DoBakupData copied the file.
		/// </summary>
		public static bool BackupProc()
		{
			string strMsg;

			//バックアップ先選択
			strMsg = "データベースをバックアップします。\n保存先を選択してください。";
			Lorrelix.Dialog.Message.Show(strMsg, MessageType.Information);

			//フォルダ指定ダイアログを出す
			System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			folderBrowserDialog.Description = SoftwareSettings1.CST_MSG_002;

			System.Windows.Forms.DialogResult dr = folderBrowserDialog.ShowDialog();
			if (dr == System.Windows.Forms.DialogResult.OK)
			{
				//書き込み権限の確認
				if (!SoftwareSettings1.CheckWritePermit(folderBrowserDialog.SelectedPath))
				{
					Lorrelix.Dialog.Message.Show(SoftwareSettings1.CST_MSG_034, Lorrelix.Dialog.MessageType.Information);
					return false;
				}

				try
				{
					// DoBakupData returns false when the user declines a prompt or the folder is
					// refused; only true shows the success message.
					if (DoBakupData(folderBrowserDialog.SelectedPath))
					{
						Lorrelix.Dialog.Message.Show(SoftwareSettings1.CST_MSG_009, Lorrelix.Dialog.MessageType.Information);
					}
				}
				catch (Exception ex)
				{
					strMsg = CST_MSG_006;
					strMsg += "\r\n";
					strMsg += ex.Message;
					SQliteDatabase.Log.Error(ex, strMsg);
					Lorrelix.Dialog.Message.Show(strMsg, Lorrelix.Dialog.MessageType.Information);
				}
			}
			else
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// 初期化実行
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnInitialize_Click(object sender, RoutedEventArgs e)
		{
			string strMsg;

			//初期化警告表示
			strMsg = "初期化する前に、このPC以外でLorrelixプログラムを" + "\r\n" + "動かしていないのを確かめてください。";
			Lorrelix.Dialog.Message.Show(strMsg, Lorrelix.Dialog.MessageType.Information);

			//初期化を確認
			strMsg = "初期化を実行すると保存されているデータは全て破棄されて初期状態に戻り"
					+ "\r\n" + "当プログラムは終了します。初期化を実行しますか？";
			// Only Yes continues; the warning shown just before is informational and cannot
			// cancel.
			if (Lorrelix.Dialog.Message.Show(strMsg, Lorrelix.Dialog.MessageType.JudgmentYesNo) != Lorrelix.Dialog.MessageResult.Yes)
			{
				return;
			}

			//初期化実行
			try
			{
				// On success the application shuts down with the database file already deleted.
				DoInitialize();
				strMsg = SoftwareSettings1.CST_MSG_025;
				Lorrelix.Dialog.Message.Show(strMsg, Lorrelix.Dialog.MessageType.Information);
				//アプリケーション終了
				this._parent.GetMainwindow().CloseRequest = true;
				this._parent.GetMainwindow().Close();

				Application.Current.Shutdown();
			}
			catch (Exception ex)
			{
				strMsg = CST_MSG_024;
				strMsg += "\r\n";
				strMsg += ex.Message;
				SQliteDatabase.Log.Error(ex, strMsg);
				Lorrelix.Dialog.Message.Show(strMsg, Lorrelix.Dialog.MessageType.Information);
			}
		}

		/// <summary>
		/// プログラム更新ボタン押下時の処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnManualUpdate_Click(object sender, RoutedEventArgs e)
		{
			//更新ファイル選択ダイアログ
			OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
			// Only an explicit false ends here; the chosen file is then treated as a zip archive.
			bool? result = openFileDialog.ShowDialog();
			if (result == false)
			{
				return;
			}

			try
			{
				//一時ディレクトリを作成します。
				string guid = System.IO.Path.GetTempPath() + Guid.NewGuid().ToString();
				Console.WriteLine(guid);
				Directory.CreateDirectory(guid);

				string zipToDirectory = guid + "\\out";

				//zip解凍
				ZipFile.ExtractToDirectory(openFileDialog.FileName, zipToDirectory);

				// Without the updater at the archive's top level the temp folder is removed and
				// the exception falls to the generic "invalid update file" message below.
				string updateProgram = zipToDirectory + "\\" + UPDATE_PROGRAM;
				if (File.Exists(updateProgram) == false)
				{
					//一時ディレクトリ削除
					Directory.Delete(guid, true);
					throw new FileNotFoundException("ダウンロードされたファイルに更新プログラムが見つかりません");
				}

				string updateExe = zipToDirectory + "\\" + UPDATE_EXE;
				// The version check runs only when the archive contains the target executable;
				// archives without it skip straight to the backup step.
				if (File.Exists(updateExe))
				{
					FileVersionInfo item = FileVersionInfo.GetVersionInfo(updateExe);
					System.Version updateVer = new System.Version(item.FileVersion);
					System.Version appVer = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
					if (updateVer <= appVer)
					{
						string version = "更新ファイルのバージョンは" + updateVer.ToString() + "です。\n";
						if (updateVer.Minor < appVer.Minor)
						{
							//マイナー違いはメジャー等を更新できないので続けない
							Lorrelix.Dialog.Message.Show(version + "実施年度が異なる更新ファイルは適用できません。", Lorrelix.Dialog.MessageType.Information);
						}
						else
						{
							Lorrelix.Dialog.Message.Show(version + "現バージョンより古いバージョンの\n更新ファイルは適用できません。", Lorrelix.Dialog.MessageType.Information);
						}
						Log.Warn("", "invalid update file:{0}", updateVer.ToString());

						//一時ファイル削除
						Directory.Delete(guid, true);
						return;
					}
				}

				// A backup must be made before updating; if it is cancelled the extracted files
				// are removed and nothing changes.
				if (!BackupProc())
				{
					//一時ディレクトリ削除
					Directory.Delete(guid, true);
					return;
				}

				string msgText = CST_MSG_CLOSE_WINDOW1 + "\r\n" + CST_MSG_CLOSE_WINDOW2 + "\r\n" + CST_MSG_CLOSE_WINDOW3;
				// On Yes the extracted folder is left in place so the updater path stored in
				// App.UpdateProgram still points to an existing file at shutdown.
				if (Lorrelix.Dialog.Message.Show(msgText, Lorrelix.Dialog.MessageType.JudgmentYesNo) == Lorrelix.Dialog.MessageResult.Yes)
				{
					// Windowを閉じることを許可する（閉じる確認を重ねて出さない）
					this._parent.GetMainwindow().CloseRequest = true;
					((App)Application.Current).UpdateProgram = updateProgram;
					((App)Application.Current).Shutdown();
				}
			}
			catch (Exception ex)
			{
				// Any failure, including a bad archive, a missing updater or an unreadable
				// version, ends with the same message.
				Log.Error(ex);
				Lorrelix.Dialog.Message.Show("選択された更新ファイルが不正です。", Lorrelix.Dialog.MessageType.Information);
			}
		}

		// 校務システム用コンボボックスの作成
		private void MakeScoolAffairsCombobox(int idx)
		{
			// A new list is built on every Init, replacing the previous ItemsSource.
			this._listSchoolAffairsItem = new List<SchoolAffairsItem>();

			// 指定された校務システムの番号を元に作成
			int newidx = 0;
			for (int cnt = 0; cnt < _schoolAffairsNames.Length; cnt++)
			{
				SchoolAffairsItem curItem = new SchoolAffairsItem();
				curItem.Name = _schoolAffairsNames[cnt];
				curItem.Number = _schoolAffairsNumbers[cnt];
				_listSchoolAffairsItem.Add(curItem);

				// idx is matched against the stored Number, not the list position: idx 3 selects
				// position 2; a number with no match leaves newidx at 0.
				if(idx == int.Parse(curItem.Number))
				{
					newidx = cnt;
				}
			}

			this.cmbSchoolaffairs.ItemsSource = this._listSchoolAffairsItem;
			this.cmbSchoolaffairs.SelectedValuePath = "Number";
			this.cmbSchoolaffairs.DisplayMemberPath = "Name";

			// Together with newidx defaulting to 0, any value that matches no entry selects the
			// first item.
			if (idx < 0 || idx > _schoolAffairsNames.Length)
			{
				this.cmbSchoolaffairs.SelectedIndex = 0;
			}
			else
			{
				this.cmbSchoolaffairs.SelectedIndex = newidx;
			}
		}

		//校務システム用コンボボックスの指定番号の取得
		private int GetCurrentSchoolAffairsValue()
		{
			// Inverse of the mapping above: the selected item's Number string is parsed, for
			// example position 2 returns 3.
			return int.Parse(((SchoolAffairsItem)this.cmbSchoolaffairs.SelectedItem).Number);
		}



		//自動バックアップ機能の設定
		private void SetAutoBackUpState(bool sw)
		{
			// Skips repainting when the switch already shows the requested value.
			if(this._autoBackUpOnOff == sw)
			{
				return;
			}

			if (sw == true)
			{
				this.imageToggleAutoBackup.Icon = FontAwesomeIcon.ToggleOn;
				this.lblAutoBackupState.Content = "ON";
			}
			else
			{
				this.imageToggleAutoBackup.Icon = FontAwesomeIcon.ToggleOff;
				this.lblAutoBackupState.Content = "OFF";
			}
			this._autoBackUpOnOff = sw;
		}

		//自動バックアップ機能の確認
		private bool GetCurrentAutoBackUpStateValue()
		{
			return	this._autoBackUpOnOff;
		}

		//得種化送信情報フラグの設定
		private void SetSendFlg(bool sw)
		{
			// Same early-out and repaint logic as SetAutoBackUpState.
			if (this._sendDataOnOff == sw)
			{
				return;
			}

			if (sw == true)
			{
				this.imageToggleSendData.Icon = FontAwesomeIcon.ToggleOn;
				this.lblSendDataState.Content = "ON";
			}
			else
			{
				this.imageToggleSendData.Icon = FontAwesomeIcon.ToggleOff;
				this.lblSendDataState.Content = "OFF";
			}
			this._sendDataOnOff = sw;
		}

		//得種化送信情報フラグの確認
		private bool GetCurrentSendFlgValue()
		{
			return this._sendDataOnOff;
		}

		//データベースのバックアップ
		public static bool DoBakupData(string bkupFolder)
		{
			string fileDatabaseSrc = string.Empty;
			string fileDatabaseDst = string.Empty;
			string strMsg;

			//バックアップの確認ダイアログを出す
			string destinationPath = DisplayControlInfo.GetInstance().BackupFolder;
			string srcPath = DisplayControlInfo.GetInstance().SaveDestinationFolder;

			// Exact string comparison; the configured auto-backup folder and the live data folder
			// are both refused as manual backup targets.
			if (destinationPath == bkupFolder || srcPath == bkupFolder)
			{
				strMsg = string.Format(SoftwareSettings1.CST_MSG_005,
									SoftwareSettings1.CST_MSG_003, SoftwareSettings1.CST_MSG_004);
				Lorrelix.Dialog.Message.Show(strMsg, Lorrelix.Dialog.MessageType.Information);
				return false;
			}

			strMsg = SoftwareSettings1.CST_MSG_007 + "\r\n" + bkupFolder;
			if (Lorrelix.Dialog.Message.Show(strMsg, Lorrelix.Dialog.MessageType.JudgmentYesNo) != Lorrelix.Dialog.MessageResult.Yes)
			{
				return false;
			}

			//バックアップファイル名の作成
			var appMainName = SQliteDatabase.AppMainManeger.DATA_SOURCE;
			// Only the parts before and after the first dot are used, so the name is expected to
			// have a single extension.
			string[] split = appMainName.Split('.');

			fileDatabaseSrc = Utility.AddDirectorySeparatorChar(srcPath) + appMainName;

			DateTime dt = DateTime.Now;
			string buDateTime = dt.ToString("yyyyMMddHHmmssfff");
			string buRnd = GetRandomString(8);
			// Produces base_<17-digit yyyyMMddHHmmssfff time>_<8 random characters>.ext inside the
			// chosen folder.
			fileDatabaseDst = Utility.AddDirectorySeparatorChar(bkupFolder) + split[0] + "_" + buDateTime + "_" + buRnd + "." + split[1];

			//同名ファイル確認
			if (File.Exists(fileDatabaseDst))
			{
				strMsg = SoftwareSettings1.CST_MSG_008;
				if (Lorrelix.Dialog.Message.Show(strMsg, Lorrelix.Dialog.MessageType.JudgmentYesNo) != MessageResult.Yes)
				{
					return false;
				}
			}

			try
			{
				// The wait cursor is cleared in finally, so a failed copy does not leave it set;
				// the exception itself reaches BackupProc's catch.
				Mouse.OverrideCursor = Cursors.Wait;
				//ファイルコピー(上書きは常に行う）
				File.Copy(fileDatabaseSrc, fileDatabaseDst, true);
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
			return true;
		}

		//データベースのリストア
		private void DoRestore(string restorFile)
		{
			// step records progress for undo: 0 means nothing changed yet, 1 means the backup copy
			// is in the data folder, 2 means the live database has also been renamed, and 3 means
			// done.
			int step = 0;
			string targetFile = string.Empty;
			string appMainName = string.Empty;
			string tmpNewName = string.Empty;
			string tmpOldName = string.Empty;

			try
			{
				//リストアファイル名取得
				var restoreFileName = System.IO.Path.GetFileName(restorFile);
				var restoreFileExt = System.IO.Path.GetExtension(restorFile);

				//保存先フォルダを取得
				string targetFolder = this._dspCntlInfo.SaveDestinationFolder;

				//現在のDBファイル名を取得
				appMainName = SQliteDatabase.AppMainManeger.DATA_SOURCE;
				string[] split = appMainName.Split('.');

				// 現在のバージョン用ファイル名の場合は、かぶらない様にファイル名を変更
				if (restoreFileName.ToUpper() == SQliteDatabase.AppMainManeger.DATA_SOURCE.ToUpper())
				{
					string _strDateName;
					string _strRandomText;
					DateTime dt = DateTime.Now;
					_strDateName = dt.ToString("yyyyMMddHHmmssfff");
					_strRandomText = GetRandomString(8);
					restoreFileName = split[0] + "_" + _strDateName + "_" + _strRandomText + "." + split[1];
					targetFile = Utility.AddDirectorySeparatorChar(targetFolder) + restoreFileName;
				}
				else
				{
					targetFile = Utility.AddDirectorySeparatorChar(targetFolder) + restoreFileName;
				}

				//リストアファイルを保存先にコピー
				string destinationFile;
				// Overwrites any file already at the target name.
				File.Copy(restorFile, targetFile, true);

				step = 1;

				//現在のデータベースファイルをリネーム
				string appMainWithOutExt = split[0];
				string suffix;
				{
					string _strDateName;
					string _strRandomText;
					DateTime dt = DateTime.Now;
					_strDateName = dt.ToString("yyyyMMddHHmmssfff");
					_strRandomText = GetRandomString(8);
					suffix = _strDateName + "_" + _strRandomText + "." + split[1];
				}
				//リネームが必要なファイル(旧データ）
				tmpNewName = Utility.AddDirectorySeparatorChar(targetFolder) + appMainName;
				//↑のリネーム結果
				tmpOldName = Utility.AddDirectorySeparatorChar(targetFolder) + "$$RENAME_" + appMainWithOutExt + "_" + suffix;
				//リネーム実行
				File.Move(tmpNewName, tmpOldName);
				step = 2;

				//次に、コピーしたリストアファイルをAppMainの名前にリネーム
				destinationFile = Utility.AddDirectorySeparatorChar(targetFolder) + restoreFileName;
				string appMainFileName = Utility.AddDirectorySeparatorChar(targetFolder) + appMainName;
				// バックアップファイルが、データベースになる
				File.Move(destinationFile, appMainFileName);

				step = 3;
			}
			catch (Exception ex)
			{
				SQliteDatabase.Log.Error(ex);

				// The copy exists but the live database was not renamed, so removing the copy
				// restores the prior state.
				if (step == 1)
				{
					//現在のデータベースのリネームに失敗した。コピーしたリストアファイルを削除
					try
					{
						File.Delete(targetFile);
					}
					catch
					{
						;
					}

					throw ex;
				}
				else if (step == 2)
				{
					//リストアファイルのリネームに失敗した。
					//１のエラー処理に加えて、リネームを元に戻すリネームが必要
					try
					{
						File.Move(tmpOldName, tmpNewName);
					}
					catch
					{
						;
					}
					try
					{
						File.Delete(targetFile);
					}
					catch
					{
						;
					}

					throw ex;
				}
				else
				{
					throw ex;
				}
			}
		}

		//データベースの初期化
		private void DoInitialize()
		{
			// step is 0 before the safety copy exists, 1 after the copy, and 2 after the live
			// database is deleted; only steps 0 and 1 are undone.
			int step = 0;
			string src = string.Empty;
			string beforeInit = string.Empty;

			//保存先フォルダを取得
			string targetFolder = this._dspCntlInfo.SaveDestinationFolder;
			string[] split = SQliteDatabase.AppMainManeger.DATA_SOURCE.Split('.');

			try
			{
				//データベースファイル名（ファイル名のみ）
				string fileName = SQliteDatabase.AppMainManeger.DATA_SOURCE;

				//コピー元
				src = Utility.AddDirectorySeparatorChar(targetFolder) + fileName;

				//コピー先
				string _strDateName;
				string _strRandomText;
				DateTime dt = DateTime.Now;
				_strDateName = dt.ToString("yyyyMMddHHmmssfff");
				_strRandomText = GetRandomString(8);
				string _preFile = "$$BEFORE_" + split[0] + "_" + _strDateName + "_" + _strRandomText + "." + split[1];
				beforeInit = Utility.AddDirectorySeparatorChar(targetFolder) + _preFile;

				// The pre-reset database is kept as a "$$BEFORE_" file with a timestamp and random
				// suffix before anything is deleted.
				File.Copy(src, beforeInit, true);

				step = 1;

				//元ファイルを削除
				File.Delete(src);

				step = 2;

				//アプリケーション動作に必要な情報を削除
				string configFileName = AppConfig.FILENAME;
				// Each auxiliary file is deleted in its own try so one failure neither skips the
				// others nor fails the reset.
				try
				{
					System.IO.File.Delete(configFileName);
				}
				catch
				{
				}
				var view = new StartUpScreenInformation();
				try
				{
					System.IO.File.Delete(view.GetFileName());
				}
				catch
				{
				}
				var sub = new SelectedSubjectInformation();
				try
				{
					System.IO.File.Delete(sub.GetFileName());
				}
				catch
				{
				}

			}
			catch (Exception ex)
			{
				// At step 0 or 1 the live database has not been deleted, so removing the safety
				// copy returns the folder to its prior state before rethrowing; at step 2 nothing
				// is undone.
				if (step == 0)
				{
					//コピーに失敗しても作られているはずだがexceptionで終了できなくなってしまう事態を回避する
					try
					{
						File.Delete(beforeInit);
					}
					catch
					{
					}
					throw ex;
				}
				else if (step == 1)
				{
					//削除に失敗しても作られているはずだがexceptionで終了できなくなってしまう事態を回避する
					try
					{
						File.Delete(beforeInit);
					}
					catch
					{
					}

					throw ex;
				}
				else
				{
					throw ex;
				}
			}
		}

		//ランダム文字列の作成
		private static string GetRandomString(int count)
		{
			// Seeds Random with the tick count plus a value derived from the host name, so two
			// calls in the same tick on one machine return the same string; the file names that
			// use it also carry a millisecond timestamp.
			string rndString = string.Empty;
			string compName = System.Net.Dns.GetHostName();
			int iSeed = 0;

			try
			{
				iSeed = System.Environment.TickCount + GetNumber(compName);
			}
			catch
			{
				iSeed = System.Environment.TickCount;
			}

			Random r = new Random(iSeed);

			for (int cnt = 0; cnt < count; cnt++)
			{
				// Next(0, 36) picks any index of _randData with equal chance.
				int index = r.Next(0, _randData.Length);
				rndString += _randData[index];
			}

			return rndString;
		}

		//コンピュータ名かファイル名から、適当な値を算出.
		private static int GetNumber(string name)
		{
			// A null, empty or whitespace-only name returns a fixed constant.
			if (string.IsNullOrWhiteSpace(name))
			{
				return 337;
			}

			// Sums byte values of the UTF-16 encoding, taking as many bytes as the string has
			// characters: "AB" encodes to 65,0,66,0 and the loop over 2 bytes returns 65.
			var data = System.Text.Encoding.Unicode.GetBytes(name);
			int iRet = 0;

			for (int cnt = 0; cnt < name.Length; cnt++)
			{
				iRet += data[cnt];
			}

			return iRet;
		}

		/// <summary>
		/// Shows one dialog listing every drive: fixed drives with total size and free space,
		/// others with name and type only; a UNC destination gets a separate notice first.
		/// </summary>
		private void DumpInfo(string destinationFile)
		{
			Uri destFileUri = new Uri(destinationFile);
			if (destFileUri.IsUnc)
			{
				Lorrelix.Dialog.Message.Show("バックアップ先はUNCパスで表現されています。", Lorrelix.Dialog.MessageType.Information);
			}

			DriveInfo[] allDrives = System.IO.DriveInfo.GetDrives();

			string strMsg = string.Empty;

			foreach (DriveInfo d in allDrives)
			{
				if (d.DriveType == DriveType.Fixed)
				{
					strMsg += string.Format("{0} {1} 使用領域={2}バイト   空き領域={3}バイト",
						d.Name, d.DriveType,
						d.TotalSize.ToString("###,###,###,###,###"),
						d.AvailableFreeSpace.ToString("###,###,###,###,###"));
				}
				else
				{
					strMsg += string.Format("{0} {1}", d.Name, d.DriveType);
				}
			}

			Lorrelix.Dialog.Message.Show(strMsg, Lorrelix.Dialog.MessageType.Information);
		}

		//対象ファイルが、SQLiteのDBのデータ種か確認
		private bool IsDatabaseFile(string fileName)
		{
			// A single Read call is used; if it returns fewer than 13 bytes or throws, the file
			// counts as not a database. Errors opening the file are not caught here.
			int len = 13;
			byte[] buff = new byte[len];
			int read;

			//対象ファイルをオープン
			using (System.IO.FileStream fs =
				new System.IO.FileStream(fileName,
					System.IO.FileMode.Open,
					System.IO.FileAccess.Read))
			{
				//最初の13バイトを取得
				try
				{
					read = fs.Read(buff, 0, len);
				}
				catch
				{
					read = 0;
				}
			}

			if (read != len)
			{
				return false;
			}

			//“SQLite format”という文字列の確認
			if (System.Text.Encoding.ASCII.GetString(buff) == SoftwareSettings1.CST_SQLITE_MARK)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Empties every listed table inside one transaction; on any failure the whole delete is
		/// rolled back, logged and rethrown.
		/// </summary>
		private void ClearTables()
		{
			SQliteDatabase.AppMainManeger appMainManeger = SQliteDatabase.AppMainManeger.GetInstance();

			//現在のAppMainデータを全消去
			appMainManeger.BeginTransaction();
			try
			{
				appMainManeger.DeleteAll<SQliteDatabase.ClassName>();
				appMainManeger.DeleteAll<SQliteDatabase.ClassSetting>();
				appMainManeger.DeleteAll<SQliteDatabase.EvaluationData>();
				appMainManeger.DeleteAll<SQliteDatabase.FiveStageConversionSetting>();
				appMainManeger.DeleteAll<SQliteDatabase.FiveStageRatingSetting>();
				appMainManeger.DeleteAll<SQliteDatabase.GradeSetting>();
				appMainManeger.DeleteAll<SQliteDatabase.LearningData>();
				appMainManeger.DeleteAll<SQliteDatabase.MaterialWeightSetting>();
				appMainManeger.DeleteAll<SQliteDatabase.PrintAverageData>();
				appMainManeger.DeleteAll<SQliteDatabase.PrintData>();
				appMainManeger.DeleteAll<SQliteDatabase.PrintQuestionData>();
				appMainManeger.DeleteAll<SQliteDatabase.PrintSemesterSetting>();
				appMainManeger.DeleteAll<SQliteDatabase.PrintSetting>();
				appMainManeger.DeleteAll<SQliteDatabase.RatingBaseSetting>();
				appMainManeger.DeleteAll<SQliteDatabase.RatingConversionSetting>();
				appMainManeger.DeleteAll<SQliteDatabase.RatingOfPrintAndLeaningSetting>();
				appMainManeger.DeleteAll<SQliteDatabase.RatingOfPrintAndLearningAndOtherSetting>();
				appMainManeger.DeleteAll<SQliteDatabase.RatingOfPrintAndOtherSetting>();
				appMainManeger.DeleteAll<SQliteDatabase.Student>();
				appMainManeger.DeleteAll<SQliteDatabase.UserItemAverageData>();
				appMainManeger.DeleteAll<SQliteDatabase.UserItemData>();
				appMainManeger.DeleteAll<SQliteDatabase.UserItemSemesterSetting>();
				appMainManeger.DeleteAll<SQliteDatabase.UserItemSetting>();
				appMainManeger.DeleteAll<SQliteDatabase.ViewWeightSetting>();

				appMainManeger.CommitTransaction();
			}
			catch (Exception ex)
			{
				SQliteDatabase.Log.Error(ex);
				appMainManeger.RollbackTransaction();
				throw ex;
			}
		}

		//保存先フォルダ直下にあるデータベースを移動する
		private int MoveDatabase()
		{
			// The destination comes untrimmed from the text box and the source from the settings
			// currently in effect.
			string fileMigrationDestination = txtStorageDestination.Text;
			string fileMigrationSource = this._dspCntlInfo.SaveDestinationFolder;

			if (Directory.Exists(fileMigrationDestination) == false)
			{
				return -1;
			}

			if (Directory.Exists(fileMigrationSource) == false)
			{
				return -2;
			}

			//移動対象ファイル名の取得

			string sourceFileName = Utility.AddDirectorySeparatorChar(fileMigrationSource) + SQliteDatabase.AppMainManeger.DATA_SOURCE;
			string DestinationFileName = Utility.AddDirectorySeparatorChar(fileMigrationDestination) + SQliteDatabase.AppMainManeger.DATA_SOURCE;


			if (File.Exists(sourceFileName) == false)
			{
				return -3;
			}

			//UNCかドライブの判定
			Uri dst = new Uri(DestinationFileName);
			if (dst.IsUnc == false)
			{
				//UNCでない場合はドライブの空き容量を確認

				DriveInfo[] allDrives = System.IO.DriveInfo.GetDrives();
				// The drive is matched by its first letter, and only fixed drives are checked; a
				// destination on any other drive type skips the space check.
				string dest = DestinationFileName.Substring(0, 1).ToUpper();
				bool founded = false;
				long FreeSpace = 0;
				foreach (DriveInfo d in allDrives)
				{
					if (d.Name.Substring(0, 1).ToUpper() == dest)
					{
						if (d.DriveType == DriveType.Fixed)
						{
							founded = true;
							FreeSpace = d.AvailableFreeSpace;
							break;
						}
					}
				}
				if (founded == true)
				{
					FileInfo fi = new FileInfo(sourceFileName);
					// Requires free space minus file size to be at least 1.4 times the file size,
					// i.e. free space of at least 2.4 times the size: 230 free for a 100 file
					// gives 130 < 140 and returns -4, while 250 free gives 150 and passes.
					if (FreeSpace - fi.Length < fi.Length * 1.4)
					{
						return -4;
					}
				}
			}

			//ファイルコピー
			File.Copy(sourceFileName, DestinationFileName, true);

			//元ファイルの削除
			File.Delete(sourceFileName);

			return 0;
		}

		//フォルダ書き込み権限の判定
		public static bool CheckWritePermit(string dirPath)
		{
			// Reads the folder's access list with explicit and inherited rules, each keyed by
			// security identifier.
			System.Security.AccessControl.DirectorySecurity ds =
				System.IO.FileSystemAclExtensions.GetAccessControl(new System.IO.DirectoryInfo(Utility.AddDirectorySeparatorChar(dirPath)));
			if (ds == null)
			{
				throw new Exception();
			}

			//このフォルダのアクセス権情報を取得
			System.Security.AccessControl.AuthorizationRuleCollection rules;
			rules = ds.GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier));
			if (rules == null)
			{
				throw new Exception();
			}
			bool polAllow = false;
			bool polDeny = false;

			//書き込み権を含むアクセス権情報を確認
			foreach (FileSystemAccessRule rule in rules)
			{
				//AllowかDenyかを判断
				if ((278 & (int)rule.FileSystemRights) == 278)
				{
					if (rule.AccessControlType == AccessControlType.Allow)
					{
						polAllow = true;
					}
					else if (rule.AccessControlType == AccessControlType.Deny)
					{
						polDeny = true;
					}
				}
			}

			return (polAllow && !polDeny);
		}

		private void btnSave_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// Asks the parent container, not this page's own IsSettingChanged, whether anything
			// differs.
			if(this._parent.IsSettingChanged())
			{
				Lorrelix.Dialog.Message.Show("設定値保存の前に、このPC以外でLorrelixプログラムを" + "\r\n" + "動かしていないのを確かめてください。", Lorrelix.Dialog.MessageType.Information);
				if(Lorrelix.Dialog.Message.Show("設定値が変更されています。保存しますか？", Lorrelix.Dialog.MessageType.JudgmentYesNo) == MessageResult.Yes)
				{
					this.SaveSetting();
				}
			}
		}

		private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this._parent.IsSettingChanged())
			{
				// Discarding reloads every control from the settings currently in effect via Init.
				if (Lorrelix.Dialog.Message.Show("設定値が変更されています。破棄しますか？", Lorrelix.Dialog.MessageType.JudgmentYesNo) == MessageResult.Yes)
				{
					this.Init();
				}
			}
		}

		// 匿名化したバックアップファイルを保存
		private void btnBackupAnonymous_Click(object sender, RoutedEventArgs e)
		{
			// The default file name carries the current date and time so repeated exports do not
			// clash.
			using(var ofd = new CommonSaveFileDialog("バックアップファイルを指定して下さい。"))
			{
				ofd.Filters.Add(new CommonFileDialogFilter("DBファイル", "*.db"));
				ofd.Filters.Add(new CommonFileDialogFilter("全てのファイル", "*.*"));
				ofd.RestoreDirectory = true;
				ofd.DefaultFileName = $"Lorrelix送付用バックアップ_{DateTime.Now.ToString("yyyyMMdd_HHmmss")}.db";

				if (ofd.ShowDialog() != CommonFileDialogResult.Ok)
				{
					return;
				}

				// Busyカーソル
				Mouse.OverrideCursor = Cursors.Wait;

				// Ofdファイル名をもとに書き込み処理
				Task.Factory.StartNew(() => execBackupAnonymous(ofd.FileName)).Wait(/* 安全のため、UIから見て同期処理 */);

				// Busyカーソル解除
				Mouse.OverrideCursor = null;
				return;

				#region "Ofdのファイル名をもとに、DBのStudentの中身を匿名化して保存する"
				// Works on a temporary copy of the live database: the Student table is replaced
				// with an anonymized one, the copy is saved to the chosen path, and the temporary
				// file is deleted ten seconds later. Errors are only logged.
				async Task execBackupAnonymous(string path)
				{
					try
					{
						// テンポラリファイルを作成する
						string tmpfile = System.IO.Path.GetTempPath() + "Lorrelix.tmp";
						// Overwrites any earlier temporary file of the same name.
						File.Copy(AppMainManeger.Path, tmpfile, true);

						// テンポラリファイルのDBを開いて、編集処理
						using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + tmpfile))
						using (SQLiteCommand command = conn.CreateCommand())
						{
							conn.Open();

							// Studentテーブルと同じ構造の空テーブルを作成
							new SQLiteCommand("create table _Student as select * from Student where 1 = 2", conn).ExecuteNonQuery();
							// Studentテーブルの全レコードを取得
							command.CommandText = "select * from Student";
							using (SQLiteDataReader reader = command.ExecuteReader())
							{
								const string PREFIX = "生徒";
								SQLiteTransaction tran = null;
								try
								{
									// トランザクション開始
									tran = conn.BeginTransaction();

									while (reader.Read())
									{
										using (SQLiteCommand insert = conn.CreateCommand())
										{
											// INSERTクエリ作成
											insert.CommandText = "insert into _Student(StudentId, Grade, Class, No, Gender, Name) values (@studentid, @grade, @class, @no, @gender, @name)";
											insert.Parameters.Add(new SQLiteParameter("@studentid", reader["StudentId"]));
											insert.Parameters.Add(new SQLiteParameter("@grade", reader["grade"]));
											insert.Parameters.Add(new SQLiteParameter("@class", reader["class"]));
											insert.Parameters.Add(new SQLiteParameter("@no", reader["No"]));
											insert.Parameters.Add(new SQLiteParameter() { ParameterName = "@gender", DbType = DbType.Int32, Value = 0 });
											// The name becomes the prefix plus the two-digit
											// number: No 7 gives "生徒07". Gender is set to 0 for
											// every row.
											insert.Parameters.Add(new SQLiteParameter("@name", PREFIX + string.Format("{0:00}", reader["No"])));

											// 実行
											insert.ExecuteNonQuery();

											// 確認用ログ
											Log.Debug($"StudentId:{reader["StudentId"]:d}, Grade:{reader["Grade"]:d}, Class:{reader["Class"]:d}, No:{reader["No"]:d}, Gender:{reader["Gender"]:d}, Name:{reader["Name"]}");
										}
									}
									tran.Commit();
								}
								catch (Exception)
								{
									tran?.Rollback();
								}
							}

							// 上書き（Studentテーブル削除→Tmpテーブルをリネーム）
							DbCommand command1 = conn.CreateCommand();
							// The original table is dropped and the anonymized one takes its name,
							// so the exported file holds only the anonymized student rows.
							command1.CommandText = "drop table if exists Student";
							command1.ExecuteNonQuery();
							DbCommand command2 = conn.CreateCommand();
							command2.CommandText = "alter table _Student rename to Student";
							command2.ExecuteNonQuery();

							// 閉じる
							conn.Close();
						}

						// An existing file chosen in the dialog is overwritten; the save dialog
						// has already asked the user to confirm that.
						File.Copy(tmpfile, path, true);

						// Deletion runs later in the background and is not awaited, so its outcome
						// is never observed.
						Task.Run(async () =>
						{
							await Task.Delay(10 * 1000);
							File.Delete(tmpfile);
						});
					}
					catch(Exception ex)
					{
						Log.Error(ex);
					}
				};
				#endregion
			}
		}
	}
}
