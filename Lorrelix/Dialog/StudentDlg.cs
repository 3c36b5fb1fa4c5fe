/*
 * Static entry point that opens StudentDialog on the class and grade of a given student, with that
 * student pre-ticked. It returns the dialog's Result after the modal window closes. Two private
 * helpers build lists of class names: one from the database or the class setting's count, the
 * other from a comma-separated string.
 */
using SQliteDatabase;
using Lorrelix.DBIO;
using System;
using System.Collections.Generic;
using static Lorrelix.DBIO.ClassSettingInfo;

namespace Lorrelix.Dialog
{
    public class StudentDlg
    {
        /// <summary>
        /// クラス一覧から1つ生徒を選択
        /// </summary>
        public static List<StudentModel> Show(int studentId, StudentSelectType studentSelectType,string OKButtonName = null, string CancelButtonName = null)
        {
            // Index 0 is read directly, so the lookup is expected to return at least one row for
            // the ID.
            Student student = AppMainManeger.GetInstance().GetList<Student>(new Student { StudentId = studentId })[0];

            List<int?> checkedStudentIDs = new List<int?> { student.StudentId };

            StudentDialog stdInputDlg = new StudentDialog(studentSelectType, student.Class, student.Grade, checkedStudentIDs,OKButtonName,CancelButtonName);
            stdInputDlg.ShowDialog();

            // Can be null when the dialog closed without either button, for example when the grade
            // has no class settings.
            return stdInputDlg.Result;
        }

        /// <summary>
        /// Returns the database's class names for the grade. If there are none, it builds "1" up to
        /// Max from the first class setting, so Max 3 gives "1","2","3". A null from the database
        /// gives an empty list after a message.
        /// </summary>
        private static List<string> GetCLassName(int grade)
        {
            List<string> listClassName = DBOperation.GetAllClassName(grade);

            if (listClassName == null)
            {
                Message.Show("クラスダイアログ出力処理\r\n全クラス名の取得に失敗しました。", MessageType.Information);
                return new List<string>();
            }

            //取得出来ない場合コンボを作る
            if (listClassName.Count == 0)
            {
                List<ClassSettingInfo> classSettingInfos = DBOperation.GetClassSettingInfo(grade);
                listClassName.Clear();
                if (classSettingInfos.Count > 0)
                {
                    for (int j = 0; j < classSettingInfos[0].Max; j++)
                    {
                        string className = (j + 1).ToString();
                        listClassName.Add(className);
                    }
                }
                else
                {
                    // With neither class names nor settings, the empty list is returned after the
                    // message.
                    Message.Show("クラスダイアログ出力処理\r\nクラスの設定情報がありません。", MessageType.Information);
                    return listClassName;
                }
            }

            return listClassName;
        }

        /// <summary>
        /// Splits on commas, removes every "組" and trims each entry, so "1組, 2組" gives "1" and "2".
        /// An empty string yields one empty entry.
        /// </summary>
        private static List<string> GetListFirstClassName(string firstClassNames)
        {
            if (firstClassNames == null)
            {
                return new List<string>();
            }

            string[] firstStudentNameArray = firstClassNames.Split(new string[] { "," }, StringSplitOptions.None);
            if (firstStudentNameArray.Length == 0)
            {
                return new List<string>();
            }

            List<string> firstStudentName = new List<string>();

            foreach (string name in firstStudentNameArray)
            {
                firstStudentName.Add(name.Replace("組", string.Empty).Trim());
            }

            return firstStudentName;
        }
    }
}
