/*
 * Holds the application-wide display and settings state in one shared instance, plus a static
 * re-initialisation flag for each screen listed in InitScreenNo. Callers mark flags with
 * SetInitFlg or SetInitFlgAll, test them with GetInitFlg, and clear them with ResetInitFlg or
 * ReSetInitFlgAll. GetInfo fills the instance. When the AppConfig file exists, it copies paths,
 * switches and the school-affairs value from AppConfig and creates the main manager for the data
 * path. It then reads prefecture, send code, year, URLs and the database date through DBOperation,
 * and records the running assembly's file version. With checkDir set, it also warns when the data
 * or backup folder is not writable.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;

using SQliteDatabase;

namespace Lorrelix  //  2020.02.03 MOD 2.1.0bからを踏襲
{
    public class DisplayControlInfo
    {
        /// <summary>
        /// Created once when the type is initialised; GetInstance and the loading methods below all
        /// work on this object.
        /// </summary>
        private static readonly DisplayControlInfo _instance = new DisplayControlInfo();
        /// <summary>
        /// Set true only after AppConfig.Load succeeds in GetInfo, so the config values are copied
        /// into the instance at most once per process.
        /// </summary>
        private static bool _loadAppConfig = false;

        // 画面初期処理フラグ
        private static bool _initRequestViewpointInput = false;
        /// <summary>
        /// These flags are static fields rather than members of _instance, so every caller in the
        /// process sees the same set; all start false until a Set method runs.
        /// </summary>
        private static bool _initRequestSubquestionInput = false;
        private static bool _initRequestPortfolioInput = false;
        private static bool _initRequestUserSpecificInput = false;
        private static bool _initRequestViewpointSpreadsheet = false;
        private static bool _initRequestEvaluationMaterialList = false;
        private static bool _initRequestSubquestionSpreadsheet = false;
        private static bool _initRequestScoreDistributionTable = false;
        private static bool _initRequestClassRoster = false;
        private static bool _initRequestParaprintSetting = false;
        private static bool _initRequestUserItemSetting = false;
        private static bool _initRequestComprehensiveEvaluationSetting = false;
        private static bool _initRequestTeachingMaterialCompliance = false;
        private static bool _initRequestPersonalReport = false;
        private static bool _initRequestOverAllJudgement = false;
        private static bool _initRequestSoftwareSettings = false;
        private static bool _initRequestAutoReadView = false;

        //  学習指導要領の総則から粗点の上限値(※場合により見直しの必要有り)->現在は　3.0がmaxのようだ
        //  21.02  変更  時数を３に固定
        private const int CST_MIN_SCHOOL_AFFAIRS = 0;
        private const int CST_MAX_SCHOOL_AFFAIRS = 3;
        //  ここまで

        public enum InitScreenNo
        {
            ViewpointInput          = 0,        // 観点別学習状況：評価資料入力画面
            SubquestionInput        = 1,        // 評定：定期考査の入力
            PortfolioInput          = 2,        // 評定：自由試験/パフォーマンステスト入力
            UserSpecificInput       = 3,        // 評定：固有入力
            ViewpointSpreadsheet    = 4,        // 観点別学習状況シート画面
            EvaluationMaterialList  = 5,        // 評価資料一覧画面
            SubquestionSpreadsheet  = 6,        // 定期考査得点分布表画面
            ScoreDistributionTable  = 7,        // 固有入力得点分布表画面
            ClassRoster             = 8,        // クラス名簿
            ParaprintSetting        = 9,        // パラプリント設定画面
            UserItemSetting         = 10,       // ユーザー入力項目設定画面
            ComprehensiveEvaluationSetting = 11,// 評定項目設定画面
            TeachingMaterialCompliance = 12,    // 教材充足度画面
            PersonalReport          = 13,       // 個人票（生徒票）印刷画面
            OverAllJudgement        = 14,       // 総括判定（分布確認）画面
            SoftwareSettings        = 15,       // 初期設定画面
            /// <summary>
            /// Each member has its own static flag, a case in SetInitFlg, ResetInitFlg and
            /// GetInitFlg, and a line in SetInitFlgAll and ReSetInitFlgAll, so a new screen needs
            /// all five updated.
            /// </summary>
            AutoReadView            = 16
        }

        // ------------------------------------------------------------------
        //  生徒画面の残りインスタンスプロパティの参照先　※このプログラム中で保持することとする
        //  使用開始時は、どれも初期化状態
        // ------------------------------------------------------------------

        //  評価資料のトレンド用・・・・
        public enum Material
        {
            /// <summary>
            /// Undefined is the zero value, so SelectedMaterial reads Undefined until something
            /// assigns it; the other members follow as 1, 2 and 3.
            /// </summary>
            Undefined = 0,
            GakusyuuNoTassei,
            Wprint,
            WprintAndKakunin
        }

        //  画面の区分け用
        public enum Screen
        {
            Undefined = 0,
            SubjectSelection,
            TopScreen
        }

        /// <summary>
        /// GetInfo sets this to true once it finds the AppConfig file, and from then on GetInfo
        /// skips its whole loading block, including the database reads; nothing here sets it back
        /// to false.
        /// </summary>
        public bool ExistenceOfAppConfig { get; private set; }

        // 保存先パス
        public string SaveDestinationFolder { get; set; } = string.Empty;

        // 選択資料
        public DisplayControlInfo.Material SelectedMaterial { get; set; }

        // 科目選択画面にて登録した教科書の種類 → いまのところ
        //      1:国語　4:社会(M)　5:社会(T)
        public Common.Const.SocialStudeisType RegisteredSocialStudeisType { get; set; }

        // 選択された科目
        public Common.Const.Subject SelectedSubject { get; set; }

        // 選択された学年
        public int SelectedGrade { get; set; }

        // アプリケーション バージョン
        public string LorrelixVersion { get; set; } = string.Empty;

        // サポートURL
        public string SupportURL { get; set; } = string.Empty;

        // 生徒名簿の有無
        public bool ExistenceOfStudentList { get; set; }

        /// <summary>
        /// Filled by LoadSettingFromDB from the download URL in the application data, and reset to
        /// empty if reading that data throws.
        /// </summary>
        public string VersionCheckURL { get; set; } = string.Empty;

        // データベースの作成日
        public string DatabaseCreatedDate = string.Empty;

        // バックアップ有無
        public bool BackupEnable { get; set; }

        // 送信する有無
        public bool SendEnable { get; set; }

        // 送信コード
        public string SendCode { get; set; } = string.Empty;

        // データのバックアップ ファイル名をしまっている場所(登録状況確認で使用する　個人情報はこちらに退避)
        public string BackupFolder { get; set; } = string.Empty;

        // 都道府県番号
        public string PrefectureNumber { get; set; }

        // 学校行事等の時数
        public Common.Const.SchoolAffairsSupport SchoolAffairs { get; set; }

        /// <summary>
        /// Plain public flag; nothing in this class reads it or writes it after initialisation.
        /// </summary>
        public bool BackupThreadEndRequest = false;

        public bool SendThreadEndRequest = false;

        public int EvaluationSettingIndex = 0;

        private DisplayControlInfo()
        {
        }

        /// <summary>
        /// Returns the same object on every call; it exists from type initialisation, so its
        /// properties keep their defaults until GetInfo has run.
        /// </summary>
        public static DisplayControlInfo GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Raises only the flag matching screenNo; a value outside the named members matches no
        /// case and changes nothing.
        /// </summary>
        public static void SetInitFlg(InitScreenNo screenNo)
        {
            switch (screenNo)
            {
                case InitScreenNo.ViewpointInput:			_initRequestViewpointInput = true; break;
                case InitScreenNo.SubquestionInput:			_initRequestSubquestionInput = true; break;
                case InitScreenNo.PortfolioInput:			_initRequestPortfolioInput = true; break;
                case InitScreenNo.UserSpecificInput:		_initRequestUserSpecificInput = true; break;
                case InitScreenNo.ViewpointSpreadsheet:		_initRequestViewpointSpreadsheet = true; break;
                case InitScreenNo.EvaluationMaterialList:	_initRequestEvaluationMaterialList = true; break;
                case InitScreenNo.SubquestionSpreadsheet:	_initRequestSubquestionSpreadsheet = true; break;
                case InitScreenNo.ScoreDistributionTable:	_initRequestScoreDistributionTable = true; break;
                case InitScreenNo.ClassRoster:				_initRequestClassRoster = true; break;
                case InitScreenNo.ParaprintSetting:			_initRequestParaprintSetting = true; break;
                case InitScreenNo.UserItemSetting:			_initRequestUserItemSetting = true; break;
                case InitScreenNo.ComprehensiveEvaluationSetting: _initRequestComprehensiveEvaluationSetting = true; break;
                case InitScreenNo.TeachingMaterialCompliance:	_initRequestTeachingMaterialCompliance = true; break;
                case InitScreenNo.PersonalReport:			_initRequestPersonalReport = true; break;
                case InitScreenNo.OverAllJudgement:			_initRequestOverAllJudgement = true; break;
                case InitScreenNo.SoftwareSettings:			_initRequestSoftwareSettings = true; break;
                case InitScreenNo.AutoReadView:				_initRequestAutoReadView = true; break;
            }
        }

        /// <summary>
        /// Raises all 17 screen flags at once, the same set that ReSetInitFlgAll clears.
        /// </summary>
        public static void SetInitFlgAll()
        {
            _initRequestViewpointInput = true;
            _initRequestSubquestionInput = true;
            _initRequestPortfolioInput = true;
            _initRequestUserSpecificInput = true;
            _initRequestViewpointSpreadsheet = true;
            _initRequestEvaluationMaterialList = true;
            _initRequestSubquestionSpreadsheet = true;
            _initRequestScoreDistributionTable = true;
            _initRequestClassRoster = true;
            _initRequestParaprintSetting = true;
            _initRequestUserItemSetting = true;
            _initRequestComprehensiveEvaluationSetting = true;
            _initRequestTeachingMaterialCompliance = true;
            _initRequestPersonalReport = true;
            _initRequestOverAllJudgement = true;
            _initRequestSoftwareSettings = true;
            _initRequestAutoReadView = true;
        }
        /// <summary>
        /// Clears all 17 screen flags; afterwards GetInitFlg returns false for every screen until
        /// one is set again.
        /// </summary>
        public static void ReSetInitFlgAll()
        {
            _initRequestViewpointInput = false;
            _initRequestSubquestionInput = false;
            _initRequestPortfolioInput = false;
            _initRequestUserSpecificInput = false;
            _initRequestViewpointSpreadsheet = false;
            _initRequestEvaluationMaterialList = false;
            _initRequestSubquestionSpreadsheet = false;
            _initRequestScoreDistributionTable = false;
            _initRequestClassRoster = false;
            _initRequestParaprintSetting = false;
            _initRequestUserItemSetting = false;
            _initRequestComprehensiveEvaluationSetting = false;
            _initRequestTeachingMaterialCompliance = false;
            _initRequestPersonalReport = false;
            _initRequestOverAllJudgement = false;
            _initRequestSoftwareSettings = false;
            _initRequestAutoReadView = false;
        }

        /// <summary>
        /// Clears only the flag for screenNo and leaves the others as they are; an unnamed value is
        /// ignored.
        /// </summary>
        public static void ResetInitFlg(InitScreenNo screenNo)
        {
            switch (screenNo)
            {
                case InitScreenNo.ViewpointInput: _initRequestViewpointInput = false; break;
                case InitScreenNo.SubquestionInput: _initRequestSubquestionInput = false; break;
                case InitScreenNo.PortfolioInput: _initRequestPortfolioInput = false; break;
                case InitScreenNo.UserSpecificInput: _initRequestUserSpecificInput = false; break;
                case InitScreenNo.ViewpointSpreadsheet: _initRequestViewpointSpreadsheet = false; break;
                case InitScreenNo.EvaluationMaterialList: _initRequestEvaluationMaterialList = false; break;
                case InitScreenNo.SubquestionSpreadsheet: _initRequestSubquestionSpreadsheet = false; break;
                case InitScreenNo.ScoreDistributionTable: _initRequestScoreDistributionTable = false; break;
                case InitScreenNo.ClassRoster: _initRequestClassRoster = false; break;
                case InitScreenNo.ParaprintSetting: _initRequestParaprintSetting = false; break;
                case InitScreenNo.UserItemSetting: _initRequestUserItemSetting = false; break;
                case InitScreenNo.ComprehensiveEvaluationSetting: _initRequestComprehensiveEvaluationSetting = false; break;
                case InitScreenNo.TeachingMaterialCompliance: _initRequestTeachingMaterialCompliance = false; break;
                case InitScreenNo.PersonalReport: _initRequestPersonalReport = false; break;
                case InitScreenNo.OverAllJudgement: _initRequestOverAllJudgement = false; break;
                case InitScreenNo.SoftwareSettings: _initRequestSoftwareSettings = false; break;
                case InitScreenNo.AutoReadView: _initRequestAutoReadView = false; break;
            }
        }

        public static bool GetInitFlg(InitScreenNo screenNo)
        {
            switch (screenNo)
            {
                case InitScreenNo.ViewpointInput: return _initRequestViewpointInput;
                case InitScreenNo.SubquestionInput: return _initRequestSubquestionInput;
                case InitScreenNo.PortfolioInput: return _initRequestPortfolioInput;
                case InitScreenNo.UserSpecificInput: return _initRequestUserSpecificInput;
                case InitScreenNo.ViewpointSpreadsheet: return _initRequestViewpointSpreadsheet;
                case InitScreenNo.EvaluationMaterialList: return _initRequestEvaluationMaterialList;
                case InitScreenNo.SubquestionSpreadsheet: return _initRequestSubquestionSpreadsheet;
                case InitScreenNo.ScoreDistributionTable: return _initRequestScoreDistributionTable;
                case InitScreenNo.ClassRoster: return _initRequestClassRoster;
                case InitScreenNo.ParaprintSetting: return _initRequestParaprintSetting;
                case InitScreenNo.UserItemSetting: return _initRequestUserItemSetting;
                case InitScreenNo.ComprehensiveEvaluationSetting: return _initRequestComprehensiveEvaluationSetting;
                case InitScreenNo.TeachingMaterialCompliance: return _initRequestTeachingMaterialCompliance;
                case InitScreenNo.PersonalReport: return _initRequestPersonalReport;
                case InitScreenNo.OverAllJudgement: return _initRequestOverAllJudgement;
                case InitScreenNo.SoftwareSettings: return _initRequestSoftwareSettings;
                case InitScreenNo.AutoReadView: return _initRequestAutoReadView;
            }
            // Reached only for a value that is not a named member, such as (InitScreenNo)99, which
            // reports no pending initialisation.
            return false;
        }

        /// <summary>
        /// The loading block runs only while ExistenceOfAppConfig is false. While the AppConfig
        /// file is missing, that flag stays false, so each call reads the database settings and
        /// version again. Once the file has been seen, later calls go straight to the optional
        /// folder check. checkDir defaults to false, so a plain GetInfo() shows no dialogs.
        /// </summary>
        public static void GetInfo(bool checkDir=false)
        {
            //  設定情報はDBから取得する
            if (!_instance.ExistenceOfAppConfig)
            {
                // 機能拡張で生徒名簿に戻れるように設定したappConfig.DataPath -> _instance.SaveDestinationFolder
                if (File.Exists(SQliteDatabase.AppConfig.FILENAME))
                {
                    // Set before Load is attempted, so if Load returns false on this pass, the
                    // config values are not copied and later GetInfo calls will not enter this
                    // block to try again.
                    _instance.ExistenceOfAppConfig = true;
                    if (!_loadAppConfig)
                    {
                        var appConfig= AppConfig.GetInstance();
                        if (appConfig.Load())
                        {
                            _instance.SaveDestinationFolder = appConfig.DataPath;
                            _instance.SendEnable = appConfig.SendFlag;
                            _instance.BackupEnable = appConfig.BackupFlag;
                            _instance.BackupFolder = appConfig.BackupPath;
                            // 2020.11.28 学校行事等の時数チェック追加
                            int schoolAffairs = appConfig.SchoolAffairs;
                            // Values outside 0 to 3 fall back to 0: a stored 5 or -1 becomes 0,
                            // while 2 is kept as 2.
                            if (schoolAffairs < CST_MIN_SCHOOL_AFFAIRS || schoolAffairs > CST_MAX_SCHOOL_AFFAIRS)
                            {
                                schoolAffairs = CST_MIN_SCHOOL_AFFAIRS;
                            }
                            // The checked integer is cast straight to the enum, so 0 through 3 map
                            // to whichever SchoolAffairsSupport members carry those values.
                            _instance.SchoolAffairs = (Common.Const.SchoolAffairsSupport)schoolAffairs;
                            // Marked only after a successful Load; the main manager is then
                            // created for the data path just read, before LoadSettingFromDB runs
                            // further down on the same pass.
                            _loadAppConfig = true;
                            //  DB初期化(データ保存先から変更されている場合）
                            AppMainManeger.CreateInstance(appConfig.DataPath);
                        }
                    }
                }
                //  設定情報をDBから取得する
                LoadSettingFromDB();
                // Runs on every pass through the loading block, right after the database settings,
                // and replaces LorrelixVersion each time.
                SetApplicationVersion();
            }
            if (checkDir)
            {
                // The write-permission checks only show information messages; GetInfo carries on
                // and returns normally whatever they find.
                CheckDir();
            }
            // The checks call the settings screen (a WPF control), so they sit in a local function of
            // their own and GetInfo(false) runs without WPF.
            void CheckDir()
            {
                // The path is trimmed before the check, so leading or trailing spaces in the
                // stored folder do not affect the test.
                if ((!Lorrelix.View.SoftwareSettings1.CheckWritePermit(_instance.SaveDestinationFolder.Trim())))
                {
                    Dialog.Message.Show("データ保存先に書き込み権限がありません。\nソフトの設定を確認してください。", Dialog.MessageType.Information);
                }
                // The backup folder is checked only when backup is enabled, so an empty backup
                // path causes no message while backups are off.
                if (_instance.BackupEnable)
                {
                    if ((!Lorrelix.View.SoftwareSettings1.CheckWritePermit(_instance.BackupFolder.Trim())))
                    {
                        Dialog.Message.Show("自動バックアップフォルダーに書き込み権限がありません。\nソフトの設定を確認してください。", Dialog.MessageType.Information);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the main settings dictionary, using keys 1 to 3, and then the application data
        /// row. A missing key falls back to a default, but an empty dictionary leaves
        /// PrefectureNumber and SendCode with whatever values they already had. The second part has
        /// its own try, so a failure there resets only the URLs and the database date.
        /// </summary>
        private static void LoadSettingFromDB()
        {
            Dictionary<int, object> dic = DBOperation.GetMainnSetting();
            if (dic.Count > 0)
            {
                if (dic.ContainsKey(1))
                {
                    try
                    {
                        // The "0#" pattern pads to at least two digits: 7 gives "07", 13 stays
                        // "13" and 123 gives "123"; the string.Format wrapper leaves the text
                        // unchanged.
                        _instance.PrefectureNumber = string.Format("{0}", ((int)dic[1]).ToString("0#"));
                    }
                    catch
                    {
                        // Reached when dic[1] is not a boxed int and the cast fails; the result is
                        // the same "00" used when the key is missing.
                        _instance.PrefectureNumber = "00";
                    }
                }
                else
                {
                    _instance.PrefectureNumber = "00";
                }
                // 送信データのエラー回避
                if (dic.ContainsKey(2))
                {
                    // The stored value is taken as a string without conversion; a missing key
                    // gives an empty code rather than keeping an earlier one.
                    _instance.SendCode = (string)dic[2];
                }
                else
                {
                    _instance.SendCode = string.Empty;
                }
                //  2020.04.28 学年歴対応
                if (dic.ContainsKey(3))
                {
                    // Key 3 is passed as an int to Utility.SetCurrentYear; when the key is absent,
                    // SetCurrentYear is not called.
                    Utility.SetCurrentYear((int)dic[3]);
                }
            }
            try
            {
                //  support_url と download_urlの取得 2020.07.14 support_urlの値追加
                SQliteDatabase.AppData ad = DBOperation.GetAppDataSetting();
                // Each URL is copied only when present, so a null value keeps the previous or
                // default empty string.
                if (ad.SupportUrl!=null)
                {
                    _instance.SupportURL = ad.SupportUrl;
                }
                if (ad.DownloadUrl != null)
                {
                    _instance.VersionCheckURL = ad.DownloadUrl;
                }
                if (ad.CreatedDate != null)
                {
                    // DateTime.Parse throws on text it cannot read, and that lands in the catch
                    // below, which also clears the URLs already assigned above. In the output
                    // format, the slashes become the current culture's date separator.
                    var dtDatabase = DateTime.Parse(ad.CreatedDate);
                    _instance.DatabaseCreatedDate = string.Format("{0:yyyy/MM/dd}", dtDatabase);
                }
            }catch(Exception e)
            {
                // Any exception here, including one from a null AppData result or an unreadable
                // date, is logged, and all three values are reset to empty together.
                Log.Warn(e);
                _instance.SupportURL = string.Empty;
                _instance.VersionCheckURL = string.Empty;
                _instance.DatabaseCreatedDate = string.Empty;
            }
        }

        private static void SetApplicationVersion()
        {
            // Uses the file version resource of the running assembly's file, which can differ from
            // the assembly version.
            FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            _instance.LorrelixVersion = fileVersion.FileVersion;
        }
    }
}
