/*
 * Hosts the personal report screen as one option panel (OptPersonalReport) and one PersonalReport.
 * Both are created in the constructor with this container passed in, and are added to the two
 * grids only when Loaded fires. After that the option panel is asked to update. UpdateData,
 * PrintOut and ExcelOut are passed on to the report, and a failure message is shown when the
 * report returns false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lorrelix;

namespace Lorrelix.View
{
	/// <summary>
	/// output サブ画面
	/// </summary>
	public partial class PersonalReportBase : UserControl
	{
		#region フィールド

		/// <summary>
		/// output画面
		/// </summary>
		private UserControl[] _uc;

		/// <summary>
		/// 選択オプション画面
		/// </summary>
		private UserControl[] _ucOption;

		/// <summary>
		/// メイン画面
		/// </summary>
		private MainWindow _mw;

		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="mw"></param>
		public PersonalReportBase(MainWindow mw)
		{
			System.Console.WriteLine("*** PersonalReportBase");


			InitializeComponent();

			// 表示
			_ucOption = new UserControl[1];
			// Each child gets this container so it can call back into it.
			_ucOption[0] = new OptPersonalReport(this);

			// 表示
			_uc = new UserControl[1];
			_uc[0] = new PersonalReport(this);

			this._mw = mw;
		}

		/// <summary>
		/// Children are added here and not in the constructor, so this handler must run before they
		/// appear on screen.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			System.Console.WriteLine("*** PersonalReportBase UserControl_Loaded");

			// 表示
			grdInputOption.Children.Add(_ucOption[0]);
			grdInputOperation.Children.Add(_uc[0]);

			// 表示を切り替える
			_uc[0].Visibility = System.Windows.Visibility.Visible;
			_ucOption[0].Visibility = System.Windows.Visibility.Visible;

			System.Console.WriteLine("*** PersonalReportBase UserControl_Loaded end");

			// 更新
			((OptPersonalReport)_ucOption[0]).UpdateData();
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
			System.Console.WriteLine("*** PersonalReportBase UpdateData");
			// The constructor always fills _uc, so after construction this check does not skip the
			// call.
			if (this._uc != null)
			{
				System.Console.WriteLine("*** PersonalReportBase UpdateData NULLL");
				((PersonalReport)this._uc[0]).UpdateData(studentId, subject, basicDataCodes, unitNumber, flags);
			}
		}

		/// <summary>
		/// 印刷を行う
		/// </summary>
		public void PrintOut()
		{
			// PrintOut returns false only on an exception; cancelling or having nothing to print
			// both return true, so no message appears for them.
			if (((PersonalReport)this._uc[0]).PrintOut() == false)
			{
				Lorrelix.Dialog.Message.Show("印刷に失敗しました。", Lorrelix.Dialog.MessageType.Information);
			}
		}

		/// <summary>
		/// Excelファイル出力を行う
		/// </summary>
		public void ExcelOut()
		{
			// As with printing, a cancelled export or one with no selected students returns true
			// and shows no message here; results of the export itself are reported by
			// ExcelOutComplete.
			if (((PersonalReport)this._uc[0]).ExcelOut() == false)
			{
				Lorrelix.Dialog.Message.Show("Excelファイルの保存に失敗しました。", Lorrelix.Dialog.MessageType.Information);
			}
		}
	}
}
