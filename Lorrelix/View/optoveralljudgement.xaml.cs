/*
 * Option panel for the overall judgement view that collects one or more classes, a period and a
 * detail flag and forwards them to an OverAllJudgementBase. Grade, subject and basic data code are
 * captured once at construction from CurrentTargetModel and sent with every reload. UpdateData
 * carries the class array and period index, while the school affairs and Excel actions also carry
 * _detailOnOff. The isLoading flag blocks reloads until Init has set the period and the default
 * class.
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
    /// OptOverAllJudgement.xaml の相互作用ロジック
    /// </summary>
    public partial class OptOverAllJudgement : UserControl
    {
        private OverAllJudgementBase _parent = null;
        private int Grade = 0;
        /// <summary>
        /// Class numbers in the order the dialog returned their names; starts as class 1 after
        /// Init.
        /// </summary>
        private int[] Classes = new int[0];
        private int Subject = 0;
        private string BasicDataCode = "";

        /// <summary>
        /// Changed only by the stpDetail handler; the radio handlers switch the parent's panel
        /// without touching it.
        /// </summary>
        private bool _detailOnOff = true;

        /// <summary>
        /// True from field initialisation so that the period combo's first selection in Init does
        /// not trigger a reload.
        /// </summary>
        private bool isLoading = true;

        public OptOverAllJudgement(OverAllJudgementBase parent)
        {
            InitializeComponent();
            _parent = parent;
            this.Grade = CurrentTargetModel.Instance.Grade;
            this.Subject = CurrentTargetModel.Instance.Subject;
            this.BasicDataCode = CurrentTargetModel.Instance.BasicDataCode;
            this.Init();
        }

        private void Init()
        {
            this.isLoading = true;

            this.cmbPeriod.ItemsSource = new string[] { "年間", "1学期", "2学期", "3学期" };
            this.cmbPeriod.SelectedIndex = 0;

            this.Classes = new int[] { 1 };
            txtClass.Text = DBOperation.GetClassName(this.Grade, 1);

            this.isLoading = false;
        }

        private void btnClassSelection_Click(object sender, RoutedEventArgs e)
        {
            var default_class = ClassDlg.CST_ALL_CLASS_STR;
            if (this.txtClass.Text.Trim() != string.Empty)
            {
                default_class = this.txtClass.Text;
            }

            // Multiple selection mode, so all chosen names are converted to class numbers; an
            // empty result keeps the previous classes.
            var result = ClassDlg.Show(this.Grade, ClassSelectType.Multiple, default_class);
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
            this.Classes = list.ToArray();

            this.UpdateData();
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Utility.PrintElement(this._parent.grdInputOperation);
        }

        /// <summary>
        /// Uses the period, classes and detail flag as currently held, without a reload first.
        /// </summary>
        private void btnSchoolAffairsSupport_Click(object sender, RoutedEventArgs e)
        {
            this._parent.SchoolAffairsSupport(cmbPeriod.SelectedIndex, this.Classes, this._detailOnOff);
        }

        /// <summary>
        /// Only the parent's panel changes here; the toggle label and _detailOnOff keep their
        /// values.
        /// </summary>
        private void radDetailOn_Checked(object sender, RoutedEventArgs e)
        {
            this._parent?.ChangePanelToDetail();
        }

        private void radDetailOff_Checked(object sender, RoutedEventArgs e)
        {
            this._parent?.ChangePanelToSimple();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void btnTransition_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnExcelFormatCopy_Click(object sender, RoutedEventArgs e)
        {
            this._parent.CopyExcel(this.cmbPeriod.SelectedIndex, this.Classes, this._detailOnOff);
        }


        private void cmbPeriod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.UpdateData();
        }

        /// <summary>
        /// Panel change and display follow the flag's old value, and the flag is inverted last, so
        /// ON to OFF switches the parent to the simple panel.
        /// </summary>
        private void stpDetail_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this._detailOnOff)
            {
                this.imageToggleDetail.Icon = FontAwesome.WPF.FontAwesomeIcon.ToggleOff;
                this.lblDetailState.Content = "OFF";
                this._parent?.ChangePanelToSimple();
            }
            else
            {
                this.imageToggleDetail.Icon = FontAwesome.WPF.FontAwesomeIcon.ToggleOn;
                this.lblDetailState.Content = "ON";
                this._parent?.ChangePanelToDetail();
            }
            this._detailOnOff = !this._detailOnOff;
        }

        /// <summary>
        /// Does nothing while loading or without a parent; the wait cursor is cleared in finally
        /// even if the reload fails.
        /// </summary>
        public void UpdateData()
        {
            if (this.isLoading)
            {
                return;
            }

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                this._parent?.UpdateData(Grade, Subject, Classes, cmbPeriod.SelectedIndex, BasicDataCode);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Navigates away through the parent's main window to the evaluation setting screen.
        /// </summary>
        private void btnTransition_Click_1(object sender, RoutedEventArgs e)
        {
            this._parent.GetMainWindow().GoEvaluationSetting();
        }
    }
}
