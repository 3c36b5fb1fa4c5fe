/*
 * Builds a spreadsheet of per-student scores on a background task by copying styled cell blocks
 * from a template workbook into a separate output workbook, then saves it to a temporary file and
 * passes it to ExcelWorkbookAdministrator for the clipboard. Exec stores the headers, rows and
 * settings in fields and starts the work; ExecCopy opens both workbooks, MakeHeader lays out one
 * column block per header, and MakeData fills one row per student with score blocks in the same
 * column order. The result is reported through ExcelCopyComplete.
 */
using ClosedXML.Excel;
using Lorrelix.Common;
using Lorrelix.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Lorrelix.View.SubT1.ViewPointView
{
    public class ViewPointViewExcelWPrintH
    {
        /// <summary>
        /// These fields are read by the task started in Exec, so another Exec call must not replace
        /// them while that task runs.
        /// </summary>
        ObservableCollection<ViewPointItemWprintHModel> ItemList = null;
        ParmViewpointInput Config = null;

        List<ViewPointInputHeaderW> Headers = null;

        /// <summary>
        /// Raised on a thread-pool thread, so handlers that touch WPF controls have to marshal to
        /// the dispatcher.
        /// </summary>
        public event EventHandler<bool> ExcelCopyComplete;

        public ViewPointViewExcelWPrintH()
        {

        }

        public void Exec(List<ViewPointInputHeaderW> header, ObservableCollection<ViewPointItemWprintHModel> itemListH, ParmViewpointInput config)
        {
            ItemList = itemListH;
            Config = config;
            Headers = header;

            // Exceptions from ExecCopy are logged and turned into a false completion result
            // instead of leaving the task.
            Task.Run(() =>
            {
                bool succeeded = true;
                try
                {
                    ExecCopy();
                }
                catch (Exception ex)
                {
                    SQliteDatabase.Log.Error(ex);
                    succeeded = false;
                }

                // Raised with true when ExecCopy returns normally and with false when it throws.
                ExcelCopyComplete?.Invoke(this, succeeded);
            });

        }

        private void ExecCopy()
        {
            // Templates are read from Data\ExcelTemplate under the parent of the current working
            // directory, so the paths depend on where the process was started.
            string baseDir = System.IO.Directory.GetParent(System.Environment.CurrentDirectory).FullName.ToString() + @"\Data\ExcelTemplate\";

            string templateExcel = baseDir + "Excel入力(観点別入力表-Wプリント).xlsx";
            string teacherSaveExcel = baseDir + "Excel出力.xlsx";
            string save = System.IO.Path.GetTempPath() + System.IO.Path.GetRandomFileName() + ".xlsx";

            XLWorkbook inputWorkbook = new XLWorkbook(templateExcel);
            XLWorkbook outputWorkbook = new XLWorkbook(teacherSaveExcel);

            IXLWorksheet inputSheet = inputWorkbook.Worksheets.First();
            IXLWorksheet outputSheet = outputWorkbook.Worksheets.First();

            MakeHeader(ref inputSheet, ref outputSheet);

            MakeData(ref inputSheet, ref outputSheet);

            outputWorkbook.SaveAs(save);


            // A1 to XFD1048576 is the full extent of an xlsx worksheet, so the whole first sheet
            // is passed on.
            ExcelWorkbookAdministrator.SendClipBoard(save, 1, "A1", "XFD1048576");

            ExcelWorkbookAdministrator.ShowComplete();

        }

        private void MakeHeader(ref IXLWorksheet input, ref IXLWorksheet output)
        {
            output.Cell(1, 1).Value = CurrentTargetModel.Instance.SubjectString + "　" + CurrentTargetModel.Instance.Grade.ToString() + "年";
            input.Range(2, 1, 8, 5).CopyTo(output.Range(2, 1, 8, 5));

            for (int columnIndex = 1; columnIndex < 5; columnIndex++)
            {
                output.Column(columnIndex).Width = input.Column(columnIndex).Width;
            }

            var headerList = Headers;

            // Only First, Second and Third narrow the list to headers with semester 1, 2 or 3; any
            // other selection keeps every header.
            if (Config.SelectedSemester == SemesterPeriod.SemesterType.First)
            {
                headerList = Headers.Where(s => s.Semester == 1).ToList();
            }
            else if (Config.SelectedSemester == SemesterPeriod.SemesterType.Second)
            {
                headerList = Headers.Where(s => s.Semester == 2).ToList();
            }
            else if (Config.SelectedSemester == SemesterPeriod.SemesterType.Third)
            {
                headerList = Headers.Where(s => s.Semester == 3).ToList();
            }


            int headerColumnIndex = 6;

            int fromColumn = 6;
            int headerColumnSpan = 3;
            int copyMaxColumn = 6;

            // With DisplayKakuninPrint the source block moves to template column 24 and each
            // header takes five columns instead of three; two headers then land at columns 6–10
            // and 11–15 instead of 6–8 and 9–11.
            if (Config.DisplayKakuninPrint)
            {
                fromColumn = 24;
                headerColumnSpan = 5;
            }


            foreach (var item in headerList)
            {

                // The copied template block covers rows 2 through 8; the values below then
                // overwrite rows 3, 4 and 5 and the full scores in row 8.
                input.Range(2, fromColumn, 2 + copyMaxColumn, fromColumn + headerColumnSpan - 1).CopyTo(output.Range(2, headerColumnIndex, 2 + copyMaxColumn, headerColumnIndex + headerColumnSpan));

                output.Cell(3, headerColumnIndex).Value = item.Semester;
                output.Cell(4, headerColumnIndex).Value = item.UnitNumber.ToString() + "回";
                output.Cell(5, headerColumnIndex).Value = item.UnitName;


                output.Cell(8, headerColumnIndex).Value = item.FullScoreHyoukaKnowledge;
                output.Cell(8, headerColumnIndex + 1).Value = item.FullScoreHyoukaThinking;
                output.Cell(8, headerColumnIndex + 2).Value = item.FullScoreHyoukaIndependent;

                if (Config.DisplayKakuninPrint)
                {
                    output.Cell(8, headerColumnIndex + 3).Value = item.FullScoreKakuninKnowledge;
                    output.Cell(8, headerColumnIndex + 4).Value = item.FullScoreKakuninThinking;
                }

                headerColumnIndex += headerColumnSpan;

            }


        }

        private void MakeData(ref IXLWorksheet input, ref IXLWorksheet output)
        {


            int dataRowIndex = 9;
            int copyRowspan = 3;
            int copyDataRow = 9;
            int copyColumIndex = 1;

            if (Config.DisplayKakuninPrint)
            {
                copyRowspan = 5;
            }

            foreach (var item in ItemList)
            {
                copyColumIndex = 1;

                // The first student row copies template row 9 and every later row copies template
                // row 10.
                if (dataRowIndex == 9)
                {
                    input.Range(copyDataRow, 1, copyDataRow, 5).CopyTo(output.Range(dataRowIndex, copyColumIndex, dataRowIndex, copyColumIndex + 5));
                }
                else
                {
                    input.Range(copyDataRow + 1, 1, copyDataRow + 1, 5).CopyTo(output.Range(dataRowIndex, copyColumIndex, dataRowIndex, copyColumIndex + 5));
                }

                output.Cell(dataRowIndex, 1).Value = item.Class;
                output.Cell(dataRowIndex, 2).Value = item.Gender;
                output.Cell(dataRowIndex, 3).Value = item.No;
                output.Cell(dataRowIndex, 4).Value = item.Name;

                copyColumIndex = 6;

                // Score blocks go left to right in list order from column 6, so they sit under the
                // matching headers only when Scores has the same order and semester filtering as
                // the header list.
                foreach (var score in item.Scores)
                {
                    if (dataRowIndex == 9)
                    {
                        input.Range(copyDataRow, 6, copyDataRow, 6 + copyRowspan - 1).CopyTo(output.Range(dataRowIndex, copyColumIndex, dataRowIndex, copyColumIndex + copyRowspan - 1));
                    }
                    else
                    {
                        input.Range(copyDataRow + 1, 6, copyDataRow + 1, 6 + copyRowspan - 1).CopyTo(output.Range(dataRowIndex, copyColumIndex, dataRowIndex, copyColumIndex + copyRowspan - 1));
                    }

                    // Only the three H scores are written here; with the five-column span the last
                    // two columns keep just the copied template cells.
                    output.Cell(dataRowIndex, copyColumIndex).Value = score.KnowledgeScoreH;
                    output.Cell(dataRowIndex, copyColumIndex + 1).Value = score.ThinkingScoreH;
                    output.Cell(dataRowIndex, copyColumIndex + 2).Value = score.SubjectiveScoreH;

                    copyColumIndex += copyRowspan;
                }


                dataRowIndex += 1;

            }

            //範囲に線を引く
            output.Range(2, 1, dataRowIndex -1, copyColumIndex - 1).Style.Border.OutsideBorder = XLBorderStyleValues.Medium;


        }


    }

}
