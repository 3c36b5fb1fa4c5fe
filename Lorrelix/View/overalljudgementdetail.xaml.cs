/*
 * Exports the overall evaluation for the current grade and subject in two ways: as a styled Excel
 * sheet that ends up on the clipboard, or in one of several school-affairs software layouts.
 * CopyExcel stores the chosen term and class filter in fields, then picks one of four patterns by
 * material type and detail flag. Each pattern runs its body on an STA worker thread while a
 * LoadDialog is shown. The body copies styling from a template workbook into a base workbook,
 * writes identity and score cells, and saves the result to a temp file, whose path the pattern
 * then passes to ExcelWorkbookAdministrator. SchoolAffairsSupport reads rows from the view's
 * DataContext instead and produces tab-separated text or a new workbook.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using ClosedXML.Excel;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Lorrelix.Common;
using Lorrelix.DBIO.OverallEval;
using Lorrelix.Dialog;
using Lorrelix.Model;
using Lorrelix.View.MainT.Evaluation;


namespace Lorrelix.View
{
    /// <summary>
    /// OverAllJudgementDetail.xaml の相互作用ロジック
    /// </summary>
    public partial class OverAllJudgementDetail : UserControl {
        /// <summary>
        ///  変数宣言
        /// </summary>
        private OverAllJudgementBase   _parent;
        /// <summary>
        /// Progress dialog shared by two threads. The pattern methods create and run it on the
        /// calling thread, and the worker body calls Stop on this same field once its workbook has
        /// been saved.
        /// </summary>
        private LoadDialog        ld;
        /// <summary>
        /// Worker thread of the latest Excel export. Each pattern call assigns a new thread here,
        /// replacing the previous reference.
        /// </summary>
        private Thread            t;
        /// <summary>
        /// Path of the random temp .xlsx that the worker body writes. The pattern method reads this
        /// field after the dialog's Run call to send that file to the clipboard, so both threads
        /// depend on it.
        /// </summary>
        private string            ExcelTmpFileName;
        /// <summary>
        /// Term chosen in CopyExcel and read by the worker bodies. A value of 0 outputs
        /// Semester[1], [2] and [3] followed by Semester[0] side by side. A value of 1 to 3 outputs
        /// only that term, next to Semester[0].
        /// </summary>
        private int               semester;
        /// <summary>
        /// Class numbers to include in the export. The list is null until the first CopyExcel call
        /// and is refilled on each later call, so JudgeClass and every body need CopyExcel to have
        /// run first.
        /// </summary>
        private List<int>         cls;

        /// <summary>
        /// Maps gender codes 0, 1 and 2 to display text; code 0 maps to an empty string.
        /// </summary>
        private Dictionary<int, string> GenderString = new Dictionary<int, string>() { { 0, "" }, { 1, "男" }, { 2, "女" } };
        
        /// <summary>
        /// The parent is kept in _parent. The grade and subject labels are filled once, here, from
        /// the shared CurrentTargetModel instance.
        /// </summary>
        public OverAllJudgementDetail(OverAllJudgementBase parent) {
            InitializeComponent();

            _parent = parent;

            // Appends the grade suffix to the grade number, so Grade 2 is shown as 2年.
            txtGrade.Text   = $"{CurrentTargetModel.Instance.Grade}年";
            txtSubject.Text = $"{CurrentTargetModel.Instance.SubjectString}";
        }

        /// <summary>
        /// イベントハンドラ
        /// </summary>
        #region
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
           
        }

        #endregion

        #region 公開メソッド

        /// <summary>
        /// Forwards to EvaluationView to switch it to its detailed layout. ChangePanelToSimple
        /// below does the same with the Simple view type.
        /// </summary>
        public void ChangePanelToDetail() {
            EvaluationView.ChangeEvaluationView(EvaluationView.EvaluationViewType.Detail);
        }

        public void ChangePanelToSimple() {
            EvaluationView.ChangeEvaluationView(EvaluationView.EvaluationViewType.Simple);
        }

        /// <summary>
        /// Reinitialises EvaluationView with the given grade, subject, classes, term and basic data
        /// code. The Excel bodies do not read this view data; they fetch their own list through
        /// OverallEval.GetData.
        /// </summary>
        public void UpdateData(int grade, int subject, int[] classes, int semester, string basicDataCode) {
            EvaluationView.Init(grade, subject, classes, semester, basicDataCode);
        }

        /// <summary>
        /// Entry point for the Excel export. sem and classes are copied into the semester and cls
        /// fields, which the worker thread reads. They must therefore be set before any pattern
        /// method starts its thread, which is the order used here.
        /// </summary>
        public void CopyExcel(int sem, int[] classes, bool isDetail) {
            var enu =  (from s in (List<EvaluationDataModel>)EvaluationView.DataContext
                where Array.IndexOf(classes, s.ClassNumber) >= 0
                select s);
            // Stored in a field rather than passed as an argument because the worker bodies take
            // no parameters.
            semester = sem;
            // cls is created on first use and then cleared and refilled, so the same list instance
            // carries over between exports. For example, classes {1, 3} leaves cls holding exactly
            // 1 and 3, whatever it held before.
            if (cls == null) cls = new List<int>();
            cls.Clear();
            for (int i = 0; i < classes.Length; i++) {
                cls.Add(classes[i]);
            }

            // ABC material uses patterns 1 (detailed) and 2 (simple); WP material uses patterns 3
            // (detailed) and 4 (simple). Any other material type exports nothing and shows no
            // message.
            if (CurrentTargetModel.Instance.Material == Materials.TYPE.ABC){
                if (isDetail) CopyExcelPattern1();
                else CopyExcelPattern2();
            }
            else if (CurrentTargetModel.Instance.Material == Materials.TYPE.WP){
                if (isDetail) CopyExcelPattern3();
                else CopyExcelPattern4();
            }
        }

        /// <summary>
        /// Runs CopyExcel1Body on a worker thread and shows the loading dialog. It then sends the
        /// first sheet of the saved temp workbook to the clipboard and reports completion. Patterns
        /// 2 to 4 differ only in which body their thread runs.
        /// </summary>
        public void CopyExcelPattern1() {
            t = new Thread(CopyExcel1Body);
            // The body calls Clipboard.Clear, and the WPF clipboard may only be used from a
            // single-threaded apartment, so the apartment state must be set before Start is
            // called.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // The dialog is created after the thread has started, while the body finishes by
            // calling Stop on this same ld field.
            ld = new LoadDialog();
            // The lines below read ExcelTmpFileName, which the worker assigns. They therefore rely
            // on Run not returning until the body has saved its file and stopped the dialog.
            ld.Run(true);
            // A1 to XFD1048576 covers every column and row an .xlsx sheet can hold, so the whole
            // first sheet is sent however many student rows were written.
            ExcelWorkbookAdministrator.SendClipBoard(ExcelTmpFileName, 1, "A1", "XFD1048576");
            ExcelWorkbookAdministrator.ShowComplete();
        }

        /// <summary>
        /// Same flow as pattern 1; CopyExcel2Body builds the simple layout with one row per
        /// student.
        /// </summary>
        public void CopyExcelPattern2() {
            t = new Thread(CopyExcel2Body);
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            ld = new LoadDialog();
            ld.Run(true);
            ExcelWorkbookAdministrator.SendClipBoard(ExcelTmpFileName, 1, "A1", "XFD1048576");
            ExcelWorkbookAdministrator.ShowComplete();
        }

        /// <summary>
        /// Same flow as pattern 1; CopyExcel3Body builds the detailed W-print layout.
        /// </summary>
        public void CopyExcelPattern3() {
            t = new Thread(CopyExcel3Body);
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            ld = new LoadDialog();
            ld.Run(true);
            ExcelWorkbookAdministrator.SendClipBoard(ExcelTmpFileName, 1, "A1", "XFD1048576");
            ExcelWorkbookAdministrator.ShowComplete();
        }

        /// <summary>
        /// Same flow as pattern 1; CopyExcel4Body builds the simple W-print layout.
        /// </summary>
        public void CopyExcelPattern4() {
            t = new Thread(CopyExcel4Body);
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            ld = new LoadDialog();
            ld.Run(true);
            ExcelWorkbookAdministrator.SendClipBoard(ExcelTmpFileName, 1, "A1", "XFD1048576");
            ExcelWorkbookAdministrator.ShowComplete();
        }

        #endregion

        #region 非公開メソッド

        /// <summary>
        /// Builds the detailed sheet, with three rows per student (Knowlage, Thinking, Subjective)
        /// and six-column blocks per term. Header styling comes from template rows 1-5, and the
        /// first template student's rows 6-8 are reused as row styling for every student. Three
        /// passes then run over the same student list: styling, identity, and scores. Each pass
        /// advances its output row only for students that JudgeClass accepts, so all three passes
        /// land on the same rows.
        /// </summary>
        public void CopyExcel1Body() {
            // Templates are looked up in Data\ExcelTemplate under the parent of
            // Environment.CurrentDirectory, so the working directory at run time decides where
            // they are found.
            string excelVerPath = Directory.GetParent(Environment.CurrentDirectory).FullName.ToString() + @"\Data\ExcelTemplate\";
            string templatePath = excelVerPath + @"Excel入力(総合評価-学習の達成-詳細版).xlsx";
            // Base workbook that receives the copied styling and the values. It is only opened
            // here; the filled copy is saved to the temp path instead.
            string inputPath = excelVerPath +@"Excel出力.xlsx";
            // The full student list from OverallEval; the class filter is applied later, row by
            // row, through JudgeClass.
            List<EvaluationDataModel> ed = OverallEval.GetData();
            // A new random file name in the system temp folder for each run. It is stored in the
            // field so the pattern method can hand the file to the clipboard afterwards.
            ExcelTmpFileName = System.IO.Path.GetTempPath() + System.IO.Path.GetRandomFileName() + ".xlsx";
            XLWorkbook template = new XLWorkbook(templatePath);
            XLWorkbook output = new XLWorkbook(inputPath);

            // Only the first worksheet of each workbook is used; First throws if a workbook has no
            // sheets.
            var tempsheet = template.Worksheets.First();
            var pastesheet = output.Worksheets.First();

            // Requires the STA apartment that the pattern method set on this thread.
            Clipboard.Clear();

            // raanges is the height of one student block. It is 3 here because each of the three
            // viewpoints gets its own row.
            int readStartRow = 1, readStartCol = 1, readStartRow2 = 1, readStartCol2 = 1, raanges = 3 ;
            // Columns 1-6 of header rows 1-5 form the identity area and are copied in place for
            // every term choice.
            tempsheet.Range(1, 1, 5, 6).CopyTo(pastesheet.Range(1, 1, 5, 6));
            // Template term blocks are six columns wide: 7-12 for Semester[1], 13-18 for [2],
            // 19-24 for [3] and 25-30 for [0]. With semester 0, all four are copied in place.
            // Otherwise the chosen term's block is moved to 7-12 and the [0] block to 13-18; for
            // example, semester 2 copies template 13-18 into output 7-12.
            if (semester == 0) {
                tempsheet.Range(1, 7, 5, 12).CopyTo(pastesheet.Range(1, 7, 5, 12));
                tempsheet.Range(1, 13, 5, 18).CopyTo(pastesheet.Range(1, 13, 5, 18));
                tempsheet.Range(1, 19, 5, 24).CopyTo(pastesheet.Range(1, 19, 5, 24));
                tempsheet.Range(1, 25, 5, 30).CopyTo(pastesheet.Range(1, 25, 5, 30));
            }
            else {
                // Exactly one of these three copies runs for semester 1 to 3. For any other
                // nonzero value, no term header is placed in 7-12.
                if (semester == 1) tempsheet.Range(1, 7, 5, 12).CopyTo(pastesheet.Range(1, 7, 5, 12));
                else if (semester == 2) tempsheet.Range(1, 13, 5, 18).CopyTo(pastesheet.Range(1, 7, 5, 12));
                else if (semester == 3) tempsheet.Range(1, 19, 5, 24).CopyTo(pastesheet.Range(1, 7, 5, 12));
                // Runs for every nonzero semester, so the [0] header always follows at 13-18.
                tempsheet.Range(1, 25, 5, 30).CopyTo(pastesheet.Range(1, 13, 5, 18));
            }

            // Student rows begin at row 6. readStartRow and readStartCol point into the template
            // and are reset to row 6 for every student, while readStartRow2 and readStartCol2
            // point into the output sheet.
            readStartRow = 6; readStartCol  = 1; 
            readStartRow2 = 6; readStartCol2 = 1; 
            // Visits every student that GetData returned; rejected classes leave no row behind
            // because the output row only moves inside the if.
            for (int u = 0; u < ed.Count; u++){
                if (JudgeClass(ed[u].ClassNumber)){
                    if (semester == 0){
                        // All terms: a single 3x30 copy of template rows 6-8, columns 1 to 30
                        // (readStartCol + 29 = 30).
                        tempsheet.Range(readStartRow, readStartCol, readStartRow + raanges - 1, readStartCol + 29).CopyTo(pastesheet.Range(readStartRow2, readStartCol2, readStartRow2 + raanges - 1, readStartCol2 + 29));
                    }
                    else{
                        // Single term: three 3x6 copies. First the identity columns 1-6, then the
                        // chosen term's block into output 7-12, then the [0] block into output
                        // 13-18.
                        readStartCol2 = 1; readStartRow = 6; readStartCol = 1;
                        tempsheet.Range(readStartRow, readStartCol, readStartRow + raanges - 1, readStartCol + 5).CopyTo(pastesheet.Range(readStartRow2, readStartCol2, readStartRow2 + raanges - 1, readStartCol2 + 5));
                        // Output column of the chosen term block. The template column is picked
                        // below from the semester value.
                        readStartCol2 = 7;
                        // If semester is outside 1 to 3, readStartCol keeps the value 1 set above,
                        // so the identity columns' styling is what gets copied into 7-12.
                        if (semester == 1) { readStartRow = 6; readStartCol = 7;}
                        else if (semester == 2) { readStartRow = 6; readStartCol = 13;}
                        else if (semester == 3) { readStartRow = 6; readStartCol = 19;}
                        // Copies the chosen term's six template columns, e.g. columns 19-24 for
                        // semester 3, into output 7-12.
                        tempsheet.Range(readStartRow, readStartCol, readStartRow + raanges - 1, readStartCol + 5).CopyTo(pastesheet.Range(readStartRow2, readStartCol2, readStartRow2 + raanges - 1, readStartCol2 + 5));
                        readStartCol2 = 13;
                        // Template 25-30 holds the Semester[0] styling and always goes to output
                        // 13-18 in single-term mode.
                        readStartRow = 6; readStartCol = 25;
                        tempsheet.Range(readStartRow, readStartCol, readStartRow + raanges - 1, readStartCol + 5).CopyTo(pastesheet.Range(readStartRow2, readStartCol2, readStartRow2 + raanges - 1, readStartCol2 + 5));
                    }
                    // Moves to the next student block. With two accepted students, the first fills
                    // rows 6-8 and the second fills rows 9-11.
                    readStartRow2 += raanges;
                }
            }

            // Title cell holding the subject name and grade, taken from ed[0]. ed[0] is read even
            // if no student passed the class filter, and an empty list from GetData makes this
            // index throw. Subject code 2 and grade 3, for example, give the name at index 2
            // followed by 3年.
            pastesheet.Cell(1, 5).Value = $"{ChangeSubjectName(ed[0].Subject)} {ed[0].Grade}年";
            // Resets to the first student row so this pass revisits exactly the rows styled above.
            readStartRow2 = 6; readStartCol2 = 1;
            for (int u = 0; u < ed.Count; u++) {
                if (JudgeClass(ed[u].ClassNumber)) {
                    // Class, gender, number and name go in columns 1-4 of the first row of each
                    // three-row block.
                    pastesheet.Cell(readStartRow2, 1).Value = ed[u].Class;
                    pastesheet.Cell(readStartRow2, 2).Value = ed[u].Gender;
                    pastesheet.Cell(readStartRow2, 3).Value = ed[u].No;
                    pastesheet.Cell(readStartRow2, 4).Value = ed[u].Name;
                    readStartRow2 += raanges;
                }
            }

            // Score pass. Inside a block, rows +0, +1 and +2 hold Knowlage, Thinking and
            // Subjective. Columns +0 to +3 hold PrintScore, UserScore, ViewScore and AbcJudge, and
            // TotalScore (+4) and FiveStage (+5) use only the block's first row.
            readStartRow2 = 6; readStartCol2 = 7;
            for (int j = 0; j < ed.Count; j++) {
                if (JudgeClass(ed[j].ClassNumber)) {
                    // All-terms mode fills four blocks per student, at columns 7, 13, 19 and 25,
                    // matching the header order copied earlier.
                    if (semester == 0) {
                        readStartCol2 = 7;
                        pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[1].Knowlage.PrintScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2).Value = ed[j].Semester[1].Thinking.PrintScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2).Value = ed[j].Semester[1].Subjective.PrintScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[1].Knowlage.UserScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 1).Value = ed[j].Semester[1].Thinking.UserScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 1).Value = ed[j].Semester[1].Subjective.UserScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[1].Knowlage.ViewScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 2).Value = ed[j].Semester[1].Thinking.ViewScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 2).Value = ed[j].Semester[1].Subjective.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[1].Knowlage.AbcJudge;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 3).Value = ed[j].Semester[1].Thinking.AbcJudge;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 3).Value = ed[j].Semester[1].Subjective.AbcJudge;
                        // Total and five-stage values sit on the first row only; the two rows
                        // below keep only the copied styling.
                        pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[1].TotalScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[1].FiveStage;
                        // Semester[2] block at columns 13-18.
                        readStartCol2 = 13;
                        pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[2].Knowlage.PrintScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2).Value = ed[j].Semester[2].Thinking.PrintScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2).Value = ed[j].Semester[2].Subjective.PrintScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[2].Knowlage.UserScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 1).Value = ed[j].Semester[2].Thinking.UserScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 1).Value = ed[j].Semester[2].Subjective.UserScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[2].Knowlage.ViewScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 2).Value = ed[j].Semester[2].Thinking.ViewScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 2).Value = ed[j].Semester[2].Subjective.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[2].Knowlage.AbcJudge;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 3).Value = ed[j].Semester[2].Thinking.AbcJudge;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 3).Value = ed[j].Semester[2].Subjective.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[2].TotalScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[2].FiveStage;
                        // Semester[3] block at columns 19-24.
                        readStartCol2 = 19;
                        pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[3].Knowlage.PrintScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2).Value = ed[j].Semester[3].Thinking.PrintScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2).Value = ed[j].Semester[3].Subjective.PrintScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[3].Knowlage.UserScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 1).Value = ed[j].Semester[3].Thinking.UserScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 1).Value = ed[j].Semester[3].Subjective.UserScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[3].Knowlage.ViewScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 2).Value = ed[j].Semester[3].Thinking.ViewScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 2).Value = ed[j].Semester[3].Subjective.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[3].Knowlage.AbcJudge;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 3).Value = ed[j].Semester[3].Thinking.AbcJudge;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 3).Value = ed[j].Semester[3].Subjective.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[3].TotalScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[3].FiveStage;
                        // Semester[0] goes last, at 25-30, matching where the template's [0]
                        // header was placed.
                        readStartCol2 = 25;
                        pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[0].Knowlage.PrintScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2).Value = ed[j].Semester[0].Thinking.PrintScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2).Value = ed[j].Semester[0].Subjective.PrintScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[0].Knowlage.UserScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 1).Value = ed[j].Semester[0].Thinking.UserScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 1).Value = ed[j].Semester[0].Subjective.UserScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[0].Knowlage.ViewScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 2).Value = ed[j].Semester[0].Thinking.ViewScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 2).Value = ed[j].Semester[0].Subjective.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[0].Knowlage.AbcJudge;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 3).Value = ed[j].Semester[0].Thinking.AbcJudge;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 3).Value = ed[j].Semester[0].Subjective.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[0].TotalScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[0].FiveStage;
                    }
                    else {
                        // The chosen term is always written at 7-12. A semester outside 1 to 3
                        // writes nothing here and leaves only the [0] block below.
                        readStartCol2 = 7;
                        if (semester == 1) {  
                            pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[1].Knowlage.PrintScore;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2).Value = ed[j].Semester[1].Thinking.PrintScore;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2).Value = ed[j].Semester[1].Subjective.PrintScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[1].Knowlage.UserScore;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 1).Value = ed[j].Semester[1].Thinking.UserScore;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 1).Value = ed[j].Semester[1].Subjective.UserScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[1].Knowlage.ViewScore;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 2).Value = ed[j].Semester[1].Thinking.ViewScore;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 2).Value = ed[j].Semester[1].Subjective.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[1].Knowlage.AbcJudge;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 3).Value = ed[j].Semester[1].Thinking.AbcJudge;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 3).Value = ed[j].Semester[1].Subjective.AbcJudge;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[1].TotalScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[1].FiveStage;
                        }
                        else if (semester == 2)
                        {
                            pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[2].Knowlage.PrintScore;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2).Value = ed[j].Semester[2].Thinking.PrintScore;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2).Value = ed[j].Semester[2].Subjective.PrintScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[2].Knowlage.UserScore;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 1).Value = ed[j].Semester[2].Thinking.UserScore;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 1).Value = ed[j].Semester[2].Subjective.UserScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[2].Knowlage.ViewScore;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 2).Value = ed[j].Semester[2].Thinking.ViewScore;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 2).Value = ed[j].Semester[2].Subjective.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[2].Knowlage.AbcJudge;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 3).Value = ed[j].Semester[2].Thinking.AbcJudge;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 3).Value = ed[j].Semester[2].Subjective.AbcJudge;

                            pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[2].TotalScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[2].FiveStage;
                        }
                        else if (semester == 3) {
                            pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[3].Knowlage.PrintScore;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2).Value = ed[j].Semester[3].Thinking.PrintScore;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2).Value = ed[j].Semester[3].Subjective.PrintScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[3].Knowlage.UserScore;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 1).Value = ed[j].Semester[3].Thinking.UserScore;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 1).Value = ed[j].Semester[3].Subjective.UserScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[3].Knowlage.ViewScore;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 2).Value = ed[j].Semester[3].Thinking.ViewScore;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 2).Value = ed[j].Semester[3].Subjective.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[3].Knowlage.AbcJudge;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 3).Value = ed[j].Semester[3].Thinking.AbcJudge;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 3).Value = ed[j].Semester[3].Subjective.AbcJudge;

                            pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[3].TotalScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[3].FiveStage;
                        }

                        // Semester[0] follows at 13-18 for every single-term export.
                        readStartCol2 = 13;
                        pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[0].Knowlage.PrintScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2).Value = ed[j].Semester[0].Thinking.PrintScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2).Value = ed[j].Semester[0].Subjective.PrintScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[0].Knowlage.UserScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 1).Value = ed[j].Semester[0].Thinking.UserScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 1).Value = ed[j].Semester[0].Subjective.UserScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[0].Knowlage.ViewScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 2).Value = ed[j].Semester[0].Thinking.ViewScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 2).Value = ed[j].Semester[0].Subjective.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[0].Knowlage.AbcJudge;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 3).Value = ed[j].Semester[0].Thinking.AbcJudge;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 3).Value = ed[j].Semester[0].Subjective.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[0].TotalScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[0].FiveStage;
                    }

                    // Must advance by the same amount as the styling pass, or the values would
                    // fall outside the styled rows.
                    readStartRow2 += raanges;
                }
            }
            // Only the output workbook is saved, to the temp path; the template and base files on
            // disk are left as they were.
            output.SaveAs(ExcelTmpFileName);
            // Reached only if every step above completed; it ends the dialog that the pattern
            // method is running.
            ld.Stop();
        }

        /// <summary>
        /// Builds the simple sheet, with one row per student and eight-column term blocks. Each
        /// block holds the three ViewScores, the three AbcJudges, TotalScore and FiveStage. The
        /// steps match CopyExcel1Body, but the header spans rows 1-6, student rows start at 7 and
        /// the identity area covers columns 1-5.
        /// </summary>
        public void CopyExcel2Body() {

            string excelVerPath = Directory.GetParent(Environment.CurrentDirectory).FullName.ToString() + @"\Data\ExcelTemplate\";
            // Simple learning-achievement template; its header and row layout must match the
            // column numbers used below.
            string templatePath = excelVerPath + @"Excel入力(総合評価-学習の達成-簡易版).xlsx";
            string inputPath    = excelVerPath + @"Excel出力.xlsx";
            List<EvaluationDataModel> ed = OverallEval.GetData();
            ExcelTmpFileName = System.IO.Path.GetTempPath() + System.IO.Path.GetRandomFileName() + ".xlsx";
            XLWorkbook template = new XLWorkbook(templatePath);
            XLWorkbook output = new XLWorkbook(inputPath);

            var tempsheet = template.Worksheets.First();
            var pastesheet = output.Worksheets.First();

            Clipboard.Clear();

            // raanges is 1, so each accepted student takes exactly one row.
            int readStartRow = 1, readStartCol = 1, readStartRow2 = 1, readStartCol2 = 1, raanges = 1;
            // Identity header, columns 1-5 of rows 1-6, is copied in place for every term choice.
            tempsheet.Range(1, 1, 6, 5).CopyTo(pastesheet.Range(1, 1, 6, 5));
            // Template blocks are 6-13 for Semester[1], 14-21 for [2], 22-29 for [3] and 30-37 for
            // [0]. For a single term, the chosen block goes to 6-13 and the [0] block to 14-21;
            // for example, semester 3 copies template 22-29 to output 6-13.
            if (semester == 0) {
                tempsheet.Range(1, 6, 6, 13).CopyTo(pastesheet.Range(1, 6, 6, 13));
                tempsheet.Range(1, 14, 6, 21).CopyTo(pastesheet.Range(1, 14, 6, 21));
                tempsheet.Range(1, 22, 6, 29).CopyTo(pastesheet.Range(1, 22, 6, 29));
                tempsheet.Range(1, 30, 6, 37).CopyTo(pastesheet.Range(1, 30, 6, 37));
            }
            else {
                if (semester == 1) tempsheet.Range(1, 6, 6, 13).CopyTo(pastesheet.Range(1, 6, 6, 13));
                else if (semester == 2) tempsheet.Range(1, 14, 6, 21).CopyTo(pastesheet.Range(1, 6, 6, 13));
                else if (semester == 3) tempsheet.Range(1, 22, 6, 29).CopyTo(pastesheet.Range(1, 6, 6, 13));
                // Runs for every nonzero semester, so Semester[0]'s header always sits at 14-21 in
                // single-term mode.
                tempsheet.Range(1, 30, 6, 37).CopyTo(pastesheet.Range(1, 14, 6, 21));
            }

            // Student rows start at 7, the row after the six-row header. Template row 7 styles
            // every student.
            readStartRow = 7; readStartCol  = 1; 
            readStartRow2 = 7; readStartCol2 = 1; 
            for (int u = 0; u < ed.Count; u++){
                if (JudgeClass(ed[u].ClassNumber)){
                    if (semester == 0){
                        // All terms: template row 7, columns 1 to 37, is copied in one go
                        // (readStartCol + 36 = 37).
                        tempsheet.Range(readStartRow, readStartCol, readStartRow + raanges - 1, readStartCol + 36).CopyTo(pastesheet.Range(readStartRow2, readStartCol2, readStartRow2 + raanges - 1, readStartCol2 + 36));
                    }
                    else{
                        // Single term: identity columns 1-5 first, then the chosen eight-column
                        // term block, then the [0] block from template 30-37.
                        readStartCol2 = 1; readStartRow = 7; readStartCol = 1;
                        tempsheet.Range(readStartRow, readStartCol, readStartRow + raanges - 1, readStartCol + 4).CopyTo(pastesheet.Range(readStartRow2, readStartCol2, readStartRow2 + raanges - 1, readStartCol2 + 4));
                        readStartCol2 = 6;
                        // For a semester outside 1 to 3, readStartCol stays 1, so identity styling
                        // is copied into 6-13.
                        if (semester == 1) { readStartRow = 7; readStartCol = 6;}
                        else if (semester == 2) { readStartRow = 7; readStartCol = 14;}
                        else if (semester == 3) { readStartRow = 7; readStartCol = 22;}
                        tempsheet.Range(readStartRow, readStartCol, readStartRow + raanges - 1, readStartCol + 7).CopyTo(pastesheet.Range(readStartRow2, readStartCol2, readStartRow2 + raanges - 1, readStartCol2 + 7));
                        readStartCol2 = 14;
                        // Template 30-37 holds the Semester[0] row styling and is placed at output
                        // 14-21.
                        readStartRow = 7; readStartCol = 30;
                        tempsheet.Range(readStartRow, readStartCol, readStartRow + raanges - 1, readStartCol + 7).CopyTo(pastesheet.Range(readStartRow2, readStartCol2, readStartRow2 + raanges - 1, readStartCol2 + 7));
                    }
                    // One row per student; for example, three accepted students occupy rows 7, 8
                    // and 9.
                    readStartRow2 += raanges;
                }
            }

            // Same title cell as the detailed sheet, and it likewise reads ed[0] regardless of the
            // class filter.
            pastesheet.Cell(1, 5).Value = $"{ChangeSubjectName(ed[0].Subject)} {ed[0].Grade}年";
            // Restarts at row 7 so the identity values line up with the styled rows.
            readStartRow2 = 7; readStartCol2 = 1;
            for (int u = 0; u < ed.Count; u++) {
                if (JudgeClass(ed[u].ClassNumber)) {
                    pastesheet.Cell(readStartRow2, 1).Value = ed[u].Class;
                    pastesheet.Cell(readStartRow2, 2).Value = ed[u].Gender;
                    pastesheet.Cell(readStartRow2, 3).Value = ed[u].No;
                    pastesheet.Cell(readStartRow2, 4).Value = ed[u].Name;
                    readStartRow2 += raanges;
                }
            }

            // Per term block: +0 to +2 hold ViewScore for Knowlage, Thinking and Subjective; +3 to
            // +5 hold their AbcJudge; +6 holds TotalScore and +7 FiveStage. Print and user scores
            // are not written in this layout.
            readStartRow2 = 7; readStartCol2 = 6;
            for (int j = 0; j < ed.Count; j++) {
                if (JudgeClass(ed[j].ClassNumber)) {
                    if (semester == 0) {
                        // All-terms blocks start at columns 6, 14, 22 and 30, eight columns apart.
                        readStartCol2 = 6;
                        pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[1].Knowlage.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[1].Thinking.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[1].Subjective.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[1].Knowlage.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[1].Thinking.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[1].Subjective.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 6).Value = ed[j].Semester[1].TotalScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 7).Value = ed[j].Semester[1].FiveStage;
                        readStartCol2 = 14;
                        pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[2].Knowlage.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[2].Thinking.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[2].Subjective.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[2].Knowlage.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[2].Thinking.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[2].Subjective.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 6).Value = ed[j].Semester[2].TotalScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 7).Value = ed[j].Semester[2].FiveStage;
                        readStartCol2 = 22;
                        pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[3].Knowlage.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[3].Thinking.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[3].Subjective.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[3].Knowlage.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[3].Thinking.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[3].Subjective.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 6).Value = ed[j].Semester[3].TotalScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 7).Value = ed[j].Semester[3].FiveStage;
                        // Semester[0] takes the last block, at 30-37.
                        readStartCol2 = 30;
                        pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[0].Knowlage.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[0].Thinking.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[0].Subjective.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[0].Knowlage.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[0].Thinking.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[0].Subjective.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 6).Value = ed[j].Semester[0].TotalScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 7).Value = ed[j].Semester[0].FiveStage;
                    }
                    else {
                        // The chosen term goes to 6-13. A semester outside 1 to 3 writes nothing
                        // here.
                        readStartCol2 = 6;
                        if (semester == 1) {
                            pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[1].Knowlage.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[1].Thinking.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[1].Subjective.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[1].Knowlage.AbcJudge;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[1].Thinking.AbcJudge;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[1].Subjective.AbcJudge;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 6).Value = ed[j].Semester[1].TotalScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 7).Value = ed[j].Semester[1].FiveStage;
                        }
                        else if (semester == 2) {
                            pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[2].Knowlage.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[2].Thinking.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[2].Subjective.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[2].Knowlage.AbcJudge;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[2].Thinking.AbcJudge;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[2].Subjective.AbcJudge;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 6).Value = ed[j].Semester[2].TotalScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 7).Value = ed[j].Semester[2].FiveStage;
                        }
                        else if (semester == 3) {
                            pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[3].Knowlage.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[3].Thinking.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[3].Subjective.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[3].Knowlage.AbcJudge;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[3].Thinking.AbcJudge;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[3].Subjective.AbcJudge;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 6).Value = ed[j].Semester[3].TotalScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 7).Value = ed[j].Semester[3].FiveStage;
                        }

                        // Semester[0] always follows at 14-21 in single-term mode.
                        readStartCol2 = 14;
                        pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[0].Knowlage.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[0].Thinking.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[0].Subjective.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[0].Knowlage.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[0].Thinking.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[0].Subjective.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 6).Value = ed[j].Semester[0].TotalScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 7).Value = ed[j].Semester[0].FiveStage;
                    }

                    // Same one-row step as in the styling and identity passes.
                    readStartRow2 += raanges;
                }
            }
            // Saves for the pattern method to pick up, then stops the dialog, as the detailed body
            // does.
            output.SaveAs(ExcelTmpFileName);
            ld.Stop();
        }

        /// <summary>
        /// Detailed W-print export. The steps and cell map are the same as CopyExcel1Body (three
        /// rows per student, six-column term blocks starting at 7); only the template it loads
        /// differs.
        /// </summary>
        public void CopyExcel3Body() {
            string excelVerPath = Directory.GetParent(Environment.CurrentDirectory).FullName.ToString() + @"\Data\ExcelTemplate\";
            // Detailed W-print template; it must share the header rows 1-5 and student rows 6-8
            // layout that the code below assumes.
            string templatePath = excelVerPath + @"Excel入力(総合評価-Wプリント-詳細版).xlsx";
            string inputPath = excelVerPath + @"Excel出力.xlsx";
            // Student list from OverallEval, filtered row by row through JudgeClass and the cls
            // field.
            List<EvaluationDataModel> ed = OverallEval.GetData();
            // A new random temp path for each run, read later by CopyExcelPattern3.
            ExcelTmpFileName = System.IO.Path.GetTempPath() + System.IO.Path.GetRandomFileName() + ".xlsx";
            XLWorkbook template = new XLWorkbook(templatePath);
            XLWorkbook output = new XLWorkbook(inputPath);

            var tempsheet = template.Worksheets.First();
            var pastesheet = output.Worksheets.First();

            // Requires the STA apartment set by CopyExcelPattern3.
            Clipboard.Clear();

            // Three rows per student, one per viewpoint.
            int readStartRow = 1, readStartCol = 1, readStartRow2 = 1, readStartCol2 = 1, raanges = 3;
            // Identity header columns 1-6 always go in place; the term blocks follow the same
            // placement rules as in the detailed learning-achievement body.
            tempsheet.Range(1, 1, 5, 6).CopyTo(pastesheet.Range(1, 1, 5, 6));
            if (semester == 0) {
                tempsheet.Range(1, 7, 5, 12).CopyTo(pastesheet.Range(1, 7, 5, 12));
                tempsheet.Range(1, 13, 5, 18).CopyTo(pastesheet.Range(1, 13, 5, 18));
                tempsheet.Range(1, 19, 5, 24).CopyTo(pastesheet.Range(1, 19, 5, 24));
                tempsheet.Range(1, 25, 5, 30).CopyTo(pastesheet.Range(1, 25, 5, 30));
            }
            else {
                if (semester == 1) tempsheet.Range(1, 7, 5, 12).CopyTo(pastesheet.Range(1, 7, 5, 12));
                else if (semester == 2) tempsheet.Range(1, 13, 5, 18).CopyTo(pastesheet.Range(1, 7, 5, 12));
                else if (semester == 3) tempsheet.Range(1, 19, 5, 24).CopyTo(pastesheet.Range(1, 7, 5, 12));
                tempsheet.Range(1, 25, 5, 30).CopyTo(pastesheet.Range(1, 13, 5, 18));
            }

            readStartRow = 6; readStartCol  = 1; 
            readStartRow2 = 6; readStartCol2 = 1; 
            // Styling pass. Template rows 6-8 are reused for every accepted student, and the
            // output advances three rows per student.
            for (int u = 0; u < ed.Count; u++){
                if (JudgeClass(ed[u].ClassNumber)){
                    if (semester == 0){
                        // All terms: one 3x30 block, columns 1 to 30.
                        tempsheet.Range(readStartRow, readStartCol, readStartRow + raanges - 1, readStartCol + 29).CopyTo(pastesheet.Range(readStartRow2, readStartCol2, readStartRow2 + raanges - 1, readStartCol2 + 29));
                    }
                    else{
                        // Single term: identity columns, then the chosen term block to 7-12, then
                        // the [0] block from 25-30 to 13-18.
                        readStartCol2 = 1; readStartRow = 6; readStartCol = 1;
                        tempsheet.Range(readStartRow, readStartCol, readStartRow + raanges - 1, readStartCol + 5).CopyTo(pastesheet.Range(readStartRow2, readStartCol2, readStartRow2 + raanges - 1, readStartCol2 + 5));
                        readStartCol2 = 7;
                        if (semester == 1) { readStartRow = 6; readStartCol = 7;}
                        else if (semester == 2) { readStartRow = 6; readStartCol = 13;}
                        else if (semester == 3) { readStartRow = 6; readStartCol = 19;}
                        tempsheet.Range(readStartRow, readStartCol, readStartRow + raanges - 1, readStartCol + 5).CopyTo(pastesheet.Range(readStartRow2, readStartCol2, readStartRow2 + raanges - 1, readStartCol2 + 5));
                        readStartCol2 = 13;
                        readStartRow = 6; readStartCol = 25;
                        tempsheet.Range(readStartRow, readStartCol, readStartRow + raanges - 1, readStartCol + 5).CopyTo(pastesheet.Range(readStartRow2, readStartCol2, readStartRow2 + raanges - 1, readStartCol2 + 5));
                    }
                    readStartRow2 += raanges;
                }
            }

            // Title from ed[0], which needs GetData to have returned at least one student.
            pastesheet.Cell(1, 5).Value = $"{ChangeSubjectName(ed[0].Subject)} {ed[0].Grade}年";
            // Back to row 6 for the identity pass, class through name in columns 1-4.
            readStartRow2 = 6; readStartCol2 = 1;
            for (int u = 0; u < ed.Count; u++) {
                if (JudgeClass(ed[u].ClassNumber)) {
                    pastesheet.Cell(readStartRow2, 1).Value = ed[u].Class;
                    pastesheet.Cell(readStartRow2, 2).Value = ed[u].Gender;
                    pastesheet.Cell(readStartRow2, 3).Value = ed[u].No;
                    pastesheet.Cell(readStartRow2, 4).Value = ed[u].Name;
                    readStartRow2 += raanges;
                }
            }

            // Score pass with the same row and column map as CopyExcel1Body: rows per viewpoint;
            // columns for print, user and view scores, then judgement; total and five-stage on the
            // first row.
            readStartRow2 = 6; readStartCol2 = 7;
            for (int j = 0; j < ed.Count; j++) {
                if (JudgeClass(ed[j].ClassNumber)) {
                    // Four blocks at 7, 13, 19 and 25, in the order Semester[1], [2], [3], [0].
                    if (semester == 0) {
                        readStartCol2 = 7;
                        pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[1].Knowlage.PrintScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2).Value = ed[j].Semester[1].Thinking.PrintScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2).Value = ed[j].Semester[1].Subjective.PrintScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[1].Knowlage.UserScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 1).Value = ed[j].Semester[1].Thinking.UserScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 1).Value = ed[j].Semester[1].Subjective.UserScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[1].Knowlage.ViewScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 2).Value = ed[j].Semester[1].Thinking.ViewScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 2).Value = ed[j].Semester[1].Subjective.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[1].Knowlage.AbcJudge;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 3).Value = ed[j].Semester[1].Thinking.AbcJudge;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 3).Value = ed[j].Semester[1].Subjective.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[1].TotalScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[1].FiveStage;
                        readStartCol2 = 13;
                        pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[2].Knowlage.PrintScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2).Value = ed[j].Semester[2].Thinking.PrintScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2).Value = ed[j].Semester[2].Subjective.PrintScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[2].Knowlage.UserScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 1).Value = ed[j].Semester[2].Thinking.UserScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 1).Value = ed[j].Semester[2].Subjective.UserScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[2].Knowlage.ViewScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 2).Value = ed[j].Semester[2].Thinking.ViewScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 2).Value = ed[j].Semester[2].Subjective.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[2].Knowlage.AbcJudge;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 3).Value = ed[j].Semester[2].Thinking.AbcJudge;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 3).Value = ed[j].Semester[2].Subjective.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[2].TotalScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[2].FiveStage;
                        readStartCol2 = 19;
                        pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[3].Knowlage.PrintScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2).Value = ed[j].Semester[3].Thinking.PrintScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2).Value = ed[j].Semester[3].Subjective.PrintScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[3].Knowlage.UserScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 1).Value = ed[j].Semester[3].Thinking.UserScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 1).Value = ed[j].Semester[3].Subjective.UserScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[3].Knowlage.ViewScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 2).Value = ed[j].Semester[3].Thinking.ViewScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 2).Value = ed[j].Semester[3].Subjective.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[3].Knowlage.AbcJudge;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 3).Value = ed[j].Semester[3].Thinking.AbcJudge;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 3).Value = ed[j].Semester[3].Subjective.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[3].TotalScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[3].FiveStage;
                        readStartCol2 = 25;
                        pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[0].Knowlage.PrintScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2).Value = ed[j].Semester[0].Thinking.PrintScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2).Value = ed[j].Semester[0].Subjective.PrintScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[0].Knowlage.UserScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 1).Value = ed[j].Semester[0].Thinking.UserScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 1).Value = ed[j].Semester[0].Subjective.UserScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[0].Knowlage.ViewScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 2).Value = ed[j].Semester[0].Thinking.ViewScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 2).Value = ed[j].Semester[0].Subjective.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[0].Knowlage.AbcJudge;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 3).Value = ed[j].Semester[0].Thinking.AbcJudge;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 3).Value = ed[j].Semester[0].Subjective.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[0].TotalScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[0].FiveStage;
                    }
                    else {
                        // Chosen term at 7-12; any other nonzero semester leaves this block empty.
                        readStartCol2 = 7;
                        if (semester == 1) {  
                            pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[1].Knowlage.PrintScore;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2).Value = ed[j].Semester[1].Thinking.PrintScore;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2).Value = ed[j].Semester[1].Subjective.PrintScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[1].Knowlage.UserScore;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 1).Value = ed[j].Semester[1].Thinking.UserScore;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 1).Value = ed[j].Semester[1].Subjective.UserScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[1].Knowlage.ViewScore;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 2).Value = ed[j].Semester[1].Thinking.ViewScore;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 2).Value = ed[j].Semester[1].Subjective.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[1].Knowlage.AbcJudge;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 3).Value = ed[j].Semester[1].Thinking.AbcJudge;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 3).Value = ed[j].Semester[1].Subjective.AbcJudge;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[1].TotalScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[1].FiveStage;
                        }
                        else if (semester == 2) {
                            pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[2].Knowlage.PrintScore;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2).Value = ed[j].Semester[2].Thinking.PrintScore;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2).Value = ed[j].Semester[2].Subjective.PrintScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[2].Knowlage.UserScore;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 1).Value = ed[j].Semester[2].Thinking.UserScore;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 1).Value = ed[j].Semester[2].Subjective.UserScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[2].Knowlage.ViewScore;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 2).Value = ed[j].Semester[2].Thinking.ViewScore;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 2).Value = ed[j].Semester[2].Subjective.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[2].Knowlage.AbcJudge;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 3).Value = ed[j].Semester[2].Thinking.AbcJudge;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 3).Value = ed[j].Semester[2].Subjective.AbcJudge;

                            pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[2].TotalScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[2].FiveStage;
                        }
                        else if (semester == 3) {
                            pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[3].Knowlage.PrintScore;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2).Value = ed[j].Semester[3].Thinking.PrintScore;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2).Value = ed[j].Semester[3].Subjective.PrintScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[3].Knowlage.UserScore;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 1).Value = ed[j].Semester[3].Thinking.UserScore;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 1).Value = ed[j].Semester[3].Subjective.UserScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[3].Knowlage.ViewScore;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 2).Value = ed[j].Semester[3].Thinking.ViewScore;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 2).Value = ed[j].Semester[3].Subjective.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[3].Knowlage.AbcJudge;
                            pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 3).Value = ed[j].Semester[3].Thinking.AbcJudge;
                            pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 3).Value = ed[j].Semester[3].Subjective.AbcJudge;

                            pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[3].TotalScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[3].FiveStage;
                        }

                        // Semester[0] at 13-18.
                        readStartCol2 = 13;
                        pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[0].Knowlage.PrintScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2).Value = ed[j].Semester[0].Thinking.PrintScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2).Value = ed[j].Semester[0].Subjective.PrintScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[0].Knowlage.UserScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 1).Value = ed[j].Semester[0].Thinking.UserScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 1).Value = ed[j].Semester[0].Subjective.UserScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[0].Knowlage.ViewScore;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 2).Value = ed[j].Semester[0].Thinking.ViewScore;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 2).Value = ed[j].Semester[0].Subjective.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[0].Knowlage.AbcJudge;
                        pastesheet.Cell(readStartRow2 + 1, readStartCol2 + 3).Value = ed[j].Semester[0].Thinking.AbcJudge;
                        pastesheet.Cell(readStartRow2 + 2, readStartCol2 + 3).Value = ed[j].Semester[0].Subjective.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[0].TotalScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[0].FiveStage;
                    }

                    // Three rows per student, kept in step with the styling pass.
                    readStartRow2 += raanges;
                }
            }
            // Saved, then the dialog run by CopyExcelPattern3 is stopped.
            output.SaveAs(ExcelTmpFileName);
            ld.Stop();
        }

        /// <summary>
        /// Simple W-print export. The steps and cell map are the same as CopyExcel2Body (one row
        /// per student, eight-column term blocks starting at 6); only the template differs.
        /// </summary>
        public void CopyExcel4Body() {

            string excelVerPath = Directory.GetParent(Environment.CurrentDirectory).FullName.ToString() + @"\Data\ExcelTemplate\";
            // Simple W-print template; it must keep the six header rows and the student row at 7
            // that the code assumes.
            string templatePath = excelVerPath + @"Excel入力(総合評価-Wプリント-簡易版).xlsx";
            string inputPath    = excelVerPath + @"Excel出力.xlsx";
            List<EvaluationDataModel> ed = OverallEval.GetData();
            // A new temp path for each run, read by CopyExcelPattern4 after the dialog.
            ExcelTmpFileName = System.IO.Path.GetTempPath() + System.IO.Path.GetRandomFileName() + ".xlsx";
            XLWorkbook template = new XLWorkbook(templatePath);
            XLWorkbook output = new XLWorkbook(inputPath);

            var tempsheet = template.Worksheets.First();
            var pastesheet = output.Worksheets.First();

            // Requires the STA apartment set by CopyExcelPattern4.
            Clipboard.Clear();

            // One row per student.
            int readStartRow = 1, readStartCol = 1, readStartRow2 = 1, readStartCol2 = 1, raanges = 1;
            // Identity header 1-5 is copied in place; term headers follow the same rules as in
            // CopyExcel2Body, with [0] at 30-37 or 14-21.
            tempsheet.Range(1, 1, 6, 5).CopyTo(pastesheet.Range(1, 1, 6, 5));
            if (semester == 0) {
                tempsheet.Range(1, 6, 6, 13).CopyTo(pastesheet.Range(1, 6, 6, 13));
                tempsheet.Range(1, 14, 6, 21).CopyTo(pastesheet.Range(1, 14, 6, 21));
                tempsheet.Range(1, 22, 6, 29).CopyTo(pastesheet.Range(1, 22, 6, 29));
                tempsheet.Range(1, 30, 6, 37).CopyTo(pastesheet.Range(1, 30, 6, 37));
            }
            else {
                if (semester == 1) tempsheet.Range(1, 6, 6, 13).CopyTo(pastesheet.Range(1, 6, 6, 13));
                else if (semester == 2) tempsheet.Range(1, 14, 6, 21).CopyTo(pastesheet.Range(1, 6, 6, 13));
                else if (semester == 3) tempsheet.Range(1, 22, 6, 29).CopyTo(pastesheet.Range(1, 6, 6, 13));
                tempsheet.Range(1, 30, 6, 37).CopyTo(pastesheet.Range(1, 14, 6, 21));
            }

            readStartRow = 7; readStartCol  = 1; 
            readStartRow2 = 7; readStartCol2 = 1; 
            // Template row 7 styles every accepted student row.
            for (int u = 0; u < ed.Count; u++){
                if (JudgeClass(ed[u].ClassNumber)){
                    if (semester == 0){
                        // All terms: 37 columns in a single copy.
                        tempsheet.Range(readStartRow, readStartCol, readStartRow + raanges - 1, readStartCol + 36).CopyTo(pastesheet.Range(readStartRow2, readStartCol2, readStartRow2 + raanges - 1, readStartCol2 + 36));
                    }
                    else{
                        // Single term: identity 1-5, the chosen term block to 6-13, then
                        // Semester[0] from 30-37 to 14-21.
                        readStartCol2 = 1; readStartRow = 7; readStartCol = 1;
                        tempsheet.Range(readStartRow, readStartCol, readStartRow + raanges - 1, readStartCol + 4).CopyTo(pastesheet.Range(readStartRow2, readStartCol2, readStartRow2 + raanges - 1, readStartCol2 + 4));
                        readStartCol2 = 6;
                        if (semester == 1) { readStartRow = 7; readStartCol = 6;}
                        else if (semester == 2) { readStartRow = 7; readStartCol = 14;}
                        else if (semester == 3) { readStartRow = 7; readStartCol = 22;}
                        tempsheet.Range(readStartRow, readStartCol, readStartRow + raanges - 1, readStartCol + 7).CopyTo(pastesheet.Range(readStartRow2, readStartCol2, readStartRow2 + raanges - 1, readStartCol2 + 7));
                        readStartCol2 = 14;
                        readStartRow = 7; readStartCol = 30;
                        tempsheet.Range(readStartRow, readStartCol, readStartRow + raanges - 1, readStartCol + 7).CopyTo(pastesheet.Range(readStartRow2, readStartCol2, readStartRow2 + raanges - 1, readStartCol2 + 7));
                    }
                    readStartRow2 += raanges;
                }
            }

            // Title cell from ed[0], as in the other bodies.
            pastesheet.Cell(1, 5).Value = $"{ChangeSubjectName(ed[0].Subject)} {ed[0].Grade}年";
            // Identity pass from row 7, class through name in columns 1-4.
            readStartRow2 = 7; readStartCol2 = 1;
            for (int u = 0; u < ed.Count; u++) {
                if (JudgeClass(ed[u].ClassNumber)) {
                    pastesheet.Cell(readStartRow2, 1).Value = ed[u].Class;
                    pastesheet.Cell(readStartRow2, 2).Value = ed[u].Gender;
                    pastesheet.Cell(readStartRow2, 3).Value = ed[u].No;
                    pastesheet.Cell(readStartRow2, 4).Value = ed[u].Name;
                    readStartRow2 += raanges;
                }
            }

            // Score pass: view scores, judgements, total and five-stage in eight columns per term
            // block.
            readStartRow2 = 7; readStartCol2 = 6;
            for (int j = 0; j < ed.Count; j++) {
                if (JudgeClass(ed[j].ClassNumber)) {
                    // Four blocks at 6, 14, 22 and 30, in the order Semester[1], [2], [3], [0].
                    if (semester == 0) {
                        readStartCol2 = 6;
                        pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[1].Knowlage.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[1].Thinking.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[1].Subjective.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[1].Knowlage.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[1].Thinking.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[1].Subjective.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 6).Value = ed[j].Semester[1].TotalScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 7).Value = ed[j].Semester[1].FiveStage;
                        readStartCol2 = 14;
                        pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[2].Knowlage.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[2].Thinking.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[2].Subjective.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[2].Knowlage.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[2].Thinking.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[2].Subjective.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 6).Value = ed[j].Semester[2].TotalScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 7).Value = ed[j].Semester[2].FiveStage;
                        readStartCol2 = 22;
                        pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[3].Knowlage.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[3].Thinking.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[3].Subjective.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[3].Knowlage.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[3].Thinking.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[3].Subjective.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 6).Value = ed[j].Semester[3].TotalScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 7).Value = ed[j].Semester[3].FiveStage;
                        readStartCol2 = 30;
                        pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[0].Knowlage.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[0].Thinking.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[0].Subjective.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[0].Knowlage.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[0].Thinking.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[0].Subjective.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 6).Value = ed[j].Semester[0].TotalScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 7).Value = ed[j].Semester[0].FiveStage;
                    }
                    else {
                        // Chosen term at 6-13; a semester outside 1 to 3 writes nothing there.
                        readStartCol2 = 6;
                        if (semester == 1) {
                            pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[1].Knowlage.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[1].Thinking.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[1].Subjective.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[1].Knowlage.AbcJudge;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[1].Thinking.AbcJudge;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[1].Subjective.AbcJudge;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 6).Value = ed[j].Semester[1].TotalScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 7).Value = ed[j].Semester[1].FiveStage;
                        }
                        else if (semester == 2) {
                            pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[2].Knowlage.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[2].Thinking.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[2].Subjective.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[2].Knowlage.AbcJudge;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[2].Thinking.AbcJudge;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[2].Subjective.AbcJudge;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 6).Value = ed[j].Semester[2].TotalScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 7).Value = ed[j].Semester[2].FiveStage;
                        }
                        else if (semester == 3) {
                            pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[3].Knowlage.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[3].Thinking.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[3].Subjective.ViewScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[3].Knowlage.AbcJudge;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[3].Thinking.AbcJudge;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[3].Subjective.AbcJudge;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 6).Value = ed[j].Semester[3].TotalScore;
                            pastesheet.Cell(readStartRow2, readStartCol2 + 7).Value = ed[j].Semester[3].FiveStage;
                        }

                        // Semester[0] at 14-21.
                        readStartCol2 = 14;
                        pastesheet.Cell(readStartRow2, readStartCol2).Value = ed[j].Semester[0].Knowlage.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 1).Value = ed[j].Semester[0].Thinking.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 2).Value = ed[j].Semester[0].Subjective.ViewScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 3).Value = ed[j].Semester[0].Knowlage.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 4).Value = ed[j].Semester[0].Thinking.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 5).Value = ed[j].Semester[0].Subjective.AbcJudge;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 6).Value = ed[j].Semester[0].TotalScore;
                        pastesheet.Cell(readStartRow2, readStartCol2 + 7).Value = ed[j].Semester[0].FiveStage;
                    }

                    readStartRow2 += raanges;
                }
            }
            // Saved for CopyExcelPattern4, then its dialog is stopped.
            output.SaveAs(ExcelTmpFileName);
            ld.Stop();
        }

        /// <summary>
        /// 校務支援ソフト連携機能
        /// </summary>
        internal void SchoolAffairsSupport(int sem, int[] classes, bool isDetail) {
            // The SchoolAffairs setting picks the output: 0 does nothing, 1 and 2 copy
            // tab-separated text to the clipboard, 3 saves a new workbook through a save dialog,
            // and other values do nothing. Rows come from EvaluationView.DataContext, filtered by
            // classes. Every score is read from Semester[sem], so sem 0 exports the index-0 data.
            int school_affairs = SQliteDatabase.AppConfig.GetInstance().SchoolAffairs;

            // Writes one value between double quotes followed by a tab, so every line, header
            // included, ends with a trailing tab.
            Action<StringWriter, object> _out_val = (StringWriter w, Object s) => {
                w.Write(@"""" + s + @"""" + "\t");
            };

            // Setting 0 returns at once, with no message.
            if (school_affairs == 0) { 
                // すらっと
                return;
            }
            else if (school_affairs == 1) { 
                // かんたん校務 
                if (classes.Length != 1) {
                    // Setting 1 accepts exactly one class. With zero or several classes it shows
                    // this message and copies nothing.
                    Message.Show("複数クラスの校務支援ソフト出力には対応していません。\n出力対象のクラスのみ選択してください。", MessageType.Information);
                    return;
                }

                // Eight labels, matching the eight values written for each student below.
                string[] str_header = {
                    "NO.", "番号", "氏名", "性別", "知識・技能", "思考・判断・表現", "態度", "評定"
                };
                // The header is quoted and tab-separated the same way as _out_val writes the
                // values.
                StringWriter writer = new StringWriter();
                foreach (string s in str_header) {
                    writer.Write(@"""" + s + @"""" + "\t");
                }
                writer.WriteLine();

                // Uses the view's current rows, not OverallEval.GetData as the Excel bodies do.
                List<EvaluationDataModel> evaluations = (List<EvaluationDataModel>)EvaluationView.DataContext;
                // The running number restarts at 1 on each call and counts only matching students;
                // for example, the third student of the chosen class gets 3.
                int no = 1;
                foreach (EvaluationDataModel r in evaluations) {
                    // Array.IndexOf returns -1 for classes that are not selected. Output order
                    // follows the DataContext list.
                    if (Array.IndexOf(classes, r.ClassNumber) != -1) {
                        _out_val.Invoke(writer, no++);
                        _out_val.Invoke(writer, r.No);
                        _out_val.Invoke(writer, r.Name);
                        _out_val.Invoke(writer, r.Gender);
                        _out_val.Invoke(writer, r.Semester[sem].Knowlage.AbcJudge);
                        _out_val.Invoke(writer, r.Semester[sem].Thinking.AbcJudge);
                        _out_val.Invoke(writer, r.Semester[sem].Subjective.AbcJudge);
                        _out_val.Invoke(writer, r.Semester[sem].FiveStage);
                        writer.WriteLine();
                    }
                }
                // A string passed to SetDataObject goes on the clipboard as text; pasting it into
                // a spreadsheet splits cells on tabs and rows on line breaks.
                Clipboard.SetDataObject(writer.ToString());
                Message.Show("クリップボードにコピーしました。\nエクセルを起動して，Ctrl＋Vで貼り付けてください。", MessageType.Information);
                return;
            }
            else if (school_affairs == 2) {
                // 未来校務支援
                string[] str_header = {
                    "クラス", "番号", "氏名", "知識・技能", "思考・判断・表現", "態度", "評定"
                };
                // Setting 2 allows several classes and writes seven columns, with no running
                // number and no gender.
                StringWriter writer = new StringWriter();
                foreach (string s in str_header) {
                    writer.Write(@"""" + s + @"""" + "\t");
                }
                writer.WriteLine();

                List<EvaluationDataModel> evaluations = (List<EvaluationDataModel>)EvaluationView.DataContext;
                foreach (EvaluationDataModel r in evaluations) {
                    if (Array.IndexOf(classes, r.ClassNumber) != -1) {
                        // Class is written as its raw value, followed by number, name, the three
                        // judgements and the five-stage grade.
                        _out_val.Invoke(writer, r.Class); /* 組の代わりに数値で出力 */
                        _out_val.Invoke(writer, r.No);
                        _out_val.Invoke(writer, r.Name);
                        _out_val.Invoke(writer, r.Semester[sem].Knowlage.AbcJudge);
                        _out_val.Invoke(writer, r.Semester[sem].Thinking.AbcJudge);
                        _out_val.Invoke(writer, r.Semester[sem].Subjective.AbcJudge);
                        _out_val.Invoke(writer, r.Semester[sem].FiveStage);
                        writer.WriteLine();
                    }
                }
                // Same clipboard text handling and message as setting 1.
                Clipboard.SetDataObject(writer.ToString());
                Message.Show("クリップボードにコピーしました。\nエクセルを起動して，Ctrl＋Vで貼り付けてください。", MessageType.Information);
                return;
            }
            else if (school_affairs == 3) {
                // しおん校務
                XLWorkbook wb = new XLWorkbook();
                // Setting 3 builds a new workbook instead of text, with the nine labels in row 1,
                // columns 1-9.
                IXLWorksheet ws = wb.Worksheets.Add();
                string[] str_header = {
                    "生徒管理コード", "学年", "組", "番号", "氏名", "知識・技能", "思考・判断・表現", "主体的に学習に取り組む態度", "評定"
                };
                int column = 1;
                foreach (string s in str_header) {
                    ws.Cell(1, column++).Value = s;
                }

                List<EvaluationDataModel> evaluations = (List<EvaluationDataModel>)EvaluationView.DataContext;
                // Data starts on row 2, below the labels.
                int row = 2;
                foreach (EvaluationDataModel r in evaluations) {
                    if (Array.IndexOf(classes, r.ClassNumber) != -1) {
                        // Column 1, under the first label, stays empty; values start at column 2.
                        // For example, grade 2 and class 3 become 2年 in column 2 and 3組 in column
                        // 3.
                        column = 2;
                        // The number format code @ marks this cell as text.
                        ws.Cell(row, column++).SetValue(r.Grade + "年").Style.DateFormat.SetFormat("@");
                        ws.Cell(row, column++).Value = r.Class + "組";
                        ws.Cell(row, column++).Value = r.No;
                        ws.Cell(row, column++).Value = r.Name;
                        ws.Cell(row, column++).Value = r.Semester[sem].Knowlage.AbcJudge;
                        ws.Cell(row, column++).Value = r.Semester[sem].Thinking.AbcJudge;
                        ws.Cell(row, column++).Value = r.Semester[sem].Subjective.AbcJudge;
                        ws.Cell(row, column++).Value = r.Semester[sem].FiveStage;
                        row++;
                    }
                }

                // Suggests a default name and an .xlsx filter; nothing is written unless the user
                // confirms.
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.FileName = "Lorrelix校務支援ソフト連携出力.xlsx";
                saveFileDialog.DefaultExt = ".xlsx";
                saveFileDialog.Filter = "Excelファイル|*.xlsx";
                saveFileDialog.FilterIndex = 1;
                saveFileDialog.Title = "保存するファイル名を入力してください。";
                saveFileDialog.ValidateNames = true;
                // ShowDialog returns a nullable bool, and only true leads to a save.
                if (saveFileDialog.ShowDialog() == true) {
                    string path = saveFileDialog.FileName;
                    try {
                        wb.SaveAs(path);
                        Message.Show("ファイルに保存しました。", MessageType.Information);
                    }
                    catch (Exception ex) {
                        // A failed save shows the exception message in place of the completion
                        // message.
                        MessageBox.Show(ex.Message);
                    }
                }
            }
        }
        #endregion

        #region Utility

        /// <summary>
        /// Returns true when c is one of the class numbers in cls; a null c never matches. For
        /// example, with cls = {1, 3}, c = 3 gives true and c = 2 gives false. For a non-null c,
        /// cls must already have been filled by CopyExcel.
        /// </summary>
        private bool JudgeClass(int? c) {
            if (!c.HasValue)return false;
            bool flg = false;
            for (int i = 0; i < cls.Count; i++) {
                // Setting i to cls.Count ends the loop after the first match.
                if (c == cls[i]) { flg = true; i = cls.Count; }
            }
            return flg;
        }

        /// <summary>
        /// Maps a subject code to its display name: code 0 gives an empty string, 1 to 5 give the
        /// listed names, and any other code gives an empty string as well.
        /// </summary>
        private string ChangeSubjectName(int n) {
            string _str = string.Empty;

            string[] subjectString = new string[] {
                "",
                "国語",
                "社会",
                "算数",
                "理科",
                "英語"
            };

            // The bounds check stops out-of-range codes from throwing; for example, n = 7 or n =
            // -1 returns empty, and n = 2 returns 社会.
            if (-1 < n && n < subjectString.Length)
                _str = subjectString[n];

            return _str;
        }
    #endregion
    }
}
