using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lorrelix.Common;
using Lorrelix.Dialog;
using Lorrelix.Model;
using Lorrelix.View.SubT1;
using SQliteDatabase;

namespace Lorrelix.View
{
    /// <summary>
    /// 小問入力（手入力）
    /// </summary>
    public partial class SubquestionInputHand : UserControl
    {
        /// <summary>
        /// A blank class list, or exactly this name, selects every class of the grade.
        /// </summary>
        private const string CST_ALL_CLASSNAME = "全組";
        /// <summary>
        /// Question columns are named with this prefix plus the attribute number, for example
        /// "Q12". Only columns whose name starts with it are editable, so no fixed column name may
        /// start with "Q".
        /// </summary>
        private const string CST_COL_QUESTION = "Q";

        private readonly SubquestionInputBase _parent;

        /// <summary>表示中の小問データ（1行1生徒、設問は列名Q+属性番号）</summary>
        private DataTable _table;

        /// <summary>表示中の問題属性</summary>
        private List<QuestionAttrInfo> _attrs = new List<QuestionAttrInfo>();

        public SubquestionInputHand(SubquestionInputBase parent)
        {
            InitializeComponent();
            _parent = parent;
        }

        /// <summary>
        /// 未保存の入力があるか
        /// </summary>
        public bool GetRequiredSaving()
        {
            // GetChanges returns null when no row has been added, changed or deleted since the
            // last AcceptChanges. Loading ends with AcceptChanges, so only user edits count here.
            return _table != null && _table.GetChanges() != null;
        }

        /// <summary>
        /// 表示行数
        /// </summary>
        public int GetHandInputDataRowCount()
        {
            return _table == null ? 0 : _table.Rows.Count;
        }

        /// <summary>
        /// 入力を取り消す（保存済みの内容を再表示する）
        /// </summary>
        public void CancelManualInputData()
        {
            // Every cell goes back to its value at the last AcceptChanges, which is the load or
            // the last successful save. Before the first load this does nothing.
            _table?.RejectChanges();
        }

        /// <summary>
        /// 選択中のプリント・クラスの小問データを表示する
        /// </summary>
        /// <param name="csvClassName">カンマ区切りのクラス名（全組可）</param>
        public void ReDisplayQuestionData(string csvClassName)
        {
            int grade = CurrentTargetModel.Instance.Grade;
            string printCode = _parent.SelectedPrintCode;
            // The attributes are sorted by number, so the question columns and the items built in
            // MakeInputData follow the same order.
            _attrs = DBOperation.GetQuestionAttrInfoButNoRectInfo(printCode).OrderBy(s => s.AttributeNo).ToList();
            txtPrintInfo.Text = _parent.ParameterSubquestionInputH.GetPrintInfo(_parent.ParameterSubquestionInputH);

            var table = new DataTable();
            table.Columns.Add("Class").Caption = "組";
            table.Columns.Add("No", typeof(int)).Caption = "番号";
            table.Columns.Add("Gender").Caption = "性別";
            table.Columns.Add("Name").Caption = "氏名";
            // ClassNo, GenderNo and StudentId get no caption. An unset Caption returns the column
            // name, and that is how the grid handler hides these columns.
            table.Columns.Add("ClassNo", typeof(int));
            table.Columns.Add("GenderNo", typeof(int));
            table.Columns.Add("StudentId", typeof(int));
            foreach (var attr in _attrs)
            {
                // The caption joins the non-empty large, middle and small labels with "-", then
                // puts the view and score on a second line. Labels "1", "" and "3" give "1-3".
                table.Columns.Add(CST_COL_QUESTION + attr.AttributeNo).Caption =
                    string.Join("-", new[] { attr.LargeQuestion, attr.MiddleQuestion, attr.SmallQuestion }.Where(s => !string.IsNullOrEmpty(s)))
                    + "\n" + attr.View + " " + attr.Score;
            }

            var saved = AppMainManeger.GetInstance().GetList<PrintQuestionData>(new PrintQuestionData { PrintCode = printCode });
            foreach (var className in GetClassNames(grade, csvClassName))
            {
                int classNo = DBOperation.GetClassNoFromClassName(grade, className);
                foreach (var student in DBOperation.GetStudentList(grade, classNo, true))
                {
                    DataRow row = table.NewRow();
                    row["Class"] = className;
                    row["No"] = student.No;
                    // Only genders 1 and 2 get a label. Any other value shows blank, while
                    // GenderNo keeps the raw value.
                    row["Gender"] = student.Gender == 1 ? "男" : student.Gender == 2 ? "女" : "";
                    row["Name"] = student.Name;
                    row["ClassNo"] = classNo;
                    row["GenderNo"] = student.Gender;
                    row["StudentId"] = student.StudentId;
                    // Records are taken in id order, and a cell is filled only while it is still
                    // null, so with duplicates the first record for an attribute wins. Records
                    // whose attribute has no column are skipped.
                    foreach (var data in saved.Where(s => s.StudentId == student.StudentId).OrderBy(s => s.PrintQuestionDataId))
                    {
                        string column = CST_COL_QUESTION + data.AttributeNo;
                        if (table.Columns.Contains(column) && row.IsNull(column))
                        {
                            // The judgment is shown when present, and otherwise the partial score
                            // as text.
                            row[column] = string.IsNullOrEmpty(data.Judgment) ? data.PartScore?.ToString() : data.Judgment;
                        }
                    }
                    table.Rows.Add(row);
                }
            }
            // Marking the loaded rows unchanged keeps them from counting as unsaved input.
            table.AcceptChanges();
            _table = table;
            dgvQuestion.ItemsSource = _table.DefaultView;
        }

        /// <summary>
        /// 入力内容を保存し、観点別の得点を作り直す
        /// </summary>
        /// <param name="csvClassName">カンマ区切りのクラス名（全組可）</param>
        public void SaveData(string csvClassName)
        {
            if (_table == null)
            {
                return;
            }
            // An edit still open in the grid is committed first, so the value being typed is in
            // _table when it is read.
            dgvQuestion.CommitEdit(DataGridEditingUnit.Row, true);

            int grade = CurrentTargetModel.Instance.Grade;
            string printCode = _parent.SelectedPrintCode;
            string basicCode = GetBasicCode(printCode);
            var classSetting = DBOperation.GetClassSettingInfo(grade);
            // Nothing is saved unless both the class settings and a basic code were found.
            if (classSetting.Count <= 0 || basicCode == string.Empty)
            {
                Message.Show("クラス設定情報または基礎コードが取得できませんでした。\n小問データは保存されません。", MessageType.Information);
                return;
            }
            // The roster type of the first class setting is used for every class.
            int rosterType = classSetting[0].RosterType;

            AppMainManeger mdb = AppMainManeger.GetInstance();
            // All classes are saved in one transaction, so a failure in any class rolls back the
            // others too.
            mdb.BeginTransaction();
            try
            {
                foreach (var rows in _table.Rows.Cast<DataRow>().GroupBy(s => (int)s["ClassNo"]))
                {
                    var students = DBOperation.GetStudentList(grade, rows.Key, true);
                    var dic = MakeInputData(rows);
                    // The view data is made only when the question data has saved. A false result
                    // from either call becomes an exception, so the catch block rolls back.
                    if (!_parent.SaveQuestionData(dic, printCode, grade, rows.Key, students, rosterType)
                        || !_parent.MakeViewDatasAndSaveThem(dic, basicCode, printCode, grade, rows.Key, students, rosterType))
                    {
                        throw new Exception("小問データの保存に失敗しました。");
                    }
                }
                mdb.CommitTransaction();
                // Changes are accepted only after the commit. After a failure the edits stay
                // pending, and GetRequiredSaving still reports them.
                _table.AcceptChanges();
                Message.Show("小問データを正常に保存しました。", MessageType.Information);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                mdb.RollbackTransaction();
                Message.Show(ex.Message, MessageType.Information);
            }
        }

        /// <summary>
        /// 1クラス分の入力を生徒ごとの小問データにする（空欄は対象外）
        /// </summary>
        private Dictionary<string, List<AutoReadingData>> MakeInputData(IEnumerable<DataRow> rows)
        {
            var dic = new Dictionary<string, List<AutoReadingData>>();
            foreach (var row in rows)
            {
                var list = new List<AutoReadingData>();
                foreach (var attr in _attrs)
                {
                    // A DBNull cell gives null here, so cells that were never filled are skipped
                    // along with blank ones.
                    string value = row[CST_COL_QUESTION + attr.AttributeNo] as string;
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        continue;
                    }
                    list.Add(new AutoReadingData
                    {
                        ClassName = (string)row["Class"],
                        AttributeNumber = attr.AttributeNo,
                        Kind = attr.View ?? string.Empty,
                        ReadingType = attr.Type ?? string.Empty,
                        Daimon = attr.LargeQuestion,
                        Cyuumon = attr.MiddleQuestion,
                        Syoumon = attr.SmallQuestion,
                        Result = value.Trim(),
                        Score = attr.Score,
                        Gender = (int)row["GenderNo"],
                        AttendenceNumber = (int)row["No"],
                    });
                }
                // Every pupil gets an entry keyed by the student id as text, even when its list is
                // empty.
                dic[row["StudentId"].ToString()] = list;
            }
            return dic;
        }

        /// <summary>
        /// プリントコードの基礎コード（選択中の教材を優先）
        /// </summary>
        private static string GetBasicCode(string printCode)
        {
            var units = AppDataManeger.GetInstance().GetList<BasicDataUnitInfo>()
                .Where(s => s.FrontPrintCode == printCode || s.BackPrintCode == printCode).Select(s => s.BasicDataCode).ToList();
            var current = new[] { CurrentTargetModel.Instance.BasicDataCode, CurrentTargetModel.Instance.BasicDataCode2 };
            // A code that matches one of the two current basic codes wins; otherwise the first
            // match is used. With no match the result is empty, which SaveData refuses.
            return units.FirstOrDefault(s => current.Contains(s)) ?? units.FirstOrDefault() ?? string.Empty;
        }

        private static IEnumerable<string> GetClassNames(int grade, string csvClassName)
        {
            if (string.IsNullOrWhiteSpace(csvClassName) || csvClassName == CST_ALL_CLASSNAME)
            {
                return DBOperation.GetAllClassName(grade);
            }
            // Names are trimmed and empty parts are dropped, so " 1組, ,2組" gives "1組" and "2組".
            return csvClassName.Split(',').Select(s => s.Trim()).Where(s => s != string.Empty);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // 初回表示（オプションの初期化で選択された単元の全組）
            if (_table == null)
            {
                ReDisplayQuestionData(_parent.ParameterSubquestionInputH.TargetClass);
            }
        }

        private void dgvQuestion_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            var column = _table.Columns[e.PropertyName];
            if (column.Caption == column.ColumnName)
            {
                // 内部用の列は表示しない
                e.Cancel = true;
                return;
            }
            e.Column.Header = column.Caption;
            e.Column.IsReadOnly = !column.ColumnName.StartsWith(CST_COL_QUESTION);
        }

        private void dgvQuestion_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 横移動の指定時はEnterで右のセルへ移る（縦移動はDataGridの既定動作）
            if (e.Key == Key.Enter && _parent.GetGridFocusDirection() == ParmSubquestionInputH.CursorMovingKind.LateralMovement)
            {
                // The edit is committed before focus moves, so the typed value is kept.
                dgvQuestion.CommitEdit();
                (Keyboard.FocusedElement as UIElement)?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                // Marking the key handled stops the grid's own Enter handling, which would move
                // down.
                e.Handled = true;
            }
        }
    }
}
