/*
 * Moves B-parameter settings between the database and the two BPrintSetting collections. Load
 * builds one row per unit from PrintSetting and one row per semester or year from
 * PrintSemesterSetting, each holding two ScoreParams: index 0 for knowledge and index 1 for
 * thinking. SetCuttingPoint, SetDefaultUnit, SetDefaultSemester and Save all rely on that index
 * order. Load and Save go through AppMainManeger, while the default values come from
 * AppDataManeger. Save writes everything in one transaction.
 */
using Lorrelix.DBIO.BPrint;
using Lorrelix.DBIO.UserDefine;
using SQliteDatabase;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Lorrelix.View
{
    /// <summary>
    /// Bパラ設定の読み込みと保存（PrintSetting：単元ごと、PrintSemesterSetting：学期／年間ごと）
    /// </summary>
    internal static class ParaprintSettingStore
    {
        private const string TITLE_KNOWLEDGE = "知識・技能";
        private const string TITLE_THINKING = "思考・判断・表現";

        /// <summary>
        /// 学年・教科の設定で二つのコレクションを中身ごと入れ替える（参照は保ったまま）
        /// </summary>
        internal static void Load(int grade, int subject, ObservableCollection<BPrintSetting> unitData, ObservableCollection<BPrintSetting> semesterData)
        {
            var manager = AppMainManeger.GetInstance();

            unitData.Clear();
            // Rows come back ordered by UnitOrder. Each row needs a PrintSettingId, because Value
            // throws when it is null; other null numbers become 0.
            foreach (var ps in manager.GetList(new PrintSetting { Grade = grade, Subject = subject }, "UnitOrder"))
            {
                unitData.Add(new BPrintSetting
                {
                    Id = ps.PrintSettingId.Value,
                    BasicDataCode = ps.BasicDataCode,
                    UnitOrderDefault = ps.UnitOrderDefault ?? 0,
                    Semester = ps.Semester ?? 0,
                    UnitNumber = ps.UnitNumber,
                    Title = ps.UnitName,
                    Params = new ObservableCollection<ScoreParams>
                    {
                        new ScoreParams { Title = TITLE_KNOWLEDGE, Max = ps.ScoreOfKnowledge ?? 0, ThAtoB = ps.AbBoundaryOfKnowledge ?? 0, ThBtoC = ps.BcBoundaryOfKnowledge ?? 0 },
                        new ScoreParams { Title = TITLE_THINKING, Max = ps.ScoreOfThinking ?? 0, ThAtoB = ps.AbBoundaryOfThinking ?? 0, ThBtoC = ps.BcBoundaryOfThinking ?? 0 },
                    }
                });
            }

            // 1～3学期、年間(0)の順
            semesterData.Clear();
            var semesters = manager.GetList(new PrintSemesterSetting { Grade = grade, Subject = subject });
            // A semester is skipped unless both its knowledge and thinking rows exist, so
            // semesterData can hold fewer than four rows.
            foreach (int semester in new[] { 1, 2, 3, 0 })
            {
                var knowledge = semesters.Find(s => s.Semester == semester && s.View == ConstView.Knowlage.Id);
                var thinking = semesters.Find(s => s.Semester == semester && s.View == ConstView.Thinking.Id);
                if (knowledge == null || thinking == null)
                {
                    continue;
                }
                semesterData.Add(new BPrintSetting
                {
                    Id = -1,
                    Semester = semester,
                    Title = semester == 0 ? "年間" : String.Format("{0}学期", semester),
                    Params = new ObservableCollection<ScoreParams>
                    {
                        new ScoreParams { Title = TITLE_KNOWLEDGE, Max = knowledge.Score ?? 0, ThAtoB = knowledge.AbBoundary ?? 0, ThBtoC = knowledge.BcBoundary ?? 0 },
                        new ScoreParams { Title = TITLE_THINKING, Max = thinking.Score ?? 0, ThAtoB = thinking.AbBoundary ?? 0, ThBtoC = thinking.BcBoundary ?? 0 },
                    }
                });
            }
        }

        /// <summary>
        /// 境界値を満点に対する割合(%)で一律に設定する。満点0の観点はそのまま。
        /// </summary>
        internal static void SetCuttingPoint(IEnumerable<BPrintSetting> data, bool atoB, int percent)
        {
            // Viewpoints with Max of 0 are skipped and keep their boundaries. Example: Max 30 at
            // 55 percent gives 16.5, which Math.Round's default midpoint-to-even rule makes 16;
            // Max 35 gives 19.25, which rounds to 19.
            foreach (var t in data.SelectMany(s => s.Params).Where(t => t.Max > 0))
            {
                int value = (int)Math.Round((t.Max * percent) / 100d);
                if (atoB)
                {
                    t.ThAtoB = value;
                }
                else
                {
                    t.ThBtoC = value;
                }
            }
        }

        /// <summary>
        /// 単元の境界値を基本データ(AppData)の値に戻す。規則は DBInitalize.MakePrintSetting と同じ
        /// （基本データコードの先頭が'1'なら満点に対する比率、'2'ならそのままの値、それ以外は0）。
        /// </summary>
        internal static void SetDefaultUnit(IEnumerable<BPrintSetting> unitData)
        {
            foreach (var row in unitData)
            {
                // The default row is matched on the code and the unit's default order, and the
                // first match is used.
                var info = AppDataManeger.GetInstance().GetList(new BasicDataUnitInfo { BasicDataCode = row.BasicDataCode, UnitOrder = row.UnitOrderDefault }).FirstOrDefault();
                var k = row.Params[0];
                var t = row.Params[1];
                // The unit's four boundaries are set to 0 when no default row exists, the code is
                // empty, or the code starts with anything other than '1' or '2'.
                if (info == null || string.IsNullOrEmpty(row.BasicDataCode) || (row.BasicDataCode[0] != '1' && row.BasicDataCode[0] != '2'))
                {
                    k.ThAtoB = k.ThBtoC = t.ThAtoB = t.ThBtoC = 0;
                }
                else if (row.BasicDataCode[0] == '1')
                {
                    // Each stored value is a ratio of the maximum, and the cast truncates.
                    // Example: Max 25 with "0.7" gives 17.5, which becomes 17.
                    k.ThAtoB = (int)(k.Max * double.Parse(info.AbBoundaryOfKnowledge));
                    k.ThBtoC = (int)(k.Max * double.Parse(info.BcBoundaryOfKnowledge));
                    t.ThAtoB = (int)(t.Max * double.Parse(info.AbBoundaryOfThinking));
                    t.ThBtoC = (int)(t.Max * double.Parse(info.BcBoundaryOfThinking));
                }
                else
                {
                    // Each stored value is an absolute score, so Max is not used.
                    k.ThAtoB = int.Parse(info.AbBoundaryOfKnowledge);
                    k.ThBtoC = int.Parse(info.BcBoundaryOfKnowledge);
                    t.ThAtoB = int.Parse(info.AbBoundaryOfThinking);
                    t.ThBtoC = int.Parse(info.BcBoundaryOfThinking);
                }
            }
        }

        /// <summary>
        /// 学期／年間の満点と境界値を AppData の SettingPrint の値に戻す
        /// </summary>
        internal static void SetDefaultSemester(IEnumerable<BPrintSetting> semesterData)
        {
            // All default rows are read once and then matched in memory by semester and view.
            var settings = AppDataManeger.GetInstance().GetList(new SettingPrint());
            // The order of views matches the Params index, so views[i] pairs with Params[i].
            int[] views = { ConstView.Knowlage.Id, ConstView.Thinking.Id };
            foreach (var row in semesterData)
            {
                for (int i = 0; i < views.Length; i++)
                {
                    var sp = settings.Find(s => s.Semester == row.Semester && s.View == views[i]);
                    // When no default exists for a view, that view keeps its current values.
                    if (sp == null)
                    {
                        continue;
                    }
                    // Unlike SetDefaultUnit, this method also resets the maximum.
                    row.Params[i].Max = sp.Score ?? 0;
                    row.Params[i].ThAtoB = sp.AbBoundary ?? 0;
                    row.Params[i].ThBtoC = sp.BcBoundary ?? 0;
                }
            }
        }

        /// <summary>
        /// 単元の学期と境界値、学期／年間の満点と境界値を一つのトランザクションで保存する
        /// </summary>
        internal static bool Save(int grade, int subject, IEnumerable<BPrintSetting> unitData, IEnumerable<BPrintSetting> semesterData)
        {
            var manager = AppMainManeger.GetInstance();
            // A failure at any row throws to the catch, which rolls back every row written so far.
            manager.BeginTransaction();
            try
            {
                foreach (var row in unitData)
                {
                    // Only the semester and the four boundaries are written for a unit, so unit
                    // maxima are not saved here. The update must touch exactly one row.
                    if (manager.Update(new PrintSetting
                    {
                        PrintSettingId = row.Id,
                        Semester = row.Semester,
                        AbBoundaryOfKnowledge = row.Params[0].ThAtoB,
                        BcBoundaryOfKnowledge = row.Params[0].ThBtoC,
                        AbBoundaryOfThinking = row.Params[1].ThAtoB,
                        BcBoundaryOfThinking = row.Params[1].ThBtoC
                    }) != 1)
                    {
                        throw new Exception("Bパラ設定(単元)の保存に失敗しました。");
                    }
                }

                int[] views = { ConstView.Knowlage.Id, ConstView.Thinking.Id };
                foreach (var row in semesterData)
                {
                    for (int i = 0; i < views.Length; i++)
                    {
                        // 観点ごとの行を置き換える（主体的の行はそのまま）
                        manager.DeleteAll(new PrintSemesterSetting { Grade = grade, Subject = subject, Semester = row.Semester, View = views[i] });
                        if (manager.Insert(new PrintSemesterSetting
                        {
                            Grade = grade,
                            Subject = subject,
                            Semester = row.Semester,
                            View = views[i],
                            Score = row.Params[i].Max,
                            AbBoundary = row.Params[i].ThAtoB,
                            BcBoundary = row.Params[i].ThBtoC
                        }) != 1)
                        {
                            throw new Exception("Bパラ設定(学期)の保存に失敗しました。");
                        }
                    }
                }
                manager.CommitTransaction();
                return true;
            }
            catch (Exception e)
            {
                // The caller only sees false; the exception is logged here.
                manager.RollbackTransaction();
                Log.Error(e);
                return false;
            }
        }
    }
}
