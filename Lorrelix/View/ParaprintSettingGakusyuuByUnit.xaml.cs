/*
 * Fills the grade, subject and material boxes and binds the grid to the TASSEI per-unit
 * BPrintSetting rows, taking both from the parent ParaprintSettingBase when the control loads.
 * Finished cell edits mark the parent as edited, and the button switches the parent to the
 * semester view of the same type.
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
    /// ParaprintSettingGakusyuuByUnit.xaml の相互作用ロジック
    /// </summary>
    public partial class ParaprintSettingGakusyuuByUnit : UserControl, ParaprintSettingBase.IRefresh
    {
        private ParaprintSettingBase _parent = null;
        ObservableCollection<BPrintSetting> SettingData;
        public ParaprintSettingGakusyuuByUnit(ParaprintSettingBase parent)
        {
            InitializeComponent();
            this._parent = parent;
        }

        private void btnChangeContent_Click(object sender, RoutedEventArgs e)
        {
            // The null-conditional call leaves the button without effect when no parent was given.
            _parent?.ChangeView(TYPE.TASSEI, VIEW_TYPE.SEMESTER);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (string grade, string subject, string material) = _parent.GetGradeAndSubject();

            this.txtGrade.Text = grade;
            this.txtSubject.Text = subject;
            this.txtMaterial.Text = material;

            // The grid is bound to the collection GetData returns, so cell edits write into its
            // BPrintSetting items.
            SettingData = _parent.GetData(VIEW_TYPE.UNIT);
            this.dataGrid.ItemsSource = SettingData;
        }

        public void Refresh()
        {
            // Invoke runs the redraw synchronously on this control's UI thread, so callers on
            // other threads can use Refresh.
            this.Dispatcher.Invoke(() => {
                this.dataGrid.Items.Refresh();
            });
          
        }

        private void dataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            this._parent.SetEditted();
        }
    }
}
