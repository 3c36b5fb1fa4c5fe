/*
 * Keeps one static instance of the main SQLite database wrapper. For a new file it creates the
 * tables and the change-tracking triggers, and it upgrades an older file step by step up to
 * VERSION. CreateInstance builds the instance for a directory, stores the file path in Path and
 * then runs RestorePrintSetting, which uses unit and print-attribute data from the AppDataManeger
 * singleton to generate print settings for grade settings that have none. OnUpdateVersion compares
 * the stored version as a System.Version and runs each VerUp step whose target is newer, then
 * records newVersion. Two of those steps call UpdateAppData, which snapshots scores, swaps the
 * AppData file for AppDataNew.db, recomputes score maxima and A/B/C boundaries, and rewrites each
 * student's PrintData scores in one transaction.
 */
using SQliteDatabase;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace SQliteDatabase
{
    /// <summary>
    /// データベースクラスのラッピングクラスです。
    /// </summary>
    internal class AppMainManeger : SQLiteWrapper
    {
        /// <summary>
        /// データソース定数
        /// </summary>
        public static readonly string DATA_SOURCE = "AppMain.db";
        /// <summary>
        /// データベースバージョン定数
        /// </summary>
        public static readonly string VERSION = "1.1.1";

        /// <summary>
        /// インスタンス
        /// </summary>
        private static AppMainManeger _instance = null;
        /// <summary>
        /// アプリディレクトリパス
        /// </summary>
        public static string Path { get; private set; }
        /// <summary>
        /// データベースを作り直したときに、得点状況を最新にするためのアイテムです。
        /// </summary>
        public class UpdateViewScoreItem
        {
            /// <summary>
            /// PrintSettingId of the setting to recompute. UpdateAppData looks it up again with
            /// First() in the settings reloaded after UpdatePrintSetting, so the id must still
            /// exist there or that call throws.
            /// </summary>
            public int? printSettingId { get; set; }
            /// <summary>
            /// StudentId of the student whose stored PrintData rows are rewritten. UpdateAppData
            /// also resolves it with First() against its student snapshot.
            /// </summary>
            public int? studentId { get; set; }
            /// <summary>
            /// Selects PrintData rows by PrintType. Both places in UpdateAppData that build items
            /// pass 1 here.
            /// </summary>
            public int? printType { get; set; }
            /// <summary>
            /// Side code built from the two flags: 1 for front only, 2 for back only and 3 for
            /// both. It stays null when neither flag is set.
            /// </summary>
            public int? surface { get; set; }
            /// <summary>
            /// Collapses the front/back flags into one surface code, so callers pass the pair
            /// returned by CheckViewScoreModifiedTassei unchanged. Example: front true and back
            /// false gives surface 1.
            /// </summary>
            public UpdateViewScoreItem(int? printSettingId, int? studentId, int? printType, bool front, bool back)
            {
                // The three ids are stored as given, including nulls. Lookups by these ids use ==
                // on nullable ints, so a null id matches only a null id.
                this.printSettingId = printSettingId;
                this.studentId = studentId;
                this.printType = printType;
                // When both flags are false, no branch runs and surface stays null. UpdateAppData
                // then passes surface ?? 0, and UpdateViewScoreMod inserts nothing for 0. Items
                // are only queued there when at least one flag is true.
                if (front && !back) this.surface = 1;
                else if (!front && back) this.surface = 2;
                else if (front && back) this.surface = 3;
            }
        }
        /// <summary>
        /// プリントの得点情報
        /// </summary>
        private class PrintScore
        {
            /// <summary>
            /// Total of the Score values of all attributes whose view is 知 on one print sheet.
            /// MakePrintSetting and UpdatePrintSetting copy it into ScoreOfKnowledge1 or
            /// ScoreOfKnowledge2.
            /// </summary>
            public int Knowlage;
            /// <summary>
            /// Total of the Score values of attributes whose view is 思, copied the same way into
            /// ScoreOfThinking1 or ScoreOfThinking2.
            /// </summary>
            public int Thinking;
            /// <summary>
            /// Raw Score text of the last 主 attribute seen. It starts as an empty string, so a
            /// sheet without such an attribute reports "".
            /// </summary>
            public string Subjective = "";
        }
        /// <summary>
        /// プライベートコンストラクター
        /// </summary>
        /// <param name="path">ディレクトリパス</param>
        private AppMainManeger(string path) : base(path + AppMainManeger.DATA_SOURCE, AppMainManeger.VERSION)
        {


        }
        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        /// <param name="path">保存パス</param>
        /// <returns>インスタンス</returns>
        public static AppMainManeger CreateInstance(string path)
        {
            // A null path is treated as empty, so the database is opened by its bare file name,
            // relative to the process working directory.
            if (path == null) path = "";
            // Only a non-empty path is normalized and checked. The empty case skips both the
            // separator and the directory test.
            if (path != "")
            {
                // Appends a separator so that path + DATA_SOURCE forms a file inside the
                // directory. Example: "C:\data" becomes "C:\data\" and the database becomes
                // "C:\data\AppMain.db". A path already ending in "/" is left as it is.
                if (!path.EndsWith(@"\") && !path.EndsWith("/")) path += @"\";
                // A missing directory throws before any instance is built. Whatever _instance held
                // before stays unchanged.
                if (!Directory.Exists(path))
                {
                    // Raised without a message. Callers see only the exception type.
                    throw new DirectoryNotFoundException();
                }
            }
            // Each call replaces the static _instance, so GetInstance afterwards returns the most
            // recently created object. The previous instance is not closed here.
            _instance = new AppMainManeger(path);
            // Path receives the full file path, directory plus AppMain.db, not just the directory.
            // Example: "C:\data\AppMain.db".
            AppMainManeger.Path = path + AppMainManeger.DATA_SOURCE;
            // Runs on every creation, after the base constructor has returned. Print settings
            // missing for any grade setting's basic data code are therefore generated before the
            // instance is handed out.
            _instance.RestorePrintSetting();
            // Returns the same object that was just stored in _instance.
            return _instance;
        }

        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        /// <returns>インスタンス</returns>
        public static AppMainManeger GetInstance()
        {
            // Lazy first use. Without an earlier CreateInstance, the database opens as AppMain.db
            // in the working directory, and RestorePrintSetting runs as part of that creation.
            if (AppMainManeger._instance == null)
            {
                // Passing null goes through the empty-path branch of CreateInstance, so no
                // directory check is made.
                return AppMainManeger.CreateInstance(null);
            }
            // Later calls return the stored object without reopening anything.
            return AppMainManeger._instance;
        }

        /// <summary>
        /// データベース名を取得します
        /// </summary>
        /// <returns>データベース名</returns>
        public string GetDatabaseName()
        {
            // Returns only the constant file name, not the directory-qualified Path set by
            // CreateInstance.
            return DATA_SOURCE;
        }

        /// <summary>
        /// データベースの生成
        /// </summary>
        /// <returns>実行結果コード</returns>
        protected override int OnCreate()
        {
            /* 必要なテーブルの生成 */
            CreateTable<MainSetting>();
            CreateTable<GradeSetting>();
            CreateTable<PrintSetting>();
            CreateTable<UserItemSetting>();
            CreateTable<ViewWeightSetting>();
            CreateTable<MaterialWeightSetting>();
            CreateTable<PrintSemesterSetting>();
            CreateTable<UserItemSemesterSetting>();
            CreateTable<Student>();
            CreateTable<PrintData>();
            CreateTable<PrintQuestionData>();
            CreateTable<LearningData>();
            CreateTable<UserItemData>();
            CreateTable<EvaluationData>();
            CreateTable<FiveStageConversionSetting>();
            CreateTable<FiveStageRatingSetting>();
            CreateTable<RatingBaseSetting>();
            CreateTable<RatingConversionSetting>();
            CreateTable<RatingOfPrintAndLeaningSetting>();
            CreateTable<RatingOfPrintAndLearningAndOtherSetting>();
            CreateTable<RatingOfPrintAndOtherSetting>();
            CreateTable<PrintAverageData>();
            CreateTable<UserItemAverageData>();
            CreateTable<ClassSetting>();
            CreateTable<ClassName>();
            // ExtStatistics is the same table that VerUp_10X_110 adds to older files, so new and
            // upgraded databases end up with the same table set.
            CreateTable<ExtStatistics>();
            // Runs after all tables exist, because each trigger is attached to one of them by
            // name. The trigger bodies write to DBVersion.LastModified.
            SetTrigger();
            // A fixed result code of 1 handed back to the base class.
            return 1;
        }

        /// <summary>
        /// データベースアップデート処理
        /// </summary>
        /// <param name="newVersion">新しいバージョン</param>
        /// <param name="oldVersion">古いバージョン</param>
        protected override void OnUpdateVersion(string newVersion, string oldVersion)
        {

            // Records both version strings before any step runs, which helps tell which upgrade
            // path was taken.
            Log.Info("tag", "OnUpdateVersion() newVersion:" + newVersion + " oldVersion:" + oldVersion);
            // A stored version that is null or empty is treated as the oldest layout. Only the
            // GradeSetting.BasicDataCode2 column is ensured, then newVersion is stamped and the
            // method returns without running any VerUp step.
            if (oldVersion == null || oldVersion.Length == 0)
            {
                // 1を超えたあたりのバージョン
                bool hasColBasicDataCode2 = false;
                foreach (IDictionary<string, object> result in this.ExecuteReader("PRAGMA table_info('GradeSetting')"))
                {
                    if ((string)result["name"] == "BasicDataCode2")
                    {
                        hasColBasicDataCode2 = true;
                        break;
                    }
                }
                // Adding the column only when it is absent lets this branch run again on the same
                // file without a duplicate-column error.
                if (!hasColBasicDataCode2)
                {
                    this.ExecuteQuery("alter table GradeSetting add BasicDataCode2 TEXT");
                }
                // Stamps the target version right away, so later starts take the System.Version
                // path below.
                UpdateDatabaseVersion(newVersion);
                return;
            }
            // System.Version compares part by part, so "1.0.10" counts as newer than "1.0.9". A
            // plain string comparison would order them the other way. A malformed stored string
            // throws here.
            Version ver_old = new Version(oldVersion);
            Version ver_new = new Version(newVersion);
            // Each step is gated only on the old version, so the steps run one after another in
            // ascending order. Example: an old version of 1.0.5 runs VerUp_105_106, VerUp_106_107,
            // VerUp_10X_110 and VerUp_110_111, but not the 1.0.8 file swap.
            if (ver_old < new Version("1.0.1")) VerUp_100_101();
            if (ver_old < new Version("1.0.2")) VerUp_101_102();
            if (ver_old < new Version("1.0.3")) VerUp_102_103();
            if (ver_old < new Version("1.0.4")) VerUp_103_104();
            if (ver_old < new Version("1.0.5")) VerUp_104_105();
            if (ver_old < new Version("1.0.6")) VerUp_105_106();
            if (ver_old < new Version("1.0.7")) VerUp_106_107();
            // The file swap applies only to an old version at or above 1.0.7 and below 1.0.8.
            if (ver_old < new Version("1.0.8") && ver_old >= new Version("1.0.7"))
            {
                /* バージョン1.0.7->1.0.8のバージョンアップ */
                string oldAppDataFile = AppDataManeger.DATA_SOURCE;
                string newAppDataFile = "AppDataNew.db";
                // Swaps only when both files exist. The old file is deleted first because
                // FileInfo.MoveTo throws when the target already exists.
                if (File.Exists(oldAppDataFile) && File.Exists(newAppDataFile))
                {
                    File.Delete(oldAppDataFile);
                    FileInfo fileInfo = new FileInfo(newAppDataFile);
                    fileInfo.MoveTo(oldAppDataFile);
                }
            }
            // Adds the ExtStatistics table for any file older than 1.1.0.
            if (ver_old < new Version("1.1.0")) VerUp_10X_110();
            // Runs UpdateAppData for any file older than 1.1.1. A file older than 1.0.7 therefore
            // runs UpdateAppData twice, once through VerUp_106_107 and once here.
            if (ver_old < new Version("1.1.1")) VerUp_110_111();
            // Reached only when no step threw. VerUp_100_101 rethrows its errors, so on failure
            // the stored version stays old and the chain runs again on the next start.
            UpdateDatabaseVersion(newVersion);
        }
        /// <summary>
        /// データベースアップデート終了処理
        /// </summary>
        protected override void OnFinishInitialize()
        {
            // The same AppDataNew.db swap as in the 1.0.7 upgrade path. As the finishing hook, it
            // is not tied to any version.
            string oldAppDataFile = AppDataManeger.DATA_SOURCE;
            string newAppDataFile = "AppDataNew.db";
            // Runs only when both files are present. Otherwise it does nothing, so calling it
            // repeatedly is harmless once the new file has been moved.
            if(File.Exists(oldAppDataFile) && File.Exists(newAppDataFile))
            {
                // Delete must come before MoveTo, because MoveTo does not overwrite an existing
                // file.
                File.Delete(oldAppDataFile);
                FileInfo fileInfo = new FileInfo(newAppDataFile);
                fileInfo.MoveTo(oldAppDataFile);
            }
        }

        //Version 1.0.1へのバージョンアップ
        /// <summary>
        /// バージョン1.0.1へのバージョンアップ
        /// </summary>
        private void VerUp_100_101()
        {
            // Marks the start of the step. The matching end entry is written only on success.
            Log.Info("begin version up");
            /* PrintSettingテーブルのカラムを追加 */
            try
            {
                /* 必要なテーブルの生成 */
                this.ExecuteQuery("pragma foreign_key = off");
                // This transaction is opened with plain SQL, not with BeginTransaction. It is
                // committed after the table rebuild, before the second phase opens its own
                // transaction.
                this.ExecuteQuery("begin transaction");
                this.ExecuteQuery("select type, sql from sqlite_schema where tbl_name = 'PrintSetting'");
                StringBuilder sql = new StringBuilder();
                /* PrintSettingの再定義 */
                sql.Append("CREATE TABLE new_PrintSetting(");
                // The rebuilt table keeps 18 columns in a fixed order. The copy below is
                // positional, so the old PrintSetting must have exactly these columns in this
                // order.
                sql.Append("PrintSettingId INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,");
                sql.Append("BasicDataCode TEXT NOT NULL,");
                sql.Append("Grade INTEGER NOT NULL,");
                sql.Append("Subject INTEGER NOT NULL,");
                sql.Append("UnitNumber TEXT,");
                sql.Append("UnitName TEXT,");
                sql.Append("Semester INTEGER,");
                sql.Append("ScoreOfKnowledge INTEGER,");
                sql.Append("ScoreOfThinking INTEGER,");
                sql.Append("ScoreOfKnowledge1 INTEGER,");
                sql.Append("ScoreOfThinking1 INTEGER,");
                sql.Append("ScoreOfKnowledge2 INTEGER,");
                sql.Append("ScoreOfThinking2 INTEGER,");
                sql.Append("ScoreOfSubjective TEXT,");
                sql.Append("AbBoundaryOfKnowledge INTEGER,");
                sql.Append("BcBoundaryOfKnowledge INTEGER,");
                sql.Append("AbBoundaryOfThinking INTEGER,");
                sql.Append("BcBoundaryOfThinking INTEGER)");
                this.ExecuteQuery(sql.ToString());
                // "select *" copies values by position, not by name. Each old column lands in the
                // new column at the same index.
                this.ExecuteQuery("insert into new_PrintSetting select *from PrintSetting");
                // Drop-and-rename is how SQLite changes existing column definitions. The renamed
                // table takes over the original name.
                this.ExecuteQuery("drop table PrintSetting");
                this.ExecuteQuery("alter table new_PrintSetting rename to PrintSetting");
                // The print-code and unit-order columns are appended after the rebuild. Existing
                // rows get NULL or the declared default.
                this.ExecuteQuery("alter table PrintSetting add column PrintCodeFront text");
                this.ExecuteQuery("alter table PrintSetting add column PrintCodeBack text");
                this.ExecuteQuery("alter table PrintSetting add column UnitOrder integer default 0");
                // SQLite only allows adding a NOT NULL column when it has a non-null default, so
                // existing rows receive 0 here.
                this.ExecuteQuery("alter table PrintSetting add column UnitOrderDefault integer not null default 0");
                this.ExecuteQuery("pragma foreign_key_check");
                // Commits the table rebuild. A failure in the loop below can no longer undo it.
                this.ExecuteQuery("commit");
                this.ExecuteQuery("pragma foreign_key = on");
                /* テーブルの再生成とプリント情報の更新 */
                BeginTransaction();
                // Second phase: fills the new columns of each PrintSetting from the AppData
                // BasicDataUnitInfo records.
                foreach (PrintSetting item in GetList<PrintSetting>(new PrintSetting()))
                {
                    // The AppData lookup is made with a model carrying the row's BasicDataCode and
                    // UnitNumber.
                    List<BasicDataUnitInfo> list = AppDataManeger.GetInstance().GetList<BasicDataUnitInfo>(new BasicDataUnitInfo()
                    {
                        BasicDataCode = item.BasicDataCode,
                        UnitNumber = item.UnitNumber
                    });
                    // Exactly one match: its UnitOrder goes into both UnitOrder and
                    // UnitOrderDefault, and its front and back print codes are copied.
                    if (list.Count == 1)
                    {
                        item.UnitOrder = list[0].UnitOrder;
                        item.UnitOrderDefault = list[0].UnitOrder;
                        item.PrintCodeFront = list[0].FrontPrintCode;
                        item.PrintCodeBack = list[0].BackPrintCode;
                    }
                    else if (list.Count == 2)
                    {
                        // Two matches are told apart by UnitName. If the name does not equal the
                        // first one's, the second is used even if it matches neither. A null
                        // UnitName throws here, and the catch rolls back and rethrows.
                        if (item.UnitName.Equals(list[0].UnitName))
                        {
                            item.UnitOrder = list[0].UnitOrder;
                            item.UnitOrderDefault = list[0].UnitOrder;
                            item.PrintCodeFront = list[0].FrontPrintCode;
                            item.PrintCodeBack = list[0].BackPrintCode;
                        }
                        else
                        {
                            item.UnitOrder = list[1].UnitOrder;
                            item.UnitOrderDefault = list[1].UnitOrder;
                            item.PrintCodeFront = list[1].FrontPrintCode;
                            item.PrintCodeBack = list[1].BackPrintCode;
                        }
                    }
                    // Every row is written back. Rows with zero or more than two matches keep the
                    // column defaults, for example UnitOrder 0.
                    Update<PrintSetting>(item);
                }
                // Commits the second phase, which was opened through BeginTransaction.
                CommitTransaction();
                Log.Info("end version up");
            }
            catch (Exception ex)
            {
                // Errors are logged and rolled back, then rethrown so that OnUpdateVersion stops
                // before stamping the new version.
                Log.Error(ex);
                RollbackTransaction();
                throw;
            }
        }
        /// <summary>
        /// バージョン1.0.2へのバージョンアップ
        /// </summary>
        private void VerUp_101_102()
        {
            // Students are updated first, in their own transaction, then print settings in
            // another.
            Log.Info("begin version up");
            /* 生徒データ */
            List<Student> students = GetList<Student>(new Student());
            BeginTransaction();
            // Gender codes are remapped 0 to 1 and 1 to 2. The else-if stops a 0 from being
            // shifted twice to 2. Other values are kept.
            foreach (Student student in students)
            {
                /* 性別変更：0->1 1->2 */
                if (student.Gender == 0) student.Gender = 1;
                else if (student.Gender == 1) student.Gender = 2;
                // Every student is written back, including those whose gender was not changed.
                Update<Student>(student);
            }
            CommitTransaction();

            /* プリント情報の更新 */
            List<PrintSetting> printSettings = GetList<PrintSetting>(new PrintSetting());
            // Separate transaction for the print setting boundaries, independent of the student
            // commit above.
            BeginTransaction();
            foreach (PrintSetting printSetting in printSettings)
            {
                /* 学び方プリント */
                if (printSetting.BasicDataCode.ElementAt(0) == '2')
                {
                    // Each row has its own try, so a failure skips only that setting and the loop
                    // goes on.
                    try
                    {
                        // Looks up the unit information by the setting's front print code. Only
                        // settings whose basic data code starts with '2' get here.
                        List<BasicDataUnitInfo> search_result = AppDataManeger.GetInstance().GetList<BasicDataUnitInfo>(new BasicDataUnitInfo() { FrontPrintCode = printSetting.PrintCodeFront });
                        // With no match, the setting is left unchanged and not written.
                        if (search_result.Count > 0)
                        {
                            BasicDataUnitInfo dataInfo = search_result.First();
                            /* 評価規準 */
                            printSetting.AbBoundaryOfKnowledge = int.Parse(dataInfo.AbBoundaryOfKnowledge);
                            // The boundary texts are parsed as whole points, the same way
                            // MakePrintSetting handles '2' codes. Non-integer text throws a
                            // FormatException, which is logged, and that row is skipped.
                            printSetting.BcBoundaryOfKnowledge = int.Parse(dataInfo.BcBoundaryOfKnowledge);
                            printSetting.AbBoundaryOfThinking = int.Parse(dataInfo.AbBoundaryOfThinking);
                            printSetting.BcBoundaryOfThinking = int.Parse(dataInfo.BcBoundaryOfThinking);
                            Update<PrintSetting>(printSetting);
                        }
                    }
                    catch(Exception ex)
                    {
                        // Logged without rethrowing, so the remaining settings and the commit
                        // still run.
                        Log.Error(ex);
                    }
                }
            }
            // Commits every boundary update that succeeded.
            CommitTransaction();
            Log.Info("end version up");
        }
        /// <summary>
        /// バージョン1.0.3へのバージョンアップ
        /// </summary>
        private void VerUp_102_103()
        {
            Log.Info("begin version up");
            try
            {
                // Each of these 25 tables gets an update trigger and a delete trigger. The same
                // list appears in SetTrigger, and ExtStatistics is in neither.
                List<string> trigTableNames = new List<string>()
                {
                    "ClassName", "ClassSetting", "EvaluationData",
                    "FiveStageConversionSetting", "FiveStageRatingSetting",
                    "GradeSetting", "LearningData", "MainSetting",
                    "MaterialWeightSetting", "PrintAverageData",
                    "PrintData", "PrintQuestionData", "PrintSemesterSetting",
                    "PrintSetting", "RatingBaseSetting", "RatingConversionSetting",
                    "RatingOfPrintAndLeaningSetting", "RatingOfPrintAndLearningAndOtherSetting",
                    "RatingOfPrintAndOtherSetting", "Student", "UserItemAverageData",
                    "UserItemData", "UserItemSemesterSetting", "UserItemSetting",
                    "ViewWeightSetting"
                };
                // The pieces join into statements such as "CREATE TRIGGER Student_update_time
                // BEFORE update ON Student", then begin, the update statement and end; on separate
                // lines.
                string trigInsBefore = "CREATE TRIGGER ";
                string tiggInsAfter = "_update_time BEFORE update ON ";
                string trigDelBefore = "CREATE TRIGGER ";
                string tiggDelAfter = "_delete_time BEFORE delete ON ";
                string trigLast1 = "begin";
                string trigLast2 = "end;";
                // strftime with 'localtime' stores the local clock as "YYYY-MM-DD HH:MM:SS" text.
                // Every change to a tracked table overwrites this single value.
                string updateDateTime = "update DBVersion set LastModified = strftime('%Y-%m-%d %H:%M:%S','now', 'localtime');";
                // DBVersion.LastModified is the column every trigger writes to.
                string addColumnSql = "ALTER TABLE DBVersion ADD COLUMN LastModified text;";
                // Triggers and the new column go in one transaction, so a failure leaves none of
                // them behind.
                BeginTransaction();
                foreach (string table in trigTableNames)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(trigInsBefore);
                    sb.Append(table);
                    sb.Append(tiggInsAfter);
                    sb.Append(table);
                    sb.Append("\n");
                    sb.Append(trigLast1);
                    sb.Append("\n");
                    sb.Append(updateDateTime);
                    sb.Append("\n");
                    sb.Append(trigLast2);
                    // Two statements per table, so a full run creates 50 triggers. Their names
                    // must not exist yet, or CREATE TRIGGER fails and the whole batch rolls back.
                    ExecuteQuery(sb.ToString());
                    sb = new StringBuilder();
                    sb.Append(trigDelBefore);
                    sb.Append(table);
                    sb.Append(tiggDelAfter);
                    sb.Append(table);
                    sb.Append("\n");
                    sb.Append(trigLast1);
                    sb.Append("\n");
                    sb.Append(updateDateTime);
                    sb.Append("\n");
                    sb.Append(trigLast2);
                    ExecuteQuery(sb.ToString());
                }
                // The column is added after the triggers are defined, but in the same transaction.
                ExecuteQuery(addColumnSql);
                CommitTransaction();
            }
            catch(Exception ex)
            {
                // The failure is logged and rolled back but not rethrown, so the version chain
                // continues without the triggers.
                Log.Error(ex);
                RollbackTransaction();
            }
            // Logged even after a rollback, so an end entry alone does not mean the step
            // succeeded.
            Log.Info("end version up");
        }
        /// <summary>
        /// バージョン1.0.4へのバージョンアップ
        /// </summary>
        private void VerUp_103_104()
        {
            // The statements in this step run outside any transaction until the loops below.
            Log.Info("begin version up");
            // Dropping UserItemData discards all its rows, and SQLite drops the table's triggers
            // with it. VerUp_104_105 recreates triggers for this table for that reason.
            ExecuteQuery("drop table UserItemData");
            StringBuilder sql = new StringBuilder();
            // Recreated empty, with UNIQUE(UserItemId, StudentId) allowing at most one row per
            // item and student.
            sql.Append("CREATE TABLE UserItemData(");
            sql.Append("UserItemDataId INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL,");
            sql.Append("UserItemId INTEGER NOT NULL,");
            sql.Append("StudentId INTEGER NOT NULL,");
            sql.Append("KnowledgeScore INTEGER,");
            sql.Append("ThinkingScore INTEGER,");
            sql.Append("SubjectiveScore INTEGER,");
            sql.Append("UNIQUE(UserItemId, StudentId));");
            ExecuteQuery(sql.ToString());
            StringBuilder sql2 = new StringBuilder();
            // The rebuilt table has 13 columns. The positional copy below requires the old
            // UserItemSetting to have the same count and order.
            sql2.Append("CREATE TABLE new_UserItemSetting(");
            sql2.Append("UserItemId INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, ");
            sql2.Append("Grade INTEGER, ");
            sql2.Append("Subject INTEGER, ");
            sql2.Append("Semester INTEGER, ");
            sql2.Append("Unit INTEGER, ");
            sql2.Append("Name TEXT, ");
            sql2.Append("ScoreOfKnowledge INTEGER, ");
            sql2.Append("ScoreOfThinking INTEGER, ");
            sql2.Append("ScoreOfSubjective INTEGER, ");
            sql2.Append("AbBoundaryOfKnowledge INTEGER, ");
            sql2.Append("BcBoundaryOfKnowledge INTEGER, ");
            sql2.Append("AbBoundaryOfThinking INTEGER, ");
            sql2.Append("BcBoundaryOfThinking INTEGER);");
            ExecuteQuery(sql2.ToString());
            ExecuteQuery("insert into new_UserItemSetting select * from UserItemSetting");
            // Dropping the old table also removes its triggers. They are recreated later by
            // VerUp_104_105.
            ExecuteQuery("drop table UserItemSetting");
            ExecuteQuery("alter table new_UserItemSetting rename to UserItemSetting");
            // The subjective boundary columns start as NULL on copied rows and are filled by the
            // loop further down.
            ExecuteQuery("alter table UserItemSetting add column AbBoundaryOfSubjective INTEGER");
            ExecuteQuery("alter table UserItemSetting add column BcBoundaryOfSubjective INTEGER");
            // Reads only the semester settings whose View is the SUBJECTIVE setting type.
            var eval = GetList<UserItemSemesterSetting>(new UserItemSemesterSetting { View = (int)UserItemSemesterSetting.SettingType.SUBJECTIVE });
            BeginTransaction();
            foreach (UserItemSemesterSetting item in eval)
            {
                // Semester subjective scale: maximum 100, A from 80, B from 50.
                item.Score = 100;
                item.AbBoundary = 80;
                item.BcBoundary = 50;
                Update(item);
            }
            CommitTransaction();
            List<UserItemSetting> models = GetList<UserItemSetting>(new UserItemSetting());
            BeginTransaction();
            foreach (UserItemSetting item in models)
            {
                // Each user item gets subjective maximum 20 with boundaries 16 and 10. These are
                // the same 80% and 50% ratios as the semester setting: 16/20 = 0.8 and 10/20 =
                // 0.5.
                item.ScoreOfSubjective = 20;
                item.AbBoundaryOfSubjective = 16;
                item.BcBoundaryOfSubjective = 10;
                Update(item);
            }
            CommitTransaction();
            Log.Info("end version up");
        }
        /// <summary>
        /// バージョン1.0.5へのバージョンアップ
        /// </summary>
        private void VerUp_104_105()
        {
            // No transaction wraps this step, so each statement takes effect on its own.
            Log.Info("begin version up");
            // Reads the column list of LearningData to decide whether the old layout is still
            // present.
            string sqlCheckTable = "PRAGMA table_info('LearningData');";
            bool hasColUnit = false;
            bool hasColUnitOrder = false;
            // Each returned row is a dictionary, and Equals compares the value under "name" with
            // the column name.
            ExecuteReader(sqlCheckTable).ForEach(s =>
            {
                if (s["name"].Equals("Unit")) { hasColUnit = true; }
                if (s["name"].Equals("UnitOrder")) { hasColUnitOrder = true; }
            });
            StringBuilder sql;
            // Rebuilds only when Unit exists and UnitOrder does not. The positional copy moves
            // each old Unit value into UnitOrder, assuming the old table also had these 7 columns
            // in this order.
            if (hasColUnit && !hasColUnitOrder)
            {
                sql = new StringBuilder();
                sql.Append("CREATE TABLE new_LearningData(");
                sql.Append("LearningDataId INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL, ");
                sql.Append("Grade INTEGER NOT NULL, ");
                sql.Append("Subject INTEGER NOT NULL, ");
                sql.Append("Semester INTEGER NOT NULL, ");
                sql.Append("UnitOrder INTEGER NOT NULL, ");
                sql.Append("StudentId INTEGER NOT NULL, ");
                sql.Append("Score TEXT);");
                ExecuteQuery(sql.ToString());
                ExecuteQuery("insert into new_LearningData select * from LearningData");
                // Dropping LearningData removes its triggers, which is why the trigger check below
                // includes it.
                ExecuteQuery("drop table LearningData");
                ExecuteQuery("alter table new_LearningData rename to LearningData");
            }
            bool hasTrigLearningDataUpdate = false;
            bool hasTrigLearningDataDelete = false;
            bool hasTrigUserItemDataUpdate = false;
            bool hasTrigUserItemDataDelete = false;
            bool hasTrigUserItemSettingUpdate = false;
            bool hasTrigUserItemSettingDelete = false;
            // sqlite_master lists every trigger by name, so existing triggers can be detected
            // before creating them.
            sqlCheckTable = "select * from sqlite_master where type = 'trigger';";
            ExecuteReader(sqlCheckTable).ForEach(s =>
            {
                if (s["name"].Equals("LearningData_update_time")) { hasTrigLearningDataUpdate = true; }
                if (s["name"].Equals("LearningData_delete_time")) { hasTrigLearningDataDelete = true; }
                if (s["name"].Equals("UserItemData_update_time")) { hasTrigUserItemDataUpdate = true; }
                if (s["name"].Equals("UserItemData_delete_time")) { hasTrigUserItemDataDelete = true; }
                if (s["name"].Equals("UserItemSetting_update_time")) { hasTrigUserItemSettingUpdate = true; }
                if (s["name"].Equals("UserItemSetting_delete_time")) { hasTrigUserItemSettingDelete = true; }
            });
            List<string> targetTables = new List<string>();
            // A table is queued only when both of its triggers are missing. If just one exists,
            // neither is recreated for that table.
            if (!hasTrigLearningDataUpdate && !hasTrigLearningDataDelete) targetTables.Add("LearningData");
            if (!hasTrigUserItemDataUpdate && !hasTrigUserItemDataDelete) targetTables.Add("UserItemData");
            if (!hasTrigUserItemSettingUpdate && !hasTrigUserItemSettingDelete) targetTables.Add("UserItemSetting");
            string trigInsBefore = "CREATE TRIGGER ";
            string tiggInsAfter = "_update_time BEFORE update ON ";
            string trigDelBefore = "CREATE TRIGGER ";
            string tiggDelAfter = "_delete_time BEFORE delete ON ";
            string trigLast1 = "begin";
            string trigLast2 = "end;";
            string updateDateTime = "update DBVersion set LastModified = strftime('%Y-%m-%d %H:%M:%S','now', 'localtime');";
            // Builds the same two-trigger statements as VerUp_102_103, for the three tables whose
            // triggers may have been dropped.
            foreach (string table in targetTables)
            {
                sql = new StringBuilder();
                sql.Append(trigInsBefore);
                sql.Append(table);
                sql.Append(tiggInsAfter);
                sql.Append(table);
                sql.Append("\n");
                sql.Append(trigLast1);
                sql.Append("\n");
                sql.Append(updateDateTime);
                sql.Append("\n");
                sql.Append(trigLast2);
                ExecuteQuery(sql.ToString());
                sql = new StringBuilder();
                sql.Append(trigDelBefore);
                sql.Append(table);
                sql.Append(tiggDelAfter);
                sql.Append(table);
                sql.Append("\n");
                sql.Append(trigLast1);
                sql.Append("\n");
                sql.Append(updateDateTime);
                sql.Append("\n");
                sql.Append(trigLast2);
                ExecuteQuery(sql.ToString());
            }
            Log.Info("end version up");
        }
        private void VerUp_105_106()
        {
            // Runs for any file older than 1.0.6.
            Log.Info("begin version up");
            // EvaluationData goes through the base class drop-and-create helper, with no data
            // carried over in this method.
            DropAndCreateTable<EvaluationData>();
            Log.Info("end version up");
        }
        private void VerUp_106_107()
        {
            // Recalculates scores against the updated AppData. VerUp_110_111 runs the same
            // recalculation again for files older than 1.0.7.
            UpdateAppData();
        }
        /// <summary>
        /// バージョン1.1.0へのバージョンアップ
        /// </summary>
        private void VerUp_10X_110()
        {
            // Adds the table that OnCreate already creates for new files.
            CreateTable<ExtStatistics>();
        }
        /// <summary>
        /// バージョン1.1.1へのバージョンアップ
        /// </summary>
        private void VerUp_110_111()
        {
            // Repeats the full AppData swap and score recalculation for files older than 1.1.1.
            UpdateAppData();
        }
        /// <summary>
        /// 得点を更新すべき生徒idを返します。
        /// </summary>
        /// <param name="printSetting">プリント設定</param>
        /// <param name="printQuestionDatas">プリントデータ</param>
        /// <param name="attrs">プリント属性</param>
        /// <returns></returns>
        private (bool, bool) CheckViewScoreModifiedTassei(Student student, PrintSetting printSetting, List<PrintQuestionData> printQuestionDatas, List<PrintInfoAttribute> attrs, List<PrintData> printDatas)
        {
            (bool front, bool back) ret = (false, false);
            // Collects this student's answers on the setting's front print code.
            var dataFront_question = printQuestionDatas.Where(s => { return s.StudentId == student.StudentId; })
                                                       .Where(s => { return s.PrintCode == printSetting.PrintCodeFront; });
            // A sheet with no answers leaves its flag false.
            if (dataFront_question.Count() > 0)
            {
                (int? knowledge, int? thinking) score = GetScore(dataFront_question.ToList(), attrs);
                // Stored PrintType 1 rows are matched on Unit == UnitOrderDefault. This value is
                // taken from AppData when the setting is created and does not follow later changes
                // to UnitOrder.
                var db = printDatas.Where(s => { return s.PrintType == 1; })
                                    .Where(s => { return s.StudentId == student.StudentId; })
                                    .Where(s => { return s.Grade == printSetting.Grade; })
                                    .Where(s => { return s.Subject == printSetting.Subject; })
                                    .Where(s => { return s.Unit == printSetting.UnitOrderDefault; });
                if (db.Count() > 0)
                {
                    // On the front sheet, the stored rows are Surface 1, with ViewType 1 for
                    // knowledge and ViewType 2 for thinking.
                    var dataFront_db_knowledge = db.Where(s => { return s.Surface == 1; })
                                                   .Where(s => { return s.ViewType == 1; });
                    var dataFront_db_thinking = db.Where(s => { return s.Surface == 1; })
                                                  .Where(s => { return s.ViewType == 2; });
                    // Both view rows must exist for the side to be compared at all.
                    if (dataFront_db_knowledge.Count() > 0 && dataFront_db_thinking.Count() > 0)
                    {
                        // A stored null becomes -1 while a null recomputed score becomes 0, so a
                        // stored null always compares unequal and flags the side.
                        int knowledge = dataFront_db_knowledge.First().Score ?? -1;
                        int thinking = dataFront_db_thinking.First().Score ?? -1;
                        // The raw recomputed sums, not capped by ScoreOfKnowledge1 or
                        // ScoreOfThinking1, are compared with the stored values. Example:
                        // recomputed 12 and stored 10 flags the front side.
                        if ((score.knowledge ?? 0) != knowledge || (score.thinking ?? 0) != thinking) ret.front = true;
                    }
                }
            }
            // Same check for the back print code, against stored Surface 2 rows.
            var dataBack_question = printQuestionDatas.Where(s => { return s.StudentId == student.StudentId; })
                                                      .Where(s => { return s.PrintCode == printSetting.PrintCodeBack; });
            if (dataBack_question.Count() > 0)
            {
                (int? knowledge, int? thinking) score = GetScore(dataBack_question.ToList(), attrs);
                var db = printDatas.Where(s => { return s.PrintType == 1; })
                                    .Where(s => { return s.StudentId == student.StudentId; })
                                    .Where(s => { return s.Grade == printSetting.Grade; })
                                    .Where(s => { return s.Subject == printSetting.Subject; })
                                    .Where(s => { return s.Unit == printSetting.UnitOrderDefault; });
                if (db.Count() > 0)
                {
                    // Back-sheet stored rows are Surface 2, with the same ViewType meaning as on
                    // the front.
                    var dataBack_db_knowledge = db.Where(s => { return s.Surface == 2; })
                                                  .Where(s => { return s.ViewType == 1; });
                    var dataBack_db_thinking = db.Where(s => { return s.Surface == 2; })
                                                  .Where(s => { return s.ViewType == 2; });
                    if (dataBack_db_knowledge.Count() > 0 && dataBack_db_thinking.Count() > 0)
                    {
                        int knowledge = dataBack_db_knowledge.First().Score ?? -1;
                        int thinking = dataBack_db_thinking.First().Score ?? -1;
                        // A mismatch in either view marks the back side for a capped copy in
                        // UpdateViewScoreMod.
                        if ((score.knowledge ?? 0) != knowledge || (score.thinking ?? 0) != thinking) ret.back = true;
                    }
                }
            }
            // Returns the (front, back) pair, which UpdateAppData passes straight into
            // UpdateViewScoreItem.
            return ret;
        }

        /// <summary>
        /// ワープリントの得点を更新すべき生徒idを返します。
        /// </summary>
        /// <param name="student">生徒</param>
        /// <param name="printSetting">プリント設定</param>
        /// <param name="printDatas">プリント得点</param>
        /// <returns></returns>
        private bool CheckViewScoreModifiedWP(Student student, PrintSetting printSetting, List<PrintData> printDatas)
        {

            // True when at least one stored PrintType 2 row exists for the student, grade, subject
            // and UnitOrderDefault with Surface 0.
            var db = printDatas.Where(s => { return s.PrintType == 2; })
                                .Where(s => { return s.StudentId == student.StudentId; })
                                .Where(s => { return s.Grade == printSetting.Grade; })
                                .Where(s => { return s.Subject == printSetting.Subject; })
                                .Where(s => { return s.Unit == printSetting.UnitOrderDefault; })
                                .Where(s => { return s.Surface == 0; });
            // No matching row gives false.
            if (db.Count() < 1)
            {
                return false;
            }
            return true;

        }
        /// <summary>
        /// 得点を解析して取得します。
        /// </summary>
        /// <param name="results">プリントデータ</param>
        /// <returns>知得点、思得点</returns>
        private (int?, int?) GetScore(List<PrintQuestionData> results, List<PrintInfoAttribute> attrs)
        {
            // Totals stay null until an attribute actually adds points, so callers can tell
            // "nothing scored" apart from 0.
            int? knowledge = null;
            int? thinking = null;
            // Index-based loop, because a "p" attribute reads its partner answer at position i +
            // 1.
            for (int i = 0; i < results.Count; i++)
            {
                // Each answer is matched to its attribute by PrintCode and AttributeNo. Answers
                // without an attribute add nothing.
                var attr_get = attrs.Where(s => { return s.PrintCode == results[i].PrintCode; })
                                    .Where(s => { return s.AttributeNo == results[i].AttributeNo; });
                if (attr_get.Count() >= 1)
                {
                    var attr = attr_get.First();
                    // Type "x" is all or nothing: the attribute's full Score is added only when
                    // Judgment is "〇".
                    if (attr.Type == "x")
                    {
                        //正答なら
                        if (results[i].Judgment == "〇")
                        {
                            try
                            {
                                // A non-numeric Score is caught and logged, and that answer
                                // contributes nothing.
                                int score = int.Parse(attr.Score);
                                // The view 知 adds to knowledge and 思 adds to thinking. Any other
                                // view adds nothing.
                                if (attr.View == "知") knowledge = (knowledge ?? 0) + score;
                                else if (attr.View == "思") thinking = (thinking ?? 0) + score;
                            }
                            catch (Exception ex)
                            {
                                Log.Error(ex);
                            }
                        }
                    }
                    else if (attr.Type == "p")
                    {
                        // Type "p" parses its maximum outside any try, so a non-numeric Score
                        // throws out of GetScore to the caller.
                        int maxScore = int.Parse(attr.Score);
                        int? partScore = results[i].PartScore;
                        int? partScore2 = null;
                        // If the next attribute number is of type "p2", a second digit is held in
                        // the following answer.
                        var nextAttr = attrs.Where(s => { return s.PrintCode == results[i].PrintCode; })
                                        .Where(s => { return s.AttributeNo == results[i].AttributeNo + 1; });
                        if (nextAttr.Count() > 0 && nextAttr.First().Type == "p2")
                        {
                            // The partner answer is assumed to be the next entry of results, so
                            // the list order must follow AttributeNo. The "p2" answer itself later
                            // matches neither branch and adds nothing.
                            int indexOfP2 = i + 1;
                            if (indexOfP2 < results.Count)
                            {
                                partScore2 = results[indexOfP2].PartScore;
                            }
                        }
                        int score;
                        if (partScore2 != null)
                        {
                            // The two digits form one number; if it exceeds the maximum, the
                            // reversed order is tried, and then the maximum is used. Example with
                            // maximum 20: 1 and 5 give 15; 3 and 1 give 31, so 13 is used; 5 and 6
                            // give 56 and 65, so 20 is used.
                            score = ((partScore ?? 0) * 10) + ((int)partScore2);
                            if (score > maxScore) score = ((int)partScore2 * 10) + (partScore ?? 0);
                            if (score > maxScore) score = maxScore;
                        }
                        else score = partScore ?? 0;
                        // A "p" score goes to the view of the "p" attribute, not of its "p2"
                        // partner.
                        if (attr.View == "知") knowledge = (knowledge ?? 0) + score;
                        else if (attr.View == "思") thinking = (thinking ?? 0) + score;
                    }
                }
            }
            // Returns the pair (knowledge, thinking). Either may be null.
            return (knowledge, thinking);
        }
        /// <summary>
        /// 得点を更新します。
        /// </summary>
        /// <param name="printSetting">プリント設定</param>
        /// <param name="student">生徒</param>
        /// <param name="printType">プリント種別</param>
        /// <param name="printDatas">プリント得点</param>
        /// <param name="surface">更新する面</param>
        private void UpdateViewScoreMod(PrintSetting printSetting, Student student, int? printType, List<PrintData> printDatas, int surface)
        {
            // Collects every stored row of this print type for the student, grade, subject and
            // UnitOrderDefault, on all surfaces.
            var unitRows = printDatas.Where(s => { return s.PrintType == printType; })
                                    .Where(s => { return s.StudentId == student.StudentId; })
                                    .Where(s => { return s.Grade == printSetting.Grade; })
                                    .Where(s => { return s.Subject == printSetting.Subject; })
                                    .Where(s => { return s.Unit == printSetting.UnitOrderDefault; });
            // With no stored rows, nothing is inserted.
            if (unitRows.Count() > 0)
            {
                // Each row's score is capped at the maximum of its side when that side is
                // selected. A null score stays null, because a lifted > with null is false.
                unitRows.ToList().ForEach(s =>
                {
                    int? score = s.Score;
                    // Surface 1 rows are front-sheet rows, capped at ScoreOfKnowledge1 or
                    // ScoreOfThinking1.
                    if (s.Surface == 1)
                    {
                        if (surface == 1 || surface == 3)
                        {
                            if (s.ViewType == 1)
                            {
                                if (s.Score > printSetting.ScoreOfKnowledge1)
                                    score = printSetting.ScoreOfKnowledge1;
                            }
                            else if (s.ViewType == 2)
                            {
                                if (s.Score > printSetting.ScoreOfThinking1)
                                    score = printSetting.ScoreOfThinking1;
                            }
                        }
                    }
                    else if (s.Surface == 2)
                    {
                        if (surface == 2 || surface == 3)
                        {
                            if (s.ViewType == 1)
                            {
                                if (s.Score > printSetting.ScoreOfKnowledge2)
                                    score = printSetting.ScoreOfKnowledge2;
                            }
                            else if (s.ViewType == 2)
                            {
                                if (s.Score > printSetting.ScoreOfThinking2)
                                    score = printSetting.ScoreOfThinking2;
                            }
                        }
                    }
                    // The copy carries everything but the surface. It is inserted as a new row,
                    // and the original row stays unchanged.
                    PrintData data_new = new PrintData()
                    {
                        Grade = s.Grade,
                        PrintType = s.PrintType,
                        Score = score,
                        ScoreABC = s.ScoreABC,
                        Semester = s.Semester,
                        StudentId = s.StudentId,
                        Subject = s.Subject,
                        Subjective = s.Subjective,
                        Unit = s.Unit,
                        ViewType = s.ViewType
                    };
                    // The front copy is stored with Surface 3 and the back copy with Surface 4.
                    // This Surface value is a stored code and differs from the selection code 3
                    // (both sides). Example: front knowledge 18 with ScoreOfKnowledge1 15 inserts
                    // a Surface 3 row scoring 15.
                    if (s.Surface == 1 && (surface == 1 || surface == 3))
                    {
                        data_new.Surface = 3;
                        Insert(data_new);
                    }
                    else if (s.Surface == 2 && (surface == 2 || surface == 3))
                    {
                        data_new.Surface = 4;
                        Insert(data_new);
                    }
                });
            }
        }

        /// <summary>
        /// 得点を更新します。
        /// </summary>
        /// <param name="printSetting">プリント設定</param>
        /// <param name="student">生徒</param>
        /// <param name="printType">プリント種別</param>
        /// <param name="printQuestionDatas">プリントデータ</param>
        /// <param name="attributes">プリント属性</param>
        /// <param name="printDatas">プリント得点</param>
        private void UpdateViewScore(PrintSetting printSetting, Student student, int? printType, List<PrintQuestionData> printQuestionDatas, List<PrintInfoAttribute> attributes, List<PrintData> printDatas)
        {
            // The per-side scores stay null when the sheet has no scored answers.
            int? knowlege_front = null;
            int? thinking_front = null;
            int? knowlege_back = null;
            int? thinking_back = null;
            // True when the student has any answers on that sheet, even if none of them scored.
            bool hasDataFront = false;
            bool hasDataBack = false;
            // 今使っている得点挿入テーブル
            var dataFront_question = printQuestionDatas.Where(s => { return s.PrintCode == printSetting.PrintCodeFront; })
                                                       .Where(s => { return s.StudentId == student.StudentId; });
            // The front sheet is recomputed from answers and then capped at the sheet maxima.
            if (dataFront_question.Count() > 0)
            {
                hasDataFront = true;
                //得点挿入
                (int? knowledge, int? thinking) score = GetScore(dataFront_question.ToList(), attributes);
                knowlege_front = score.knowledge;
                thinking_front = score.thinking;
                // Caps the recomputed value at the front maximum. Example: 18 against
                // ScoreOfKnowledge1 15 becomes 15.
                if (knowlege_front != null)
                {
                    // 知識得点が上回っていたら
                    if ((int)knowlege_front > printSetting.ScoreOfKnowledge1)
                    {
                        knowlege_front = printSetting.ScoreOfKnowledge1;
                    }
                }
                if (thinking_front != null)
                {
                    // 思考得点が上回っていたら
                    if ((int)thinking_front > printSetting.ScoreOfThinking1)
                    {
                        thinking_front = printSetting.ScoreOfThinking1;
                    }
                }

            }
            var dataBack_question = printQuestionDatas.Where(s => { return s.PrintCode == printSetting.PrintCodeBack; })
                                                      .Where(s => { return s.StudentId == student.StudentId; });
            // The back sheet is handled the same way, using ScoreOfKnowledge2 and
            // ScoreOfThinking2.
            if (dataBack_question.Count() > 0)
            {
                hasDataBack = true;
                //得点挿入
                (int? knowledge, int? thinking) score = GetScore(dataBack_question.ToList(), attributes);
                knowlege_back = score.knowledge;
                thinking_back = score.thinking;
                if (knowlege_back != null)
                {
                    // 知識得点が上回っていたら
                    if ((int)knowlege_back > printSetting.ScoreOfKnowledge2)
                    {
                        knowlege_back = printSetting.ScoreOfKnowledge2;
                    }
                }
                if (thinking_back != null)
                {
                    // 思考得点が上回っていたら
                    if ((int)thinking_back > printSetting.ScoreOfThinking2)
                    {
                        thinking_back = printSetting.ScoreOfThinking2;
                    }
                }

            }
            // These view totals feed the A/B/C grading of both sheets.
            int knowlege = 0;
            int thinking = 0;
            // The stored rows that will be rewritten, matched on print type, student, grade,
            // subject and UnitOrderDefault.
            var db = printDatas.Where(s => { return s.PrintType == printType; })
                                .Where(s => { return s.StudentId == student.StudentId; })
                                .Where(s => { return s.Grade == printSetting.Grade; })
                                .Where(s => { return s.Subject == printSetting.Subject; })
                                .Where(s => { return s.Unit == printSetting.UnitOrderDefault; });
            // With no stored rows, nothing is written, and no new rows are created.
            if (db.Count() > 0)
            {
                // The computed scores of both sheets are added, and a sheet without a score counts
                // as 0. Example: front null and back 8 gives 8.
                knowlege = (knowlege_front ?? 0) + (knowlege_back ?? 0);
                thinking = (thinking_front ?? 0) + (thinking_back ?? 0);
                // A from the AB boundary upward, otherwise B from the BC boundary upward,
                // otherwise C. Example with boundaries 16 and 10: 16 gives A, 12 gives B, 9 gives
                // C.
                string scoreABC_knowledge = "C";
                if (knowlege >= printSetting.AbBoundaryOfKnowledge)
                {
                    scoreABC_knowledge = "A";
                }
                else if (knowlege >= printSetting.BcBoundaryOfKnowledge)
                {
                    scoreABC_knowledge = "B";
                }
                string scoreABC_thinking = "C";
                if (thinking >= printSetting.AbBoundaryOfThinking)
                {
                    scoreABC_thinking = "A";
                }
                else if (thinking >= printSetting.BcBoundaryOfThinking)
                {
                    scoreABC_thinking = "B";
                }

                // When the front has answers, its stored knowledge row receives the capped front
                // score and the combined letter. The score becomes null if no knowledge attribute
                // scored.
                var dataFront_db_knowledge = db.Where(s => { return s.Surface == 1; })
                                                .Where(s => { return s.ViewType == 1; });
                if (dataFront_db_knowledge.Count() > 0 && hasDataFront)
                {
                    PrintData data = dataFront_db_knowledge.First();
                    data.Score = knowlege_front;
                    data.ScoreABC = scoreABC_knowledge;
                    Update(data);
                }
                else if (dataFront_db_knowledge.Count() > 0 && !hasDataFront)
                {
                    // When the front has no answers, the cap changes only the object in memory.
                    // The fallback block below then writes the same object, because it always runs
                    // when a side has no answers.
                    PrintData data = dataFront_db_knowledge.First();
                    if (data.Score > printSetting.ScoreOfKnowledge1)
                    {
                        data.Score = printSetting.ScoreOfKnowledge1;
                    }
                }

                // Same handling for the front thinking row.
                var dataFront_db_thinking = db.Where(s => { return s.Surface == 1; })
                                                .Where(s => { return s.ViewType == 2; });
                if (dataFront_db_thinking.Count() > 0 && hasDataFront)
                {
                    PrintData data = dataFront_db_thinking.First();
                    data.Score = thinking_front;
                    data.ScoreABC = scoreABC_thinking;
                    Update(data);
                }
                else if (dataFront_db_thinking.Count() > 0 && !hasDataFront)
                {
                    PrintData data = dataFront_db_thinking.First();
                    if (data.Score > printSetting.ScoreOfThinking1)
                    {
                        data.Score = printSetting.ScoreOfThinking1;
                    }
                }

                // The back knowledge row follows the same pattern, using the back maxima.
                var dataBack_db_knowledge = db.Where(s => { return s.Surface == 2; })
                                                .Where(s => { return s.ViewType == 1; });
                if (dataBack_db_knowledge.Count() > 0 && hasDataBack)
                {
                    PrintData data = dataBack_db_knowledge.First();
                    data.Score = knowlege_back;
                    data.ScoreABC = scoreABC_knowledge;
                    Update(data);
                }
                else if (dataBack_db_knowledge.Count() > 0 && !hasDataBack)
                {
                    PrintData data = dataBack_db_knowledge.First();
                    if (data.Score > printSetting.ScoreOfKnowledge2)
                    {
                        data.Score = printSetting.ScoreOfKnowledge2;
                    }
                }

                // The back thinking row is updated only when the back has answers. Otherwise the
                // fallback block caps and writes it.
                var dataBack_db_thinking = db.Where(s => { return s.Surface == 2; })
                                                .Where(s => { return s.ViewType == 2; });
                if (dataBack_db_thinking.Count() > 0 && hasDataBack)
                {
                    PrintData data = dataBack_db_thinking.First();
                    data.Score = thinking_back;
                    data.ScoreABC = scoreABC_thinking;
                    Update(data);
                }
                // Fallback when a side has no answers. Grading is redone from the stored, capped
                // row scores of both sides and written only to the unanswered side. Example: front
                // recomputed 10 is written with the letter for 10, while a back stored 9 with
                // maximum 8 becomes 8 and gets the letter for 18.
                if(!hasDataBack || !hasDataFront)
                {
                    int knowledgeScore_resultSheet = 0;
                    int thinkingScore_resultSheet = 0;
                    int knowledgeScore_tableSheet = 0;
                    int thinkingScore_tableSheet = 0;
                    PrintData data_resultSheetKnowledge = null;
                    PrintData data_resultSheetThinking = null;
                    PrintData data_tableSheetKnowledge = null;
                    PrintData data_tableSheetThinking = null;
                    // First() returns the same object already updated above, so a front score
                    // written in this call is the one summed here.
                    if (dataFront_db_knowledge.Count() > 0)
                    {
                        data_resultSheetKnowledge = dataFront_db_knowledge.First();
                        if (data_resultSheetKnowledge.Score > printSetting.ScoreOfKnowledge1)
                        {
                            data_resultSheetKnowledge.Score = printSetting.ScoreOfKnowledge1;
                        }
                        knowledgeScore_resultSheet = data_resultSheetKnowledge.Score ?? 0;
                    }
                    if (dataFront_db_thinking.Count() > 0)
                    {
                        data_resultSheetThinking = dataFront_db_thinking.First();
                        if (data_resultSheetThinking.Score > printSetting.ScoreOfThinking1)
                        {
                            data_resultSheetThinking.Score = printSetting.ScoreOfThinking1;
                        }
                        thinkingScore_resultSheet = data_resultSheetThinking.Score ?? 0;
                    }
                    // Back rows are capped at the back maxima before being summed. A null score
                    // counts as 0.
                    if (dataBack_db_knowledge.Count() > 0)
                    {
                        data_tableSheetKnowledge = dataBack_db_knowledge.First();
                        if (data_tableSheetKnowledge.Score > printSetting.ScoreOfKnowledge2)
                        {
                            data_tableSheetKnowledge.Score = printSetting.ScoreOfKnowledge2;
                        }
                        knowledgeScore_tableSheet = data_tableSheetKnowledge.Score ?? 0;
                    }
                    if (dataBack_db_thinking.Count() > 0)
                    {
                        data_tableSheetThinking = dataBack_db_thinking.First();
                        if (data_tableSheetThinking.Score > printSetting.ScoreOfThinking2)
                        {
                            data_tableSheetThinking.Score = printSetting.ScoreOfThinking2;
                        }
                        thinkingScore_tableSheet = data_tableSheetThinking.Score ?? 0;
                    }
                    // Totals from stored rows, replacing the answer-based totals computed earlier.
                    knowlege = knowledgeScore_resultSheet + knowledgeScore_tableSheet;
                    thinking = thinkingScore_resultSheet + thinkingScore_tableSheet;
                    scoreABC_knowledge = "C";
                    if (knowlege >= printSetting.AbBoundaryOfKnowledge)
                    {
                        scoreABC_knowledge = "A";
                    }
                    else if (knowlege >= printSetting.BcBoundaryOfKnowledge)
                    {
                        scoreABC_knowledge = "B";
                    }
                    scoreABC_thinking = "C";
                    if (thinking >= printSetting.AbBoundaryOfThinking)
                    {
                        scoreABC_thinking = "A";
                    }
                    else if (thinking >= printSetting.BcBoundaryOfThinking)
                    {
                        scoreABC_thinking = "B";
                    }
                    // Rows of an answered side keep the letter from the first grading. Only the
                    // side without answers gets the new letter and is written.
                    if (!hasDataFront)
                    {
                        if(data_resultSheetKnowledge != null)
                        {
                            data_resultSheetKnowledge.ScoreABC = scoreABC_knowledge;
                            Update(data_resultSheetKnowledge);
                        }
                        if(data_resultSheetThinking != null)
                        {
                            data_resultSheetThinking.ScoreABC = scoreABC_thinking;
                            Update(data_resultSheetThinking);
                        }
                    }
                    if (!hasDataBack)
                    {
                        if (data_tableSheetKnowledge != null)
                        {
                            data_tableSheetKnowledge.ScoreABC = scoreABC_knowledge;
                            Update(data_tableSheetKnowledge);
                        }
                        if (data_tableSheetThinking != null)
                        {
                            data_tableSheetThinking.ScoreABC = scoreABC_thinking;
                            Update(data_tableSheetThinking);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 得点設定を復元します。得点欄が空白の場合、最大得点で補完します。
        /// </summary>
        private void RestorePrintSetting()
        {
            try
            {
                // The whole restore runs in one transaction. Any exception is logged and
                // everything generated is rolled back, without rethrowing, so CreateInstance still
                // returns an instance.
                BeginTransaction();
                List<GradeSetting> gradeSettings = GetList<GradeSetting>(new GradeSetting());
                List<PrintSetting> printSettings = GetList<PrintSetting>(new PrintSetting());
                // Settings are read once before the loop, so a setting generated in this loop is
                // not seen by later grade settings that share its code.
                foreach (GradeSetting gs in gradeSettings)
                {
                    // A grade setting whose basic data code has no PrintSetting at all gets a full
                    // set generated.
                    if (printSettings.Where(s => { return s.BasicDataCode == gs.BasicDataCode; }).Count() < 1)
                    {
                        // The subject number is the 1-based position of gs.Subject in the constant
                        // subject-name array. A name not in the array gives -1 + 1 = 0.
                        int subject = Array.IndexOf(Lorrelix.Common.Const.SubjectString, gs.Subject) + 1;
                        MakePrintSetting((int)gs.Grade, subject, gs.BasicDataCode);
                    }
                    // The optional second basic data code is checked and generated the same way,
                    // under the same grade and subject.
                    if (gs.BasicDataCode2 != null)
                    {
                        if (printSettings.Where(s => { return s.BasicDataCode == gs.BasicDataCode2; }).Count() < 1)
                        {
                            int subject = Array.IndexOf(Lorrelix.Common.Const.SubjectString, gs.Subject) + 1;
                            MakePrintSetting((int)gs.Grade, subject, gs.BasicDataCode2);
                        }
                    }
                }
                CommitTransaction();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                RollbackTransaction();
            }
        }
        /// <summary>
        /// プリント設定データを生成します。
        /// </summary>
        /// <param name="grade">学年</param>
        /// <param name="subject">教科</param>
        /// <param name="basicDataCode">基本データコード</param>
        private void MakePrintSetting(int grade, int subject, string basicDataCode)
        {
            BasicDataUnit bd = new BasicDataUnit { BasicDataCode = basicDataCode };
            AppDataManeger adm = AppDataManeger.GetInstance();
            // The units listed for this basic data code in AppData each produce one PrintSetting
            // row.
            List<BasicDataUnit> units = adm.GetList<BasicDataUnit>(bd);
            /* すでにプリント設定がされている場合は削除するように変更 */
            PrintSetting key = new PrintSetting() { Grade = grade, Subject = subject, BasicDataCode = basicDataCode };
            DeleteAll<PrintSetting>(key);
            // With no units, nothing is inserted after the deletion above.
            foreach (BasicDataUnit unit in units)
            {
                // Starts from zero maxima, zero boundaries and an empty subjective score. A unit
                // without BasicDataUnitInfo is inserted with these values and no print codes.
                PrintSetting ps = new PrintSetting()
                {
                    BasicDataCode = basicDataCode,
                    Grade = grade,
                    Subject = subject,
                    UnitNumber = unit.UnitNumber,
                    UnitName = unit.UnitName,
                    UnitOrder = unit.UnitOrder,
                    UnitOrderDefault = unit.UnitOrder,
                    Semester = unit.Semester,
                    ScoreOfKnowledge = 0,
                    ScoreOfThinking = 0,
                    ScoreOfKnowledge1 = 0,
                    ScoreOfKnowledge2 = 0,
                    ScoreOfThinking1 = 0,
                    ScoreOfThinking2 = 0,
                    ScoreOfSubjective = "",
                    AbBoundaryOfKnowledge = 0,
                    BcBoundaryOfKnowledge = 0,
                    AbBoundaryOfThinking = 0,
                    BcBoundaryOfThinking = 0
                };
                // Unit details are looked up by basic data code and UnitOrder. Only the first
                // match is used.
                var infos = adm.GetList<BasicDataUnitInfo>(new BasicDataUnitInfo { BasicDataCode = basicDataCode, UnitOrder = unit.UnitOrder });
                if (infos.Count > 0)
                {
                    BasicDataUnitInfo info = infos[0];
                    // Maxima summed from the sheet's print attributes take priority. Without
                    // attributes, the Max fields of the unit info are used, and null counts as 0.
                    PrintScore sheetScore = GetPrintScore(info.FrontPrintCode);
                    if (sheetScore != null)
                    {
                        ps.ScoreOfKnowledge1 = sheetScore.Knowlage;
                        ps.ScoreOfThinking1 = sheetScore.Thinking;
                    }
                    else
                    {
                        ps.ScoreOfKnowledge1 = (info.MaxKnowledgeFront != null) ? info.MaxKnowledgeFront : 0;
                        ps.ScoreOfThinking1 = (info.MaxThinkingFront != null) ? info.MaxThinkingFront : 0;
                    }
                    sheetScore = GetPrintScore(info.BackPrintCode);
                    if (sheetScore != null)
                    {
                        ps.ScoreOfKnowledge2 = sheetScore.Knowlage;
                        ps.ScoreOfThinking2 = sheetScore.Thinking;
                    }
                    else
                    {
                        ps.ScoreOfKnowledge2 = (info.MaxKnowledgeBack != null) ? info.MaxKnowledgeBack : 0;
                        ps.ScoreOfThinking2 = (info.MaxThinkingBack != null) ? info.MaxThinkingBack : 0;
                    }
                    // The unit total is the sum of both sheets. Example: front knowledge 10 and
                    // back 15 give ScoreOfKnowledge 25.
                    ps.ScoreOfKnowledge = ps.ScoreOfKnowledge1 + ps.ScoreOfKnowledge2;
                    ps.ScoreOfThinking = ps.ScoreOfThinking1 + ps.ScoreOfThinking2;
                    ps.ScoreOfSubjective = info.ScoreOfSubjective;
                    // The first character of the code selects the boundary rule. An empty code
                    // throws here, and that rolls back the whole restore.
                    if (basicDataCode.ElementAt(0) != '3')
                    {
                        if (basicDataCode.ElementAt(0) == '1')
                        {
                            // For '1' codes the boundaries are ratios of the total, truncated
                            // toward zero. Example: total 25 with "0.8" gives 20, and with "0.5"
                            // gives 12 (from 12.5).
                            ps.AbBoundaryOfKnowledge = (int)((double)ps.ScoreOfKnowledge * double.Parse(info.AbBoundaryOfKnowledge));
                            ps.BcBoundaryOfKnowledge = (int)((double)ps.ScoreOfKnowledge * double.Parse(info.BcBoundaryOfKnowledge));
                            ps.AbBoundaryOfThinking = (int)((double)ps.ScoreOfThinking * double.Parse(info.AbBoundaryOfThinking));
                            ps.BcBoundaryOfThinking = (int)((double)ps.ScoreOfThinking * double.Parse(info.BcBoundaryOfThinking));
                        }
                        else if (basicDataCode.ElementAt(0) == '2')
                        {
                            // For '2' codes the boundary texts are absolute points. Codes starting
                            // with '3' or any other character keep 0.
                            ps.AbBoundaryOfKnowledge = int.Parse(info.AbBoundaryOfKnowledge);
                            ps.BcBoundaryOfKnowledge = int.Parse(info.BcBoundaryOfKnowledge);
                            ps.AbBoundaryOfThinking = int.Parse(info.AbBoundaryOfThinking);
                            ps.BcBoundaryOfThinking = int.Parse(info.BcBoundaryOfThinking);
                        }
                    }
                    // The print codes are copied only when unit info was found, and they link the
                    // setting to answer data by PrintCode.
                    ps.PrintCodeFront = info.FrontPrintCode;
                    ps.PrintCodeBack = info.BackPrintCode;
                }
                // Insert must report exactly 1 row. Anything else throws, and RestorePrintSetting
                // rolls back all settings generated so far.
                if (Insert(ps) != 1)
                {
                    throw new Exception("バラプリント設定データの生成に失敗しました。");
                }
            }
        }
        /// <summary>
        /// プリント情報と配点から得点情報を作る
        /// </summary>
        /// <param name="printCode"></param>
        /// <returns></returns>
        private PrintScore GetPrintScore(string printCode)
        {
            // The print code is bound as an SQL parameter rather than concatenated into the
            // condition.
            List<PrintInfoAttribute> attrs = AppDataManeger.GetInstance().GetList<PrintInfoAttribute>("PrintCode = @PrintCode", new SQLiteParameter("@PrintCode", printCode));
            // No attributes gives null, which makes callers fall back to the unit info maxima.
            if (attrs == null || attrs.Count < 1) return null;
            return GetPrintScore(attrs);
        }
        /// <summary>
        /// プリント情報と配点から得点情報を作る
        /// </summary>
        /// <param name="attrs"></param>
        /// <returns></returns>
        private PrintScore GetPrintScore(List<PrintInfoAttribute> attrs)
        {
            // Sums the points per view. A non-numeric Score throws a FormatException to the
            // caller, which is not caught in MakePrintSetting or UpdatePrintSetting.
            PrintScore score = new PrintScore();
            foreach (PrintInfoAttribute attr in attrs)
            {
                if (attr.View == "知")
                {
                    score.Knowlage += int.Parse(attr.Score);
                }
                else if (attr.View == "思")
                {
                    score.Thinking += int.Parse(attr.Score);
                }
                else if (attr.View == "主")
                {
                    // Only the last 主 attribute's text is kept, with no summing.
                    score.Subjective = attr.Score;
                }
            }
            return score;
        }

        /// <summary>
        /// Recomputes maxima, totals, subjective score and boundaries for existing settings from
        /// new AppData, using the same rules as MakePrintSetting but leaving print codes unchanged.
        /// </summary>
        private void UpdatePrintSetting(List<BasicDataUnitInfo> basicDataUnitInfos, List<PrintSetting> printSettings)
        {
            // One transaction wraps the parallel loop. Each iteration changes only its own
            // PrintSetting object before calling Update.
            BeginTransaction();
            Parallel.ForEach(printSettings, print =>
            {
                // Matched on UnitOrderDefault, so a setting whose UnitOrder was later changed
                // still finds its unit.
                var unitInfo = basicDataUnitInfos.Where(s => { return s.BasicDataCode == print.BasicDataCode; })
                                                .Where(s => { return s.UnitOrder == print.UnitOrderDefault; });
                // A setting with no matching unit info is neither changed nor written.
                if (unitInfo.Count() > 0)
                {
                    BasicDataUnitInfo info = unitInfo.First();
                    // Each sheet's attributes are read through AppDataManeger.GetInstance(). After
                    // the swap in UpdateAppData, that is the recreated instance.
                    PrintScore sheetScore = GetPrintScore(info.FrontPrintCode);
                    if (sheetScore != null)
                    {
                        print.ScoreOfKnowledge1 = sheetScore.Knowlage;
                        print.ScoreOfThinking1 = sheetScore.Thinking;
                    }
                    else
                    {
                        print.ScoreOfKnowledge1 = (info.MaxKnowledgeFront != null) ? info.MaxKnowledgeFront : 0;
                        print.ScoreOfThinking1 = (info.MaxThinkingFront != null) ? info.MaxThinkingFront : 0;
                    }
                    sheetScore = GetPrintScore(info.BackPrintCode);
                    if (sheetScore != null)
                    {
                        print.ScoreOfKnowledge2 = sheetScore.Knowlage;
                        print.ScoreOfThinking2 = sheetScore.Thinking;
                    }
                    else
                    {
                        print.ScoreOfKnowledge2 = (info.MaxKnowledgeBack != null) ? info.MaxKnowledgeBack : 0;
                        print.ScoreOfThinking2 = (info.MaxThinkingBack != null) ? info.MaxThinkingBack : 0;
                    }
                    print.ScoreOfKnowledge = print.ScoreOfKnowledge1 + print.ScoreOfKnowledge2;
                    print.ScoreOfThinking = print.ScoreOfThinking1 + print.ScoreOfThinking2;
                    print.ScoreOfSubjective = info.ScoreOfSubjective;
                    // Same boundary rule as MakePrintSetting: '1' uses ratios of the totals, '2'
                    // uses absolute points, anything else keeps the current values.
                    if (print.BasicDataCode.ElementAt(0) != '3')
                    {
                        if (print.BasicDataCode.ElementAt(0) == '1')
                        {
                            print.AbBoundaryOfKnowledge = (int)((double)print.ScoreOfKnowledge * double.Parse(info.AbBoundaryOfKnowledge));
                            print.BcBoundaryOfKnowledge = (int)((double)print.ScoreOfKnowledge * double.Parse(info.BcBoundaryOfKnowledge));
                            print.AbBoundaryOfThinking = (int)((double)print.ScoreOfThinking * double.Parse(info.AbBoundaryOfThinking));
                            print.BcBoundaryOfThinking = (int)((double)print.ScoreOfThinking * double.Parse(info.BcBoundaryOfThinking));
                        }
                        else if (print.BasicDataCode.ElementAt(0) == '2')
                        {
                            print.AbBoundaryOfKnowledge = int.Parse(info.AbBoundaryOfKnowledge);
                            print.BcBoundaryOfKnowledge = int.Parse(info.BcBoundaryOfKnowledge);
                            print.AbBoundaryOfThinking = int.Parse(info.AbBoundaryOfThinking);
                            print.BcBoundaryOfThinking = int.Parse(info.BcBoundaryOfThinking);
                        }
                    }
                    // Changes the caller's objects in place. UpdateAppData still reloads the
                    // settings from the database afterwards.
                    Update<PrintSetting>(print);
                }
            });
            CommitTransaction();
        }
        /// <summary>
        /// データベースにトリガを設定します。
        /// </summary>
        private void SetTrigger()
        {
            // Errors are logged and rolled back, not rethrown, so OnCreate and UpdateAppData carry
            // on.
            try
            {
                List<string> trigTableNames = new List<string>()
                {
                    "ClassName"
                    , "ClassSetting"
                    , "EvaluationData"
                    , "FiveStageConversionSetting"
                    , "FiveStageRatingSetting"
                    , "GradeSetting"
                    , "LearningData"
                    , "MainSetting"
                    , "MaterialWeightSetting"
                    , "PrintAverageData"
                    , "PrintData"
                    , "PrintQuestionData"
                    , "PrintSemesterSetting"
                    , "PrintSetting"
                    , "RatingBaseSetting"
                    , "RatingConversionSetting"
                    , "RatingOfPrintAndLeaningSetting"
                    , "RatingOfPrintAndLearningAndOtherSetting"
                    , "RatingOfPrintAndOtherSetting"
                    , "Student"
                    , "UserItemAverageData"
                    , "UserItemData"
                    , "UserItemSemesterSetting"
                    , "UserItemSetting"
                    , "ViewWeightSetting"
                };
                // Reads every trigger in the database, not just those for the listed tables.
                string sqlCheckTable = "select * from sqlite_master where type = 'trigger';";
                var checkResult = ExecuteReader(sqlCheckTable);
                // If even one trigger exists, the method returns, so a partly triggered database
                // is not completed here.
                if(checkResult.Count > 0){
                    // トリガが存在しているので、何も処理しないが正常に終了する
                    return;
                }
                string trigInsBefore = "CREATE TRIGGER ";
                string tiggInsAfter = "_update_time BEFORE update ON ";
                string trigDelBefore = "CREATE TRIGGER ";
                string tiggDelAfter = "_delete_time BEFORE delete ON ";
                string trigLast1 = "begin";
                string trigLast2 = "end;";
                string updateDateTime = "update DBVersion set LastModified = strftime('%Y-%m-%d %H:%M:%S','now', 'localtime');";
                // All 50 triggers are created in one transaction.
                BeginTransaction();
                foreach (string table in trigTableNames)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(trigInsBefore);
                    sb.Append(table);
                    sb.Append(tiggInsAfter);
                    sb.Append(table);
                    sb.Append("\n");
                    sb.Append(trigLast1);
                    sb.Append("\n");
                    sb.Append(updateDateTime);
                    sb.Append("\n");
                    sb.Append(trigLast2);
                    ExecuteQuery(sb.ToString());
                    sb = new StringBuilder();
                    sb.Append(trigDelBefore);
                    sb.Append(table);
                    sb.Append(tiggDelAfter);
                    sb.Append(table);
                    sb.Append("\n");
                    sb.Append(trigLast1);
                    sb.Append("\n");
                    sb.Append(updateDateTime);
                    sb.Append("\n");
                    sb.Append(trigLast2);
                    // Each table gets two triggers, named after the table with the suffixes
                    // _update_time and _delete_time.
                    ExecuteQuery(sb.ToString());
                }
                CommitTransaction();
            }
            catch (Exception ex)
            {
                // A failure leaves no triggers, and because no trigger exists, a later call tries
                // again.
                Log.Error(ex);
                RollbackTransaction();
            }
        }
        private void UpdateAppData()
        {
            // Shared by VerUp_106_107 and VerUp_110_111, so the same steps can run twice in one
            // upgrade.
            Log.Info("begin version up");
            // アプリデータの情報を読み出しておく
            List<GradeSetting> gradeSettings = GetList<GradeSetting>(new GradeSetting());
            // Everything is read before the AppData swap. Student, PrintData and answer lists are
            // reused for the rewrite after the swap.
            List<Student> students = GetList<Student>(new Student());
            List<PrintData> printDatas = GetList<PrintData>(new PrintData());
            List<PrintQuestionData> printQuestionDatas = GetList<PrintQuestionData>(new PrintQuestionData());
            List<BasicDataUnitInfo> basicDataUnitInfos = AppDataManeger.GetInstance().GetList<BasicDataUnitInfo>(new BasicDataUnitInfo());
            // The old AppData attributes are used only to detect changed scores. The rewrite uses
            // the attributes read after the swap.
            List<PrintInfoAttribute> printAttrs = AppDataManeger.GetInstance().GetList<PrintInfoAttribute>(new PrintInfoAttribute());
            List<PrintSetting> printSettings = GetList<PrintSetting>(new PrintSetting());
            // Items are added from parallel iterations, hence concurrent bags. Their enumeration
            // order is not defined.
            ConcurrentBag<UpdateViewScoreItem> updateTarget = new ConcurrentBag<UpdateViewScoreItem>();
            ConcurrentBag<UpdateViewScoreItem> updateTargetMod = new ConcurrentBag<UpdateViewScoreItem>();
            try
            {
                // Grade settings are processed one by one, and the students within each are
                // processed in parallel.
                foreach (GradeSetting grades in gradeSettings)
                {
                    // Settings are selected by the grade's BasicDataCode only, so those created
                    // for BasicDataCode2 are not recalculated here.
                    var printSettingsInGrade = printSettings.Where(s => { return s.BasicDataCode == grades.BasicDataCode; });
                    var studentInGrades = students.Where(s => { return s.Grade == grades.Grade; });
                    Parallel.ForEach(studentInGrades, student =>
                    {
                        foreach (PrintSetting printSetting in printSettingsInGrade)
                        {
                            // Only grade settings whose Material contains "学習の達成" are
                            // recalculated. Others add nothing to either bag.
                            if (grades.Material.Contains("学習の達成"))
                            {
                                // Compares answers scored with the old attributes against the
                                // stored PrintData rows.
                                var (front, back) = CheckViewScoreModifiedTassei(student, printSetting, printQuestionDatas, printAttrs, printDatas);
                                if (front || back)
                                {
                                    // A changed side is queued for a capped copy through
                                    // UpdateViewScoreMod.
                                    updateTargetMod.Add(new UpdateViewScoreItem(printSetting.PrintSettingId, student.StudentId, 1, front, back));
                                }
                                // Every student and print setting pair in a matching grade is
                                // queued for a full recompute of both sides, changed or not.
                                updateTarget.Add(new UpdateViewScoreItem(printSetting.PrintSettingId, student.StudentId, 1, true, true));
                            }
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Errors while gathering are logged, and the items already queued are still
                // processed. Parallel.ForEach reports failures as an AggregateException.
                Log.Error(ex);
            }
            // The current file is located through the manager's data source. The replacement is
            // looked up by its bare name in the working directory.
            string currentAppDataFile = AppDataManeger.GetInstance().GetDataSource();
            string newAppDataFile = "AppDataNew.db";
            if (File.Exists(currentAppDataFile) && File.Exists(newAppDataFile))
            {
                try
                {
                    // Delete first, because MoveTo refuses to overwrite. If either call fails, the
                    // error is logged and the old data stays in use.
                    File.Delete(currentAppDataFile);
                    FileInfo fileInfo = new FileInfo(newAppDataFile);
                    fileInfo.MoveTo(currentAppDataFile);

                }
                catch(Exception ex)
                {
                    Log.Error(ex);
                }
            }

            // The AppData manager is recreated after the swap, before the new unit infos and
            // attributes are read.
            AppDataManeger.CreateInstance(null);
            List<BasicDataUnitInfo> basicDataUnitInfos_new = AppDataManeger.GetInstance().GetList<BasicDataUnitInfo>(new BasicDataUnitInfo());
            List<PrintInfoAttribute> printAttrs_new = AppDataManeger.GetInstance().GetList<PrintInfoAttribute>(new PrintInfoAttribute());
            // プリント得点設定を更新
            UpdatePrintSetting(basicDataUnitInfos_new, printSettings);
            // Settings are reloaded after UpdatePrintSetting, so the rewrite uses the new maxima
            // and boundaries.
            List<PrintSetting> printSettings_new = GetList<PrintSetting>(new PrintSetting());
            // 得点を更新
            try
            {
                // Both rewrite passes share one transaction. Any failure undoes both.
                BeginTransaction();
                // The capped copies are inserted first, taken from the PrintData snapshot made
                // before the swap.
                foreach (UpdateViewScoreItem item in updateTargetMod)
                {
                    // First() throws if a queued setting or student no longer exists. That lands
                    // in the catch and rolls back all score changes.
                    PrintSetting printSetting = printSettings_new.Where(s => { return s.PrintSettingId == item.printSettingId; }).First();
                    Student student = students.Where(s => { return s.StudentId == item.studentId; }).First();
                    UpdateViewScoreMod(printSetting, student, item.printType, printDatas, item.surface ?? 0);
                }
                // Full recompute of every queued pair with the new attributes, updating the
                // snapshot objects and writing them.
                foreach (UpdateViewScoreItem item in updateTarget)
                {
                    PrintSetting printSetting = printSettings_new.Where(s => { return s.PrintSettingId == item.printSettingId; }).First();
                    Student student = students.Where(s => { return s.StudentId == item.studentId; }).First();
                    UpdateViewScore(printSetting, student, item.printType, printQuestionDatas, printAttrs_new, printDatas);
                }
                CommitTransaction();
            }
            catch(Exception ex)
            {
                Log.Error(ex);
                // The stack trace and message are appended as UTF-8 text to a log file in the
                // working directory before the rollback.
                using(StreamWriter errlog = new StreamWriter("Lorrelix.log", true, Encoding.UTF8))
                {
                    errlog.WriteLine(ex.StackTrace);
                    errlog.WriteLine(ex.Message);
                    errlog.Flush();
                    errlog.Close();
                }
                // The rollback is not followed by a rethrow, so the version is still stamped
                // afterwards.
                RollbackTransaction();
            }
            // Creates the triggers only if none exist. Usually this does nothing, because an
            // upgraded file already has them.
            SetTrigger();
            Log.Info("end version up");
        }
    }
}
