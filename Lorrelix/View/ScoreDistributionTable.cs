/*
 * Passes the score distribution options on to ScoreDistributionView. Each of its three update
 * methods puts classes, view type and confirm flag into one OptionValue and calls a different Init
 * method. The method chosen decides how the Values array is read: one semester, a list of units,
 * or two range endpoints.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lorrelix;
using Lorrelix.View.SubT2.ScoreDistribution;

namespace Lorrelix.View
{
	/// <summary>
	/// ScoreDistributionTable.xaml の相互作用ロジック
	/// </summary>
	public partial class ScoreDistributionTable : UserControl
	{
		public LiveCharts.SeriesCollection SeriesCollection { get; set; }
		public string[] Labels { get; set; }
		public Func<double, string> Formatter { get; set; }

		private ScoreDistributionTableBase _parent;

		public ScoreDistributionTable(ScoreDistributionTableBase parent)
		{
			InitializeComponent();
			this._parent = parent;
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// サマリーを更新する 学期
		/// </summary>
		/// <param name="classes"></param>
		/// <param name="viewType"></param>
		/// <param name="semester"></param>
		/// <param name="isConfirm"></param>
		public void UpdateSemester(int[] classes, int viewType, int semester, bool isConfirm)
		{
			// A single semester is wrapped in a one-element array, so semester 2 becomes Values =
			// { 2 }.
			this.ScoreDistributionView.InitSemester(new ScoreDistributionView.OptionValue() { Classes = classes, ViewType = viewType, Values = new int[] { semester }, IsConfirm = isConfirm });
		}

		/// <summary>
		/// サマリーを更新する 指定単元
		/// </summary>
		/// <param name="classes"></param>
		/// <param name="viewType"></param>
		/// <param name="units"></param>
		public void UpdateUnitNumber(int[] classes, int viewType, int[] units, bool isConfirm)
		{
			// The unit array is passed as given, so it keeps its length and order.
			this.ScoreDistributionView.InitUnitNumber(new ScoreDistributionView.OptionValue() { Classes = classes, ViewType = viewType, Values = units, IsConfirm = isConfirm });
		}

		/// <summary>
		/// サマリーを更新する 指定単元範囲
		/// </summary>
		/// <param name="classes"></param>
		/// <param name="viewType"></param>
		/// <param name="from"></param>
		/// <param name="to"></param>
		public void UpdateUnitRange(int[] classes, int viewType, int from, int to, bool isConfirm)
		{
			// Only the two endpoints are stored: from 3 and to 7 give Values = { 3, 7 } and not
			// the units 3 to 7.
			this.ScoreDistributionView.InitUnitRange(new ScoreDistributionView.OptionValue() { Classes = classes, ViewType = viewType, Values = new int[] { from, to }, IsConfirm = isConfirm });
		}
	}
}
