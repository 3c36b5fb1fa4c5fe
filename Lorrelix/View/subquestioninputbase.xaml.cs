/*
 * Hosts two input modes for per-question results, manual entry and automatic reading. Each mode
 * pairs an operation control with an option panel, and the control switches modes by toggling
 * visibility; most public methods just cast the right child and forward the call. It also stops
 * main-window navigation while the manual-entry child reports unsaved changes. Saving runs in two
 * stages: SaveQuestionData writes one question record per answered item and flags the items that
 * changed. MakeViewDatasAndSaveThem then uses those flags to total, grade and write summary
 * records per student, and removes some older ones. Both stages keep going after a failed write
 * and report it only through a false return.
 */
using Lorrelix.DBIO;
using Lorrelix.View.SubT1;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static Lorrelix.DBOperation;
using static Lorrelix.View.SubT1.ParmSubquestionInputH;

namespace Lorrelix.View
{
	public partial class SubquestionInputBase : UserControl
	{
		/// <summary>
		/// Same characters as the Kind values compared as literals in MakeViewDatasAndSaveThem.
		/// </summary>
		private const string CST_VIEW_KNOWLEDGE_S = "知";

		private const string CST_VIEW_THINKING_S = "思";

		private const string CST_VIEW_SUBJECTIVE_S = "主";

		/// <summary>
		/// Operation controls: index 0 is manual entry and index 1 is automatic reading; the
		/// delegating methods below rely on this order when they cast.
		/// </summary>
		private UserControl[] _uc;

		/// <summary>
		/// Option panels, indexed in step with _uc so that index 0 goes with manual entry and index
		/// 1 with automatic reading.
		/// </summary>
		private UserControl[] _ucOption;

		/// <summary>
		/// Main window, used to navigate to other views and as the source of the ViewMoving event.
		/// </summary>
		private MainWindow _mw;

		public string SelectedPrintCode { get; set; }

		public ParmAutoReading ParameterAutoReading { get; set; }

		public ParmSubquestionInputH ParameterSubquestionInputH { get; set; }

		public SubquestionInputBase(MainWindow mw)
		{
			InitializeComponent();

			this.ParameterAutoReading = new ParmAutoReading();
			this.ParameterSubquestionInputH = new ParmSubquestionInputH();
			// All four children are created up front with a back-reference to this control, so
			// mode switches only change visibility and never rebuild state.
			this._ucOption = new UserControl[2];
			this._ucOption[0] = new OptSubquestionInput(this);
			this._ucOption[1] = new OptSubquestionInputAuto(this);
			this._uc = new UserControl[2];
			this._uc[0] = new SubquestionInputHand(this);
			this._uc[1] = new SubquestionInputAuto(this);
			this._mw = mw;
			// Subscribing here lets this control veto navigation for as long as it exists.
			mw.ViewMoving += this.Parent_ViewMoving;
		}

		/// <summary>
		/// Blocks the move only when this control is showing and manual entry still needs saving;
		/// the check always asks the manual child, even if the automatic mode is the one on screen.
		/// </summary>
		private void Parent_ViewMoving(object sender, MainWindow.MoveViewEventArgs e)
		{
			if (this.Visibility == Visibility.Visible && ((SubquestionInputHand)this._uc[0]).GetRequiredSaving())
			{
				e.MovePermit = false;
			}
		}

		/// <summary>
		/// Children are added to the grids only here, not in the constructor; the control starts in
		/// manual-entry mode with the automatic pair collapsed.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			this.grdInputOption.Children.Add((UIElement)this._ucOption[0]);
			this.grdInputOption.Children.Add((UIElement)this._ucOption[1]);
			this.grdInputOperation.Children.Add((UIElement)this._uc[0]);
			this.grdInputOperation.Children.Add((UIElement)this._uc[1]);
			this._uc[0].Visibility = Visibility.Visible;
			this._ucOption[0].Visibility = Visibility.Visible;
			this._uc[1].Visibility = Visibility.Collapsed;
			this._ucOption[1].Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Shows the automatic-reading pair and hides the manual pair.
		/// </summary>
		public void ChangeAutomaticReadingControl(string csvClassName, bool initFlg = false)
		{
			this._uc[1].Visibility = Visibility.Visible;
			this._ucOption[1].Visibility = Visibility.Visible;
			this._uc[0].Visibility = Visibility.Collapsed;
			this._ucOption[0].Visibility = Visibility.Collapsed;
			// Only when initFlg is set are both automatic children reset for the given class,
			// option panel first; otherwise their current state is kept.
			if (initFlg)
			{
				((OptSubquestionInputAuto)this._ucOption[1]).Init(csvClassName);
				((SubquestionInputAuto)this._uc[1]).Init(csvClassName);
			}
		}

		/// <summary>
		/// Mirror of ChangeAutomaticReadingControl, but it never reinitializes the manual children.
		/// </summary>
		public void ChangeHandInputControl()
		{
			this._uc[0].Visibility = Visibility.Visible;
			this._ucOption[0].Visibility = Visibility.Visible;
			this._uc[1].Visibility = Visibility.Collapsed;
			this._ucOption[1].Visibility = Visibility.Collapsed;
		}

		public void ChangeClassName(string className)
		{
			((SubquestionInputAuto)this._uc[1]).ChangeClassName(className);
		}

		public void CancelAutoReading()
		{
			((SubquestionInputAuto)this._uc[1]).CancelAutoReading();
		}

		public void CancelManualInputData()
		{
			((SubquestionInputHand)this._uc[0]).CancelManualInputData();
		}

		public void MoveToAutoReadView()
		{
			this._mw.GoAutoRead();
		}

		public void ExcuteAutomaticReading()
		{
			((SubquestionInputAuto)this._uc[1]).ExecuteAutoReadingProc();
		}

		public int GetNumberOfAutomaticallyReadData()
		{
			return ((SubquestionInputAuto)this._uc[1]).GetNumberOfAutomaticallyReadData();
		}

		public void FinishAutomaticReading(bool result)
		{
			((OptSubquestionInputAuto)this._ucOption[1]).FinishAutomaticReading(result);
		}

		public bool SaveAutoReadingData()
		{
			return ((SubquestionInputAuto)this._uc[1]).SaveAutoReadingData();
		}

		public void DisplayPrintImage(string className, int attendanceNumber)
		{
			((SubquestionInputAuto)this._uc[1]).DisplayPrintImage(className, attendanceNumber);
		}

		public void SaveSubquestionInputData(string csvClassName)
		{
			((SubquestionInputHand)this._uc[0]).SaveData(csvClassName);
		}

		public int GetHandInputDataRowCount()
		{
			return ((SubquestionInputHand)this._uc[0]).GetHandInputDataRowCount();
		}

		public void GoSubquestionSpreadsheet()
		{
			this._mw.GoSubquestionSpreadsheet();
		}

		public void ReDisplayQuestionData(string csvClassName)
		{
			((SubquestionInputHand)this._uc[0]).ReDisplayQuestionData(csvClassName);
		}

		public CursorMovingKind GetGridFocusDirection()
		{
			return ((OptSubquestionInput)this._ucOption[0]).GetGridFocusDirection();
		}

		/// <summary>
		/// Writes one question record per usable item and sets each item's ToBeSaved flag, which
		/// MakeViewDatasAndSaveThem reads afterwards, so this must run first. Items with a blank
		/// Kind or no matching student are skipped without error. Returns false if any write
		/// reported zero or fewer rows.
		/// </summary>
		public bool SaveQuestionData(Dictionary<string, List<AutoReadingData>> dicAutoReadingData, string printCode, int grade, int classNo, List<StudentInfo> lstStudent, int rosterType)
		{
			bool result = false;
			// Existing records for this print, loaded once and used to detect unchanged answers.
			List<SQliteDatabase.PrintQuestionData> list = SQliteDatabase.AppMainManeger.GetInstance().GetList(new SQliteDatabase.PrintQuestionData
			{
				PrintCode = printCode
			});
			foreach (KeyValuePair<string, List<AutoReadingData>> dicAutoReadingDatum in dicAutoReadingData)
			{
				foreach (AutoReadingData item in dicAutoReadingDatum.Value)
				{
					if (!(item.Kind.Trim() == string.Empty))
					{
						int attendenceNumber = item.AttendenceNumber;
						int num = -1;
						// Finds the student by grade, class and attendance number. With rosterType
						// 0 the first such student wins. Otherwise an item with Gender 1 needs a
						// student with Gender 1, and any other item gender needs a student with
						// Gender 2.
						foreach (StudentInfo student in lstStudent)
						{
							if (student.Grade == grade && student.Class == classNo && student.No == attendenceNumber)
							{
								if (rosterType == 0)
								{
									num = student.StudentId;
									break;
								}
								if (item.Gender == 1)
								{
									if (student.Gender != 1)
									{
										continue;
									}
									num = student.StudentId;
									break;
								}
								if (student.Gender == 2)
								{
									num = student.StudentId;
									break;
								}
							}
						}
						// A num still at -1 means no student matched, so the item is neither
						// written nor flagged.
						if (num != -1)
						{
							SQliteDatabase.PrintQuestionData item2 = null;
							// If several stored rows share the student and attribute, the one with
							// the lowest id is the one compared.
							IOrderedEnumerable<SQliteDatabase.PrintQuestionData> source = ((IEnumerable<SQliteDatabase.PrintQuestionData>)list).Where((SQliteDatabase.PrintQuestionData s) => s.StudentId == num).Where((SQliteDatabase.PrintQuestionData s) => s.AttributeNo == item.AttributeNumber).OrderBy((SQliteDatabase.PrintQuestionData s) => s.PrintQuestionDataId);
							if (source.Count() > 0)
							{
								item2 = source.First();
							}
							int result2 = 0;
							SQliteDatabase.PrintQuestionData printQuestionData = new SQliteDatabase.PrintQuestionData
							{
								PrintCode = printCode,
								StudentId = num,
								AttributeNo = item.AttributeNumber,
								LargeQuestion = item.Daimon,
								MiddleQuestion = item.Cyuumon,
								SmallQuestion = item.Syoumon
							};
							// A numeric result becomes the part score with an empty judgment;
							// anything else is kept as the judgment with score 0. For example, "3"
							// gives PartScore 3 and Judgment empty, while "×" gives Judgment "×"
							// and PartScore 0.
							printQuestionData.Judgment = item.Result;
							if (int.TryParse(item.Result, out result2))
							{
								printQuestionData.PartScore = result2;
								printQuestionData.Judgment = string.Empty;
							}
							else
							{
								printQuestionData.PartScore = 0;
							}
							// When the stored row equals the new one under the type's == operator,
							// the item is flagged as unchanged and no write is made.
							if (item2 != null && item2 == printQuestionData)
							{
								item.ToBeSaved = false;
								continue;
							}
							item.ToBeSaved = true;
							// A failed write sets the failure flag but does not stop the loop, so
							// later items are still written.
							if (UpdateOrInsertQuestionData(printQuestionData) <= 0)
							{
								result = true;
							}
						}
					}
				}
			}
			if (result)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Each dictionary list is treated as one student's answers and is handled only if at least
		/// one item was flagged ToBeSaved by SaveQuestionData. For each such student it writes up
		/// to three summary records (knowledge, thinking, subjective) and then deletes that
		/// student's records on other surfaces. Returns false on a bad semester, an unparsable
		/// print code or any failed write.
		/// </summary>
		public bool MakeViewDatasAndSaveThem(Dictionary<string, List<AutoReadingData>> dicAutoReadingData, string basicCode, string printCode, int grade, int classNo, List<StudentInfo> lstStudent, int rosterType)
		{
			bool result = false;
			int semester = GetSemester(basicCode, printCode);
			if (semester < 0)
			{
				return false;
			}
			int printType = -1;
			int unitNo = -1;
			int surface = -1;
			int subject = -1;
			// Parsed before the unit lookup, but its result is checked only after it, so the
			// lookup's unit can replace the parsed one.
			bool infoResult = GetInfoFromPrintCode(printCode, ref printType, ref unitNo, ref surface, ref subject);
			string text = null;
			string text2 = null;
			// A print code ending in '1' is looked up as the front code, and any other code as the
			// back code.
			text = ((printCode.ElementAt(printCode.Length - 1) == '1') ? printCode : null);
			text2 = ((text != null) ? null : printCode);
			List<SQliteDatabase.BasicDataUnitInfo> list = SQliteDatabase.AppDataManeger.GetInstance().GetList(new SQliteDatabase.BasicDataUnitInfo
			{
				BasicDataCode = basicCode,
				FrontPrintCode = text,
				BackPrintCode = text2
			});
			if (list.Count > 0)
			{
				// When a matching unit exists, its UnitOrder replaces the unit number taken from
				// the print code.
				unitNo = list.First().UnitOrder.Value;
			}
			if (!infoResult)
			{
				return false;
			}
			// Percentage thresholds for A and B, taken separately for knowledge (view 1) and
			// thinking (view 2).
			int[] board = GetABCBoundaryValue(printType, 1);
			int[] board2 = GetABCBoundaryValue(printType, 2);
			// Existing summary records for this grade, subject and unit, loaded once before any
			// writes and used later to choose rows to delete.
			List<SQliteDatabase.PrintData> printDatas = SQliteDatabase.AppMainManeger.GetInstance().GetList(new SQliteDatabase.PrintData
			{
				Grade = grade,
				Subject = subject,
				Unit = unitNo
			});
			foreach (KeyValuePair<string, List<AutoReadingData>> dicAutoReadingDatum in dicAutoReadingData)
			{
				List<AutoReadingData> value = dicAutoReadingDatum.Value;
				bool toBeSaved2 = false;
				value.ForEach(delegate(AutoReadingData s)
				{
					if (s.ToBeSaved)
					{
						toBeSaved2 = true;
					}
				});
				if (!toBeSaved2)
				{
					continue;
				}
				int knowlSum = 0;
				int thinkSum = 0;
				string text3 = string.Empty;
				int knowlCount = 0;
				int thinkCount = 0;
				int subjectiveCount = 0;
				int knowlSum2 = 0;
				int thinkSum2 = 0;
				// The student is resolved from the first item with a non-blank Kind and reused for
				// the rest of the list.
				int studentId = -1;
				foreach (AutoReadingData item in value)
				{
					if (item.Kind.Trim() == string.Empty)
					{
						continue;
					}
					if (studentId == -1)
					{
						int attendenceNumber = item.AttendenceNumber;
						foreach (StudentInfo item2 in lstStudent)
						{
							if (item2.Grade == grade && item2.Class == classNo && item2.No == attendenceNumber)
							{
								if (rosterType == 0)
								{
									studentId = item2.StudentId;
									break;
								}
								if (item.Gender == 1)
								{
									if (item2.Gender != 1)
									{
										continue;
									}
									studentId = item2.StudentId;
									break;
								}
								if (item.Gender == 2 && item2.Gender == 2)
								{
									studentId = item2.StudentId;
									break;
								}
							}
						}
					}
					// With no matching student, leaving the loop leaves every count at zero, so
					// the list is skipped below.
					if (studentId == -1)
					{
						break;
					}
					string kind = item.Kind;
					string score = item.Score;
					int num = 0;
					// Score is the item's full mark; int.Parse throws if a knowledge or thinking
					// item carries a non-integer Score.
					if (item.Kind == "知" || item.Kind == "思")
					{
						num = int.Parse(score);
					}
					// Full-mark totals are built only for print types 1 and 2; for other types
					// they stay 0 and no A/B/C grade is given.
					if (printType == 1 || printType == 2)
					{
						switch (kind)
						{
							case "知":
								knowlSum2 += num;
								break;
							case "思":
								thinkSum2 += num;
								break;
						}
					}
					// Result is normalized to trimmed upper case, and null becomes empty.
					string text4;
					if ((text4 = item.Result) == null)
					{
						text4 = string.Empty;
					}
					else
					{
						string text5 = item.Result.Trim();
						text4 = text5.ToUpper();
					}
					int result2 = 0;
					// "〇" earns the full mark and "×" earns nothing; both count as an answered
					// item of that kind.
					if (text4 == "〇")
					{
						switch (kind)
						{
							case "知":
								knowlCount++;
								knowlSum += num;
								break;
							case "思":
								thinkCount++;
								thinkSum += num;
								break;
						}
					}
					else if (text4 == "×")
					{
						switch (kind)
						{
							case "知":
								knowlCount++;
								break;
							case "思":
								thinkCount++;
								break;
						}
					}
					else if (text4 == "A" || text4 == "B" || text4 == "C")
					{
						// Only the first A, B or C seen in the list is kept as the subjective
						// grade, whatever the item's Kind.
						if (subjectiveCount == 0)
						{
							subjectiveCount++;
							text3 = text4;
						}
					}
					else
					{
						// Any other result, including an empty one, counts as answered and adds
						// its value only when it parses as an integer, as a partial score.
						switch (kind)
						{
							case "知":
								knowlCount++;
								if (int.TryParse(text4, out result2))
								{
									knowlSum += result2;
								}
								break;
							case "思":
								thinkCount++;
								if (int.TryParse(text4, out result2))
								{
									thinkSum += result2;
								}
								break;
						}
					}
				}
				// Nothing was counted, so no summary record is written for this student.
				if (knowlCount + thinkCount + subjectiveCount <= 0)
				{
					continue;
				}
				// Pass 0 builds the knowledge record (ViewType 1), pass 1 the thinking record
				// (ViewType 2) and pass 2 the subjective record (ViewType 3); each is skipped when
				// its count is zero.
				for (int num2 = 0; num2 < 3; num2++)
				{
					SQliteDatabase.PrintData oneItem = new SQliteDatabase.PrintData
					{
						Grade = grade,
						Subject = subject,
						Semester = semester,
						Unit = unitNo,
						PrintType = printType,
						StudentId = studentId,
						Score = 0,
						ScoreABC = string.Empty,
						Subjective = string.Empty,
						Surface = surface
					};
					if (num2 == 0)
					{
						if (knowlCount <= 0)
						{
							continue;
						}
						oneItem.ViewType = 1;
						oneItem.Score = knowlSum;
						if (knowlSum2 > 0)
						{
							// Grade is the earned share of full marks in percent. For example,
							// knowledge items worth 10, 10 and 5 answered "〇", "×" and "3" give
							// 13/25 = 52%, which is below 80 but at least 50, so the grade is "B".
							if ((double)knowlSum / (double)knowlSum2 * 100.0 >= (double)board[0])
							{
								oneItem.ScoreABC = "A";
							}
							else if ((double)knowlSum / (double)knowlSum2 * 100.0 >= (double)board[1])
							{
								oneItem.ScoreABC = "B";
							}
							else
							{
								oneItem.ScoreABC = "C";
							}
						}
						else
						{
							oneItem.ScoreABC = string.Empty;
						}
					}
					else if (num2 == 1)
					{
						if (thinkCount <= 0)
						{
							continue;
						}
						oneItem.ViewType = 2;
						oneItem.Score = thinkSum;
						if (thinkSum2 > 0)
						{
							if ((double)thinkSum / (double)thinkSum2 * 100.0 >= (double)board2[0])
							{
								oneItem.ScoreABC = "A";
							}
							else if ((double)thinkSum / (double)thinkSum2 * 100.0 >= (double)board2[1])
							{
								oneItem.ScoreABC = "B";
							}
							else
							{
								oneItem.ScoreABC = "C";
							}
						}
						else
						{
							oneItem.ScoreABC = string.Empty;
						}
					}
					else
					{
						// The subjective record stores the first A/B/C letter both as Subjective
						// and as ScoreABC, with Score left at 0.
						if (subjectiveCount <= 0)
						{
							continue;
						}
						oneItem.ViewType = 3;
						oneItem.Subjective = text3;
						oneItem.ScoreABC = text3;
					}
					// A failed upsert sets the failure flag; the other views for this student are
					// still attempted.
					if (UpdateOrInsertPrintData(oneItem) <= 0)
					{
						result = true;
					}
				}
				// The failure flag is never reset, so after any failed write no deletions run for
				// this student or for any later one.
				if (result)
				{
					continue;
				}
				// For print type 1, this student's existing records of the same type on surface 3
				// or 4 are deleted.
				if (printType == 1)
				{
					foreach (SQliteDatabase.PrintData item3 in from s in printDatas.Where((SQliteDatabase.PrintData s) => s.PrintType == printType).Where((SQliteDatabase.PrintData s) => s.StudentId == studentId)
						.Where(delegate(SQliteDatabase.PrintData s)
						{
							int? surface2 = s.Surface;
							return (surface2.GetValueOrDefault() == 3 && surface2.HasValue) || (surface2.GetValueOrDefault() == 4 && surface2.HasValue);
						})
						select s)
					{
						SQliteDatabase.AppMainManeger.GetInstance().Delete(item3);
					}
					continue;
				}
				// For print types 2 and 3, records on surface 0 are deleted; other print types
				// delete nothing.
				if (printType != 2 && printType != 3)
				{
					continue;
				}
				foreach (SQliteDatabase.PrintData item4 in from s in printDatas.Where((SQliteDatabase.PrintData s) => s.PrintType == printType).Where((SQliteDatabase.PrintData s) => s.StudentId == studentId).Where(delegate(SQliteDatabase.PrintData s)
				{
					int? surface3 = s.Surface;
					return surface3.GetValueOrDefault() == 0 && surface3.HasValue;
				})
					select s)
				{
					SQliteDatabase.AppMainManeger.GetInstance().Delete(item4);
				}
			}
			if (result)
			{
				return false;
			}
			return true;
		}

		internal bool GetRequiredSaving()
		{
			return ((SubquestionInputHand)this._uc[0]).GetRequiredSaving();
		}

		/// <summary>
		/// Reads fixed positions: character 0 is the print type, character 1 the subject,
		/// characters 8–9 the unit and character 10 the surface. For example, "12345678041" gives
		/// type 1, subject 2, unit 4 and surface 1. A code shorter than 11 characters makes
		/// Substring throw.
		/// </summary>
		private bool GetInfoFromPrintCode(string printCode, ref int printType, ref int unitNo, ref int surface, ref int subject)
		{
			printType = -1;
			// On a failed parse, TryParse leaves that field at 0 rather than -1, and the fields
			// after it keep -1.
			if (!int.TryParse(printCode.Substring(0, 1), out printType))
			{
				return false;
			}
			unitNo = -1;
			if (!int.TryParse(printCode.Substring(8, 2), out unitNo))
			{
				return false;
			}
			surface = -1;
			if (!int.TryParse(printCode.Substring(10, 1), out surface))
			{
				return false;
			}
			subject = -1;
			if (!int.TryParse(printCode.Substring(1, 1), out subject))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the A and B percentage thresholds, 80 and 50, for every print type and view
		/// type.
		/// </summary>
		private int[] GetABCBoundaryValue(int printType, int viewType)
		{
			return new int[2]
			{
				80,
				50
			};
		}
	}
}
