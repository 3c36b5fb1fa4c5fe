/*
 * A user control that stores the parent settings view passed to its constructor; its Loaded
 * handler and Refresh leave the control as its markup defines it.
 */
using Lorrelix.Model;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// ComprehensiveEvaluationSettingIndependent1.xaml の相互作用ロジック
    /// </summary>
    public partial class ComprehensiveEvaluationSettingIndependent1 : UserControl, ComprehensiveEvaluationSettingIndependentBase.IRefresh
    {
        ComprehensiveEvaluationSettingIndependentBase _parent;
        public ComprehensiveEvaluationSettingIndependent1(ComprehensiveEvaluationSettingIndependentBase parent)
        {
            InitializeComponent();
            _parent = parent;
        }
        /// <summary>
        /// Refresh fulfils the parent's IRefresh contract; here it changes nothing.
        /// </summary>
        public void Refresh()
        {
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
