using SQliteDatabase;
using Lorrelix.Common;
using Lorrelix.DBIO;
using Lorrelix.Dialog;
using Lorrelix.Model;
using Lorrelix.View.SubT1;
using Lorrelix.View.SubT1.ViewPointView;
using Lorrelix.View.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Data;
using Lorrelix.ScrollControl;
using static Lorrelix.DBOperation;

namespace Lorrelix.View
{
	/// <summary>
	/// ViewpointInputGakusyuu.xaml の相互作用ロジック
	/// </summary>
	public partial class ViewpointInputGakusyuu : UserControl
	{
		/// <summary>
		/// One entry per displayed student. Its Scores list holds one ItemScoreSB per unit header,
		/// in header order. The instance is never replaced; it is cleared and refilled on each
		/// redisplay. GetList hands out this same instance.
		/// </summary>
		private ObservableCollection<ViewPointItemGakusyuuModel> ItemListG = new ObservableCollection<ViewPointItemGakusyuuModel>();

        /// <summary>
        /// View labels that MakeHeader compares against ViewPointFullScore.View. A row whose label
        /// matches neither adds to neither full-score total.
        /// </summary>
        private const string CST_VIEW_CHI = "知";
        private const string CST_VIEW_SHI = "思";

        private const string CST_FONT_MS = "ＭＳ ゴシック";

        /// <summary>
        /// Base row height of the header blocks. Doubled and reduced by one, it gives the 39-unit
        /// height of the view-label row in CreateHeaderControl.
        /// </summary>
        private const double CST_CHK_HEIGHT = 20;              // チェックボックスの高さ
        private const double CST_GRD_HEIGHT2 = 20d;            // CheckBox3行
        private const double CST_GRD_HEIGHT3 = 21d;            // Label2行
        private const double CST_GRD_HEIGHT4 = 40d;            // Label4行
        /// <summary>
        /// Width of each unit's whole header block and of its semester, unit-number and unit-name
        /// rows.
        /// </summary>
        private const double CST_CHK_WIDTH_G = 143d;           // 項目幅(採点方法)
        /// <summary>
        /// Width of the front-side label cell. It equals two of the 36-wide view-label columns
        /// below it, 2 × 36 = 72.
        /// </summary>
        private const double CST_GRD_WIDTH_SF1 = 72d;          // 表面・裏面の項目幅
        private const double CST_GRD_WIDTH_SF2 = 37d;          // Grid3列
        private const double CST_GRD_WIDTH_SF3 = 36d;          // Grid4列
        private const double CST_FONT_SIZE1 = 14d;             // Normalサイズ
        private const double CST_FONT_SIZE3 = 09d;             // Normalサイズ
        private const double CST_FONT_SIZE4 = 11d;             // Normalサイズ
        private const double CST_FONT_SIZE5 = 10d;             // Normalサイズ

        /// <summary>
        /// Display column index (X) and row index (Y) of the cell before the latest change. Both
        /// are -1 until the current cell has changed twice.
        /// </summary>
        private int PrevX = -1;
        private int PrevY = -1;

        /// <summary>
        /// Display column index and row index of the latest current cell.
        /// dgvViewPoint_CurrentCellChanged sets them; dgvViewPoint_PreparingCellForEdit compares
        /// them with PrevX/PrevY.
        /// </summary>
        private int CurrentX = -1;
        private int CurrentY = -1;

        // 親クラス
        private ViewpointInputBase _parent;

        // 現在の状況
        private CurrentTargetModel _currentTargetModel = null;
        /// <summary>
        /// Unit headers in display order. MakeHeader replaces this list with a new one on each
        /// redisplay, so it is null until the first redisplay. GetList can return it as null before
        /// then.
        /// </summary>
        private List<ViewPointInputHeaderG> _lstViewPointInputHeaderInfo = null;
        /// <summary>
        /// Created in UserControl_Loaded from the header grid and the DataGrid, in horizontal mode.
        /// </summary>
        private ScrollControl.DataGridScrollSynchronizer _scrollSynchronizer = null;

        #region イベント
        /// <summary>
        /// Only stores the parent, which later supplies the target class string and the semester,
        /// and takes the CurrentTargetModel singleton. No data is read here; loading waits for the
        /// Loaded event.
        /// </summary>
        public ViewpointInputGakusyuu(ViewpointInputBase parent)
		{
			// Must run before stkHeader is touched, because the XAML-defined elements exist only
			// after it.
			InitializeComponent();

			_parent = parent;
            _currentTargetModel = CurrentTargetModel.Instance;

            this.stkHeader.Children.Clear();

        }
		#endregion

		///＜summary＞
		///データを再表示する(学習の手引き)
		///＜／summary＞
		public void ReDisplayViewPointInputDataG()
        {
            // DeleteControlName counts stkHeader's children to know how many names to unregister,
            // so it must run before the children are cleared. After the Clear the count would be
            // 0, the stkOn names would stay registered, and RegisterName in CreateHeaderControl
            // would throw on the duplicates.
            this.DeleteControlName();
            // Clears the control's own DataContext. The grid's DataContext is set again further
            // down, after the list has been refilled.
            this.DataContext = null;

            // ヘッダー部のコントロールを削除する
            this.stkHeader.Children.Clear();
            // 観点表の初期化を行なう
            this.ItemListG.Clear();

            // 現在の状態を取得
            int grade = _currentTargetModel.Grade;
            // Passed on as the Subject filter of the PrintData query for each student.
            int subjectNo = _currentTargetModel.Subject;
            // Either the all-classes string or a comma-separated list of class names;
            // LoadViewPointDataG parses it.
            string csvClassName = this._parent.ParameterViewpointInput.TargetClass;

            // ヘッダー部の作成を行う
            _lstViewPointInputHeaderInfo = MakeHeader(this._parent.ParameterViewpointInput.SelectedSemester);

            // データグリッドのヘッダーを作成する
            this.MakeHeaderForGridG();

            // 観点表を表示する
            bool result = this.LoadViewPointDataG(grade, subjectNo, csvClassName);

            // グリッドと設定
            this.dgvViewPoint.DataContext = ItemListG;

            // Windowsメッセージ処理後と同じ処理をさせる
            // これにより「知」「思」ヘッダーの表示ずれ補正がされる
            // データの描画(レイアウトの再設定)に依存するため
            // メソッド実行後に処理させるために必要
            DoEvents();

            // result is false only when a front-side score failed in one of LoadViewPointDataG's
            // catch branches. The grid is already showing at this point, with blanks in place of
            // those values.
            if (result == false)
            {
                Message.Show("フォーマットエラーとなる(例えば満点を超えるデータ)がありました。\r\nそれらは空白で置換されて表示されています。", MessageType.Information);
            }
        }

        /// <summary>
        /// 印刷データの構造体を生成
        /// </summary>
        /// <param name="pd">コピー元</param>
        /// <returns>コピー先</returns>
        private PrintData CopyPrintData(PrintData pd)
        {
            // Copies every field into a new object, so the row that Save inserts is a different
            // instance from the Processed template. In Save, Processed gives StudentId, Grade,
            // Subject, Semester, Unit and PrintType; its PrintDataId and other fields keep their
            // defaults and are copied as they are.
            PrintData p = new PrintData()
            {
                Grade = pd.Grade,
                PrintDataId = pd.PrintDataId,
                PrintType = pd.PrintType,
                Score = pd.Score,
                ScoreABC = pd.ScoreABC,
                Semester = pd.Semester,
                StudentId = pd.StudentId,
                Subject = pd.Subject,
                Subjective = pd.Subjective,
                Surface = pd.Surface,
                Unit = pd.Unit,
                ViewType = pd.ViewType,
            };
            return p;
        }

        /// <summary>
		/// 保存の要否を判定する
		/// </summary>
		/// <returns>保存の要否</returns>
		internal bool GetRequiredSaving()
        {
            // Returns true at the first unit whose isEdit flag is set, and false when the list is
            // empty or no flag is set. LoadViewPointDataG starts every unit with the flag off, and
            // Save clears it only after a commit.
            foreach (var studentItem in this.ItemListG)
            {
                foreach (var question in studentItem.Scores)
                {
                    if (question.isEdit == true)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 保存する(学習の手引付属資料用)
        /// </summary>
        public void Save()
        {
            // データベースマネージャインスタンス取得
            AppMainManeger exm = AppMainManeger.GetInstance();

            //今の実装だと学年・科目でリストを取得するのでこの場所でリストを取得
            List<PrintData> ExistPrintList = exm.GetList<PrintData>(new PrintData()
            {
                Grade = CurrentTargetModel.Instance.Grade,
                Subject = CurrentTargetModel.Instance.Subject
            }
            );

            // All inserts, updates and deletes for every edited cell run in one transaction. If
            // any call throws, the whole save is rolled back, the error is logged and a
            // failure message is shown.
            List<ItemScoreSB> savedScores = new List<ItemScoreSB>();
            exm.BeginTransaction();
            try
            {
                //該当する学年・科目・学期・評価単位の生徒のすべてのデータを取得する
                //該当が存在するならUpdateで更新する。
                //存在しないならInsertで印刷データを追加
                foreach (var student in ItemListG){
                    // Only units flagged as edited are written. Each one leads to four lookups and
                    // up to four writes: knowledge and thinking, on the front and on the back.
                    foreach (var question in student.Scores)
                    {
                        if (question.isEdit == true)
                        {
                            //該当する成績のデータを抜き出す
                            PrintData Processed = new PrintData()
                            {
                                StudentId = student.StudentId,
                                Grade = student.Grade,
                                Subject = _currentTargetModel.Subject,
                                Semester = question.Semester,
                                Unit = question.Unit,
                                PrintType = question.PrintType
                            };

                            //知・表面

                            IEnumerable<PrintData> hitlist = ExistPrintList
                                .Where(s => s.Unit == question.Unit)
                                .Where(s => s.StudentId == student.StudentId);

                            // The lookup runs against ExistPrintList, read once before the
                            // transaction, so rows inserted earlier in this same Save are not in
                            // it. The match uses unit and student but not semester. If several
                            // rows match, the first one in list order is used.
                            PrintData bq1 = hitlist.Where(s => s.PrintType == (int)PrintData.Type.GakusyuunoTassei)
                                 .Where(s => s.ViewType == (int)PrintData.ViewPointType.Knowledge)
                                 .Where(s => s.Surface == (int)PrintData.SurfaceType.Obverse)
                                 .FirstOrDefault();

                            // An existing row is changed only when the cell text and the stored
                            // score differ. When a row is found, no new row is added.
                            if (bq1 != null)
                            {
                                //存在
                                if (Int32.TryParse(question.KnowledgeScoreS, out int val))
                                {
                                    // Compares an int with a nullable int. A stored null counts as
                                    // different, so typing 5 over a null score leads to an update,
                                    // while typing 5 over a stored 5 writes nothing.
                                    if (val != bq1.Score)
                                    {
                                        bq1.Score = val;
                                        exm.Update(bq1);
                                    }
                                }
                                else
                                {
                                    // The cell is empty or not a number. If the stored score was
                                    // non-null, the same object is deleted and inserted again with
                                    // a null score, so a row remains for the slot. If it was
                                    // already null, nothing is written.
                                    if (bq1.Score != null)
                                    {
                                        bq1.Score = null;
                                        exm.Delete(bq1);
                                        exm.Insert(bq1);
                                    }
                                }
                            }
                            else
                            {
                                //該当の値の追加
                                PrintData p = CopyPrintData(Processed);
                                // Semester, Unit and PrintType are set again with the same values
                                // Processed already carries. ViewType and Surface mark which of
                                // the four slots this row fills.
                                p.Semester = question.Semester;
                                p.Unit = question.Unit;
                                p.PrintType = (int)PrintData.Type.GakusyuunoTassei;
                                p.ViewType = (int)PrintData.ViewPointType.Knowledge;
                                p.Surface = (int)PrintData.SurfaceType.Obverse;

                                // int.Parse throws on empty, non-numeric or out-of-range text. The
                                // catch turns any of these into a null score, so a new row is
                                // inserted even for a blank cell: "12" gives 12 and "" gives null.
                                try
                                {
                                    p.Score = int.Parse(question.KnowledgeScoreS);
                                }
                                catch
                                {
                                    p.Score = null;
                                }

                                // Rows of this type carry a numeric score only, so the letter
                                // grade and the free-text fields are stored as empty strings.
                                p.ScoreABC = string.Empty;
                                p.Subjective = string.Empty;
                                exm.Insert(p);
                            }

                            //思・表面
                             hitlist = ExistPrintList
                                .Where(s => s.Unit == question.Unit)
                                .Where(s => s.StudentId == student.StudentId);

                            // Same lookup and write rules as the front knowledge slot, here for
                            // thinking on the front, reading ThinkingScoreS.
                            PrintData bs1 = hitlist.Where(s => s.PrintType == (int)PrintData.Type.GakusyuunoTassei)
                                .Where(s => s.ViewType == (int)PrintData.ViewPointType.Thinking)
                                .Where(s => s.Surface == (int)PrintData.SurfaceType.Obverse)
                                .FirstOrDefault();

                            // An existing row is handled the same way: update when the number
                            // differs, and delete and reinsert with a null score when the cell
                            // holds no number.
                            if (bs1 != null)
                            {
                                //存在
                                if (Int32.TryParse(question.ThinkingScoreS, out int val))
                                {
                                    if (val != bs1.Score)
                                    {
                                        bs1.Score = val;
                                        exm.Update(bs1);
                                    }
                                }
                                else
                                {
                                    if (bs1.Score != null)
                                    {
                                        bs1.Score = null;
                                        exm.Delete(bs1);
                                        exm.Insert(bs1);
                                    }
                                }
                            }
                            else
                            {
                                //該当の値の追加
                                PrintData p = CopyPrintData(Processed);
                                p.Semester = question.Semester;
                                p.Unit = question.Unit;
                                p.PrintType = (int)PrintData.Type.GakusyuunoTassei;
                                p.ViewType = (int)PrintData.ViewPointType.Thinking;
                                p.Surface = (int)PrintData.SurfaceType.Obverse;

                                try
                                {
                                    // A parse failure gives a null score, and the row is still
                                    // inserted.
                                    p.Score = int.Parse(question.ThinkingScoreS);
                                }
                                catch
                                {
                                    p.Score = null;
                                }
                                p.ScoreABC = string.Empty;
                                p.Subjective = string.Empty;
                                exm.Insert(p);
                            }

                            //知・裏面

                             hitlist = ExistPrintList
                                .Where(s => s.Unit == question.Unit)
                                .Where(s => s.StudentId == student.StudentId);

                            // Knowledge on the back, reading KnowledgeScoreB and matching the
                            // Backside surface. Rows stored with the Sencond surface, which the
                            // loader accepts as a fallback, are not matched here.
                            PrintData bq2 = hitlist.Where(s => s.PrintType == (int)PrintData.Type.GakusyuunoTassei)
                                 .Where(s => s.ViewType == (int)PrintData.ViewPointType.Knowledge)
                                 .Where(s => s.Surface == (int)PrintData.SurfaceType.Backside)
                                 .FirstOrDefault();

                            // The rules for an existing row are the same as on the front.
                            if (bq2 != null)
                            {
                                //存在
                                if (Int32.TryParse(question.KnowledgeScoreB, out int val))
                                {
                                    if (val != bq2.Score)
                                    {
                                        bq2.Score = val;
                                        exm.Update(bq2);
                                    }
                                }
                                else
                                {
                                    if (bq2.Score != null)
                                    {
                                        bq2.Score = null;
                                        exm.Delete(bq2);
                                        exm.Insert(bq2);
                                    }
                                }
                            }
                            else
                            {
                                //該当の値の追加
                                PrintData p = CopyPrintData(Processed);
                                p.Semester = question.Semester;
                                p.Unit = question.Unit;
                                p.PrintType = (int)PrintData.Type.GakusyuunoTassei;
                                p.ViewType = (int)PrintData.ViewPointType.Knowledge;
                                p.Surface = (int)PrintData.SurfaceType.Backside;

                                try
                                {
                                    // Blank or non-numeric back-side knowledge text gives a null
                                    // score.
                                    p.Score = int.Parse(question.KnowledgeScoreB);
                                }
                                catch
                                {
                                    p.Score = null;
                                }
                                p.ScoreABC = string.Empty;
                                p.Subjective = string.Empty;
                                exm.Insert(p);
                            }

                            //思・裏面
                             hitlist = ExistPrintList
                                .Where(s => s.Unit == question.Unit)
                                .Where(s => s.StudentId == student.StudentId);

                            // Thinking on the back, reading ThinkingScoreB. Like the other
                            // back-side slot, it matches only the Backside surface.
                            PrintData bs2 = hitlist.Where(s => s.PrintType == (int)PrintData.Type.GakusyuunoTassei)
                                 .Where(s => s.ViewType == (int)PrintData.ViewPointType.Thinking)
                                 .Where(s => s.Surface == (int)PrintData.SurfaceType.Backside)
                                 .FirstOrDefault();

                            // The rules for an existing row are the same as for the other three
                            // slots.
                            if (bs2 != null)
                            {
                                //存在
                                if (Int32.TryParse(question.ThinkingScoreB, out int val))
                                {
                                    if (val != bs2.Score)
                                    {
                                        bs2.Score = val;
                                        exm.Update(bs2);
                                    }
                                }
                                else
                                {
                                    if (bs2.Score != null)
                                    {
                                        bs2.Score = null;
                                        exm.Delete(bs2);
                                        exm.Insert(bs2);
                                    }
                                }
                            }
                            else
                            {
                                //該当の値の追加
                                PrintData p = CopyPrintData(Processed);
                                p.Semester = question.Semester;
                                p.Unit = question.Unit;
                                p.PrintType = (int)PrintData.Type.GakusyuunoTassei;
                                p.ViewType = (int)PrintData.ViewPointType.Thinking;
                                p.Surface = (int)PrintData.SurfaceType.Backside;

                                try
                                {
                                    // Blank or non-numeric back-side thinking text gives a null
                                    // score.
                                    p.Score = int.Parse(question.ThinkingScoreB);
                                }
                                catch
                                {
                                    p.Score = null;
                                }
                                p.ScoreABC = string.Empty;
                                p.Subjective = string.Empty;
                                exm.Insert(p);
                            }

                            // The unit is recorded once its writes are issued; its edit flag is
                            // cleared only after the commit. GetRequiredSaving reads this flag.
                            savedScores.Add(question);
                        }
                    }
                }
                // The flags are cleared only after a successful commit. If the commit throws, the
                // catch below runs and every flag stays set, so GetRequiredSaving still reports
                // unsaved changes.
                exm.CommitTransaction();
                // Clears the edit flag of every unit that was written in the transaction just
                // committed.
                foreach (var saved in savedScores)
                {
                    saved.isEdit = false;
                }
            }
            catch (Exception e)
            {
                // The rollback undoes the database writes. Score values already assigned to
                // objects in ExistPrintList are not reverted, but that list is local to this call.
                // The edit flags and the cell texts stay as the user left them.
                Log.Error(e);
                exm.RollbackTransaction();
                Message.Show("保存に失敗しました。", MessageType.Information);
            }
            return;
        }
        /// <summary>
        /// 取消する(学習の手引き)
        /// </summary>
        public void Cancel()
        {
            // Throws away unsaved edits by rebuilding the headers, columns and rows from the
            // database. No confirmation is asked here.
            this.ReDisplayViewPointInputDataG();
            return;
        }

        /// <summary>
        /// 観点表ヘッダ情報と観点表(学習の手引き)を取得する
        /// </summary>
        /// <returns>観点表ヘッダ情報と観点表(学習の手引き)</returns>
        public (List<ViewPointInputHeaderG> headList, ObservableCollection<ViewPointItemGakusyuuModel> itemt) GetList()
        {
            // Returns the fields themselves, not copies. ItemListG is the same instance across
            // redisplays, so a caller sees it cleared and refilled, while the header list is
            // replaced on each redisplay and a caller keeps the old one.
            return (this._lstViewPointInputHeaderInfo, this.ItemListG);
        }
        #region プライベートメソッド
        /// <summary>
        /// ユーザコントロールロード処理
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベントハンドラ</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// All setup errors are logged and shown in a message. The finally block resets the
			// cursor on every path, including the early return below.
			try
			{
                // カーソルを待機表示に変更
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                // このユーザコントロール配下の処理では種別と科目のみ対象とする
                if (CurrentTargetModel.Instance.Material != Lorrelix.Common.Materials.TYPE.G)
                {
                    // For any other material the control stays empty: no labels, no scroll link,
                    // no data.
                    return;
                }
                // 画面を初期化する
                this.Init();

                // スクロールの同期制御を行う
                List<object> scrollTargets = new List<object>();
                // Index 0 is the parent of the header ScrollViewer and index 1 is the DataGrid,
                // matching the grid rows named next to them. Only horizontal offsets are linked,
                // so the header panels follow the grid columns sideways.
                scrollTargets.Add(scrViewerHeader.Parent); // Grid (row:0)
                scrollTargets.Add(dgvViewPoint);           // DataGrid (row:1)

                // Every Loaded event for a G material creates a new synchronizer and stores it in
                // this field.
                _scrollSynchronizer = new ScrollControl.DataGridScrollSynchronizer(scrollTargets, ScrollControl.SynchronizeDirection.Horizontal);

                // データを再表示する
                this.ReDisplayViewPointInputDataG();
			}
			catch (Exception ex)
			{
				Log.Error(ex);
				Message.Show("例外発生 " + ex.Message, MessageType.Information);
			}
			finally
			{
				// カーソル戻し
				Mouse.OverrideCursor = null;
			}
		}

		/// <summary>
		/// IsVisibleChanged イベント呼びだし
		/// </summary>
		/// <param name="sender">イベント発生コントローラ</param>
		/// <param name="e">発生したイベント</param>
		private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Reloads only after the first load has finished and only when the control becomes
			// visible. The first display comes from UserControl_Loaded. Unlike UserControl_Loaded,
			// this path does not check the material type.
			if ((IsLoaded == true) &&
				((bool)e.NewValue == true))
			{
				// カーソルを待機表示に変更
				Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

				// データを再表示する
				this.ReDisplayViewPointInputDataG();

                // カーソル戻し
                Mouse.OverrideCursor = null;
			}
		}

		/// <summary>
		/// このユーザコントロールの状態を初期化する
		/// </summary>
		private void Init()
		{
            // 学年が指定されている場合は
            int grade = this._currentTargetModel.Grade;
            // Only grades 1 to 3 are shown, e.g. 2 becomes "2年"; any other value, 0 included,
            // shows "?年".
            if ((grade >= 1) && (grade <= 3))
            {
                txtGrade.Text = grade.ToString() + "年";
            }
            else
            {
                txtGrade.Text = "?年";
            }

            // 科目が指定されている場合は
            int subjectNo = this._currentTargetModel.Subject - 1;
            // Subject numbers are 1-based, so 1 to 5 map to 0 to 4 and show SubjectString. Subject
            // 3 gives 2 and shows its name; 0 or 6 shows "??".
            if ((subjectNo >= 0) && (subjectNo <= 4))
            {
                txtSubject.Text = this._currentTargetModel.SubjectString;
            }
            else
            {
                txtSubject.Text = "??";
            }
        }


        /// <summary>
        /// 観点表のヘッダ情報を作成する（活動評価表）
        /// </summary>
        /// <param name="semesterKind">学期区分</param>
        /// <returns>観点表ヘッダ情報</returns>
        private List<ViewPointInputHeaderG> MakeHeader(SemesterPeriod.SemesterType semesterKind)
        {
            // For each unit returned by the database, one header model is added to the result and
            // one StackPanel to stkHeader, in the same loop. Panel n, list entry n-1 and grid
            // column n-1 therefore describe the same unit.
            List<ViewPointInputHeaderG> viewPointInputHeaderInfo = new List<ViewPointInputHeaderG>();

            // 観点表のヘッダ情報を取得する
            var material = DBOperation.BasicMaterial.GakusyuunoTassei;
            var subject = CurrentTargetModel.Instance.Subject;
            var semester = (int)semesterKind;
            var grade = CurrentTargetModel.Instance.Grade;
            var year = 2023;
            List<ViewPointHeaderInfoForSolranex> unitList = DBOperation.GetViewPointHeaderInfoForSolranex(1, material, subject, semester, grade, year);
            
            int count = 1;
            // 単元数分の設定
            foreach (ViewPointHeaderInfoForSolranex info in unitList)
            {
                // 印刷コードを取得する
                var printCodeList = GetPrintCodeFromBasicCode(info.BasicCode, info.UnitOrder);

                // PrintCodeの存在チェック - 表面
                var printCode = printCodeList[0];
                // Index 0 of the print-code list is used for the front and index 1 for the back. A
                // list with fewer than two entries throws ArgumentOutOfRangeException, which
                // reaches UserControl_Loaded's handler when called from there.
                List<ViewPointFullScore> printDataList = DBOperation.GetViewPointFullScore(info.BasicCode, printCode);

                // PrintCodeの存在チェック - 裏面
                printCode = printCodeList[1];
                List<ViewPointFullScore> printDataList_ = DBOperation.GetViewPointFullScore(info.BasicCode, printCode);

                // 知
                int knowledgeScoreSurface = 0;
                // 思
                int thinkingScoreSurface = 0;

                // ［満点(表面)］取得 - 知思
                foreach (var pInfo in printDataList)
                {
                    // Full scores are summed per view. For example, front rows 知 10, 知 15 and 思 20
                    // give a knowledge total of 25 and a thinking total of 20. A unit with no rows
                    // keeps totals of 0.
                    if (pInfo.View == CST_VIEW_CHI)
                    {
                        knowledgeScoreSurface = knowledgeScoreSurface + pInfo.FullScore;
                    }
                    else if (pInfo.View == CST_VIEW_SHI)
                    {
                        thinkingScoreSurface = thinkingScoreSurface + pInfo.FullScore;
                    }
                }

                // 知
                int knowledgeScoreBackside = 0;
                // 思
                int thinkingScoreBackside = 0;

                // ［満点(裏面)］取得 - 知思
                foreach (var pInfo in printDataList_)
                {
                    // Back-side totals are built the same way from the second print code's rows.
                    if (pInfo.View == CST_VIEW_CHI)
                    {
                        knowledgeScoreBackside = knowledgeScoreBackside + pInfo.FullScore;
                    }
                    else if (pInfo.View == CST_VIEW_SHI)
                    {
                        thinkingScoreBackside = thinkingScoreBackside + pInfo.FullScore;
                    }
                }



                // UnitOrder, kept here, is the value that LoadViewPointDataG and Save match
                // against PrintData.Unit.
                ViewPointInputHeaderG viewPointRosterHeader = new ViewPointInputHeaderG();
                viewPointRosterHeader.BasicCode = info.BasicCode;               // 基本コード
                viewPointRosterHeader.Semester = info.Semester;                 // 学期
                viewPointRosterHeader.UnitNumber = info.UnitNumber;             // 回（数値）
                viewPointRosterHeader.UnitName = info.UnitName;                 // 単元名
                viewPointRosterHeader.UnitOrder = info.UnitOrder;               // 単元順序
                viewPointRosterHeader.FullScoreSurfaceKnowledge = knowledgeScoreSurface;    // 表面知識満点
                viewPointRosterHeader.FullScoreSurfaceThinking = thinkingScoreSurface;      // 表面思考満点
                viewPointRosterHeader.FullScoreBacksideKnowledge = knowledgeScoreBackside;  // 裏面知識満点
                viewPointRosterHeader.FullScoreBacksideThinking = thinkingScoreBackside;    // 裏面思考満点

                viewPointInputHeaderInfo.Add(viewPointRosterHeader);

                //　観点表ヘッダのコントロールを作成する
                StackPanel skp = CreateHeaderControl(count, info);
                // スタックパネルに登録する
                stkHeader.Children.Add(skp);

                // Numbering starts at 1, so the first panel is stkOn followed by the formatted 1.
                // DeleteControlName rebuilds the same names from loop + 1.
                count = count + 1;
            }
            return viewPointInputHeaderInfo;
        }

        /// <summary>
        /// 観点表ヘッダのスタックパネルを作成する
        /// </summary>
        /// <param name="count">番号</param>
        /// <param name="info">観点表ヘッダ情報</param>
        /// <returns>観点表ヘッダのスタックパネル</returns>
        private StackPanel CreateHeaderControl(int count, ViewPointHeaderInfoForSolranex info)
        {
            StackPanel skpMain = new StackPanel();
            // Uses the same name prefix and "0##" format as DeleteControlName, so the names it
            // unregisters match the ones registered here.
            skpMain.Name = "stkOn" + count.ToString("0##");
            skpMain.Orientation = Orientation.Vertical;
            skpMain.Margin = new Thickness(0);

            // Registers the name in stkHeader's name scope. WPF throws on a duplicate name in one
            // scope, so the names must be unregistered before a rebuild.
            stkHeader.RegisterName(skpMain.Name, skpMain);

            //----------------------------------------------------                学期
            TextBlock semesterObject = new TextBlock();
            // Shows the semester as its bare number.
            semesterObject.Text = info.Semester.ToString();
            semesterObject.VerticalAlignment = VerticalAlignment.Center;
            semesterObject.HorizontalAlignment = HorizontalAlignment.Center;
            semesterObject.FontFamily = new FontFamily(CST_FONT_MS);
            semesterObject.FontSize = CST_FONT_SIZE1;

            Border brdTitle1 = new Border();
            brdTitle1.BorderBrush = Brushes.Black;
            brdTitle1.BorderThickness = new Thickness(0, 1, 1, 0);
            brdTitle1.Height = CST_CHK_HEIGHT;
            brdTitle1.Width = CST_CHK_WIDTH_G;
            brdTitle1.Child = semesterObject;

            skpMain.Children.Add(brdTitle1);
            //--------------------------------------------------                単元番号
            TextBlock unitNumberObject = new TextBlock();
            unitNumberObject.Text = info.UnitNumber.ToString() + "回";
            unitNumberObject.VerticalAlignment = VerticalAlignment.Center;
            unitNumberObject.HorizontalAlignment = HorizontalAlignment.Center;
            unitNumberObject.FontFamily = new FontFamily(CST_FONT_MS);
            unitNumberObject.FontSize = CST_FONT_SIZE1;

            Border brdTitle2 = new Border();
            brdTitle2.BorderBrush = Brushes.Black;
            brdTitle2.BorderThickness = new Thickness(0, 1, 1, 0);
            brdTitle2.Height = CST_CHK_HEIGHT;
            brdTitle2.Width = CST_CHK_WIDTH_G;
            brdTitle2.Child =  unitNumberObject;

            skpMain.Children.Add(brdTitle2);

            //--------------------------------------------------                単元
            TextBlock unitNameObject = new TextBlock();
            unitNameObject.Text = info.UnitName;
            unitNameObject.TextAlignment = TextAlignment.Center;
            unitNameObject.VerticalAlignment = VerticalAlignment.Center;
            unitNameObject.HorizontalAlignment = HorizontalAlignment.Center;
            // Unit names of up to 10 characters use size 11. Longer ones drop to size 10 and get a
            // tooltip with the full name, so a 12-character name can still be read in full.
            if (unitNameObject.Text.Length <= 10)
            {
                unitNameObject.FontSize = CST_FONT_SIZE4;
            }
            else
            {
                unitNameObject.FontSize = CST_FONT_SIZE5;
                unitNameObject.ToolTip = unitNameObject.Text;
            }

            Border brdTitle3 = new Border();
            brdTitle3.BorderBrush = Brushes.Black;
            // This row is the only one with a bottom border in the stacked title rows, closing the
            // title area above the side labels.
            brdTitle3.BorderThickness = new Thickness(0, 1, 1, 1);
            brdTitle3.Height = CST_GRD_HEIGHT3;
            brdTitle3.Width = CST_CHK_WIDTH_G;
            brdTitle3.Child = unitNameObject;

            skpMain.Children.Add(brdTitle3);
            //--------------------------------------------------
            Grid inLeftGrid = new Grid();
            // Two side columns: the front (72 wide, with a LemonChiffon background) and the back
            // (70 wide).
            ColumnDefinition[] inColumnDefLeft = new ColumnDefinition[2];
			inColumnDefLeft[0] = new ColumnDefinition();
			inColumnDefLeft[1] = new ColumnDefinition();
			inColumnDefLeft[0].Width = new GridLength(CST_GRD_WIDTH_SF1);
            inColumnDefLeft[1].Width = new GridLength(70);

            inLeftGrid.ColumnDefinitions.Add(inColumnDefLeft[0]);
            inLeftGrid.ColumnDefinitions.Add(inColumnDefLeft[1]);

            Label brdLeft1 = new Label();
            brdLeft1.Content = "オモテ面";
            brdLeft1.FontFamily = new FontFamily(CST_FONT_MS);
            brdLeft1.FontSize = CST_FONT_SIZE5;
            brdLeft1.HorizontalAlignment = HorizontalAlignment.Center;

            Border brdLeft11 = new Border();
            brdLeft11.SetValue(Grid.ColumnProperty, 0);
            brdLeft11.SetValue(Grid.RowProperty, 0);
            brdLeft11.BorderBrush = Brushes.Black;
            brdLeft11.Background = Brushes.LemonChiffon;
            brdLeft11.BorderThickness = new Thickness(0, 0, 1, 1);
            brdLeft11.Height = CST_CHK_HEIGHT;
            brdLeft11.Width = CST_GRD_WIDTH_SF1;
            brdLeft11.Child = brdLeft1;

            Label brdLeft2 = new Label();
            brdLeft2.Content = "ウラ面";
            brdLeft2.FontFamily = new FontFamily(CST_FONT_MS);
            brdLeft2.FontSize = CST_FONT_SIZE5;
            brdLeft2.HorizontalAlignment = HorizontalAlignment.Center;

            Border brdLeft12 = new Border();
            brdLeft12.SetValue(Grid.ColumnProperty, 1);
            brdLeft12.SetValue(Grid.RowProperty, 0);
            brdLeft12.BorderBrush = Brushes.Black;
            brdLeft12.BorderThickness = new Thickness(0, 0, 1, 1);
            brdLeft12.Height = 20;
            brdLeft12.Width = 70;
            brdLeft12.Child = brdLeft2;

            inLeftGrid.Children.Add(brdLeft11);
            inLeftGrid.Children.Add(brdLeft12);

            Border brdTitle4 = new Border();
            brdTitle4.BorderBrush = Brushes.Black;
            brdTitle4.BorderThickness = new Thickness(0, 0, 1, 1);
            brdTitle4.Height = CST_GRD_HEIGHT2;
            brdTitle4.Width = CST_CHK_WIDTH_G;
            brdTitle4.Child = inLeftGrid;

            skpMain.Children.Add(brdTitle4);
            //---------------------------------------------------
            Grid inRightGrid = new Grid();
            RowDefinition[] inRowDefRight = new RowDefinition[1];
			inRowDefRight[0] = new RowDefinition();
			inRowDefRight[0].Height = new GridLength(CST_GRD_HEIGHT4);		// 40

			ColumnDefinition[] inColumnDefRight = new ColumnDefinition[4];
			inColumnDefRight[0] = new ColumnDefinition();
			inColumnDefRight[1] = new ColumnDefinition();
			inColumnDefRight[2] = new ColumnDefinition();
			inColumnDefRight[3] = new ColumnDefinition();
			// Four equal 36-wide columns, in the order front knowledge, front thinking, back
			// knowledge, back thinking. The first two sit under the 72-wide front label.
			inColumnDefRight[0].Width = new GridLength(CST_GRD_WIDTH_SF3);
			inColumnDefRight[1].Width = new GridLength(CST_GRD_WIDTH_SF3);
			inColumnDefRight[2].Width = new GridLength(CST_GRD_WIDTH_SF3);
			inColumnDefRight[3].Width = new GridLength(CST_GRD_WIDTH_SF3);
			inRightGrid.ColumnDefinitions.Add(inColumnDefRight[0]);
			inRightGrid.ColumnDefinitions.Add(inColumnDefRight[1]);
			inRightGrid.ColumnDefinitions.Add(inColumnDefRight[2]);
			inRightGrid.ColumnDefinitions.Add(inColumnDefRight[3]);

            TextBlock brdRight1 = new TextBlock();
            // The knowledge label is a centered TextBlock with a line break, while the thinking
            // label is a three-line Label.
            brdRight1.Text = "知識\r\n技能";
            brdRight1.TextAlignment = TextAlignment.Center;
            brdRight1.VerticalAlignment = VerticalAlignment.Center;
            brdRight1.HorizontalAlignment = HorizontalAlignment.Center;
            brdRight1.FontFamily = new FontFamily(CST_FONT_MS);
            brdRight1.FontSize = CST_FONT_SIZE5;

            Border brdRight11 = new Border();
            brdRight11.SetValue(Grid.ColumnProperty, 0);
            brdRight11.SetValue(Grid.RowProperty, 0);
            brdRight11.BorderBrush = Brushes.Black;
            brdRight11.BorderThickness = new Thickness(0, 0, 1, 1);
            brdRight11.Height = CST_CHK_HEIGHT * 2 - 1;        // 39
            brdRight11.Width = CST_GRD_WIDTH_SF3;
            brdRight11.Child = brdRight1;

            Label brdRight2 = new Label();
            brdRight2.Content = "思考\r\n判断\r\n表現";
            brdRight2.FontFamily = new FontFamily(CST_FONT_MS);
            brdRight2.FontSize = CST_FONT_SIZE5;
            brdRight2.HorizontalAlignment = HorizontalAlignment.Center;

            Border brdRight12 = new Border();
            brdRight12.SetValue(Grid.ColumnProperty, 1);
            brdRight12.SetValue(Grid.RowProperty, 0);
            brdRight12.BorderBrush = Brushes.Black;
            brdRight12.BorderThickness = new Thickness(0, 0, 1, 1);
            brdRight12.Height = CST_CHK_HEIGHT * 2 - 1;        // 39
            brdRight12.Width = CST_GRD_WIDTH_SF3;
            brdRight12.Child = brdRight2;

            TextBlock brdRight3 = new TextBlock();
            brdRight3.Text = "知識\r\n技能";
            brdRight3.TextAlignment = TextAlignment.Center;
            brdRight3.VerticalAlignment = VerticalAlignment.Center;
            brdRight3.HorizontalAlignment = HorizontalAlignment.Center;
            brdRight3.FontFamily = new FontFamily(CST_FONT_MS);
            brdRight3.FontSize = CST_FONT_SIZE5;

            Border brdRight13 = new Border();
            brdRight13.SetValue(Grid.ColumnProperty, 2);
            brdRight13.SetValue(Grid.RowProperty, 0);
            brdRight13.BorderBrush = Brushes.Black;
            brdRight13.BorderThickness = new Thickness(0, 0, 1, 1);
            brdRight13.Height = CST_CHK_HEIGHT * 2 - 1;        // 39
            brdRight13.Width = CST_GRD_WIDTH_SF3;
            brdRight13.Child = brdRight3;

            Label brdRight4 = new Label();
            brdRight4.Content = "思考\r\n判断\r\n表現";
            brdRight4.FontFamily = new FontFamily(CST_FONT_MS);
            brdRight4.FontSize = CST_FONT_SIZE5;
            brdRight4.HorizontalAlignment = HorizontalAlignment.Center;

            Border brdRight14 = new Border();
            brdRight14.SetValue(Grid.ColumnProperty, 3);
            brdRight14.SetValue(Grid.RowProperty, 0);
            brdRight14.BorderBrush = Brushes.Black;
            brdRight14.BorderThickness = new Thickness(0, 0, 1, 1);
            brdRight14.Height = CST_CHK_HEIGHT * 2 - 1;        // 39
            brdRight14.Width = CST_GRD_WIDTH_SF3;
            brdRight14.Child = brdRight4;

            inRightGrid.Children.Add(brdRight11);
            inRightGrid.Children.Add(brdRight12);
            inRightGrid.Children.Add(brdRight13);
            inRightGrid.Children.Add(brdRight14);

            Border brdTitle5 = new Border();
            brdTitle5.BorderBrush = Brushes.Black;
            brdTitle5.BorderThickness = new Thickness(0, 0, 1, 1);
            brdTitle5.Height = CST_CHK_HEIGHT * 2 - 1;        // 39
            brdTitle5.Width = CST_CHK_WIDTH_G;
            brdTitle5.Child = inRightGrid;

            skpMain.Children.Add(brdTitle5);
            //----------------------------------------------------
            return skpMain;
        }

        /// <summary>
        /// 観点表テーブルのヘッダを作成する(活動評価表)
        /// </summary>
        private void MakeHeaderForGridG()
        {
            // 再実行時は固定以外を除去する
            // 固定のカラムを残しておかないとItemsSource取得に失敗する
            while (true)
            {
                // Removes columns from the right end until it reaches a frozen one, so every
                // dynamic column must come after the frozen columns defined in XAML.
                var column = dgvViewPoint.Columns[dgvViewPoint.Columns.Count - 1];
                if (column.IsFrozen) break;
                dgvViewPoint.Columns.Remove(column);
            }

            int count = 0;
            // Creates one template column per header, in list order.
            foreach (ViewPointInputHeaderG headerInfo in _lstViewPointInputHeaderInfo)
            {
                    DataGridTemplateColumn vpColumn = new DataGridTemplateColumn();

                    //■ヘッダー部分
                    ViewPointViewHeaderGakusyuu vpTitle = new ViewPointViewHeaderGakusyuu();
                    // The header control shows the four full-score totals computed in MakeHeader.
                    vpTitle.ItemKnowageS.Text = headerInfo.FullScoreSurfaceKnowledge.ToString() ?? "";
                    vpTitle.ItemThinkingS.Text = headerInfo.FullScoreSurfaceThinking.ToString() ?? "";
                    vpTitle.ItemKnowageB.Text = headerInfo.FullScoreBacksideKnowledge.ToString() ?? "";
                    vpTitle.ItemThinkingB.Text = headerInfo.FullScoreBacksideThinking.ToString() ?? "";

                    vpColumn.Header = vpTitle;
                    //■ノーマル表示
                    DataTemplate normalDataTemplate = new DataTemplate();
                    FrameworkElementFactory f = new FrameworkElementFactory(typeof(ViewPointItemGakusyuuScoreView));
                    // The path indexes the row's Scores list by the header's position; the third
                    // header, for example, binds to "Scores[2]". This works only because
                    // LoadViewPointDataG adds exactly one ItemScoreSB per header, in the same
                    // order.
                    f.SetBinding(FrameworkElement.DataContextProperty, new Binding("Scores[" + count.ToString() + "]"));

                    normalDataTemplate.VisualTree = f;
                    vpColumn.CellTemplate = normalDataTemplate;
                    //■編集表示
                    DataTemplate editDataTemplate = new DataTemplate();
                    FrameworkElementFactory first = new FrameworkElementFactory(typeof(ViewPointItemGakusyuuScoreEdit));
                    // The edit template binds to the same ItemScoreSB as the view template, so
                    // edits go straight into the item that Save later reads.
                    first.SetBinding(FrameworkElement.DataContextProperty, new Binding("Scores[" + count.ToString() + "]"));
                    editDataTemplate.VisualTree = first;
                    vpColumn.CellEditingTemplate = editDataTemplate;
                    //■列追加(表面知、表面思考、裏面知、裏面思考)
                    this.dgvViewPoint.Columns.Add(vpColumn);
                    count++;
            }
            dgvViewPoint.ApplyTemplate();
            // The grid itself is removed from the tab order.
            dgvViewPoint.IsTabStop = false;
        }

        /// <summary>
        /// 観点表の情報を取得する(活動評価表)
        /// </summary>
        /// <param name="grade">学年</param>
        /// <param name="subjectNo">科目No</param>
        /// <param name="csvClassName">クラスCSV文字列</param>
        /// <returns>true 正常 false 異常</returns>
        private bool LoadViewPointDataG(int grade, int subjectNo, string csvClassName)
        {
            // Stays true unless a front-side score lands in a catch branch. The early returns
            // below leave the list empty and still report true.
            bool result = true;

            // Data配列を初期化
            ItemListG.Clear();

            // 学年に対して、クラス設定情報が存在しなければ表示できないため
            // 規定値で中断する
            if (DBOperation.GetClassSettingInfo(grade).Count <= 0)
            {
                // Without class settings for the grade, nothing is shown.
                return result;
            }

            // 学年に対して、クラスCSVが未設定の場合は
            // 表示できないため規定値で中断する
            if (csvClassName == null || csvClassName.Trim() == string.Empty)
            {
                // A null or blank class string also leaves the grid empty.
                return result;
            }

            // クラスCSVから クラス名リストを作成する
            string[] className;
            // The all-classes string expands to every class name of the grade. Otherwise the text
            // is split on commas and empty pieces are kept: "A,,B" gives three entries, and the
            // blank middle one is skipped in the loop below.
            if (csvClassName.Trim() == Dialog.ClassDlg.CST_ALL_CLASS_STR)
            {
                className = Utility.GetCLassName(grade).ToArray<string>();
            }
            else
            {
                string[] seps = new string[] { "," };
                className = csvClassName.Split(seps, StringSplitOptions.None);
            }

            // First() throws InvalidOperationException when the grade has no ClassSetting row. Its
            // Type decides the sort order of every class.
            var cs = AppMainManeger.GetInstance().GetList<ClassSetting>(new ClassSetting()
            {
                Grade = grade
            }).First();

            // クラス数分繰り返し
            foreach (string oneClassName in className)
            {
                // クラス名がブランクの場合は次へ
                if (oneClassName.Trim() == string.Empty)
                {
                    continue;
                }

                // クラス名からクラスNoを取得
                int classNo = GetClassNoFromClassName(grade, oneClassName);
                // A class number of 0 means the name could not be resolved, and that class is
                // skipped.
                if (classNo == 0)
                {
                    continue;
                }

                // クラスの生徒情報を取得（Unity方式）
                List<StudentInfo> studentList = DBOperation.GetStudentList(grade, classNo, true);
                if (studentList.Count <= 0)
                {
                    continue;
                }

                // UNITY rosters are sorted by number only. Other rosters are sorted by gender code
                // and then by number, so all students with one gender code come before those with
                // the next.
                if (cs.Type == ClassSettingInfo.ROSTER_TYPE.UNITY)
                {
                    studentList = studentList.OrderBy(s => s.No).ToList();
                }
                else
                {
                    studentList = studentList.OrderBy(s => s.Gender).ThenBy(s => s.No).ToList();
                }

                // 生徒数分以下の処理を繰り返す
                foreach (StudentInfo studentInfo in studentList)
                {
                    // 生徒名が「児童氏名」、Placeholderの場合は
                    //　処理対象外
                    if ((ClassRosterBase.MSG_INPUT_INIT_NAME == studentInfo.Name) ||
                        (ClassRosterBase.MSG_INPUT_PLACEHOLDER == studentInfo.Name))
                    {
                        // Rows that still hold the initial or placeholder name are left out of the
                        // grid entirely.
                        continue;
                    }

                    // 学習の手引きの観点情報を作成
                    ViewPointItemGakusyuuModel itemData = new ViewPointItemGakusyuuModel
                    {
                        StudentId = studentInfo.StudentId,
                        Grade = studentInfo.Grade,
                        Class = oneClassName,
                        No = studentInfo.No,
                        Name = studentInfo.Name,
                        Scores = new List<ItemScoreSB>()
                    };

                    // 性別を設定する
                    switch (studentInfo.Gender)
                    {
                        // Gender codes 1 and 2 map to 男 and 女; 0 and any other value show as
                        // blank.
                        case 0:
                            itemData.Gender = "";
                            break;

                        case 1:
                            itemData.Gender = "男";
                            break;

                        case 2:
                            itemData.Gender = "女";
                            break;

                        default:
                            itemData.Gender = "";
                            break;
                    }

                    // 学習の手引きの場合、Unity指定になっているため1で固定する
                    var rosterType = PrintData.Type.GakusyuunoTassei;

                    // 学習の手引の印刷データを取得する
                    var printDataLs = AppMainManeger.GetInstance().GetList<PrintData>(new PrintData()
                    {
                        StudentId = studentInfo.StudentId,
                        Grade = grade,
                        Subject = subjectNo,
                        PrintType = (int)rosterType
                    });

                    // 単元数分のデータ（活動評価表の場合は　３単元なので３件繰り返す）
                    foreach (ViewPointInputHeaderG headerInfo in _lstViewPointInputHeaderInfo)
                    {
                        // One score item per unit header, so Scores[i] matches grid column i.
                        ItemScoreSB questionScore = new ItemScoreSB();
                        questionScore.KnowledgeMaxScoreS = headerInfo.FullScoreSurfaceKnowledge;
                        questionScore.ThinkingMaxScoreS = headerInfo.FullScoreSurfaceThinking;
                        questionScore.KnowledgeMaxScoreB = headerInfo.FullScoreBacksideKnowledge;
                        questionScore.ThinkingMaxScoreB = headerInfo.FullScoreBacksideThinking;

                        // 学期 - 単元数を取得する
                        questionScore.Semester = headerInfo.Semester;
                        // UnitOrder becomes the item's Unit, which Save uses to find and write the
                        // rows for this unit.
                        questionScore.Unit = headerInfo.UnitOrder;

                        // printDataLs is already limited to this student, grade, subject and print
                        // type. Here it is narrowed to the unit, but not to the semester.
                        var hitList = printDataLs.Where(s => s.Unit == headerInfo.UnitOrder);

                        // 知 - 表面
                        List<PrintData> printRecordK1 = hitList.Where(s => s.ViewType == (int)PrintData.ViewPointType.Knowledge)
                             .Where(s => s.Surface == (int)PrintData.SurfaceType.Obverse)
                             .Where(s => s.Score != null)
                             .OrderByDescending(s => s.PrintDataId).ToList();
                        // Prefers Obverse rows and falls back to Simple rows only when no Obverse
                        // row holds a score. Rows with a null score are filtered out, so a slot
                        // that Save stored as null falls through to the fallback or to blank. The
                        // highest PrintDataId wins.
                        if (printRecordK1.Count < 1)
                        {
                            printRecordK1 = hitList.Where(s => s.ViewType == (int)PrintData.ViewPointType.Knowledge)
                                .Where(s => s.Surface == (int)PrintData.SurfaceType.Simple)
                                .Where(s => s.Score != null)
                                .OrderByDescending(s => s.PrintDataId).ToList();
                        }

                        // -1 means no row was found. The cast never meets null, because null
                        // scores were filtered out above.
                        var scorekS1 = printRecordK1.Count <= 0 ? -1 : (int)printRecordK1.First().Score;

                        // 思 - 表面
                        List<PrintData> printRecordS1 = hitList.Where(s => s.ViewType == (int)PrintData.ViewPointType.Thinking)
                             .Where(s => s.Surface == (int)PrintData.SurfaceType.Obverse)
                             .Where(s => s.Score != null)
                             .OrderByDescending(s => s.PrintDataId).ToList();
                        // The thinking front slot uses the same Obverse-then-Simple fallback.
                        if (printRecordS1.Count < 1)
                        {
                            printRecordS1 = hitList.Where(s => s.ViewType == (int)PrintData.ViewPointType.Thinking)
                                .Where(s => s.Surface == (int)PrintData.SurfaceType.Simple)
                                .Where(s => s.Score != null)
                                .OrderByDescending(s => s.PrintDataId).ToList();
                        }

                        var scorethS1 = printRecordS1.Count <= 0 ? -1 : (int)printRecordS1.First().Score;

                        // 知 - 裏面
                        List<PrintData> printRecordK2 = hitList.Where(s => s.ViewType == (int)PrintData.ViewPointType.Knowledge)
                             .Where(s => s.Surface == (int)PrintData.SurfaceType.Backside)
                             .Where(s => s.Score != null)
                             .OrderByDescending(s => s.PrintDataId).ToList();
                        // Back-side slots fall back to the Sencond surface instead of Simple.
                        if (printRecordK2.Count < 1)
                        {
                            printRecordK2 = hitList.Where(s => s.ViewType == (int)PrintData.ViewPointType.Knowledge)
                                .Where(s => s.Surface == (int)PrintData.SurfaceType.Sencond)
                                .Where(s => s.Score != null)
                                .OrderByDescending(s => s.PrintDataId).ToList();
                        }

                        // As on the front, -1 stands for no stored score.
                        var scorekB2 = printRecordK2.Count <= 0 ? -1 : (int)printRecordK2.First().Score;

                        // 思 - 裏面
                        List<PrintData> printRecordS2 = hitList.Where(s => s.ViewType == (int)PrintData.ViewPointType.Thinking)
                             .Where(s => s.Surface == (int)PrintData.SurfaceType.Backside)
                             .Where(s => s.Score != null)
                             .OrderByDescending(s => s.PrintDataId).ToList();
                        if (printRecordS2.Count < 1)
                        {
                            printRecordS2 = hitList.Where(s => s.ViewType == (int)PrintData.ViewPointType.Thinking)
                                .Where(s => s.Surface == (int)PrintData.SurfaceType.Sencond)
                                .Where(s => s.Score != null)
                                .OrderByDescending(s => s.PrintDataId).ToList();
                        }

                        var scorethS2 = printRecordS2.Count <= 0 ? -1 : (int)printRecordS2.First().Score;

                        questionScore.ItemDataId = 1;                       // 活動評価表の場合1

                        // A missing score shows as an empty cell. A stored score of -1 would also
                        // show as empty, because it equals the marker.
                        if (scorekS1 == -1)
                        {
                            questionScore.KnowledgeScoreS = string.Empty;
                        }
                        else
                        {
                            // Only the two front-side catch blocks set result to false; back-side
                            // failures just leave the cell blank.
                            try
                            {
                                questionScore.KnowledgeScoreS = scorekS1.ToString();
                            }
                            catch (FormatException)
                            {
                                result = false;
                                questionScore.KnowledgeScoreS = string.Empty;
                            }
                        }

                        if (scorethS1 == -1)
                        {
                            questionScore.ThinkingScoreS = string.Empty;
                        }
                        else
                        {
                            try
                            {
                                questionScore.ThinkingScoreS = scorethS1.ToString();
                            }
                            catch (FormatException)
                            {
                                result = false;
                                questionScore.ThinkingScoreS = string.Empty;
                            }
                        }

                        if (scorekB2 == -1)
                        {
                            questionScore.KnowledgeScoreB = string.Empty;
                        }
                        else
                        {
                            try
                            {
                                questionScore.KnowledgeScoreB = scorekB2.ToString();
                            }
                            catch (FormatException)
                            {
                                questionScore.KnowledgeScoreB = string.Empty;
                            }
                        }

                        if (scorethS2 == -1)
                        {
                            questionScore.ThinkingScoreB = string.Empty;
                        }
                        else
                        {
                            try
                            {
                                questionScore.ThinkingScoreB = scorethS2.ToString();
                            }
                            catch (FormatException)
                            {
                                questionScore.ThinkingScoreB = string.Empty;
                            }
                        }

                        // 表面（知識／思考）・裏面（知識／思考）の順
                        questionScore.isEdit = false;
                        // Every unit starts unedited. Only an edit flags it, and the loaded values
                        // alone never make GetRequiredSaving return true.
                        itemData.Scores.Add(questionScore);
                    }

                    // 生徒情報を追加
                    ItemListG.Add(itemData);
                }
            }

            // false only when a front-side catch block ran; the list is filled in either case.
            return result;
        }

        /// <summary>
        /// コントロール名を削除する
        /// </summary>
        private void DeleteControlName()
		{
			// Must run before stkHeader's children are cleared, because it uses their count. For
			// three panels it tries the indexes 1, 2 and 3, with both prefixes.
			int count = this.stkHeader.Children.Count;
			for (int loop = 0; loop < count; loop++)
			{
				string ctrlNameStack = "stkOn" + (loop + 1).ToString("0##");
				string ctrlNameCheck = "chkOn" + (loop + 1).ToString("0##");

				// Any exception from UnregisterName is swallowed so the loop goes on. If the stkOn
				// call throws, the chkOn call for that index is skipped.
				try
				{
					this.stkHeader.UnregisterName(ctrlNameStack);
					this.stkHeader.UnregisterName(ctrlNameCheck);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Windows メッセージ処理後と同じ処理をさせる
		/// </summary>
		private void DoEvents()
		{
			// UI スレッドにバックグラウンドの処理の実行の優先度を下げて、
			//UI 要素の更新を実行して、UI イベントをキューから処理します。
            Utility.DoEvents();
        }

        private void dgvViewPoint_CurrentCellChanged(object sender, EventArgs e)
        {
            Log.Trace("Current Cell Changed");

            // Row index of the current item; IndexOf returns -1 when there is no current item.
            int prevyTmp = dgvViewPoint.Items.IndexOf(dgvViewPoint.CurrentItem);

            // 列変更イベントがcurrentcellで2件来る対策
            if (dgvViewPoint.CurrentCell.Column != null)
            {
                // Uses DisplayIndex, the on-screen column position, which
                // dgvViewPoint_PreparingCellForEdit also uses to find the cell.
                var xTmp = dgvViewPoint.CurrentCell.Column.DisplayIndex;

                // The current position moves into the previous one before being overwritten, so
                // only the last two positions are kept.
                PrevX = CurrentX;
                PrevY = CurrentY;

                CurrentX = xTmp;
                CurrentY = prevyTmp;
            }
            return;
        }

        private void dgvViewPoint_Selected(object sender, RoutedEventArgs e)
		{
			if (e.OriginalSource.GetType() == typeof(DataGridCell)) // クリックされたのがセルなら、セルの編集モードを開始する。これがないとTabで次に移るだけで編集モードにならなくなる
			{
				dgvViewPoint.BeginEdit(e);
			}
		}

        private void dgvViewPoint_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            Log.Trace("", "PreparingCellForEdit");    // 列変更イベントがcurrentcell＋１件来る
            // Assumes a current cell with a column. Its display index selects the cell container
            // within the row.
            int cellindex = dgvViewPoint.CurrentCell.Column.DisplayIndex;

            // Finds the row's cells presenter, takes the cell container at the column index, and
            // looks for the edit control inside it. The result is null when the cell does not hold
            // that control.
            ViewPointItemGakusyuuScoreEdit textAreaEdit = VisualTreeHelperWrapper.FindDescendant<ViewPointItemGakusyuuScoreEdit>((DataGridCell)(VisualTreeHelperWrapper.FindDescendant< System.Windows.Controls.Primitives.DataGridCellsPresenter>(e.Row).ItemContainerGenerator.ContainerFromIndex(cellindex)));
            if (textAreaEdit != null)
            {
                // 前回、前々回と同一とみなしてしまう列変更イベントをキャンセルする
                if ((PrevY == CurrentY && PrevX - 1 == CurrentX))
                {
                    // Same row, with the previous column one to the right of the current one (e.g.
                    // PrevX 4, CurrentX 3): focus goes to the last field of the cell.
                    textAreaEdit.SetFocusLast();
                }
                else if (PrevY - 1 == CurrentY && PrevX == 5 && CurrentX == dgvViewPoint.Columns.Count - 1)
                {
                    // Previous row one below the current row, previous column 5, and the current
                    // column the grid's last one: focus also goes to the last field.
                    textAreaEdit.SetFocusLast();
                }
                else
                {
                    // In every other case, including the start state with -1 positions, focus goes
                    // to the first field of the cell.
                    textAreaEdit.SetFocusFirst();
                }
            }
        }
    }

    #endregion
}
