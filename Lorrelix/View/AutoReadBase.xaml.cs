/*
 * Drives the automatic reading screen. It starts an AutomaticReading run over an image folder,
 * collects the returned ResultReadingData list, checks each print, lets the user browse, correct
 * and delete prints, and finally stores the results in the database. StartReading subscribes to
 * the reader's progress and finish events and shows a modal progress dialog. The finish handler
 * applies an optional fixed class and number assignment, runs CheckReadResult and then closes that
 * dialog. The list in _ReadData is the shared state that later calls query: a Result of 0 marks a
 * usable print and any other value a failed one. Browsing methods address prints by position after
 * sorting by PrintCode, and SaveData writes the usable prints inside one transaction once the user
 * confirms them in a result dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Reactive.Bindings;
using Lorrelix.Dialog;
using Lorrelix.DBIO;
using SQliteDatabase;
using Lorrelix.Model;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// AutoReadBase.xaml の相互作用ロジック
    /// </summary>
    public partial class AutoReadBase : UserControl
    {
        #region fields

        /// <summary>
        /// Child panels. Index 0 of _uc holds the view panel, placed in grdInputOperation, and
        /// index 0 of _ucOption holds the option panel, placed in grdInputOption. Methods cast
        /// index 0 back to AutoReadView or OptAutoRead to call into them.
        /// </summary>
        UserControl[] _uc;
        UserControl[] _ucOption;
        /// <summary>
        /// Main window whose ViewMoving event lets this screen veto navigation while results still
        /// need saving.
        /// </summary>
        readonly MainWindow _mw;

        /// <summary>
        /// Results of the latest reading run, in reader order. It is null before the first run,
        /// after RemovePrintAll, after a rejected odd both-face read, and when the reader returns
        /// no list. StartReading treats a non-null value as earlier data that must be confirmed
        /// away.
        /// </summary>
        List<ResultReadingData> _ReadData;

        /// <summary>
        /// Reader of the current run. It is replaced on each StartReading and used for cancel
        /// requests and for its ErrMessage text.
        /// </summary>
        AutomaticReading Reader;

        /// <summary>
        /// Modal progress dialog of the current run. It is created only when the reader reports at
        /// least one image, so the event handlers reach it through the null-conditional operator.
        /// </summary>
        AutoReadProgressDialog ProgressDialog;

        /// <summary>
        /// Class name passed to StartReading. An empty value means the class comes from each print.
        /// A non-empty value is forced onto every print and switches off the class and roster check
        /// in CheckReadResult.
        /// </summary>
        string DefClassName = "";
        /// <summary>
        /// Options from StartReading. IsNumberFixed makes the finish handler let the user assign
        /// attendance numbers through a dialog, and it only takes effect when DefClassName is set.
        /// IsNumberFixedBothFace pairs consecutive sheets as the front and back of one student.
        /// </summary>
        bool IsNumberFixed = false;
        bool IsNumberFixedBothFace = false;
        /// <summary>
        /// Roster type of the current grade, read from the first ClassSetting row in the Loaded
        /// handler. When it is GENDER, the number dialogs list only students of ReadGender, and
        /// CheckReadResult stamps ReadGender on every print.
        /// </summary>
        int RosterType = ClassSettingInfo.ROSTER_TYPE.UNITY;
        /// <summary>
        /// Gender chosen in the options through SetGender. SaveData also uses it to filter students
        /// for its confirmation table when the roster type is 1.
        /// </summary>
        int ReadGender = 1;

        /// <summary>
        /// Values compared with a rectangle's Kind to add part and full-mark scores to the
        /// knowledge or thinking total. The third value selects the row that carries the free
        /// answer.
        /// </summary>
        const string CST_VIEW_KNOWLEDGE_S = "知";
        const string CST_VIEW_THINKING_S = "思";
        const string CST_VIEW_SUBJECTIVE_S = "主";

        /// <summary>
        /// Shown by ShowReadErrorDialog after a read that has failed prints.
        /// </summary>
        readonly string MSG_HAS_READ_ERROR = "読み取りに失敗したプリントがあります。\nオプションの「読み取り失敗プリントの表示」をONにして、\nご確認・ご修正ください。";
        /// <summary>
        /// Asked by SaveData when some prints are not at Result 0.
        /// </summary>
        readonly string MSG_SAVE_ONLY_NORMAL_PRINT = "未修正の読み取りに失敗したプリントがあります。\n読み取り成功・修正完了のプリントのみ保存しますがよろしいですか？";

        #endregion fields

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="mw">メインウィンドウ</param>
        public AutoReadBase(MainWindow mw)
        {
            InitializeComponent();

            // Each child panel receives this control so it can call back into the internal methods
            // below. The panels are attached to the visual tree only in the Loaded handler.
            _ucOption = new UserControl[2];
            _ucOption[0] = new OptAutoRead(this);
            _uc = new UserControl[2];
            _uc[0] = new AutoReadView(this);
            _mw = mw;

            // This subscription lets Parent_MoveView stop navigation away while unsaved results
            // exist.
            _mw.ViewMoving += Parent_MoveView;
        }

        #region private メソッド

        /// <summary>
        /// Loadedイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Attaches the panels that were created in the constructor.
            grdInputOption.Children.Add(_ucOption[0]);
            grdInputOperation.Children.Add(_uc[0]);
            _uc[0].Visibility = Visibility.Visible;
            _ucOption[0].Visibility = Visibility.Visible;

            // Looks up the class settings for the current grade and uses only the first row. When
            // no row exists, RosterType keeps its UNITY default.
            List<ClassSetting> classSetting = AppMainManeger.GetInstance().GetList<ClassSetting>(new ClassSetting()
            {
                Grade = CurrentTargetModel.Instance.Grade,
            });
            if (classSetting.Count > 0)
            {
                RosterType = classSetting.FirstOrDefault().Type.Value;
            }

            ((OptAutoRead)_ucOption[0]).Init();
        }

        /// <summary>
        /// AutomaticReadingのProgressEventイベントを処理する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutomaticReading_ProgressEvent(object sender, int e)
        {
            // Forwards the reader's progress count through Dispatcher.Invoke, so the dialog is
            // updated on the control's thread whichever thread raises the event. The update is
            // skipped when no dialog exists.
            Dispatcher.Invoke(() => { ProgressDialog?.Update(e); });
        }

        /// <summary>
        /// AutomaticReadingのFinishReadイベントを処理する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutomaticReading_FinishReadHandler(object sender, List<ResultReadingData> e)
        {
            // Every UI step in this handler goes through Dispatcher.Invoke, which waits until the
            // UI work finishes. As a result, the number dialogs below are closed before their
            // models are read back.
            Dispatcher.Invoke(() => { ProgressDialog?.FinishReading(); });
            _ReadData = e;

            // A null list means the reader produced no results. Its ErrMessage is shown and no
            // check runs, so later calls still see _ReadData as null.
            if (_ReadData == null)
            {
                Dispatcher.Invoke(() => { Message.Show(Reader.ErrMessage); });
                return;
            }
            // A fixed class overrides what was read: the print's ClassName and every class
            // rectangle ("c") receive DefClassName.
            if (!DefClassName.Equals(""))
            {
                _ReadData.ForEach(s =>
                {
                    s.ClassName = DefClassName;
                    s.ListRect.Where(t => t.ReadingType == "c").ToList().ForEach(u =>
                    {
                        u.Result = DefClassName;
                    });
                    // クラス指定なしの場合は認識不能にならないため対応
                    if (s.Result == -11)
                    {
                        s.Result = 0;
                    };
                });

                // Number fixing needs a class of that name in the grade's class list. If no such
                // class is found, the prints keep their read numbers and go straight to the
                // checks.
                if (IsNumberFixed)
                {
                    var foundClasses = AppMainManeger.GetInstance().GetList<ClassName>(new ClassName
                    {
                        Grade = CurrentTargetModel.Instance.Grade
                    })
                        .Where(s => s.Name == DefClassName);
                    if (foundClasses.Count() >= 1)
                    {
                        var studentsInClass =
                            AppMainManeger.GetInstance().GetList<Student>(new Student
                            {
                                Grade = CurrentTargetModel.Instance.Grade,
                                Class = foundClasses.First().Class,
                            });

                        List<Student> students = null;
                        // For a GENDER roster only students of the chosen gender are offered. For
                        // example, a class of 20 with 11 students of ReadGender gives a dialog
                        // with 11 student rows.
                        if (RosterType == ClassSettingInfo.ROSTER_TYPE.GENDER)
                        {
                            students = studentsInClass.Where(s => s.Gender == ReadGender).ToList();
                        }
                        else
                        {
                            students = studentsInClass;
                        }

                        if (IsNumberFixedBothFace)
                        {
                            // Both-face reading pairs sheets 0-1, 2-3 and so on, so an odd count
                            // such as 7 cannot be paired. In that case the read data is dropped,
                            // the view is cleared, and the handler returns before CheckReadResult.
                            if (_ReadData.Count % 2 > 0)
                            {
                                Dispatcher.Invoke(() => { Message.Show("読み取り紙面数が奇数です。\n両面読み取りの場合は読み取り紙面数は偶数としてください。"); ClearPrint(); });
                                _ReadData = null;
                                return;
                            }
                            else
                            {
                                FixedNumberBothFaces(students);
                            }
                        }
                        else
                        {
                            FixedNumberSingleFace(students);
                        }
                    }
                }
            }

            //読み取りデータの検査
            CheckReadResult();

            // The progress dialog is closed only here, after all checks, which ends its modal
            // ShowDialog in StartReading. The option panel is then switched with SetItems(true),
            // and the user is told if any print failed.
            Dispatcher.Invoke(() =>
            {
                ProgressDialog?.Close();
                ((OptAutoRead)_ucOption[0]).SetItems(true);            //オプションの編集可・不可を切り替える
                ShowReadErrorDialog();            // 読み取りエラーダイアログ表示
            });
        }

        /// <summary>
        /// Lets the user assign a student to each read sheet. Dialog row i starts by pairing the
        /// i-th sheet in reader order with the i-th student of the supplied list as a suggestion.
        /// The assignments are then copied back onto the prints.
        /// </summary>
        private void FixedNumberSingleFace(List<Student> studentsInClass)
        {
            // The row count is the larger of the two counts. With 30 students and 28 sheets, rows
            // 29 and 30 have a student but no sheet. With 28 students and 30 sheets, the last two
            // rows have a sheet but no student.
            var maxCount = studentsInClass.Count > _ReadData.Count ? studentsInClass.Count : _ReadData.Count;
            List<AutoReadNumberFixed.AutoReadNumberFixedModel> fixedNumberModel =
                new List<AutoReadNumberFixed.AutoReadNumberFixedModel>();
            for (int i = 0; i < maxCount; i++)
            {
                int? printNumber = null;
                string className = null;
                int? attendanceNumber = null;
                string gender = null;
                int? genderNumber = null;
                string studentName = null;
                // Values stay null where one side has run out, and that is how the dialog receives
                // blank cells.
                if (i < _ReadData.Count)
                {
                    printNumber = _ReadData[i].ReadOrder;
                }
                if (i < studentsInClass.Count)
                {
                    className = DefClassName;
                    attendanceNumber = studentsInClass[i].No;
                    gender = studentsInClass[i].GenderString;
                    genderNumber = studentsInClass[i].Gender;
                    studentName = studentsInClass[i].Name;
                }
                fixedNumberModel.Add(new AutoReadNumberFixed.AutoReadNumberFixedModel(printNumber, className, attendanceNumber, gender, studentName, genderNumber));
            }
            // The dialog edits the row models in place. Invoke blocks until ShowDialog returns, so
            // the loop below sees the user's final assignment.
            Dispatcher.Invoke(() =>
            {
                AutoReadNumberFixed autoReadNumberFixed = new AutoReadNumberFixed(fixedNumberModel);
                autoReadNumberFixed.ShowDialog();
            });
            foreach (var print in _ReadData)
            {
                // Prints are matched back to dialog rows by ReadOrder. A row without a student
                // (a surplus sheet's blank row) assigns nothing, so its print stays unassigned.
                var foundPrints = fixedNumberModel.Where(s => s.PrintNumber.Value == print.ReadOrder && s.AttNumber.Value.HasValue);
                if (foundPrints.Any())
                {
                    print.AttendanceNumber = foundPrints.First().AttNumber.Value.Value;
                    print.Gender = foundPrints.First().GenderNumber.Value.Value;
                    // Splits the number across the two digit rectangles. 23 gives "2" in "n" and
                    // "3" in "n2"; 7 gives an empty "n" and "7" in "n2", so no leading zero is
                    // written.
                    var firstDigit = print.AttendanceNumber / 10;
                    var secondDigit = print.AttendanceNumber % 10;
                    print.ListRect.Where(s => s.ReadingType == "n").ToList().ForEach(t =>
                    {
                        if (firstDigit > 0)
                        {
                            t.Result = firstDigit.ToString();
                        }
                        else
                        {
                            t.Result = "";
                        }
                    });
                    print.ListRect.Where(s => s.ReadingType == "n2").ToList().ForEach(t =>
                    {
                        t.Result = secondDigit.ToString();
                    });
                }
                else
                {
                    // An unmatched sheet gets -18, the same code CheckReadResult sets for a number
                    // missing from the roster. It also loses its digit results, so it is listed
                    // among the failed prints.
                    print.Result = -18;
                    print.ListRect.Where(s => s.ReadingType == "n" || s.ReadingType == "n2").ToList().ForEach(t =>
                    {
                        t.Result = "";
                    });
                }
            }
            // The row models are disposed after their values have been copied onto the prints.
            fixedNumberModel.ForEach(s => s.Dispose());
            fixedNumberModel.Clear();
        }
        /// <summary>
        /// Same flow as FixedNumberSingleFace, except that each dialog row stands for a sheet pair.
        /// Sheet 2i is the front and sheet 2i+1 the back, both beside student i. The caller has
        /// already ensured an even sheet count, so index 2i+1 exists whenever 2i does.
        /// </summary>
        private void FixedNumberBothFaces(List<Student> studentsInClass)
        {
            // Example: 40 sheets and 22 students give max(22, 40/2 = 20) = 22 rows, the last two
            // with a student but no sheets.
            var maxCount = studentsInClass.Count > _ReadData.Count / 2 ? studentsInClass.Count : _ReadData.Count / 2;
            List<AutoReadNumberFixedBothFace.AutoReadNumberFixedBothFaceModel> fixedNumberModel =
                new List<AutoReadNumberFixedBothFace.AutoReadNumberFixedBothFaceModel>();
            for (int i = 0; i < maxCount; i++)
            {
                int? printNumberFront = null;
                int? printNumberBack = null;
                string className = null;
                int? attendanceNumber = null;
                string gender = null;
                int? genderNumber = null;
                string studentName = null;
                if (i * 2 < _ReadData.Count)
                {
                    printNumberFront = _ReadData[i * 2].ReadOrder;
                    printNumberBack = _ReadData[i * 2 + 1].ReadOrder;
                }
                if (i < studentsInClass.Count)
                {
                    className = DefClassName;
                    attendanceNumber = studentsInClass[i].No;
                    gender = studentsInClass[i].GenderString;
                    genderNumber = studentsInClass[i].Gender;
                    studentName = studentsInClass[i].Name;
                }
                fixedNumberModel.Add(new AutoReadNumberFixedBothFace.AutoReadNumberFixedBothFaceModel(printNumberFront, printNumberBack, className, attendanceNumber, gender, studentName, genderNumber));
            }
            Dispatcher.Invoke(() =>
            {
                AutoReadNumberFixedBothFace autoReadNumberFixedBothFace = new AutoReadNumberFixedBothFace(fixedNumberModel);
                autoReadNumberFixedBothFace.ShowDialog();
            });
            for (int i = 0; i < _ReadData.Count; i += 2)
            {
                // A pair is looked up by the front sheet's ReadOrder, and both sheets of the pair
                // get the same number, gender and digits. A row without a student assigns
                // nothing, so its pair stays unassigned.
                var foundPrints = fixedNumberModel.Where(s => s.PrintNumberFront.Value == _ReadData[i].ReadOrder && s.AttNumber.Value.HasValue);
                if (foundPrints.Any())
                {
                    // Digits are split as in the single-face case and written to the "n" and "n2"
                    // rectangles of both sheets. With number 15, both sheets get "1" and "5", and
                    // both take the row's number and gender.
                    var firstDigit = foundPrints.First().AttNumber.Value.GetValueOrDefault() / 10;
                    var secondDigit = foundPrints.First().AttNumber.Value.GetValueOrDefault() % 10;
                    for (int j = 0; j < 2; j++)
                    {
                        _ReadData[i].AttendanceNumber = foundPrints.First().AttNumber.Value.Value;
                        _ReadData[i + 1].AttendanceNumber = foundPrints.First().AttNumber.Value.Value;
                        _ReadData[i].Gender = foundPrints.First().GenderNumber.Value.Value;
                        _ReadData[i + 1].Gender = foundPrints.First().GenderNumber.Value.Value;
                        _ReadData[i + j].ListRect.Where(s => s.ReadingType == "n").ToList().ForEach(t =>
                        {
                            if (firstDigit > 0)
                            {
                                t.Result = firstDigit.ToString();
                            }
                            else
                            {
                                t.Result = "";
                            }
                        });
                        _ReadData[i + j].ListRect.Where(s => s.ReadingType == "n2").ToList().ForEach(t =>
                        {
                            t.Result = secondDigit.ToString();
                        });
                    }
                }
                else
                {
                    // Both sheets of an unassigned pair get -18 and empty digit rectangles, so the
                    // pair fails together.
                    for (int j = 0; j < 2; j++)
                    {
                        _ReadData[i + j].Result = -18;
                        _ReadData[i + j].ListRect.Where(s => s.ReadingType == "n" || s.ReadingType == "n2").ToList().ForEach(t =>
                        {
                            t.Result = "";
                        });
                    }
                }
            }
            // The row models are disposed after their values have been copied onto the sheet
            // pairs.
            fixedNumberModel.ForEach(s => s.Dispose());
            fixedNumberModel.Clear();
        }
        /// <summary>
        /// 自動読み取りによって、読み取ったデータを検査し、取得エラー等の結果を設定する
        /// </summary>
        internal void CheckReadResult()
        {
            // The checks run in a fixed order, and each later one overwrites Result, so a print
            // keeps the code of the last check that failed it. The class and roster checks act
            // only on prints still at 0, while the basic-code check at the end overwrites any
            // code. For a GENDER roster every print first takes ReadGender.
            if (RosterType == ClassSettingInfo.ROSTER_TYPE.GENDER)
            {
                _ReadData.ForEach(s =>
                {
                    s.Gender = ReadGender;
                });
            }
            // Duplicates are searched per print code, so a student may appear once on each of
            // several prints but not twice on one. Every class name and number seen in the whole
            // list is tried inside each group. Two sheets of code P1 both read as class 1, number
            // 5 both get -15, while one sheet of P1 and one of P2 stay untouched.
            var groups = _ReadData.GroupBy(s => s.PrintCode);
            var classNames = _ReadData.GroupBy(s => s.ClassName).Select(g => g.First()).Select(t => t.ClassName).ToList();
            var attendanceNumbers = _ReadData.GroupBy(s => s.AttendanceNumber).Select(g => g.First()).Select(t => t.AttendanceNumber).ToList();

            //出席番号の重複確認
            foreach (var group in groups)
            {
                foreach (var className in classNames)
                {
                    foreach (var number in attendanceNumbers)
                    {
                        var printData = group.Where(s => s.ClassName == className).Where(s => s.AttendanceNumber == number);
                        if (printData.Count() > 1)
                        {
                            foreach (var print in printData)
                            {
                                print.Result = -15;
                            }
                        }
                    }
                }
            }

            //マーク、自由記載欄の検査
            foreach (var print in _ReadData)
            {
                // Prints whose code has no attribute rows skip the mark and free-answer checks
                // entirely.
                var attrInfo = AppDataManeger.GetInstance().GetList<PrintInfoAttribute>(new PrintInfoAttribute
                {
                    PrintCode = print.PrintCode,
                });
                if (attrInfo.Count < 1)
                {
                    continue;
                }
                foreach (var question in print.ListRect)
                {
                    // A part-score rectangle fails the print with -16 when GetPartScore reports
                    // the read score above the attribute's full score, or finds no rectangle for
                    // it.
                    if (question.ReadingType == "p")
                    {
                        if (GetPartScore(print.ListRect, question.AttributeNumber, attrInfo).lower)
                        {
                            print.Result = -16;
                        }
                    }
                    else if (question.ReadingType == "s")
                    {
                        // A free-answer rectangle must hold exactly one character, A, B or C in
                        // either case. An empty result or "AB" gives -14.
                        if (question.Result.Length != 1)
                        {
                            print.Result = -14;
                        }
                        else if (!"ABC".Contains(question.Result) && !"abc".Contains(question.Result))
                        {
                            print.Result = -14;
                        }
                    }
                }
            }
            // The class and roster check runs only when the grade has classes and students and no
            // fixed class was given, because a fixed class has already overridden the read name.
            var classes = AppMainManeger.GetInstance().GetList<ClassName>(new ClassName
            {
                Grade = CurrentTargetModel.Instance.Grade,
            });
            var classNamesConstraint = classes.Select(s => s.Name);

            var students = AppMainManeger.GetInstance().GetList<Student>(new Student
            {
                Grade = CurrentTargetModel.Instance.Grade,
            });

            //クラスが取得できていれば、検査する
            if (classNamesConstraint.Count() > 0 && students.Count > 0 && DefClassName.Equals(""))
            {
                foreach (var print in _ReadData)
                {
                    // A class name that is not in the grade's list gives -17. Otherwise the read
                    // number must exist among that class's students, or the print gets -18. Both
                    // codes only replace a Result of 0.
                    if (!classNamesConstraint.Contains(print.ClassName) && print.Result == 0)
                    {
                        print.Result = -17;

                    }
                    else
                    {
                        var targetClass = classes.Where(s => s.Name == print.ClassName);
                        if (targetClass.Count() > 0)
                        {
                            if (!students.Where(s => s.Class == targetClass.First().Class).Select(s => s.No).Contains(print.AttendanceNumber)
                                && print.Result == 0)
                            {
                                print.Result = -18;
                            }
                        }
                    }
                }
            }
            //紙面が取得できていれば、検査する
            string basiccode1 = CurrentTargetModel.Instance.BasicDataCode;
            string basiccode2 = CurrentTargetModel.Instance.BasicDataCode2;
            // Finally, every print whose BasicCode matches neither basic data code of the current
            // target gets -7, whatever code it had before.
            foreach (var print in _ReadData)
            {
                if (print.BasicCode != basiccode1 && print.BasicCode != basiccode2)
                {
                    print.Result = -7;
                }
                
            }
        }

        /// <summary>
        /// 読み取りエラーダイアログ表示
        /// </summary>
        /// <returns>true:読み取りエラーなし</returns>
        internal bool ShowReadErrorDialog()
        {
            // The outcome depends on the distinct Result values. If every print is at 0, there is
            // one value and at least one pass, so no message appears. A mix such as {0, -15} gives
            // two values. All prints sharing one failure code such as -14 gives one value but no
            // pass, and an empty list has no pass either. Each of those last cases shows the
            // message and returns false.
            var errorCount = _ReadData.Select(s => s.Result).Distinct().Count();
            var passCount = _ReadData.Where(s => s.Result == 0).Count();

            if (errorCount > 1 || passCount < 1)
            {
                Message.Show(MSG_HAS_READ_ERROR);
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 進捗ダイアログのCancelイベントを処理する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">true:強制キャンセル</param>
        private void ProgressDialog_CancelEvent(object sender, bool e)
        {
            // Forwards the cancel request to the current reader; the null-conditional operator
            // covers a request that arrives before any reader exists.
            Reader?.CancelReading();
        }

        #endregion private メソッド

        #region internal メソッド

        /// <summary>
        /// 読み取り開始
        /// </summary>
        /// <param name="targetFolder">対象フォルダ名</param>
        /// <param name="defClassName">カンマ区切りのクラス名</param>
        internal void StartReading(string targetFolder, string defClassName = "", bool isNumberFixed = false, bool isNumberFixedBothFace = false)
        {
            // 再読み込みを行うとすでにReadDataが格納されているため、現データを消去して再度読み込みを開始できるようにする
            if (_ReadData != null)
            {
                // Existing results are discarded only after the user agrees. Answering No leaves
                // the previous run untouched and starts nothing.
                if (Message.Show("自動読取データが存在します。再読取りしますか？", MessageType.JudgmentYesNo) == MessageResult.Yes)
                {
                    ClearPrint();
                    _ReadData = null;
                }
                else
                {
                    return;
                }
            }

            // A null class name is stored as empty, which the other methods treat as no fixed
            // class.
            if (string.IsNullOrEmpty(defClassName))
            {
                DefClassName = "";
            }
            else
            {
                DefClassName = defClassName;
            }

            IsNumberFixed = isNumberFixed;
            IsNumberFixedBothFace = isNumberFixedBothFace;

            // The reader is told whether the grade's class names are numeric, as judged by
            // ClassNameIsNumeric. Both handlers are attached before Execute, so events raised
            // during the run reach this control.
            Reader = new AutomaticReading(targetFolder, ClassNameIsNumeric());
            Reader.FinishReadHandler += AutomaticReading_FinishReadHandler;
            Reader.ProgressEvent += AutomaticReading_ProgressEvent;

            //非同期実行
            int imageCount = 0;
            // Execute starts the run and returns the number of images found. It receives true only
            // for both-face number fixing.
            if (isNumberFixedBothFace)
            {
                imageCount = Reader.Execute(true);
            }
            else
            {
                imageCount = Reader.Execute(false);
            }

            // The progress dialog is modal, so this call stays inside ShowDialog until the finish
            // handler closes it. With no images, the handlers are detached again and the reader's
            // message is shown instead.
            if (imageCount > 0)
            {
                ProgressDialog = new AutoReadProgressDialog(imageCount);
                ProgressDialog.CancelEvent += ProgressDialog_CancelEvent;
                ProgressDialog.ShowDialog();
            }
            else
            {
                Reader.FinishReadHandler -= AutomaticReading_FinishReadHandler;
                Reader.ProgressEvent -= AutomaticReading_ProgressEvent;
                Message.Show(Reader.ErrMessage);
            }
        }

        /// <summary>
        /// 対象のプリント画像を表示する
        /// </summary>
        /// <param name="className">クラス名</param>
        /// <param name="studentNumber">出席番号</param>
        /// <param name="printNumber">配列順番号</param>
        /// <returns>読み取り結果ID, 性別</returns>
        internal (int resultID, int gender) SetPrint(string className, int studentNumber, int printNumber)
        {
            // Candidates are the usable prints (Result 0) of one class and number, ordered by
            // PrintCode, and printNumber is an index into that order. With codes P3, P1 and P2,
            // index 1 selects P2.
            var printData = _ReadData.Where(s => s.ClassName == className).Where(s => s.AttendanceNumber == studentNumber).Where(s => s.Result == 0);
            var ordered = printData.OrderBy((s) => s.PrintCode);
            //パラメータチェック
            if (studentNumber < 1 || studentNumber > 99)
            {
                // The error messages appear only when prints exist for that class and number. An
                // out-of-range number with no data fails quietly with (-1, -1).
                if (ordered.Count() > 0)
                {
                    Message.Show("無効な出席番号です。");
                }
                return (-1, -1);
            }
            if (printNumber < 0)
            {
                if (ordered.Count() > 0)
                {
                    Message.Show("無効な紙面番号です。");
                }
                return (-1, -1);
            }

            // An index past the end, including any index when there are no candidates, clears the
            // view and returns (-1, -1).
            if (printNumber < ordered.Count())
            {
                var print = ordered.ElementAt(printNumber);
                ((AutoReadView)_uc[0]).SetPrint(ref print);
                return (print.ID, print.Gender);
            }
            else
            {
                ((AutoReadView)_uc[0]).ClearPrint();
                return (-1, -1);
            }
        }

        /// <summary>
        /// 対象の読み取り失敗プリント画像を表示する
        /// </summary>
        /// <param name="printNumber">配列順番号</param>
        /// <returns>読み取り結果ID, 性別</returns>
        internal (int resultID, int gender) SetPrintFailRead(int printNumber)
        {
            // Failed prints are every print with a non-zero Result, ordered by PrintCode.
            // ChangeFailToSuccess and RemovePrintFailRead shrink this list, so afterwards the same
            // index points to the print that followed.
            var errorPrint = _ReadData.Where(s => s.Result != 0);
            var ordered = errorPrint.OrderBy((s) => s.PrintCode);

            if (printNumber < ordered.Count())
            {
                var print = ordered.ElementAt(printNumber);
                ((AutoReadView)_uc[0]).SetPrint(ref print);
                return (print.ID, print.Gender);
            }
            else
            {
                ((AutoReadView)_uc[0]).ClearPrint();
                return (-1, -1);
            }
        }

        /// <summary>
        /// プリント画像をクリアする
        /// </summary>
        internal void ClearPrint()
        {
            ((AutoReadView)_uc[0]).ClearPrint();
        }

        /// <summary>
        /// 読み取り失敗プリント画像の内容を修正完了データに変化させる
        /// </summary>
        /// <param name="printNumber">配列順番号</param>
        internal void ChangeFailToSuccess(int printNumber)
        {
            // Only part-score rectangles are re-checked here. The print returns to Result 0 unless
            // some "p" score is still above its full score. Other failure codes, such as a
            // duplicate number or a bad free answer, are not re-tested and are cleared as well.
            var errorPrint = _ReadData.Where(s => s.Result != 0);
            var ordered = errorPrint.OrderBy((s) => s.PrintCode);

            if (printNumber < ordered.Count())
            {
                var print = ordered.ElementAt(printNumber);
                var attrInfo = AppDataManeger.GetInstance().GetList<PrintInfoAttribute>(new PrintInfoAttribute
                {
                    PrintCode = print.PrintCode,
                });
                bool lower = false;
                foreach (var question in print.ListRect)
                {
                    if (question.ReadingType == "p")
                    {
                        if (GetPartScore(print.ListRect, question.AttributeNumber, attrInfo).lower)
                        {
                            lower = true;
                        }
                    }
                }
                if (!lower)
                {
                    print.Result = 0;
                }
            }
        }

        /// <summary>
        /// 読み取りデータを削除する
        /// </summary>
        /// <param name="className">クラス名</param>
        /// <param name="studentNumber">出席番号</param>
        /// <param name="printNumber">配列順番号</param>
        /// <returns>読取りデータ件数</returns>
        internal int RemovePrint(string className, int studentNumber, int printNumber)
        {
            // Removes the printNumber-th usable print of this class and number after confirmation,
            // then returns how many such prints remain. With no candidates it returns 0 without
            // asking. An index past the end or a No answer removes nothing but still returns the
            // current count.
            var printData = _ReadData.Where(s => s.ClassName == className).Where(s => s.AttendanceNumber == studentNumber).Where(s => s.Result == 0);
            var ordered = printData.OrderBy((s) => s.PrintCode);

            if (ordered.Count() < 1)
            {
                return ordered.Count();
            }

            if (Message.Show("このプリントの読み取り結果を削除しますか？", MessageType.JudgmentYesNo) == MessageResult.Yes)
            {
                if (printNumber < ordered.Count())
                {
                    // After a removal the option panel gets SetItems(false), the opposite flag to
                    // the one the finish handler passes.
                    _ReadData.Remove(ordered.ElementAt(printNumber));
                    ((AutoReadView)_uc[0]).ClearPrint();
                    ((OptAutoRead)_ucOption[0]).SetItems(false);
                }
            }
            return _ReadData.Where(s => s.ClassName == className).Where(s => s.AttendanceNumber == studentNumber).Where(s => s.Result == 0).OrderBy((s) => s.PrintCode).Count();
        }

        /// <summary>
        /// すべての読み取りデータを削除し、メモリを開放する
        /// </summary>
        internal void RemovePrintAll()
        {
            // Dropping the list releases all results, so StartReading then finds no earlier data
            // and starts without asking.
            _ReadData = null;
            ((AutoReadView)_uc[0]).ClearPrint();
        }

        /// <summary>
        /// 読み取り失敗プリントを削除する
        /// </summary>
        /// <param name="printNumber">配列順番号</param>
        internal void RemovePrintFailRead(int printNumber)
        {
            // Asks first, then removes the printNumber-th failed print in PrintCode order; an
            // index past the end removes nothing.
            if (Message.Show("このプリントの読み取り結果を削除しますか？", MessageType.JudgmentYesNo) == MessageResult.Yes)
            {
                var errorPrint = _ReadData.Where(s => s.Result != 0);
                var ordered = errorPrint.OrderBy((s) => s.PrintCode);

                if (printNumber < ordered.Count())
                {
                    _ReadData.Remove(ordered.ElementAt(printNumber));
                    ((AutoReadView)_uc[0]).ClearPrint();
                    ((OptAutoRead)_ucOption[0]).SetItems(false);
                }
            }
        }

        /// <summary>
        /// すべての正常な読み取り結果からクラス名を取得する
        /// </summary>
        /// <returns></returns>
        internal List<string> GetClasses()
        {
            // Returns null when no results exist. Otherwise it returns each class name of a usable
            // print once, in first-seen reader order; prints of classes 2, 1, 2 give [2, 1].
            if (_ReadData == null)
            {
                return null;
            }
            var result = new List<string>();
            foreach (var print in _ReadData)
            {
                if (print.Result == 0 && !result.Contains(print.ClassName))
                {
                    result.Add(print.ClassName);
                }
            }
            return result;
        }

        /// <summary>
        /// すべての正常な読み取り結果から出席番号を取得する
        /// </summary>
        /// <param name="className">クラス名</param>
        /// <returns></returns>
        internal List<int> GetStudentNumbers(string className)
        {
            if (_ReadData == null)
            {
                return null;
            }
            // Returns each attendance number of the class once, in first-seen order, counting only
            // prints with Result 0.
            var printData = _ReadData.Where(s => s.ClassName.Equals(className));

            var result = new List<int>();
            foreach (var print in printData)
            {
                if (print.Result == 0 && !result.Contains(print.AttendanceNumber))
                {
                    result.Add(print.AttendanceNumber);
                }
            }
            return result;
        }

        /// <summary>
        /// 対象クラスの出席番号のプリント件数を取得する
        /// </summary>
        /// <param name="className">クラス名</param>
        /// <param name="studentNumber">出席番号</param>
        /// <returns>該当件数</returns>
        internal int GetNumPrint(string className, int studentNumber)
        {
            // Counts the usable prints that SetPrint can address for this class and number, so
            // valid printNumber values run from 0 to this count minus one.
            var printData = _ReadData.Where(s => s.ClassName.Equals(className)).Where(s => s.AttendanceNumber == studentNumber).Where(s => s.Result == 0).OrderBy((s) => s.PrintCode);
            return printData.Count();
        }

        /// <summary>
        /// 読み取り失敗プリントの件数を返す
        /// </summary>
        /// <returns>返す</returns>
        internal int GetFailPrint()
        {
            // Gives the upper bound for the indices used by SetPrintFailRead, ChangeFailToSuccess
            // and RemovePrintFailRead.
            return _ReadData.Where(s => s.Result != 0).OrderBy((s) => s.PrintCode).Count();
        }

        /// <summary>
        /// オプションで設定した性別を設定する
        /// </summary>
        /// <param name="gender">1:男子、2:女子</param>
        internal void SetGender(int gender)
        {
            // The new value takes effect in the next CheckReadResult, number-fixing dialog or
            // SaveData call, since all of them read this field.
            ReadGender = gender;
        }

        /// <summary>
        /// 読み取りデータをDBに保存する
        /// </summary>
        /// <returns>true:正常終了</returns>
        internal (bool ret, bool isSaveExecuted) SaveData()
        {
            // Returns (ret, isSaveExecuted). isSaveExecuted is false whenever nothing is written:
            // no class setting for the grade (ret is then false too), a declined prompt, no usable
            // prints, a duplicate number or a cancelled confirmation dialog. Once writing starts
            // it is true, and ret becomes false if any upsert reports no affected row or an
            // exception triggers a rollback.
            bool ret = true;

            //マスタのチェック
            var classSetting = AppMainManeger.GetInstance().GetList<ClassSetting>(new ClassSetting
            {
                Grade = CurrentTargetModel.Instance.Grade,
            });
            if (classSetting.Count < 1)
            {
                return (false, false);
            }
            var rosterType = classSetting[0].Type.Value;

            var students = AppMainManeger.GetInstance().GetList<Student>(new Student
            {
                Grade = CurrentTargetModel.Instance.Grade,
            });

            var classes = AppMainManeger.GetInstance().GetList<ClassName>(new ClassName
            {
                Grade = CurrentTargetModel.Instance.Grade,
            });

            // Existing PrintData rows for the grade and subject are loaded once here. They decide
            // the "modified" column of the confirmation table and which rows are deleted inside
            // the transaction.
            var printData = AppMainManeger.GetInstance().GetList<PrintData>(new PrintData
            {
                Grade = CurrentTargetModel.Instance.Grade,
                Subject = CurrentTargetModel.Instance.Subject,
            });

            //未修正プリントの処理
            var normalPrints = _ReadData.Where(s => s.Result == 0).OrderBy((s) => s.PrintCode);
            // normalPrints is a deferred query over _ReadData, so each Count() or foreach
            // re-filters the list, and a print marked -15 below drops out at once. When some
            // prints failed, the user must agree to saving only the usable ones.
            if (normalPrints.Count() != _ReadData.Count)
            {
                if (Message.Show(MSG_SAVE_ONLY_NORMAL_PRINT, MessageType.JudgmentYesNo) != MessageResult.Yes)
                {
                    return (true, false);
                }
            }
            if (normalPrints.Count() < 1)
            {
                return (true, false);
            }

            //出席番号の重複確認
            var groups = normalPrints.GroupBy(s => s.PrintCode);
            // Repeats the duplicate test of CheckReadResult on usable prints only, so duplicates
            // created by corrections since the read are caught before writing. Any hit marks the
            // prints -15 and stops the save.
            var classNames = _ReadData.GroupBy(s => s.ClassName).Select(g => g.First()).Select(t => t.ClassName).ToList();
            var attendanceNumbers = _ReadData.GroupBy(s => s.AttendanceNumber).Select(g => g.First()).Select(t => t.AttendanceNumber).ToList();
            bool retDuplicate = false;
            foreach (var group in groups)
            {
                foreach (var className in classNames)
                {
                    foreach (var number in attendanceNumbers)
                    {
                        var printDataNum = group.Where(s => s.ClassName == className).Where(s => s.AttendanceNumber == number);
                        if (printDataNum.Count() > 1)
                        {
                            foreach (var print in printDataNum)
                            {
                                print.Result = -15;
                                retDuplicate = true;
                            }
                        }
                    }
                }
            }

            // 出席番号の重複がある場合は保存中断
            if (retDuplicate)
            {
                Message.Show("出席番号の重複がありますので保存できません。\n修正を行い、再度保存ボタンを押下してください。");
                ((OptAutoRead)_ucOption[0]).SetItems(false);
                return (true, false);
            }

            var printSettingList = AppMainManeger.GetInstance().GetList<PrintSetting>(new PrintSetting
            {
                Grade = CurrentTargetModel.Instance.Grade,
                Subject = CurrentTargetModel.Instance.Subject,
            });

            //対象の一覧表示
            var printCheckTable = new ReactiveCollection<AutoReadResultDialog.AutoReadResultData>();
            // Builds one confirmation row per usable print that has a matching PrintSetting and a
            // roster student. FrontBack 1 matches the setting's front code; any other value
            // matches its back code. A print without a row is not saved by the loop below.
            foreach (var print in normalPrints)
            {
                var ps =
                    printSettingList
                    .Where(s => s.BasicDataCode == print.BasicCode)
                    .FirstOrDefault(s => print.FrontBack == 1 ? s.PrintCodeFront == print.PrintCode : s.PrintCodeBack == print.PrintCode);
                if (ps != null)
                {
                    var classItem = classes.Where(s => s.Name.Equals(print.ClassName)).FirstOrDefault();
                    int classNumber = classItem.Class.Value;
                    var names = students
                        .Where(s => s.Class == classNumber)
                        .Where(s => s.No == print.AttendanceNumber);
                    // For roster type 1 the student must also have ReadGender.
                    if (rosterType == 1)
                    {
                        names = names.Where(s => s.Gender == ReadGender);
                    }
                    if (names.Count() > 0)
                    {
                        var modified = printData
                            .Where(s => s.StudentId == names.First().StudentId)
                            .Where(s => s.Unit == ps.UnitOrderDefault);
                        var abcList = AppMainManeger.GetInstance().GetList<PrintQuestionData>(new PrintQuestionData
                        {
                            PrintCode = print.PrintCode,
                            StudentId = names.First().StudentId,
                        });
                        bool modifyData = false;
                        // A row is marked "あり" when the student already has a PrintData row for
                        // this unit or question data for this print code, so the user can see that
                        // saving will update existing results.
                        if (modified.Count() > 0 || abcList.Count > 0)
                        {
                            modifyData = true;
                        }
                        string gender = "";
                        if (names.First().Gender == 1)
                        {
                            gender = "男";
                        }
                        else if (names.First().Gender == 2)
                        {
                            gender = "女";
                        }
                        var resultData = new AutoReadResultDialog.AutoReadResultData(print.ID, print.ClassName, print.AttendanceNumber, gender, names.First().Name, ps.UnitNumber, print.FrontBack == 1 ? "表" : "裏", modifyData ? "あり" : "なし");
                        printCheckTable.Add(resultData);
                    }
                }
            }
            AutoReadResultDialog autoReadResultDialog = new AutoReadResultDialog(printCheckTable);
            autoReadResultDialog.ShowDialog();
            // Cancelling the confirmation dialog writes nothing.
            if (!autoReadResultDialog.Result)
            {
                return (true, false); ;
            }

            // Unregistered prints are announced only once per save, however many there are.
            bool foundUnannounced = false;
            AppMainManeger mdb = AppMainManeger.GetInstance();
            // All writes and deletes for every print share one transaction, and an exception
            // anywhere in the loop calls RollbackTransaction.
            mdb.BeginTransaction();
            try
            {
                foreach (var print in normalPrints)
                {
                    // 保存対象でないのされていれば、登録を行わない
                    if (printCheckTable.Where(s => s.ID.Value == print.ID).Count() >= 1 && printCheckTable.Where(s => s.ID.Value == print.ID).First().IsSaving.Value)
                    {
                        // When no class was fixed, the first class rectangle ("c") replaces the
                        // print's class name if the two differ. Only the first such rectangle is
                        // examined.
                        foreach (var question in print.ListRect)
                        {
                            if (question.ReadingType.Equals("c"))
                            {
                                if (question.Result != print.ClassName)
                                {
                                    if (DefClassName == string.Empty)
                                    {
                                        print.ClassName = question.Result;
                                    }
                                }
                                break;
                            }
                        }
                        bool foundClassName = false;
                        classes.ForEach(s =>
                        {
                            if (s.Name.Equals(print.ClassName))
                            {
                                foundClassName = true;
                            }
                        });

                        // Unlike the confirmation table, the student lookup here filters by the
                        // print's own Gender for roster type 1, not by ReadGender.
                        if (foundClassName)
                        {
                            var foundClass =
                                classes.Where(s => s.Name.Equals(print.ClassName))
                                        .FirstOrDefault();
                            int classNumber = foundClass.Class.Value;
                            var studentsInClass = students
                                                    .Where(s => s.Class == classNumber)
                                                    .Where(s => s.No == print.AttendanceNumber);
                            if (rosterType == 1)
                            {
                                studentsInClass = studentsInClass.Where(s => s.Gender == print.Gender);
                            }
                            if (studentsInClass.Count() >= 1)
                            {
                                int studentId = studentsInClass.FirstOrDefault().StudentId.Value;

                                int knowledgeScore = 0;
                                int thinkingScore = 0;
                                string freeAnswer = string.Empty;

                                var printInfoAttributes = AppDataManeger.GetInstance().GetList<PrintInfoAttribute>(new PrintInfoAttribute
                                {
                                    PrintCode = print.PrintCode,
                                });
                                var foundTeacherFace = AppDataManeger.GetInstance().GetList<PrintInfo>(new PrintInfo
                                {
                                    PrintCode = print.PrintCode,
                                });
                                bool printCodeFront = true;
                                // A print code ending in "2" is treated as a back side, so the
                                // PrintSetting and unit lookups match the back code and leave the
                                // front code null. Any other last character does the reverse.
                                if (print.PrintCode.Substring(print.PrintCode.Length - 1).Equals("2"))
                                {
                                    printCodeFront = false;
                                }
                                var printSetting = AppMainManeger.GetInstance().GetList<PrintSetting>(new PrintSetting
                                {
                                    BasicDataCode = print.BasicCode,
                                    PrintCodeFront = printCodeFront ? print.PrintCode : null,
                                    PrintCodeBack = printCodeFront ? null : print.PrintCode,
                                }).FirstOrDefault();
                                var unitInfo = AppDataManeger.GetInstance().GetList<BasicDataUnitInfo>(new BasicDataUnitInfo
                                {
                                    BasicDataCode = print.BasicCode,
                                    FrontPrintCode = printCodeFront ? print.PrintCode : null,
                                    BackPrintCode = printCodeFront ? null : print.PrintCode,
                                }).FirstOrDefault();
                                // Without a PrintSetting the print is skipped through continue,
                                // with a single message per save.
                                if (printSetting == null)
                                {
                                    if (!foundUnannounced)
                                    {
                                        Message.Show("登録されていないプリントが含まれています。保存対象から除外します。");
                                        foundUnannounced = true;
                                    }
                                    continue;
                                }

                                // まず個別項目の更新を行う
                                foreach (var question in print.ListRect)
                                {
                                    // Every rectangle is upserted as question data keyed by print
                                    // code, student and attribute number, with the raw read result
                                    // as its Judgment.
                                    var questionData = new SQliteDatabase.PrintQuestionData
                                    {
                                        PrintCode = print.PrintCode,
                                        StudentId = studentId,
                                        AttributeNo = question.AttributeNumber,
                                        LargeQuestion = question.LargeQuestion,
                                        MiddleQuestion = question.MiddleQuestion,
                                        SmallQuestion = question.Question,
                                    };
                                    int? score = null;

                                    // 判定区分A〇記号
                                    questionData.Judgment = question.Result;

                                    if (question.ReadingType.Equals("p"))
                                    {
                                        // Part-score rectangles store the GetPartScore value,
                                        // which falls back to the attribute's full score when no
                                        // digit was readable. The value is added to the knowledge
                                        // or thinking total according to Kind. With full score 4
                                        // and a read "3", 3 is stored and 3 is added.
                                        var result = GetPartScore(print.ListRect, question.AttributeNumber, printInfoAttributes);
                                        score = result.score;
                                        // 部分点の場合
                                        questionData.PartScore = score;
                                        questionData.Judgment = string.Empty;
                                        if (question.Kind.Equals(CST_VIEW_KNOWLEDGE_S))
                                        {
                                            knowledgeScore += score.GetValueOrDefault();
                                        }
                                        else if (question.Kind.Equals(CST_VIEW_THINKING_S))
                                        {
                                            thinkingScore += score.GetValueOrDefault();
                                        }
                                    }
                                    else
                                    {
                                        questionData.PartScore = 0;
                                    }

                                    if (DBOperation.UpdateOrInsertQuestionData(questionData) <= 0)
                                    {
                                        ret = false;
                                    }
                                    //得点に加算
                                    if (question.Result.Equals("〇"))
                                    {
                                        // A rectangle read as the circle mark adds the attribute's
                                        // full score to its view total; a Score that does not
                                        // parse adds 0.
                                        int.TryParse(printInfoAttributes.Where(s => s.AttributeNo == question.AttributeNumber).FirstOrDefault().Score, out int result);
                                        if (question.Kind.Equals(CST_VIEW_KNOWLEDGE_S))
                                        {
                                            knowledgeScore += result;
                                        }
                                        else if (question.Kind.Equals(CST_VIEW_THINKING_S))
                                        {
                                            thinkingScore += result;
                                        }
                                    }

                                    //自由記載欄
                                    if (question.ReadingType.Equals("s"))
                                    {
                                        // A, B and C are kept as the free answer in upper case,
                                        // as the read check accepts either case. The last "s"
                                        // rectangle on the print wins.
                                        var answer = question.Result.ToUpper();
                                        if (answer.Equals("A") || answer.Equals("B") || answer.Equals("C"))
                                        {
                                            freeAnswer = answer;
                                        }
                                        else
                                        {
                                            freeAnswer = "";
                                        }
                                    }
                                }

                                // The material type comes from the print's MaterialName. It is 1
                                // when the name contains the first keyword or none of them, 2 for
                                // the second and 3 for the third, tested in that order.
                                var materialTypeString = foundTeacherFace.FirstOrDefault().MaterialName;
                                int materialType = 1;
                                if (materialTypeString.Contains("達成"))
                                {
                                    materialType = 1;
                                }
                                else if (materialTypeString.Contains("評価"))
                                {
                                    materialType = 2;
                                }
                                else if (materialTypeString.Contains("確認"))
                                {
                                    materialType = 3;
                                }
                                // Three PrintData rows are upserted per print, one per view type:
                                // 1 for knowledge, 2 for thinking and 3 for the free answer.
                                var viewTypeList = new List<string>();
                                viewTypeList.Add(CST_VIEW_KNOWLEDGE_S);
                                viewTypeList.Add(CST_VIEW_THINKING_S);
                                viewTypeList.Add(CST_VIEW_SUBJECTIVE_S);
                                bool deleteEvaluate = false;
                                bool deleteConfirm = false;
                                foreach (var type in viewTypeList)
                                {
                                    SQliteDatabase.PrintData PrintData =
                                        new SQliteDatabase.PrintData
                                        {
                                            Grade = CurrentTargetModel.Instance.Grade,
                                            Subject = CurrentTargetModel.Instance.Subject,
                                            Semester = printSetting.Semester,
                                            Unit = unitInfo.UnitOrder,
                                            PrintType = materialType,
                                            StudentId = studentId,
                                            Score = 0,
                                            ScoreABC = string.Empty,
                                            Subjective = string.Empty,
                                            Surface = print.FrontBack,
                                        };
                                    if (type.Equals(CST_VIEW_KNOWLEDGE_S))
                                    {
                                        PrintData.ViewType = 1;
                                        PrintData.Score = knowledgeScore;
                                        string abc = "A";
                                        // The grade is C below the BC boundary, B below the AB
                                        // boundary and A otherwise. With boundaries 10 and 20, a
                                        // total of 5 gives C, 15 gives B and 20 gives A.
                                        if (knowledgeScore < printSetting.BcBoundaryOfKnowledge)
                                        {
                                            abc = "C";
                                        }
                                        else if (knowledgeScore < printSetting.AbBoundaryOfKnowledge)
                                        {
                                            abc = "B";
                                        }
                                        PrintData.ScoreABC = abc;
                                        // Material type 1 or 2 sets a delete flag. The flags are
                                        // declared outside the loop, so once the knowledge row
                                        // sets one, it stays set for the thinking and subjective
                                        // rows too.
                                        if (materialType == 1)
                                        {
                                            deleteConfirm = true;
                                        }
                                        else if (materialType == 2)
                                        {
                                            deleteEvaluate = true;
                                        }
                                    }
                                    else if (type.Equals(CST_VIEW_THINKING_S))
                                    {
                                        PrintData.ViewType = 2;
                                        PrintData.Score = thinkingScore;
                                        string abc = "A";
                                        if (thinkingScore < printSetting.BcBoundaryOfThinking)
                                        {
                                            abc = "C";
                                        }
                                        else if (thinkingScore < printSetting.AbBoundaryOfThinking)
                                        {
                                            abc = "B";
                                        }
                                        PrintData.ScoreABC = abc;
                                        if (materialType == 1)
                                        {
                                            deleteConfirm = true;
                                        }
                                        else if (materialType == 2)
                                        {
                                            deleteEvaluate = true;
                                        }
                                    }
                                    else if (type.Equals(CST_VIEW_SUBJECTIVE_S))
                                    {
                                        // The subjective row carries no score; its grade is the
                                        // free answer itself, empty when none was read.
                                        PrintData.ViewType = 3;
                                        PrintData.Subjective = freeAnswer;
                                        PrintData.ScoreABC = freeAnswer;
                                    }

                                    if (DBOperation.UpdateOrInsertPrintData(PrintData) <= 0)
                                    {
                                        ret = false;
                                    }

                                    // The flags select which existing rows are deleted: rows
                                    // matching this grade, subject, semester, unit, material type
                                    // and student, with surface 0 when deleteEvaluate is set,
                                    // otherwise 3 for a front sheet (Surface 1) and 4 for any
                                    // other. The candidates come from the snapshot loaded before
                                    // the transaction.
                                    if (deleteEvaluate || deleteConfirm)
                                    {
                                        int surface = PrintData.Surface == 1 ? 3 : 4;
                                        if (deleteEvaluate)
                                        {
                                            surface = 0;
                                        }
                                        var deleteData = printData
                                            .Where(s => s.Grade == CurrentTargetModel.Instance.Grade)
                                            .Where(s => s.Subject == CurrentTargetModel.Instance.Subject)
                                            .Where(s => s.Semester == printSetting.Semester)
                                            .Where(s => s.Unit == unitInfo.UnitOrder)
                                            .Where(s => s.PrintType == materialType)
                                            .Where(s => s.StudentId == studentId)
                                            .Where(s => s.Surface == surface);
                                        if (deleteData.Count() > 0)
                                        {
                                            deleteData.ToList().ForEach(s =>
                                            {
                                                mdb.Delete(s);
                                            }); ;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The commit happens only after every print has been processed. A failed upsert
                // sets ret to false but does not prevent the commit.
                mdb.CommitTransaction();
            }
            catch (Exception e)
            {
                // The exception is logged and the whole transaction rolled back, so no print of
                // this save remains written.
                Log.Error(e);
                mdb.RollbackTransaction();
                ret = false;
            }
            // Reaching this point means writing was attempted, so isSaveExecuted is true even when
            // ret is false.
            return (ret, true);
        }

        #endregion internal メソッド
        #region private関数
        /// <summary>
        /// 移動時の確認
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Parent_MoveView(object sender, MainWindow.MoveViewEventArgs e)
        {
            // Only a visible screen can block navigation. When the option panel reports that a
            // save is still required, MovePermit is cleared; otherwise the event arguments are
            // left unchanged.
            if ((Visibility)Visibility == Visibility.Visible)
            {
                if (((OptAutoRead)_ucOption[0]).GetSaveRequire())
                {
                    e.MovePermit = false;
                    return;
                }
            }
        }

        /// <summary>
        /// クラス名が数値かを判断する
        /// </summary>
        /// <returns></returns>
        internal static bool ClassNameIsNumeric()
        {
            // Judges by the first character of the grade's first class name. An ASCII or
            // full-width Latin letter makes the result false; anything else, including an empty
            // name, gives true. "A組" gives false and "1組" gives true.
            bool ret = true;
            string className = DBOperation.GetFirstClassName(CurrentTargetModel.Instance.Grade);
            if (className.Length > 0)
            {
                var first = className[0];
                // 半角英字
                if ('a' <= first && first <= 'z') ret = false;
                if ('A' <= first && first <= 'Z') ret = false;
                // 全角英字
                if (0xFF41 <= first && first <= 0xFF5A) ret = false;
                if (0xFF21 <= first && first <= 0xFF3A) ret = false;
            }

            return ret;
        }


        /// <summary>
        /// 修正後の部分点を取得する
        /// </summary>
        /// <param name="rectList">対象の、単元、プリント、クラス番号、出席番号の値が同じデータのリスト</param>
        /// <param name="attrNumber">属性番号</param>
        /// <param name="printAttr">印刷属性情報</param>
        /// <returns>最終の得点（未選択時null）</returns>
        private (int? score, bool lower) GetPartScore(List<ReadingRectangleInfo> rectList, int attrNumber, List<PrintInfoAttribute> printAttr)
        {
            // Reads the part score of attribute attrNumber from its rectangle and, when the next
            // attribute number is a "p2" rectangle, a second digit from that one. Returns the
            // score and whether it exceeds the full score taken from the attribute's Score.
            int intScore1 = -1;
            int intScore2 = -1;
            bool ret1 = false;
            bool ret2 = false;
            int? score = 0;

            var target = rectList.Where(s => s.AttributeNumber == attrNumber);
            // No rectangle for the attribute gives (null, true), so callers treat it as above the
            // full score.
            if (target.Count() < 1)
            {
                return (null, true);
            }
            var question = target.First();
            var basicScore = int.Parse(printAttr.Where(s => s.AttributeNo == question.AttributeNumber).FirstOrDefault().Score);
            int? result = null;
            // TryParse leaves the out value at 0 on failure, so the flags, not the numbers, decide
            // the branch below.
            ret1 = int.TryParse(question.Result, out intScore1);

            var nextTarget = rectList.Where(s => s.AttributeNumber == question.AttributeNumber + 1);
            if (nextTarget.Count() > 0 && nextTarget.ElementAt(0).ReadingType.Equals("p2"))
            {
                ret2 = int.TryParse(nextTarget.ElementAt(0).Result, out intScore2);
            }

            // Examples with full score 10: "1" and "2" give 12 with lower true; "7" alone gives 7;
            // only a readable "p2" of "5" gives 5; nothing readable gives 10 with lower false. Two
            // parsed digits where one is outside 0 to 9 match no branch and leave the score at 0.
            if (ret1 && ret2)
            {
                if (intScore1 > -1 && intScore1 < 10 && intScore2 > -1 && intScore2 < 10)
                {
                    score = intScore1 * 10 + intScore2;
                    result = score;
                }
            }
            else if (ret1 && intScore1 > -1 && intScore1 < 10)
            {
                score = intScore1;
                result = score;
            }
            else if (ret2 && intScore2 > -1 && intScore2 < 10)
            {
                score = intScore2;
                result = score;
            }
            else
            {
                score = basicScore;
            }

            bool lower = false;
            // lower is judged only for a score that was actually read, so the fallback to the full
            // score never reports lower.
            if (result != null)
            {
                if (score > basicScore)
                {
                    lower = true;
                }
            }

            return (score, lower);
        }
        #endregion
    }
}
