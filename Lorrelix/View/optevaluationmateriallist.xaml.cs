/*
 * Option panel that collects a single class, a period and a counting basis (per unit or per term)
 * and forwards them to an EvaluationMaterialListBase, which does the reloading, printing and Excel
 * copying. Each selection handler stores its choice in a field and calls UpdateData, which hands
 * Class, the combo index and isUnit to the parent. The isLoading flag suppresses those calls while
 * the control is being built, so the parent is not asked to reload during construction. The four
 * toggle handlers only flip their own flag, icon and label.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using Lorrelix.Dialog;
using Lorrelix.Model;
using Microsoft.Win32;
using FenteRix;

namespace Lorrelix.View
{
    /// <summary>
    /// OptEvaluationMaterialList.xaml の相互作用ロジック
    /// </summary>
    public partial class OptEvaluationMaterialList : UserControl
    {
        /// <summary>
        /// Owning view; every reload, print and copy request is delegated to it.
        /// </summary>
        private EvaluationMaterialListBase _parent = null;
        private int Grade = 0;
        private int Class = 0;

        /// <summary>
        /// Each toggle flag holds the state shown before the next click; the four start as true,
        /// matching the ON display.
        /// </summary>
        private bool _independentOnOff = true;
        private bool _kakuninnPrintOnOff = true;
        private bool _nationalAverageOnOff = true;
        private bool _prefectureAverageOnOff = true;

        /// <summary>
        /// Starts true so that events raised during InitializeComponent and Init, such as a radio
        /// button being checked or the period combo getting its first selection, reach UpdateData
        /// and return without calling the parent.
        /// </summary>
        private bool isLoading = true;
        /// <summary>
        /// True for the number-of-times basis, false for the term basis; passed unchanged to the
        /// parent's UpdateData.
        /// </summary>
        private bool isUnit = true;

        /// <summary>
        /// Grade is read once from the shared CurrentTargetModel, so a later change there is not
        /// seen by this panel.
        /// </summary>
        public OptEvaluationMaterialList(EvaluationMaterialListBase parent)
        {
            InitializeComponent();
            _parent = parent;
            this.Grade = CurrentTargetModel.Instance.Grade;
            this.Init();
        }

        private void Init()
        {
            this.isLoading = true;

            // The combo index is what gets sent on: 0 is the whole year and 1 to 3 are the terms.
            this.cmbPeriod.ItemsSource = new string[] { "年間", "1学期", "2学期", "3学期" };
            this.cmbPeriod.SelectedIndex = 0;

            // Class number 1 is the starting selection, and the text box shows its name for the
            // current grade.
            this.Class = 1;
            txtClass.Text = DBOperation.GetClassName(this.Grade, this.Class);

            this.isLoading = false;
        }

        private void btnClassSelection_Click(object sender, RoutedEventArgs e)
        {
            // The dialog opens on the class named in the text box, or on the all-class entry when
            // the box is blank.
            var default_class = ClassDlg.CST_ALL_CLASS_STR;
            if (this.txtClass.Text.Trim() != string.Empty)
            {
                default_class = this.txtClass.Text;
            }

            var result = ClassDlg.Show(this.Grade, ClassSelectType.Single, default_class);
            // A cancelled or empty selection leaves Class and the text box unchanged and skips the
            // reload.
            if (result.ListClassName == null || result.ListClassName.Count == 0)
            {
                return;
            }
            this.txtClass.Text = result.GetClassCSV();
            List<int> list = new List<int>();
            foreach (var name in result.ListClassName)
            {
                list.Add(DBOperation.GetClassNoFromClassName(this.Grade, name));
            }

            // Single selection mode, so only the first chosen name sets Class.
            this.Class = DBOperation.GetClassNoFromClassName(this.Grade, result.ListClassName[0]);

            this.UpdateData();
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Utility.PrintElement(this._parent.grdInputOperation);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void btnExcelFormatCopy_Click(object sender, RoutedEventArgs e)
        {
            this._parent.CopyExcel();
        }


        /// <summary>
        /// Also fires when Init sets index 0, where the isLoading guard stops the reload.
        /// </summary>
        private void cmbPeriod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.UpdateData();
        }

        private void radNumberOfTimesStandard_Checked(object sender, RoutedEventArgs e)
        {
            this.isUnit = true;
            this.UpdateData();
        }

        private void radTermStandard_Checked(object sender, RoutedEventArgs e)
        {
            this.isUnit = false;
            this.UpdateData();
        }

        /// <summary>
        /// The flag is inverted after the display is set, so a true flag shows OFF after the click
        /// and then becomes false.
        /// </summary>
        private void stpIndependent_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this._independentOnOff)
            {
                this.imageToggleIndependent.Icon = FontAwesome.WPF.FontAwesomeIcon.ToggleOff;
                this.lblIndependentState.Content = "OFF";
            }
            else
            {
                this.imageToggleIndependent.Icon = FontAwesome.WPF.FontAwesomeIcon.ToggleOn;
                this.lblIndependentState.Content = "ON";
            }
            this._independentOnOff = !this._independentOnOff;
        }

        private void stpKakuninnPrint_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this._kakuninnPrintOnOff)
            {
                this.imageToggleKakuninnPrint.Icon = FontAwesome.WPF.FontAwesomeIcon.ToggleOff;
                this.lblKakuninnPrintState.Content = "OFF";
            }
            else
            {
                this.imageToggleKakuninnPrint.Icon = FontAwesome.WPF.FontAwesomeIcon.ToggleOn;
                this.lblKakuninnPrintState.Content = "ON";
            }
            this._kakuninnPrintOnOff = !this._kakuninnPrintOnOff;
        }

        private void stpNationalAverage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this._nationalAverageOnOff)
            {
                this.imageToggleNationalAverage.Icon = FontAwesome.WPF.FontAwesomeIcon.ToggleOff;
                this.lblNationalAverageState.Content = "OFF";
            }
            else
            {
                this.imageToggleNationalAverage.Icon = FontAwesome.WPF.FontAwesomeIcon.ToggleOn;
                this.lblNationalAverageState.Content = "ON";
            }
            this._nationalAverageOnOff = !this._nationalAverageOnOff;
        }

        private void stpPrefectureAverage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this._prefectureAverageOnOff)
            {
                this.imageTogglePrefectureAverage.Icon = FontAwesome.WPF.FontAwesomeIcon.ToggleOff;
                this.lblPrefectureAverageState.Content = "OFF";
            }
            else
            {
                this.imageTogglePrefectureAverage.Icon = FontAwesome.WPF.FontAwesomeIcon.ToggleOn;
                this.lblPrefectureAverageState.Content = "ON";
            }
            this._prefectureAverageOnOff = !this._prefectureAverageOnOff;
        }

        /// <summary>
        /// Entry point for every selection change; does nothing while loading or when there is no
        /// parent.
        /// </summary>
        public void UpdateData()
        {
            if (this.isLoading)
            {
                return;
            }

            // The finally block resets the wait cursor even if the parent's reload throws.
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                this._parent?.UpdateData(Class, this.cmbPeriod.SelectedIndex, this.isUnit);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
    }
}
