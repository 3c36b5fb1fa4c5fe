/*
 * Shows the parent's SEMESTER-type print settings in a grid, reloading them when the control loads
 * and on Refresh. The rows are sorted by Semester, and then the first row is moved to the end.
 */
using Lorrelix.Common;
using Lorrelix.DBIO.UserDefine;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Lorrelix.View
{
    public partial class UserItemSettingEachSemesterAndYear : UserControl, UserItemSettingBase.IRefresh
    {
        private UserItemSettingBase _parent = null;
        private ObservableCollection<UserDefinePrintSetting> SettingData;

        public UserItemSettingEachSemesterAndYear(UserItemSettingBase parent)
        {
            InitializeComponent();
            _parent = parent;
        }

        #region IRefrech
        public void Refresh()
        {
            this.SetData();     // 内容を書き直す
            this.dataGrid.Items.Refresh();  // データを再取得
        }
        #endregion

        #region EVENT Loadedイベント
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (string Grade, string Subject) = _parent.GetGradeAndSubject();
            this.txtGrade.Text = Grade;
            this.txtSubject.Text = Subject;
            this.SetData();
        }
        #endregion

        #region
        /// <summary>
        /// 表示データのセット
        /// </summary>
        private void SetData()
        {
            SettingData = _parent.GetData(UserItemSettingBase.VIEW_TYPE.SEMESTER);

            // 学期での並び替え
            SettingData = new ObservableCollection<UserDefinePrintSetting>(SettingData.OrderBy(s => s.Semester));
            // The row with the lowest Semester goes last: semesters 0, 1, 2, 3 display as 1, 2, 3,
            // 0. The parent must return at least one row, since Move(0, -1) on an empty collection
            // throws.
            SettingData.Move(0, SettingData.Count() - 1);
            this.dataGrid.ItemsSource = SettingData;
        }
        #endregion
    }
}
