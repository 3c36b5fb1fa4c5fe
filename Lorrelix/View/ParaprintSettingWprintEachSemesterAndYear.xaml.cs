/*
 * Shows the WP per-semester settings grid, filling the grade, subject and material boxes and the
 * grid rows from the parent ParaprintSettingBase each time the control loads. The button asks the
 * parent for the WP unit view instead, and Refresh, required by IRefresh, redraws the rows from
 * their current values.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using static Lorrelix.Common.Materials;
using Lorrelix.DBIO.BPrint;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Lorrelix.Model;
using static Lorrelix.View.ParaprintSettingBase;

namespace Lorrelix.View
{
    /// <summary>
    /// ParaprintSettingWprintEachSemesterAndYear.xaml の相互作用ロジック
    /// </summary>
    public partial class ParaprintSettingWprintEachSemesterAndYear : UserControl, ParaprintSettingBase.IRefresh
    {
        private ParaprintSettingBase _parent = null;
        ObservableCollection<BPrintSetting> SettingData;


        public ParaprintSettingWprintEachSemesterAndYear(ParaprintSettingBase parent)
        {
            InitializeComponent();
            this._parent = parent;            
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (string grade, string subject, string material) = _parent.GetGradeAndSubject();

            this.txtGrade.Text = grade;
            this.txtSubject.Text = subject;
            this.txtMaterial.Text = material;

            SettingData = _parent.GetData(VIEW_TYPE.SEMESTER);
            this.dataGrid.ItemsSource = SettingData;
        }

        private void btnChangeContent_Click(object sender, RoutedEventArgs e)
        {
            // With a null parent the click has no effect.
            _parent?.ChangeView(TYPE.WP, VIEW_TYPE.UNIT);
        }

        public void Refresh()
        {
            // Items.Refresh rebuilds the grid's view of the collection; Invoke runs it on the UI
            // thread and returns only once it is done.
            this.Dispatcher.Invoke(() => {
                this.dataGrid.Items.Refresh();
            });
           
        }
    }
}
