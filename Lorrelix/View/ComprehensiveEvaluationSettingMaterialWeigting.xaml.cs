/*
 * A grid page for the evaluation material weights held by the parent settings control. On load it
 * shows the parent's grade and subject and calls Refresh. The parent can also call Refresh through
 * IRefresh to rebind the grid.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// ComprehensiveEvaluationSettingMaterialWeigting.xaml の相互作用ロジック（評価材の重みづけ）
    /// </summary>
    public partial class ComprehensiveEvaluationSettingMaterialWeigting : UserControl, ComprehensiveEvaluationSettingBase.IRefresh
    {
        private ComprehensiveEvaluationSettingBase _parent;

        public ComprehensiveEvaluationSettingMaterialWeigting(ComprehensiveEvaluationSettingBase parent)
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
            // 親のコレクションは読み込みの度に中身が入れ替わるので、その都度つなぎ直す
            dataGrid.ItemsSource = _parent.GetDataMaterialWeight();
            // Items.Refresh redraws the rows even when the same collection instance is assigned
            // again.
            dataGrid.Items.Refresh();
        }
    }
}
