/*
 * Options panel for a per-user input view, owned by UserSpecificInputBase. It keeps the grade, a
 * term index and the chosen class numbers, and whenever the class choice or the term changes it
 * calls the parent's Update with them under a wait cursor so the list is rebuilt. Save, cancel and
 * the move to the viewpoint spreadsheet are passed straight to the parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Lorrelix.DBIO;

namespace Lorrelix.View
{
    /// <summary>
    /// OptUserSpecificInput.xaml の相互作用ロジック
    /// </summary>
    public partial class OptUserSpecificInput : System.Windows.Controls.UserControl
    {
        #region フィールド
        private UserSpecificInputBase _parent;
        private int Grade;
        /// <summary>
        /// Semester holds cmbUnit's index: 0 for the whole year and 1 to 3 for the terms. An empty
        /// Classes array stands for all classes.
        /// </summary>
        private int Subject;
        private int Semester;
        private int[] Classes = new int[] { };
        #endregion

        //コンストラクタ
        public OptUserSpecificInput(UserSpecificInputBase parent)
        {
            InitializeComponent();

            this._parent = parent;

            this.Grade = Model.CurrentTargetModel.Instance.Grade;
            this.Subject = Model.CurrentTargetModel.Instance.Subject;

            // The panel starts with all classes, matching the empty Classes array.
            this.txtClass.Text = Dialog.ClassDlg.CST_ALL_CLASS_STR;

            this.cmbUnit.ItemsSource = new string[] { "年間", "1学期", "2学期", "3学期" };
            // Selecting index 0 raises SelectionChanged, so cmbUnit_SelectionChanged can already
            // call _parent.Update(0, all classes) during construction; it depends on _parent being
            // assigned above.
            this.cmbUnit.SelectedIndex = 0;

        }



        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            this._parent.Save();
        }

        private void btnClassSelection_Click(object sender, RoutedEventArgs e)
        {
            // A blank class box is offered to the multi-select dialog as all classes.
            string selectedClassName = Dialog.ClassDlg.CST_ALL_CLASS_STR;
            if (this.txtClass.Text.Trim() != string.Empty)
            {
                selectedClassName = this.txtClass.Text;
            }

            Dialog.ClassResult classResult = Dialog.ClassDlg.Show(Grade, Dialog.ClassSelectType.Multiple, selectedClassName);
            if (classResult.ListClassName == null || classResult.ListClassName.Count == 0)
            {
                return;
            }

            // Choosing all classes shows the all-classes text and clears Classes; otherwise each
            // chosen name is turned into its class number for the grade, in the dialog's order.
            if (classResult.AllClass == true)
            {
                this.txtClass.Text = Dialog.ClassDlg.CST_ALL_CLASS_STR;
                Classes = new int[] { };
            }
            else
            {
                this.txtClass.Text = classResult.GetClassCSV();

                //イベントの引数用に[int[]Classes]を復元
                List<int> list = new List<int>();
                foreach (string s in classResult.ListClassName)
                {
                    list.Add(DBOperation.GetClassNoFromClassName(this.Grade, s));
                }
                this.Classes = list.ToArray();
            }

            try
            {
                System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;

                //評価点入力班の履修者リストを作り直す
                this._parent.Update(this.Semester, this.Classes);
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        private void cmbUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // For example, choosing "2学期" gives Semester 2, which is passed unchanged to Update.
            this.Semester = this.cmbUnit.SelectedIndex;

            try
            {
                System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;

                //評価点入力班の履修者リストを作り直す
                this._parent.Update(this.Semester, this.Classes);
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
                _parent.Cancel();
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        private void btnTransition_Click(object sender, RoutedEventArgs e)
        {
            this._parent.GetMainWindow().GoViewpointSpreadsheet();
        }
    }
}
