/*
 * Thin wrapper that shows the current grade and subject and passes each data operation to the
 * embedded UserItemView. Update initializes it for a semester and a class list, Save returns its
 * success flag, Cancel reloads its data to discard edits, and GetRequiedSaving reports whether it
 * holds unsaved changes.
 */
using Lorrelix.Model;
using Lorrelix.View.SubT1.UserItemView;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// UserSpecificInput.xaml の相互作用ロジック
    /// </summary>
    public partial class UserSpecificInput : UserControl
    {
        private UserSpecificInputBase _parent = null;
        public UserSpecificInput(UserSpecificInputBase parent)
        {
            InitializeComponent();
            this._parent = parent;
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // These are set only on load, so later changes to the current target do not show here.
            this.txtGrade.Text = CurrentTargetModel.Instance.GradeString;
            this.txtSubject.Text = CurrentTargetModel.Instance.SubjectString;
        }
        public void Update(int semeseter, int[] classes)
        {
            this.UserItemView.Init(semeseter, classes);
        }
        public bool Save()
        {
            return this.UserItemView.Save();
        }
        public void Cancel()
        {
            this.UserItemView.ReloadData();
        }
        internal bool GetRequiedSaving()
        {
            return this.UserItemView.GetRequiredSaving();
        }
    }

}
