/*
 * Hosts the selector for the comprehensive-evaluation settings and forwards every user action to
 * the parent object passed to the constructor. Choosing an item in cmbSettingItems is the one
 * route to the parent's ChangeView. Loading, the display button and a pending index from
 * DisplayControlInfo all work by setting SelectedIndex and letting SelectionChanged pick the view.
 * The Save, Cancel and restore-default buttons call the parent, and Save may put the selector back
 * on its first item, depending on the pair the parent returns.
 */
using Lorrelix.Model;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// OptComprehensiveEvaluationSetting.xaml の相互作用ロジック
    /// </summary>
    public partial class OptComprehensiveEvaluationSetting : UserControl
    {
        /// <summary>
        /// 設定項目１の名前
        /// </summary>
        private const string CST_SETTING_NAME_1 = "評価材の重みづけ";
        
        /// <summary>
        /// 設定項目２の名前
        /// </summary>
        private const string CST_SETTING_NAME_2 = "観点の重みづけ";
        
        /// <summary>
        /// 設定項目３の名前
        /// </summary>
        private const string CST_SETTING_NAME_3 = "「主体的」観点の評価基準";

        /// <summary>
        /// 設定項目４の名前
        /// </summary>
        private const string CST_SETTING_NAME_4 = "「主体的」観点の数値換算基準";

        /// <summary>
        /// 設定項目５の名前
        /// </summary>
        private const string CST_SETTING_NAME_5 = "5段階評定の基準";

        /// <summary>
        /// メソッドの持ち主
        /// </summary>
        private ComprehensiveEvaluationSettingBase _parent;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent"></param>
        public OptComprehensiveEvaluationSetting(ComprehensiveEvaluationSettingBase parent)
        {
            InitializeComponent();

            // Every handler below calls through _parent; the constructor stores it as given,
            // without any check.
            this._parent = parent;
        }


        /// <summary>
        /// ロード時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // SelectionChanged fires only when the index actually changes. On first load this
            // shows the first item's view through ChangeView, while a selector already at 0 is not
            // switched again.
            this.cmbSettingItems.SelectedIndex = 0;
        }


        /// <summary>
        /// ボタン押下：総合評価を表示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDisplayComprehensiveEvaluation_Click(object sender, RoutedEventArgs e)
        {
            // The index change raises SelectionChanged, and its ChangeView call, before the next
            // line runs, so ChangeViewOverallJudgement is the last view request of this click.
            this.cmbSettingItems.SelectedIndex = 2;
            this._parent.ChangeViewOverallJudgement();
        }


        /// <summary>
        /// コンボ選択肢変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbSettingItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmb = (ComboBox)sender;
            if (cmb.SelectedIndex == -1)
            {
                return;
            }

            // The casts assume every item is a ComboBoxItem whose Content is a string; any other
            // item throws InvalidCastException here. Trim lets item text with surrounding spaces
            // still match.
            string value = ((string)((ComboBoxItem)cmb.Items.GetItemAt(cmb.SelectedIndex)).Content).Trim();
            if (value == string.Empty)
            {
                return;
            }

            // The item text must equal one of the five name constants. The first match picks the
            // VIEW_TYPE, and text that matches none leaves the current view unchanged.
            if (value == CST_SETTING_NAME_1)
            {
                this._parent.ChangeView(ComprehensiveEvaluationSettingBase.VIEW_TYPE.TYPE_MATERIAL_WEIGHT);
            }
            else if (value == CST_SETTING_NAME_2)
            {
                this._parent.ChangeView(ComprehensiveEvaluationSettingBase.VIEW_TYPE.TYPE_PERSPECT_WEIGHT);
            }
            else if (value == CST_SETTING_NAME_3)
            {
                this._parent.ChangeView(ComprehensiveEvaluationSettingBase.VIEW_TYPE.TYPE_INDIPEND_METHOD);
            }
            else if (value == CST_SETTING_NAME_4)
            {
                this._parent.ChangeView(ComprehensiveEvaluationSettingBase.VIEW_TYPE.TYPE_INDIPEND_CONV);
            }
            else if (value == CST_SETTING_NAME_5)
            {
                this._parent.ChangeView(ComprehensiveEvaluationSettingBase.VIEW_TYPE.TYPE_FIVE_LEVEL_EVAL);
            }
        }


        /// <summary>
        /// 保存ボタンをクリックしたときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            var rt = this._parent.Save();
            bool viewChangeFlg = rt.Item1;
            // Only the pair (false, 0) resets the selector below; any other result leaves the
            // selection where the parent left it.
            int comboIndex = rt.Item2;

            //そもそも切り替えは起きていない
            //comboIndex == 0：「評価材比の重みづけ」であり、特定の画面に切り替える処理を未実装であるため
            if (viewChangeFlg == false && comboIndex == 0)
            {
                //最初の項目に戻す
                this.cmbSettingItems.SelectedIndex = 0;
            }
        }


        /// <summary>
        /// キャンセルボタンをクリック時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this._parent.Cancel();
        }


        /// <summary>
        /// 初期値に戻すボタンをクリックしたときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnReturnToInitialValue_Click(object sender, RoutedEventArgs e)
        {
            this._parent.LoadDefault();
        }


        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool newValue = (bool)e.NewValue;

            //見えるようになったタイミングで表示対象画面タイプが指定されていれば切り替える
            if (newValue == true && DisplayControlInfo.GetInstance().EvaluationSettingIndex > -1)
            {
                // The pending index is applied once and then reset to -1, so hiding and showing
                // the control again does not reselect it. Setting SelectedIndex leaves the actual
                // view switch to SelectionChanged.
                this.cmbSettingItems.SelectedIndex = DisplayControlInfo.GetInstance().EvaluationSettingIndex;
                DisplayControlInfo.GetInstance().EvaluationSettingIndex = -1;
            }
        }
    }
}
