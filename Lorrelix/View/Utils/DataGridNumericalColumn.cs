/*
 * Provides a DataGrid text column that accepts only whole numbers between ValueMin and ValueMax,
 * which are 0 and 100 unless set. When a cell enters edit mode, the column hooks PreviewTextInput
 * on the editing TextBox. Each keystroke is checked by building the text the box would hold after
 * it and parsing that. Any failure marks the input handled, so the character never reaches the
 * box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorrelix.View.Utils
{
    class DataGridNumericalColumn : DataGridTextColumn
    {
        #region グローバル変数

        // 数値の最大値
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register("ValueMax", typeof(int),
                                                                                        typeof(DataGridNumericalColumn), new PropertyMetadata(100,
                                                                                        (s, e) => (s as DataGridNumericalColumn).SetValue(MaxProperty, (int)e.NewValue)));
        // 数値の最小値
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register("ValueMin", typeof(int),
                                                                                        typeof(DataGridNumericalColumn), new PropertyMetadata(0,
                                                                                        (s, e) => (s as DataGridNumericalColumn).SetValue(MinProperty, (int)e.NewValue)));


        // 最大値
        public int ValueMax
        {
            get { return (int)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }
        // 最小値
        public int ValueMin
        {
            get { return (int)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }
        #endregion

        #region オーバーライド :セルの編集開始（セルがクリックされた時）
        /// <summary>
        /// セルの編集開始 (セルがクリックされた時)
        /// </summary>
        /// <param name="editingElement"></param>
        /// <param name="editingEventArgs"></param>
        /// <returns></returns>
        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            // 対象のTextBoxにイベント追加処理
            (editingElement as TextBox).PreviewTextInput += OnPreviewTextInput;
            return base.PrepareCellForEdit(editingElement, editingEventArgs);
        }
        #endregion

        #region イベント OnPreviewTextInput
        /// <summary>
        /// OnPreviewTextInput
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Parses the typed text alone first, so letters and symbols throw a
                // FormatException here and are rejected.
                Convert.ToInt32(e.Text);    // 数値でなければ入力させない
                TextBox textBox = (TextBox)e.OriginalSource;
                string tB = "";
                // When the whole text is selected, which also holds for an empty box, the typed
                // text replaces it. Otherwise the selection is removed and the text is inserted at
                // its start: "45" with the 4 selected and 9 typed becomes "95".
                if (textBox.SelectedText.Equals(textBox.Text))
                {
                    tB = e.Text.ToString();
                }
                else
                {
                    tB = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text.ToString());
                }

                int targetValue = Convert.ToInt32(tB);          // 入力文字列を数値に変換
                int max = (int)GetValue(MaxProperty);           // Max値取得
                int min = (int)GetValue(MinProperty);           // Min値取得
                // Each keystroke is checked against the full range, so with ValueMin 10, typing 1
                // into an empty cell gives 1 and is blocked; a number beyond the Int32 range
                // throws OverflowException and is blocked too.
                if (targetValue < min)
                {
                    throw new Exception();  // 値が最小値未満だった場合は入力させない
                }
                if (targetValue > max)
                {
                    throw new Exception();  // 値が最大値超えだった場合は入力させない
                }
            }
            catch
            {
                // Only typed text passes through here; deleting characters raises no text input
                // and is not checked.
                e.Handled = true;
            }
        }
        #endregion
    }
}
