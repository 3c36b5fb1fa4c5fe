/*
 * A grid page for the viewpoint weights from the parent settings control. It fills in the grade
 * and subject on load. Refresh binds the grid to the collection the parent currently returns.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// ComprehensiveEvaluationSettingViewWeighting.xaml の相互作用ロジック（観点の重みづけ）
    /// </summary>
    public partial class ComprehensiveEvaluationSettingViewWeighting : UserControl, ComprehensiveEvaluationSettingBase.IRefresh
    {
        private ComprehensiveEvaluationSettingBase _parent;

        public ComprehensiveEvaluationSettingViewWeighting(ComprehensiveEvaluationSettingBase parent)
        {
            InitializeComponent();
            _parent = parent;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var (grade, subject) = _parent.GetGradeAndSubject();
            txtGrade.Text = grade;
            txtSubject.Text = subject;
            Refresh();
        }

        public void Refresh()
        {
            // The parent calls this through IRefresh, so the grid follows the parent's data after
            // each reload.
            dataGrid.ItemsSource = _parent.GetDataPerspectWeight();
            dataGrid.Items.Refresh();
        }
    }
}
