/*
 * Builds a per-unit table of class score statistics for one grade, subject and class, and binds it
 * to the grid through DataContext. Init first stores the grade, subject, class and the first
 * basic-data code, because PreLoadSettings filters on these fields. Each semester then adds an
 * evaluation-print row per unit, a row per user item, and a weighted semester total. With semester
 * 0 a yearly line follows. The settings lists are loaded once per instance, so later Init calls
 * reuse the lists fetched with the first call's values. CopyExcel reads whatever list Init last
 * placed in DataContext, and InitConfirm supplies confirmation-print figures for each unit.
 */
using SQliteDatabase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;


namespace Lorrelix.View.SubT2.MaterialList
{
    /// <summary>
    /// MaterialListView.xaml の相互作用ロジック
    /// </summary>
    public partial class MaterialListView : UserControl
    {   
        /// <summary>
        /// Set by Init and spliced into every SQL filter, so they must hold the target class before
        /// any query runs.
        /// </summary>
        private int Grade, Subject, Class;
        /// <summary>
        /// Only the first code passed to Init is kept here; it selects the evaluation-print
        /// settings.
        /// </summary>
        private string BasicDataCode;

        /// <summary>
        /// チェックフラグ
        /// </summary>
        bool isFirst = true;

        /// <summary>
        /// ユーザ独自項目設定
        /// </summary>
        private List<UserItemSetting> userItemSettingList;

        /// <summary>
        /// 教材別重み付け（p191）
        /// </summary>
        private List<MaterialWeightSetting> materialWeightSettingList;

        /// <summary>
        /// 評価プリント設定
        /// </summary>
        private List<PrintSetting> printSettingList;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MaterialListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// データの初期ロードを実施する
        /// </summary>
        private void PreLoadSettings()
        {
            // 教材修正対象取得用SQLiteデータベース
            var appManager = AppMainManeger.GetInstance();

            // すでに初期ロード済みの場合はロードしない
            if (userItemSettingList == null)
            {
                // ユーザ独自項目設定の全データを取得し、リストにセットする
                userItemSettingList = appManager.GetList<UserItemSetting>(
                    new UserItemSetting()
                    {
                        Grade = Grade,
                        Subject = Subject,
                    }, "Semester, Unit");
            }

            // すでに初期ロード済みの場合はロードしない
            if (materialWeightSettingList == null)
            {
                // 教材別重み付け設定の全データを取得し、リストにセットする
                materialWeightSettingList = appManager.GetList<MaterialWeightSetting>(
                    new MaterialWeightSetting()
                    {
                        Grade = Grade,
                        Subject = Subject
                    }, "Semester, Unit");
            }

            // すでに初期ロード済みの場合はロードしない
            if (printSettingList == null)
            {
                // 評価プリント設定の全データを取得し、リストにセットする
                printSettingList = appManager.GetList<PrintSetting>(
                    new PrintSetting()
                    {
                        BasicDataCode = BasicDataCode
                    }, "Semester, UnitNumber");
            }
        }

        private void InitSample()
        {
            var list = new List<MaterialListModel>();

            // テンプレートの設定
            this.DataGrid.Columns.Add(new DataGridTemplateColumn()
            {
                Header = new MaterialListViewHeader(),
                CellTemplate = new DataTemplate()
                {
                    VisualTree = new FrameworkElementFactory(typeof(MaterialListViewCell))
                }
            });

            var model = new MaterialListModel()
            {
                UnitNumber = "1",
                UnitName = "xxxxxxxxxxxxx"
            };

            model.Knowlage.AgerageScore = "10.0";
            model.Knowlage.TotalScore = "80";
            model.Knowlage.ScoreRate = "54.0";

            model.Thinking.AgerageScore = "10.1";
            model.Thinking.TotalScore = "81";
            model.Thinking.ScoreRate = "54.1";

            model.Subjective.AgerageScore = "10.2";
            model.Subjective.TotalScore = "82";
            model.Subjective.ScoreRate = "54.2";

            model.Total.AgerageScore = "10.3";
            model.Total.TotalScore = "83";
            model.Total.ScoreRate = "54.3";

            list.Add(model);
            list.Add(model);


            this.DataContext = list;
        }

        /// <summary>
        /// 表示を構築する
        /// </summary>
        /// <param name="grade">対象学年</param>
        /// <param name="subject">対象教科</param>
        /// <param name="clss">対象組</param>
        /// <param name="semester">対象学期</param>
        public void Init(int grade, int subject, int clss, int semester, string[] basicDataCodes)
        {
            // Holds the database accessor used for the student list, the per-unit settings and the
            // raw SQL queries below.
            var appManager = AppMainManeger.GetInstance();

            this.Grade = grade;
            this.Subject = subject;
            this.Class = clss;

            // basicDataCodes must contain at least one element. A second element, when present,
            // turns on the confirmation-print columns.
            this.BasicDataCode = basicDataCodes[0];

            // The template column is added only on the first call, so repeated Init calls do not
            // stack duplicate columns in the grid.
            if (this.isFirst)
            {
                this.isFirst = false;
                // テンプレートの設定
                this.DataGrid.Columns.Add(new DataGridTemplateColumn()
                {
                    Header = new MaterialListViewHeader(),
                    CellTemplate = new DataTemplate()
                    {
                        VisualTree = new FrameworkElementFactory(typeof(MaterialListViewCell))
                    }
                });
            }

            // Must come after the fields are assigned, because the first load filters on Grade,
            // Subject and BasicDataCode.
            this.PreLoadSettings();



            // 教材更新対象一覧にセットするリスト
            var uiList = new List<MaterialListModel>();

            // 生徒情報リスト
            var students = appManager.GetList<Student>(
                new Student()
                {
                    Grade = Grade,
                    Class = Class
                }
            );

            // 対象の学期分ループさせ、学期ごとにデータを取得する
            var semesterList = semester == 0 ? new[] { 1, 2, 3, 0 } : new[] { semester };

            // 年間合計の算出用
            double fullKnowlage = 0;
            // These sums collect each semester's weighted rate for the yearly line. Semester 0
            // expands to 1, 2, 3 and then 0, so the yearly line is built after all three semesters
            // have been added.
            double fullThinking = 0;
            double fullTotal = 0;

            // 年間学期数分ループ
            foreach (var semesterNo in semesterList)
            {
                // 年間合計以外はデータ取得する
                if (semesterNo != 0)
                {
                    // 学期ないの単元分ループするための変数宣言
                    double targetKnowlage = 0;
                    // These accumulate the sum of unit score rates, not of averages. The semester
                    // print rate is therefore the plain mean of the unit rates.
                    double targetThinking = 0;
                    double targetTotal = 0;
                    var printUnits = this.printSettingList
                        .FindAll(o => o.Semester == semesterNo);

                    // SQL保持用文字列
                    var sb = new StringBuilder();

                    // Collects raw correct-answer counts and item counts across the semester's
                    // units. The semester confirmation rate is then taken from the sums rather
                    // than from the unit rates.
                    PrintScore printScore = new PrintScore();

                    // 学期内の単元分ループする
                    foreach (var unit in printUnits)
                    {
                        // One evaluation-print row per unit setting in this semester, added before
                        // its figures are filled in; the model object is filled afterwards.
                        var model = new MaterialListModel()
                        {
                            UnitNumber = unit.UnitNumber ?? "",
                            UnitName = unit.UnitName ?? "",
                            Printname = "評価プリント",
                        };
                        uiList.Add(model);

                        // 単元情報の再取得」
                        var unitInfo = appManager.GetList<PrintSetting>(
                            new PrintSetting()
                            {
                                BasicDataCode = this.BasicDataCode,
                                UnitNumber = unit.UnitNumber
                            })[0];

                        // The full scores come from a fresh lookup by unit number.
                        // ScoreOfKnowledge and ScoreOfThinking must not be null, because .Value is
                        // read from both.
                        model.Knowlage.TotalScore = $"{unitInfo.ScoreOfKnowledge}";
                        model.Thinking.TotalScore = $"{unitInfo.ScoreOfThinking}";
                        var total = unitInfo.ScoreOfKnowledge.Value + unitInfo.ScoreOfThinking.Value;
                        model.Total.TotalScore = $"{total}";

                        // A unit number that does not parse leaves unitNo at 0, and the query
                        // below then filters on Unit = 0.
                        long.TryParse(unit.UnitNumber, out var unitNo);

                        // The one builder is reused for every query in the semester, so it must be
                        // cleared before each new statement.
                        sb.Clear();
                        // Sums the class's scores per view type for this unit. Students of other
                        // classes are excluded by the subquery on Student.
                        sb.Append("select ViewType, sum(Score) as Score from PrintData");
                        sb.Append($" where Grade = {this.Grade}");
                        sb.Append($" and Subject = {this.Subject}");
                        sb.Append($" and Unit = {unitNo}");
                        sb.Append($" and StudentId in (");
                        sb.Append($" select StudentId from Student");
                        sb.Append($" where Grade = {this.Grade}");
                        sb.Append($" and Class = {this.Class}");
                        sb.Append($" )");
                        sb.Append($" group by ViewType");
                        var dataList = appManager.ExecuteReader(sb.ToString());

                        //カウントしたセルの合計値保持変数定義
                        long countCellKnowledge = 0;
                        long countCellThinking = 0;

                        foreach (var data in dataList)
                        {
                            // SQLite integers come back as long, so the unboxing casts expect
                            // long. A view type with no matching rows simply leaves its count at
                            // 0.
                            long viewType = (long)data["ViewType"];

                            if (viewType == ConstView.Knowlage.Id)
                            {
                                countCellKnowledge = (long)data["Score"];
                            }
                            else if (viewType == ConstView.Thinking.Id)
                            {
                                countCellThinking = (long)data["Score"];
                            }
                        }

                        // Divides by every student in the class, including those with no recorded
                        // score. Example: 240 points across 30 students gives 8.0; with a full
                        // score of 10 the rate below is 80.0. With no students the results become
                        // NaN or infinity.
                        var knowledgeAverage = (double)countCellKnowledge / students.Count;
                        var thinkingAverage = (double)countCellThinking / students.Count;
                        var totalAverage = (double)(countCellKnowledge + countCellThinking) / students.Count;

                        // The space inside the format is a literal, so the text reads " 8.0" with
                        // a leading space.
                        model.Knowlage.AgerageScore = $"{knowledgeAverage: 0.0}";
                        model.Thinking.AgerageScore = $"{thinkingAverage: 0.0}";
                        model.Total.AgerageScore = $"{totalAverage: 0.0}";

                        var knowledgeRate = knowledgeAverage / unitInfo.ScoreOfKnowledge.Value * 100;
                        var thinkingRate = thinkingAverage / unitInfo.ScoreOfThinking.Value * 100;
                        var totalRate = totalAverage / (unitInfo.ScoreOfKnowledge.Value + unitInfo.ScoreOfThinking.Value) * 100;

                        model.Knowlage.ScoreRate = $"{knowledgeRate: 0.0}";
                        model.Thinking.ScoreRate = $"{thinkingRate: 0.0}";
                        model.Total.ScoreRate = $"{totalRate: 0.0}";

                        targetKnowlage += knowledgeRate;
                        targetThinking += thinkingRate;
                        targetTotal += totalRate;

                        // 確認プリントの活用
                        // データ取得条件１個しかない場合は
                        if (basicDataCodes.Length > 1)
                        {
                            // Fills the row's Confirm score from the second basic-data code. It
                            // needs UnitOrderDefault to be set, because .Value is read from it.
                            var ret = this.InitConfirm(
                                                    score: model.Confirm,
                                                    basicDataCode: basicDataCodes[1],
                                                    unitOrder: unit.UnitOrderDefault.Value,
                                                    grade: grade,
                                                    clss: clss,
                                                    studentCount: students.Count
                                                    );


                             // Adds the raw counts for the semester-level confirmation rate
                             // computed after the loop.
                             printScore.score += ret.score;
                            printScore.scoreMax += ret.scoreMax;
                        }

                      
                    }

                        
                    // Turns the sums into a mean of unit rates. A semester with no print units
                    // gives 0/0, which is NaN.
                    targetKnowlage /= printUnits.Count;
                    targetThinking /= printUnits.Count;
                    targetTotal /= printUnits.Count;






                    // ユーザ独自項目取得 (p 190)
                    var itemUnitRate = new Dictionary<int, double>();
                    // These are keyed by the item's unit, so a later item with the same unit
                    // replaces an earlier one. The weighting step looks rates up here by unit.
                    var itemUnitThinking = new Dictionary<int, double>();
                    var itemUnitTotal = new Dictionary<int, double>();
                    var targetItemList = this.userItemSettingList.FindAll(o => o.Semester == semesterNo);


                    foreach (var target in targetItemList)
                    {
                        // User-item rows are tinted Linen so they stand apart from the
                        // evaluation-print rows.
                        var model = new MaterialListModel()
                        {
                            UnitNumber = $"{target.Unit}",
                            UnitName = target.Name ?? "",
                            UnitColor = System.Windows.Media.Brushes.Linen,
                            Printname = "ユーザ独自項目",
                        };
                        uiList.Add(model);

                        model.Knowlage.TotalScore = $"{target.ScoreOfKnowledge}";
                        model.Thinking.TotalScore = $"{target.ScoreOfThinking}";
                        // The subjective column shows the top grade as its full score, and its
                        // rate is scaled against 3 points further down.
                        model.Subjective.TotalScore = $"A";
                        var total = target.ScoreOfKnowledge.Value + target.ScoreOfThinking.Value;
                        model.Total.TotalScore = $"{total}";

                        sb.Clear();
                        // Only kScore and tScore, the class sums, are read. The query's sScore
                        // compares the numeric subjective score with 'A' and 'B', so the
                        // subjective sum is taken below from the graded counts instead.
                        sb.Append("select sum(KnowledgeScore) as kScore, sum(ThinkingScore) as tScore,");
                        sb.Append(" sum(case when SubjectiveScore = 'A' then 3");
                        sb.Append(" when SubjectiveScore = 'B' then 2 else 1 end)");
                        sb.Append(" as sScore");
                        sb.Append(" from UserItemData");
                        sb.Append($" where UserItemId = {target.UserItemId}");
                        sb.Append($" and StudentId in (");
                        sb.Append($" select StudentId from Student");
                        sb.Append($" where Grade = {this.Grade}");
                        sb.Append($" and Class = {this.Class}");
                        sb.Append($" )");
                        var dataList = appManager.ExecuteReader(sb.ToString());


                        // An ungrouped aggregate always yields one row. Its sums are NULL when the
                        // item has no data, which is why both sums are checked for DBNull.
                        var record = dataList[0];

                        long kScore = 0;
                        long tScore = 0;

                        if (record["kScore"] != null && !(record["kScore"] is DBNull))
                        {
                            kScore = (long)record["kScore"];
                        }
                        if (record["tScore"] != null && !(record["tScore"] is DBNull))
                        {
                            tScore = (long)record["tScore"];
                        }

                        sb.Clear();
                        // Counts rows per raw subjective score, so the grading below can map each
                        // distinct score to a grade.
                        sb.Append($"select SubjectiveScore, count(SubjectiveScore) as count from UserItemData ");
                        sb.Append($" where UserItemId = {target.UserItemId}");
                        sb.Append($" and StudentId in (");
                        sb.Append($" select StudentId from Student");
                        sb.Append($" where Grade = {this.Grade}");
                        sb.Append($" and Class = {this.Class}");
                        sb.Append($" )");
                        sb.Append($" group by SubjectiveScore");
                        dataList = appManager.ExecuteReader(sb.ToString());

                        long sA = 0;
                        long sB = 0;
                        long sC = 0;

                        // SubjectiveScore is a number: it is graded A/B/C by the item's subjective
                        // boundaries. The NULL group counts no rows, so it adds nothing to C.
                        foreach (var tran in dataList)
                        {
                            // Grades each raw score against the item's boundaries. Example: with
                            // AbBoundary 8 and BcBoundary 5, a score of 9 gives A, 6 gives B and 3
                            // gives C. A value that is not a long yields an empty type and falls
                            // to the C branch.
                            var type = !(tran["SubjectiveScore"] is long score) ? ""
                                : score >= target.AbBoundaryOfSubjective ? "A" : score >= target.BcBoundaryOfSubjective ? "B" : "C";

                            if (type == "A")
                            {
                                sA = (long)tran["count"];
                            }
                            else if (type == "B")
                            {
                                sB = (long)tran["count"];
                            }
                            else
                            {
                                sC += (long)tran["count"];
                            }
                        }
                        // The subjective rate is taken from these grades (A 3, B 2, C 1).
                        long sScore = sA * 3 + sB * 2 + sC;
                        var knowledgeAverage = (double)kScore / students.Count;
                        var thinkingAverage = (double)tScore / students.Count;
                        // Each graded student contributes 1 to 3 points. Example: 10 A, 15 B and 5
                        // C across 30 students give 65 / 30 ≈ 2.17, and the rate below is ≈ 72.2.
                        var subjectiveAverage = (double)sScore / students.Count;
                        var totalAverage = (double)(kScore + tScore) / students.Count;

                        model.Knowlage.AgerageScore = $"{knowledgeAverage: 0.0}";
                        model.Thinking.AgerageScore = $"{thinkingAverage: 0.0}";
                        model.Subjective.AgerageScore = $"{subjectiveAverage: 0.0}";
                        model.Subjective.A = sA;
                        model.Subjective.B = sB;
                        model.Subjective.C = sC;
                        model.Total.AgerageScore = $"{totalAverage: 0.0}";

                        var knowledgeRate = knowledgeAverage / target.ScoreOfKnowledge.Value * 100;
                        var thinkingRate = thinkingAverage / target.ScoreOfThinking.Value * 100;
                        var subjectiveRate = subjectiveAverage / 3 * 100;
                        var totalRate = totalAverage / (target.ScoreOfKnowledge.Value + target.ScoreOfThinking.Value) * 100;

                        model.Knowlage.ScoreRate = $"{knowledgeRate: 0.0}";
                        model.Thinking.ScoreRate = $"{thinkingRate: 0.0}";
                        model.Subjective.ScoreRate = $"{subjectiveRate: 0.0}";
                        model.Total.ScoreRate = $"{totalRate: 0.0}";

                        // The weighting step reads these stored rates, keyed by unit number.
                        itemUnitRate[target.Unit.Value] = knowledgeRate;
                        itemUnitThinking[target.Unit.Value] = thinkingRate;
                        itemUnitTotal[target.Unit.Value] = totalRate;
                    }

                    // 単元別重み付け一覧の取得 (p 191)
                    double totalKnowlage = 0;
                    double totalThinking = 0;
                    double totalTotal = 0;
                    // The semester's weight rows decide how the print mean and the user-item rates
                    // combine into the semester total.
                    var personalInfoRow = this.materialWeightSettingList
                        .FindAll(o => o.Semester == semesterNo);

                    int totalWeight = 0;
                    // A row with Unit 0 weights the evaluation-print mean. Any other unit weights
                    // the matching user-item rate. A unit with no user item is skipped and its
                    // weight is not counted. Example: weight 2 on a print mean of 80 plus weight 1
                    // on an item rate of 50 gives (160 + 50) / 3 = 70.0.
                    foreach (var unit in personalInfoRow)
                    {
                        // 単元区分０番ならユーザ独自項目以外を取得…
                        if (unit.Unit == 0)
                        {
                            totalKnowlage += targetKnowlage * unit.Weight.Value;
                            totalThinking += targetThinking * unit.Weight.Value;
                            totalTotal += targetTotal * unit.Weight.Value;
                            totalWeight += unit.Weight.Value;
                        }
                        // それ以外ならユーザ独自項目からで取得…
                        else
                        {
                            if (itemUnitRate.ContainsKey(unit.Unit.Value))
                            {
                                totalKnowlage += itemUnitRate[unit.Unit.Value] * unit.Weight.Value;
                                totalThinking += itemUnitThinking[unit.Unit.Value] * unit.Weight.Value;
                                totalTotal += itemUnitTotal[unit.Unit.Value] * unit.Weight.Value;
                                totalWeight += unit.Weight.Value;
                            }
                        }
                    }

                    // Semester total rows carry only rates and are tinted Lavender.
                    var semesterIdxLine = new MaterialListModel()
                    {
                        UnitName = $"{semesterNo}学期 合計",
                        UnitColor = System.Windows.Media.Brushes.Lavender,
                    };

                    // A total weight of 0 divides as a double, so the rate shows NaN or infinity.
                    semesterIdxLine.Knowlage.ScoreRate = $"{(totalKnowlage / totalWeight): 0.0}";
                    semesterIdxLine.Thinking.ScoreRate = $"{(totalThinking / totalWeight): 0.0}";
                    semesterIdxLine.Total.ScoreRate = $"{(totalTotal / totalWeight): 0.0}";
                    uiList.Add(semesterIdxLine);

                    // The weighted semester rate itself, not its sums, is what feeds the yearly
                    // average.
                    fullKnowlage += totalKnowlage / totalWeight;
                    fullThinking += totalThinking / totalWeight;
                    fullTotal += totalTotal / totalWeight;


                    if (basicDataCodes.Length > 1)
                    {
                        // Students' mean correct count over the total item count. Example: 600
                        // correct across 30 students is 20 per student; with 25 items the rate is
                        // 80.0.
                        semesterIdxLine.Confirm.ScoreRate = $"{printScore.score / (double)students.Count / printScore.scoreMax * 100: 0.0}";
                    }

                }
                else
                {
                    // The yearly row is built only when semester is 0, after semesters 1 to 3 have
                    // filled the sums.
                    var semesterIdxLine = new MaterialListModel()
                    {
                        UnitName = "年間 合計",
                        UnitColor = System.Windows.Media.Brushes.Lavender,
                    };

                    // Divides by 3 whatever the semester list held; 0 comes last in the yearly list,
                    // after the three semesters have been summed.
                    semesterIdxLine.Knowlage.ScoreRate = $"{(fullKnowlage / 3): 0.0}";
                    semesterIdxLine.Thinking.ScoreRate = $"{(fullThinking / 3): 0.0}";
                    semesterIdxLine.Total.ScoreRate = $"{(fullTotal / 3): 0.0}";
                    uiList.Add(semesterIdxLine);
                }

            }

            // CopyExcel reads this same list back from DataContext.
            this.DataContext = uiList;
        }

        /// <summary>
        /// 表示中の一覧を、MaterialListViewHeader の見出しと MaterialListViewCell の並びでクリップボードにコピーする
        /// </summary>
        public void CopyExcel()
        {
            // The first row is the header, with its blank cells padding each group to the width of
            // the data columns below.
            var rows = new List<IEnumerable<object>>();
            // 見出しはそのまとまりの先頭の列に置く
            rows.Add(new object[] { "回", "単元名", "資料", "知識・技能（満点・平均・得点率）", "", "", "思考・判断・表現（満点・平均・得点率）", "", "",
                "主体的に学習に取り組む態度（満点・平均・得点率・A・B・C）", "", "", "", "", "", "合計（満点・平均・得点率）", "", "", "確認P（問題数・平均・正答率）", "", "" });
            // If DataContext is not a List<MaterialListModel>, for example before Init has run,
            // only the header row is copied.
            foreach (var m in (this.DataContext as List<MaterialListModel>) ?? new List<MaterialListModel>())
            {
                // Each row has 21 values in the header's order: three labels, then three cells for
                // each score group, except the subjective group, which adds the A, B and C counts.
                rows.Add(new object[] { m.UnitNumber, m.UnitName, m.Printname,
                    m.Knowlage.TotalScore, m.Knowlage.AgerageScore, m.Knowlage.ScoreRate,
                    m.Thinking.TotalScore, m.Thinking.AgerageScore, m.Thinking.ScoreRate,
                    m.Subjective.TotalScore, m.Subjective.AgerageScore, m.Subjective.ScoreRate, m.Subjective.A, m.Subjective.B, m.Subjective.C,
                    m.Total.TotalScore, m.Total.AgerageScore, m.Total.ScoreRate,
                    m.Confirm.TotalScore, m.Confirm.AgerageScore, m.Confirm.ScoreRate });
            }
            // The whole row list, header included, goes to Utility.CopyTable in a single call.
            Utility.CopyTable(rows);
        }

        // 確認プリント表示追加
        private PrintScore InitConfirm(MaterialScore score, string basicDataCode, int unitOrder, int grade, int clss, int studentCount)
        {
            // Takes the unit's front and back print codes from the basic data and fills score with
            // the item count, the mean correct count and the correct rate.
            var appManager = AppMainManeger.GetInstance();

            // SQL保持用文字列
            var sb = new StringBuilder();
            // 基本情報取得
            var unitInfo = AppDataManeger.GetInstance().GetList<BasicDataUnitInfo>(
                    new BasicDataUnitInfo()
                    {
                        BasicDataCode = basicDataCode,
                        UnitOrder = unitOrder
                    })[0];

            // Single quotes are doubled so the codes fit inside the quoted SQL literals below. A
            // null code concatenates as an empty string.
            var frontPrintCode = unitInfo.FrontPrintCode?.Replace("'", "''");
            var backPrintCode = unitInfo.BackPrintCode?.Replace("'", "''");

            // 基本情報取得
            // 帳票分類状況53①（帳票に記入する正答数）取得
            sb.Clear();
            // The number of attributes with a non-empty View across the front and back prints
            // serves as the maximum correct count.
            sb.Append("select count(AttributeNo) as attr from PrintInfoAttribute");
            sb.Append(" where (PrintCode = '" + frontPrintCode + "' or PrintCode = '" + backPrintCode + "')");
            sb.Append(" and View <> ''");
            var cellValList = AppDataManeger.GetInstance().ExecuteReader(sb.ToString());
            long cellVal = 0;
            // A count query returns one row, and the guard leaves the value at 0 if no row
            // arrives.
            if (cellValList.Count > 0)
            {
                cellVal = (long)cellValList[0]["attr"];
            }


            score.TotalScore = $"{cellVal}";

            // 帳票設問データ取得


            // 帳票分類状況54①（帳票に記入する正答数）取得
            sb.Clear();
            // Counts the class's '〇' judgments on either print, which gives the total correct
            // answers.
            sb.Append("select count(Judgment) as scores from PrintQuestionData");
            sb.Append(" where (PrintCode = '" + frontPrintCode + "' or PrintCode = '" + backPrintCode + "')");
            sb.Append(" and StudentId in (");
            sb.Append("  select StudentId from Student");
            sb.Append($"  where Grade = {grade} and Class = {clss}");
            sb.Append(" )");
            sb.Append("and Judgment = '〇'");
            var correctCountDataList = appManager.ExecuteReader(sb.ToString());
            var correctCountData = 0L;
            if (correctCountDataList.Count > 0)
            {
                correctCountData = (long)correctCountDataList[0]["scores"];
            }

            // The count is averaged over every student in the class, not only those with
            // judgments.
            var average = (double)correctCountData / studentCount;
            score.AgerageScore = $"{average:0.0}";

            // With cellVal 0 the rate becomes NaN or infinity. This format has no leading space,
            // unlike the ones in Init.
            score.ScoreRate = $"{(average / cellVal * 100.0):0.0}";

            // The raw counts are returned so Init can sum them over the semester.
            return new PrintScore()
            {
                score = correctCountData,
                scoreMax = cellVal
            };
        }

        /// <summary>
        /// Holds a total correct-answer count and its matching item count, which Init adds across
        /// units.
        /// </summary>
        private class PrintScore
        {
            public long score;
            public long scoreMax;
        }
    }
}
