/*
 * Editable two-list roster that splits students by Gender 1 and 2, like the read-only version. It
 * also records in HadFocus which list focus last left. GetSelectedRowindex uses that record to
 * report which list was used, its selected row and student, and the counts of both lists. The
 * four-argument Init rebuilds both lists and then reselects a row in the chosen list.
 */
using Lorrelix.DBIO;
using SQliteDatabase;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// ClassRosterByGenderEdit.xaml の相互作用ロジック
    /// </summary>
    public partial class ClassRosterByGenderEdit : UserControl
    {
        private ClassRosterBase _parent;
        private ObservableCollection<StudentInfo> StudentMale;
        private ObservableCollection<StudentInfo> StudentFemale;
        private Dictionary<string, object> _DataContext = new Dictionary<string, object>();
        /// <summary>
        /// Set to 0 until a list loses focus, then to 1 for the male list or 2 for the female list;
        /// GetSelectedRowindex treats any value other than 1 as the female list.
        /// </summary>
        private int HadFocus;

        public ClassRosterByGenderEdit(ClassRosterBase parent)
        {
            InitializeComponent();

            _parent = parent;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Init(_parent.Grade, _parent.Clss);
        }

        public void Init(int grade, int clss)
        {
            if(StudentMale != null) StudentMale.Clear();
            if(StudentFemale != null) StudentFemale.Clear();

            var studentInfos = _parent.GetStudentInfo()[_parent.GetClassIndex()];

            StudentMale = new ObservableCollection<StudentInfo>(studentInfos.Where(s => s.Gender == 1).OrderBy(s => s.No));
            ListViewMale.ItemsSource = StudentMale;

            StudentFemale = new ObservableCollection<StudentInfo>(studentInfos.Where(s => s.Gender == 2).OrderBy(s => s.No));
            ListViewFemale.ItemsSource = StudentFemale;

            // Redraws both lists right after their ItemsSource is replaced; no data is re-read.
            Refresh();

            txtGrade.Text = String.Format("{0}年", grade);
            string sub = _parent.GetClassName(clss);
            txtSubject.Text = String.Format("{0}組", sub);
        }

        public void Init(int grade, int clss, int gender, int selectedRow)
        {
            Init(grade, clss);

            // Any gender value other than 1, including 0, selects in the female list.
            if (gender == 1)
                ListViewMale.SelectedIndex = selectedRow;
            else
                ListViewFemale.SelectedIndex = selectedRow;
        }

        /// <summary>
        /// Returns (list code, row index, male count, female count, selected student). For example,
        /// if row 2 of the male list was selected and focus then moved to another control, the
        /// result is (1, 2, male count, female count, that student); with no selection the index is
        /// -1 and the student null.
        /// </summary>
        public (int, int, int, int, StudentInfo) GetSelectedRowindex()
        {
            Log.Debug(this.GetType().Name, "Male: " + ListViewMale.SelectedIndex);
            Log.Debug(this.GetType().Name, "Female: " + ListViewFemale.SelectedIndex);

            if (HadFocus == 1)
            {
                return (HadFocus, ListViewMale.SelectedIndex, StudentMale.Count, StudentFemale.Count, (StudentInfo)ListViewMale.SelectedItem);
            }
            else
            {
                return (HadFocus, ListViewFemale.SelectedIndex, StudentMale.Count, StudentFemale.Count, (StudentInfo)ListViewFemale.SelectedItem);
            }
        }

        public void Refresh()
        {
            ListViewMale.Items.Refresh();
            ListViewFemale.Items.Refresh();
        }

        /// <summary>
        /// LostFocus fires when focus leaves a list, for example for a control outside it, so
        /// HadFocus names the list that was used last.
        /// </summary>
        private void ListViewMale_LostFocus(object sender, RoutedEventArgs e)
        {
            Log.Debug(this.GetType().Name, "Male: " + "LostFocus");
            HadFocus = 1;
        }

        private void ListViewFemale_LostFocus(object sender, RoutedEventArgs e)
        {
            Log.Debug(this.GetType().Name, "Female: " + "LostFocus");
            HadFocus = 2;
        }
    }
}
