/*
 * Builds a per-student unit report workbook from an Excel template and reports the outcome through
 * the ExcelSaveComplete event. Exex stores its arguments in fields, then runs ExecSave on a
 * background task; ExecSave fills the shared part of the template from the first score and saves
 * it to a temp file. CopyExcelSheet then opens that temp file through Excel automation, copies the
 * template sheet once per student, rebuilds its charts and records each student's sheet name in
 * SheetNames. ExecSave reopens the temp file with ClosedXML, writes each student's scores into
 * their sheet, removes the template sheet and saves to the requested path.
 */
using ClosedXML.Excel;
using Newtonsoft.Json;
using SQliteDatabase;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using Excel = Microsoft.Office.Interop.Excel;

namespace Lorrelix.View.MainT.PersonalReport
{
    /// <summary>
    /// 成績入力Excel出力
    /// </summary>

    public class PersonalReportExcel
    {
        /// <summary>
        /// Excel出力 OK
        /// </summary>
        public const int RET_OK = 0;
        /// <summary>
        /// Messages indexed by the RET_ codes, so element order must stay 0 to 5 in step with the
        /// constants below; Exex looks up the message as RET_MSG[result].
        /// </summary>
        public readonly string[] RET_MSG = new string[] {
            "出力が正常に完了しました。",   //RET_OK
            "出力がキャンセルされました。",  //RET_ERR_CANCEL
            "教材の初期化が行われていません。",     //RET_ERR_NOT_INITIALIZED
            "小問別の成績がありません。",   //RET_ERR_SCORE_NOT_FOUND
            "シートの複製に失敗しました。",    //RET_ERR_FAILED_SHEET_COPY
            "ファイルの保存に失敗しました。"    //RET_ERR_FILE_SAVE
        };
        /// <summary>
        /// Excel出力キャンセル
        /// </summary>
        public const int RET_ERR_CANCEL = 1;
        /// <summary>
        /// Excel出力 教材未初期化
        /// </summary>
        public const int RET_ERR_NOT_INITIALIZED = 2;
        /// <summary>
        /// Excel出力 小問別成績なし
        /// </summary>
        public const int RET_ERR_SCORE_NOT_FOUND = 3;
        /// <summary>
        /// Excel出力 シート複製エラー
        /// </summary>
        public const int RET_ERR_FAILED_SHEET_COPY = 4;
        /// <summary>
        /// Excel出力 ファイル保存エラー
        /// </summary>
        public const int RET_ERR_FILE_SAVE = 5;

        /// <summary>
        /// Raised once per Exex call: synchronously on the caller's thread when there are no
        /// scores, otherwise from the thread-pool task, so a handler touching the UI has to marshal
        /// back itself.
        /// </summary>
        public event EventHandler<ExcelSaveCompleteArgs> ExcelSaveComplete;

        /// <summary>
        /// These fields carry Exex's arguments to ExecSave and CopyExcelSheet on the background
        /// task, so they must not be changed until ExcelSaveComplete has fired.
        /// </summary>
        private string SaveFileName;
        private int Subject;
        private string[] BasicDataCode;
        private int UnitNumber;
        PersonalReportViewFlags Flags;
        Dictionary<int, PersonalReportModel> Scores;
        /// <summary>
        /// Maps student id to the name of the sheet made for that student; filled by CopyExcelSheet
        /// and read by ExecSave to find where to write.
        /// </summary>
        Dictionary<int, string> SheetNames = new Dictionary<int, string>();

        public PersonalReportExcel()
        {
        }




        /// <summary>
        /// Starts the export and returns at once; the result arrives only through
        /// ExcelSaveComplete, with Result set to one of the RET_ codes.
        /// </summary>
        public void Exex(Dictionary<int, PersonalReportModel> scores, string outputFileName, int subject, string[] basicDataCodes, int unitNumber, PersonalReportViewFlags flags)
        {

            Scores = scores;
            SaveFileName = outputFileName;
            Subject = subject;
            BasicDataCode = basicDataCodes;
            UnitNumber = unitNumber;
            Flags = flags;



            // An empty dictionary is rejected here, before any file work, which also guarantees
            // that ExecSave's Scores.First() has an element.
            if (Scores.Count < 1)
            {
                //スコアがないのでエラー通知
                if (ExcelSaveComplete != null)
                {
                    ExcelSaveComplete(this, new ExcelSaveCompleteArgs
                    {
                        Result = RET_ERR_SCORE_NOT_FOUND,
                        Message = RET_MSG[RET_ERR_SCORE_NOT_FOUND]
                    });
                }
                return;
            }
            //async
            Task.Run(() =>
            {
                // Any exception from ExecSave, including a missing template or an unwritable
                // output path, is reported as RET_ERR_FILE_SAVE; a sheet copy failure instead
                // comes back as a normal return value.
                int ret = RET_OK;
                try
                {
                    ret = ExecSave();

                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                    ret = RET_ERR_FILE_SAVE;
                }
                finally
                {
                    // In finally so the completion event fires even when ExecSave throws.
                    if (ExcelSaveComplete != null)
                    {
                        ExcelSaveComplete(this, new ExcelSaveCompleteArgs
                        {
                            Result = ret,
                            Message = RET_MSG[ret]
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Returns RET_OK or the error code from CopyExcelSheet; other failures surface as
        /// exceptions that Exex catches.
        /// </summary>
        private int ExecSave()
        {
            //テンプレートシートを生成
            string sample_path = Directory.GetParent(Environment.CurrentDirectory).FullName.ToString() + @"\Data\ExcelTemplate\";
            // The template is looked up under Data\ExcelTemplate in the parent of the process's
            // current working directory, not the executable's folder.
            string file = sample_path + "Excel出力(単元別個人票).xlsx";

            String writePath = SaveFileName;
            // Random file name in the user's temp folder; the filled template is written here so
            // the Excel automation step and the second ClosedXML pass can both open it.
            String tempPath = Path.GetTempPath() + Path.GetRandomFileName() + ".xlsx";

            var tempWorkBook = new XLWorkbook(file);
            var tempWorkSheet = tempWorkBook.Worksheet("単元別個人票");
            // Unit title, learning aims and question layout are taken from the first student's
            // score and shared by every sheet.
            var firstScore = Scores.First().Value;

            tempWorkSheet.Cell(1, 1).Value = Model.CurrentTargetModel.Instance.SubjectString; //教科の名称
            String title = firstScore.UnitNumber + " " + firstScore.UnitName;
            tempWorkSheet.Cell(1, 3).Value = title;
            // The leading apostrophe is Excel's convention for entering a value as text.
            tempWorkSheet.Cell(6, 1).Value = "'" + firstScore.Knowlage.LargeNo;
            tempWorkSheet.Cell(7, 1).Value = "'" + firstScore.Thinking.LargeNo;
            tempWorkSheet.Cell(8, 1).Value = "'" + firstScore.Subjective.LargeNo;

            tempWorkSheet.Cell(6, 4).Value = firstScore.Knowlage.Content; //学習のねらい
            tempWorkSheet.Cell(7, 4).Value = firstScore.Thinking.Content;
            tempWorkSheet.Cell(8, 4).Value = firstScore.Subjective.Content;

            var row = 12;
            var writtenSections = 0;
            // Writes one template row per sub-question from row 12, stopping at the first entry
            // whose four number and content fields are all empty; writtenSections records how many
            // rows were used so later student writes cover the same rows.
            foreach (SubQuestionData s in firstScore.SubQuestionList)
            {
                if (s.LargeNo == "" && s.MiddleNo == "" && s.SmallNo == "" && s.SmallContent == "") break;
                tempWorkSheet.Cell(row, 1).Value = s.LargeNo;
                tempWorkSheet.Cell(row, 2).Value = s.MiddleNo;
                tempWorkSheet.Cell(row, 3).Value = s.SmallNo;
                tempWorkSheet.Cell(row, 4).Value = s.SmallContent;
                tempWorkSheet.Cell(row, 5).Value = s.ViewPoint;
                tempWorkSheet.Cell(row, 8).Value = s.SameQuestion;
                row++;
                writtenSections++;
            }
            // Line feeds are widened to CR+LF before writing the allotment headings for the
            // knowledge (row 12) and thinking (row 17) blocks.
            tempWorkSheet.Cell(12, 10).Value = "'" + firstScore.Knowlage.LargeNo.Replace("\n", "\r\n"); //配点：知識理解 大問
            tempWorkSheet.Cell(17, 10).Value = "'" + firstScore.Thinking.LargeNo.Replace("\n", "\r\n"); //配点：思考判断 大問

            row = 68;
            var writtenConfirmSections = 0;
            // The confirmation block starting at row 68 is filled only when the first score shows
            // it; otherwise rows 61 to 91 are deleted and the rows below shift up.
            if (firstScore.IsConfirmVisible == Visibility.Visible)
            {
                foreach (SubQuestionData s in firstScore.ConfirmList)
                {
                    if (s.LargeNo == "" && s.MiddleNo == "" && s.SmallNo == "" && s.SmallContent == "") break;
                    tempWorkSheet.Cell(row, 1).Value = s.LargeNo;
                    tempWorkSheet.Cell(row, 2).Value = s.MiddleNo;
                    tempWorkSheet.Cell(row, 3).Value = s.SmallNo;
                    tempWorkSheet.Cell(row, 4).Value = s.SmallContent;
                    tempWorkSheet.Cell(row, 5).Value = s.ViewPoint;
                    tempWorkSheet.Cell(row, 7).Value = "'" + s.SameQuestion;

                    row++;
                    writtenConfirmSections++;
                }
            }
            else
            {
                tempWorkSheet.Range("A61", "N91").Delete(XLShiftDeletedCells.ShiftCellsUp);
            }

            // The workbook must be saved and disposed before CopyExcelSheet opens the same file
            // through Excel.
            tempWorkBook.SaveAs(tempPath);

            tempWorkBook.Dispose();

            //シートをコピー
            Log.Debug("", "Save template sheet");

            // Only students whose id is a key in Scores are passed on; a score whose id has no
            // Student entry gets no sheet.
            var students = AppMainManeger.GetInstance().GetList(new Student()).Where(s => Scores.Keys.ToList().Contains(s.StudentId.Value)).ToList();
            int ret = CopyExcelSheet(tempPath, students);

            XLWorkbook workBook = null;
            // On a copy failure the error code is returned and no output file is written.
            if (ret != RET_OK) { return ret; }
            workBook = new XLWorkbook(tempPath);

            foreach (KeyValuePair<int, PersonalReportModel> item in Scores)

            {

                Log.Debug("", "Write score student:{0}:{1}", item.Key, item.Value.Name);

                // Scores with no recorded sheet, such as those skipped in CopyExcelSheet, are
                // passed over.
                if (SheetNames.Keys.Contains(item.Key))
                {

                    var worksheet = workBook.Worksheet(SheetNames[item.Key]);
                    if (worksheet != null)
                    {
                        worksheet.Cell(2, 11).Value = "'" + Model.CurrentTargetModel.Instance.Grade + "年";
                        worksheet.Cell(2, 12).Value = item.Value.Class;
                        worksheet.Cell(2, 13).Value = item.Value.No + "番";
                        worksheet.Cell(2, 14).Value = item.Value.Name;
                        worksheet.Cell(6, 9).Value = item.Value.Knowlage.ScoreRaw;
                        worksheet.Cell(7, 9).Value = item.Value.Thinking.ScoreRaw;
                        worksheet.Cell(9, 9).Value = item.Value.TotalScoreRaw;
                        worksheet.Cell(6, 10).Value = item.Value.Knowlage.MaxRaw;
                        worksheet.Cell(7, 10).Value = item.Value.Thinking.MaxRaw;
                        worksheet.Cell(9, 10).Value = item.Value.TotalMaxRaw;
                        worksheet.Cell(6, 11).Value = item.Value.Knowlage.Judge;
                        worksheet.Cell(7, 11).Value = item.Value.Thinking.Judge;
                        worksheet.Cell(8, 11).Value = item.Value.Subjective.Judge;
                        worksheet.Cell(6, 12).Value = item.Value.Knowlage.ScoreRateRaw;
                        worksheet.Cell(7, 12).Value = item.Value.Thinking.ScoreRateRaw;
                        worksheet.Cell(6, 13).Value = item.Value.Knowlage.ScoreAveRaw;
                        worksheet.Cell(7, 13).Value = item.Value.Thinking.ScoreAveRaw;
                        worksheet.Cell(12, 11).Value = item.Value.Knowlage.Judge;
                        worksheet.Cell(17, 11).Value = item.Value.Thinking.Judge;
                        worksheet.Cell(12, 12).Value = item.Value.Knowlage.Advice;
                        worksheet.Cell(17, 12).Value = item.Value.Thinking.Advice;
                        row = 12;
                        // cp caps the loop at writtenSections, so judges land only on rows the
                        // template pass filled; e.g. with 5 written rows, rows 12 to 16 get values
                        // and any further list entries are ignored.
                        var cp = writtenSections;
                        // Column 7 gets "-" when the template row's viewpoint cell (column 5)
                        // reads 主, and the sub-question average otherwise.
                        foreach (SubQuestionData s in item.Value.SubQuestionList)
                        {
                            if (cp < 1) break;
                            worksheet.Cell(row, 6).Value = s.Judge; //評定（A,B,C...）

                            //個人票出力仕様より、主観点、副観点で表示を切り替える

                            if ((string)worksheet.Cell(row, 5).Value == "主")
                                worksheet.Cell(row, 7).Value = "-";
                            else
                                worksheet.Cell(row, 7).Value = s.AveRaw;  //個人票では、出力する

                            row++;
                            cp--;
                        }
                        row = 68;
                        if (item.Value.IsConfirmVisible == Visibility.Visible)
                        {
                            // Judges for the confirmation questions are limited to
                            // writtenConfirmSections rows from row 68, and the three confirmation
                            // totals go in column N rows 68 to 70.
                            int count = writtenConfirmSections;
                            foreach (SubQuestionData s in item.Value.ConfirmList)
                            {
                                if (count < 1) break;
                                worksheet.Cell(row, 6).Value = s.Judge;

                                row++;
                                count--;
                            }

                            worksheet.Cell(68, 14).Value = item.Value.ConfirmKnowledge;
                            worksheet.Cell(69, 14).Value = item.Value.ConfirmThinking;
                            worksheet.Cell(70, 14).Value = item.Value.ConfirmSectionScoreTotal;
                        }
                    }
                }
            }

            // The template sheet is removed only after all student sheets are filled, leaving one
            // sheet per student in the saved file.
            workBook.Worksheet("単元別個人票").Delete();
            // Flags the workbook for recalculation on save, since template formulas depend on the
            // values just written.
            workBook.CalculationOnSave = true;
            workBook.SaveAs(SaveFileName);
            Log.Info("", "Excel file saved:{0}", SaveFileName);
            workBook.Dispose();
            // 0 is RET_OK.
            return 0;
        }








        /// <summary>
        /// 個人票の生成
        /// </summary>
        /// <param name="OrigFileName"></param>
        /// <param name="students"></param>
        private int CopyExcelSheet(string OrigFileName, List<Student> students)
        {
            int ret = RET_OK;
            // Cleared each call so only sheets made in this run are mapped.
            SheetNames.Clear();


            // Uses Excel automation, so Excel must be installed; the instance stays hidden and is
            // quit and released in the outer finally.
            var excelApp = new Excel.Application();
            excelApp.Visible = false;

            Excel.Workbook workBook = null;

            try
            {
                workBook = excelApp.Workbooks.Open(OrigFileName);

                try
                {
                    Excel.Sheets objSheets = null;
                    Excel.Worksheet objSheet = null;
                    try
                    {
                        objSheets = workBook.Worksheets;
                        objSheet = objSheets["単元別個人票"] as Excel.Worksheet;
                        // Matches the template sheet name inside chart series formulas so it can
                        // be swapped for the student's sheet name.
                        Regex reg = new Regex("単元別個人票");

                        Excel.Worksheet lastSheet = objSheet;

                        // Iterates the score keys; a key with no matching student is skipped via
                        // continue and gets no sheet or SheetNames entry.
                        foreach (int id in Scores.Keys.ToList())
                        {
                            var student = students.Where(s => s.StudentId == id);
                            if (student.Count() < 1) continue;
                            // The copy is placed after lastSheet and then fetched as the
                            // workbook's last sheet, which holds while lastSheet is the final
                            // sheet.
                            objSheet.Copy(After: lastSheet);
                            excelApp.Visible = false;
                            lastSheet = objSheets[objSheets.Count] as Excel.Worksheet;
                            // Sheet name is the student's number, a space and the name; a
                            // duplicate or invalid sheet name makes Excel throw, which ends the
                            // loop and returns RET_ERR_FAILED_SHEET_COPY.
                            var sheetName = $"{student.First().No} {student.First().Name}"; //シート名を生徒番号＋名前に変更
                            lastSheet.Name = sheetName;

                            var charts = objSheet.ChartObjects(Type.Missing);

                            // For each chart on the template (ChartObjects is 1-based), a
                            // duplicate is made with the same position and size; its first two
                            // series get the original names and formulas with every occurrence of
                            // the template sheet name replaced by the quoted student sheet name,
                            // then it is moved onto the student's sheet. Each chart is assumed to
                            // have at least two series.
                            for (int i = 1; i <= charts.Count; ++i)
                            {
                                var obj = (Excel.ChartObject)objSheet.ChartObjects(i);
                                var s1 = obj.Chart.SeriesCollection(1);
                                var s2 = obj.Chart.SeriesCollection(2);
                                var copyObj = obj.Duplicate();
                                copyObj.Left = obj.Left;
                                copyObj.Top = obj.Top;
                                copyObj.Width = obj.Width;
                                copyObj.Height = obj.Height;
                                var copySeries1 = copyObj.Chart.SeriesCollection(1);
                                copySeries1.Name = s1.Name;
                                copySeries1.Formula
                                    = reg.Replace(
                                    s1.Formula, "'" + sheetName + "'");
                                copySeries1.ChartType = Excel.XlChartType.xlBarClustered;
                                var copySeries2 = copyObj.Chart.SeriesCollection(2);
                                copySeries2.Name = s2.Name;
                                copySeries2.Formula
                                    = reg.Replace(
                                    s2.Formula, "'" + sheetName + "'");
                                copySeries2.ChartType = Excel.XlChartType.xlBarClustered;
                                copyObj.Chart.Refresh();

                                copyObj.Chart.Location(
                                   Excel.XlChartLocation.xlLocationAsObject, lastSheet.Name);
                            }



                            // Recorded only after the sheet and its charts are complete, so
                            // ExecSave writes only to fully built sheets.
                            SheetNames.Add(id, lastSheet.Name); //生徒idをシートの参照配列に登録
                            lastSheet.Calculate();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Warn(ex);
                        ret = RET_ERR_FAILED_SHEET_COPY;
                    }
                    finally
                    {
                        if (objSheet != null)
                        {
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(objSheet);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                    ret = RET_ERR_FAILED_SHEET_COPY;
                }
                finally
                {
                    if (workBook != null)
                    {
                        try
                        {
                            excelApp.Calculate();
                            // Closing with true saves the copied sheets back into the temp file
                            // that ExecSave reopens.
                            workBook.Close(true);

                        }
                        finally
                        {

                            System.Runtime.InteropServices.Marshal.ReleaseComObject(workBook);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
                ret = RET_ERR_FAILED_SHEET_COPY;
            }
            finally
            {
                if (excelApp != null)
                {
                    try
                    {
                        // Quit and ReleaseComObject let the hidden Excel process end even after an
                        // error.
                        excelApp.Quit();
                    }
                    finally
                    {

                        System.Runtime.InteropServices.Marshal.ReleaseComObject(excelApp);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Holds one student's result for one sub-question, as described by its property comments.
        /// </summary>
        internal class SmallResult
        {
            /// <summary>
            /// 生徒ID
            /// </summary>
            public int? StudentId { get; set; }
            /// <summary>
            /// 採点印コード
            /// </summary>
            public string PrintCode { get; set; }
            /// <summary>
            /// 小問番号
            /// </summary>
            public int? AttrNo { get; set; }
            /// <summary>
            /// 1:知,2:思,4:技
            /// </summary>
            public int? View { get; set; }
            /// <summary>
            /// True:部分点有、False:部分点なし
            /// </summary>
            public bool IsPartScore { get; set; }
            /// <summary>
            /// 正誤判定
            /// </summary>
            public string Judge { get; set; }
            /// <summary>
            /// 部分点
            /// </summary>
            public int PartScore { get; set; }
            /// <summary>
            /// 満点
            /// </summary>
            public int MaxScore { get; set; }
            public string Subjective { get; set; }
        }

        /// <summary>
        /// Per-aspect answer figures with their matching allotments; SmallFront and SmallBack start
        /// as empty lists, never null.
        /// </summary>
        internal class AnserRate
        {
            /// <summary>
            /// 知
            /// </summary>
            public double Knowledge { get; set; }
            /// <summary>
            /// 思
            /// </summary>
            public double Thinking { get; set; }
            /// <summary>
            /// 配点知
            /// </summary>
            public double maxKnowledge { get; set; }
            /// <summary>
            /// 配点思
            /// </summary>
            public double maxThinking { get; set; }

            public List<int> SmallFront = new List<int>();
            public List<int> SmallBack = new List<int>();
        }

        /// <summary>
        /// Result is one of the RET_ codes; when raised by Exex, Message is RET_MSG[Result].
        /// </summary>
        public class ExcelSaveCompleteArgs : EventArgs
        {
            public int Result;
            public string Message;
        }

    }
}
