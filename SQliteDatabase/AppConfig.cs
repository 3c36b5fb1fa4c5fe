/*
 * Holds the application's settings in one shared instance that is filled from a JSON file named by
 * FILENAME and written back to it. Load reads the file and deserializes a temporary AppConfig with
 * Newtonsoft.Json. It then copies every property onto the shared instance, so references already
 * obtained from GetInstance stay valid. Save serializes the shared instance's public properties
 * back to the same file. Both methods report failure by logging it and returning false instead of
 * throwing.
 */
using System;

namespace SQliteDatabase
{
    /// <summary>
    /// 各設定項目が入るクラス
    /// 各々の設定項目はjsonファイルで保存される
    /// 最初に読み込むべし。
    /// 設定変えたら、一応saveしといて
    /// </summary>
    class AppConfig
    {
        public bool BackupFlag { get; set; }
        public bool SendFlag { get; set; }

        public int SchoolAffairs { get; set; }

        public string LastModified { get; set; }

        public string AutoReadPath { get; set; }

        /// <summary>
        /// 最後にデータを送った日
        /// </summary>
        public string LastDataSent { get; set; }

        /// <summary>
        /// 自動読み取りの際に、書ける枚数を固定化するかどうか
        /// </summary>
        public bool AutoReadFixedNumber { get; set; }

        /// <summary>
        /// 裏面も自動読み込みするかどうか。
        /// </summary>
        public bool AutoReadFixedNumberBothFace { get; set; }

        /// <summary>
        /// バックアップのパス
        /// </summary>
        public string BackupPath { get; set; } = "";

        /// <summary>
        /// 見ての通りデータベースのパス
        /// </summary>
        public string DataPath { get; set; } = "";

        /// <summary>
        /// 集計データの送信先（ScoreStatistics）
        /// </summary>
        public string StatisticsUrl { get; set; } = "https://statistics.example/API/upload.php";

        /// <summary>
        /// This is a relative name, so the file is read and written in the process's current
        /// working directory.
        /// </summary>
        public static readonly string FILENAME = "AppConfig.dat";

        /// <summary>
        /// シリアライズ時に
        /// Newton.Json.dllじゃないとコンストラクターがなくてごねるから
        /// privateが呼び出し出来ないという事が要注意。
        /// </summary>
        private AppConfig()
        {
        }

        /// <summary>
        /// The instance is created eagerly when the class is first used, and every caller of
        /// GetInstance shares it, so its settings hold their defaults until Load succeeds.
        /// </summary>
        private static readonly AppConfig _instance = new AppConfig();
        public static AppConfig GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// ファイル読み込み。
        /// </summary>
        /// <returns></returns>
        public bool Load()
        {
            try
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(FILENAME);
                string json = sr.ReadToEnd();
                sr.Close();
                // The deserialized object is a separate instance whose values are copied one by
                // one below, so a property added to the class also needs a line here, or it will
                // be saved but never reloaded.
                AppConfig buf = Newtonsoft.Json.JsonConvert.DeserializeObject<AppConfig>(json);

                BackupFlag = buf.BackupFlag;
                BackupPath = buf.BackupPath;
                DataPath = buf.DataPath;

                SendFlag = buf.SendFlag;
                SchoolAffairs = buf.SchoolAffairs;
                LastModified = buf.LastModified;
                AutoReadPath = buf.AutoReadPath;
                LastDataSent = buf.LastDataSent;
                AutoReadFixedNumber = buf.AutoReadFixedNumber;
                AutoReadFixedNumberBothFace = buf.AutoReadFixedNumberBothFace;
                StatisticsUrl = buf.StatisticsUrl;

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// ファイル保存。
        /// </summary>
        /// <returns></returns>
        public bool Save()
        {

            try
            {
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(this);
                System.IO.File.WriteAllText(FILENAME, json);

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
        }
    }
}
