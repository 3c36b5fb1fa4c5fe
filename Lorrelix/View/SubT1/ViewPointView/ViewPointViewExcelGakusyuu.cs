/*
 * Builds an Excel copy of the learning-achievement score grid for the clipboard. ExecCopy, run
 * from Exec's worker task, opens a styling template and a base output workbook. MakeHeader then
 * fills the title, the student header and one four-column block per unit of the selected semester.
 * MakeData writes one row per student below that, with four score cells per entry. The result is
 * saved to a temp file that ExcelWorkbookAdministrator then uses.
 */
using Lorrelix.Common;
using Lorrelix.Model;
using ClosedXML.Excel;
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Collections.ObjectModel;

namespace Lorrelix.View.SubT1.ViewPointView
{
    public class ViewPointViewExcelGakusyuu
    {
        public event EventHandler <bool> ExcelCopyComplete;

        /// <summary>
        /// Set by Exec and read by the worker task, so these must stay set until ExcelCopyComplete
        /// is raised.
        /// </summary>
        private ObservableCollection<ViewPointItemGakusyuuModel> ItemList;
        private ParmViewpointInput Config;
        private List<ViewPointInputHeaderG> Headers;

        public ViewPointViewExcelGakusyuu()
        {

        }
        /// <summary>
        /// Stores the arguments, then runs the copy on a worker task. ExcelCopyComplete is raised
        /// on that thread, with true on success and false if ExecCopy throws.
        /// </summary>
        public void Exec(List<ViewPointInputHeaderG> header, ObservableCollection<ViewPointItemGakusyuuModel> itemListG ,ParmViewpointInput config)
        {
            ItemList = itemListG;
            Config = config;
            Headers = header;
            Task.Run(() => {
                bool succeeded = true;
                try
                {
                    ExecCopy();
                }
                catch (Exception ex)
                {
                    // Any exception, such as a missing template, is logged and reported as false
                    // instead of leaving the task faulted.
                    SQliteDatabase.Log.Error(ex);
                    succeeded = false;
                }
                if (ExcelCopyComplete != null) { ExcelCopyComplete.Invoke(this, succeeded); }
            });
        }
        private void ExecCopy()
        {
            // Both workbooks come from Data\ExcelTemplate under the parent of the working
            // directory. If that directory is ...\bin, the folder read is ...\Data\ExcelTemplate.
            string inputFile = Directory.GetParent(Environment.CurrentDirectory).FullName.ToString() + "\\Data\\ExcelTemplate\\";
            string outputFile = inputFile;
            inputFile += "Excel入力(観点別入力表-学習の達成).xlsx";
            outputFile += "Excel出力.xlsx";
            // GetRandomFileName already returns a name with an extension, so the file ends like
            // abcdefgh.ijk.xlsx.
            var tempFile = System.IO.Path.GetTempPath() + System.IO.Path.GetRandomFileName() + ".xlsx";

            var inputExcel = new XLWorkbook(inputFile);
            var outputExcel = new XLWorkbook(outputFile);
            var sheetInput = inputExcel.Worksheets.First();
            var sheetOutput = outputExcel.Worksheets.First();

            MakeHeader(ref sheetInput, ref sheetOutput);
            MakeData(ref sheetInput, ref sheetOutput);

            // The base output workbook is only read, and results are written to the temp file.
            outputExcel.SaveAs(tempFile);
            ExcelWorkbookAdministrator.SendClipBoard(tempFile, 1, "A1", "XFD1048576");

            ExcelWorkbookAdministrator.ShowComplete();
        }

        private void MakeHeader(ref IXLWorksheet input, ref IXLWorksheet output)
        {
            output.Cell(1, 1).Value = CurrentTargetModel.Instance.SubjectString + "　" + CurrentTargetModel.Instance.Grade.ToString() + "年";

            //左側の生徒情報部分のヘッダー
            input.Range(1, 1, 7, 5).CopyTo(output.Range(2, 1, 8, 5));

            //横幅
            for (var i = 1; i < 5; i++)
            {
                // Copies the widths of columns 1 to 4, so column 5 keeps its width from the output
                // workbook.
                output.Column(i).Width = input.Column(i).Width;
            }

            // Any other semester selection keeps every header.
            List<ViewPointInputHeaderG> headerModelList = Headers;

            if (Config.SelectedSemester == SemesterPeriod.SemesterType.First)
            {
                headerModelList = Headers.Where(s => s.Semester == 1).ToList();
            }
            else if (Config.SelectedSemester == SemesterPeriod.SemesterType.Second)
            {
                headerModelList = Headers.Where(s => s.Semester == 2).ToList();
            }
            else if (Config.SelectedSemester == SemesterPeriod.SemesterType.Third)
            {
                headerModelList = Headers.Where(s => s.Semester == 3).ToList();
            }

            // Unit blocks start at column 6 (F) and advance four columns each. Rows 2 to 8 form
            // the header area.
            int outputColumnWitdth = 6;
            int inputColumnWidth = 6;
            int columnMergeWidth = 4;
            int rowMergeHeight = 6;
            foreach (var headerModel in headerModelList)
            {
                // Template rows 1 to 7 of columns 6 to 9 are pasted one row lower, leaving row 1
                // for the title. The first unit lands at column 6 and the second at column 10.
                input.Range(1, inputColumnWidth, 1 + rowMergeHeight, inputColumnWidth + columnMergeWidth - 1).CopyTo(output.Range(2, outputColumnWitdth, 2 + rowMergeHeight, outputColumnWitdth + columnMergeWidth));

                output.Cell(3, outputColumnWitdth).Value = headerModel.Semester;
                output.Cell(4, outputColumnWitdth).Value = headerModel.UnitNumber + "回";
                output.Cell(5, outputColumnWitdth).Value = headerModel.UnitName;


                // Full scores go in row 8 in this order: surface knowledge, surface thinking,
                // backside knowledge, backside thinking. This is the same order in which MakeData
                // writes KnowledgeScoreS, ThinkingScoreS, KnowledgeScoreB and ThinkingScoreB.
                output.Cell(8, outputColumnWitdth).Value = headerModel.FullScoreSurfaceKnowledge;
                output.Cell(8, outputColumnWitdth + 1).Value = headerModel.FullScoreSurfaceThinking;
                output.Cell(8, outputColumnWitdth + 2).Value = headerModel.FullScoreBacksideKnowledge;
                output.Cell(8, outputColumnWitdth + 3).Value = headerModel.FullScoreBacksideThinking;


                outputColumnWitdth += columnMergeWidth;
            }
        }

        private void MakeData(ref IXLWorksheet input, ref IXLWorksheet output)
        {
            // Data starts at output row 9. Template row 8 styles the first student and template
            // row 9 styles every later one.
            int outputRowCount = 9;
            int inputRowCount = 8;
            int columnCount = 1;
            foreach (var item in ItemList)
            {
                columnCount = 1;
                if (outputRowCount == 9)
                {
                    input.Range(inputRowCount, 1, inputRowCount, 5).CopyTo(output.Range(outputRowCount, columnCount, outputRowCount, columnCount + 5));
                }
                else
                {
                    input.Range(inputRowCount + 1, 1, inputRowCount + 1, 5).CopyTo(output.Range(outputRowCount, columnCount, outputRowCount, columnCount + 5));
                }

                output.Cell(outputRowCount, 1).Value = item.Class;
                output.Cell(outputRowCount, 2).Value = item.Gender;
                output.Cell(outputRowCount, 3).Value = item.No;
                output.Cell(outputRowCount, 4).Value = item.Name;

                columnCount = 6;
                // Entries are placed by list order alone, with no check against the headers. Entry
                // n, counting from 0, starts at column 6 + 4n.
                foreach (var score in item.Scores)
                {
                    if (outputRowCount == 9)
                    {
                        input.Range(inputRowCount, 6, inputRowCount, 9).CopyTo(output.Range(outputRowCount, columnCount, outputRowCount, columnCount + 3));
                    }
                    else
                    {
                        input.Range(inputRowCount + 1, 6, inputRowCount + 1, 9).CopyTo(output.Range(outputRowCount, columnCount, outputRowCount, columnCount + 3));
                    }

                    output.Cell(outputRowCount, columnCount).Value = score.KnowledgeScoreS;
                    output.Cell(outputRowCount, columnCount + 1).Value = score.ThinkingScoreS;
                    output.Cell(outputRowCount, columnCount + 2).Value = score.KnowledgeScoreB;
                    output.Cell(outputRowCount, columnCount + 3).Value = score.ThinkingScoreB;

                    columnCount += 4;
                }

                outputRowCount++;
            }

            // The border box spans row 2 to the last student row and out to the final student's
            // last score column. For example, 30 students with 3 entries each give rows 2 to 38
            // and columns 1 to 17.
            var tableRange = output.Range(2, 1, outputRowCount - 1, columnCount - 1);
            tableRange.Style.Border.OutsideBorder = XLBorderStyleValues.Medium;
        }
    }
}
