/*
 * Code-behind for the score editor control. It filters typed characters to those the ItemScore
 * setter accepts, selects the text when the box gets focus, and focuses the box when it becomes
 * visible, so typing replaces the whole value.
 */
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorrelix.View.SubT1.LearningView
{
    public partial class LearningScoreEdit : UserControl
    {
        public LearningScoreEdit()
        {
            InitializeComponent();
        }

        // 半角英数のみ受け付ける
        private void ScorePreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any run of characters outside a, b, c, A, B, C, 1, 2 and 3;
            // marking the event handled drops that input, so "4" or "d" never reaches the box.
            Regex regex = new Regex("[^abcABC123]+");
            string val = e.Text;
            bool ismatch = regex.IsMatch(val);
            e.Handled = ismatch;
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // SelectAll is queued on the dispatcher instead of being called at once, so it runs
            // after the current focus handling has finished.
            var dummy = this.Dispatcher.InvokeAsync(() =>
            {
                Task taskA = Task.Delay(0);
                ((TextBox)sender).SelectAll();
            });

        }

        private void TextBox_IsVisibleChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;

            bool visible = (bool)e.NewValue;

            // Only a change to visible takes focus; hiding the box does nothing.
            if (visible)
            {
                textBox.Focus();
            }
        }
    }
}
