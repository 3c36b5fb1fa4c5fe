/*
 * Shows one student's unit report and prints it or exports it to Excel for a set of students
 * picked in a dialog. UpdateData stores the last selection (student, subject, codes, unit, flags)
 * and initialises the on-screen view, and later steps reuse that stored selection. Printing
 * renders a fresh off-screen view per student into a bitmap, one page each, and keeps a page
 * counter across PrintPage events. The Excel export builds a model per checked student, hands them
 * to PersonalReportExcel, and shows a wait dialog that the completion event or the catch block
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Lorrelix;
using Lorrelix.View.MainT.PersonalReport;
using Lorrelix.Dialog;
using System.Drawing;
using System.Drawing.Imaging;

namespace Lorrelix.View
{
	/// <summary>
	/// PersonalReport.xaml の相互作用ロジック
	/// </summary>
	public partial class PersonalReport : UserControl
	{
		/// <summary>
		/// Set only from the return value of PersonalReportView.Init in UpdateData; while false,
		/// visibility changes do not redraw and PrintOut/ExcelOut return true at once.
		/// </summary>
		private bool IsLoaded = false;
		
#pragma warning disable
		private PersonalReportBase _parent;
		private int _studentId;
		private int _subject;
		private string[] _basicDataCodes;
		private int _unitNumber;
		private PersonalReportViewFlags _viewFlags;
		private LoadDialog WaitingDialog;
#pragma warning restore

		public PersonalReport(PersonalReportBase parent)
		{
			SQliteDatabase.Log.Trace("", "*** PersonalReport");

			InitializeComponent();
			this._parent = parent;
		}

		// パネルが表示された場合
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			SQliteDatabase.Log.Trace("", "*** PersonalReport UserControl_Loaded");
		}

		// パネルの表示状態が変わった場合
		private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Re-initialises on every visibility change, hiding as well as showing, using the
			// selection stored by the last UpdateData.
			if (this.IsLoaded)
			{
				// 表示し直す
				this.PersonalReportView.Init(this._studentId, this._subject, this._basicDataCodes, this._unitNumber, this._viewFlags);
			}
		}

		/// <summary>
		/// 表示データを更新する
		/// </summary>
		/// <param name="studentId">生徒ID（-1のときは全員）</param>
		/// <param name="subject">教科（-1のときは全て、-2のときは非表示）</param>
		/// <param name="basicDataCodes">基本データコード</param>
		/// <param name="unitNumber">単元番号</param>
		/// <param name="flags">表示フラグ</param>
		public void UpdateData(int studentId, int subject, string[] basicDataCodes, int unitNumber, PersonalReportViewFlags flags)
		{
			SQliteDatabase.Log.Trace("", "*** PersonalReport UpdateData");
			this._studentId = studentId;
			this._subject = subject;
			this._basicDataCodes = basicDataCodes;
			this._unitNumber = unitNumber;
			this._viewFlags = flags;

			// The selection is stored even if Init returns false, but the control only counts as
			// loaded when Init succeeds.
			this.IsLoaded = this.PersonalReportView.Init(studentId, subject, basicDataCodes, unitNumber, flags);
		}

		// 印刷イメージの描画表示用
		private Bitmap Render(int studentId)
		{
			// A separate view is built so the report on screen is not re-initialised with another
			// student while printing.
			PersonalReportView PersonalReportViewDrower = new PersonalReportView();
			PersonalReportViewDrower.Init(studentId, this._subject, this._basicDataCodes, this._unitNumber, this._viewFlags);

			Viewbox box = new Viewbox();
			box.Child = PersonalReportViewDrower;
			// The view is measured and arranged by hand at its own RenderSize because it is never
			// attached to a window, so it gets no layout pass otherwise.
			box.Measure(PersonalReportViewDrower.RenderSize);
			box.Arrange(new Rect(new System.Windows.Point(0, 0), PersonalReportViewDrower.RenderSize));
			// The chart is redrawn after arrange and before UpdateLayout so the chart is drawn at
			// the arranged size before the bitmap is taken.
			PersonalReportViewDrower.ReDrawLiveChart();
			box.UpdateLayout();
			
			// The size is truncated to int and then tripled, with DPI tripled to 288, so the
			// physical size stays the same at three times the detail; for example 800.6 x 600
			// becomes 2400 x 1800 pixels.
			RenderTargetBitmap elementImage = new RenderTargetBitmap((int)PersonalReportViewDrower.ActualWidth * 3, (int)PersonalReportViewDrower.ActualHeight * 3, 96 * 3, 96 * 3, PixelFormats.Pbgra32);
			elementImage.Render(PersonalReportViewDrower);

			Bitmap bmp = Utility.ToBitmap(elementImage);

			PersonalReportViewDrower = null;
			elementImage = null;

			return bmp;
		}


		// 指定ページの印刷イベント
		private void pd_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
		{
			// Lets queued dispatcher work at higher than Background priority run before the
			// off-screen view is built and rendered.
			DoDispatcherFrame();

			// _printedPagenum picks the student for this page; each entry of _listPrintStudent
			// gets exactly one page in list order.
			using (Bitmap bmp = this.Render(this._listPrintStudent[this._printedPagenum].StudentId.Value))
			{
				// Scales the image to fit the printable area while keeping its aspect ratio, then
				// centres it.
				Utility.DrawImageToFit(e, bmp);
			}

			this._printedPagenum++;
			// With 3 students the counter is 1 and then 2 after the first two pages (more pages),
			// and 3 after the third, which ends the job.
			if (this._printedPagenum == this._listPrintStudent.Count())
			{
				e.HasMorePages = false;
			}
			else
			{
				e.HasMorePages = true;
			}
		}

		// PrintDocumentController用
		List<StudentModel> _listPrintStudent;
		/// <summary>
		/// Index of the next student to print; Print(document) resets it to 0 before each job so a
		/// second print starts at the first student.
		/// </summary>
		int _printedPagenum = 0;

		/// <summary>
		/// 印刷を実行します。
		/// </summary>
		private void Print()
		{
			// PrintDocumentを作成
			System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument();
			// 印刷時のイベントハンドラを追加
			pd.PrintPage += this.pd_PrintPage;
			// 余白の設定
			pd.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins(10, 10, 10, 10);
			// PrintDialogクラスを作成
			System.Windows.Forms.PrintDialog pdlg = new System.Windows.Forms.PrintDialog();
			// まずは指定する
			pdlg.Document = pd;
			// 印刷ダイアログを表示する
			if (pdlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) this.Print(pd);
		}
		/// <summary>
		/// Runs only after the user confirms the print dialog.
		/// </summary>
		private void Print(System.Drawing.Printing.PrintDocument document)
		{
			_printedPagenum = 0;
			document.Print();
		}

		/// <summary>
		/// WPFコントロール上で UI スレッドによって投げられたメッセージを処理する
		/// </summary>
		private void DoDispatcherFrame()
		{
			// Posts ExitFrames at Background priority and then pushes a nested frame, so the frame
			// keeps pumping messages until all higher-priority queued work is done and the
			// callback stops it.
			DispatcherFrame dFrame = new DispatcherFrame();
			System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new System.Windows.Threading.DispatcherOperationCallback(this.ExitFrames), dFrame);
			System.Windows.Threading.Dispatcher.PushFrame(dFrame);
		}

		/// <summary>
		/// Returns null only because DispatcherOperationCallback must return an object; its job is
		/// to end the nested frame.
		/// </summary>
		private object ExitFrames(object f)
		{
			((DispatcherFrame)f).Continue = false;
			return null;
		}


		/// <summary>
		/// 印刷を開始します
		/// </summary>
		public bool PrintOut()
		{
			// Nothing has been shown yet, so there is nothing to print; this counts as success.
			if (this.IsLoaded == false) return true;

			try
			{
				//生徒選択DLG（大量）
				this._listPrintStudent = StudentDlg.Show(this._studentId, StudentSelectType.Multiple, "印刷", "取消");

				// An empty selection, which is what a cancelled dialog gives, skips printing and
				// still returns true.
				if (this._listPrintStudent.Count != 0) Print();
			}
			catch { return false; }
			// False is returned only when an exception is thrown; any exception is swallowed here
			// and the caller reports the failure.
			return true;
		}

		/// <summary>
		/// Excel出力を行います。
		/// </summary>
		public bool ExcelOut()
		{
			if (this.IsLoaded == false) return true;
			// Records whether the wait dialog was opened, so the catch block closes it only in
			// that case.
			bool waitShown = false;

			try
			{
				// 対象とし
				this._listPrintStudent = StudentDlg.Show(this._studentId, StudentSelectType.Multiple, "保存", "取消");
				if (this._listPrintStudent.Count != 0)
				{
					var _SaveFileDialog = new Microsoft.Win32.SaveFileDialog();
					_SaveFileDialog.FilterIndex = 1;
					_SaveFileDialog.Filter = "Excelファイル(*.xlsx)|*.xlsx|全てのファイル(*.*)|*.*";
					_SaveFileDialog.Title = "保存先の指定";
					_SaveFileDialog.FileName = "Lorrelix_単元別個人票.xlsx";
					_SaveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
					bool? res = _SaveFileDialog.ShowDialog();
					// Cancelling the save dialog is not treated as a failure.
					if (res == false) return true;

					SQliteDatabase.Log.Info("", "START: Excel file export.");

					ShowWaitDialog();
					waitShown = true;

					//ExcelInstance
					PersonalReportExcel ExcelWriter = new PersonalReportExcel();
					PersonalReportView PersonalReportViewDrower = new PersonalReportView();

					// Only students marked IsChecked are exported; their nullable ids are kept in
					// list order.
					List<int?> ids = this._listPrintStudent.Where(s => s.IsChecked == true).Select(s => s.StudentId).ToList();
					Dictionary<int, PersonalReportModel> scoreList = this.CreateScoreList(PersonalReportViewDrower, ids);

					ExcelWriter.ExcelSaveComplete += this.ExcelOutComplete;
					// The wait dialog shown above is closed by ExcelOutComplete, or by the catch
					// below when an exception is thrown.
					ExcelWriter.Exex(scoreList, _SaveFileDialog.FileName, this._subject, this._basicDataCodes, this._unitNumber, this._viewFlags);
				}
			}
			catch (Exception e)
			{
				SQliteDatabase.Log.Warn(e);
				// Invoke makes Stop run on the UI thread.
				if (waitShown && this.WaitingDialog != null) this.Dispatcher.Invoke(() => this.WaitingDialog.Stop());
				return false;
			}
			return true;
		}

		/// <summary>
		/// Excel用のデータリストを取得
		/// </summary>
		/// <param name="prv"></param>
		/// <param name="ids"></param>
		/// <returns></returns>
		private Dictionary<int, PersonalReportModel> CreateScoreList(PersonalReportView prv, List<int?> ids)
		{
			// One view is reused and re-initialised for each id, and GetPersonalData reads its
			// state right after Init. A repeated id makes Dictionary.Add throw, and ExcelOut
			// catches that and returns false.
			var output = new Dictionary<int, PersonalReportModel>();
			foreach(int id in ids)
			{
				SQliteDatabase.Log.Debug("", "Create PersonalReportModel: {0}", id);
				prv.Init(id, this._subject, this._basicDataCodes, this._unitNumber, this._viewFlags);
				output.Add(id, prv.GetPersonalData());
			}
			return output;
		}


		/// <summary>
		/// The dialog is created through Dispatcher.Invoke so it belongs to the UI thread; the
		/// field keeps it so it can be stopped later.
		/// </summary>
		private void ShowWaitDialog()
		{
			this.Dispatcher.Invoke(() =>
			{
				this.WaitingDialog = new LoadDialog();
				this.WaitingDialog.Run(false);
			});
		}



		/// <summary>
		/// Excel出力が完了した時のイベント
		/// </summary>
		public void ExcelOutComplete(object sender, PersonalReportExcel.ExcelSaveCompleteArgs e)
		{
			// Runs on the UI thread whichever thread raises the event, because it closes the wait
			// dialog and shows a message box.
			this.Dispatcher.Invoke(() =>
			{
				if (this.WaitingDialog != null)
				{
					this.WaitingDialog.Stop();
				}
				// A Result of 0 means the file was saved; any other value shows the failure text
				// together with e.Message.
				if (e.Result == 0)
				{
					SQliteDatabase.Log.Info("", "SUCCESS: Excel file was saved.");
					Message.Show("Excelファイルを保存しました。", MessageType.Information);
				}
				else
				{
					SQliteDatabase.Log.Info("", "FAIL: Excel file was NOT saved.");
					Message.Show("Excelファイルの出力に失敗しました。\n" + e.Message, MessageType.Information);
				}
			});
		}
	}
}
