/*
 * Fills a combo box with a fixed list of implementation years and preselects the first one. Both
 * buttons write the chosen year into the model as an int, then ask the parent window to go back or
 * forward, passing this class's name.
 */
using Lorrelix.Model;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.SettingView
{
    /// <summary>
    /// SettingWindowYear.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingWindowYear : UserControl
    {
        /// <summary>
        /// Number goes through int.Parse into Model.Year, so it must remain a decimal string, for
        /// example "2023" becomes 2023. Name is only displayed.
        /// </summary>
        List<ImplementationYyearItem> YEAR_ITEMS = new List<ImplementationYyearItem>()
        {
            new ImplementationYyearItem(){ Name = "2023年度", Number = "2023" },
        };

        InitialSettingWindow _parent;
        InitSetupModel Model;

        public SettingWindowYear(InitialSettingWindow parent, ref InitSetupModel initSetupModel)
        {
            Model = initSetupModel;
            _parent = parent;
            InitializeComponent();

            // This must run after InitializeComponent, because cmbImplementationYyear exists only
            // from then on.
            MakeImplementationYyearCombobox();
        }

        private void MakeImplementationYyearCombobox()
        {
            this.cmbImplementationYyear.ItemsSource =  YEAR_ITEMS;
            this.cmbImplementationYyear.SelectedValuePath = "Number";
            this.cmbImplementationYyear.DisplayMemberPath = "Name";
            // Selecting index 0 gives the button handlers a non-null SelectedItem, provided
            // YEAR_ITEMS is not empty.
            this.cmbImplementationYyear.SelectedIndex = 0;
        }
        private void btnForward_Click(object sender, RoutedEventArgs e)
        {
            // The year is saved before going back as well, so the choice is kept whichever way the
            // user leaves.
            Model.Year = int.Parse(((ImplementationYyearItem)cmbImplementationYyear.SelectedItem).Number);
            _parent.TransitPrev(this.GetType().Name);
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            Model.Year = int.Parse(((ImplementationYyearItem)cmbImplementationYyear.SelectedItem).Number);
            _parent.TransitNext(this.GetType().Name);
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }


        /// <summary>
        /// SelectedValuePath and DisplayMemberPath refer to these properties by name, so renaming
        /// them breaks the combo box.
        /// </summary>
        public class ImplementationYyearItem
        {
            public string Number { get; set; }
            public string Name { get; set; }
        }
    }
}
