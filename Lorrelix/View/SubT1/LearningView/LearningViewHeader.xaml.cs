/*
 * Code-behind for a user control whose content is defined in XAML; it only loads that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View.SubT1.LearningView {
    /// <summary>
    /// LearningViewHeader.xaml の相互作用ロジック
    /// </summary>
    public partial class LearningViewHeader : UserControl {
        public LearningViewHeader() {
            InitializeComponent();
        }
    }
}
