/*
 * Lets the user pick one class, a unit and a student, and forwards those choices with four on/off
 * display flags to the parent report object, which builds the preview, prints and writes Excel
 * output. The constructor reads the grade, subject and one or two basic data codes from the
 * current target model, then Init fills the unit list once and the student list on every call.
 * IsLoading stops UpdateData while the combo boxes are being filled, so the selection events
 * raised during filling do not build previews. StudentIdList and ViewOrderToUnitOrder turn combo
 * indices back into a student ID and a unit order, so both must stay in step with the combo items.
 */
using FontAwesome.WPF;
using SQliteDatabase;
using Lorrelix.Dialog;
using Lorrelix.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Lorrelix.View
{
    /// <summary>
    /// OptPersonalReport.xaml の相互作用ロジック
    /// </summary>
    public partial class OptPersonalReport : UserControl
    {
        /// <summary>表示フラグ（印刷時ではない）</summary>
        PersonalReportViewFlags viewFlags = new PersonalReportViewFlags();

        /// <summary>親クラス</summary>
        private PersonalReportBase _parent;
        /// <summary>学年</summary>
        private int Grade;
        /// <summary>教科</summary>
        private int Subject;
        /// <summary>基本データコード</summary>
        private string[] BasicDataCodes;
        /// <summary>クラス</summary>
        private int SelectedClass;

        /// <summary>初期表示中であることを示すフラグ</summary>
        private bool IsLoading;

        /// <summary>単元一覧</summary>
        private Dictionary<int, int> ViewOrderToUnitOrder = new Dictionary<int, int>();
        /// <summary>生徒のID一覧</summary>
        private List<int> StudentIdList;
        /// <summary>単元リストのインデックス（教科を変えると再焼付け時にコンボボックスの
        /// 選択位置を保持するために使用する）</summary>
        private int SelectedUnitIndex;
        /// <summary>生徒一覧のインデックス（教科を変えると再焼付け時にコンボボックスの
        /// 選択位置を保持するために使用する）</summary>
        private int SelectedStudentIndex;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent"></param>
        public OptPersonalReport(PersonalReportBase parent)
        {
            Console.WriteLine("*** OptPersonalReport");
            // Set before InitializeComponent so that any selection events raised while the
            // controls are built reach UpdateData and return at once.
            IsLoading = true;
            InitializeComponent();
            _parent = parent;
            Grade = CurrentTargetModel.Instance.Grade;
            Subject = CurrentTargetModel.Instance.Subject;
            // The second basic data code is added only in this mode; Init reads units for the
            // first code only, and the whole array is passed to the parent on each update.
            if (CurrentTargetModel.Instance.WPKakunin)
            {
                BasicDataCodes = new string[] {
                    CurrentTargetModel.Instance.BasicDataCode,
                    CurrentTargetModel.Instance.BasicDataCode2
                };
            }
            else
            {
                BasicDataCodes = new string[] { CurrentTargetModel.Instance.BasicDataCode };
            }
            Init();
        }

        /// <summary>
        /// ユーザーコントロールロード
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("*** OptPersonalReport UserControl_Loaded");
        }

        /// <summary>
        /// ユーザーコントロールの表示後処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs only when the control becomes visible again after its first load. Init then
            // rebuilds the student list, and the saved indices are put back.
            if (this.IsLoaded && (bool)e.NewValue)
            {
                Init();
                // With IsLoading already false, each assignment raises a selection event. The unit
                // event finds the cleared student combo at index -1 and skips the preview, so the
                // student assignment that follows builds it once.
                cmbUnit.SelectedIndex = SelectedUnitIndex;
                cmbStudentNumber.SelectedIndex = SelectedStudentIndex;
            }
        }

        /// <summary>
        /// 初期表示を設定する。
        /// </summary>
        private void Init()
        {
            // Only the first call selects class 1. Later calls keep the class chosen through the
            // class dialog.
            if (IsLoading)
            {
                SelectedClass = 1;
                txtClass.Text = DBOperation.GetClassName(Grade, SelectedClass);
            }

            // Units come from the data manager and print settings from the main manager, both
            // filtered by the first basic data code only.
            List<BasicDataUnit> listSrcBasicDataUnit = AppDataManeger.GetInstance().GetList<BasicDataUnit>(
                new BasicDataUnit() { BasicDataCode = BasicDataCodes[0] });

            List<PrintSetting> listSrcPrintSetting = AppMainManeger.GetInstance().GetList<PrintSetting>(
                new PrintSetting() { BasicDataCode = BasicDataCodes[0] });

            // 2つのリストをJoinして単元リストを作成します。
            var keyValues = listSrcBasicDataUnit.Join(listSrcPrintSetting,
                bdu => bdu.UnitOrder,
                ps => ps.UnitOrderDefault,
                (bdu, ps) => new
                {
                    bdu.BasicDataCode,
                    bdu.UnitNumber,
                    bdu.UnitName,
                    ViewOrder = ps.UnitOrderDefault,
                    ps.UnitOrder,
                    ps.Semester,
                    bdu.RevisionYear
                })
                .OrderBy(s => s.ViewOrder);

            // The unit combo and the view-order map are filled only on the first call. Later calls
            // keep the existing items and mapping.
            if (IsLoading)
            {
                // 単元リスト作成
                foreach (var kv in keyValues)
                {
                    cmbUnit.Items.Add(kv.UnitNumber + ":" + kv.UnitName);
                    // Null orders are stored as -1. Dictionary.Add throws if two joined rows share
                    // the same view order.
                    ViewOrderToUnitOrder.Add(kv.ViewOrder ?? -1, kv.UnitOrder ?? -1);
                }

                // Raises SelectionChanged, but UpdateData returns at once because IsLoading is
                // still true.
                cmbUnit.SelectedIndex = 0;
            }

            //生徒リスト作成
            StudentIdList = new List<int>();
            // Clearing sets SelectedIndex to -1 and raises SelectionChanged. The handler keeps the
            // saved index, and UpdateData skips the -1 selection.
            cmbStudentNumber.Items.Clear();
            List<ClassSetting> classSettings = AppMainManeger.GetInstance().GetList<ClassSetting>(new ClassSetting { Grade = Grade });
            // With no class setting for the grade, the method returns before the IsLoading reset
            // at its end. UpdateData then keeps returning until a later class selection clears the
            // flag.
            if (classSettings.Count() < 1)
            {
                Dialog.Message.Show("クラス名簿を設定してください。", MessageType.Information);
                return;
            }
            else
            {
                string orderString;
                // The first class setting's Type sets the roster order: 0 sorts by number only,
                // and any other value sorts by gender and then by number.
                if (classSettings.FirstOrDefault().Type == 0)
                {
                    orderString = "No";
                }
                else
                {
                    orderString = "Gender, No";
                }

                List<Student> cmbList = AppMainManeger.GetInstance().GetList<Student>(
                    new Student() { Grade = Grade, Class = SelectedClass }, orderString);
                foreach (Student student in cmbList)
                {
                    // データが無い場合はリストに加えない
                    if (student.Name == "" || student.Name == ClassRosterBase.MSG_INPUT_PLACEHOLDER || student.Name == ClassRosterBase.MSG_INPUT_INIT_NAME)
                    {
                        continue;
                    }

                    // Gender 0 is shown without a suffix. Gender 1 gets "男" and any other value
                    // gets "女"; for example number 3, name A, gender 1 gives " 3:A(男)", with the
                    // number right-aligned to two characters.
                    if (student.Gender == 0) // 女子
                    {
                        cmbStudentNumber.Items.Add(string.Format("{0,2}:{1}", student.No, student.Name));
                    }
                    else                     // 男子
                    {
                        string strGender = student.Gender == 1 ? "男" : "女";
                        cmbStudentNumber.Items.Add(string.Format("{0,2}:{1}({2})", student.No, student.Name, strGender));
                    }
                    StudentIdList.Add((int)student.StudentId);
                }
                if (IsLoading)
                {
                    // Only the first load selects the first student. On a later visibility change,
                    // the caller restores the saved index.
                    cmbStudentNumber.SelectedIndex = 0;
                }
            }
            // From here on, selection changes build previews.
            IsLoading = false;
        }

        /// <summary>
        /// PrintOutWindowへ指示する帳票印刷メソッド
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // The finally block clears any wait cursor, even if PrintOut throws.
            try
            {
                // PrintOutWindowへ指示する
                _parent.PrintOut();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Excel出力メソッド
        /// </summary>
        private void btnExcelOutput_Click(object sender, RoutedEventArgs e)
        {
            // PrintOutWindowへ指示する
            _parent.ExcelOut();
        }

        /// <summary>
        /// クラス選択ボタンクリックイベントメソッド
        /// </summary>

        private void btnClassSelection_Click(object sender, RoutedEventArgs e)
        {
            // クラスが未選択の場合に表示される文字列
            string classStr = ClassDlg.CST_ALL_CLASS_STR;
            // The current class text is passed to the dialog as its preselection. A blank box
            // falls back to the all-class string.
            if (txtClass.Text.Trim() != string.Empty)
            {
                classStr = txtClass.Text;
            }

            // クラスダイアログ表示
            ClassResult classResult = ClassDlg.Show(Grade, ClassSelectType.Single, classStr);

            // クラスが選択されていない
            if (classResult.ListClassName == null || classResult.ListClassName.Count == 0)
            {
                // A cancelled or empty dialog leaves the class, the list and the preview
                // unchanged.
                return;
            }
            classStr = classResult.GetClassCSV();
            // 表示用クラス配列に値を設定する
            List<int> classNos = new List<int>();
            foreach (string className in classResult.ListClassName)
            {
                // Class names are converted to class numbers for the grade. Single selection mode
                // is used, and only the first number becomes SelectedClass.
                classNos.Add(DBOperation.GetClassNoFromClassName(Grade, className));
            }
            int[] classes = classNos.ToArray();

            // クラス表示用テキストボックスにクラスをカンマ区切りで書き込む
            txtClass.Text = classStr;

            // クラス表示用に値を保持
            SelectedClass = classes[0];

            // 生徒リスト取得
            IsLoading = true;

            //生徒リスト作成
            StudentIdList = new List<int>();
            // This rebuild repeats Init's student-list logic for the newly chosen class while
            // IsLoading is true, so its selection events do not build previews.
            cmbStudentNumber.Items.Clear();
            List<ClassSetting> classSettings = AppMainManeger.GetInstance().GetList<ClassSetting>(new ClassSetting { Grade = Grade });
            string orderString;
            // The first class setting is indexed directly with no count check, so at least one
            // setting must exist for the grade.
            if (classSettings[0].Type == 0)
            {
                orderString = "No";
            }
            else
            {
                orderString = "Gender, No";
            }

            List<Student> cmbList = AppMainManeger.GetInstance().GetList<Student>(
                new Student() { Grade = Grade, Class = SelectedClass }, orderString);
            foreach (Student student in cmbList)
            {
                // データが無い場合はリストに加えない
                if (student.Name == "" || student.Name == ClassRosterBase.MSG_INPUT_PLACEHOLDER || student.Name == ClassRosterBase.MSG_INPUT_INIT_NAME)
                {
                    continue;
                }

                if (student.Gender == 0) // 女子
                {
                    cmbStudentNumber.Items.Add(string.Format("{0,2}:{1}", student.No, student.Name));
                }
                else                     // 男子
                {
                    string strGender = student.Gender == 1 ? "男" : "女";
                    cmbStudentNumber.Items.Add(string.Format("{0,2}:{1}({2})", student.No, student.Name, strGender));
                }
                StudentIdList.Add((int)student.StudentId);
            }

            // Selecting the first student while still loading keeps this from building a preview.
            // The explicit UpdateData call below then builds exactly one.
            cmbStudentNumber.SelectedIndex = 0;

            // 初期表示終了
            IsLoading = false;

            UpdateData();
        }

        private void stpKakuninnPrint_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The icon and label are switched from the old flag value before the flag is inverted,
            // so they show the new state. The preview is then rebuilt with the changed flags.
            if (viewFlags.kakuninnPrintOnOff)
            {
                imageToggleKakuninnPrint.Icon = FontAwesomeIcon.ToggleOff;
                lblKakuninnPrintState.Content = "OFF";
            }
            else
            {
                imageToggleKakuninnPrint.Icon = FontAwesomeIcon.ToggleOn;
                lblKakuninnPrintState.Content = "ON";
            }
            viewFlags.kakuninnPrintOnOff = !viewFlags.kakuninnPrintOnOff;

            UpdateData();
        }
        private void stpNationalAverage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same toggle pattern for the national average flag, which starts OFF.
            if (viewFlags.nationalAverageOnOff)
            {
                imageToggleNationalAverage.Icon = FontAwesomeIcon.ToggleOff;
                lblNationalAverageState.Content = "OFF";
            }
            else
            {
                imageToggleNationalAverage.Icon = FontAwesomeIcon.ToggleOn;
                lblNationalAverageState.Content = "ON";
            }
            viewFlags.nationalAverageOnOff = !viewFlags.nationalAverageOnOff;

            UpdateData();
        }
        private void stpPrefectureAverage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same toggle pattern for the prefecture average flag, which starts OFF.
            if (viewFlags.prefectureAverageOnOff)
            {
                imageTogglePrefectureAverage.Icon = FontAwesomeIcon.ToggleOff;
                lblPrefectureAverageState.Content = "OFF";
            }
            else
            {
                imageTogglePrefectureAverage.Icon = FontAwesomeIcon.ToggleOn;
                lblPrefectureAverageState.Content = "ON";
            }
            viewFlags.prefectureAverageOnOff = !viewFlags.prefectureAverageOnOff;

            UpdateData();
        }
        private void stpClassName_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same toggle pattern for the class name flag, which starts ON.
            if (viewFlags.classNameOnOff)
            {
                imageToggleClassName.Icon = FontAwesomeIcon.ToggleOff;
                lblClassNameState.Content = "OFF";
            }
            else
            {
                imageToggleClassName.Icon = FontAwesomeIcon.ToggleOn;
                lblClassNameState.Content = "ON";
            }
            viewFlags.classNameOnOff = !viewFlags.classNameOnOff;

            UpdateData();
        }

        /// <summary>
        /// 単元コンボボックス変更時のイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmb = (ComboBox)sender;
            // Negative indices appear while a list is cleared. Ignoring them keeps the last real
            // selection for restoring when the control is shown again.
            if (cmb.SelectedIndex >= 0)
            {
                SelectedUnitIndex = cmb.SelectedIndex;
            }
            UpdateData();
        }

        /// <summary>
        /// 生徒コンボボックス変更時のイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbStudentNumber_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmb = (ComboBox)sender;
            // Same guard for the student list: clearing it in Init or in class selection must not
            // overwrite the saved student index.
            if (cmb.SelectedIndex >= 0)
            {
                SelectedStudentIndex = cmb.SelectedIndex;
            }
            UpdateData();
        }

        /// <summary>
        /// プレビューのデータを更新する
        /// </summary>
        public void UpdateData()
		{
            // Returns while the lists are being filled, so partial selections are never sent to
            // the parent.
            if (IsLoading)
            {
                return;
            }
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // The preview is skipped when no student is selected or when the roster had no
                // usable names.
                if (cmbStudentNumber.SelectedIndex != -1 && StudentIdList.Count > 0)
                {
                    int student_Id = StudentIdList[cmbStudentNumber.SelectedIndex];
                    // The unit index is turned into a view-order key by adding one. This assumes
                    // the sorted view orders run 1, 2, 3…; for example, index 0 reads key 1 and
                    // sends that unit's print-setting order.
                    int unitOrder = ViewOrderToUnitOrder[cmbUnit.SelectedIndex + 1];
                    _parent.UpdateData(student_Id, Subject, BasicDataCodes, unitOrder, viewFlags);
                }
            }
            finally
            {
                // Always clears the wait cursor, even if the parent update throws.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// 'num:name'形式の文字列から、numを取り出す。
        /// </summary>
        /// <param name="str"></param>
        /// <returns>番号（取り出せない場合は0）</returns>
        private int FindNo(string str)
        {
            // Scans to the first colon. If there is none, i ends at the string length and the
            // whole string is parsed.
            int i = 0;
            for (; i < str.Length; i++)
            {
                if (str[i] == ':')
                {
                    break;
                }
            }
            string substr = str.Substring(0, i);
            try
            {
                // int.Parse accepts the leading space of padded numbers, so " 3:A" gives 3. An
                // empty or non-numeric prefix such as ":A" fails to parse and returns 0.
                return int.Parse(substr);
            }
            catch
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// 学習の記録、計画の印刷で確認印を印刷するのかどうかのフラグ
    /// </summary>
    public class PersonalReportViewFlags
    {

        /// <summary>
        /// 確認印のON/OFFフラグ
        /// </summary>
        public bool kakuninnPrintOnOff { get; set; } = true;

        /// <summary>
        /// 全国平均ON/OFFフラグ
        /// </summary>
        public bool nationalAverageOnOff { get; set; }

        /// <summary>
        /// 都道府県平均ON/OFFフラグ
        /// </summary>
        public bool prefectureAverageOnOff { get; set; }

        /// <summary>
        /// 校外学年・クラスON/OFFフラグ
        /// </summary>
        public bool classNameOnOff { get; set; } = true;
    }
}
