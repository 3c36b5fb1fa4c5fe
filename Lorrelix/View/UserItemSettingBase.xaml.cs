/*
 * Holds the score settings screen for user-defined evaluation items of one grade and subject, in
 * two in-memory lists: per-unit items (three perspectives each) and per-semester summary rows. Two
 * child views show these lists; only one is visible at a time, and both call back into this class
 * through GetData, SetCuttingPoint, AddUnitItem, RemoveUnitItem, SetDefault, Save and Cancel.
 * Edits stay in memory, and deletions of stored items are queued, until Save. Save validates
 * boundaries, writes everything in one transaction, then reloads from the database.
 * LoadFromDatabase first renumbers duplicate unit numbers.
 */
using Lorrelix.Common;
using Lorrelix.DBIO.UserDefine;
using Lorrelix.Dialog;
using Lorrelix.Model;
using SQliteDatabase;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Lorrelix.View
{
    /// <summary>
    /// UserItemSettingBase.xaml の相互作用ロジック
    /// </summary>
    public partial class UserItemSettingBase : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// The enum values double as array indexes: UNIT is 0 and SEMESTER is 1, so
        /// (int)VIEW_TYPE.UNIT selects the by-item control in _uc and the only entry of _ucOption.
        /// </summary>
        public enum VIEW_TYPE { UNIT, SEMESTER };
        /// <summary>
        /// Selects which boundary SetCuttingPoint rewrites: A_B writes ThAtoB and B_C writes
        /// ThBtoC.
        /// </summary>
        public enum CUT_POINT { A_B, B_C };

        /// <summary>
        /// Refresh casts the visible child control to this interface. A child that does not
        /// implement it yields null from the cast, and the call then throws NullReferenceException.
        /// </summary>
        internal interface IRefresh
        {
            void Refresh();
        }

        /// <summary>
        /// Raised only through NotifyPropertyChanged with an empty name, which tells binding
        /// listeners that every property may have changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private const int TYPE_UNIT = 0;
        private const int TYPE_SEMESTER = 1;
        private const int TYPE_MAX = 2;

        //独自項目のデフォルト満点、およびボーダの数値
        private const int INIT_UNIT_MAX_KNOWLEDGE = 40;
        private const int INIT_UNIT_MAX_THINKING = 40;
        private const int INIT_UNIT_MAX_SUBJECTIVE = 20;
        /// <summary>
        /// Each boundary is a fixed share of its maximum: A/B is 80% (32 of 40, 16 of 20) and B/C
        /// is 50% (20 of 40, 10 of 20). The three maximums add up to 100.
        /// </summary>
        private const int INIT_UNIT_AB_KNOWLEDGE = 32;
        private const int INIT_UNIT_BC_KNOWLEDGE = 20;
        private const int INIT_UNIT_AB_THINKING = 32;
        private const int INIT_UNIT_BC_THINKING = 20;
        private const int INIT_UNIT_AB_SUBJECTIVE = 16;
        private const int INIT_UNIT_BC_SUBJECTIVE = 10;
        //学期のデフォルト満点、およびボーダの数値
        private const int INIT_SEMESTER_MAX = 100;
        /// <summary>
        /// Semester defaults use the same 80% and 50% shares of a 100-point maximum.
        /// </summary>
        private const int INIT_SEMESTER_AB = 80;
        private const int INIT_SEMESTER_BC = 50;
        //評価基準の評価材の重み付けのデフォルト値
        private const int INIT_UNIT_A_B = 80;
        private const int INIT_UNIT_B_C = 50;

        /// <summary>
        /// Each UnitData row carries Params in the fixed order knowledge, thinking, subjective.
        /// ValueCheck, SetDefault and Save index Params[0] to Params[2] directly, so every row
        /// needs at least three entries. Both collections are cleared and refilled in place, never
        /// replaced, so references the child views hold stay valid.
        /// </summary>
        ObservableCollection<UserDefinePrintSetting> UnitData = new ObservableCollection<UserDefinePrintSetting>();
        ObservableCollection<UserDefinePrintSetting> SemesterData = new ObservableCollection<UserDefinePrintSetting>();

        /// <summary>
        /// Both controls are added to the same grid on Loaded and stay there. Switching views only
        /// changes their Visibility.
        /// </summary>
        private UserControl[] _uc;
        private UserControl[] _ucOption;

        /// <summary>
        /// Used for the ViewMoving subscription and to forward GoEvaluationSetting to the main
        /// window.
        /// </summary>
        private MainWindow _mw = null;

        /// <summary>
        /// Set only in ChangeView. It decides which collection SetCuttingPoint and SetDefault
        /// change, and which child Refresh redraws.
        /// </summary>
        internal VIEW_TYPE _ViewType;

        /// <summary>
        /// These placeholders are replaced from CurrentTargetModel in UserControl_Loaded before the
        /// first LoadFromDatabase. Every query and write in Save and LoadFromDatabase filters by
        /// Grade and Subject.
        /// </summary>
        private int Grade = 1;
        private int Subject = 1;
        private string GradeString = "1年";
        private string SubjectString = "国語";

        /// <summary>
        /// Ids of stored items removed from UnitData. Their database rows are deleted only in Save,
        /// which clears this list after issuing the deletes.
        /// </summary>
        List<int> RemoveUnitItemIdList = new List<int>();

        private readonly string MSG_CONF_CANCEL = "変更を破棄します。\nよろしいですか？";
        private readonly string MSG_CONF_INIT = "初期値を読み込みます。\nよろしいですか？";
        private readonly string MSG_INFO_SAVE = "変更を保存しました。";
        private readonly string MSG_ERR_VALUE_ORDER = "AとBの境界値は、BとCの境界値より\n大きい値を設定してください。";
        private readonly string MSG_SET_TO_ZERO = "満点がゼロに設定されました。境界値もゼロとして保存します。";
        private readonly string MSG_CONF_SAVE = "設定を保存します。\nよろしいですか？";

        /// <summary>
        /// Builds the child controls and passes this instance so they can call back into it. They
        /// are attached to the grids later, in UserControl_Loaded.
        /// </summary>
        public UserItemSettingBase(MainWindow mw)
        {
            this.InitializeComponent();

            //右パネルのユーザ操作に関するコントロールを作っておく
            this._ucOption = new UserControl[1];
            this._ucOption[0] = new OptUserItemSetting(this);

            //【　ベース　】
            this._uc = new UserControl[2]; //項目別、学期別
            this._uc[(int)VIEW_TYPE.UNIT] = new UserItemSettingByItem(this);
            this._uc[(int)VIEW_TYPE.SEMESTER] = new UserItemSettingEachSemesterAndYear(this);

            this._mw = mw;
            _mw.ViewMoving += Parent_ViewMoving;
        }

        /// <summary>
        /// Order matters here: grade and subject must be read before LoadFromDatabase, because the
        /// load filters by them. ChangeView runs first, so the semester control is hidden before
        /// any data appears.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //操作するユーザコントロールをGridに紐付けて実体化
            //表示パネルのユーザ操作に関するコントロールの表示
            this.grdInputOption.Children.Add(_ucOption[(int)VIEW_TYPE.UNIT]);

            //表示パネルのユーザ操作に関するコントロールを表示
            this.grdInputOperation.Children.Add(this._uc[(int)VIEW_TYPE.UNIT]);
            this.grdInputOperation.Children.Add(this._uc[(int)VIEW_TYPE.SEMESTER]);
            this._ucOption[(int)VIEW_TYPE.UNIT].Visibility = Visibility.Visible;
            //学年科目の取得
            this.Grade = CurrentTargetModel.Instance.Grade;
            this.GradeString = CurrentTargetModel.Instance.GradeString;
            this.Subject = CurrentTargetModel.Instance.Subject;
            this.SubjectString = CurrentTargetModel.Instance.SubjectString;

            this.ChangeView(VIEW_TYPE.UNIT);
            this.LoadFromDatabase();
        }

        private void Parent_ViewMoving(object sender, MainWindow.MoveViewEventArgs e)
        {
            var debag = Visibility;
        }

        //この画面のコントロールの切り替え、内容も更新
        public void ChangeView(VIEW_TYPE viewType)
        {
            this._ViewType = viewType;
            switch (viewType)
            {
                case VIEW_TYPE.UNIT:
                    {
                        this._uc[(int)VIEW_TYPE.UNIT].Visibility = Visibility.Visible;
                        this._uc[(int)VIEW_TYPE.SEMESTER].Visibility = Visibility.Hidden;
                        break;
                    }
                case VIEW_TYPE.SEMESTER:
                    {
                        this._uc[(int)VIEW_TYPE.UNIT].Visibility = Visibility.Hidden;
                        this._uc[(int)VIEW_TYPE.SEMESTER].Visibility = Visibility.Visible;
                        break;
                    }
            }
        }

        /// <summary>
        /// First notifies all bindings on this control, then asks only the visible child to redraw.
        /// The hidden child is not refreshed until a later Refresh while its view is active.
        /// </summary>
        private void Refresh()
        {
            NotifyPropertyChanged();
            if (_ViewType == VIEW_TYPE.UNIT)
            {
                (this._uc[(int)VIEW_TYPE.UNIT] as IRefresh).Refresh();
            }
            else
            {
                (this._uc[(int)VIEW_TYPE.SEMESTER] as IRefresh).Refresh();
            }
        }

        private void NotifyPropertyChanged(string property = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Returns a reference to the field itself, so a caller using a ref local reads the field's
        /// current collection rather than a copy of the reference.
        /// </summary>
        internal ref ObservableCollection<UserDefinePrintSetting> GetData(VIEW_TYPE vt)
        {
            if (vt == VIEW_TYPE.UNIT)
            {
                return ref UnitData; //これを参照にしている人はSetDefault()することで初期値を得ているっぽいので参照返しにしておきます
            }
            else
            {
                return ref SemesterData; //これを参照にしている人はSetDefault()することで初期値を得ているっぽいので参照返しにしておきます
            }
        }

        /// <summary>
        /// Returns the display strings, not the numeric Grade and Subject used for database keys.
        /// </summary>
        internal (string grade, string subject) GetGradeAndSubject()
        {
            return (GradeString, SubjectString);
        }

        /// <summary>
        /// Value is a percentage. Each boundary becomes Math.Round(Max * value / 100); for example,
        /// Max 40 at 75 gives 30, and Max 35 at 75 gives 26.25, which rounds to 26. In the unit
        /// view only rows of the semester shown by the by-item control change; in the semester view
        /// every row changes. Params with Max 0 keep their boundaries.
        /// </summary>
        internal void SetCuttingPoint(CUT_POINT cp, int value)
        {
            if (_ViewType == VIEW_TYPE.UNIT)
            {
                UserItemSettingByItem uc = this._uc[(int)VIEW_TYPE.UNIT] as UserItemSettingByItem;
                //単元
                if (cp == CUT_POINT.A_B)
                {
                    UnitData.Where(s => s.Semester == uc.GetDisplaySemester()).ToList().ForEach(s =>
                    {
                        // Math.Round defaults to rounding halves to even, so Max 25 at 50 gives
                        // 12.5, which rounds to 12 rather than 13.
                        s.Params.Where(t => t.Max > 0).ToList().ForEach(t => t.ThAtoB = (int)Math.Round((t.Max * value) / 100d));
                    });
                }
                else if (cp == CUT_POINT.B_C)
                {
                    UnitData.Where(s => s.Semester == uc.GetDisplaySemester()).ToList().ForEach(s =>
                    {
                        s.Params.Where(t => t.Max > 0).ToList().ForEach(t => t.ThBtoC = (int)Math.Round((t.Max * value) / 100d));
                    });
                }
            }
            else if (_ViewType == VIEW_TYPE.SEMESTER)
            {
                //学期総括
                if (cp == CUT_POINT.A_B)
                {
                    SemesterData.ToList().ForEach(s =>
                    {
                        s.Params.Where(t => t.Max > 0).ToList().ForEach(t => t.ThAtoB = (int)Math.Round((t.Max * value) / 100d));
                    });
                }
                else if (cp == CUT_POINT.B_C)
                {
                    SemesterData.ToList().ForEach(s =>
                    {
                        s.Params.Where(t => t.Max > 0).ToList().ForEach(t => t.ThBtoC = (int)Math.Round((t.Max * value) / 100d));
                    });
                }
            }
            Refresh();
        }

        /// <summary>
        /// Works only in the unit view. The new row gets Id -1, which Save treats as "insert". Its
        /// SeqNumber is one past the highest in the selected row's semester: with 1, 2, 3 present
        /// the new item is 4, and in an empty semester it is 1.
        /// </summary>
        internal void AddUnitItem()
        {
            if (ViewType == VIEW_TYPE.UNIT)
            {
                // 新しく入れる項目は選択しているものと同じ種類にするように
                UserItemSettingByItem uc = this._uc[(int)VIEW_TYPE.UNIT] as UserItemSettingByItem;
                // Only the semester of the selected row is used; it decides which semester
                // receives the new item.
                var (semester, column, unit) = uc.GetSelectedRow();
                ObservableCollection<ScoreParams> scores = new ObservableCollection<ScoreParams>()
                {
                    new ScoreParams{
                        Title = PerspectSetting.Instance.GetString(1,PerspectSetting.STRING_TYPE.LONG),
                        Max=INIT_UNIT_MAX_KNOWLEDGE,
                        ThAtoB=INIT_UNIT_AB_KNOWLEDGE,
                        ThBtoC=INIT_UNIT_BC_KNOWLEDGE
                    },
                    new ScoreParams{
                        Title = PerspectSetting.Instance.GetString(2,PerspectSetting.STRING_TYPE.LONG),
                        Max=INIT_UNIT_MAX_THINKING,
                        ThAtoB=INIT_UNIT_AB_THINKING,
                        ThBtoC=INIT_UNIT_BC_THINKING
                    },
                    new ScoreParams{
                        Title = PerspectSetting.Instance.GetString(3,PerspectSetting.STRING_TYPE.LONG),
                        Max=INIT_UNIT_MAX_SUBJECTIVE,
                        ThAtoB=INIT_UNIT_AB_SUBJECTIVE,
                        ThBtoC=INIT_UNIT_BC_SUBJECTIVE
                    }
                };
                // 枝番は0　または！最後のものにくっつける！
                var q = UnitData.Where(s => s.Semester == semester).OrderByDescending(s => s.SeqNumber);
                // The query is ordered descending, so First is the highest SeqNumber in that
                // semester; zero remains when the semester has no items.
                int seq = 0;
                if (q.Count() > 0)
                {
                    seq = q.First().SeqNumber;
                }

                UnitData.Add(new UserDefinePrintSetting
                {
                    Id = -1,
                    Semester = semester,
                    SeqNumber = seq + 1,
                    Title = "項目名を入力して下さい。",
                    Params = scores
                });
                uc.Refresh();
                Message.Show("ユーザー独自項目を追加しました。\n総合評価基準設定の「評価材の重みづけ設定」を変更して下さい。", MessageType.Information);
            }
        }

        /// <summary>
        /// Removes the selected row and shifts every later SeqNumber in the same semester down by
        /// one, keeping numbers contiguous: removing 2 from 1, 2, 3, 4 leaves 1, 2, 3. Ids never
        /// change.
        /// </summary>
        internal void RemoveUnitItem()
        {
            if (ViewType == VIEW_TYPE.UNIT)
            {
                UserItemSettingByItem uc = this._uc[(int)VIEW_TYPE.UNIT] as UserItemSettingByItem;
                var (semester, _, udps) = uc.GetSelectedRow();
                // Null means no row is selected, and nothing is removed.
                if (udps == null)
                {
                    return;
                }
                int removedSeq = udps.SeqNumber;
                UnitData.Remove(udps);
                //IDは再採番。Idはfix。
                var q = UnitData.Where(s => s.Semester == semester).Where(s => s.SeqNumber > removedSeq);
                q.ToList().ForEach(s =>
                {
                    s.SeqNumber = s.SeqNumber - 1;
                });
                uc.Refresh();

                // A row with Id -1 was never stored, so dropping it from UnitData is enough.
                // Stored rows are queued for deletion at Save.
                if (udps.Id != -1)
                {
                    RemoveUnitItemIdList.Add(udps.Id);
                }

                Message.Show("ユーザー独自項目を削除しました。\n総合評価基準設定の「評価材の重みづけ設定」を変更して下さい。", MessageType.Information);
            }
        }

        /// <summary>
        /// Asks first, then resets only in memory; nothing is written until Save. In the unit view
        /// every row of every semester is reset, not just the displayed semester.
        /// </summary>
        internal void SetDefault()
        {
            if (Message.Show(this.MSG_CONF_INIT, MessageType.JudgmentYesNo) == MessageResult.No)
            {
                return;
            }

            if (_ViewType == VIEW_TYPE.UNIT)
            {
                foreach (var row in UnitData)
                {
                    row.Params[0].Max = INIT_UNIT_MAX_KNOWLEDGE;
                    row.Params[0].ThAtoB = INIT_UNIT_AB_KNOWLEDGE;
                    row.Params[0].ThBtoC = INIT_UNIT_BC_KNOWLEDGE;
                    row.Params[1].Max = INIT_UNIT_MAX_THINKING;
                    row.Params[1].ThAtoB = INIT_UNIT_AB_THINKING;
                    row.Params[1].ThBtoC = INIT_UNIT_BC_THINKING;
                    row.Params[2].Max = INIT_UNIT_MAX_SUBJECTIVE;
                    row.Params[2].ThAtoB = INIT_UNIT_AB_SUBJECTIVE;
                    row.Params[2].ThBtoC = INIT_UNIT_BC_SUBJECTIVE;
                }
            }
            else if (_ViewType == VIEW_TYPE.SEMESTER)
            {
                // フォームに取ることはしないがデフォルトの満点を参照する
                List<SQliteDatabase.SettingPrint> SettingPrints = AppDataManeger.GetInstance().GetList<SQliteDatabase.SettingPrint>(new SQliteDatabase.SettingPrint { });
                foreach (var row in SemesterData)
                {
                    for (int i = 0; i < row.Params.Count; i++)
                    {
                        // Params index i maps to view number i + 1. A perspective is reset to
                        // 100/80/50 only when a SettingPrint row exists for that semester and
                        // view; other perspectives keep their values.
                        if (SettingPrints.Where(s => s.Semester == row.Semester).Where(s => s.View == (i + 1)).ToList().Count() > 0)
                        {
                            row.Params[i].Max = INIT_SEMESTER_MAX;
                            row.Params[i].ThAtoB = INIT_SEMESTER_AB;
                            row.Params[i].ThBtoC = INIT_SEMESTER_BC;
                        }
                    }
                }
            }
            Refresh();
        }

        //ボーダ値に矛盾がないか、満点が0になっているけどボーダは0じゃないものがないかチェック
        private (bool valueCheck, bool valueSetZero) ValueCheck()
        {
            bool valueCheck = true;
            bool valueSetZero = false;
            foreach (var UnitRow in UnitData)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (UnitRow.Params[i].Max == 0)
                    {
                        if (UnitRow.Params[i].ThAtoB != 0
                            || UnitRow.Params[i].ThBtoC != 0)
                        {
                            //満点がゼロの時は
                            UnitRow.Params[i].ThAtoB = 0;
                            UnitRow.Params[i].ThBtoC = 0;
                            valueSetZero = true;
                        }
                    }
                    else if (UnitRow.Params[i].ThAtoB <= UnitRow.Params[i].ThBtoC)
                    {
                        valueCheck = false;
                    }
                }
            }
            foreach (var SemesterRow in SemesterData)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (SemesterRow.Params[i].Max == 0)
                    {
                        if (SemesterRow.Params[i].ThAtoB != 0
                            || SemesterRow.Params[i].ThBtoC != 0)
                        {
                            //満点がゼロの時は
                            SemesterRow.Params[i].ThAtoB = 0;
                            SemesterRow.Params[i].ThBtoC = 0;
                            valueSetZero = true;
                        }
                    }
                    else if (SemesterRow.Params[i].ThAtoB <= SemesterRow.Params[i].ThBtoC)
                    {
                        valueCheck = false;
                    }
                }
            }
            return (valueCheck, valueSetZero);
        }

        internal bool Save()
        {
            // Validation runs before the confirmation dialog, so any zeroed boundaries stay in
            // memory even if the user then answers No.
            var (valueCheck, valueSetZero) = ValueCheck();
            if (!valueCheck)
            {
                Message.Show(this.MSG_ERR_VALUE_ORDER, MessageType.Information);
                return false;
            }
            if (valueSetZero)
            {
                // ボーダ以外の数値の再描画
                Refresh();
                Message.Show(this.MSG_SET_TO_ZERO, MessageType.Information);
            }

            if (Message.Show(this.MSG_CONF_SAVE, MessageType.JudgmentYesNo) == MessageResult.No)
            {
                return false;
            }

            bool materialWeightModified = false;
            AppMainManeger Manager = AppMainManeger.GetInstance();
            //トランザクションを始める
            Manager.BeginTransaction();
            try
            {
                foreach (var unitData in UnitData)
                {
                    //ユーザ設定項目を登録
                    if (unitData.Id == -1)
                    {
                        // 新規記録
                        if (Manager.Insert<UserItemSetting>(new UserItemSetting
                        {
                            Grade = Grade,
                            Subject = Subject,
                            Unit = unitData.SeqNumber,
                            Semester = unitData.Semester,
                            Name = unitData.Title,
                            ScoreOfKnowledge = unitData.Params[0].Max,
                            ScoreOfThinking = unitData.Params[1].Max,
                            ScoreOfSubjective = unitData.Params[2].Max,
                            AbBoundaryOfKnowledge = unitData.Params[0].ThAtoB,
                            BcBoundaryOfKnowledge = unitData.Params[0].ThBtoC,
                            AbBoundaryOfThinking = unitData.Params[1].ThAtoB,
                            BcBoundaryOfThinking = unitData.Params[1].ThBtoC,
                            AbBoundaryOfSubjective = unitData.Params[2].ThAtoB,
                            BcBoundaryOfSubjective = unitData.Params[2].ThBtoC
                        }) != 1)
                        {
                            // An affected-row count other than 1 counts as failure and aborts
                            // through the catch block.
                            throw new Exception("ユーザ独自項目設定の登録に失敗しました。");
                        }
                        materialWeightModified = true; //評価基準設定の評価材重み付けの見直しが必要になるフラグ
                    }
                    else
                    {
                        //最後＋1で変更しているはずなので単純にupdate
                        if (Manager.Update(new UserItemSetting
                        {
                            UserItemId = unitData.Id,
                            Unit = unitData.SeqNumber,
                            Semester = unitData.Semester,
                            Name = unitData.Title,
                            ScoreOfKnowledge = unitData.Params[0].Max,
                            ScoreOfThinking = unitData.Params[1].Max,
                            ScoreOfSubjective = unitData.Params[2].Max,
                            AbBoundaryOfKnowledge = unitData.Params[0].ThAtoB,
                            BcBoundaryOfKnowledge = unitData.Params[0].ThBtoC,
                            AbBoundaryOfThinking = unitData.Params[1].ThAtoB,
                            BcBoundaryOfThinking = unitData.Params[1].ThBtoC,
                            AbBoundaryOfSubjective = unitData.Params[2].ThAtoB,
                            BcBoundaryOfSubjective = unitData.Params[2].ThBtoC
                        }) != 1)
                        {
                            throw new Exception("ユーザ独自項目設定の更新に失敗しました。");
                        }
                    }
                }
                // Removing stored items, like inserting new ones, marks the material weights as
                // needing regeneration after the commit.
                foreach (var id in RemoveUnitItemIdList)
                {
                    Manager.Delete<UserItemSetting>(new UserItemSetting { UserItemId = id });
                    materialWeightModified = true;
                }
                RemoveUnitItemIdList.Clear();

                // ユーザ学期別設定項目（DELETEしてから1章ごとに3件（観点数はベースにあるので3固定）を３章分INSERT）
                Manager.DeleteAll<UserItemSemesterSetting>(new UserItemSemesterSetting { Grade = this.Grade, Subject = this.Subject });
                foreach (var semesterData in SemesterData)
                {
                    var UserItemSemesterSetting = new UserItemSemesterSetting()
                    {
                        Grade = this.Grade,
                        Subject = this.Subject,
                        Semester = semesterData.Semester
                    };
                    // One object is reused; its View, Score and boundaries are set before each of
                    // the three Insert calls.
                    UserItemSemesterSetting.View = ConstView.Knowlage.Id;
                    UserItemSemesterSetting.Score = semesterData.Params[0].Max;
                    UserItemSemesterSetting.AbBoundary = semesterData.Params[0].ThAtoB;
                    UserItemSemesterSetting.BcBoundary = semesterData.Params[0].ThBtoC;
                    Manager.Insert(UserItemSemesterSetting);
                    UserItemSemesterSetting.View = ConstView.Thinking.Id;
                    UserItemSemesterSetting.Score = semesterData.Params[1].Max;
                    UserItemSemesterSetting.AbBoundary = semesterData.Params[1].ThAtoB;
                    UserItemSemesterSetting.BcBoundary = semesterData.Params[1].ThBtoC;
                    Manager.Insert(UserItemSemesterSetting);
                    UserItemSemesterSetting.View = ConstView.Subjective.Id;
                    UserItemSemesterSetting.Score = semesterData.Params[2].Max;
                    UserItemSemesterSetting.AbBoundary = semesterData.Params[2].ThAtoB;
                    UserItemSemesterSetting.BcBoundary = semesterData.Params[2].ThBtoC;
                    Manager.Insert(UserItemSemesterSetting);
                }

                //既存のcommitは呼ばれないのでcommitはここのみ
                Manager.CommitTransaction();
            }
            catch (Exception e)
            {
                //ロールバックしておく
                Manager.RollbackTransaction();
                Log.Error(e);
                return false;
            }

            // Runs only after a successful commit and outside the transaction, and only when items
            // were inserted or deleted.
            if (materialWeightModified)
            {
                DBInitalize.InitMaterialWeightSetting(Grade, Subject);
                materialWeightModified = false;
            }
            // Reloading replaces the Id -1 placeholders with the ids the database assigned, so a
            // second Save updates these rows instead of inserting them again.
            LoadFromDatabase();

            Refresh();

            ///【　この画面で更新したボーダ値を見ることになる画面　】
            ///基準表の記載項目の表示（未返却者リスト出力、詳細成績表出力、通知表所見記載）
            ///エクスポート画面の表示
            ///児童生徒情報画面の表示
            DisplayControlInfo.SetInitFlg(DisplayControlInfo.InitScreenNo.ComprehensiveEvaluationSetting);
            Message.Show(MSG_INFO_SAVE, MessageType.Information);
            return true;
        }

        /// <summary>
        /// Answering Yes discards in-memory edits by reloading both collections from the database.
        /// </summary>
        internal void Cancel()
        {
            if (Message.Show(this.MSG_CONF_CANCEL, MessageType.JudgmentYesNo) == MessageResult.Yes)
            {
                LoadFromDatabase();
                Refresh();
            }
        }

        internal VIEW_TYPE ViewType { get => _ViewType; }

        internal void GoEvaluationSetting()
        {
            this._mw.GoEvaluationSetting();
        }


        #region privateMethods

        // 項目数が変わった時に持っていた評価値の対応がずれないように通番のIDを変更する処理
        // 再採番したらmaterialWeight再登録。再採番したら元テーブルも再登録
        private void FixMaterialWeightNumber(ref List<UserItemSetting> userItemSettings)
        {
            bool needFix = false;
            // 校種、学年、科目、学期
            AppMainManeger Manager = AppMainManeger.GetInstance();
            // Filters by CurrentTargetModel's grade and subject rather than the Grade and Subject
            // fields.
            List<MaterialWeightSetting> mws = Manager.GetList<MaterialWeightSetting>(new MaterialWeightSetting { Grade = CurrentTargetModel.Instance.Grade, Subject = CurrentTargetModel.Instance.Subject });
            for (int semester = 1; semester < 4; semester++)
            {
                var userItems = userItemSettings.Where(s => s.Semester == semester);

                var groupedNumber = userItems.GroupBy(s => s.Unit).Where(s => s.Count() > 1).Select(s => s.Key).ToList();
                foreach (var unitNumber in groupedNumber)
                {
                    needFix = true;
                    int newNumber = 0;
                    var spUI = userItems.Where(s => s.Unit == unitNumber).ToList();
                    var spMW = mws.Where(s => s.Semester == semester).Where(s => s.Unit == unitNumber).ToList();
                    var loopCount = spMW.Count();
                    for (int i = 0; i < loopCount; i++) //評価材重みづけ数＝モデル章数。ユーザ設定項目の重み付け数はモデル章数＋ユーザ章数になるを利用
                    {
                        if (i == 0)
                        {
                            // A null Unit yields -1, so numbering then starts at 0.
                            newNumber = spMW.ElementAt(0).Unit ?? -1;
                            newNumber++;
                        }
                        else
                        {
                            MaterialWeightSetting mw = spMW[i];
                            UserItemSetting up = spUI[i];
                            mw.Unit = newNumber;
                            up.Unit = newNumber;
                            newNumber++;
                        }
                    }
                }
            }

            // 項目追加削除が行われた場合だけ上書きしている
            if (needFix)
            {
                // テーブルを空にして、保持しているデータをINSERT
                Manager.DeleteAll<MaterialWeightSetting>(new MaterialWeightSetting { Grade = CurrentTargetModel.Instance.Grade, Subject = CurrentTargetModel.Instance.Subject });
                foreach (var mw in mws)
                {
                    Manager.Insert(mw);
                }
                Manager.DeleteAll<UserItemSetting>(new UserItemSetting { Grade = CurrentTargetModel.Instance.Grade, Subject = CurrentTargetModel.Instance.Subject });
                foreach (var up in userItemSettings)
                {
                    Manager.Insert(up);
                }
            }
        }

        /// <summary>
        /// Rebuilds UnitData and SemesterData from the database. The user item list is first
        /// renumbered by FixMaterialWeightNumber, then sorted by semester and unit. Null score
        /// fields on an item fall back to the INIT_UNIT defaults through the (int?) cast and ??.
        /// </summary>
        private void LoadFromDatabase()
        {
            AppMainManeger Manager = AppMainManeger.GetInstance();
            UnitData.Clear();

            var UserItemSettings = Manager.GetList<UserItemSetting>(new UserItemSetting { Grade = Grade, Subject = Subject });
            FixMaterialWeightNumber(ref UserItemSettings);

            //ソートしておくとユーザー独自項目を追加したとき一番最後にもってこれます
            UserItemSettings = UserItemSettings.OrderBy((s) => { return s.Semester; }).ThenBy((s) => { return s.Unit; }).ToList();

            // 独自項目の表示初期化
            foreach (var UserItemSetting in UserItemSettings)
            {
                UnitData.Add(new UserDefinePrintSetting
                {
                    Id = (int)UserItemSetting.UserItemId,
                    SeqNumber = (int)UserItemSetting.Unit,
                    Semester = (int)UserItemSetting.Semester,
                    Title = UserItemSetting.Name,
                    Params = new ObservableCollection<ScoreParams>()
                    {
                        new ScoreParams {
                            Title = "知識・技能",
                            Max =  (int?)UserItemSetting.ScoreOfKnowledge ?? INIT_UNIT_MAX_KNOWLEDGE,
                            ThAtoB =  (int?)UserItemSetting.AbBoundaryOfKnowledge ?? INIT_UNIT_AB_KNOWLEDGE,
                            ThBtoC = (int?)UserItemSetting.BcBoundaryOfKnowledge ?? INIT_UNIT_BC_KNOWLEDGE
                            },
                        new ScoreParams{
                            Title = "思考・判断・表現",
                            Max = (int?)UserItemSetting.ScoreOfThinking ?? INIT_UNIT_MAX_THINKING,
                            ThAtoB = (int?)UserItemSetting.AbBoundaryOfThinking ?? INIT_UNIT_AB_THINKING,
                            ThBtoC = (int?)UserItemSetting.BcBoundaryOfThinking ?? INIT_UNIT_BC_THINKING
                        },
                        new ScoreParams{
                            Title = "主体的に学習に取り組む態度",
                            Max = (int?)UserItemSetting.ScoreOfSubjective ?? INIT_UNIT_MAX_SUBJECTIVE,
                            ThAtoB =  (int?)UserItemSetting.AbBoundaryOfSubjective ?? INIT_UNIT_AB_SUBJECTIVE,
                            ThBtoC =  (int?)UserItemSetting.BcBoundaryOfSubjective ?? INIT_UNIT_BC_SUBJECTIVE
                        },
                    }
                });
            }

            //学期別総括項目の初期表示化
            SemesterData.Clear();
            // Queries semesters 0 to 3, and adds a row only for semesters that have stored
            // settings. Knowledge and thinking are cast without a null check, so a semester with
            // rows must include both. Subjective falls back to 100/80/50 when its row is missing.
            for (int semester = 0; semester < 4; semester++)
            {
                var sems = Manager.GetList<UserItemSemesterSetting>(new UserItemSemesterSetting { Grade = Grade, Subject = Subject, Semester = semester });
                if (sems.Count() != 0)
                {
                    var knowlages = sems.Find((o) => { return o.View == ConstView.Knowlage.Id; });
                    var thinkings = sems.Find((o) => { return o.View == ConstView.Thinking.Id; });
                    var subjectives = sems.Find((o) => { return o.View == ConstView.Subjective.Id; });
                    // Semester rows get SeqNumber 0 and no Id; Save rewrites this table by grade
                    // and subject, not by Id.
                    SemesterData.Add(new UserDefinePrintSetting
                    {
                        SeqNumber = 0,
                        Semester = semester,
                        Params = new ObservableCollection<ScoreParams>
                            {
                                new ScoreParams
                                {
                                    Title="知識・技能",
                                    Max=(int)knowlages.Score,
                                    ThAtoB=(int)knowlages.AbBoundary,
                                    ThBtoC=(int)knowlages.BcBoundary
                                },
                                new ScoreParams
                                {
                                    Title="思考・判断・表現",
                                    Max=(int)thinkings.Score,
                                    ThAtoB=(int)thinkings.AbBoundary,
                                    ThBtoC=(int)thinkings.BcBoundary
                                },
                                new ScoreParams
                                {
                                    Title="主体的に学習に取り組む態度",
                                    Max=(int?)subjectives?.Score ?? INIT_SEMESTER_MAX,
                                    ThAtoB=(int?)subjectives?.AbBoundary ?? INIT_SEMESTER_AB,
                                    ThBtoC=(int?)subjectives?.BcBoundary ?? INIT_SEMESTER_BC
                                }
                            }
                    });
                }
            }

        }

        #endregion privateMethods
    }
}
