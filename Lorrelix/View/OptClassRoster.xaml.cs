/*
 * Toolbar for a class roster screen that passes each button press and selection to the owning
 * ClassRosterBase. Most handlers then call Init, which reads the parent's format, class count,
 * current class and class name back into the controls. IsEdit records whether roster editing is
 * on, and Init enables the editing controls only while it is. IsInitializing is raised during Init
 * so that the selection handlers ignore the selection changes Init makes itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// OptClassRoster.xaml の相互作用ロジック
    /// </summary>
    public partial class OptClassRoster : UserControl
    {
        private ClassRosterBase _parent;
        /// <summary>
        /// Read by the handlers that call Init(IsEdit) so that a refresh keeps the current mode,
        /// and flipped only through Init.
        /// </summary>
        private bool IsEdit = false;
        /// <summary>
        /// True only while Init runs, so the selection setters inside Init do not call back into
        /// the parent.
        /// </summary>
        private bool IsInitializing = false;

        public OptClassRoster(ClassRosterBase parent)
        {
            InitializeComponent();
            _parent = parent;
            // The combo items are boxed ints from 1 to MAX_NUM_CLASS, which lets
            // cmbClassNum_SelectionChanged cast SelectedItem straight to int.
            for (int i = 1; i <= ClassRosterBase.MAX_NUM_CLASS; i++)
            {
                cmbClassNum.Items.Add(i);
            }
        }

        /// <summary>
        /// 名簿確認(false)／名簿編集(true)に合わせて表示を作り直す
        /// </summary>
        public void Init(bool isEdit)
        {
            IsInitializing = true;
            IsEdit = isEdit;
            btnEdit.Content = isEdit ? "編集を終了" : "名簿を編集";
            cmbFormat.SelectedIndex = _parent.GetRosterType();
            cmbClassNum.SelectedItem = _parent.GetClassNum();
            txtClassName.Text = _parent.GetClassName(_parent.Clss);

            // 編集操作は名簿編集のときだけ
            cmbFormat.IsEnabled = isEdit;
            cmbClassNum.IsEnabled = isEdit;
            txtClassName.IsReadOnly = !isEdit;
            btnAddRow.IsEnabled = isEdit;
            btnAddLastRow.IsEnabled = isEdit;
            btnRemoveRow.IsEnabled = isEdit;
            btnPaste.IsEnabled = isEdit;
            btnSave.IsEnabled = isEdit;
            btnCancel.IsEnabled = isEdit;
            IsInitializing = false;
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // IsEdit is read before Init changes it, so the parent switches to the opposite mode
            // and Init(!IsEdit) then flips the local flag to match.
            _parent.ChangeEdit(IsEdit ? ClassRosterBase.MODE.VIEW : ClassRosterBase.MODE.EDIT);
            Init(!IsEdit);
        }

        private void cmbFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reselecting the parent's current type is ignored, so re-reading it in Init does not
            // loop.
            if (IsInitializing || cmbFormat.SelectedIndex < 0 || cmbFormat.SelectedIndex == _parent.GetRosterType())
            {
                return;
            }
            // 断られた時は元の様式に戻す
            _parent.ChangeFormat(cmbFormat.SelectedIndex);
            // Init reselects the parent's actual type, so a format the parent did not take is
            // undone in the combo.
            Init(IsEdit);
        }

        private void cmbClassNum_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsInitializing || cmbClassNum.SelectedItem == null)
            {
                return;
            }
            // SetClassNum は1クラスずつ増減する（削除確認も最後の組1つ分）ので、選んだ数まで1つずつ進める
            int target = (int)cmbClassNum.SelectedItem;
            // The loop steps one class at a time until the count reaches the target or SetClassNum
            // returns false. Example: with 3 classes and 5 chosen, it calls SetClassNum(4) and
            // then SetClassNum(5); a false from the first call stops at 3, and Init then shows 3.
            while (_parent.GetClassNum() != target
                && _parent.SetClassNum(_parent.GetClassNum() + (target > _parent.GetClassNum() ? 1 : -1)))
            {
            }
            Init(IsEdit);
        }

        private void btnClassDown_Click(object sender, RoutedEventArgs e)
        {
            _parent.ClassDown();
            Init(IsEdit);
        }

        private void btnClassUp_Click(object sender, RoutedEventArgs e)
        {
            _parent.ClassUp();
            Init(IsEdit);
        }

        private void txtClassName_LostFocus(object sender, RoutedEventArgs e)
        {
            // The parent is only written when editing is on and the text differs from the stored
            // name.
            if (!IsEdit || txtClassName.Text == _parent.GetClassName(_parent.Clss))
            {
                return;
            }
            _parent.SetClassName(_parent.Clss, txtClassName.Text);
            _parent.ClassChange();
        }

        private void btnAddRow_Click(object sender, RoutedEventArgs e)
        {
            _parent.AddRow();
        }

        private void btnAddLastRow_Click(object sender, RoutedEventArgs e)
        {
            _parent.AddRow(true);
        }

        private void btnRemoveRow_Click(object sender, RoutedEventArgs e)
        {
            _parent.RemoveRow();
        }

        private void btnPaste_Click(object sender, RoutedEventArgs e)
        {
            _parent.InsertFromExcel();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // 保存で名簿が読み直されるので、表示中の画面に読み直した行を持たせる
            if (_parent.Save())
            {
                // After a successful save the parent is told the same mode again, which makes it
                // reload the rows.
                _parent.ChangeEdit(IsEdit ? ClassRosterBase.MODE.EDIT : ClassRosterBase.MODE.VIEW);
            }
            // Runs whether or not the save succeeded, so the controls match the parent either way.
            Init(IsEdit);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _parent.Cancel();
            Init(IsEdit);
        }
    }
}
