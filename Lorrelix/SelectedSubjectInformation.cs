/*
 * Remembers the selected subject and grade between runs as a two-digit number in a text file in
 * the user's Documents folder. Save overwrites the file with the number; Get reads it back and
 * returns 0 whenever the file is missing, unreadable, not a number or out of range.
 */
using System;
using System.IO;

namespace Lorrelix
{
    public class SelectedSubjectInformation
    {
        public SelectedSubjectInformation()
        {

        }

        private const string CST_FILE_LORRELIX_SUBJECT = "Lorrelix_Subject.txt";

        /// <summary>
        /// 情報を保存する
        /// </summary>
        /// <param name="subjectNo">科目の接頭子</param>
        public void Save(int subjectNo)
        {
            string strFile = GetFileName();
            string strData = subjectNo.ToString();
            File.WriteAllText(strFile, strData);
        }

        /// <summary>
        ///  科目の接頭子取得
        /// </summary>
        /// <returns>科目の接頭子</returns>
        public int Get()
        {
            string strFile = GetFileName();
            if (!File.Exists(strFile)) { return 0; }
            try
            {
                int intGetValue = 0;
                string strData = string.Empty;
                using (StreamReader sr = new StreamReader(strFile))
                {
                    strData = sr.ReadToEnd();
                }
                // TryParse allows surrounding whitespace, so a trailing newline still parses.
                if (Int32.TryParse(strData, out intGetValue))
                {
                    int _Subj = intGetValue / 10;     //  上の X0
                    int _Grade = intGetValue % 10;  //  下の 0X;
                    // Accepts a tens digit of 1 to 5 and a units digit of 1 to 3: 42 returns 42,
                    // while 26 (grade 6), 103 (subject 10) and -12 (subject -1) all return 0.
                    if (1 <= _Subj && _Subj <= 5
                        && 1 <= _Grade && _Grade <= 3)
                    {
                        return intGetValue;
                    }
                }
                return 0;
            }
            catch (Exception) { return 0; }
        }

        //--------------------------------------------------------
        // ファイル名取得(個人データフォルダを使用する)
        //--------------------------------------------------------
        public string GetFileName()
        {
            // ユーザーフォルダ
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // Adds a backslash only when the folder path does not already end in a separator, so
            // the file name is not joined straight onto the folder name.
            if ((!path.EndsWith("\\"))&&(!path.EndsWith("/")))
            {
                path += "\\";
            }
            path += CST_FILE_LORRELIX_SUBJECT;
            return path;
        }
    }
}
