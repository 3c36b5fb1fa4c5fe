/*
 * Stacks several child evaluation-setting panels in one grid and shows only the one matching the
 * evaluation type chosen in a combo box. The constructor builds four panels and four labels when
 * the current material is WP, and three of each otherwise. On Loaded, the labels are bound to the
 * combo, the panels are added, grade and subject come from the parent, and the saved selection is
 * restored. Later selection changes are written back to the parent. The GetData methods reload the
 * parent's data into fields, and Refresh forwards to each child panel.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// ComprehensiveEvaluationSettingIndipendBase.xaml の相互作用ロジック
    /// </summary>
    public partial class ComprehensiveEvaluationSettingIndependentBase : UserControl, ComprehensiveEvaluationSettingBase.IRefresh
    {
        private const int TYPE_EVAL_1 = 0;
        private const int TYPE_EVAL_2 = 1;
        private const int TYPE_EVAL_3 = 2;
        private const int TYPE_EVAL_4 = 3;
        private const int TYPE_EVAL_MAX = 4;

        /// <summary>
        /// These values serve as both the _uc array indices and the combo dictionary keys, so a key
        /// selects the panel at the same index.
        /// </summary>
        private const int TYPE_EVAL_1_TASSEI = 0;
        private const int TYPE_EVAL_2_TASSEI = 1;
        private const int TYPE_EVAL_3_TASSEI = 2;
        private const int TYPE_EVAL_MAX_TASSEI = 3;

        /// <summary>
        /// Each member's value equals a panel index, which lets the cast of SelectedValue pick the
        /// panel directly. TYPE_4 (3) only has a panel in the WP layout.
        /// </summary>
        internal enum EVAL_TYPE
        {
            TYPE_1 = TYPE_EVAL_1,
            TYPE_2 = TYPE_EVAL_2,
            TYPE_3 = TYPE_EVAL_3,
            TYPE_4 = TYPE_EVAL_4,
        }

        private Dictionary<int, string> cmbEvalTypeItems {get;set;}
        private ComprehensiveEvaluationSettingBase _parent;
        /// <summary>
        /// Stays false while Loaded restores the saved index, so the SelectionChanged raised by
        /// that restore does not write the value straight back to the parent.
        /// </summary>
        private bool Initialized = false;
        private UserControl[] _uc;

        private List<List<string>> Data_2 = null;
        private List<List<List<string>>> Data_3 = null;
        private List<List<List<List<string>>>> Data_4 = null;

        public ComprehensiveEvaluationSettingIndependentBase(ComprehensiveEvaluationSettingBase parent)
        {
            this.InitializeComponent();
            _parent = parent;
            if (Model.CurrentTargetModel.Instance.Material == Common.Materials.TYPE.WP)
            {
                // Length is 3 + 1 = 4, one slot per WP evaluation type.
                _uc = new UserControl[(TYPE_EVAL_MAX_TASSEI + 1)];

                _uc[TYPE_EVAL_1_TASSEI] = new ComprehensiveEvaluationSettingIndependent1(this);
                _uc[TYPE_EVAL_2_TASSEI] = new ComprehensiveEvaluationSettingIndependent2(this);
                _uc[TYPE_EVAL_3_TASSEI] = new ComprehensiveEvaluationSettingIndependent3(this);
                _uc[TYPE_EVAL_MAX_TASSEI] = new ComprehensiveEvaluationSettingIndependent4(this);

                cmbEvalTypeItems = new Dictionary<int, string>
                {
                    {TYPE_EVAL_1_TASSEI,"プリントの問題のみで評価" },
                    {TYPE_EVAL_2_TASSEI,"プリントの問題＋「学習の計画と記録」で評価" },
                    {TYPE_EVAL_3_TASSEI,"プリントの問題＋他の2観点で評価" },
                    {TYPE_EVAL_MAX_TASSEI,"プリントの問題＋「学習の計画と記録」＋他の2観点で評価" },
                };
            }
            else
            {
                // Length is 2 + 1 = 3. Slots 0 and 1 hold separate instances of the same panel
                // type.
                _uc = new UserControl[(TYPE_EVAL_3_TASSEI + 1)];

                _uc[TYPE_EVAL_1_TASSEI] = new ComprehensiveEvaluationSettingIndependent1(this);
                _uc[TYPE_EVAL_2_TASSEI] = new ComprehensiveEvaluationSettingIndependent1(this);
                _uc[TYPE_EVAL_3_TASSEI] = new ComprehensiveEvaluationSettingIndependent3(this);

                cmbEvalTypeItems = new Dictionary<int, string>
                {
                    {TYPE_EVAL_1_TASSEI,"「学習の計画と記録」を使用しない" },
                    {TYPE_EVAL_2_TASSEI,"「学習の計画と記録」のみで評価" },
                    {TYPE_EVAL_3_TASSEI,"「学習の計画と記録」＋他の２観点で評価" },
                };
            }
        }

        internal void ChangeView(EVAL_TYPE et)
        {
            // Hidden keeps each panel's layout space, so panels stacked in the same grid cell all
            // keep their size while only one is drawn. An index of 3 on the three-panel layout
            // throws IndexOutOfRangeException.
            _uc.ToList().ForEach(s => s.Visibility = Visibility.Hidden);
            _uc[(int)et].Visibility = Visibility.Visible;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            cmbEvalType.ItemsSource = cmbEvalTypeItems;
            foreach (var u in _uc) { grdOperation.Children.Add(u); }

            var (grade, subject) = _parent.GetGradeAndSubject();
            txtGrade.Text = grade;
            txtSubject.Text = subject;

            // The first panel is shown first. Assigning SelectedIndex next raises
            // SelectionChanged, which then switches to the saved type.
            ChangeView(EVAL_TYPE.TYPE_1);
            cmbEvalType.SelectedIndex = _parent.GetDataIndipendType();
            Initialized = true;
        }

        /// <summary>
        /// Set protected member value as reference.
        /// </summary>
        internal ref List<List<string>> GetData_2()
        {
            // The returned ref points at this control's field, not at the parent's storage. Each
            // call first overwrites the field with the parent's current list.
            this.Data_2 = ((this == null) ? null : _parent.GetDataIndipend_2());
            return ref Data_2;
        }

        /// <summary>
        /// Set protected member value as reference.
        /// </summary>
        internal ref List<List<List<string>>> GetData_3()
        {
            this.Data_3 = ((this == null) ? null : _parent.GetDataIndipend_3());
            return ref Data_3;
        }

        /// <summary>
        /// Set protected member value as reference.
        /// </summary>
        internal ref List<List<List<List<string>>>> GetData_4()
        {
            this.Data_4 = ((this == null) ? null : _parent.GetDataIndipend_4());
            return ref Data_4;
        }

        private void cmbEvalType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var e1 = ((EVAL_TYPE)cmbEvalType.SelectedValue);
            // The parent's method returns a ref, so this assignment stores the index in the
            // parent.
            if(Initialized) { _parent.GetDataIndipendType() = cmbEvalType.SelectedIndex; }

            ChangeView(e1);
        }

        /// <summary>
        /// The child panels implement this so that Refresh can reach them.
        /// </summary>
        internal interface IRefresh
        {
            void Refresh();
        }

        public void Refresh()
        {
            // The foreach casts each panel to IRefresh, so a panel that does not implement it
            // throws InvalidCastException.
            foreach (IRefresh u in _uc) { u.Refresh(); }
        }
    }
}
