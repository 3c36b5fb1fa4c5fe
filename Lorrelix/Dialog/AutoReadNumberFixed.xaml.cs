/*
 * Shows the read print numbers against a list of student rows and lets the user choose which rows
 * receive them. The constructor collects the non-null print numbers in row order into PrintList,
 * binds the rows to the grid, and subscribes Selected_Changed to each row's IsSelected. As a
 * result, every check or uncheck redistributes the numbers, including those made by the check-all
 * and clear-all buttons. The setting button closes the window only when the selected count
 * satisfies its rule. The rows are the caller's own list, so the assigned PrintNumber values stay
 * there for the caller to read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Reactive.Bindings;

namespace Lorrelix.Dialog
{
    public partial class AutoReadNumberFixed : System.Windows.Window
    {
        /// <summary>
        /// The caller's row list, held by reference and bound to the grid; Selected_Changed
        /// rewrites its PrintNumber values in place.
        /// </summary>
        private List<AutoReadNumberFixedModel> ModelData;
        /// <summary>
        /// Non-null print numbers in row order, taken once at construction; this is the order in
        /// which they are handed to selected rows.
        /// </summary>
        private List<int?> PrintList;
        public class AutoReadNumberFixedModel : IDisposable
        {
            public ReactiveProperty<int?> PrintNumber { get; set; } = new ReactiveProperty<int?>();
            public ReactiveProperty<bool> IsSelected { get; set; } = new ReactiveProperty<bool>();
            public ReactiveProperty<string> ClassName { get; set; } = new ReactiveProperty<string>();
            public ReactiveProperty<int?> AttNumber { get; set; } = new ReactiveProperty<int?>();
            public ReactiveProperty<string> Gender { get; set; } = new ReactiveProperty<string>();
            public ReactiveProperty<int?> GenderNumber { get; set; } = new ReactiveProperty<int?>();
            public ReactiveProperty<string> StudentName { get; set; } = new ReactiveProperty<string>();

            /// <summary>
            /// True unless the class name, AttNumber and student name are all empty, so a row with
            /// any one of them filled counts as a student.
            /// </summary>
            public bool IsValidStudent
            {
                get { return (!(string.IsNullOrEmpty(ClassName.Value) && !AttNumber.Value.HasValue && string.IsNullOrEmpty(StudentName.Value))); }
            }
            public AutoReadNumberFixedModel(int? printNumber, string className, int? attNumber, string gender, string studentName, int? genderNumber)
            {
                this.PrintNumber.Value = printNumber;
                this.ClassName.Value = className;
                this.AttNumber.Value = attNumber;
                this.Gender.Value = gender;
                this.StudentName.Value = studentName;
                this.GenderNumber.Value = genderNumber;

                // A row starts checked only when it already holds a print number and is a valid
                // student.
                this.IsSelected.Value = printNumber.HasValue && IsValidStudent ? true : false;
            }

            public void Dispose()
            {
                this.PrintNumber.Dispose();
                this.IsSelected.Dispose();
                this.ClassName.Dispose();
                this.AttNumber.Dispose();
                this.Gender.Dispose();
                this.StudentName.Dispose();
                this.GenderNumber.Dispose();
            }
        }
        public AutoReadNumberFixed(List<AutoReadNumberFixedModel> inputData)
        {
            InitializeComponent();
            this.ModelData = inputData;
            this.dataGrid.ItemsSource = this.ModelData;
            this.PrintList = ModelData.Where(s => s.PrintNumber.Value.HasValue).Select(s => s.PrintNumber.Value).ToList();
            foreach (var item in this.ModelData)
            {
                item.IsSelected.Subscribe(a => { this.Selected_Changed(item, a); });
            }
            this.txtNumPrint.Text = "読み取り紙面数：" + this.PrintList.Count.ToString();
        }
        private void btnCheckAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in this.ModelData)
            {
                item.IsSelected.Value = true;
            }
        }
        private void btnClearAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in this.ModelData)
            {
                item.IsSelected.Value = false;
            }
        }
        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            bool valid = false;
            var readCnt = this.PrintList.Count;
            var studentCnt = this.ModelData.Where(t => t.IsValidStudent).Count();

            // The required selection is the smaller of readCnt and studentCnt: 30 read with 32
            // students needs 30 rows selected, while 35 read with 32 students needs 32.
            if (readCnt == studentCnt)
            {
                if (readCnt == this.ModelData.Where(s => s.IsSelected.Value).Count())
                {
                    valid = true;
                }
            }
            else if (readCnt < studentCnt)
            {
                if (readCnt == this.ModelData.Where(s => s.IsSelected.Value).Count())
                {
                    valid = true;
                }
            }
            else if (readCnt > studentCnt)
            {
                if (studentCnt == this.ModelData.Where(s => s.IsSelected.Value).Count())
                {
                    valid = true;
                }
            }

            if (!valid)
            {
                Message.Show("読み取り紙面数と割り当て生徒数が等しくなるように選択ください。", MessageType.Information);
                return;
            }
            this.Close();
        }

        private void Selected_Changed(AutoReadNumberFixedModel item, bool isChecked)
        {
            // The copy is consumed as a queue so that PrintList keeps every number for the next
            // change.
            var printList = new List<int?>();

            this.PrintList.ForEach(s =>
            {
                printList.Add(s);
            });

            // The flag has already changed when this runs, so a check that leaves more selected
            // rows than numbers is undone; that uncheck re-enters this method through the
            // subscription and redistributes for the smaller selection.
            if (this.PrintList.Count < this.ModelData.Where(s => s.IsSelected.Value).Count())
            {
                item.IsSelected.Value = false;
                return;
            }

            // Numbers go to selected rows in grid order and unselected rows are cleared: numbers
            // 5, 7, 9 with A checked, B unchecked and C checked give A=5, B=null, C=7, and 9 stays
            // unassigned.
            foreach (var i in this.ModelData)
            {
                if (i.IsSelected.Value)
                {
                    if (printList.Count > 0)
                    {
                        i.PrintNumber.Value = printList[0];
                        printList.RemoveAt(0);
                    }
                    else
                    {
                        i.PrintNumber.Value = null;
                    }
                }
                else
                {
                    i.PrintNumber.Value = null;
                }
            }
        }
    }
}
