/*
 * Tests the settings stores: the B-para screen's unit and term boundaries (load, set cut points,
 * save, roll back on failure), default unit boundaries taken from the basic data, and the split of
 * material weights between the test and user items. LoadParaprint seeds the database and loads
 * both collections through ParaprintSettingStore.Load; the tests then change the collections and
 * save them back through ParaprintSettingStore.Save.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Lorrelix.DBIO.BPrint;
using Lorrelix.View;
using SQliteDatabase;
using Xunit;

namespace Lorrelix.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// The B-para screen loaded over one unit and the term-1 and year boundaries of grade 3, subject 2.
        /// </summary>
        private static AppMainManeger LoadParaprint(TestDirectory dir, out ObservableCollection<BPrintSetting> units, out ObservableCollection<BPrintSetting> semesters)
        {
            var db = AppMainManeger.CreateInstance(dir.Path + "/");
            // One unit worth 50 knowledge points and 0 thinking points, with knowledge boundaries
            // 37 and 25 to compare against after a save.
            db.Insert(new PrintSetting { BasicDataCode = "1A", PrintCodeFront = "P1", PrintCodeBack = "", Grade = 3, Subject = 2, UnitNumber = "1", UnitOrder = 1, UnitOrderDefault = 1, UnitName = "u1", Semester = 1, ScoreOfKnowledge = 50, ScoreOfThinking = 0, AbBoundaryOfKnowledge = 37, BcBoundaryOfKnowledge = 25, AbBoundaryOfThinking = 0, BcBoundaryOfThinking = 0 });
            foreach (int semester in new[] { 0, 1 })
            {
                // Knowledge and thinking rows for the year (0) and term 1; the subjective row
                // below exists only for term 1.
                db.Insert(new PrintSemesterSetting { Grade = 3, Subject = 2, Semester = semester, View = ConstView.Knowlage.Id, Score = 100, AbBoundary = 80, BcBoundary = 50 });
                db.Insert(new PrintSemesterSetting { Grade = 3, Subject = 2, Semester = semester, View = ConstView.Thinking.Id, Score = 100, AbBoundary = 80, BcBoundary = 50 });
            }
            db.Insert(new PrintSemesterSetting { Grade = 3, Subject = 2, Semester = 1, View = ConstView.Subjective.Id, Subjective = "s" });
            units = new ObservableCollection<BPrintSetting>();
            semesters = new ObservableCollection<BPrintSetting>();
            ParaprintSettingStore.Load(3, 2, units, semesters);
            return db;
        }

        [Fact]
        public void ParaprintBoundariesSaveToPrintSettingAndPrintSemesterSetting()
        {
            using var dir = new TestDirectory();
            var db = LoadParaprint(dir, out var units, out var semesters);

            // Terms come first and the year (0) last.
            Assert.Equal(new[] { 1, 0 }, semesters.Select(s => s.Semester));
            // 60% of 50 is 30; the thinking viewpoint with no points keeps its boundaries.
            ParaprintSettingStore.SetCuttingPoint(units, true, 60);
            units[0].Semester = 2;
            // false sets the B/C boundary instead: 45% of 100 gives 45, while A/B stays 80.
            ParaprintSettingStore.SetCuttingPoint(semesters, false, 45);
            Assert.True(ParaprintSettingStore.Save(3, 2, units, semesters));

            var ps = db.GetList(new PrintSetting()).Single();
            Assert.Equal((2, 30, 25, 0), (ps.Semester.Value, ps.AbBoundaryOfKnowledge.Value, ps.BcBoundaryOfKnowledge.Value, ps.AbBoundaryOfThinking.Value));
            var rows = db.GetList(new PrintSemesterSetting { Grade = 3, Subject = 2 });
            // Four knowledge and thinking rows plus one subjective row: the save rewrote the rows
            // without adding any.
            Assert.Equal(5, rows.Count);
            Assert.All(rows.Where(r => r.View != ConstView.Subjective.Id), r => Assert.Equal((80, 45), (r.AbBoundary.Value, r.BcBoundary.Value)));
            Assert.Equal("s", rows.Single(r => r.View == ConstView.Subjective.Id).Subjective);
        }

        [Fact]
        public void ParaprintSaveRollsBackWhenAUnitRowIsGoneAndTheNextSaveWorks()
        {
            using var dir = new TestDirectory();
            var db = LoadParaprint(dir, out var units, out var semesters);
            ParaprintSettingStore.SetCuttingPoint(units, true, 60);
            // A second unit whose row was deleted meanwhile fails after the first one is written.
            units.Add(new BPrintSetting { Id = 999, Params = units[0].Params });

            Assert.False(ParaprintSettingStore.Save(3, 2, units, semesters));
            // The original 37 shows that the first unit's write was undone along with the failed
            // one.
            Assert.Equal(37, db.GetList(new PrintSetting()).Single().AbBoundaryOfKnowledge);
            // The failed save let go of its transaction, so the next one can start.
            units.RemoveAt(1);
            Assert.True(ParaprintSettingStore.Save(3, 2, units, semesters));
        }

        [Fact]
        public void MaterialWeightSplitsEachTermBetweenTheTestAndTheUserItems()
        {
            using var dir = new TestDirectory();
            var db = AppMainManeger.CreateInstance(dir.Path + "/");
            // Before initialisation, term 1 has a single test row holding the whole weight 100 and
            // two user items in units 1 and 2.
            db.Insert(new MaterialWeightSetting { Grade = 3, Subject = 2, Semester = 1, Unit = 0, Weight = 100 });
            db.Insert(new UserItemSetting { Grade = 3, Subject = 2, Semester = 1, Unit = 1, Name = "a" });
            db.Insert(new UserItemSetting { Grade = 3, Subject = 2, Semester = 1, Unit = 2, Name = "b" });

            Assert.True(DBInitalize.InitMaterialWeightSetting(3, 2));

            // Ordered by term, then unit, to match the expected tuples.
            var rows = db.GetList(new MaterialWeightSetting { Grade = 3, Subject = 2 }, "Semester, Unit");
            // Term 1: 100 / 3 = 33 each, the rest (1) goes to the test row (unit 0); terms 2 and 3 give all to the test.
            Assert.Equal(new[] { (1, 0, 34), (1, 1, 33), (1, 2, 33), (2, 0, 100), (3, 0, 100) },
                rows.Select(r => (r.Semester.Value, r.Unit.Value, r.Weight.Value)));
        }

        [Fact]
        public void ParaprintUnitDefaultsFollowTheBasicDataCode()
        {
            using var dir = new TestDirectory();
            var data = AppDataManeger.GetInstance();
            data.CreateTable<BasicDataUnitInfo>();
            // Traced for 1A: 50 * 0.75 = 37.5 becomes 37, 50 * 0.5 = 25, 25 * 0.8 = 20 and 25 *
            // 0.4 = 10; 2A's values come through unchanged, and 3A's give 0.
            data.Insert(new BasicDataUnitInfo { BasicDataCode = "1A", UnitOrder = 1, AbBoundaryOfKnowledge = "0.75", BcBoundaryOfKnowledge = "0.5", AbBoundaryOfThinking = "0.8", BcBoundaryOfThinking = "0.4" });
            data.Insert(new BasicDataUnitInfo { BasicDataCode = "2A", UnitOrder = 1, AbBoundaryOfKnowledge = "7", BcBoundaryOfKnowledge = "3", AbBoundaryOfThinking = "6", BcBoundaryOfThinking = "2" });
            data.Insert(new BasicDataUnitInfo { BasicDataCode = "3A", UnitOrder = 1, AbBoundaryOfKnowledge = "7", BcBoundaryOfKnowledge = "3", AbBoundaryOfThinking = "6", BcBoundaryOfThinking = "2" });
            // Each row starts with both boundaries at 1, so every expected number, zeros included,
            // shows a value that was written.
            BPrintSetting Row(string code) => new BPrintSetting
            {
                BasicDataCode = code,
                UnitOrderDefault = 1,
                Params = new ObservableCollection<Lorrelix.DBIO.UserDefine.ScoreParams>
                {
                    new Lorrelix.DBIO.UserDefine.ScoreParams { Max = 50, ThAtoB = 1, ThBtoC = 1 },
                    new Lorrelix.DBIO.UserDefine.ScoreParams { Max = 25, ThAtoB = 1, ThBtoC = 1 },
                }
            };
            var rows = new[] { Row("1A"), Row("2A"), Row("3A") };

            ParaprintSettingStore.SetDefaultUnit(rows);

            // '1': ratios of the points, truncated; '2': the values as they are; anything else: 0.
            Assert.Equal(new[] { 37, 25, 20, 10, 7, 3, 6, 2, 0, 0, 0, 0 },
                rows.SelectMany(r => r.Params).SelectMany(p => new[] { p.ThAtoB, p.ThBtoC }));
        }
    }
}
