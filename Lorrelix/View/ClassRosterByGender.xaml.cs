/*
 * Splits one class's students into two lists, Gender 1 and Gender 2, each sorted by No and bound
 * to its own ListView under grade and class headers. A student with any other Gender value appears
 * in neither list. Init runs on Loaded and rebuilds both lists from the parent's data; Refresh
 * only redraws them.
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
    /// ClassRosterByGender.xaml の相互作用ロジック
    /// </summary>
    public partial class ClassRosterByGender : UserControl
    {
        private ClassRosterBase _parent;
        private ObservableCollection<StudentInfo> StudentMale;
        private ObservableCollection<StudentInfo> StudentFemale;
        private Dictionary<string, object> _DataContext = new Dictionary<string, object>();

        public ClassRosterByGender(ClassRosterBase parent)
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
            // The collections are copies built by the ObservableCollection constructor, so
            // clearing the old ones leaves the parent's student lists untouched before they are
            // replaced.
            if(StudentMale != null) StudentMale.Clear();
            if(StudentFemale != null) StudentFemale.Clear();

            var studentInfos = _parent.GetStudentInfo()[_parent.GetClassIndex()];

            // For example, students No 5 (Gender 1), No 2 (Gender 2) and No 1 (Gender 1) give a
            // male list of 1, 5 and a female list of 2.
            StudentMale = new ObservableCollection<StudentInfo>(studentInfos.Where(s => s.Gender == 1).OrderBy(s => s.No));
            ListViewMale.ItemsSource = StudentMale;

            StudentFemale = new ObservableCollection<StudentInfo>(studentInfos.Where(s => s.Gender == 2).OrderBy(s => s.No));
            ListViewFemale.ItemsSource = StudentFemale;

            txtGrade.Text = String.Format("{0}年", grade);

            string sub = _parent.GetClassName(clss);
            txtSubject.Text = String.Format("{0}組", sub);
        }

        /// <summary>
        /// Redraws the current items without re-reading the parent, so membership changes need
        /// Init.
        /// </summary>
        public void Refresh()
        {
            ListViewMale.Items.Refresh();
            ListViewFemale.Items.Refresh();
        }
    }
}
