/*
 * Code-behind for the read-only score display control; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Lorrelix.View.SubT1.LearningView
{
    public partial class LearningScoreView : UserControl
    {
        public LearningScoreView()
        {
            InitializeComponent();
        }
    }
}
