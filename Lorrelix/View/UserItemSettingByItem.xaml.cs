/*
 * Shows the parent's UNIT-type print settings for one semester in a grid, sorted by SeqNumber. The
 * semester starts at 1 and changes through three radio buttons whose captions are looked up in
 * Radio2Semester; each change rebuilds the grid's collection from the parent. The parent can read
 * the current semester and the selected row back through GetDisplaySemester and GetSelectedRow,
 * and Refresh reloads the same semester.
 */
using Lorrelix.Common;
using Lorrelix.DBIO.UserDefine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace Lorrelix.View
{
    /// <summary>
    /// UserItemSettingByItem.xaml の相互作用ロジック
    /// </summary>
    public partial class UserItemSettingByItem : UserControl, UserItemSettingBase.IRefresh
    {
        private UserItemSettingBase _parent = null;
        private ObservableCollection<UserDefinePrintSetting> SettingData;

        private int Semester = 1;
        /// <summary>
        /// Keys must match the radio buttons' Content text exactly, including the full-width
        /// digits, or the lookup in SemesterCheckChanged throws.
        /// </summary>
        private Dictionary<string, int> Radio2Semester = new Dictionary<string, int> { { "１学期", 1 }, { "２学期", 2 }, { "３学期", 3 } };
        List<RadioButton> SemesterRadios = new List<RadioButton>();

        public UserItemSettingByItem(UserItemSettingBase parent)
        {
            InitializeComponent();
            _parent = parent;
            // The list is filled only after InitializeComponent, so a checked event raised while
            // the XAML loads finds no radios and loads nothing before _parent is set.
            SemesterRadios.Add(rdb1stSemester);
            SemesterRadios.Add(rdb2ndSemester);
            SemesterRadios.Add(rdb3rdSemester);
        }

        #region IRefrech
        public void Refresh()
        {
            this.SetData(Semester);     // 内容を書き直す
            this.dataGrid.Items.Refresh();  // データを再取得
        }
        #endregion

        #region EVENT Loadedイベント
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (string Grade, string Subject) = _parent.GetGradeAndSubject();
            this.txtGrade.Text = Grade;
            this.txtSubject.Text = Subject;
            this.SetData(this.Semester);
        }
        #endregion

        #region EVENT 学期指定
        /// <summary>
        /// Filters by the Semester field and orders by SeqNumber, so the last item of SettingData
        /// holds the highest SeqNumber, which GetSelectedRow relies on.
        /// </summary>
        private void SetData(int semester)
        {
            SettingData = new ObservableCollection<UserDefinePrintSetting>(
                _parent.GetData(UserItemSettingBase.VIEW_TYPE.UNIT)
                .Where(s => s.Semester == this.Semester)
                .OrderBy(s => s.SeqNumber));
            this.dataGrid.ItemsSource = SettingData;
            this.dataGrid.Items.Refresh();  // データを再取得
        }
        private void SemesterCheckChanged(object sender, RoutedEventArgs e)
        {
            foreach (RadioButton r in SemesterRadios)
            {
                if (r.IsChecked.GetValueOrDefault() == true)
                {
                    Semester = Radio2Semester[(string)r.Content];
                    SetData(this.Semester);
                }
            }
        }
        #endregion

        #region IF 選択行情報取得関数
        /// <summary>
        /// 表示学期の取得
        /// </summary>
        /// <returns>選択中の学期(1,2,3)</returns>
        internal int GetDisplaySemester()
        {
            return this.Semester;
        }

        /// <summary>
        /// 選択行の情報を取得
        /// </summary>
        /// <returns>[表示対象学期(1,2,3)、最終行の連番、選択行データ]</returns>
        internal (int, int, UserDefinePrintSetting) GetSelectedRow()
        {
            if (this.dataGrid.SelectedItem == null)
            {
                return (this.Semester, 0, null);
            }
            // A non-null selection means the grid has at least one row, so the last index is
            // valid; for rows with SeqNumber 1, 2 and 5 the middle value returned is 5.
            return (this.Semester, SettingData[SettingData.Count - 1].SeqNumber, (UserDefinePrintSetting)this.dataGrid.SelectedItem);
        }
        #endregion
    }
}
