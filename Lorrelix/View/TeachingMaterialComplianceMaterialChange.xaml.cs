/*
 * Asks the user to confirm before changing material: the reset button stays disabled until the
 * confirmation box is ticked, and a click on it hands over to the parent's ChangeMaterial.
 */
using Lorrelix.Model;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// TeachingMaterialComplianceMaterialChange.xaml の相互作用ロジック
    /// </summary>
    public partial class TeachingMaterialComplianceMaterialChange : UserControl
    {
        private TeachingMaterialComplianceBase _parent;

        public TeachingMaterialComplianceMaterialChange(TeachingMaterialComplianceBase parent)
        {
            InitializeComponent();
            _parent = parent;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Resetting on each load means the confirmation must be ticked again every time the
            // panel is shown.
            chkConfirmation.IsChecked = false;
            btnResetteing.IsEnabled = false;
        }

        private void chkConfirmation_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void btnResetteing_Click(object sender, RoutedEventArgs e)
        {
            _parent.ChangeMaterial();
        }

        private void chkConfirmation_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so only a true value enables the button; false or null
            // disables it.
            if (chkConfirmation.IsChecked == true)
            {
                btnResetteing.IsEnabled = true;
            }
            else
            {
                btnResetteing.IsEnabled = false;
            }
        }
    }
}
