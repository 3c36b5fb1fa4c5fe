/*
 * Manages the application's SQLite database file through a single shared AppDataManeger built on
 * SQLiteWrapper. CreateInstance turns a directory into the full database path and passes it,
 * together with VERSION, to the base class. GetInstance falls back to the current directory when
 * no instance has been created yet. OnCreate and OnUpdateVersion are override hooks: the first
 * makes every table for a new database, and the second records the new version number.
 */
using System;
using System.Data.SQLite;
using System.IO;

namespace SQliteDatabase
{
    /// <summary>
    /// アプリケーションのデータベースを管理するクラスです。
    /// </summary>
    class AppDataManeger : SQLiteWrapper
    {
        public static readonly string DATA_SOURCE = "AppData.db";
        public static readonly string VERSION = "1.1.0";
        private static AppDataManeger _instance = null;

        private AppDataManeger( string path ) : base( path + DATA_SOURCE, VERSION )
        {
        }

        /// <summary>
        /// Each call replaces the shared instance. For example, "C:/data" has no trailing
        /// separator, so it becomes "C:/data\" and yields the file "C:/data\AppData.db". Null or an
        /// empty string yields just "AppData.db", resolved against the working directory. A
        /// non-empty path whose directory is missing throws DirectoryNotFoundException before any
        /// instance is made.
        /// </summary>
        public static AppDataManeger CreateInstance( string path )
        {
            if( path == null )
            {
                path = "";
            }
            else if( path != "" )
            {
                if( !path.EndsWith( "\\" ) && !path.EndsWith( "/" ) )
                {
                    path += "\\";
                }

                if( !Directory.Exists( path ) )
                {
                    throw new DirectoryNotFoundException();
                }
            }

            _instance = new AppDataManeger( path );

            return _instance;
        }

        /// <summary>
        /// データベースのインスタンスを取得できます。
        /// </summary>
        /// <returns></returns>
        public static AppDataManeger GetInstance()
        {
            // Without an earlier CreateInstance call, this creates the database in the current
            // working directory and keeps that instance for later calls.
            if( _instance == null )
            {
                return CreateInstance( null );
            }
            return _instance;
        }

        /// <summary>
        /// データベースの名前を取得できます。
        /// </summary>
        /// <returns></returns>
        public string GetDatabaseName()
        {
            return DATA_SOURCE;
        }

        /// <summary>
        /// データベースが新規作成された時に呼び出されます。
        /// ここでテーブルを作成してください。
        /// </summary>
        protected override int OnCreate()
        {
            // Tables are created one per type argument. Only a newly created database runs this
            // list, so a table added here does not reach an existing database unless
            // OnUpdateVersion creates it as well.
            CreateTable< PrintInfo >();
            CreateTable< PrintInfoAttribute >();
            CreateTable< PrintInfoRect >();
            CreateTable< BasicData >();
            CreateTable< BasicDataUnit >();
            CreateTable< BasicDataUnitInfo >();
            CreateTable< AppData >();

            CreateTable< SettingPrint >();
            CreateTable< SettingUserItem >();
            CreateTable< SettingViewWeight >();

            CreateTable< RatingConversion > ();
            CreateTable< RatingOfPrintAndOther > ();
            CreateTable< RatingOfPrintAndLeaning > ();
            CreateTable< RatingOfPrintAndLearningAndOther > ();
            CreateTable< FiveStageConversion > ();
            CreateTable < FiveStageRating > ();

            CreateTable < TextBookData > ();

            return 1; // 一枚しかないので、Print情報テーブルは１のまま拡張しない。
        }

        /// <summary>
        /// データベースのバージョンが更新された時に呼び出されます。
        /// 機能拡張によって本家よりバージョンが変わっているはず。
        /// </summary>
        /// <remarks>
        /// 本家と拡張機能のバージョン番号の話し。
        /// 本家1.0.0
        /// 拡張機能1.0.0
        /// |
        /// 本家1.0.1
        /// 拡張機能1.0.1
        /// |
        /// 本家1.0.1
        /// 拡張機能1.1.0
        /// |        &lt;- 本家だけ＋１
        /// 本家1.0.2
        /// 拡張機能1.1.0
        /// |
        /// 本家1.0.2
        /// 拡張機能1.2.0
        /// |        &lt;- 本家だけ＋１
        /// 本家1.0.3
        /// 拡張機能1.2.0
        /// 現在生徒データに関しては、通常、１回目転記業務で機能拡張版のバージョンが1.0.0になっており
        /// これが普及しているとは考えにくいので、便宜上次のバージョンアップでは1.0.0から1.1.0にアプリ側がアップグレードすることにする。
        /// </remarks>
        /// <param name="newVersion">新しいバージョンの名前です。</param>
        /// <param name="oldVersion">古いバージョンの名前です。</param>
        protected override void OnUpdateVersion( string newVersion, string oldVersion )
        {
            Log.Info( "tag", "OnUpdateVersion() newVersion:" + newVersion + " oldVersion:" + oldVersion );

            // Whether or not an old version was stored, the only step is to record newVersion and
            // no table is altered, so changing a table across versions means adding steps for the
            // old version here.
            if( oldVersion == null || oldVersion.Length == 0 )
            {
                UpdateDatabaseVersion( newVersion );
                return;
            }

            UpdateDatabaseVersion( newVersion );
        }

        protected override void OnFinishInitialize()
        {
        }
    }
}
