/*
 * Code-behind for the cell control the grid's template column creates for each row; it only loads
 * its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View.SubT2.MaterialList
{
    /// <summary>
    /// MaterialListViewCell.xaml の相互作用ロジック
    /// </summary>
    public partial class MaterialListViewCell : UserControl
    {
        public MaterialListViewCell()
        {
            InitializeComponent();
        }
    }
}
