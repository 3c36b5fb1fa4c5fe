/*
 * Stores the start-up screen as a single number in a text file in the user's documents folder and
 * reads it back. Save writes the enum's integer value, and Get turns the text "1" or "2" into
 * SubjectSelection or TopScreen. A missing file, any other content or a read error maps to
 * Undefined. Both methods build the path with GetFileName.
 */
using SQliteDatabase;
using System;
using System.IO;

namespace Lorrelix
{
    /// <summary>
    /// 起動時の画面情報、クラスです。
    /// </summary>
    public class StartUpScreenInformation
    {
        private const string CST_FILE_LORRELIX_DISPLAY = "Lorrelix_Display.txt";

        /// <summary>
        /// コンストラクターです。
        /// </summary>
        public StartUpScreenInformation()
        {
        }

        /// <summary>
        /// 画面情報テキストファイルを出力します。
        /// </summary>
        /// <param name="screen">保存する画面情報列挙型</param>
        public void Save(DisplayControlInfo.Screen screen)
        {
            string filePath = GetFileName();
            string val = ((int)screen).ToString();
            // WriteAllText replaces any earlier content and adds no newline, so Get's exact string
            // comparison can match what was written.
            File.WriteAllText(filePath, val);
        }

        /// <summary>
        /// 画面情報テキストファイルを取得します。
        /// </summary>
        /// <returns>画面情報</returns>
        public DisplayControlInfo.Screen Get()
        {
            string filePath = GetFileName();
            if(File.Exists(filePath) == false)
            {
                return DisplayControlInfo.Screen.Undefined;
            }

            try
            {
                using (StreamReader sr = new StreamReader(filePath))
                {
                    string res = sr.ReadToEnd();
                    // The comparison is exact: surrounding whitespace or a trailing newline makes
                    // the result Undefined.
                    if (res == "1")
                    {
                        return DisplayControlInfo.Screen.SubjectSelection;
                    }
                    else if (res == "2")
                    {
                        return DisplayControlInfo.Screen.TopScreen;
                    }
                    return DisplayControlInfo.Screen.Undefined;
                }
            }
            catch(Exception)
            {
                // Any read failure, such as a locked file, is reported as Undefined instead of
                // being thrown.
                return DisplayControlInfo.Screen.Undefined;
            }
        }

        /// <summary>
        /// 画面情報テキストファイル名を取得します。
        /// ※出力dll用の為、原則として使用しないでください。
        /// </summary>
        /// <returns>画面名</returns>
        public string GetFileName()
        {
            string filePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            // SpecialFolder.Personal is the user's documents folder on Windows; a backslash is
            // added only if the path does not already end in either slash.
            if(!filePath.EndsWith("\\") && !filePath.EndsWith("/"))
            {
                filePath += "\\";
            }
            filePath += CST_FILE_LORRELIX_DISPLAY;
            return filePath;
        }
    }
}
