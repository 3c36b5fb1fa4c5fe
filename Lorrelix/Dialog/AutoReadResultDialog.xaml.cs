/*
 * Shows auto-read result rows in a grid and lets the user tick which ones to keep. The caller
 * builds a ReactiveCollection of AutoReadResultData and passes it to the constructor. It then
 * shows the window and reads Result after the window closes: Result is true only when the setting
 * button closed it, and otherwise stays false. The check-all and clear-all buttons change each
 * row's IsSaving flag in place. The caller therefore reads the user's choices from the same
 * collection it passed in.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Reactive.Bindings;
using SQliteDatabase;


namespace Lorrelix.Dialog
{
    /// <summary>
    /// AutoReadResultDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class AutoReadResultDialog : Window
    {
        /// <summary>
        /// Row model for one result. Each field is a ReactiveProperty, so bindings on its Value see
        /// changes, such as the bulk buttons setting IsSaving.
        /// </summary>
        public class AutoReadResultData : IDisposable
        {
            public ReactiveProperty<bool> IsSaving { get; set; } = new ReactiveProperty<bool>();
            public ReactiveProperty<string> ClassNumber { get; set; } = new ReactiveProperty<string>();
            public ReactiveProperty<int> AttNumber { get; set; } = new ReactiveProperty<int>();
            public ReactiveProperty<string> Gender { get; set; } = new ReactiveProperty<string>();
            public ReactiveProperty<string> Name { get; set; } = new ReactiveProperty<string>();
            public ReactiveProperty<string> Unit { get; set; } = new ReactiveProperty<string>();
            public ReactiveProperty<string> Surface { get; set; } = new ReactiveProperty<string>();
            public ReactiveProperty<string> HasScore { get; set; } = new ReactiveProperty<string>();
            public ReactiveProperty<int> ID { get; set; } = new ReactiveProperty<int>();


            /// <summary>
            /// Every new row starts with IsSaving true, so all rows are selected until the user
            /// clears them.
            /// </summary>
            public AutoReadResultData(int id, string classNumber, int attNumber, string gender, string name, string unit, string surface, string hasScore)
            {
                this.IsSaving.Value = true;
                this.ClassNumber.Value = classNumber;
                this.AttNumber.Value = attNumber;
                this.Gender.Value = gender;
                this.Name.Value = name;
                this.Unit.Value = unit;
                this.Surface.Value = surface;
                this.HasScore.Value = hasScore;
                this.ID.Value = id;
            }

            /// <summary>
            /// Disposes all nine properties. The dialog does not call this, so whoever owns the
            /// rows must.
            /// </summary>
            public void Dispose()
            {
                this.IsSaving.Dispose();
                this.ClassNumber.Dispose();
                this.AttNumber.Dispose();
                this.Gender.Dispose();
                this.Name.Dispose();
                this.HasScore.Dispose();
                this.Unit.Dispose();
                this.Surface.Dispose();
                this.ID.Dispose();
            }
        }

        /// <summary>
        /// Holds the caller's own collection, not a copy, so the IsSaving edits are visible to the
        /// caller after the dialog closes.
        /// </summary>
        private ReactiveCollection<AutoReadResultData> ResultData;
        private bool _Result;
        public bool Result { get { return _Result; } }

        /// <summary>
        /// Leaves ResultData and the grid's ItemsSource unset.
        /// </summary>
        public AutoReadResultDialog()
        {
            InitializeComponent();
        }

        public AutoReadResultDialog(ReactiveCollection<AutoReadResultData> inputData)
        {
            InitializeComponent();
            this.ResultData = inputData;
            this.dataGrid.ItemsSource = ResultData;

        }

        /// <summary>
        /// No grid rebind is needed here, because each IsSaving value reports its own change.
        /// </summary>
        private void btnCheckAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (AutoReadResultData resultData in ResultData)
            {
                resultData.IsSaving.Value = true;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this._Result = false;
            this.Close();
        }

        private void btnClearAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (AutoReadResultData resultData in ResultData)
            {
                resultData.IsSaving.Value = false;
            }
        }

        /// <summary>
        /// The only path that sets Result to true.
        /// </summary>
        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            this._Result = true;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
