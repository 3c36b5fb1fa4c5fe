/*
 * Options panel for portfolio input that tracks a semester index and a set of class numbers, and
 * asks the parent to reload whenever either one changes or batch input is toggled. Save and cancel
 * first ask for a yes/no confirmation, and then hand the work to the parent. Each parent call is
 * wrapped so the wait cursor is cleared even if the call throws.
 */
using FontAwesome.WPF;
using Lorrelix.Dialog;
using Lorrelix.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Lorrelix.View
{
    /// <summary>
    /// OptPortfolioInput.xaml の相互作用ロジック
    /// </summary>
    public partial class OptPortfolioInput : UserControl
    {
        /// <summary>
        /// An empty array means all classes. It is the initial value and is set again whenever the
        /// dialog returns the all-class choice.
        /// </summary>
        private int[] Classes = new int[0];
        /// <summary>親クラス</summary>
        private PortfolioInputBase _parent;
        /// <summary>学年</summary>
        private int Grade;
        /// <summary>教科</summary>
        private int Subject;
        /// <summary>学期 0:年間、1:1学期、2:2学期、3:3学期</summary>
        private int Semester;
        /// <summary>一括入力フラグ</summary>
        private bool _batchinputOnOff;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent"></param>
        public OptPortfolioInput(PortfolioInputBase parent)
        {
            InitializeComponent();
            _parent = parent;
            Grade = CurrentTargetModel.Instance.Grade;
            Subject = CurrentTargetModel.Instance.Subject;
            this.txtClass.Text = ClassDlg.CST_ALL_CLASS_STR;
            // Each item's index equals the semester value passed to the parent, so "2学期" at index
            // 2 gives semester 2.
            this.cmbUnit.ItemsSource = new string[] { "年間", "1学期", "2学期", "3学期" };
            // Selecting index 0 starts the panel on the full-year view.
            this.cmbUnit.SelectedIndex = 0;
        }

        /// <summary>
        /// ロードイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// クラス選択ボタンのクリックイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClassSelection_Click(object sender, RoutedEventArgs e)
        {
            // クラスが未選択の場合に表示される文字列
            string classStr = ClassDlg.CST_ALL_CLASS_STR;
            // The current class text is passed to the dialog as its preselection. A blank box
            // falls back to the all-class string.
            if (txtClass.Text.Trim() != string.Empty)
            {
                classStr = txtClass.Text;
            }

            // クラスダイアログ表示
            ClassResult classResult = ClassDlg.Show(Grade, ClassSelectType.Multiple, classStr);

            // クラスが選択されていない
            if (classResult.ListClassName == null || classResult.ListClassName.Count == 0)
            {
                // A cancelled or empty dialog leaves both the class text and the parent view
                // unchanged.
                return;
            }
            // An all-class result is stored as an empty array, not as a list of every class
            // number.
            if (classResult.AllClass)
            {
                // クラス表示用テキストボックスに'選択なし'を書き込む：
                txtClass.Text = ClassDlg.CST_ALL_CLASS_STR;
                // 表示用要素は空とする
                Classes = new int[0];
            }
            else
            {
                // クラス表示用テキストボックスにクラスをカンマ区切りで書き込む
                txtClass.Text = classResult.GetClassCSV();
                // 表示用クラス配列に値を設定する
                List<int> classNos = new List<int>();
                foreach(string className in classResult.ListClassName)
                {
                    // Each selected name is converted to its class number for the grade. The text
                    // box keeps the comma-separated names for the next dialog call.
                    classNos.Add(DBOperation.GetClassNoFromClassName(Grade, className));
                }
                Classes = classNos.ToArray();
            }

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                _parent.Update(Semester, Classes);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// 保存ボタンのクリックイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The parent's Save runs only after the user answers Yes.
            var result = Dialog.Message.Show("学習の計画と記録の入力を保存しますか？", MessageType.JudgmentYesNo);
            if (result != MessageResult.Yes)
            {
                return;
            }
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                _parent.Save();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

        }

        /// <summary>
        /// 学期コンボボックスの変更時処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo index is used directly as the semester: 0 for the full year and 1–3 for
            // the terms.
            Semester = this.cmbUnit.SelectedIndex;
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                _parent.Update(Semester, Classes);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// 取消しボタンのクリックイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Declining returns inside the try block. The finally block then only resets a
                // cursor that was never changed.
                var result = Dialog.Message.Show("学習の計画と記録の入力を取消しますか？", MessageType.JudgmentYesNo);
                if (result != MessageResult.Yes)
                {
                    return;
                }

                Mouse.OverrideCursor = Cursors.Wait;
                _parent.Cancel();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// 一括入力のクリックイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void stpBatchInput_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Turning batch input off re-enables the semester combo. Turning it on disables the
            // combo, so the semester stays fixed while batch input is on.
            if (_batchinputOnOff)
            {
                imageToggleBatchInput.Icon = FontAwesomeIcon.ToggleOff;
                lblBatchInputState.Content = "OFF";
                cmbUnit.IsEnabled = true;
            }
            else
            {
                // Enabling batch input asks for confirmation only when the parent reports unsaved
                // edits. Answering No returns before any state or icon changes.
                if (_parent.Editing())
                {
                    string msg = "編集中の入力を取り消して一括入力を行いますか？";
                    var msgres = Dialog.Message.Show(
                        msg,
                        MessageType.JudgmentYesNo);
                    if (msgres != MessageResult.Yes)
                    {
                        return;
                    }
                }
                imageToggleBatchInput.Icon = FontAwesomeIcon.ToggleOn;
                lblBatchInputState.Content = "ON";
                cmbUnit.IsEnabled = false;
            }
            _batchinputOnOff = !_batchinputOnOff;
            // The new mode is pushed to the parent before Update, so the reload uses it. Unlike
            // the other handlers, this reload does not set the wait cursor.
            _parent.BatchInput = _batchinputOnOff;
            _parent.Update(Semester, Classes);
        }

        /// <summary>
        /// ソフトキーボードボタンのクリックイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSoftKeybord_Click(object sender, RoutedEventArgs e)
        {
            SoftKeyboard.Instance.Toggle();
        }
	}
}
