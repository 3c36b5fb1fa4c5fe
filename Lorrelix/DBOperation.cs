/*
 * Reads and writes teaching-material and grading data through two singleton managers.
 * AppDataManeger serves the material masters: basic data, unit info, print attributes and
 * rectangles. AppMainManeger serves school settings, classes, students and scored print data.
 * Lookup helpers feed the higher-level methods: the header builders get a basic code first and
 * then its print settings, and the UpdateOrInsert methods look up an existing primary key before
 * choosing between an UPDATE and an Insert. Many methods catch every exception and return an empty
 * value (empty list, empty string, 0 or null), so callers cannot tell a failed query from an
 * absent row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SQliteDatabase;

using System.Data.SQLite;
using FenteRix;


using Lorrelix.Common;
using Lorrelix.DBIO;

using Const = Lorrelix.Common.Const;

namespace Lorrelix
{
    /// <summary>
    /// Holds only static members and a nested enum, so it keeps no per-instance state; each call
    /// fetches the manager again through GetInstance. BasicData, BasicDataUnitInfo, BasicDataUnit,
    /// PrintInfoAttribute, PrintInfoRect and AppData are read from AppDataManeger. GradeSetting,
    /// MainSetting, PrintSetting, ClassSetting, ClassName, Student, PrintData, PrintQuestionData
    /// and UserItemSetting go through AppMainManeger.
    /// </summary>
    public class DBOperation
    {

        /// <summary>
        /// 基本モード関連で使用する教材毎の基本コードを取得する
        /// </summary>
        /// <param name="year">年度</param>
        /// <param name="grade">学年</param>
        /// <param name="materialName">教材</param>
        /// <param name="subjectName">教科</param>
        /// <param name="textbookName">教科書</param>
        /// <returns>基本コード</returns>
        public static string[] FindBasicCode(int year, int grade, 
            string materialName, string subjectName, string textbookName)
        {
            // Returns one code for 学習の達成 and for Wプリント(確認プリントなし), and two codes (評価, then 確認) for
            // Wプリント(確認プリントあり). Returns null for any other material name or when a required
            // BasicData row is missing. Each lookup uses only the first row returned.
            AppDataManeger appDataM = AppDataManeger.GetInstance();

            //教材が学習の達成の場合
            if (materialName == "学習の達成")
            {
                // Only this 社会 branch assigns no Grade in its lookup; the other subjects and both
                // Wプリント branches also filter on grade.
                if (subjectName == "社会")
                {
                    //教科書が歴史と公民の場合はカンマで分割して、分割された文字列で分割する
                    string[] textbooks = textbookName.Split(',');
                    if (textbooks.Length > 1)
                    {
                        string textbookRights = textbooks[0].Split(':')[1];
                        string textbook2Rights = textbooks[1].Split(':')[1];
                        // The BasicData instance is the query template; Grade is not assigned, so
                        // the template carries year, material, subject and the two parsed textbook
                        // values.
                        List<BasicData> basics = appDataM.GetList<BasicData>(
                            new BasicData
                            {
                                Year = year,
                                Material = materialName,
                                Subject = subjectName,
                                Textbook = textbookRights,
                                Textbook2 = textbook2Rights
                            });
                        if (basics.Count > 0)
                        {
                            return new string[] { basics[0].BasicDataCode };
                        }
                    }
                    else
                    {
                        // With a single piece the WHERE clause is written by hand, and the one
                        // @Textbook parameter is referenced twice, so the single textbook value
                        // has to equal both the Textbook and Textbook2 columns.
                        string textbookRights = textbooks[0].Split(':')[1];
                        StringBuilder whereBuilder = new StringBuilder();
                        // Year is an int and is formatted straight into the SQL text; the string
                        // values go in as parameters, with null sent as an empty string.
                        whereBuilder.Append(string.Format(" Year = {0}", year));
                        whereBuilder.Append(" and Material = @Material");
                        whereBuilder.Append(" and Subject = @Subject");
                        whereBuilder.Append(" and Textbook = @Textbook");
                        whereBuilder.Append(" and Textbook2 = @Textbook");
                        List<BasicData> basics = appDataM.GetList<BasicData>(whereBuilder.ToString(),
                            new SQLiteParameter[]
                            {
                                new SQLiteParameter("@Material", materialName ?? string.Empty),
                                new SQLiteParameter("@Subject", subjectName ?? string.Empty),
                                new SQLiteParameter("@Textbook", textbookRights ?? string.Empty)
                            });
                        if (basics.Count > 0)
                        {
                            return new string[] { basics[0].BasicDataCode };
                        }

                    }

                }
                else
                {
                    // For subjects other than 社会 the whole textbookName is used as it is, with no
                    // ',' or ':' parsing, and Grade joins the template.
                    List<BasicData> basics = appDataM.GetList<BasicData>(
                       new BasicData
                       {
                           Year = year,
                           Grade = grade,
                           Material = materialName,
                           Subject = subjectName,
                           Textbook = textbookName
                       });
                    if (basics.Count > 0)
                    {
                        return new string[] { basics[0].BasicDataCode };
                    }

                }
            }
            else if (materialName == "Wプリント(確認プリントなし)")
            {
                // No master is looked up under the 確認プリントなし name itself; the 評価 material name is
                // used instead, so this case returns the same single code that Wプリント(評価) would.
                string newMaterialName = "Wプリント(評価)";

                List<BasicData> basics = appDataM.GetList<BasicData>(
                   new BasicData
                   {
                       Year = year,
                       Grade = grade,
                       Material = newMaterialName,
                       Subject = subjectName,
                       Textbook = textbookName

                   });
                if (basics.Count > 0)
                {
                    return new string[] { basics[0].BasicDataCode };
                }

            }
            else if (materialName == "Wプリント(確認プリントあり)")
            {
                // Two masters are needed here. The 評価 code is found first and held in basicCode1,
                // and the 確認 lookup runs only if that succeeds. Finding 評価 but not 確認 falls
                // through to null, not to a one-element array.
                string newMaterialName = "Wプリント(評価)";
                List<BasicData> basics = appDataM.GetList<BasicData>(
                  new BasicData
                  {
                      Year = year,
                      Grade = grade,
                      Material = newMaterialName,
                      Subject = subjectName,
                      Textbook = textbookName

                  });
                if (basics.Count > 0)
                {
                    string basicCode1 = basics[0].BasicDataCode;

                    newMaterialName = "Wプリント(確認)";
                    basics = appDataM.GetList<BasicData>(
                     new BasicData
                     {
                         Year = year,
                         Grade = grade,
                         Material = newMaterialName,
                         Subject = subjectName,
                         Textbook = textbookName

                     });
                    if (basics.Count > 0)
                    {
                        // Element 0 is the 評価 code and element 1 the 確認 code, so callers can index
                        // by position.
                        return new string[] { basicCode1, basics[0].BasicDataCode };
                    }

                }
            }

            // Reached for unknown material names and for every branch whose lookup found no row;
            // callers have to test for null, because no empty array is ever returned.
            return null;
        }

        /// <summary>
        /// 教材名から基本コードを取得する
        /// </summary>
        /// <param name="material">教材</param>
        /// <param name="subject">教科</param>
        /// <param name="grade">学年</param>
        /// <param name="year">年</param>
        /// <returns>基本コード</returns>
        public static string GetBasicCode(BasicMaterial material, int subject, int grade, int year)
        {
            // Converts the numeric subject into the name string that the GradeSetting.Subject
            // column is compared against; the conversion itself is done by
            // Utility.GetSubjectString.
            string subjectName = Utility.GetSubjectString(subject);

            //現在のメイン設定情報の取得
            //Read
            string where = string.Format("Year={0} AND Grade={1} AND Subject=@Subject ", year, grade);
            // Year and Grade are formatted into the SQL while the subject name is bound as
            // @Subject, and the trailing null argument is passed on to GetList unchanged. Only
            // settings[0] is read, so when several rows match the same year, grade and subject,
            // the first one returned wins.
            List<GradeSetting> settings = AppMainManeger.GetInstance().GetList<GradeSetting>(where,
                new SQLiteParameter[] { new SQLiteParameter("@Subject", subjectName ?? string.Empty) }, null);
            if (settings.Count > 0)
            {
                // 学習の達成 and Wプリント(評価) share the BasicDataCode column, while Wプリント(確認) is read from
                // BasicDataCode2. Undefined and a missing GradeSetting row both give an empty
                // string, so an empty result means no code in either case.
                if (material == BasicMaterial.GakusyuunoTassei || material == BasicMaterial.WprintHyouka)
                    return settings[0].BasicDataCode;
                else if (material == BasicMaterial.WprintKakunin)
                    return settings[0].BasicDataCode2;
                else
                    return string.Empty;
            }

            return string.Empty;

        }



        /// <summary>
        /// 教材の情報に対して年度のマスターが取り込まれているかを判定する
        /// </summary>
        /// <param name="year">年</param>
        /// <param name="subjectNo">教科</param>
        /// <returns></returns>
        public static bool CheckExistenceOfTeachingMaterials(int year, int subjectNo)
        {

            // Zero returns false before the index arithmetic, which would otherwise compute index
            // -1.
            if (subjectNo == 0) 
                return false;

            // subjectNo packs two values: the tens digit picks the subject (1 to 5, used as index
            // 0 to 4 into _subject) and the units digit is the grade. For example 23 gives
            // _subject[1], 社会, and grade 3. This method has no range guard, so a tens digit
            // outside 1 to 5 indexes past _subject and throws IndexOutOfRangeException to the
            // caller.
            string subject = _subject[subjectNo / 10-1];
            int grade = subjectNo % 10;
            var settings = AppMainManeger.GetInstance().GetList<GradeSetting>(
                                            new GradeSetting
                                            {
                                                Year = year,
                                                Subject = subject,
                                                Grade = grade
                                            });
            // Any matching GradeSetting row counts as the year's master being present; the row's
            // contents are not examined.
            if (settings.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// メイン設定を追加する
        /// </summary>
        /// <param name="year">年</param>
        /// <param name="prefecture">県</param>
        /// <param name="sendCode">機関コード</param>
        /// <returns></returns>
        public static bool AddMainSetting(int year, int prefecture, string sendCode)
        {
            // MainSetting is kept as a single row: everything is deleted before the insert, so
            // calling this twice leaves only the second call's values.
            AppMainManeger manager = AppMainManeger.GetInstance();

            //メイン設定情報は１行のみで、全てを削除して更新する
            manager.DeleteAll<MainSetting>();

            //新規にメイン情報を作成する
            int retCount = manager.Insert<MainSetting>(
                            new MainSetting
                            {
                                Year = year,
                                Prefecture = prefecture,
                                SendCode = sendCode
                            });
            // Insert's return value is treated as a row count, and anything but exactly one
            // inserted row reports false. By this point the delete has already run.
            if (retCount != 1)
            {
                return false;
            }

            return true;


        }

        /// <summary>
        /// メイン設定情報を取得する
        /// </summary>
        /// <returns></returns>
        public static Dictionary<int, object> GetMainnSetting()
        {
            // Keys are fixed positions: 1 is Prefecture, 2 is SendCode and 3 is Year, each boxed
            // as object for the caller to cast back. With no MainSetting row the dictionary comes
            // back empty, so callers must check Count or ContainsKey before indexing.
            Dictionary<int, object> retMainSetting = new Dictionary<int, object>();

            var settings = AppMainManeger.GetInstance().
                    GetList<MainSetting>(new MainSetting(){ });
            // Only the first row is read, in line with AddMainSetting keeping a single row.
            if (settings != null && settings.Count > 0)
            {
                retMainSetting.Add(1, settings[0].Prefecture);
                retMainSetting.Add(2, settings[0].SendCode);
                retMainSetting.Add(3, settings[0].Year);
            }

            return retMainSetting;
        }

        /// <summary>
        /// 追加アプリの設定情報を取得する
        /// </summary>
        /// <returns></returns>
        public static AppData GetAppDataSetting()
        {
            // There is no guard or catch: an empty AppData table makes settings[0] throw
            // ArgumentOutOfRangeException to the caller. Only the first row is returned.
            var settings = AppDataManeger.GetInstance().
                    GetList<AppData>(new AppData());
            return settings[0];
        }


        /// <summary>
        /// 教科コードから教材名を取得する
        /// </summary>
        /// <param name="year">年</param>
        /// <param name="subjectNo">教科コード</param>
        /// <returns>教材名</returns>
        public static string GetTeachingMarerial(int year, int subjectNo)
        {
            // Uses the same packed subjectNo as CheckExistenceOfTeachingMaterials, tens digit for
            // the subject and units digit for the grade, but checks the index first. For example
            // 31 gives 数学 and grade 1, while 7 (index -1) or 60 (index 5) return an empty string
            // instead of throwing.
            if (subjectNo == 0) 
                return string.Empty;

            int subjectIndex = (subjectNo / 10)-1;

            if (subjectIndex < 0 || subjectIndex >4)
                return string.Empty;

            string subject = _subject[subjectIndex];
            int grade = subjectNo % 10;

            //現在のメイン設定情報の取得
            //教材名の取得
            //Read
            List<GradeSetting> settings = AppMainManeger.GetInstance().GetList<GradeSetting>(
                                            new GradeSetting
                                            {
                                                Year = year,
                                                Subject = subject,
                                                Grade=grade
                                            });
            if (settings.Count > 0)
            {
                // Returns the Material of the first matching GradeSetting. An empty string covers
                // a zero subjectNo, an out-of-range subject and a missing row alike.
                return settings[0].Material;
            }

            return string.Empty;

        }


        /// <summary>
        /// プリント情報に表示させる単元情報を取得する
        /// </summary>
        /// <param name="basicCode">基本コード</param>
        /// <returns>単元から抜き出した必要な情報</returns>
        public static List<UnitInfo> GetUnitInformationForCombo(string basicCode)
        {
            // Holds the joined rows as name-to-value dictionaries before they are shaped into
            // UnitInfo; only the four keys added below are ever read back.
            List<IDictionary<string, Object>> templst = new List<IDictionary<string,object>>();
            try
            {
                //教科名の作成
                string findSubjectString = basicCode.Substring(1, 1);
                string subject = string.Empty;
                int subjectNo = 0;
                if (int.TryParse(findSubjectString, out subjectNo))
                {
                    subject = Const.GetDisplayStringForSubject((Const.BasicSubject)subjectNo);
                }
                else 
                {
                    subject = "　　";
                }


                //基本データの単元を取得
                List<BasicDataUnitInfo> basics = AppDataManeger.GetInstance().
                                    GetList<BasicDataUnitInfo>(new BasicDataUnitInfo
                {
                    BasicDataCode=basicCode
                });

                //印刷情報の単元を取得
                List<PrintSetting> settings = AppMainManeger.GetInstance().
                                                 GetList<PrintSetting>(new PrintSetting
                                                 {
                                                     BasicDataCode = basicCode
                                                 });

                // Join pairs each unit with every print setting whose UnitOrderDefault equals the
                // unit's UnitOrder. A unit with no matching setting is dropped, and a unit
                // matching several settings appears once per match. The result is sorted by the
                // setting's UnitOrder, the display order, not the master order. Only UnitNumber,
                // UnitName and the two print codes of the projection are copied into templst.
                basics.Join(settings,
                bdu => bdu.UnitOrder,ps=> ps.UnitOrderDefault,
                (bdu,ps) => new 
                {
                       bdu.BasicDataCode,
                       bdu.UnitOrder,
                       bdu.UnitNumber,
                       bdu.UnitName,
                       bdu.CountOfPage,
                       bdu.FrontPrintCode,
                       bdu.BackPrintCode,
                       bdu.ScoreOfKnowledge,
                       bdu.ScoreOfThinking,
                       bdu.ScoreOfSubjective,
                       bdu.AbBoundaryOfKnowledge,
                       bdu.BcBoundaryOfKnowledge,
                       bdu.AbBoundaryOfThinking,
                       bdu.BcBoundaryOfThinking,
                       bdu.AimOfKnowledge,
                       bdu.AimOfThinking,
                       bdu.AimOfSubjective,
                       bdu.AdviceAOfKnowledge,
                       bdu.AdviceBOfKnowledge,
                       bdu.AdviceCOfKnowledge,
                       bdu.AdviceAOfThinking,
                       bdu.AdviceBOfThinking,
                       bdu.AdviceCOfThinking,
                       bdu.AdviceAOfSubjective,
                       bdu.AdviceBOfSubjective,
                       bdu.AdviceCOfSubjective,
                       bdu.MaxKnowledgeFront,
                       bdu.MaxKnowledgeBack,
                       bdu.MaxThinkingFront,
                       bdu.MaxThinkingBack,
                       ViewOrder = ps.UnitOrder
                })
                .OrderBy(s=> s.ViewOrder)
                .ToList()
                .ForEach(s=> {

                    templst.Add(new Dictionary<string, object> 
                    {
                        {"UnitNumber", s.UnitNumber },
                        {"UnitName",s.UnitName },
                        {"FrontPrintCode",s.FrontPrintCode},
                        {"BackPrintCode",s.BackPrintCode}
                    });
                });
                
                string displayString = string.Empty;
                List<UnitInfo> retUnitInfo = new List<UnitInfo>();
                foreach (IDictionary<string, Object> row in templst)
                {
                    int unitNumber = Convert.ToInt32(row["UnitNumber"]);
                    string unitName = (string)row["UnitName"];

                    // {1,2} right-aligns the unit number in two characters. With subject label S,
                    // unit 5 and name N the text is "S  5回 N", and unit 12 gives "S 12回 N", so the
                    // names line up.
                    displayString = string.Format("{0} {1,2}回 {2}",
                                 subject, unitNumber, unitName);

                    UnitInfo unitInfo = new UnitInfo();
                    unitInfo.UnitDetail = displayString;

                    // The direct casts expect string values. Any value that is not a string throws
                    // InvalidCastException, and then the whole call returns an empty list through
                    // the catch.
                    string printCodeSurface = (string)row["FrontPrintCode"];
                    string printCodeBackSide = (string)row["BackPrintCode"];

                    unitInfo.PrintCodeSurface = printCodeSurface;
                    unitInfo.PrintCodeBackSide = printCodeBackSide;

                    retUnitInfo.Add(unitInfo);
                }

                return retUnitInfo;
            }
            catch 
            {
                // Any failure, from a malformed basic code to a database error, yields an empty
                // list, which looks the same as a code with no units.
                return new List<UnitInfo>();
            }
        }

        /// <summary>
        /// 問題属性情報を取得する
        /// </summary>
        /// <param name="printCode"></param>
        /// <returns></returns>
        public static List<QuestionAttrInfo> GetQuestionAttrInfo(string printCode)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // The inner join keeps only attributes that have a rectangle with Flag=1 for the
                // same PrintCode and AttributeNo. An attribute with several flagged rectangles
                // produces one result per rectangle, each carrying that rectangle's X, Y, Width
                // and Height.
                sb.Append("SELECT ");
                sb.Append("  PA.PrintCode, PA.AttributeNo, PA.Type, ");
                sb.Append("  PA.View,");
                sb.Append("  PA.Score,");
                sb.Append("  PA.LargeQuestion, PA.MiddleQuestion, PA.SmallQuestion, ");
                sb.Append("  PA.Summary, PA.Trend, ");
                sb.Append("  PA.SameQuestion,");
                sb.Append("  PR.X, PR.Y, PR.Width, PR.Height ");
                sb.Append("FROM PrintInfoAttribute PA INNER JOIN PrintInfoRect PR ");
                sb.Append("  ON (PR.AttributeNo = PA.AttributeNo AND PR.PrintCode = PA.PrintCode) ");
                sb.Append("WHERE PR.PrintCode=@PrintCode AND PR.Flag=1 ");
                // Rows are ordered by attribute number, then by the large, middle and small
                // question. Those three are read back as strings, so if they are stored as text
                // their order within an attribute is textual: "10" sorts before "9".
                sb.Append("ORDER BY PA.AttributeNo, PA.LargeQuestion, PA.MiddleQuestion, PA.SmallQuestion");

                string sql = sb.ToString();
                List<IDictionary<string, Object>> retList = AppDataManeger.GetInstance().ExecuteReader(sql,
                    new SQLiteParameter[] { new SQLiteParameter("@PrintCode", printCode ?? string.Empty) });
                List<QuestionAttrInfo> retAttrs = new List<QuestionAttrInfo>();
                foreach (IDictionary<string, Object> row in retList)
                {
                    QuestionAttrInfo attr = new QuestionAttrInfo();
                    attr.PrintCode = (string)row["PrintCode"];
                    Object tempObj = row["AttributeNo"];
                    // Convert.ToInt32 accepts whatever numeric type the reader supplies (SQLite
                    // integers usually arrive as Int64), which a direct cast to int would reject;
                    // the text columns are cast directly.
                    int val = Convert.ToInt32(tempObj);
                    attr.AttributeNo = val;

                    attr.Type = (string)row["Type"];
                    attr.View = (string)row["View"];
                    attr.Score = (string)row["Score"];
                    attr.LargeQuestion = (string)row["LargeQuestion"];
                    attr.MiddleQuestion = (string)row["MiddleQuestion"];
                    attr.SmallQuestion = (string)row["SmallQuestion"];
                    attr.Summary = (string)row["Summary"];
                    attr.Trend = (string)row["Trend"];
                    attr.SameQuestion = (string)row["SameQuestion"];

                    tempObj = row["X"];
                    attr.X = Convert.ToInt32(tempObj);

                    tempObj = row["Y"];
                    attr.Y = Convert.ToInt32(tempObj);

                    tempObj = row["Width"];
                    attr.Width = Convert.ToInt32(tempObj);

                    tempObj = row["Height"];
                    attr.Height = Convert.ToInt32(tempObj);

                    retAttrs.Add(attr);
                }

                return retAttrs;
            }
            catch 
            {
                // Errors, including a text column that holds something other than a string, return
                // an empty list.
                return new List<QuestionAttrInfo>();
            }
        }

        /// <summary>
        /// クラス設定情報を取得する
        /// </summary>
        /// <param name="grade">学年</param>
        /// <returns>クラス情報</returns>
        public static List<ClassSettingInfo> GetClassSettingInfo(int grade)
        {
            try
            {

                StringBuilder sb = new StringBuilder();
                // Grade is formatted into the SQL. Every ClassSetting row for the grade is
                // returned in reader order, and the Type column is exposed as RosterType.
                sb.Append("SELECT CS.Grade, CS.Max, CS.Type FROM ClassSetting CS ");
                sb.Append(string.Format("WHERE CS.Grade={0}", grade));

                string sql = sb.ToString();
                List<IDictionary<string, Object>> retList = AppMainManeger.GetInstance().ExecuteReader(sql);
                List<ClassSettingInfo> retSettings = new List<ClassSettingInfo>();
                foreach (IDictionary<string, Object> row in retList)
                {
                    ClassSettingInfo setting = new ClassSettingInfo();

                    int val = Convert.ToInt32(row["Grade"]);
                    setting.Grade = val;

                    val = Convert.ToInt32(row["Max"]);
                    setting.Max = val;


                    val = Convert.ToInt32(row["Type"]);
                    setting.RosterType = val;

                    retSettings.Add(setting);
                }
                return retSettings;
            }
            catch 
            {
                return new List<ClassSettingInfo>();
            }
        }

        /// <summary>
        /// 生徒一覧を取得する
        /// </summary>
        /// <param name="grade">学年</param>
        /// <param name="classNo">クラス番号</param>
        /// <param name="boyFirst">男子先に取得するか</param>
        /// <returns>生徒一覧情報</returns>
        public static List<StudentInfo> GetStudentList(int grade, int classNo, bool boyFirst=true)
        {
            // Grade and Class are set on the Student template; the sorting happens in memory
            // below.
            List<Student> students = AppMainManeger.GetInstance().
                                       GetList<Student>(new Student
                                       {
                                           Grade = grade,
                                           Class = classNo
                                       });

            List<StudentInfo> retStudents = new List<StudentInfo>();
            if (boyFirst)
            {
                // With boyFirst, students are ordered by Gender ascending and then by attendance
                // No, so each Gender value forms one block with the lower value first. Otherwise
                // Gender is ignored and only No orders them. OrderBy is a stable sort, so students
                // with equal keys keep the order GetList returned.
                students.OrderBy(s => s.Gender)
                        .ThenBy(s => s.No).ToList()
                        .ForEach(s => {
                            retStudents.Add(new StudentInfo
                            {
                                StudentId = s.StudentId.Value,
                                Grade = s.Grade.Value,
                                Class = s.Class.Value,
                                No = s.No.Value,
                                Gender = s.Gender.Value,
                                Name = s.Name
                            });
                        });
            }
            else
            {
                students.OrderBy(s => s.No).ToList()
                        .ForEach(s => 
                        {
                            retStudents.Add(new StudentInfo
                            {
                                                StudentId = s.StudentId.Value,
                                                Grade = s.Grade.Value,
                                                Class = s.Class.Value,
                                                No = s.No.Value,
                                                Gender = s.Gender.Value,
                                                Name = s.Name
                                            });
                        });
            }
            return retStudents;

        }



        /// <summary>
        /// クラス名を取得する
        /// </summary>
        /// <param name="grade">学年</param>
        /// <param name="classNo">クラス番号</param>
        /// <returns>クラス名</returns>
        public static string GetClassName(int grade, int classNo)
        {
            try
            {

                StringBuilder sb = new StringBuilder();
                sb.Append("SELECT CN.Name FROM ClassName CN ");
                sb.Append(string.Format(" WHERE CN.Grade={0} AND CN.Class={1}", grade,classNo));

                string sql = sb.ToString();
                List<IDictionary<string, Object>> retList = AppMainManeger.GetInstance().ExecuteReader(sql);
                string retValue = string.Empty;
                // Only the first row is considered. A stored name that is not blank is returned. A
                // blank or whitespace name falls back to the class number as text, so class 2
                // becomes "2". With no ClassName row the loop never runs and the result is an
                // empty string, not the number.
                foreach (IDictionary<string, Object> row in retList)
                {
                    retValue = (string)row["Name"];
                    if (!string.IsNullOrWhiteSpace(retValue))
                        break;

                    retValue = classNo.ToString();
                    break;

                }
                return retValue;

            }
            catch
            {
                return string.Empty;
            }


        }

        /// <summary>
        /// 学年をキーに全てのクラス名を取得する
        /// </summary>
        /// <param name="grade">学年</param>
        /// <returns>クラス名一覧</returns>
        public static List<string> GetAllClassName(int grade)
        {
            try
            {

                StringBuilder sb = new StringBuilder();
                // Ordered by Class, so list position follows class-number order. Blank names are
                // kept as empty strings rather than skipped, so positions stay aligned. A position
                // equals class number minus one only if every class from 1 upward has a ClassName
                // row.
                sb.Append(string.Format("SELECT CS.Name FROM ClassName CS WHERE CS.Grade={0} ORDER BY CS.Class",grade));

                string sql = sb.ToString();
                List<IDictionary<string, Object>> retList = AppMainManeger.GetInstance().ExecuteReader(sql);
                List<string> retclassName = new List<string>();
                foreach (IDictionary<string, Object> row in retList)
                {
                    string className = (string)row["Name"];
                    if (string.IsNullOrWhiteSpace(className))
                    {
                        className = string.Empty;
                    }
                     retclassName.Add(className);
                }
                return retclassName;
            }
            catch 
            {
                // Failure returns null rather than an empty list, so callers need a null check
                // here.
                return null;
            }


        }

        /// <summary>
        /// 学年をキーに最初のクラス名を取得する
        /// </summary>
        /// <param name="grade">学年</param>
        /// <returns>クラス名</returns>
        public static string GetFirstClassName(int grade)
        {
            // The Max of the first ClassSetting row sets how many classes are scanned; with no
            // setting the result is an empty string.
            List<ClassSettingInfo> settings = GetClassSettingInfo(grade);
            if (settings.Count <= 0)
                return string.Empty;

            int max = settings[0].Max;

            try
            {

                int retFlag = -1;
                // Classes are numbered from 1 while i runs from 0, hence Class = i+1. Each class
                // costs one COUNT query, and the scan stops at the first class with at least one
                // student. For example, if class 1 is empty and class 2 has students, retFlag
                // becomes 1 and GetClassName is asked for class 2.
                for (int i = 0; i < max; i++)
                {
                    StringBuilder sb = new StringBuilder();

                    sb.Append(string.Format("SELECT COUNT(*) NUMS FROM Student WHERE Grade={0} AND Class = {1}",
                                        grade,i+1));

                    string sql = sb.ToString();

                    List<IDictionary<string, Object>> retlstCount = AppMainManeger.GetInstance().ExecuteReader(sql);
                    foreach (var row in retlstCount)
                    {
                        int tempCount = Convert.ToInt32(row["NUMS"]);
                        // COUNT always yields a row. Zero students leaves retFlag at -1, so the
                        // outer loop moves on to the next class.
                        if (tempCount == 0)
                        {
                            break;
                        }

                        retFlag = i;
                        break;
                    }

                    if (retFlag != -1)
                    {
                        break;
                    }

                }

                // No class from 1 to max has students, so no name is looked up.
                if (retFlag == -1)
                {
                    return string.Empty;
                }

                return GetClassName(grade, retFlag + 1);

            }
            catch 
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// クラス名から、クラス番号を取得する
        /// </summary>
        /// <param name="grade">学年</param>
        /// <param name="className">クラス名</param>
        /// <returns>クラス番号</returns>
        public static int GetClassNoFromClassName(int grade, string className)
        {
            int retValue = -1;
            try
            {
               
                StringBuilder sb = new StringBuilder();
                // Finds the class number whose stored Name equals the given text within the grade;
                // only the first match is used.
                sb.Append(string.Format("SELECT CS.Class FROM ClassName CS WHERE  CS.Grade={0} AND CS.Name=@Name "
                    , grade));

                string sql = sb.ToString();
                List<IDictionary<string, Object>> retList = AppMainManeger.GetInstance().ExecuteReader(sql,
                    new SQLiteParameter[] { new SQLiteParameter("@Name", className ?? string.Empty) });
                
                foreach (IDictionary<string, Object> row in retList)
                {
                    retValue = Convert.ToInt32(row["Class"]);

                    break;
                }

                if (retValue != -1)
                {
                    return retValue;
                }

                // With no matching row, the name itself is parsed as the number, so "3" maps to
                // class 3, the reverse of GetClassName's fallback of showing the number. A name
                // that is neither stored nor numeric, or a null name, makes Int32.Parse throw, and
                // the catch returns 0.
                return Int32.Parse(className);
            }
            catch 
            {
                return 0;
            }


        }

        /// <summary>
        /// クラス名から、出席番号の最大数を取得する
        /// </summary>
        /// <param name="grade">学年</param>
        /// <param name="className">クラス名</param>
        /// <returns>出席番号の最大数</returns>
        public static int GetMaxAttendenceNo(int grade, string className)
        {
            // The class name is resolved first. An unresolved name gives class 0, and the query
            // then runs with Class=0.
            int classNo = GetClassNoFromClassName(grade, className);
            int retValue = -1;
            
            try
            {

                StringBuilder sb = new StringBuilder();
                sb.Append(string.Format("SELECT MAX(No) MNO FROM Student WHERE Grade={0} AND Class={1}"
                    , grade, classNo));

                string sql = sb.ToString();

                // MAX over no rows still returns one row, with MNO NULL. Converting that either
                // gives 0 or throws into the catch, which also returns 0, so an empty class
                // reports 0. The result is the highest number, not a count: attendance numbers 1,
                // 2 and 5 give 5.
                List<IDictionary<string, Object>> retList = AppMainManeger.GetInstance().ExecuteReader(sql);

                foreach (IDictionary<string, Object> row in retList)
                {
                    retValue = Convert.ToInt32(row["MNO"]);
                    break;
                }

                if (retValue != -1)
                {
                    return retValue;
                }

                return 0;

            }
            catch
            {
                return 0;
            }


        }

        /// <summary>
        /// 作成した印刷情報を更新、追加をする
        /// </summary>
        /// <param name="printQuestionData">問題に対して採点が実施された情報</param>
        /// <returns></returns>
        public static int UpdateOrInsertQuestionData(PrintQuestionData printQuestionData)
        {
            // A key of 0 means no existing row, but the lookup also returns 0 when it fails, so
            // both cases go to Insert. A row is identified by PrintCode, StudentId, AttributeNo
            // and the three question levels.
            int targetId = GetPrimaryKeyForQuestionData(printQuestionData);
            if (targetId == 0)
            {
                return AppMainManeger.GetInstance().Insert<PrintQuestionData>(printQuestionData);
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE PrintQuestionData  ");
            sb.Append("SET ");
            sb.Append(" PrintCode=@PrintCode,");
            // Numeric columns are formatted into the SQL, text columns are bound as parameters
            // with null sent as an empty string, and PartScore is written as a quoted literal. The
            // identifying columns are rewritten with the same values the lookup matched on, so the
            // row's Judgment and PartScore are what this update changes.
            sb.Append(string.Format(" StudentId={0},", printQuestionData.StudentId));
            sb.Append(string.Format(" AttributeNo={0},", printQuestionData.AttributeNo));
            sb.Append(" LargeQuestion=@LargeQuestion,");
            sb.Append(" MiddleQuestion = @MiddleQuestion,");
            sb.Append(" SmallQuestion=@SmallQuestion,");
            sb.Append(" Judgment=@Judgment,");
            sb.Append(string.Format(" PartScore='{0}'", printQuestionData.PartScore));
            sb.Append("WHERE ");
            sb.Append(string.Format(" PrintQuestionDataId={0} ", targetId));

            string query = sb.ToString();
            return AppMainManeger.GetInstance().ExecuteQuery(query, new SQLiteParameter[]
            {
                new SQLiteParameter("@PrintCode", printQuestionData.PrintCode ?? string.Empty),
                new SQLiteParameter("@LargeQuestion", printQuestionData.LargeQuestion ?? string.Empty),
                new SQLiteParameter("@MiddleQuestion", printQuestionData.MiddleQuestion ?? string.Empty),
                new SQLiteParameter("@SmallQuestion", printQuestionData.SmallQuestion ?? string.Empty),
                new SQLiteParameter("@Judgment", printQuestionData.Judgment ?? string.Empty)
            });
        }

        /// <summary>
        /// Finds the semester of the unit a print code belongs to: it reads the unit number out of
        /// the print code and looks it up in BasicDataUnit under the given basic code.
        /// </summary>
        public static int GetSemester(string basicCode, string printCode)
        {
            try
            {

                // The two characters at index 8 and 9 of the print code are parsed as the unit
                // number, so "07" there gives unit 7. A code shorter than ten characters, or one
                // whose characters there do not parse as an integer, throws, and the catch returns
                // 0.
                int unitNumber = int.Parse(printCode.Substring(8, 2));

                int retSemester = -1;

                StringBuilder sb = new StringBuilder();
                sb.Append(string.Format("SELECT BU.Semester FROM BasicDataUnit BU WHERE BU.BasicDataCode=@BasicDataCode AND UnitNumber={0}", 
                    unitNumber));

                string sql = sb.ToString();

                List<IDictionary<string, Object>> retList = AppDataManeger.GetInstance().ExecuteReader(sql,
                    new SQLiteParameter[] { new SQLiteParameter("@BasicDataCode", basicCode ?? string.Empty) });

                foreach (IDictionary<string, Object> row in retList)
                {
                    retSemester = Convert.ToInt32(row["Semester"]);
                    break;
                }

                // 0 stands both for a missing unit row and for any error.
                if (retSemester != -1)
                {
                    return retSemester;
                }

                return 0;
            }
            catch 
            {
                return 0;
            }
        }

        /// <summary>
        /// 作成した印刷情報を更新、追加をする
        /// </summary>
        /// <param name="printData">印刷情報のデータ</param>
        /// <returns></returns>
        public static int UpdateOrInsertPrintData(PrintData printData)
        {

            // A PrintData row is identified by Grade, Subject, Semester, Unit, PrintType,
            // StudentId, ViewType and Surface. A zero from the lookup, whether the row is absent
            // or the lookup failed, sends the object to Insert.
            int targetId = GetPrimaryKeyForPrintData(printData);
            if (targetId == 0)
            {
                return AppMainManeger.GetInstance().Insert<PrintData>(printData);
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE PrintData  ");
            sb.Append("SET ");
            // The identifying columns are written back with the values they were matched on, so in
            // effect the update changes Score, ScoreABC and Subjective. The numeric properties are
            // formatted straight into the SQL, and ScoreABC and Subjective are bound with null
            // sent as an empty string.
            sb.Append(string.Format(" Grade={0},", printData.Grade));
            sb.Append(string.Format(" Subject={0},", printData.Subject));
            sb.Append(string.Format(" Semester={0},", printData.Semester));
            sb.Append(string.Format(" Unit={0},", printData.Unit));
            sb.Append(string.Format(" PrintType = {0},", printData.PrintType));
            sb.Append(string.Format(" StudentId={0},", printData.StudentId));
            sb.Append(string.Format(" ViewType={0},", printData.ViewType));
            sb.Append(string.Format(" Score={0}, ", printData.Score));
            sb.Append(" ScoreABC=@ScoreABC, ");
            sb.Append(" Subjective=@Subjective, ");
            sb.Append(string.Format(" Surface={0} ", printData.Surface));
            sb.Append("WHERE ");
            sb.Append(string.Format(" PrintDataId={0} ", targetId));

            string query = sb.ToString();
            return AppMainManeger.GetInstance().ExecuteQuery(query, new SQLiteParameter[]
            {
                new SQLiteParameter("@ScoreABC", printData.ScoreABC ?? string.Empty),
                new SQLiteParameter("@Subjective", printData.Subjective ?? string.Empty)
            });
        }

        /// <summary>
        /// 学習達成用の観点のヘッダー情報を取得する
        /// </summary>
        /// <param name="headerKind">出力順（０：単元順、１：表示順）</param>
        /// <param name="materialNo">教材番号（１：学習の達成、２：Wプリント(評価)、３：Wプリント(確認)）</param>
        /// <param name="subjectNo">教科番号（１：国語、２：社会、３：数学、４：理科、５：英語）</param>
        /// <param name="semesterKind">学期（０：通年、１～３：１～３学期）</param>
        /// <param name="grade">学年</param>
        /// <param name="year">対象年度</param>
        /// <returns></returns>
        public static List<ViewPointHeaderInfoForSolranex> GetViewPointHeaderInfoForSolranex(
            int headerKind,BasicMaterial materialNo, int subjectNo, int semesterKind, int  grade,int year)
        {
            // rValue is only the empty result for rejected arguments; the real result is built in
            // lstViewHeader.
            List<ViewPointHeaderInfoForSolranex> rValue = new List<ViewPointHeaderInfoForSolranex>();

            int materialV =(int)materialNo; 
            // The material must be 1 to 3, the subject 1 to 5 and the semester 0 to 3. Any other
            // value gives an empty list before the database is touched.
            if (materialV < 1 || materialV > 3)
            {
                return rValue;
            }

            if (subjectNo < 1 || subjectNo > 5)
            {
                return rValue;
            }

            if (semesterKind < 0 || semesterKind > 3)
            {
                return rValue;
            }

            // The basic code comes from the GradeSetting for this year, grade and subject. When no
            // such row exists, an empty string is passed on as the code.
            string basicCode = GetBasicCode(materialNo, subjectNo, grade, year);



            // GetList runs once here. The Where is lazy and is evaluated when one of the orderings
            // below is turned into a list. Semester 0 keeps every unit; otherwise only units of
            // that semester pass.
            var lstPrintSetting = AppMainManeger.GetInstance().
                                 GetList<PrintSetting>(new PrintSetting { BasicDataCode = basicCode })
                            .Where(s =>
                            {
                                if (semesterKind == 0)
                                    return true;
                                if (s.Semester == semesterKind)
                                    return true;

                                return false;
                            });

            // UnitNumber is text, so it is parsed to sort numerically: units 1, 2, 10 sort in that
            // order instead of 1, 10, 2. A UnitNumber that is not an integer makes int.Parse throw
            // when the list is built, and this method does not catch it.
            var lstOrderByNumber = lstPrintSetting.OrderBy(s => int.Parse(s.UnitNumber));
            var lstOrderByDisplay = lstPrintSetting.OrderBy(s => s.UnitOrder);

            var lstViewHeader = new List<ViewPointHeaderInfoForSolranex>();
            // headerKind 0 selects the unit-number order; every other value, not only 1, selects
            // the display order. In both branches the header's UnitOrder is filled from
            // UnitOrderDefault, not from the UnitOrder used for sorting.
            if (headerKind == 0)
            {
                lstOrderByNumber.ToList()
                    .ForEach(s =>
                    {
                        lstViewHeader.Add(new ViewPointHeaderInfoForSolranex
                        {
                            BasicCode = s.BasicDataCode,
                            UnitName = s.UnitName,
                            UnitNumber = s.UnitNumber,
                            UnitOrder = (int)s.UnitOrderDefault,
                            Semester = (int)s.Semester
                        });
                    });
            }
            else
            {
                lstOrderByDisplay.ToList()
                  .ForEach(s =>
                  {
                      lstViewHeader.Add(new ViewPointHeaderInfoForSolranex
                      {
                          BasicCode = s.BasicDataCode,
                          UnitName = s.UnitName,
                          UnitNumber = s.UnitNumber,
                          UnitOrder = (int)s.UnitOrderDefault,
                          Semester = (int)s.Semester
                      });
                  });
               
            }

            return lstViewHeader;
        }

        /// <summary>
        /// 学習達成・Wプリントの観点のヘッダー情報を取得する（GetViewPointHeaderInfoForSolranex と同じ内容）
        /// </summary>
        public static List<ViewPointHeaderInfoForSingakusya> GetViewPointHeaderInfoForSingakusya(
            int headerKind, BasicMaterial materialNo, int subjectNo, int semesterKind, int grade, int year)
        {
            // Filtering, ordering and the empty-list cases are those of
            // GetViewPointHeaderInfoForSolranex; its list is passed through Enumerable.Cast and
            // copied into a new list.
            return GetViewPointHeaderInfoForSolranex(headerKind, materialNo, subjectNo, semesterKind, grade, year)
                .Cast<ViewPointHeaderInfoForSingakusya>().ToList();
        }

        /// <summary>
        /// オリジナル観点のヘッダー情報を取得する
        /// </summary>
        /// <param name="headerKind">出力順（０：単元順、１：表示順）</param>
        /// <param name="subjectNo">教科番号（１：国語、２：社会、３：数学、４：理科、５：英語）</param>
        /// <param name="semesterKind">学期（０：通年、１～３：１～３学期）</param>
        /// <param name="grade">学年</param>
        /// <param name="year">対象年度</param>
        /// <returns></returns>
        public static List<ViewPointHeaderInfoForUserDefine> GetViewPointHeaderInfoForUserDefine(
            int headerKind, int subjectNo, int semesterKind, int grade, int year)
        {
            // Uses the same subject and semester checks as the other header methods, but there is
            // no material argument to validate.
            List<ViewPointHeaderInfoForUserDefine> rValue = new List<ViewPointHeaderInfoForUserDefine>();


            if (subjectNo < 1 || subjectNo > 5)
            {
                return rValue;
            }

            if (semesterKind < 0 || semesterKind > 3)
            {
                return rValue;
            }

            // Matches UserItemSetting on Grade and the numeric subject, not on the subject name
            // that GradeSetting uses. The rows are sorted by Semester and then Unit, so with
            // semester 0 every semester-1 unit comes before any semester-2 unit.
            var lstUserItemSetting = AppMainManeger.GetInstance().
                                 GetList<UserItemSetting>(new UserItemSetting  { 
                                     Grade = grade, 
                                     Subject = subjectNo })
            .OrderBy(s => s.Semester)
            .ThenBy(s => s.Unit);
                            
            var lstViewHeader = new List<ViewPointHeaderInfoForUserDefine>();

            lstUserItemSetting.ToList()
                .ForEach(s =>
                {
                    // The semester filter is applied while copying, and 0 keeps every row. The
                    // Chi, Shi and Ind fields take the Knowledge, Thinking and Subjective columns
                    // respectively: a maximum score plus the A/B and B/C boundaries for each.
                    if (semesterKind == 0 || semesterKind == (int)s.Semester)
                    {
                        lstViewHeader.Add(new ViewPointHeaderInfoForUserDefine
                        {
                            Semester=(int)s.Semester,
                            UnitNumber = s.Unit.ToString(),
                            UnitName = s.Name,
                            ChiMax =(int)s.ScoreOfKnowledge,
                            ChiThAtoB =(int)s.AbBoundaryOfKnowledge,
                            ChiThBtoC =(int)s.BcBoundaryOfKnowledge,
                            ShiMax =(int)s.ScoreOfThinking,
                            ShiThAtoB =(int)s.AbBoundaryOfThinking,
                            ShiThBtoC =(int)s.BcBoundaryOfThinking,
                            IndMax =(int)s.ScoreOfSubjective,
                            IndThAtoB =(int)s.AbBoundaryOfSubjective,
                            IndThBtoC = (int)s.BcBoundaryOfSubjective
                        });
                    }
                });


            return lstViewHeader;
        }

        /// <summary>
        /// Returns the full scores of the 知 and 思 views for one side of a print, read from the
        /// PrintSetting that holds this print code.
        /// </summary>
        public static List<ViewPointFullScore> GetViewPointFullScore(string basicCode, string printCode)
        {
            try
            {
                List<ViewPointFullScore> rValue = new List<ViewPointFullScore>();
                bool bSurface = true;
                // A print code ending in "2" is treated as the back side; any other last character
                // means the front. The code goes into PrintCodeFront with PrintCodeBack left null,
                // or the reverse for the back. An empty code throws at the Substring, which ends
                // in the catch.
                if (printCode.Substring(printCode.Length - 1).Equals("2"))
                {
                    bSurface = false;
                }

                //課題プリント時に利用する、印刷設定の取得
                var setting = AppMainManeger.GetInstance().GetList<PrintSetting>(
                                    new PrintSetting {
                                        BasicDataCode = basicCode,
                                        PrintCodeFront = bSurface ? printCode : null,
                                        PrintCodeBack = bSurface ? null : printCode
                                    });


                // Columns ending in 1 are read for the front and those ending in 2 for the back.
                // If no setting matches, FirstOrDefault gives null and the property access throws;
                // a missing score makes .Value throw. Both end in the catch, which returns an
                // empty list rather than zero scores.
                int fullScoreKnowledge = bSurface? setting.FirstOrDefault().ScoreOfKnowledge1.Value
                                                 : setting.FirstOrDefault().ScoreOfKnowledge2.Value;

                int fullScorethinking = bSurface ? setting.FirstOrDefault().ScoreOfThinking1.Value
                                                 : setting.FirstOrDefault().ScoreOfThinking2.Value;

                ViewPointFullScore viewKnowdledge = new ViewPointFullScore
                {
                    PrintCode = printCode,
                    View = "知",
                    FullScore = fullScoreKnowledge
                };

                ViewPointFullScore viewThinking = new ViewPointFullScore
                {
                    PrintCode = printCode,
                    View = "思",
                    FullScore = fullScorethinking

                };

                // On success the list holds exactly two entries, 知 first and 思 second.
                rValue.Add(viewKnowdledge);
                rValue.Add(viewThinking);

                return rValue;
            }
            catch
            {
                return new List<ViewPointFullScore>();
            }
        }

        /// <summary>
        /// 観点毎の得点を取得する
        /// </summary>
        /// <param name="studentId">生徒ID</param>
        /// <param name="viewPoint">観点</param>
        /// <param name="grade">学年</param>
        /// <param name="subjectNo">教科番号</param>
        /// <param name="semester">学期</param>
        /// <param name="unit">単元</param>
        /// <param name="printType">印刷区分（０：通常、１：発展）</param>
        /// <returns></returns>
        public static List<int> GetScoreByViewPoint( 
                                               int studentId,int viewPoint,
                                               int grade, int subjectNo, 
                                               int semester, int unit, int printType)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Sums PrintData.Score for one student, grade, subject, semester, unit, print type
                // and view type. Surface is not in the filter, so rows that differ only in Surface
                // are added together.
                sb.Append("SELECT sum(PD.Score) GOUKEI FROM PrintData PD ");
                sb.Append("  WHERE ");
                sb.Append(string.Format("  PD.Grade={0} AND PD.Subject={1} AND PD.Semester={2} AND ", grade, subjectNo, semester));
                sb.Append(string.Format("  PD.Unit={0} AND PD.PrintType={1} AND", unit, printType));
                sb.Append(string.Format("  PD.StudentId={0} AND ", studentId));
                sb.Append(string.Format("  PD.ViewType={0} ",viewPoint));

                string sql = sb.ToString();
                var rValue = new List<int>();
                List<IDictionary<string, Object>> retList = AppMainManeger.GetInstance().ExecuteReader(sql);
                foreach (IDictionary<string, Object> row in retList)
                {

                    // SUM always returns one row, and when nothing matched its value is NULL. That
                    // either meets the null check and breaks, or makes Convert.ToInt32 throw into
                    // the catch; both leave the list empty. Otherwise the list holds the single
                    // total, so scores 6 and 4 give [10].
                    Object tempObj = row["GOUKEI"];
                    int value = 0;
                    if (tempObj == null)
                    {
                        break;
                    }
                        value = Convert.ToInt32(tempObj);
                    rValue.Add(value);
                    break;
                }

                return rValue;
            }
            catch
            {
                return new List<int>();
            }
        }

        /// <summary>
        /// 観点毎に入力された文章回答欄に入力した感想を取得する
        /// </summary>                               
        /// <param name="studentId">生徒ID</param>
        /// <param name="grade">学年</param>
        /// <param name="subjectNo">教科番号</param>
        /// <param name="semester">学期</param>
        /// <param name="unit">単元</param>
        /// <param name="printType">印刷区分（０：通常、１：発展）</param>
        /// <returns></returns>
        public static List<string> GetSensitiveScore(int studentId,
                                         int grade, int subjectNo,
                                         int semester, int unit, int printType)
        {

            try
            {
                StringBuilder sb = new StringBuilder();
                // Only rows with ViewType 3 are read, ordered by PrintDataId. The loop keeps just
                // the first row, so the list holds at most one string: the text from the lowest
                // PrintDataId.
                sb.Append("SELECT PD.Subjective FROM PrintData PD  ");
                sb.Append("  WHERE ");
                sb.Append(string.Format("  PD.Grade={0} AND PD.Subject={1} AND PD.Semester={2} AND ", grade, subjectNo, semester));
                sb.Append(string.Format("  PD.Unit={0} AND PD.PrintType={1} AND", unit, printType));
                sb.Append(string.Format("  PD.StudentId={0} AND ", studentId));
                sb.Append("  PD.ViewType=3 ");
                sb.Append(" ORDER BY PD.PrintDataId ");

                string sql = sb.ToString();

                var rValue = new List<string>();
                List<IDictionary<string, Object>> retList = AppMainManeger.GetInstance().ExecuteReader(sql);
                foreach (IDictionary<string, Object> row in retList)
                {
                    string value = (string)row["Subjective"];
                    // A null Subjective becomes an empty string, so an entry is present whenever a
                    // row exists, even if nothing was entered.
                    if (value == null)
                    {
                        value = string.Empty;
                    }

                    rValue.Add(value);
                    break;
                }

                return rValue;
            }
            catch
            {
                return new List<string>();
            }

        }

        /// <summary>
        /// 問題属性情報を削除する
        /// </summary>
        /// <param name="studentId">生徒情報</param>
        /// <param name="attrNo">属性番号</param>
        /// <param name="printCode">印刷コード</param>
        /// <param name="lq">大問</param>
        /// <param name="mq">中問</param>
        /// <param name="sq">小問</param>
        /// <returns>削除件数</returns>
        public static int DeleteQuestionData(int studentId,int attrNo,
            string printCode, string lq, string mq,string sq)
        {

            // The six arguments rebuild the key that UpdateOrInsertQuestionData uses, so the
            // deletion targets the row that method would have updated. Returns Delete's result, or
            // 0 when no row matched or the lookup failed.
            int targetId = GetPrimaryKeyForQuestionData(new PrintQuestionData
            {
                AttributeNo = attrNo,
                StudentId = studentId,
                PrintCode = printCode,
                LargeQuestion = lq,
                MiddleQuestion = mq,
                SmallQuestion = sq
            });

            if (targetId != 0)
            {
                return AppMainManeger.GetInstance().Delete<PrintQuestionData>(new PrintQuestionData
                {
                    PrintQuestionDataId = targetId
                });

            }

            return 0;

        }

        private static int GetPrimaryKeyForQuestionData(PrintQuestionData printQuestionData)
        {
            // -1 marks that no row was read, and it is turned into 0 before returning. Callers
            // therefore see 0 both for a missing row and for any exception, and treat it as
            // absent.
            int targetPrimaryKey = -1;

            try
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("SELECT PQ.PrintQuestionDataId FROM PrintQuestionData PQ WHERE ");
                // Only the first matching id is taken. Null text fields are compared as empty
                // strings, the same substitution UpdateOrInsertQuestionData makes when it writes
                // them through the UPDATE.
                sb.Append(string.Format(" PrintCode=@PrintCode AND StudentId={0} AND ",
                                printQuestionData.StudentId));
                sb.Append(string.Format(" AttributeNo={0} AND LargeQuestion=@LargeQuestion AND ",
                                printQuestionData.AttributeNo));
                sb.Append(" MiddleQuestion=@MiddleQuestion AND SmallQuestion=@SmallQuestion ");

                string sql = sb.ToString();

                List<IDictionary<string, Object>> retList = AppMainManeger.GetInstance().ExecuteReader(sql,
                    new SQLiteParameter[]
                    {
                        new SQLiteParameter("@PrintCode", printQuestionData.PrintCode ?? string.Empty),
                        new SQLiteParameter("@LargeQuestion", printQuestionData.LargeQuestion ?? string.Empty),
                        new SQLiteParameter("@MiddleQuestion", printQuestionData.MiddleQuestion ?? string.Empty),
                        new SQLiteParameter("@SmallQuestion", printQuestionData.SmallQuestion ?? string.Empty)
                    });

                foreach (IDictionary<string, Object> row in retList)
                {
                    targetPrimaryKey = Convert.ToInt32(row["PrintQuestionDataId"]);
                    break;
                }

                if (targetPrimaryKey != -1)
                {
                    return targetPrimaryKey;
                }

                return 0;
            }
            catch 
            {
                return 0;
            }

        }


        private static int GetPrimaryKeyForPrintData(PrintData printData)
        {
            // Same contract as GetPrimaryKeyForQuestionData: the first matching PrintDataId, or 0
            // when none matches or the query fails. All eight key columns are formatted into the
            // SQL, and Surface is part of the key, so front and back are separate rows.
            int targetPrimaryKey = -1;

            try
            {
                StringBuilder sb = new StringBuilder();
                    sb.Append("SELECT PD.PrintDataId FROM PrintData PD WHERE ");
                sb.Append(string.Format(" PD.Grade={0} AND PD.Subject={1} AND ",
                                printData.Grade,printData.Subject));
                sb.Append(string.Format(" PD.Semester={0} AND PD.Unit={1} AND ",
                                printData.Semester,printData.Unit));
                sb.Append(string.Format(" PD.PrintType={0} AND PD.StudentId={1} AND ",
                                printData.PrintType,printData.StudentId));
                sb.Append(string.Format(" PD.ViewType={0} AND PD.Surface={1}",
                                printData.ViewType, printData.Surface));

                string sql = sb.ToString();

                List<IDictionary<string, Object>> retList = AppMainManeger.GetInstance().ExecuteReader(sql);

                foreach (IDictionary<string, Object> row in retList)
                {
                    targetPrimaryKey = Convert.ToInt32(row["PrintDataId"]);
                    break;
                }

                if (targetPrimaryKey != -1)
                {
                    return targetPrimaryKey;
                }

                return 0;
            }
            catch 
            {
                return 0;
            }

        }

        /// <summary>
        /// 単元順と基本コードから印刷コードを取得する
        /// </summary>
        /// <param name="basicCode">基本コード</param>
        /// <param name="unitOrder">単元順</param>
        /// <returns>印刷コード（表面、裏面）</returns>
        public static string[] GetPrintCodeFromBasicCode(string basicCode,int unitOrder)
        {
            // The result always has two elements, the front code at index 0 and the back code at
            // index 1. Empty strings stand for a NULL column, for no row matching the code and
            // unit order, and for any error, so callers cannot tell these apart.
            string[] ret = new string[] { "",""};
            
            try
            {

                StringBuilder sb = new StringBuilder();
                // Reads the BasicDataUnitinfo table through the material database; only the first
                // row returned is used.
                sb.Append("SELECT BDUI.FrontPrintCode, BDUI.BackPrintCode FROM BasicDataUnitinfo BDUI ");
                sb.Append(string.Format("  WHERE BDUI.BasicDataCode=@BasicDataCode AND BDUI.UnitOrder={0}",
                            unitOrder));

                string sql = sb.ToString();
                List<IDictionary<string, Object>> retList = AppDataManeger.GetInstance().ExecuteReader(sql,
                    new SQLiteParameter[] { new SQLiteParameter("@BasicDataCode", basicCode ?? string.Empty) });
                foreach (IDictionary<string, Object> row in retList)
                {
                    Object tempObj = row["FrontPrintCode"];
                    if (tempObj == System.DBNull.Value)
                    {
                        ret[0] = string.Empty;
                    }
                    else
                    {
                        ret[0] = (string)tempObj;
                    }

                    tempObj = row["BackPrintCode"];
                    if (tempObj == System.DBNull.Value)
                    {
                        ret[1] = string.Empty;
                        break;        
                    }

                    ret[1] = (string)tempObj;
                    break;
                }
                return ret;
            }
            catch 
            {
                ret[0] = string.Empty;
                ret[1] = string.Empty;
                return ret;
            }
        }

        /// <summary>
        /// 問題に対する結果を取得する
        /// </summary>
        /// <param name="printCode">印刷コード</param>
        /// <param name="attributeNo">属性番号</param>
        /// <param name="grade">学年</param>
        /// <param name="classNo">クラス番号</param>
        /// <returns>結果</returns>
        public static List<QuestionResult> GetResultOfQuestion(
                                         string printCode,int attributeNo,int grade,int classNo)
        {
            try
            {

                StringBuilder sb = new StringBuilder();
                // Returns one result per stored answer for this print code and attribute. Students
                // are matched by a subquery on the Student table's current Grade and Class.
                sb.Append("SELECT PQ.Judgment, PQ.PartScore FROM PrintQuestionData PQ ");
                sb.Append(string.Format(" WHERE PQ.PrintCode=@PrintCode AND PQ.AttributeNo={0} AND ",
                    attributeNo));
                sb.Append(string.Format(" PQ.StudentId IN (SELECT ST.StudentId FROM Student ST WHERE ST.Grade={0} AND ST.Class={1}) ",
                    grade,classNo));

                string sql = sb.ToString();
                List<IDictionary<string, Object>> retList = AppMainManeger.GetInstance().ExecuteReader(sql,
                    new SQLiteParameter[] { new SQLiteParameter("@PrintCode", printCode ?? string.Empty) });
                List<QuestionResult> retValue = new List<QuestionResult>();

                foreach (IDictionary<string, Object> row in retList)
                {
                    QuestionResult result = new QuestionResult();
                    Object tempObj = row["Judgment"];
                    // A NULL judgment is kept as null rather than an empty string. PartScore goes
                    // through Convert.ToInt32, so a value that does not convert throws, and like
                    // any other error this makes the method return null instead of a list.
                    if (tempObj == System.DBNull.Value)
                    {
                        result.Judgment=null;
                    }
                    else
                    {
                        result.Judgment = (string)tempObj;
                    }

                    tempObj = row["PartScore"];
                    int val = Convert.ToInt32(tempObj);
                    result.PartScore = val;
                     
                     retValue.Add(result);
                }

                return retValue;
            }
            catch 
            {
                return null;
            }


        }

        /// <summary>
        /// ABCの人数を問題別に取得する
        /// </summary>
        /// <param name="printCode">印刷コード</param>
        /// <param name="attributeNo">属性番号</param>
        /// <param name="grade">学年</param>
        /// <param name="classNo">クラス番号</param>
        /// <returns>返却されるABCの人数</returns>
        public static List<ABCNumbersInfo> GetIndependentABCNumbers(
                                            string printCode, int attributeNo, int grade, int classNo)
        {
            try
            {

                StringBuilder sb = new StringBuilder();

                // Each of the three COUNT queries joined by UNION ALL returns exactly one row,
                // even when its count is zero, so the reader yields one row each for A, B and C.
                // Judgments other than these letters, and NULL, are not counted. For example
                // judgments A, A, C and NULL give NumberA 2, NumberB 0 and NumberC 1.
                sb.Append("SELECT 'A' HANTEI, COUNT(*) KOSU FROM PrintQuestionData PQ ");
                sb.Append(string.Format("  WHERE PQ.PrintCode=@PrintCode AND PQ.AttributeNo={0} AND PQ.Judgment='A' AND ",
                    attributeNo));
                sb.Append(string.Format("  PQ.StudentId IN (SELECT ST.StudentId FROM Student ST WHERE ST.Grade={0} AND ST.Class={1}) ",
                    grade, classNo));
                sb.Append("UNION ALL ");
                sb.Append("SELECT 'B' HANTEI, COUNT(*) KOSU FROM PrintQuestionData PQ ");
                sb.Append(string.Format("  WHERE PQ.PrintCode=@PrintCode AND PQ.AttributeNo={0} AND PQ.Judgment='B' AND ",
                    attributeNo));
                sb.Append(string.Format("  PQ.StudentId IN (SELECT ST.StudentId FROM Student ST WHERE ST.Grade={0} AND ST.Class={1}) ",
                    grade, classNo));
                sb.Append("UNION ALL ");
                sb.Append("SELECT 'C' HANTEI, COUNT(*) KOSU FROM PrintQuestionData PQ ");
                sb.Append(string.Format("  WHERE PQ.PrintCode=@PrintCode AND PQ.AttributeNo={0} AND PQ.Judgment='C' AND ",
                    attributeNo));
                sb.Append(string.Format("  PQ.StudentId IN (SELECT ST.StudentId FROM Student ST WHERE ST.Grade={0} AND ST.Class={1}) ",
                    grade, classNo));

                string sql = sb.ToString();
                List<IDictionary<string, Object>> retList = AppMainManeger.GetInstance().ExecuteReader(sql,
                    new SQLiteParameter[] { new SQLiteParameter("@PrintCode", printCode ?? string.Empty) });
                List<ABCNumbersInfo> retValue = new List<ABCNumbersInfo>();
                // The result is a list holding a single ABCNumbersInfo whose counts start at 0, so
                // a letter missing from the rows reads as zero.
                ABCNumbersInfo row = new ABCNumbersInfo();
                row.NumberA = 0;
                row.NumberB = 0;
                row.NumberC = 0;

                foreach (IDictionary<string, Object> item in retList)
                {
                    string hantei = (string)item["HANTEI"];
                    int kosu = Convert.ToInt32(item["KOSU"]);

                    if (hantei == "A")
                    {
                        row.NumberA = kosu;
                    }
                    else if (hantei == "B")
                    {
                        row.NumberB = kosu;
                    }
                    else if (hantei == "C")
                    {
                        row.NumberC = kosu;
                    }
                }

                retValue.Add(row);

                return retValue;
            }
            catch 
            {
                // Failure returns null, while a successful query with no matches returns a list
                // with one zero-filled entry.
                return null;
            }

        }

        /// <summary>
        /// 問題属性情報を取得する(ただし、PrintInfoRectが存在しない情報を取得する)
        /// </summary>
        /// <param name="printCode">プリントコード</param>
        /// <returns></returns>
        public static List<QuestionAttrInfo> GetQuestionAttrInfoButNoRectInfo(string printCode)
        {
            try
            {
                //問題属性情報を、印刷コードから取得しておく
                List<PrintInfoAttribute> templstPrintInfoAttribute 
                    = AppDataManeger.GetInstance().
                                        GetList<PrintInfoAttribute>(new PrintInfoAttribute { PrintCode = printCode });

                if (templstPrintInfoAttribute == null || templstPrintInfoAttribute.Count() < 1)
                {
                    // This exception is caught just below, so an unknown print code returns an
                    // empty list, the same as any other failure.
                    throw new Exception("プリント情報がありません。");
                }

                List<QuestionAttrInfo> retAttrs = new List<QuestionAttrInfo>();
                foreach (PrintInfoAttribute row in templstPrintInfoAttribute)
                {
                    QuestionAttrInfo attr = new QuestionAttrInfo();
                    attr.PrintCode = row.PrintCode;
                    int val = Convert.ToInt32(row.AttributeNo);
                    attr.AttributeNo = val;

                    attr.Type = row.Type;
                    attr.View = row.View;
                    attr.Score = row.Score;
                    attr.LargeQuestion = row.LargeQuestion;
                    attr.MiddleQuestion = row.MiddleQuestion;
                    attr.SmallQuestion = row.SmallQuestion;
                    attr.Summary = row.Summary;
                    attr.Trend = row.Trend;
                    attr.SameQuestion = row.SameQuestion;

                    // Position and size are set to 0 because no rectangle is read;
                    // GetQuestionAttrInfo is the method that fills them from PrintInfoRect.
                    attr.X = 0;
                    attr.Y = 0;
                    attr.Width = 0;
                    attr.Height = 0;

                    retAttrs.Add(attr);
                }

                return retAttrs;
            }
            catch 
            {
                return new List<QuestionAttrInfo>();
            }
        }

        /// <summary>
        /// Maps a 1-based subject number to its name through index minus one: 1 国語, 2 社会, 3 数学, 4
        /// 理科, 5 英語. CheckExistenceOfTeachingMaterials and GetTeachingMarerial index it with the
        /// tens digit of the packed subject code minus one.
        /// </summary>
        private static readonly string[] _subject = new string[] { "国語", "社会", "数学", "理科", "英語" };

        /// <summary>
        /// The numeric values are the material numbers that GetViewPointHeaderInfoForSolranex checks
        /// against the range 1 to 3.
        /// </summary>
        public enum BasicMaterial : int
        {
            /// <summary>
            /// GetBasicCode answers Undefined with an empty string without choosing a GradeSetting
            /// column.
            /// </summary>
            Undefined = 0,
            GakusyuunoTassei = 1,
            WprintHyouka = 2,
            /// <summary>
            /// In GetBasicCode, GakusyuunoTassei and WprintHyouka read GradeSetting.BasicDataCode,
            /// and WprintKakunin reads BasicDataCode2.
            /// </summary>
            WprintKakunin = 3,
        }

    }
}
