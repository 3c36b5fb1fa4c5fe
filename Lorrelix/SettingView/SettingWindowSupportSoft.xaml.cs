using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Lorrelix.Model;

namespace Lorrelix.SettingView
{
    /// <summary>
    /// SettingWindowSupportSoft.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingWindowSupportSoft : UserControl
    {
        InitialSettingWindow _parent;
        InitSetupModel Model;

        /// <summary>
        /// Display names for the school-administration combo; index i pairs with
        /// _schoolAffairsNumbers[i], so both arrays must keep the same length and order.
        /// </summary>
        readonly string[] _schoolAffairsNames = new string[]{ "設定しない", "スズキ教育ソフト／スズキ校務シリーズ", "EDUCOM／マネージャーC4th", "その他1" };
        /// <summary>
        /// Codes are not in index order ("3" before "2"); the item's Number is what gets stored,
        /// as the settings screen and the overall-judgement output read it.
        /// </summary>
        readonly string[] _schoolAffairsNumbers = new string[]{ "0", "1", "3", "2" };
        List<SchoolAffairsItem> _listSchoolAffairsItem;
        public SettingWindowSupportSoft(InitialSettingWindow parent, ref InitSetupModel initSetupModel)
        {
            _parent = parent;
            Model = initSetupModel;
            InitializeComponent();
        }

        private void btnForward_Click(object sender, RoutedEventArgs e)
        {
            // Stores the item's Number (code), not the combo index. Loaded and IsVisibleChanged
            // restore by this code.
            Model.SupportSoftNumber = int.Parse((string)cmbSchoolaffairs.SelectedValue);
            // Throws if nothing is selected; Loaded always sets a code, but a stored value
            // outside the codes leaves SelectedItem null.
            Model.SupportSoftName = ((SchoolAffairsItem)cmbSchoolaffairs.SelectedItem).Name;
            _parent.TransitPrev(this.GetType().Name);
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            Model.SupportSoftNumber = int.Parse((string)cmbSchoolaffairs.SelectedValue);
            Model.SupportSoftName = ((SchoolAffairsItem)cmbSchoolaffairs.SelectedItem).Name;
            _parent.TransitNext(this.GetType().Name);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            MakeScoolAffairsCombobox();
        }

        private void MakeScoolAffairsCombobox()
        {
            _listSchoolAffairsItem = new List<SchoolAffairsItem>();
            for (int i = 0; i < _schoolAffairsNames.Length; i++)
            {
                SchoolAffairsItem item;
                item = new SchoolAffairsItem()
                {
                    Name = _schoolAffairsNames[i],
                    Number = _schoolAffairsNumbers[i]
                };
                _listSchoolAffairsItem.Add(item);
            }

            this.cmbSchoolaffairs.ItemsSource = _listSchoolAffairsItem;
            this.cmbSchoolaffairs.SelectedValuePath = "Number";
            this.cmbSchoolaffairs.DisplayMemberPath = "Name";

            // A null SupportSoftNumber falls back to 0, the first entry.
            this.cmbSchoolaffairs.SelectedValue = Model.SupportSoftNumber.GetValueOrDefault().ToString();
        }

        public class SchoolAffairsItem
        {
            public string Number { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Re-syncs the combo when the page is shown again, since the model may have changed while
        /// hidden; skipped before Loaded because the combo has no items yet.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue && this.IsLoaded)
            {
                this.cmbSchoolaffairs.SelectedValue = Model.SupportSoftNumber.GetValueOrDefault().ToString();
            }
        }
    }
}
