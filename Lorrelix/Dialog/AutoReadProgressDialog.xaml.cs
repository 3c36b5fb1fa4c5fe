/*
 * Shows reading progress as a count out of a fixed total and lets the user stop or close; the
 * caller advances it with Update, marks completion with FinishReading, and listens to CancelEvent
 * for a cancel request.
 */
using System;
using System.Windows;

namespace Lorrelix.Dialog
{
    public partial class AutoReadProgressDialog : Window
    {
        public event EventHandler<bool> CancelEvent;
        private int Total;

        public AutoReadProgressDialog(int totalNum)
        {
            this.InitializeComponent();
            this.pbProgress.Minimum = 0;
            this.pbProgress.Maximum = totalNum;
            pbProgress.Value = 0;
            this.Total = totalNum;
            this.tbProgress.Text = "0 / " + this.Total.ToString();
        }

        internal void Update(int value)
        {
            // Out-of-range values are ignored, leaving the bar and the text unchanged.
            if (value < 0 || value > this.pbProgress.Maximum)
            {
                return;
            }
            this.pbProgress.Value = value;
            this.tbProgress.Text = value.ToString() + " / " + this.Total.ToString();
        }

        internal void FinishReading()
        {
            this.pbProgress.IsIndeterminate = false;
            this.pbProgress.Value = this.pbProgress.Maximum;
            this.tbProgress.Text = this.Total.ToString() + " / " + this.Total.ToString();
            this.btnCancel.Content = "閉じる";
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // A full bar, after FinishReading or an Update to the total, makes the button close
            // the window without raising CancelEvent.
            if ((this.pbProgress.Value != this.pbProgress.Maximum) && (this.CancelEvent != null))
            {
                this.CancelEvent(this, true);
            }
            this.Close();
        }
    }
}
