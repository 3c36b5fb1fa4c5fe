/*
 * Tests the reading and score-input side of the program: automatic judgement of a read answer
 * sheet, building reading frames from a print's question attributes, stepping through a sorted
 * selection list, saving results twice, the range and format checks of three score-input classes,
 * and the two Excel copy writers run over the shipped templates. Tests that touch a database open
 * a TestDirectory first. Some, such as the reading-frame test, then build AppMainManeger or
 * DBOperation state under that directory. The Excel tests reach the writers' private fields and
 * methods through the Fill helper.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using ClosedXML.Excel;
using Lorrelix.Common;
using Lorrelix.View;
using Lorrelix.View.AutoRead;
using Lorrelix.View.SubT1;
using Lorrelix.View.SubT1.ViewPointView;
using SQliteDatabase;
using Xunit;

namespace Lorrelix.Tests
{
    public class InputTests
    {
        /// <summary>
        /// Builds a reading frame with only its type, read result and attribute number set; the
        /// attribute defaults to 0.
        /// </summary>
        private static ReadingRectangleInfo Rect(string type, string result, int attr = 0) =>
            new ReadingRectangleInfo { ReadingType = type, Result = result, AttributeNumber = attr };

        [Fact]
        public void ReadSheetTakesClassAndNumberFromTheirFrames()
        {
            // A class frame "2", a tens frame "1", a ones frame "7" and one more frame "x" holding
            // 〇, so the number should come out as 1 * 10 + 7 = 17.
            var data = new ResultReadingData { ListRect = new List<ReadingRectangleInfo> { Rect("c", "2", 1), Rect("n", "1", 2), Rect("n2", "7", 3), Rect("x", "〇", 4) } };
            // Same layout with the class and tens frames left blank, so only the ones digit 7 is
            // available.
            var noClass = new ResultReadingData { ListRect = new List<ReadingRectangleInfo> { Rect("c", ""), Rect("n", ""), Rect("n2", "7") } };

            AutomaticReading.Judge(data);
            AutomaticReading.Judge(noClass);

            // Result 0 marks a sheet that was read without error.
            Assert.Equal(("2", 17, 0), (data.ClassName, data.AttendanceNumber, data.Result));
            // ListJudge keeps every frame's result in frame order, including the frame that is
            // neither class nor number.
            Assert.Equal(new[] { "2", "1", "7", "〇" }, data.ListJudge.Select(s => s.Result));
            // Without a class the sheet is unreadable (-11); a ones digit alone is the number.
            Assert.Equal((-11, 7), (noClass.Result, noClass.AttendanceNumber));
        }

        [Fact]
        public void ReadingFramesOfAShippedPrintFollowItsAttributes()
        {
            using var dir = new TestDirectory(withAppData: true);
            // Reads the question attributes of this print code from the reference data that the
            // TestDirectory brings in with withAppData.
            var attributes = DBOperation.GetQuestionAttrInfo("21120232011");

            // With both scale arguments at 0.5, each frame's PosX is half its attribute's X, as
            // checked below.
            var frames = AutomaticReading.MakeRectangles("21120232011", 0.5, 0.5);

            Assert.NotEmpty(attributes);
            // One frame per attribute in the same order, carrying AttributeNo, Type and View over
            // as AttributeNumber, ReadingType and Kind.
            Assert.Equal(attributes.Select(s => (s.AttributeNo, s.Type, s.View)), frames.Select(s => (s.AttributeNumber, s.ReadingType, s.Kind)));
            Assert.Equal(attributes.Select(s => s.X / 2.0), frames.Select(s => s.PosX));
            Assert.Contains(frames, s => s.ReadingType == "c");
            // The review screen takes the ones frame right after the tens frame, and the tens frame right before it.
            var types = frames.Select(s => s.ReadingType).ToList();
            // IndexOf finds the first frame of each type, so this ties the first "n" frame to the
            // first "n2" frame.
            Assert.Equal(types.IndexOf("n") + 1, types.IndexOf("n2"));
        }

        [Fact]
        public void ListSelectorSortsAndStopsAtBothEnds()
        {
            // The items are given unsorted; Value starts at the smallest one, 1.
            var selector = new ListSelector<int> { Items = new List<int> { 3, 1, 2 } };

            Assert.Equal(1, selector.Value);
            // Next moves one step and returns the new item; at the last item (3) it stays there
            // instead of wrapping around. Prev does the same at the first item (1).
            Assert.Equal(new[] { 2, 3, 3 }, new[] { selector.Next, selector.Next, selector.Next });
            Assert.Equal(new[] { 2, 1, 1 }, new[] { selector.Prev, selector.Prev, selector.Prev });
        }

        [Fact]
        public void SavingResultsAgainUpdatesTheRowsInPlace()
        {
            using var dir = new TestDirectory();
            var db = AppMainManeger.CreateInstance(dir.Path + "/");
            var question = new PrintQuestionData { PrintCode = "P1", StudentId = 5, AttributeNo = 3, LargeQuestion = "1", MiddleQuestion = "(1)", SmallQuestion = "ア", Judgment = "〇", PartScore = 0 };
            var print = new PrintData { Grade = 1, Subject = 3, Semester = 1, Unit = 2, PrintType = 1, StudentId = 5, ViewType = 1, Surface = 1, Score = 8, ScoreABC = "B", Subjective = "" };

            // The first save of each object inserts a row and returns a positive count.
            Assert.True(DBOperation.UpdateOrInsertQuestionData(question) > 0);
            Assert.True(DBOperation.UpdateOrInsertPrintData(print) > 0);
            question.Judgment = "×";
            print.Score = 10;
            print.ScoreABC = "A";
            // Saving the same objects again after changing only the judgment and the scores must
            // update the rows; Single below would throw if a second row had been inserted.
            DBOperation.UpdateOrInsertQuestionData(question);
            DBOperation.UpdateOrInsertPrintData(print);

            Assert.Equal("×", db.GetList<PrintQuestionData>().Single().Judgment);
            var saved = db.GetList<PrintData>().Single();
            Assert.Equal((10, "A"), (saved.Score, saved.ScoreABC));
        }

        [Fact]
        public void ViewpointScoreAboveTheMaximumIsRefused()
        {
            // The maximum 10 is the highest accepted value.
            var score = new ItemScoreSB { KnowledgeMaxScoreS = 10 };

            score.KnowledgeScoreS = "10";
            // A value over the maximum throws, and the previous text "10" stays in place.
            Assert.Throws<FormatException>(() => score.KnowledgeScoreS = "11");
            Assert.Equal("10", score.KnowledgeScoreS);
            // A blank entry clears the score to an empty string.
            score.KnowledgeScoreS = " ";
            Assert.Equal("", score.KnowledgeScoreS);
        }

        [Fact]
        public void PortfolioScoreTakesLettersAndDigitsAsAToC()
        {
            // Fully qualified because LearningView and UserItemView each have a class named
            // ItemScore.
            var score = new Lorrelix.View.SubT1.LearningView.ItemScore();

            // A lowercase letter is stored upper-cased, and the digit 3 is stored as "A"; "4"
            // throws and leaves "A" in place.
            score.Score = "b";
            Assert.Equal("B", score.Score);
            score.Score = "3";
            Assert.Equal("A", score.Score);
            Assert.Throws<FormatException>(() => score.Score = "4");
            Assert.Equal("A", score.Score);
        }

        [Fact]
        public void UserItemScoreAboveTheMaximumIsKeptButReported()
        {
            // Unlike ItemScoreSB, a value over the maximum is stored; each such value raises
            // ScoreRangeError instead of throwing.
            var score = new Lorrelix.View.SubT1.UserItemView.ItemScore { KnowledgeMaxScore = 5 };
            int errors = 0;
            score.ScoreRangeError += (s, e) => errors++;

            score.KnowledgeScore = "7";

            Assert.Equal(1, errors);
            Assert.Equal(7, score.KnowledgeScoreValue);
            // A negative value is still refused with a FormatException.
            Assert.Throws<FormatException>(() => score.KnowledgeScore = "-1");
        }

        [Fact]
        public void ViewpointInputExcelCopyFillsTheShippedTemplate()
        {
            // One header in term 1 with unit "3" and four full scores; the backside knowledge
            // score 15 is the one checked at cell (8, 8).
            var header = new ViewPointInputHeaderG { Semester = 1, UnitNumber = "3", UnitName = "式の計算", FullScoreSurfaceKnowledge = 20, FullScoreSurfaceThinking = 10, FullScoreBacksideKnowledge = 15, FullScoreBacksideThinking = 5 };
            var student = new ViewPointItemGakusyuuModel { Class = "1", Gender = "男", No = 4, Name = "山田", Scores = new List<ItemScoreSB> { new ItemScoreSB { KnowledgeMaxScoreS = 20 } } };
            student.Scores[0].KnowledgeScoreS = "18";

            // SemesterType.All lets the term-1 unit be written.
            var sheet = Fill(new ViewPointViewExcelGakusyuu(), "Excel入力(観点別入力表-学習の達成).xlsx", new List<ViewPointInputHeaderG> { header },
                new ObservableCollection<ViewPointItemGakusyuuModel> { student }, new ParmViewpointInput { SelectedSemester = SemesterPeriod.SemesterType.All });

            // Row 4 takes the unit number with 回 added, and row 5 takes the unit name.
            Assert.Equal("3回", sheet.Cell(4, 6).GetString());
            Assert.Equal("式の計算", sheet.Cell(5, 6).GetString());
            Assert.Equal(15, sheet.Cell(8, 8).GetValue<int>());
            Assert.Equal("山田", sheet.Cell(9, 4).GetString());
            // The student's row is 9: name in column 4 and the knowledge score "18" in column 6.
            Assert.Equal("18", sheet.Cell(9, 6).GetString());
            Assert.Equal(XLBorderStyleValues.Medium, sheet.Cell(9, 9).Style.Border.RightBorder);
        }

        [Fact]
        public void WprintExcelCopyWithTheCheckPrintWritesFiveColumnsPerUnit()
        {
            // Two units in terms 1 and 2; with SemesterType.First selected, only the first is
            // expected, which is why cell (4, 11) stays empty.
            var headers = new List<ViewPointInputHeaderW>
            {
                new ViewPointInputHeaderW { Semester = 1, UnitNumber = "1", UnitName = "a", FullScoreKakuninThinking = 6 },
                new ViewPointInputHeaderW { Semester = 2, UnitNumber = "2", UnitName = "b" },
            };
            var score = new ItemScoreHK { ThinkingMaxScoreK = 6 };
            score.ThinkingScoreK = "5";

            var sheet = Fill(new ViewPointViewExcelWPrintHK(), "Excel入力(観点別入力表-Wプリント).xlsx", headers,
                new ObservableCollection<ViewPointItemWprintHKModel> { new ViewPointItemWprintHKModel { Name = "x", Scores = new List<ItemScoreHK> { score } } },
                new ParmViewpointInput { SelectedSemester = SemesterPeriod.SemesterType.First, DisplayKakuninPrint = true });

            // With DisplayKakuninPrint set, the confirmation print heading appears at (6, 9), its
            // full score 6 at (8, 10) and the student's 5 at (9, 10).
            Assert.Equal(6, sheet.Cell(8, 10).GetValue<int>());
            Assert.Equal("確認プリント", sheet.Cell(6, 9).GetString());
            Assert.Equal("", sheet.Cell(4, 11).GetString());
            Assert.Equal("5", sheet.Cell(9, 10).GetString());
        }

        /// <summary>
        /// The ClosedXML part of an Excel copy (MakeHeader, MakeData) run over the shipped template;
        /// returns the filled output sheet.
        /// </summary>
        private static IXLWorksheet Fill(object writer, string template, object headers, object items, ParmViewpointInput config)
        {
            // The templates sit in Data/ExcelTemplate, one level above the test binaries' folder.
            string templates = Path.Combine(AppContext.BaseDirectory, "..", "Data", "ExcelTemplate");
            using var input = new XLWorkbook(Path.Combine(templates, template));
            // The output workbook is left open because the returned worksheet belongs to it.
            var output = new XLWorkbook(Path.Combine(templates, "Excel出力.xlsx"));
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            // The writer's private instance fields are set before its methods run, since
            // MakeHeader and MakeData read them; a missing field makes GetField return null and
            // the test fail here.
            writer.GetType().GetField("Headers", flags).SetValue(writer, headers);
            writer.GetType().GetField("ItemList", flags).SetValue(writer, items);
            writer.GetType().GetField("Config", flags).SetValue(writer, config);
            var args = new object[] { input.Worksheets.First(), output.Worksheets.First() };
            // MakeHeader runs before MakeData, each given the first sheet of the template and the
            // first sheet of the output.
            writer.GetType().GetMethod("MakeHeader", flags).Invoke(writer, args);
            writer.GetType().GetMethod("MakeData", flags).Invoke(writer, args);
            return output.Worksheets.First();
        }
    }
}
