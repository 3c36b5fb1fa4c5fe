/*
 * Per-semester counterpart of the TASSEI unit grid. On load it fills the grade, subject and
 * material boxes and binds the grid to the SEMESTER rows from the parent ParaprintSettingBase. The
 * button hands control back to the parent to show the unit view, and Refresh redraws the grid
 * after the rows change.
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
    /// ParaprintSettingGakusyuuEachSemesterAndYear.xaml の相互作用ロジック
    /// </summary>
    public partial class ParaprintSettingGakusyuuEachSemesterAndYear : UserControl, ParaprintSettingBase.IRefresh
    {
        private ParaprintSettingBase _parent = null;
        ObservableCollection<BPrintSetting> SettingData;
        public ParaprintSettingGakusyuuEachSemesterAndYear(ParaprintSettingBase parent)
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

            // Loaded runs each time the control enters the visual tree, so every visit shows the
            // collection GetData returns at that moment.
            SettingData = _parent.GetData(VIEW_TYPE.SEMESTER);
            this.dataGrid.ItemsSource = SettingData;
        }

        private void btnChangeContent_Click(object sender, RoutedEventArgs e)
        {
            _parent?.ChangeView(TYPE.TASSEI, VIEW_TYPE.UNIT);
        }

        public void Refresh()
        {
            this.Dispatcher.Invoke(() => {
                this.dataGrid.Items.Refresh();
            });

        }

        private void PerspectiveGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
           // CellEditEnding is raised for cancelled edits as well as committed ones, so any ended
           // cell edit flags the parent as changed.
           this._parent.SetEditted();
        }
    }
}
