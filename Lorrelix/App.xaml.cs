using Lorrelix.Model;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using SQliteDatabase;
using Debug = System.Diagnostics.Debug;

namespace Lorrelix
{
	/// <summary>
	/// App.xaml の相互作用ロジック
	/// </summary>
	public partial class App : Application
	{
		private const string CST_APPNAME = "Lorrelix_App_exe#R5@2023";
		private const string CST_CAPTION = "Lorrelix";

		private readonly string[] _randData = new[] { "0", "1", "2", "3", "4", "5", "6", "7",
			"8", "9", "A", "B", "C", "D", "E", "F", "G", "H",
			"I", "J", "K", "L", "M", "N", "O", "P", "Q", "R",
			"S", "T", "U", "V", "W", "X", "Y", "Z" };

		//同じ設定の設定ファイルのフォルダ名
		private const string CST_FOLDER_DATA = "Data";

		//データベースファイルバックアップ先の省略値
		private const string CST_FOLDER_BACKUPDATA = "BackupData";

		//データベースファイルのバックアップ監視日時
#if DEBUG
        private const int CST_BACKUP_TASK_CYCLE_TIME = 300000; //デバックモードのバックアップ待機時間（５分）
#else
		private const int CST_BACKUP_TASK_CYCLE_TIME = 300000;  //バックアップ待機時間（５分）
#endif

#if DEBUG
        private const int CST_BACKUP_TASK_SLEEP_TIME = 1 * 1000;  //スレッドの待機時間（１秒）
#else
		private const int CST_BACKUP_TASK_SLEEP_TIME = 1 * 1000;    //スレッドの待機時間（１秒）
#endif
		private const int CST_SEND_TASK_CYCLE_TIME = 15000;
		private const int CST_SEND_TASK_SLEEP_TIME = 1 * 1000;

		private const int CST_END_MONITORING_COUNTER = 40;

#if DEBUG
        private const int CST_NUM_BACKUP_FILES = 10;   //デバックモードのバックアップファイルの保存数
#else
		private const int CST_NUM_BACKUP_FILES = 10;    //バックアップファイルの保存数
#endif
		//データ送信確認間隔（日数）
		private const int CST_SEND_INTERVAL = 1;
		private static Mutex _mutex;

		//表示の構成情報
		private DisplayControlInfo _dspCntlInfo;

		//終了時に起動する更新プログラム
		public string UpdateProgram;

		protected override void OnExit(ExitEventArgs e)
		{
			CushyScoreReadingAPI.CSR_API.Instance.CSR_Close();
			//バックアップ・送信スレッドに終了を要求
			if (_dspCntlInfo != null)
			{
				if (!_dspCntlInfo.BackupThreadEndRequest)
				{
					_dspCntlInfo.BackupThreadEndRequest = true;

				}
				// Nothing answers a stop request to the sending task (it runs Exec once and ends), so a
				// request here would hold the exit for the whole wait below.
				if (_dspCntlInfo.SendThreadEndRequest)
				{
					_dspCntlInfo.SendThreadEndRequest = true;
				}
				//Backup・Send監視
				var counter = CST_END_MONITORING_COUNTER;
				do
				{
					System.Threading.Thread.Sleep(100);
					if (!_dspCntlInfo.BackupThreadEndRequest && !_dspCntlInfo.SendThreadEndRequest)
					{
						break;
					}
					counter--;
				} while (counter > 0);
			}

			if (_mutex != null)
			{
				_mutex.ReleaseMutex();
				_mutex.Close();
				_mutex = null;
			}
			if (UpdateProgram != null)
			{
				Log.Info($">Version up start {UpdateProgram}");
				var exePath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
				exePath = "\"" + exePath + "\"";
				_ = System.Diagnostics.Process.Start(UpdateProgram, exePath);
				Log.Info($">end {exePath}");
			}
			Log.Info("application exit");
		}

		/// <summary>
		/// アプリケーション起動時の処理
		/// </summary>
		/// <param name="e"></param>
		protected override void OnStartup(StartupEventArgs e)
		{
			// アプリケーション名でミューテックスを作成する。
			_mutex = new Mutex(false, CST_APPNAME);
			if (!_mutex.WaitOne(0, false))
			{
				_mutex.Close();
				_mutex = null;
				_ = MessageBox.Show("Lorrelixは既に起動中です。アプリケーションを終了します。", CST_CAPTION);
				Shutdown();
				return;
			}

			Log.Info("startup application.");

			Log.LOG_LEVEL = Log.LOG_LEVEL_INFO;

			// 表示の構成情報を取得する
			_dspCntlInfo = DisplayControlInfo.GetInstance();
			try
			{
				DisplayControlInfo.GetInfo(false);
			}
			catch (DirectoryNotFoundException)
			{
				_ = Dialog.Message.Show("データベースファイルが見つかりません。", Dialog.MessageType.Information);
				Shutdown();
				return;
			}

			//メインウインドウのインスタンスを取得
			MainWindow mWindow = new MainWindow();
			//メインウインドウを非表示
			mWindow.Hide();

			MakeDatabaseDefaultFolder();
			MakeBackupDefaultFolder();

			//メインウインドウ表示する画面を取得
			int screenNo = GetFirstDisplayScreenNo();

			//非表示設定値がされていないかチェック
			if (screenNo == 0)
			{
				SelectSubject selSubjectWindow = new SelectSubject(mWindow);
				_ = selSubjectWindow.ShowDialog();
				if (selSubjectWindow.SettingState == 0)
				{
					//初期化設定ウインドウ
					InitialSettingWindow initWindow = new InitialSettingWindow(false);
					initWindow.TargetSubjects = selSubjectWindow.SelectedInf;
					_ = initWindow.ShowDialog();

					DisplayControlInfo.GetInfo(false);
					if (!_dspCntlInfo.ExistenceOfAppConfig)
					{
						mWindow.CloseRequest = true;
						mWindow.Close();
						Shutdown();
						return;
					}
					//教科・学年の保存
					SaveSubjectAndGrade(selSubjectWindow.SelectedInf);
					//初期化完了
					AppMainManeger.CreateInstance(AppConfig.GetInstance().DataPath);

					mWindow.ClassListDisplayRequest = initWindow.ClassListDisplayRequest;

					ExecuteBackupThread();
					ExecuteSendThread();

					mWindow.Show();
					return;
				}
				mWindow.CloseRequest = true;
				mWindow.Close();
				Shutdown();
				return;
			}
			else
			{//設定値がされている（次回以降の起動）
				if (screenNo == (int)DisplayControlInfo.Screen.SubjectSelection)
				{
					//初期化完了
					AppMainManeger.CreateInstance(AppConfig.GetInstance().DataPath);
					//教科選択画面
					SelectSubject selSubjectWindow = new SelectSubject(mWindow);
					_ = selSubjectWindow.ShowDialog();
					if (selSubjectWindow.SelectedInf != -1)
					{
						//教科・学年の保存
						SaveSubjectAndGrade(selSubjectWindow.SelectedInf);
						//メインウインドウの教科・学年の表示更新
						mWindow.SetSubjectAndGrade();
						CurrentTargetModel.Instance.Update();
					}
					if (selSubjectWindow.SettingState == 0)
					{
						//初期化設定ウインドウ
						InitialSettingWindow initWindow = new InitialSettingWindow(false);
						initWindow.TargetSubjects = selSubjectWindow.SelectedInf;
						_ = initWindow.ShowDialog();
						mWindow.ClassListDisplayRequest = initWindow.ClassListDisplayRequest;
						//メインウインドウを表示
						mWindow.Show();
					}
					ExecuteBackupThread();
					ExecuteSendThread();
					return;
				}

				AppMainManeger.CreateInstance(AppConfig.GetInstance().DataPath);
				ExecuteBackupThread();
				ExecuteSendThread();
				mWindow.Show();
			}
		}
		/// <summary>
		/// データベースの保存用フォルダが存在しない場合は作成する
		/// </summary>
		private void MakeDatabaseDefaultFolder()
		{
			//省略時のデータ保存先の作成
			string efolder = System.IO.Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\" + CST_FOLDER_DATA;
			try
			{
				if (!Directory.Exists(efolder))
				{
					_ = Directory.CreateDirectory(efolder);
				}
			}
			catch (Exception ex)
			{
				var traceinfo = "省略時のデータ保存先のディレクトリーの作成に失敗しました。\r\n";
				Log.Error(ex, traceinfo);
				traceinfo += ex.Message;
				_ = Dialog.Message.Show(traceinfo, Dialog.MessageType.Information);
			}
		}
		/// <summary>
		/// データベースのバックアップ用フォルダが存在しない場合は作成する
		/// </summary>
		private void MakeBackupDefaultFolder()
		{
			//省略時のデータバックアップ先の作成
			string bfolder = System.IO.Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\" + CST_FOLDER_BACKUPDATA;
			try
			{
				if (!Directory.Exists(bfolder))
				{
					_ = Directory.CreateDirectory(bfolder);
				}
			}
			catch (Exception ex)
			{
				var traceinfo = "省略時のデータバックアップ先のディレクトリーの作成に失敗しました。\r\n";
				Log.Error(ex, traceinfo);

				traceinfo += ex.Message;
				_ = Dialog.Message.Show(traceinfo, Dialog.MessageType.Information);
			}
		}
		/// <summary>
		/// メインウインドウ表示する画面を取得
		/// </summary>
		/// <returns>メインウインドウ表示する画面</returns>
		private int GetFirstDisplayScreenNo()
		{
			if (_dspCntlInfo.ExistenceOfAppConfig == false)
			{
				return 0;
			}
			var info = new StartUpScreenInformation();
			var screen = info.Get();
			if (screen == DisplayControlInfo.Screen.Undefined)
			{
				//データが無い場合、全面で保存
				return (int)DisplayControlInfo.Screen.TopScreen;
			}
			else
			{
				return (int)screen;
			}
		}
		/// <summary>
		/// 教科・学年の保存
		/// </summary>
		/// <param name="subjectNo">教科配列のインデックス</param>
		private void SaveSubjectAndGrade(int subjectNo)
		{
			try
			{
				var info = new SelectedSubjectInformation();
				info.Save(subjectNo);
			}
			catch (Exception ex)
			{
				var traceinfo = "教科と学年の保存に失敗しました。\r\n";
				Log.Error(ex, traceinfo);

				traceinfo += ex.Message;
				Dialog.Message.Show(traceinfo, Dialog.MessageType.Information);
			}
		}
		/// <summary>
		/// データベースファイルのバックアップスレッドを実行
		/// </summary>
		private void ExecuteBackupThread()
		{
			// スレッド処理
			var waitTime = CST_BACKUP_TASK_CYCLE_TIME;
			_ = Task.Run(() =>
			{
				while (true)
				{
					System.Threading.Thread.Sleep(CST_BACKUP_TASK_SLEEP_TIME);
					//終了要求が来たか？
					if (_dspCntlInfo.BackupThreadEndRequest)
					{//終了要求が来ている
						//バックアップスレッドが終了を指示したことをしらせる。
						_dspCntlInfo.BackupThreadEndRequest = false;
						return;
					}
					waitTime -= CST_BACKUP_TASK_SLEEP_TIME;
					if (waitTime <= 0)
					{
						//処理実行
						DoBackupProc();
						//処理終了後に終了要求が来たか？
						if (_dspCntlInfo.BackupThreadEndRequest)
						{//終了要求が来ている
							//バックアップスレッドが終了を指示したことをしらせる。
							_dspCntlInfo.BackupThreadEndRequest = false;
							return;
						}
						waitTime = CST_BACKUP_TASK_CYCLE_TIME;
					}
				}
			});
		}
		/// <summary>
		/// 送信スレッドを実行
		/// </summary>
		private void ExecuteSendThread()
		{
			if (!_dspCntlInfo.SendEnable)
			{
				//送信を行わない（レファレンス版）
				return;
			}
			var lastSent = AppConfig.GetInstance().LastDataSent;
			if ( string.IsNullOrEmpty(lastSent))
			{
				//初回
				var nowTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
				AppConfig.GetInstance().LastDataSent = nowTime;
				AppConfig.GetInstance().Save();
				return;
			}
			// スレッド処理
			var _sendModel = ScoreStatistics.Instance;
			var sentTime = DateTime.Parse(lastSent);
			TimeSpan day = (DateTime.Now - sentTime);
			if (day.Days >= CST_SEND_INTERVAL)
			{
				_sendModel.SendComplete += new EventHandler<ScoreStatistics.SendResultArgs>(SendComplete);
				_ = Task.Run(() =>
				{
					_sendModel.Exec();
				});
			}
		}

		public void SendComplete(object sender, ScoreStatistics.SendResultArgs args)
		{
			var model = ScoreStatistics.Instance;
			model.SendComplete -= new EventHandler<ScoreStatistics.SendResultArgs>(SendComplete);
			if (args.result)
			{
				Log.Info("send data completed.");

				var sendTime = args.sentTime.ToString("yyyy/MM/dd HH:mm:ss");
				AppConfig.GetInstance().LastDataSent = sendTime;
				AppConfig.GetInstance().Save();
			}
		}

		/// <summary>
		/// データベースファイルのバックアップ処理
		/// </summary>
		private void DoBackupProc()
		{
			try
			{
				Log.Info("begin buckup proc.");
				//バックアップを行わない場合は終了する。
				if (_dspCntlInfo.BackupThreadEndRequest)
				{
					return;
				}
				if (!_dspCntlInfo.BackupEnable)
				{
					return;
				}
				var list = AppMainManeger.GetInstance().GetList(new SQLiteWrapper.DBVersion());
				if (list.Count < 1)
				{
					return;
				}
				//最終更新日時の取得
				var lastModified = list.First().LastModified;

				string localLastModified;
				//最終更新日時の取得
				{
					localLastModified = AppConfig.GetInstance().LastModified;
				}
				//最終更新日時のチェック
				if (lastModified == localLastModified)
				{
					//前回のバックアップから変更がない
					return;
				}
				//バックアップ先のフォルダを存在チェック、存在しない場合は終了する。
				var dataSourcePath = AppMainManeger.DATA_SOURCE;
				string src = Utility.AddDirectorySeparatorChar(_dspCntlInfo.SaveDestinationFolder)
					+ dataSourcePath;
				if (!File.Exists(src))
				{//データベースが存在しないのでバックアップの処理はしない
					return;
				}

				if (!Directory.Exists(_dspCntlInfo.BackupFolder))
				{//バックアップフォルダが存在しない
					return;
				}
				var d = new DirectoryInfo(_dspCntlInfo.BackupFolder);
				var fileNameBase = Path.GetFileNameWithoutExtension(dataSourcePath);
				var files = d.EnumerateFiles(fileNameBase + "*", SearchOption.TopDirectoryOnly);

				//同じ日付のバックアップファイルがあれば削除
				foreach (var file in files)
				{
					if (file.LastWriteTime.Date == DateTime.Today.Date)
					{
						File.Delete(file.FullName);
						files = d.EnumerateFiles(fileNameBase + "*", SearchOption.TopDirectoryOnly);
					}
				}

				//バックアップファイルの保存数分削除する
				while (files.Count() > (CST_NUM_BACKUP_FILES - 1))
				{
					files = files.OrderBy(s => s.LastWriteTime);
					File.Delete(files.ElementAt(0).FullName);
					files = d.EnumerateFiles(fileNameBase + "*", SearchOption.TopDirectoryOnly);
				}

				string[] splits = dataSourcePath.Split('.');
				var now = DateTime.Now;
				var date = now.ToString("yyyyMMddHHmmssfff") ?? "";
				var rand = this.GetRandomString(8);
				string dst = Utility.AddDirectorySeparatorChar(_dspCntlInfo.BackupFolder)
					+ splits[0] + "_" + date + "_" + rand + "." + splits[1];

				if (File.Exists(dst))
				{//理論上起こりえないが、まれに同じ名前のファイルが存在する場合はバックアップしない。
					return;
				}
				//バックアップ
				try
				{
					//最終更新日時の保存
					AppConfig.GetInstance().LastModified = lastModified;
					AppConfig.GetInstance().Save();
					File.Copy(src, dst, true);
					Log.Info("backup: {0}", dst);
				}
				catch (Exception ex2)
				{
					Log.Error(ex2);
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
			Log.Info("end buckup proc.");
		}
		/// <summary>
		/// ランダムな文字列を取得
		/// </summary>
		/// <param name="count">取得する文字数</param>
		/// <returns>ランダムな文字列</returns>
		private string GetRandomString(int count)
		{
			var wk = string.Empty;
			var name = Dns.GetHostName();
			var seed = 0;
			try
			{
				seed = Environment.TickCount + GetNumber(name);
			}
			catch
			{
				seed = Environment.TickCount;
			}
			var rand = new Random(seed);

			for (int i = 0; i < count; i++)
			{
				var idx = rand.Next(0, _randData.Length);
				wk += _randData[idx];
			}
			return wk;
		}
		/// <summary>
		/// 文字列から得られる数値を取得
		/// </summary>
		/// <param name="name">文字列</param>
		/// <returns>文字列から得られた数値</returns>
		private int GetNumber(string name)
		{
			if (string.IsNullOrWhiteSpace(name))
			{
				return 337;
			}
			var bytes = Encoding.Unicode.GetBytes(name);
			var value = 0;

			for (int i = 0; i < name.Length; i++)
			{
				value += bytes[i];
			}
			return value;
		}
		/// <summary>
		/// 送信処理
		/// </summary>
		private void DoSendProc()
		{
			if (_dspCntlInfo.SendThreadEndRequest)
			{
				return;
			}
			//送信する場合
			if (!_dspCntlInfo.SendEnable)
			{
				return;
			}
			return;
		}
	}
}
