/*
 * Runs the class-roster screen for one grade. It keeps an in-memory copy of the grade's class
 * setting, its class names and one student list per class, and shows one of four child controls
 * inside grdInputOperation: combined or by-gender layout, each in a view or an edit form.
 * LoadFromDatabase fills studentInfos and ClassSettingInfo. The edit operations (AddRow,
 * RemoveRow, InsertFromExcel, SetClassNum, ChangeFormat) change those lists in place, queue stored
 * student ids to delete in RemoveStudentIdList and set IsRequiredSaving. Save writes everything in
 * one transaction and then reloads; Cancel throws edits away by reloading. While IsRequiredSaving
 * is set and this control is visible, the main window's view change is refused.
 */
using Lorrelix.DBIO;
using Lorrelix.Dialog;
using SQliteDatabase;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Lorrelix.View
{
    /// <summary>
    /// ClassRosterBase.xaml の相互作用ロジック
    /// </summary>
    public partial class ClassRosterBase : UserControl
    {
        /// <summary>
        /// Builds one option panel and the four roster controls, each given this instance and
        /// stored at the index named by its TYPE_ constant. They are only added to the visual tree
        /// in UserControl_Loaded.
        /// </summary>
        public ClassRosterBase(MainWindow mw)
        {
            Console.WriteLine("ClassRosterBase()");
            InitializeComponent();

            _ucOption = new UserControl[1];
            _ucOption[0] = new OptClassRoster(this);

            _uc = new UserControl[4];
            _uc[TYPE_UNITY_VIEW] = new ClassRosterBoysAndGirls(this);
            _uc[TYPE_GENDER_VIEW] = new ClassRosterByGender(this);
            _uc[TYPE_UNITY_EDIT] = new ClassRosterBoysAndGirlsEdit(this);
            _uc[TYPE_GENDER_EDIT] = new ClassRosterByGenderEdit(this);
            _mw = mw;

            // The grade comes from the current target model once, at construction, so one instance
            // edits a single grade for its whole life.
            Grade = Model.CurrentTargetModel.Instance.Grade;

            // The subscription lets Parent_ViewMoving veto navigation away while edits are
            // unsaved.
            _mw.ViewMoving += Parent_ViewMoving;
        }

        /// <summary>
        /// Texts shown through Message dialogs. MSG_ERR_LINIT_NUM embeds MAX_STUDENT_NUM, and
        /// MSG_CONF_REMOVE_CLASS takes one format argument, filled by SetClassNum.
        /// </summary>
        private readonly string MSG_ERR_EXCEL_PAST = "コピーデータが正しくありません。\n名前のみ1列分をコピーして下さい。";
        private readonly string MSG_ERR_LINIT_NUM = "クラス当たりの生徒数は最大" + MAX_STUDENT_NUM + "人までです。";
        private readonly string MSG_CONF_SAVE = "変更を保存しますか？";
        private readonly string MSG_CONF_CANCEL = "変更を破棄しますか？";
        private readonly string MSG_INFO_SAVE = "保存しました。";
        private readonly string MSG_CONF_FORMAT_CHANGE = "現在の名簿を破棄して様式を変更しますか？";
        private readonly string MSG_CONF_REMOVE_CLASS = "クラス数を減らします。\n組番号{0}の名簿が削除されますが、よろしいですか？";

        /// <summary>
        /// MSG_INPUT_PLACEHOLDER is the name given to every blank row that ChangeFormat, AddRow and
        /// SetClassNum create.
        /// </summary>
        public static readonly string MSG_INPUT_PLACEHOLDER = "名前を入力して下さい";
        public static readonly string MSG_INPUT_INIT_NAME = "(未定)";

        private MainWindow _mw;
        internal const int MAX_NUM_CLASS = 12;
        /// <summary>
        /// Holds the grade, the class count (Max) and the roster type. It is null until
        /// LoadFromDatabase runs, and almost every method reads it, so they must not be called
        /// before the Loaded handler.
        /// </summary>
        private ClassSettingInfo ClassSettingInfo = null;
        /// <summary>
        /// The four roster controls, indexed by the TYPE_ constants; ChangeEdit keeps exactly one
        /// of them visible.
        /// </summary>
        private UserControl[] _uc;
        private UserControl[] _ucOption;
        /// <summary>
        /// Class display names keyed by 1-based class number. Save reads keys 1 to Max, so every
        /// class up to Max needs an entry.
        /// </summary>
        private Dictionary<int, string> ClassName = new Dictionary<int, string>();
        /// <summary>
        /// One collection per class: index i holds class i + 1, so GetClassIndex maps Clss onto it.
        /// Its count is kept equal to ClassSettingInfo.Max by LoadFromDatabase, ChangeFormat and
        /// SetClassNum.
        /// </summary>
        private List<ObservableCollection<StudentInfo>> studentInfos = null;
        /// <summary>
        /// Set by every edit. It is cleared only by a successful Save or a confirmed Cancel, and it
        /// blocks view changes in Parent_ViewMoving.
        /// </summary>
        private bool IsRequiredSaving = false;
        /// <summary>
        /// Ids of stored students to delete on the next Save. It is cleared only after a successful
        /// commit, so a failed Save keeps the queue for a retry.
        /// </summary>
        private List<int> RemoveStudentIdList = new List<int>();
        internal enum MODE
        {
            VIEW,
            EDIT
        }
        /// <summary>
        /// Current mode. ChangeEdit sets it, and AddRow and RemoveRow do nothing in VIEW.
        /// </summary>
        private MODE Mode = MODE.VIEW;

        /// <summary>
        /// Indices into _uc; their order differs from the order in which UserControl_Loaded adds
        /// the controls to the grid.
        /// </summary>
        private const int TYPE_UNITY_VIEW = 0;
        private const int TYPE_UNITY_EDIT = 1;
        private const int TYPE_GENDER_VIEW = 2;
        private const int TYPE_GENDER_EDIT = 3;

        /// <summary>
        /// Pasted names longer than 20 characters are cut to their first 20 characters in
        /// InsertFromExcel.
        /// </summary>
        private const int MAX_NAME_LEN = 20;
        /// <summary>
        /// Per-class limit counting all rows of the class, male and female together in the gender
        /// layout.
        /// </summary>
        private const int MAX_STUDENT_NUM = 99;

        /// <summary>
        /// Values accepted by ChangeFormat: 0 selects one combined list per class, and 1 selects
        /// separate male (gender 1) and female (gender 2) lists; combined rows use gender 0.
        /// </summary>
        internal const int ROSTER_UNITY = 0;
        internal const int ROSTER_GENDER = 1;

        public int Grade = 1;
        /// <summary>
        /// Current class, 1-based; the methods clamp it to the range 1 to GetClassNum.
        /// </summary>
        public int Clss = 1;

        /// <summary>
        /// SetClassName skips the unsaved flag while this is true, so name writes made during the
        /// Loaded handler don't mark the roster as changed.
        /// </summary>
        private bool IsLoading = false;

        /// <summary>
        /// Loads data first, because ChangeEdit and the child Init calls read ClassSettingInfo and
        /// studentInfos. Both known roster types open in view mode, and any other stored type
        /// throws.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("ClassRosterBase_Loaded()");
            IsLoading = true;
            LoadFromDatabase();
            grdInputOption.Children.Add(_ucOption[0]);
            grdInputOperation.Children.Add(_uc[TYPE_UNITY_VIEW]);
            grdInputOperation.Children.Add(_uc[TYPE_GENDER_VIEW]);
            grdInputOperation.Children.Add(_uc[TYPE_UNITY_EDIT]);
            grdInputOperation.Children.Add(_uc[TYPE_GENDER_EDIT]);
            if (ClassSettingInfo.RosterType == ROSTER_UNITY)
            {
                ChangeEdit(MODE.VIEW);
            }
            else if (ClassSettingInfo.RosterType == ROSTER_GENDER)
            {
                ChangeEdit(MODE.VIEW);
            }
            else
            {
                throw new Exception("Invalid ClassRoster type.");
            }

            // オプション欄表示
            _ucOption[0].Visibility = Visibility.Visible;
            ((OptClassRoster)(_ucOption[0])).Init(false);

            // The flag is only reset on normal completion; if the handler throws above, it stays
            // true and SetClassName keeps ignoring changes.
            IsLoading = false;
        }

        /// <summary>
        /// Clears MovePermit only when this screen is visible and has unsaved edits; otherwise it
        /// leaves the value set by the sender or other handlers untouched.
        /// </summary>
        private void Parent_ViewMoving(object sender, MainWindow.MoveViewEventArgs e)
        {
            if (Visibility == Visibility.Visible && IsRequiredSaving)
            {
                e.MovePermit = false;
            }
        }
        /// <summary>
        /// Replaces the whole roster with a new layout after confirmation, and only in edit mode.
        /// It returns true when the format changed and false when it was ignored or declined.
        /// </summary>
        public bool ChangeFormat(int rosterType)
        {
            // 名簿確認モードの時は無視
            if (Mode != MODE.EDIT)
            {
                return false;
            }

            if (Message.Show(MSG_CONF_FORMAT_CHANGE, MessageType.JudgmentYesNo) != MessageResult.Yes)
            {
                return false;
            }

            IsRequiredSaving = true;
            // Each row's id is queued before the lists are cleared, so the next Save deletes the
            // old roster from the database.
            foreach (var si in studentInfos)
            {
                foreach (var i in si)
                {
                    RemoveStudentIdList.Add(i.StudentId);
                }
                si.Clear();
            }

            studentInfos.Clear();

            // 新規追加
            if (rosterType == ROSTER_UNITY)
            {
                // The combined layout starts with one placeholder row with gender 0; id -1 marks
                // it as not yet stored.
                studentInfos.Add(new ObservableCollection<StudentInfo>(){
                                new StudentInfo(){
                                    Name = MSG_INPUT_PLACEHOLDER,   // 入力して下さい
                                    Class = 1,
                                    Gender = 0,
                                    Grade = Grade,
                                    No = 1,
                                    StudentId = -1
                                }
                            });
            }
            else if (rosterType == ROSTER_GENDER)
            {
                // The gender layout starts with two placeholder rows, a male (1) and a female (2),
                // each numbered 1 within its own gender.
                studentInfos.Add(new ObservableCollection<StudentInfo>(){
                                new StudentInfo(){
                                    Name = MSG_INPUT_PLACEHOLDER,   // 入力して下さい
                                    Class = 1,
                                    Gender = 1,
                                    Grade = Grade,
                                    No = 1,
                                    StudentId = -1
                                }
                            });
                studentInfos[0].Add(
                                new StudentInfo()
                                {
                                    Name = MSG_INPUT_PLACEHOLDER,   // 入力して下さい
                                    Class = 1,
                                    Gender = 2,
                                    Grade = Grade,
                                    No = 1,
                                    StudentId = -1
                                });
            }

            // The int argument is mapped to the roster type enum: 0 selects UNITY, and any other
            // value, not only 1, selects GENDER.
            if (rosterType == 0)
            {
                ClassSettingInfo.RosterType = ClassSettingInfo.ROSTER_TYPE.UNITY;
            }
            else
            {
                ClassSettingInfo.RosterType = ClassSettingInfo.ROSTER_TYPE.GENDER;
            }

            rosterType = ClassSettingInfo.RosterType;
            // One class remains after the reset, matching the single collection just added.
            ClassSettingInfo.Max = 1;

            // Names are reset to match, so Save finds key 1 and no stale names of removed classes
            // are written.
            ClassName.Clear();
            ClassName.Add(1, "1");
            Clss = 1;
            // Re-running ChangeEdit with the current edit mode swaps the visible control to the
            // new layout's edit form and initialises it.
            ChangeEdit(Mode);
            return true;
        }
        /// <summary>
        /// Returns the field itself by reference. A caller holding it as a ref local sees the new
        /// list after LoadFromDatabase replaces it, and an assignment through it replaces this
        /// control's list.
        /// </summary>
        public ref List<ObservableCollection<StudentInfo>> GetStudentInfo()
        {
            return ref studentInfos;
        }

        /// <summary>
        /// Does nothing unless the user confirms; on No the edits and the unsaved flag stay as they
        /// are.
        /// </summary>
        public void Cancel()
        {
            if (Message.Show(MSG_CONF_CANCEL, MessageType.JudgmentYesNo) == MessageResult.Yes)
            {
                IsRequiredSaving = false;
                // Reloading rebuilds studentInfos from the database and drops all unsaved edits.
                // The current class is kept within the stored class count, every child control is
                // re-initialised, and ChangeEdit shows the view of the stored roster type.
                LoadFromDatabase();
                // Example: with 3 classes and Clss = 3, reloading a stored setting of 2 classes
                // moves Clss to 2.
                if (Clss > GetClassNum())
                {
                    Clss = GetClassNum();
                }
                ((ClassRosterBoysAndGirls)_uc[TYPE_UNITY_VIEW]).Init(Grade, Clss);
                ((ClassRosterByGender)_uc[TYPE_GENDER_VIEW]).Init(Grade, Clss);
                ((ClassRosterBoysAndGirlsEdit)_uc[TYPE_UNITY_EDIT]).Init(Grade, Clss);
                ((ClassRosterByGenderEdit)_uc[TYPE_GENDER_EDIT]).Init(Grade, Clss);
                ChangeEdit(Mode);
            }
        }

        /// <summary>
        /// Returns false only when a database step throws and the transaction is rolled back. It
        /// returns true both after a successful save and when the user answers No. The steps run in
        /// order: class setting, class names, student inserts and updates, queued deletions, then
        /// MakeConsistant, all before the commit.
        /// </summary>
        public bool Save()
        {
            if (Message.Show(MSG_CONF_SAVE, MessageType.JudgmentYesNo) == MessageResult.Yes)
            {
                //  変更した内容を反映する
                AppMainManeger db = AppMainManeger.GetInstance();
                try
                {
                    // トランザクション開始
                    db.BeginTransaction();

                    // クラス設定削除
                    db.DeleteAll(new ClassSetting()
                    {
                        Grade = Grade
                    });

                    // クラス設定挿入
                    int result = db.Insert(new ClassSetting()
                    {
                        Grade = ClassSettingInfo.Grade,
                        Max = ClassSettingInfo.Max,
                        Type = ClassSettingInfo.RosterType
                    });
                    // An insert result of zero or less counts as failure, and throwing sends
                    // control to the rollback in the catch.
                    if (result <= 0)
                    {
                        throw new Exception("クラス定義の登録に失敗しました。");
                    }

                    // クラス名前削除
                    db.DeleteAll(new ClassName()
                    {
                        Grade = Grade
                    });

                    // Names for classes 1 to Max are reinserted. A missing key throws
                    // KeyNotFoundException, which also ends in a rollback.
                    for (int i = 0; i < ClassSettingInfo.Max; i++)
                    {
                        // クラス名挿入
                        result = db.Insert(new ClassName()
                        {
                            Grade = Grade,
                            Class = i + 1,
                            Name = ClassName[i + 1]
                        });
                        if (result <= 0)
                        {
                            throw new Exception("クラス名の登録に失敗しました。");
                        }
                    }

                    foreach (var si in studentInfos)
                    {
                        foreach (var s in si)
                        {
                            Student student = new Student()
                            {
                                Grade = s.Grade,
                                Class = s.Class,
                                No = s.No,
                                Gender = s.Gender,
                                Name = s.Name
                            };

                            // StudentId -1 marks rows that were never stored and need an insert;
                            // other rows are updated by their id.
                            if (s.StudentId == -1)
                            {
                                // 生徒挿入
                                result = db.Insert(student);
                            }
                            else
                            {
                                // 生徒更新
                                student.StudentId = s.StudentId;
                                result = db.Update(student);
                            }

                            // An update that returns zero, for example for an id no longer in the
                            // table, aborts the whole save.
                            if (result <= 0)
                            {
                                throw new Exception("クラス名簿の登録に失敗しました。");
                            }
                        }
                    }

                    // Queued deletions run after the inserts and updates, and their results are
                    // not checked.
                    foreach (var sid in RemoveStudentIdList)
                    {

                        // 生徒削除
                        db.Delete(new Student()
                        {
                            StudentId = sid
                        });
                    }

                    // Runs between BeginTransaction and CommitTransaction on the same
                    // AppMainManeger instance, so its deletions are committed together with the
                    // rest.
                    MakeConsistant();


                    // コミット
                    db.CommitTransaction();

                }
                catch (Exception e)
                {
                    // On failure nothing in memory is reset, so the edits, the queue and the
                    // unsaved flag stay for another attempt.
                    Console.WriteLine("Error! Save data. " + e.Message);
                    Log.Error(e);

                    // ロールバック
                    db.RollbackTransaction();
                    return false;
                }

                // Reloading gives newly inserted rows their stored ids instead of -1; without it
                // the next Save would insert them a second time.
                RemoveStudentIdList.Clear();

                LoadFromDatabase();
                IsRequiredSaving = false;

                Message.Show(MSG_INFO_SAVE, MessageType.Information);
            }
            return true;
        }


        /// <summary>
        /// Leaves exactly one of the four controls visible, chosen by roster type and mode, and
        /// re-initialises only that one for the current grade and class. Any roster type other than
        /// UNITY uses the gender controls.
        /// </summary>
        internal void ChangeEdit(MODE mode)
        {
            Mode = mode;

            if (ClassSettingInfo.RosterType == ClassSettingInfo.ROSTER_TYPE.UNITY)
            {
                if (mode == MODE.EDIT)
                {
                    Mode = MODE.EDIT;
                    ((ClassRosterBoysAndGirls)_uc[TYPE_UNITY_VIEW]).Visibility = Visibility.Hidden;
                    ((ClassRosterByGender)_uc[TYPE_GENDER_VIEW]).Visibility = Visibility.Hidden;
                    ((ClassRosterBoysAndGirlsEdit)_uc[TYPE_UNITY_EDIT]).Visibility = Visibility.Visible;
                    ((ClassRosterByGenderEdit)_uc[TYPE_GENDER_EDIT]).Visibility = Visibility.Hidden;
                    ((ClassRosterBoysAndGirlsEdit)(_uc[TYPE_UNITY_EDIT])).Init(Grade, Clss);
                }
                else
                {
                    Mode = MODE.VIEW;
                    ((ClassRosterBoysAndGirls)_uc[TYPE_UNITY_VIEW]).Visibility = Visibility.Visible;
                    ((ClassRosterByGender)_uc[TYPE_GENDER_VIEW]).Visibility = Visibility.Hidden;
                    ((ClassRosterBoysAndGirlsEdit)_uc[TYPE_UNITY_EDIT]).Visibility = Visibility.Hidden;
                    ((ClassRosterByGenderEdit)_uc[TYPE_GENDER_EDIT]).Visibility = Visibility.Hidden;
                    ((ClassRosterBoysAndGirls)(_uc[TYPE_UNITY_VIEW])).Init(Grade, Clss);
                }
            }
            else
            {
                if (mode == MODE.EDIT)
                {
                    Mode = MODE.EDIT;
                    ((ClassRosterBoysAndGirls)_uc[TYPE_UNITY_VIEW]).Visibility = Visibility.Hidden;
                    ((ClassRosterByGender)_uc[TYPE_GENDER_VIEW]).Visibility = Visibility.Hidden;
                    ((ClassRosterBoysAndGirlsEdit)_uc[TYPE_UNITY_EDIT]).Visibility = Visibility.Hidden;
                    ((ClassRosterByGenderEdit)_uc[TYPE_GENDER_EDIT]).Visibility = Visibility.Visible;
                    ((ClassRosterByGenderEdit)(_uc[TYPE_GENDER_EDIT])).Init(Grade, Clss);
                }
                else
                {
                    Mode = MODE.VIEW;
                    ((ClassRosterBoysAndGirls)_uc[TYPE_UNITY_VIEW]).Visibility = Visibility.Hidden;
                    ((ClassRosterByGender)_uc[TYPE_GENDER_VIEW]).Visibility = Visibility.Visible;
                    ((ClassRosterBoysAndGirlsEdit)_uc[TYPE_UNITY_EDIT]).Visibility = Visibility.Hidden;
                    ((ClassRosterByGenderEdit)_uc[TYPE_GENDER_EDIT]).Visibility = Visibility.Hidden;
                    ((ClassRosterByGender)(_uc[TYPE_GENDER_VIEW])).Init(Grade, Clss);
                }
            }
        }


        /// <summary>
        /// Adds a placeholder row to the current class in edit mode, refusing once the class holds
        /// 99 rows. With lastRow it appends after the highest number; otherwise it inserts at the
        /// selected row and pushes that row and later rows down.
        /// </summary>
        internal void AddRow(bool lastRow = false)
        {
            if (Mode == MODE.VIEW)
            {
                return;
            }
            if (studentInfos[GetClassIndex()].Count >= MAX_STUDENT_NUM)
            {
                Message.Show(MSG_ERR_LINIT_NUM, MessageType.Information);
                return;
            }

            IsRequiredSaving = true;

            if (ClassSettingInfo.RosterType == ClassSettingInfo.ROSTER_TYPE.UNITY)
            {
                {
                    var b = (ClassRosterBoysAndGirlsEdit)_uc[TYPE_UNITY_EDIT];
                    (int i, int rowcount, StudentInfo selectedItem) = b.GetSelectedRowindex();

                    // データを追加する位置
                    if (!lastRow && i > -1)
                    {
                        // 最終行以外
                        // 選択位置
                        int no = selectedItem.No;
                        // Example: rows numbered 1, 2, 3 with number 2 selected become 1, 3, 4,
                        // and the new row takes number 2 at the selected index.
                        studentInfos[GetClassIndex()].OrderBy(s => s.No).Where(s => s.No >= selectedItem.No).ToList()
                            .ForEach(s => s.No = s.No + 1);
                        studentInfos[GetClassIndex()].Insert(i,
                            new StudentInfo()
                            {
                                Class = Clss,
                                Gender = 0,
                                Grade = Grade,
                                Name = MSG_INPUT_PLACEHOLDER,
                                No = no,
                                StudentId = -1
                            });
                        b.Init(Grade, Clss, i + 1);
                    }
                    else if (lastRow)
                    {
                        // The new number follows the highest existing one, whatever gaps lie
                        // before it. Example: numbers 1, 2, 5 give the new row 6.
                        int max = studentInfos[GetClassIndex()].Select(s => s.No).Max();
                        studentInfos[GetClassIndex()].Add(
                            new StudentInfo()
                            {
                                Class = Clss,
                                Gender = 0,
                                Grade = Grade,
                                Name = MSG_INPUT_PLACEHOLDER,
                                No = max + 1,
                                StudentId = -1
                            });
                        b.Init(Grade, Clss, rowcount);
                    }
                }
            }
            else if (ClassSettingInfo.RosterType == ClassSettingInfo.ROSTER_TYPE.GENDER)
            {
                // Besides the selected item, the selection gives the gender of the focused list,
                // the row index within it and the current row counts of the male and female lists.
                var b = (ClassRosterByGenderEdit)_uc[TYPE_GENDER_EDIT];
                (int gender, int rowcount, int rowMale, int rowFemale, StudentInfo selectedItem) = b.GetSelectedRowindex();

                int selected = rowcount + 1;
                if (!lastRow && rowcount > -1)
                {
                    // 最終行以外
                    // 選択位置
                    var ss = studentInfos[GetClassIndex()].Where(s => s.Gender == gender).OrderBy(s => s.No).ToList();
                    int insertedNo = ss[rowcount].No;
                    studentInfos[GetClassIndex()].Where(s => s.Gender == gender).Where(s => s.No >= insertedNo).ToList()
                        .ForEach(i => i.No = i.No + 1);
                    studentInfos[GetClassIndex()].Insert(rowcount,
                        new StudentInfo()
                        {
                            Class = Clss,
                            Gender = gender,
                            Grade = Grade,
                            Name = MSG_INPUT_PLACEHOLDER,
                            No = insertedNo,
                            StudentId = -1
                        });
                    b.Init(Grade, Clss, gender, selected);
                }
                else if (lastRow && rowcount > -1 && gender != 0)
                {
                    // 最終行

                    int max = 1;
                    if (studentInfos[GetClassIndex()].Where(s => s.Gender == gender).Any())
                    {
                        max = studentInfos[GetClassIndex()].Where(s => s.Gender == gender).Select(s => s.No).Max();
                    }
                    studentInfos[GetClassIndex()].Add(
                        new StudentInfo()
                        {
                            Class = Clss,
                            Gender = gender,
                            Grade = Grade,
                            Name = MSG_INPUT_PLACEHOLDER,
                            No = max + 1,
                            StudentId = -1
                        });
                    // The row to select after appending is the gender's row count from before the
                    // append, which is the new row's index.
                    selected = gender == 1 ? rowMale : rowFemale;
                    b.Init(Grade, Clss, gender, selected);
                }

                // 安全のため、行数が0になることを避ける
                if (rowMale < 1)
                {
                    studentInfos[GetClassIndex()].Add(
                        new StudentInfo()
                        {
                            Class = Clss,
                            Gender = 1,
                            Grade = Grade,
                            Name = MSG_INPUT_PLACEHOLDER,
                            No = 1,
                            StudentId = -1
                        });
                    b.Init(Grade, Clss, gender, selected);
                }
                if (rowFemale < 1)
                {
                    studentInfos[GetClassIndex()].Add(
                        new StudentInfo()
                        {
                            Class = Clss,
                            Gender = 2,
                            Grade = Grade,
                            Name = MSG_INPUT_PLACEHOLDER,
                            No = 1,
                            StudentId = -1
                        });
                    b.Init(Grade, Clss, gender, selected);
                }
            }

        }

        /// <summary>
        /// Removes the selected row of the current class in edit mode. It renumbers the later rows
        /// down by one, queues a stored id for deletion and reselects a row within the new count.
        /// </summary>
        internal void RemoveRow()
        {
            if (Mode == MODE.VIEW)
            {
                return;
            }

            IsRequiredSaving = true;

            if (ClassSettingInfo.RosterType == ClassSettingInfo.ROSTER_TYPE.UNITY)
            {
                var b = (ClassRosterBoysAndGirlsEdit)_uc[TYPE_UNITY_EDIT];
                (int i, int rowcount, StudentInfo selectedItem) = b.GetSelectedRowindex();

                // 安全のため1行以下にならないようにする
                if (rowcount < 2)
                {
                    return;
                }

                if ((i > -1) && selectedItem != null)
                {
                    // Example: numbers 1, 2, 3, 4 with number 2 removed leave 1, 2, 3, because the
                    // old 3 and 4 each drop by one.
                    studentInfos[GetClassIndex()].OrderBy(s => s.No).Where(s => s.No > selectedItem.No).ToList()
                        .ForEach(s => s.No = s.No - 1);
                    // Rows with id -1 exist only in memory, so there is nothing to delete in the
                    // database.
                    if (selectedItem.StudentId > -1)
                    {
                        RemoveStudentIdList.Add(selectedItem.StudentId);
                    }
                    studentInfos[GetClassIndex()].Remove(selectedItem);
                }

                // Example: three rows with index 2 removed leave two rows, so the selection moves
                // to index 1.
                rowcount = studentInfos[GetClassIndex()].Count();
                if (i > rowcount - 1)
                {
                    i = rowcount - 1;
                }
                b.Init(Grade, Clss, i);
            }
            else if (ClassSettingInfo.RosterType == ClassSettingInfo.ROSTER_TYPE.GENDER)
            {
                var b = (ClassRosterByGenderEdit)_uc[TYPE_GENDER_EDIT];
                (int gender, int rowcount, _, _, StudentInfo selectedItem) = b.GetSelectedRowindex();

                // Only a missing selection stops removal here. A gender list may become empty, and
                // AddRow's guard later refills it with a placeholder.
                if (rowcount < 0)
                {
                    return;
                }

                studentInfos[GetClassIndex()].Where(s => s.Gender == gender).OrderBy(s => s.No).Where(s => s.No > selectedItem.No).ToList()
                    .ForEach(i => i.No = i.No - 1);
                if (selectedItem.StudentId > -1)
                {
                    RemoveStudentIdList.Add(selectedItem.StudentId);
                }
                studentInfos[GetClassIndex()].Remove(selectedItem);

                // The clamp uses the row count of the selected gender only, since the selection
                // index is relative to that list.
                int count = studentInfos[GetClassIndex()].Where(s => s.Gender == gender).Count();
                if (rowcount > count - 1)
                {
                    rowcount = count - 1;
                }
                b.Init(Grade, Clss, gender, rowcount);
            }
        }

        /// <summary>
        /// Moves to the next class, stopping at the last one. The control is redrawn only when the
        /// class actually changed. Example: with 3 classes and Clss = 3, Clss returns to 3 and
        /// nothing is redrawn.
        /// </summary>
        internal void ClassUp()
        {
            Clss++;
            if (Clss > GetClassNum())
            {
                Clss = GetClassNum();
            }
            else
            {
                ClassChange();
            }
        }
        /// <summary>
        /// Moves to the previous class, stopping at class 1 without redrawing.
        /// </summary>
        internal void ClassDown()
        {
            Clss--;
            if (Clss < 1)
            {
                Clss = 1;
            }
            else
            {
                ClassChange();
            }
        }

        /// <summary>
        /// Re-initialises the control that matches the roster type and mode for the new Clss. The
        /// loop only checks that some control is visible; with exactly one visible, as ChangeEdit
        /// leaves it, the Init runs once.
        /// </summary>
        internal void ClassChange()
        {
            foreach (var u in _uc)
            {
                if (u.Visibility == Visibility.Visible)
                {
                    if (ClassSettingInfo.RosterType == ClassSettingInfo.ROSTER_TYPE.UNITY)
                    {
                        switch (Mode)
                        {
                            case MODE.VIEW:
                                ((ClassRosterBoysAndGirls)(_uc[TYPE_UNITY_VIEW])).Init(Grade, Clss);
                                break;
                            case MODE.EDIT:
                                ((ClassRosterBoysAndGirlsEdit)(_uc[TYPE_UNITY_EDIT])).Init(Grade, Clss);
                                break;
                        }
                    }
                    else
                    {
                        switch (Mode)
                        {
                            case MODE.VIEW:
                                ((ClassRosterByGender)(_uc[TYPE_GENDER_VIEW])).Init(Grade, Clss);
                                break;
                            case MODE.EDIT:
                                ((ClassRosterByGenderEdit)(_uc[TYPE_GENDER_EDIT])).Init(Grade, Clss);
                                break;
                        }
                    }
                }
            }
        }

        internal int GetRosterType()
        {
            return ClassSettingInfo.RosterType;
        }

        /// <summary>
        /// Equals studentInfos.Count as long as only the methods of this class change either value.
        /// </summary>
        internal int GetClassNum()
        {
            return ClassSettingInfo.Max;
        }

        internal int GetClassIndex()
        {
            return Clss - 1;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a class number with no entry.
        /// </summary>
        internal string GetClassName(int classNumber)
        {
            return ClassName[classNumber];
        }
        /// <summary>
        /// The dictionary indexer adds a missing key or overwrites an existing one.
        /// </summary>
        internal void SetClassName(int classNumber, string className)
        {
            ClassName[classNumber] = className;
            if (!IsLoading)
            {
                IsRequiredSaving = true;
            }
        }

        internal interface IRefresh
        {
            void Refresh();
        }

        /// <summary>
        /// Pastes clipboard text as one name per line after the selected row of the current class.
        /// It needs a selection and rejects text whose first line holds a tab, meaning more than
        /// one column, or that would push the class past 99 rows.
        /// </summary>
        internal void InsertFromExcel()
        {
            if (ClassSettingInfo.RosterType == ClassSettingInfo.ROSTER_TYPE.UNITY)
            {
                var grid = (ClassRosterBoysAndGirlsEdit)(_uc[TYPE_UNITY_EDIT]);
                (int selectRow, _, _) = grid.GetSelectedRowindex();
                if (selectRow < 0)
                {
                    return;
                }

                var dataObj = Clipboard.GetDataObject();
                //  形式がテキストかどうか確認 
                if (dataObj.GetDataPresent(DataFormats.Text))
                {
                    // クリップボードテキストデータ取得
                    var DataTxt = (string)dataObj.GetData(DataFormats.Text);
                    // CRLF is folded to LF before splitting on LF or CR. Example: "A\r\nB\r\n"
                    // yields "A", "B" and a trailing empty string.
                    string[] data = DataTxt.Replace("\r\n", "\n").Split(new[] { '\n', '\r' });
                    if (data.Count() < 1)
                    {
                        Message.Show(MSG_ERR_EXCEL_PAST, MessageType.Information);
                        return;
                    }
                    if (data[0].Contains("\t"))
                    {
                        Message.Show(MSG_ERR_EXCEL_PAST, MessageType.Information);
                        return;
                    }

                    // Text copied from a spreadsheet column ends with a line break, so the last
                    // empty element is dropped instead of becoming a blank name.
                    if (data[data.Count() - 1] == "")
                    {
                        data = data.Where((string s, int index) => index != data.Count() - 1).ToArray();
                    }

                    // The whole paste is refused up front. Example: 95 rows plus 5 lines makes
                    // 100, which is over 99.
                    if (data.Count() + studentInfos[GetClassIndex()].Count() > MAX_STUDENT_NUM)
                    {
                        Message.Show(MSG_ERR_LINIT_NUM, MessageType.Information);
                        return;
                    }

                    var orderedSt = studentInfos[GetClassIndex()].OrderBy(s => s.No);
                    // selectRow indexes the class ordered by number. Example: the selected row is
                    // number 3 and two names are pasted; the old 4 and 5 become 6 and 7, and the
                    // new names take 4 and 5.
                    int insertedNo = orderedSt.ToList()[selectRow].No + 1;

                    studentInfos[GetClassIndex()].OrderBy(s => s.No).Where(s => s.No >= insertedNo).ToList().ForEach(i => i.No = i.No + data.Count());
                    foreach (var d in data)
                    {
                        if (studentInfos[GetClassIndex()].Count() >= MAX_STUDENT_NUM)
                        {
                            Message.Show(MSG_ERR_LINIT_NUM, MessageType.Information);
                            break;
                        }
                        // Only the first line is checked for tabs, so a later line containing a
                        // tab keeps just its first field.
                        string name = d.Split('\t')[0];
                        if (name.Length > MAX_NAME_LEN)
                        {
                            name = name.Substring(0, MAX_NAME_LEN);
                        }

                        // New rows are appended to the end of the collection; their place in the
                        // roster comes from No.
                        studentInfos[GetClassIndex()].Add(
                            new StudentInfo()
                            {
                                Name = name,
                                Gender = 0,
                                No = insertedNo++,
                                Class = Clss,
                                Grade = Grade,
                                StudentId = -1
                            });
                    }
                    IsRequiredSaving = true;
                    grid.Init(Grade, Clss);
                }
                else
                {
                    Message.Show(MSG_ERR_EXCEL_PAST, MessageType.Information);
                }
            }
            else if (ClassSettingInfo.RosterType == ClassSettingInfo.ROSTER_TYPE.GENDER)
            {
                // The gender layout applies the same rules within the selected gender's list,
                // taking the starting number from the selected item. The 99-row limit still counts
                // both genders.
                var grid = (ClassRosterByGenderEdit)(_uc[TYPE_GENDER_EDIT]);
                (int gender, int selectRow, _, _, StudentInfo selectedStInfo) = grid.GetSelectedRowindex();
                if (selectRow < 0)
                {
                    return;
                }

                var dataObj = Clipboard.GetDataObject();
                //  形式がテキストかどうか確認 
                if (dataObj.GetDataPresent(DataFormats.Text))
                {
                    // クリップボードテキストデータ取得
                    var DataTxt = (string)dataObj.GetData(DataFormats.Text);
                    string[] data = DataTxt.Replace("\r\n", "\n").Split(new[] { '\n', '\r' });
                    if (data.Count() < 1)
                    {
                        Message.Show(MSG_ERR_EXCEL_PAST, MessageType.Information);
                        return;
                    }
                    if (data[0].Contains("\t"))
                    {
                        Message.Show(MSG_ERR_EXCEL_PAST, MessageType.Information);
                        return;
                    }
                    if (data[data.Count() - 1] == "")
                    {
                        data = data.Where((string s, int index) => index != data.Count() - 1).ToArray();
                    }

                    if (data.Count() + studentInfos[GetClassIndex()].Count() > MAX_STUDENT_NUM)
                    {
                        Message.Show(MSG_ERR_LINIT_NUM, MessageType.Information);
                        return;
                    }

                    // Example: selected female number 2, three names pasted; female 3 and later
                    // shift by 3, and the new rows become 3, 4, 5.
                    int insertedNo = selectedStInfo.No + 1;

                    studentInfos[GetClassIndex()].Where(s => s.Gender == gender).Where(s => s.No >= insertedNo).ToList().ForEach(i => i.No = i.No + data.Count());
                    foreach (var d in data)
                    {
                        if (studentInfos[GetClassIndex()].Count() >= MAX_STUDENT_NUM)
                        {
                            Message.Show(MSG_ERR_LINIT_NUM, MessageType.Information);
                            break;
                        }
                        string name = d.Split('\t')[0];
                        if (name.Length > MAX_NAME_LEN)
                        {
                            name = name.Substring(0, MAX_NAME_LEN);
                        }

                        studentInfos[GetClassIndex()].Add(
                            new StudentInfo()
                            {
                                Name = name,
                                Gender = gender,
                                No = insertedNo++,
                                Class = Clss,
                                Grade = Grade,
                                StudentId = -1
                            });
                    }
                    IsRequiredSaving = true;
                    grid.Init(Grade, Clss);
                }
                else
                {
                    Message.Show(MSG_ERR_EXCEL_PAST, MessageType.Information);
                }
            }
        }

        /// <summary>
        /// Changes the class count. Growing adds classes with placeholder rows and numeric names.
        /// Shrinking asks for confirmation, drops the highest classes, queues their ids and returns
        /// to class 1. Returns true when the count changed, and false when it is unchanged or the
        /// user declines.
        /// </summary>
        internal bool SetClassNum(int numClass)
        {
            if (numClass > studentInfos.Count)
            {
                int orgClassNum = studentInfos.Count;
                // 増える時
                for (int i = 0; i < numClass - orgClassNum; i++)
                {
                    // 新規追加
                    if (ClassSettingInfo.RosterType == ClassSettingInfo.ROSTER_TYPE.UNITY)
                    {
                        studentInfos.Add(new ObservableCollection<StudentInfo>(new List<StudentInfo>(){
                                new StudentInfo()
                                {
                                    // New classes are numbered after the existing ones. Example:
                                    // growing from 2 to 4 adds classes 3 and 4.
                                    Class = orgClassNum + i + 1,
                                    Gender = 0,
                                    Grade = Grade,
                                    Name = MSG_INPUT_PLACEHOLDER,   // 入力して下さい
                                    No = 1
                                }
                            }));
                    }
                    if (ClassSettingInfo.RosterType == ClassSettingInfo.ROSTER_TYPE.GENDER)
                    {
                        studentInfos.Add(new ObservableCollection<StudentInfo>(new List<StudentInfo>(){
                                new StudentInfo()
                                {
                                    Class = orgClassNum + i + 1,
                                    Gender = 1,
                                    Grade = Grade,
                                    Name = MSG_INPUT_PLACEHOLDER,   // 入力して下さい
                                    No = 1
                                }
                            }));
                        studentInfos[orgClassNum + i].Add(
                                new StudentInfo()
                                {
                                    Class = orgClassNum + i + 1,
                                    Gender = 2,
                                    Grade = Grade,
                                    Name = MSG_INPUT_PLACEHOLDER,   // 入力して下さい
                                    No = 1
                                });
                    }
                }
                ClassSettingInfo.Max = numClass;

                // Names are added from ClassName.Count upward, which relies on keys 1 to Count
                // already existing. Example: 2 names with numClass 4 adds keys 3 and 4 named "3"
                // and "4".
                for (int i = ClassName.Count; i < numClass; i++)
                {
                    ClassName.Add(i + 1, (i + 1).ToString());
                }

                // Clss is unchanged on growth, so the current class is redrawn in place.
                ClassChange();
                IsRequiredSaving = true;
                return true;
            }
            else if (numClass < studentInfos.Count)
            {
                if (Message.Show(string.Format(MSG_CONF_REMOVE_CLASS, studentInfos.Count), MessageType.JudgmentYesNo) != MessageResult.Yes)
                {
                    return false;
                }
                int orgClassNum = studentInfos.Count;
                // 減る時
                for (int i = 0; i < orgClassNum - numClass; i++)
                {
                    // Every row of the last class is queued for deletion before the class is
                    // dropped.
                    studentInfos[studentInfos.Count - 1].ToList().ForEach(s => RemoveStudentIdList.Add(s.StudentId));
                    studentInfos.RemoveAt(studentInfos.Count - 1);
                    // Removes the name of the class just dropped. Example: shrinking from 5 to 3
                    // removes keys 5 and then 4.
                    ClassName.Remove(orgClassNum - i);
                }

                ClassSettingInfo.Max = numClass;
                // Returning to class 1 keeps Clss inside the smaller range.
                Clss = 1;
                ClassChange();
                IsRequiredSaving = true;
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Replaces studentInfos with a new list rather than clearing the old collections. With no
        /// stored setting, the grade gets a default of one combined class holding a single unsaved
        /// row. Otherwise it reads Max classes, their names and their students, each class ordered
        /// by number.
        /// </summary>
        private void LoadFromDatabase()
        {
            studentInfos = new List<ObservableCollection<StudentInfo>>();
            List<ClassSettingInfo> info = DBOperation.GetClassSettingInfo(Grade);

            if (info.Count == 0)
            {

                int numClass = 1;
                ClassSettingInfo = new ClassSettingInfo()
                {
                    Grade = Grade,
                    Max = numClass,
                    RosterType = ROSTER_UNITY
                };

                for (int i = 0; i < ClassSettingInfo.Max; i++)
                {
                    int cls = i + 1;
                    // Only class 1 exists in this default branch; its name is set to "1" whether
                    // or not the key already existed.
                    if (ClassName.ContainsKey(cls))
                    {
                        ClassName[cls] = (cls).ToString();
                    }
                    else
                    {
                        ClassName.Add(cls, (i + 1).ToString());
                    }

                    ObservableCollection<StudentInfo> lst = new ObservableCollection<StudentInfo>();
                    lst.Add(new StudentInfo()
                    {
                        Grade = Grade,
                        Class = cls,
                        No = 1,
                        Gender = 0,
                        Name = "(未定)"
                    });
                    studentInfos.Add(new ObservableCollection<StudentInfo>(lst.OrderBy(a => a.No)));

                }
            }
            else
            {
                ClassSettingInfo = info[0];
                ClassName.Clear();
                for (int i = 0; i < ClassSettingInfo.Max; i++)
                {
                    int c = i + 1;
                    // An empty stored name falls back to the class number as text.
                    string cName = DBOperation.GetClassName(Grade, c);
                    if (cName == "")
                    {
                        cName = (i + 1).ToString();
                    }
                    ClassName.Add(c, cName);

                    List<StudentInfo> tmpList = DBOperation.GetStudentList(Grade, c, true);
                    ObservableCollection<StudentInfo> lst = new ObservableCollection<StudentInfo>();
                    for (int j = 0; j < tmpList.Count; j++)
                    {
                        // Each row is copied into a new StudentInfo, so edits change these copies
                        // and not the objects returned by DBOperation; Grade is taken from this
                        // control.
                        lst.Add(new StudentInfo()
                        {
                            StudentId = tmpList[j].StudentId,
                            Grade = Grade,
                            Class = tmpList[j].Class,
                            No = tmpList[j].No,
                            Gender = tmpList[j].Gender,
                            Name = tmpList[j].Name
                        });
                    }
                    studentInfos.Add(new ObservableCollection<StudentInfo>(lst.OrderBy(a => a.No)));
                }

            }
        }

        /// <summary>
        /// For each stored class setting, deletes the stored students of that setting's grade whose
        /// class number exceeds its Max; every grade is checked, not only this one. Example: grade
        /// 2 with Max 3 loses its class 4 students.
        /// </summary>
        internal void MakeConsistant()
        {
            AppMainManeger db = AppMainManeger.GetInstance();

            var classSettins = db.GetList(new ClassSetting());
            var Students = db.GetList(new Student());
            // クラス数を超えるクラスの生徒を削除
            classSettins.ForEach(s =>
            {
                foreach (var t in Students.Where(t => t.Grade == s.Grade).Where(t => t.Class > s.Max))
                {
                    db.Delete(t);
                }
            });
        }
    }
}
