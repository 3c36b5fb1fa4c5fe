/*
 * Code-behind for the header control used in the grid's template column; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View.SubT2.MaterialList
{
    /// <summary>
    /// MaterialListViewHeader.xaml の相互作用ロジック
    /// </summary>
    public partial class MaterialListViewHeader : UserControl
    {
        public MaterialListViewHeader()
        {
            InitializeComponent();
        }
    }
}
