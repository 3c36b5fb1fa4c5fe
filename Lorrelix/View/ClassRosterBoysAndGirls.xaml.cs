/*
 * Shows one class's roster as a single list of all students sorted by No, under grade and class
 * headers, with every value taken from the parent ClassRosterBase. Init runs on Loaded, and
 * Refresh redraws the list's items without reading the data again.
 */
using Lorrelix.DBIO;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// ClassRosterBoysAndGirls.xaml の相互作用ロジック
    /// </summary>
    public partial class ClassRosterBoysAndGirls : UserControl, ClassRosterBase.IRefresh
    {
        private ClassRosterBase _parent;

        public ClassRosterBoysAndGirls(ClassRosterBase parent)
        {
            InitializeComponent();

            _parent = parent;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Init(_parent.Grade, _parent.Clss);
        }

        /// <summary>
        /// grade and clss only feed the header text; which students appear is decided by the
        /// parent's GetClassIndex, not by clss.
        /// </summary>
        public void Init(int grade, int clss)
        {
            var studnetInfos = _parent.GetStudentInfo()[_parent.GetClassIndex()];
            DataContext = studnetInfos.OrderBy(s => s.No);

            txtGrade.Text = String.Format("{0}年", grade);

            string sub = _parent.GetClassName(clss);
            txtSubject.Text = String.Format("{0}組", sub);
        }

        /// <summary>
        /// Redraws the existing items only, so students added or removed in the parent's lists show
        /// up only after Init runs again.
        /// </summary>
        public void Refresh()
        {
            ListView.Items.Refresh();
        }
    }
}
