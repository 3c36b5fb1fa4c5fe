/*
 * Hosts the B-parameter settings screen. It has one option panel and four child views: achievement
 * or work print, each by unit or by semester and year, with one child visible at a time. On Loaded
 * it copies the grade and subject from CurrentTargetModel and fills UnitData and SemesterData
 * before adding the children, which read them through GetData. Children call SetCuttingPoint,
 * SetDefault, Save and Cancel, which change the shared collections, set or clear IsEditted, and
 * refresh the visible child through IRefresh. While IsEditted is set, Parent_ViewMoving refuses to
 * let MainWindow leave the screen.
 */
using Lorrelix.Common;
using Lorrelix.DBIO.BPrint;
using Lorrelix.Dialog;
using Lorrelix.Model;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// ParaprintSettingBase.xaml の相互作用ロジック（Bパラ設定）
    /// </summary>
    public partial class ParaprintSettingBase : UserControl
    {
        /// <summary>
        /// VIEW_TYPE chooses between the per-unit rows and the semester and year rows, and
        /// CUT_POINT chooses which boundary SetCuttingPoint writes.
        /// </summary>
        public enum VIEW_TYPE { UNIT, SEMESTER };
        public enum CUT_POINT { A_B, B_C };

        /// <summary>
        /// Refresh casts each visible child in _uc to this interface, so any control placed in _uc
        /// must implement it or the cast throws.
        /// </summary>
        internal interface IRefresh
        {
            void Refresh();
        }

        // _uc の並び：学習の達成（単元、年/期）、ワークプリント（単元、年/期）
        private const int TYPE_TASSEI_UNIT = 0;
        private const int TYPE_TASSEI_SEMESTER = 1;
        private const int TYPE_WP_UNIT = 2;
        private const int TYPE_WP_SEMESTER = 3;

        private readonly string MSG_CONF_CANCEL = "変更を破棄します。\nよろしいですか？";
        private readonly string MSG_CONF_INIT = "初期値を読み込みます。\nよろしいですか？";
        private readonly string MSG_CONF_SAVE = "設定を保存します。\nよろしいですか？";
        private readonly string MSG_INFO_SAVE = "変更を保存しました。";
        private readonly string MSG_ERR_SAVE = "設定の保存に失敗しました。";

        private UserControl[] _uc;
        private UserControl[] _ucOption;
        private MainWindow _mw;

        /// <summary>
        /// Holds only WP or TASSEI after construction, and decides which pair of children
        /// ChangeView chooses from.
        /// </summary>
        private Materials.TYPE Material;
        private VIEW_TYPE ViewType = VIEW_TYPE.UNIT;
        /// <summary>
        /// Set by SetEditted, SetCuttingPoint and SetDefault. Cleared only after a successful Save
        /// or a confirmed Cancel.
        /// </summary>
        private bool IsEditted = false;

        private int Grade = 1;
        private int Subject = 1;
        private string GradeString = "";
        private string SubjectString = "";
        private string MaterialString = "";

        /// <summary>
        /// Load clears and refills these same instances, so children that took them from GetData
        /// see new rows without rebinding.
        /// </summary>
        private ObservableCollection<BPrintSetting> UnitData = new ObservableCollection<BPrintSetting>();
        private ObservableCollection<BPrintSetting> SemesterData = new ObservableCollection<BPrintSetting>();

        public ParaprintSettingBase(MainWindow mw)
        {
            InitializeComponent();

            // ワークプリント以外は学習の達成の画面で表示する
            Material = CurrentTargetModel.Instance.Material == Materials.TYPE.WP ? Materials.TYPE.WP : Materials.TYPE.TASSEI;

            _ucOption = new UserControl[1];
            _ucOption[0] = new OptParaprintSetting(this, (int)Material);

            // The slot order must match the TYPE_ constants, because ChangeView indexes _uc by
            // them.
            _uc = new UserControl[4];
            _uc[TYPE_TASSEI_UNIT] = new ParaprintSettingGakusyuuByUnit(this);
            _uc[TYPE_TASSEI_SEMESTER] = new ParaprintSettingGakusyuuEachSemesterAndYear(this);
            _uc[TYPE_WP_UNIT] = new ParaprintSettingWprintByUnit(this);
            _uc[TYPE_WP_SEMESTER] = new ParaprintSettingWprintEachSemesterAndYear(this);

            _mw = mw;
            _mw.ViewMoving += Parent_ViewMoving;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The grade and subject are captured here and used by every later Load and Save call.
            Grade = CurrentTargetModel.Instance.Grade;
            GradeString = CurrentTargetModel.Instance.GradeString;
            Subject = CurrentTargetModel.Instance.Subject;
            SubjectString = CurrentTargetModel.Instance.SubjectString;
            MaterialString = CurrentTargetModel.Instance.MaterialString;

            // 子コントロールは Loaded で GetData を読むので、先にデータを読み込む
            LoadFromDatabase();

            grdInputOption.Children.Add(_ucOption[0]);
            foreach (var u in _uc)
            {
                grdInputOperation.Children.Add(u);
            }
            _ucOption[0].Visibility = Visibility.Visible;
            // The screen always opens on the by-unit view of the chosen material.
            ChangeView(Material, VIEW_TYPE.UNIT);
        }

        private void Parent_ViewMoving(object sender, MainWindow.MoveViewEventArgs e)
        {
            // 未保存の変更がある時は移動を止める（MainWindow が確認する）
            if (Visibility == Visibility.Visible && IsEditted)
            {
                // Only a visible screen with unsaved edits blocks the move; otherwise MovePermit
                // is left as MainWindow set it.
                e.MovePermit = false;
            }
        }

        public void ChangeView(VIEW_TYPE viewType)
        {
            ChangeView(Material, viewType);
        }

        public void ChangeView(Materials.TYPE material, VIEW_TYPE viewType)
        {
            ViewType = viewType;
            int index;
            if (material == Materials.TYPE.WP)
            {
                // Example: WP with SEMESTER gives index 3, and TASSEI with UNIT gives index 0.
                index = viewType == VIEW_TYPE.UNIT ? TYPE_WP_UNIT : TYPE_WP_SEMESTER;
            }
            else
            {
                index = viewType == VIEW_TYPE.UNIT ? TYPE_TASSEI_UNIT : TYPE_TASSEI_SEMESTER;
            }
            // All four children are hidden first, so exactly one is visible afterwards.
            _uc.ToList().ForEach(s => s.Visibility = Visibility.Hidden);
            _uc[index].Visibility = Visibility.Visible;
        }

        internal ObservableCollection<BPrintSetting> GetData(VIEW_TYPE viewType)
        {
            // Any value other than UNIT returns SemesterData.
            return viewType == VIEW_TYPE.UNIT ? UnitData : SemesterData;
        }

        internal (string, string, string) GetGradeAndSubject()
        {
            return (GradeString, SubjectString, MaterialString);
        }

        internal void SetEditted()
        {
            IsEditted = true;
        }

        internal void SetCuttingPoint(CUT_POINT cp, int value)
        {
            // Only the collection of the current view changes. Refresh then redraws the visible
            // child with the new boundaries.
            ParaprintSettingStore.SetCuttingPoint(GetData(ViewType), cp == CUT_POINT.A_B, value);
            IsEditted = true;
            Refresh();
        }

        internal void SetDefault()
        {
            // Declining leaves the data and IsEditted unchanged.
            if (Message.Show(MSG_CONF_INIT, MessageType.JudgmentYesNo) != MessageResult.Yes)
            {
                return;
            }
            // Only the current view's collection is reset to defaults; the other keeps its edits.
            if (ViewType == VIEW_TYPE.UNIT)
            {
                ParaprintSettingStore.SetDefaultUnit(UnitData);
            }
            else
            {
                ParaprintSettingStore.SetDefaultSemester(SemesterData);
            }
            IsEditted = true;
            Refresh();
        }

        internal bool Save()
        {
            if (Message.Show(MSG_CONF_SAVE, MessageType.JudgmentYesNo) != MessageResult.Yes)
            {
                return false;
            }
            // On failure the edits stay in the collections and IsEditted stays true, so the user
            // can try again or cancel.
            if (!ParaprintSettingStore.Save(Grade, Subject, UnitData, SemesterData))
            {
                Message.Show(MSG_ERR_SAVE, MessageType.Information);
                return false;
            }
            IsEditted = false;
            // Reloading after a save replaces the edited rows with what the database now holds.
            LoadFromDatabase();
            Refresh();
            // 境界値を使う画面は作り直す
            DisplayControlInfo.SetInitFlg(DisplayControlInfo.InitScreenNo.ViewpointSpreadsheet);
            Message.Show(MSG_INFO_SAVE, MessageType.Information);
            return true;
        }

        internal void Cancel()
        {
            // On No nothing changes; on Yes both collections are reloaded, which drops edits in
            // both views.
            if (Message.Show(MSG_CONF_CANCEL, MessageType.JudgmentYesNo) == MessageResult.Yes)
            {
                IsEditted = false;
                LoadFromDatabase();
                Refresh();
            }
        }

        private void LoadFromDatabase()
        {
            ParaprintSettingStore.Load(Grade, Subject, UnitData, SemesterData);
        }

        private void Refresh()
        {
            foreach (var u in _uc)
            {
                // Hidden children are not refreshed here.
                if (u.Visibility == Visibility.Visible)
                {
                    ((IRefresh)u).Refresh();
                }
            }
        }
    }
}
