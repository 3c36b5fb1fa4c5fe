/*
 * Editable single-list roster: the class's students are copied, sorted by No, into an
 * ObservableCollection so callers can ask for the selected row, the row count and the selected
 * student. After a reload, the selection can be put back by passing a row index to Init. The class
 * header name is read from the ClassName table through AppMainManeger, and the class number is
 * used when no row matches. Refresh rebuilds everything from the parent.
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
    /// ClassRosterBoysAndGirlsEdit.xaml の相互作用ロジック
    /// </summary>
    public partial class ClassRosterBoysAndGirlsEdit : UserControl, ClassRosterBase.IRefresh
    {
        private ClassRosterBase _parent;
        /// <summary>
        /// Holds the collection built by the latest Init and stays null until Init first runs, so
        /// GetSelectedRowindex needs Init to have run before it.
        /// </summary>
        private ObservableCollection<StudentInfo> StudentInfos;
        public ClassRosterBoysAndGirlsEdit(ClassRosterBase parent)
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
            var studentInfos = _parent.GetStudentInfo()[_parent.GetClassIndex()];
            StudentInfos = new ObservableCollection<StudentInfo>(studentInfos.OrderBy(s => s.No));

            DataContext = StudentInfos;

            txtGrade.Text = String.Format("{0}年", grade);

            List<ClassName> className = new List<ClassName>();
            ClassName c = new ClassName();
            c.Grade = grade;
            c.Class = clss;
            // The query filters on both Grade and Class; with no match, for example clss 3, the
            // header falls back to "3組".
            className = AppMainManeger.GetInstance().GetList<ClassName>(c);

            if (className.Count > 0)
                txtSubject.Text = String.Format("{0}組", className[0].Name);
            else
                txtSubject.Text = String.Format("{0}組", clss);

            ListView.Items.Refresh();
        }

        /// <summary>
        /// Rebuilds the list first and only then sets the selection, because the selection has to
        /// refer to the new collection; -1 leaves no row selected.
        /// </summary>
        public void Init(int grade, int clss, int selectedRow)
        {
            Init(grade, clss);

            ListView.SelectedIndex = selectedRow;
        }

        /// <summary>
        /// Returns the tuple (row index, row count, student); with nothing selected, the ListView
        /// gives index -1 and a null item, and the cast passes null through.
        /// </summary>
        public (int, int, StudentInfo) GetSelectedRowindex()
        {
            int selectedRow = ListView.SelectedIndex;
            StudentInfo Student = (StudentInfo)ListView.SelectedItem;
            int count = StudentInfos.Count;

            return (selectedRow, count, Student);
        }

        /// <summary>
        /// Unlike the read-only view, this re-reads the parent's data through Init and builds a new
        /// collection.
        /// </summary>
        public void Refresh()
        {
            Init(_parent.Grade, _parent.Clss);
        }
    }
}
