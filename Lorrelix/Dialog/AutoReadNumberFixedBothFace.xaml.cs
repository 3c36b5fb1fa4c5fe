/*
 * Works like the single-sided selection dialog, except that each read sheet carries a front and a
 * back print number handed out together. The constructor builds _PrintList from the rows whose
 * front number is set, pairing each with that row's back number. It then subscribes
 * Selected_Changed to every row's IsSelected, so each check change redistributes the pairs in row
 * order. The setting button closes only when the selected row count meets the same rule as the
 * single-sided dialog, counting pairs rather than faces. The assigned numbers remain in the
 * caller's row objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using Reactive.Bindings;

namespace Lorrelix.Dialog
{
    public partial class AutoReadNumberFixedBothFace : Window
    {
        private List<AutoReadNumberFixedBothFaceModel> _Data;
        /// <summary>
        /// One read sheet's front and back print numbers; Back can be null even when Front is set.
        /// </summary>
        internal class PrintList
        {
            internal int? Front;
            internal int? Back;
            internal PrintList(int? front, int? back)
            {
                this.Front = front;
                this.Back = back;
            }
        }
        /// <summary>
        /// Pairs in row order, fixed after construction; Selected_Changed hands them out in this
        /// order.
        /// </summary>
        private List<PrintList> _PrintList = new List<PrintList>();
        public class AutoReadNumberFixedBothFaceModel : IDisposable
        {
            public ReactiveProperty<int?> PrintNumberFront { get; set; } = new ReactiveProperty<int?>();
            public ReactiveProperty<int?> PrintNumberBack { get; set; } = new ReactiveProperty<int?>();
            public ReactiveProperty<bool> IsSelected { get; set; } = new ReactiveProperty<bool>();
            public ReactiveProperty<string> ClassName { get; set; } = new ReactiveProperty<string>();
            public ReactiveProperty<int?> AttNumber { get; set; } = new ReactiveProperty<int?>();
            public ReactiveProperty<string> Gender { get; set; } = new ReactiveProperty<string>();
            public ReactiveProperty<int?> GenderNumber { get; set; } = new ReactiveProperty<int?>();
            public ReactiveProperty<string> StudentName { get; set; } = new ReactiveProperty<string>();

            public bool IsValidStudent
            {
                get { return (!(string.IsNullOrEmpty(ClassName.Value) && !AttNumber.Value.HasValue && string.IsNullOrEmpty(StudentName.Value))); }
            }

            /// <summary>
            /// Collects every ReactiveProperty of the row so that Dispose releases them all in one
            /// call.
            /// </summary>
            private CompositeDisposable disposables = new CompositeDisposable();

            public AutoReadNumberFixedBothFaceModel(int? printNumberFront, int ? printNumberBack, string className, int? attNumber, string gender, string studentName, int? genderNumber)
            {
                this.disposables.Add(this.PrintNumberFront);
                this.disposables.Add(this.PrintNumberBack);
                this.disposables.Add(this.IsSelected);
                this.disposables.Add(this.ClassName);
                this.disposables.Add(this.AttNumber);
                this.disposables.Add(this.Gender);
                this.disposables.Add(this.GenderNumber);
                this.disposables.Add(this.StudentName);

                this.PrintNumberFront.Value = printNumberFront;
                this.PrintNumberBack.Value = printNumberBack;
                this.ClassName.Value = className;
                this.AttNumber.Value = attNumber;
                this.Gender.Value = gender;
                this.StudentName.Value = studentName;
                this.GenderNumber.Value = genderNumber;

                // A row starts checked when it has either face number and is a valid student, but
                // only rows with a front number contribute a pair below, so a back-only row is
                // checked without adding to the pair count.
                this.IsSelected.Value = (printNumberFront.HasValue || printNumberBack.HasValue) && IsValidStudent ? true : false;
            }

            public void Dispose()
            {
                this.disposables.Dispose();
            }
        }
        public AutoReadNumberFixedBothFace(List<AutoReadNumberFixedBothFaceModel> input)
        {
            InitializeComponent();
            this._Data = input;
            this.dataGrid.ItemsSource = this._Data;
            this._PrintList.Clear();
            this._Data.Where(s => s.PrintNumberFront.Value.HasValue).ToList().
                ForEach(s =>
                {
                    this._PrintList.Add(new PrintList(s.PrintNumberFront.Value, s.PrintNumberBack.Value));
                });
            foreach (var item in this._Data)
            {
                item.IsSelected.Subscribe(a => { this.Selected_Changed(item, a); });
            }
            // Each pair counts as two faces, so 15 pairs display 30.
            this.txtNumPrint.Text = "読み取り紙面数：" + (this._PrintList.Count * 2).ToString();
        }
        private void btnCheckAll_Click(object sender, RoutedEventArgs e)
        {
            this._Data.ForEach(s =>
            {
                s.IsSelected.Value = true;
            });
        }
        private void btnClearAll_Click(object sender, RoutedEventArgs e)
        {
            this._Data.ForEach(s =>
            {
                s.IsSelected.Value = false;
            });
        }
        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            bool valid = false;
            // readCnt counts pairs, not faces: with 15 pairs and 16 students exactly 15 rows must
            // be selected, and with 15 pairs and 12 students exactly 12.
            var readCnt = this._PrintList.Count;
            var studentCnt = this._Data.Where(t => t.IsValidStudent).Count();

            if (readCnt == studentCnt)
            {
                if (readCnt == this._Data.Where(s => s.IsSelected.Value).Count())
                {
                    valid = true;
                }
            }
            else if (readCnt < studentCnt)
            {
                if (readCnt == this._Data.Where(s => s.IsSelected.Value).Count())
                {
                    valid = true;
                }
            }
            else if (readCnt > studentCnt)
            {
                if (studentCnt == this._Data.Where(s => s.IsSelected.Value).Count())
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
        private void Selected_Changed(AutoReadNumberFixedBothFaceModel item, bool isChecked)
        {
            // A shallow copy used as a queue; the pair objects are only read, so _PrintList stays
            // intact for later changes.
            var printList = new List<PrintList>();
            this._PrintList.ForEach(s =>
            {
                printList.Add(s);
            });
            // Runs after the flag has changed: if selected rows now outnumber pairs, the row is
            // unchecked again, which re-enters this method through the subscription and
            // redistributes for the smaller selection.
            if (this._PrintList.Count < this._Data.Where(s => s.IsSelected.Value).Count())
            {
                item.IsSelected.Value = false;
                return;
            }
            foreach (var i in this._Data)
            {
                if (i.IsSelected.Value)
                {
                    if (printList.Count > 0)
                    {
                        // Front and back come from the same pair, so a row never receives one
                        // sheet's front with another sheet's back.
                        i.PrintNumberFront.Value = printList[0].Front;
                        i.PrintNumberBack.Value = printList[0].Back;
                        printList.RemoveAt(0);
                    }
                    else
                    {
                        i.PrintNumberFront.Value = null;
                        i.PrintNumberBack.Value = null;
                    }
                }
                else
                {
                    i.PrintNumberFront.Value = null;
                    i.PrintNumberBack.Value = null;
                }
            }
        }
    }
}
