/*
 * Hosts two setting editors, one for ABC-based judgement and one for achievement rate, and lets a
 * combo box choose which one is visible. It keeps both data lists, read from the parent setting
 * control, and hands them to the child controls by reference so their edits land in these lists.
 * The chosen method is written back to the parent through a ref return. Refresh reloads both
 * lists, has each child reload its boxes, then reapplies the stored choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Lorrelix.View
{
    /// <summary>
    /// ComprehensiveEvaluationSetting5StepStandardB.xaml の相互作用ロジック
    /// </summary>
    public partial class ComprehensiveEvaluationSetting5StepStandardB : UserControl, ComprehensiveEvaluationSettingBase.IRefresh
    {
        #region Definition
        private const string CST_SETTING_NAME_1 = "観点別評価のABC判定をもとにした評価";
        private const string CST_SETTING_NAME_2 = "達成率（得点率）による評価";

        /// <summary>
        /// Equals (int)EVAL_TYPE.ABC; the selection handler relies on that.
        /// </summary>
        private const int TYPE_ABC = 0;
        private const int TYPE_RATE = 1;

        /// <summary>
        /// インタフェース
        /// </summary>
        internal interface IRefresh
        {
            void Refresh();
        }

        /// <summary>
        /// 評価方法種別
        /// </summary>
        internal enum EVAL_TYPE
        {
            /// <summary>
            /// Values index _uc, so ABC must stay 0 and RATE 1 to match the order the children are
            /// created in.
            /// </summary>
            ABC,
            RATE
        }
        #endregion

        #region MemberVariables
        ComprehensiveEvaluationSettingBase _parent;

        /// <summary>
        /// Index 0 is the ABC editor and index 1 the rate editor, matching EVAL_TYPE.
        /// </summary>
        private UserControl[] _uc;

        /// <summary>
        /// Shared with the children, which keep the List object returned by GetDataABC or
        /// GetDataRate rather than a copy.
        /// </summary>
        private List<List<int>> SettingDataABC;
        private List<List<int>> SettingDataRate;

        Dictionary<EVAL_TYPE, string> cmbItems;
        #endregion

        #region Constructure
        public ComprehensiveEvaluationSetting5StepStandardB(ComprehensiveEvaluationSettingBase parent)
        {
            InitializeComponent();
            _parent = parent;

            _uc = new UserControl[2];
            _uc[0] = new ComprehensiveEvaluationSetting5StepStandard1(this);
            _uc[1] = new ComprehensiveEvaluationSetting5StepStandard2(this);

            cmbItems = new Dictionary<EVAL_TYPE, string> { { EVAL_TYPE.ABC, CST_SETTING_NAME_1 }, { EVAL_TYPE.RATE, CST_SETTING_NAME_2 } };
            // Items are key/value pairs, so the cast in cmbSettingItems_SelectionChanged needs
            // SelectedValue to be the EVAL_TYPE key.
            cmbSettingItems.ItemsSource = cmbItems;
        }
        #endregion

        #region EventHandler
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Both editors go into the same grid; ChangeView hides the one that is not chosen.
            grd5StepStandardBase.Children.Add(_uc[0]);
            grd5StepStandardBase.Children.Add(_uc[1]);

            (string grade, string subject) = _parent.GetGradeAndSubject();

            txtGrade.Text = grade;
            txtSubject.Text = subject;

            // Children read these lists through GetDataABC and GetDataRate, so they must be set
            // before a child's SetData runs.
            SettingDataABC = _parent.GetDataFiveLevelABC();
            SettingDataRate = _parent.GetDataFiveLevelRate();
            // Changing the index raises cmbSettingItems_SelectionChanged, which shows the matching
            // editor; the stored type is expected to be 0 or 1.
            cmbSettingItems.SelectedIndex = _parent.GetDataFiveLevelType();
        }

        private void cmbSettingItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var chosedItem = (EVAL_TYPE)((sender as ComboBox).SelectedValue);
            // Assigning to the call compiles only because the method returns a ref, so this writes
            // the choice into the parent's stored type.
            _parent.GetDataFiveLevelType() = (int)chosedItem;

            if ((int)chosedItem == TYPE_ABC)
            {
                ChangeView(EVAL_TYPE.ABC);
            }
            else if (chosedItem == EVAL_TYPE.RATE)
            {
                ChangeView(EVAL_TYPE.RATE);
            }
        }
        #endregion

        #region Method

        /// <summary>
        /// 表示対象を切替え
        /// </summary>
        /// <param name="et"> 表示する評価方法 </param>
        private void ChangeView(EVAL_TYPE et)
        {
            // Hides both editors, then shows the chosen one by its enum index.
            _uc.ToList().ForEach(s => s.Visibility = Visibility.Hidden);
            _uc[(int)et].Visibility = Visibility.Visible;
        }

        /// <summary>
        /// ABC判定で定めた判定値を返却
        /// </summary>
        /// <returns> ABC判定で定めた判定値 </returns>
        internal ref List<List<int>> GetDataABC()
        {
            // Returns a reference to the field itself; a child that copies it into its own field
            // keeps the current List and needs Refresh after the field is replaced.
            return ref SettingDataABC;
        }
        /// <summary>
        /// 達成率で定めた判定値を返却
        /// </summary>
        /// <returns> 達成率で定めた判定値 </returns>
        internal ref List<List<int>> GetDataRate()
        {
            return ref SettingDataRate;
        }
        #endregion

        #region Interface
        public void Refresh()
        {
            // The lists are replaced first so that each child's Refresh reads the new ones.
            SettingDataABC = _parent.GetDataFiveLevelABC();
            SettingDataRate = _parent.GetDataFiveLevelRate();
            foreach (IRefresh item in _uc)
            {
                item.Refresh();
            }
            // Reapplied after the children reload, so the editor shown matches the parent's stored
            // type.
            cmbSettingItems.SelectedIndex = _parent.GetDataFiveLevelType();
        }
        #endregion
    }
}
