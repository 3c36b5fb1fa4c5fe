/*
 * Lists the students of one grade and class in a grid with check boxes and returns the ticked
 * ones. On load it reads the grade's class settings to choose the sort order. It then drops
 * students with no name, pre-ticks those whose IDs were passed in, and binds the resulting
 * StudentModel list. The confirm button enforces the single-selection rule and requires at least
 * one tick before it sets Result and closes; cancel sets Result to an empty list. Result stays
 * null if the window closes any other way.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using SQliteDatabase;
using Lorrelix.DBIO;
using static Lorrelix.DBIO.ClassSettingInfo;


namespace Lorrelix.Dialog
{
    /// <summary>
    /// StudentDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class StudentDialog : Window
    {
        public List<StudentModel> Result { get; private set; }
        private StudentSelectType _studentSelectType;

        public List<StudentModel> _listStudent = new List<StudentModel>();
        private int? _Class = 1;
        private int? _Grade = 1;
        private List<int?> _selectedStudentIDs;

        /// <summary>
        /// A null button name keeps the caption from the XAML. selectedStudentIDs must not be null,
        /// because Window_Loaded iterates it.
        /// </summary>
        public StudentDialog(StudentSelectType studentSelectType ,int? Class, int? Grade, List<int?> selectedStudentIDs,string OKButtonName,string CancelButtonName)
        {
            InitializeComponent();
            this._studentSelectType = studentSelectType;
            this._Class = Class;
            this._Grade = Grade;
            this._selectedStudentIDs = selectedStudentIDs;
            if (OKButtonName != null)
            {
                this.btnSetting.Content = OKButtonName;
            }
            if (CancelButtonName != null)
            {
                this.btnCancel.Content = CancelButtonName;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Resets any application-wide cursor override, such as a wait cursor set before the
            // dialog opened.
            Mouse.OverrideCursor = null;

            List<ClassSetting> classSettings = AppMainManeger.GetInstance().GetList<ClassSetting>(new ClassSetting { Grade = this._Grade });
            // With no class setting for the grade, the window closes during loading and Result
            // stays null.
            if (classSettings.Count() < 1)
            {
                Message.Show("生徒一覧取得失敗しました。", MessageType.Information);
                this.Close();
                return;
            }

            // Only the first class setting's Type is used. UNITY sorts by number alone; any other
            // type sorts by gender code and then by number. For example, (Gender 2, No 1) and
            // (Gender 1, No 5) list the No 5 student first.
            int? type = classSettings.FirstOrDefault().Type;
            IOrderedEnumerable<Student> ordered = null;
            List<Student> classStudents = AppMainManeger.GetInstance().GetList<Student>(new Student{ Grade = this._Grade,Class = this._Class});
            if (type == ROSTER_TYPE.UNITY)//一人一人書く順番
            {
                ordered = classStudents.OrderBy(s => s.No);
            }
            else
            {
                ordered = classStudents.OrderBy(s => s.Gender).ThenBy(s => s.No);
            }

            // Clearing first keeps a repeated load from duplicating rows.
            _listStudent.Clear();
            foreach (Student item in ordered)
            {
                // Rows whose name is empty or still the roster's input placeholder are not shown.
                if (item.Name == "" || item.Name == View.ClassRosterBase.MSG_INPUT_PLACEHOLDER)//名前未設定は非表示
                {
                    continue;
                }

                bool isChecked = false;
                // A linear scan for each student; duplicate IDs in the list only set the same flag
                // again.
                foreach (int? checkedId in this._selectedStudentIDs)
                {
                    if (item.StudentId == checkedId)
                    {
                        isChecked = true;
                    }
                }

                // Gender code 0 shows "-", 1 shows "男" and any other value "女". No is
                // right-aligned to width 2, so 3 becomes " 3" and 12 stays "12".
                _listStudent.Add(new StudentModel()
                {
                    Gender = (item.Gender == 0) ? "-" : (item.Gender == 1) ? "男" : "女",
                    IsChecked = isChecked,
                    No = String.Format("{0,2}", item.No),
                    Name = item.Name,
                    StudentId = item.StudentId
                });
            }

            this.dataGrid.ItemsSource = _listStudent;
            return;
        }

        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            int checkedCount = CountCheckedStudent();
            // In SingleRowSelect mode more than one tick is rejected; zero ticks fall through to
            // the empty check below. After either message the window stays open.
            if (this._studentSelectType == StudentSelectType.SingleRowSelect && checkedCount > 1)
            {
                Message.Show("1つの生徒だけ選択してください。", MessageType.Information);
                return;
            }

            List<StudentModel> listCheckedStudent = GetCheckedStudent();
            if (listCheckedStudent.Count <= 0)
            {
                Message.Show("生徒が選択されていません。", MessageType.Information);
                return;
            }
            // Result holds the same StudentModel objects that the grid shows.
            this.Result = listCheckedStudent;
            this.Close();

            return;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Result = new List<StudentModel>();
            this.Close();
        }

        /// <summary>
        /// IsChecked is nullable, so == true counts only true and not null or false.
        /// </summary>
        private int CountCheckedStudent()
        {
            int count = 0;
            foreach (var student in _listStudent)
            {
                if (student.IsChecked == true)
                {
                    count++;
                }
            }

            return count;
        }

        private List<StudentModel> GetCheckedStudent()
        {
            List<StudentModel> checkedStudent = new List<StudentModel>();
            foreach (var student in _listStudent)
            {
                if (student.IsChecked == true)
                {
                    checkedStudent.Add(student);
                }
            }

            return checkedStudent;
        }

        private void btnCheckAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (var student in this._listStudent)
            {
                student.IsChecked = true;
            }
            
            // StudentModel raises no change notifications, so the grid is unbound and rebound to
            // make it show the new check states.
            this.dataGrid.ItemsSource = null;
            this.dataGrid.ItemsSource = this._listStudent;
        }

        private void btnClearAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (var student in this._listStudent)
            {
                student.IsChecked = false;
            }

            this.dataGrid.ItemsSource = null;
            this.dataGrid.ItemsSource = this._listStudent;
        }
    }

    /// <summary>
    /// Plain grid row with ordinary properties; edits made in code reach the grid only through the
    /// rebinding in the bulk buttons.
    /// </summary>
    public class StudentModel
    {
        public bool? IsChecked { get; set; } = false;
        public string No { get; set; } = "";
        public string Gender { get; set; } = "";
        public string Name { get; set; } = "";
        public int? StudentId { get; set; } = 0;
    }
}
