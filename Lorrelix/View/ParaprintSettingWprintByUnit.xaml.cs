/*
 * Shows the WP per-unit settings grid with the current grade, subject and material above it, all
 * read from the parent ParaprintSettingBase on load. The button switches the parent to the WP
 * semester view, and a text-input filter lets semester cells accept only the digits 1 to 3.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using static Lorrelix.Common.Materials;
using Lorrelix.DBIO.BPrint;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Lorrelix.Model;
using System.Windows.Input;
using System.Text.RegularExpressions;
using static Lorrelix.View.ParaprintSettingBase;

namespace Lorrelix.View
{
    /// <summary>
    /// ParaprintSettingWprintByUnit.xaml の相互作用ロジック
    /// </summary>
    public partial class ParaprintSettingWprintByUnit : UserControl, ParaprintSettingBase.IRefresh
    {
        private ParaprintSettingBase _parent = null;
        ObservableCollection<BPrintSetting> SettingData;
        public ParaprintSettingWprintByUnit(ParaprintSettingBase parent)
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
            SettingData = _parent.GetData(VIEW_TYPE.UNIT);
            this.dataGrid.ItemsSource = SettingData;
        }

        private void btnChangeContent_Click(object sender, RoutedEventArgs e)
        {
            _parent?.ChangeView(TYPE.WP, VIEW_TYPE.SEMESTER);
        }

        public void Refresh()
        {
            // Dispatcher.Invoke keeps the redraw on the UI thread even when Refresh is called from
            // elsewhere.
            this.Dispatcher.Invoke(() => {
                this.dataGrid.Items.Refresh();
            });

        }

        internal void SemesterPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any character outside 1 to 3, and setting Handled drops that
            // input: typing "2" passes, while "4" or "a" is discarded.
            var regex = new Regex("[^1-3]");
            e.Handled = regex.IsMatch(e.Text);
        }

    }
}
