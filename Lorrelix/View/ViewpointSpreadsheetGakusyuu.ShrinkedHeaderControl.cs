/*
 * Builds the narrow, collapsed form of one spreadsheet header column as a vertical stack of
 * fixed-width bordered cells, topped by a check box. The check box's state comes from
 * _lstColumnOnOffInfo and its Checked and Unchecked events go to chkOffXXX_Checked and
 * chkOffXXX_Unchecked. One builder shows the term and lesson count from a
 * ViewPointHeaderInfoForSingakusya; the other shows a single tall coloured cell picked by name.
 * Both name the panel and check box from count and register those names in stkHeader, so count
 * must differ across every column either method builds there, or RegisterName throws on the
 * repeated name.
 */
using Microsoft.Win32;
using Reactive.Bindings;
using Lorrelix.DBIO;
using FenteRix;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lorrelix.View
{
	/// <summary>
	/// ViewpointSpreadsheetGakusyuu.xaml の相互作用ロジック
	/// </summary>
	public partial class ViewpointSpreadsheetGakusyuu : UserControl
	{
		/// <summary>
		/// 省略ヘッダーコントロール生成（項目名表示）
		/// </summary>
		/// <param name="count"></param>
		/// <param name="wprint"></param>
		/// <returns></returns>
		private StackPanel CreateShrinkedHeaderControl(int count, ViewPointHeaderInfoForSingakusya wprint)
		{
			// グループ化コントロール作成
			StackPanel oPanel = new StackPanel();

			// グループ化コントロールに対してユニークな名前を付ける 
			oPanel.Name = "stkOff" + count.ToString("0##");
			// The name just set pads count to at least three digits with "0##": 7 gives stkOff007,
			// 42 gives stkOff042 and 1234 gives stkOff1234. The check box below gets the same
			// suffix after chkOff.
			oPanel.Orientation = Orientation.Vertical;
			oPanel.Margin = new Thickness(0.0);

			// 動作チェクを実施できるようにユニーク名対応のコントロール名を付ける
			stkHeader.RegisterName(oPanel.Name, oPanel);

			// Checkコントロールを作成
			CheckBox oChk = new CheckBox();

			// Checkコントロールに対してユニークな名前を付ける 
			oChk.Name = "chkOff" + count.ToString("0##");

			// 保持しているチェック状態を反映、なければCheckを付ける
			if (count - 1 < _lstColumnOnOffInfo.Count())
			{
				// Saved state is used only while count - 1 is below the number of saved entries,
				// and the entry is then found from the unit name through
				// JudgeSaveCheckBoxInfoNumber rather than from count. With five saved entries,
				// count 3 (2 < 5) reads a saved flag, while count 6 (5 < 5 fails) takes the
				// default.
				int nCheckBoxInfoNumber = JudgeSaveCheckBoxInfoNumber(wprint.UnitName);
				oChk.IsChecked = _lstColumnOnOffInfo[nCheckBoxInfoNumber].check;
			}
			else
			{
				// A column past the saved entries starts ticked.
				oChk.IsChecked = true;
			}
			// Each handler is removed before it is added, so the check box never holds more than
			// one subscription to the same handler for an event.
			oChk.RemoveHandler(CheckBox.CheckedEvent, new RoutedEventHandler(chkOffXXX_Checked));
			oChk.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(chkOffXXX_Checked));
			oChk.RemoveHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(chkOffXXX_Unchecked));
			oChk.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(chkOffXXX_Unchecked));
			// 縦横の位置統一 Center
			oChk.HorizontalAlignment = HorizontalAlignment.Center;
			oChk.VerticalAlignment = VerticalAlignment.Center;

			// 動作チェクを実施できるようにユニーク名対応のコントロール名を付ける
			stkHeader.RegisterName(oChk.Name, oChk);


			// The check box sits centred in a 20-high border of the shared shrunk width, which
			// sizes and outlines this row.
			Border oBorChk = new Border();
			oBorChk.BorderBrush = System.Windows.Media.Brushes.Black;
			// Only the top and right edges are drawn, so cells stacked in this style show one line
			// between neighbours instead of two.
			oBorChk.BorderThickness = new Thickness(0, 1, 1, 0);
			oBorChk.Height = 20d;
			oBorChk.Width = CST_CHK_SHRINKED_WIDTH;
			oBorChk.Child = oChk;

			oPanel.Children.Add(oBorChk);


			// 学期のテキストコントロール作成
			TextBlock oText1 = new TextBlock();

			// 縦横の位置統一 Center
			oText1.Text = wprint.Semester.ToString();
			// The term row shows wprint.Semester exactly as its ToString gives it, with no
			// formatting.
			oText1.VerticalAlignment = VerticalAlignment.Center;
			oText1.HorizontalAlignment = HorizontalAlignment.Center;

			// A new FontFamily is built from CST_FONT_MS on each call, and the size constant is
			// shared with the lesson-count cell and the other builder.
			oText1.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
			oText1.FontSize = CST_FONT_SIZE1;


			Border oBor1 = new Border();
			oBor1.BorderBrush = System.Windows.Media.Brushes.Black;
			oBor1.BorderThickness = new Thickness(0, 1, 1, 0);
			oBor1.Height = 20d;
			oBor1.Width = CST_CHK_SHRINKED_WIDTH;
			oBor1.Child = oText1;

			oPanel.Children.Add(oBor1);


			// 単元回数のテキストコントロール作成
			TextBlock oText2 = new TextBlock();

			// 縦横の位置統一 Center
			oText2.Text = wprint.UnitNumber.ToString() + "回";
			// The lesson count gets the 回 suffix, so UnitNumber 3 shows as 3回; the same string is
			// copied into the export record below.
			oText2.VerticalAlignment = VerticalAlignment.Center;
			oText2.HorizontalAlignment = HorizontalAlignment.Center;

			oText2.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
			oText2.FontSize = CST_FONT_SIZE1;

			Border oBor2 = new Border();
			oBor2.BorderBrush = System.Windows.Media.Brushes.Black;
			oBor2.BorderThickness = new Thickness(0, 1, 1, 0);
			oBor2.Height = 20d;
			oBor2.Width = CST_CHK_SHRINKED_WIDTH;
			oBor2.Child = oText2;
			oPanel.Children.Add(oBor2);


			// Five empty cells fill the lower rows. The column is check 20 + term 20 + lesson
			// count 20 + 5 × 20 = 160 high, the same total as the other shrunk header.
			Border oBorGray1 = new Border();
			oBorGray1.BorderBrush = System.Windows.Media.Brushes.Black;
			oBorGray1.BorderThickness = new Thickness(0, 1, 1, 0);
			oBorGray1.Height = 20d;
			oBorGray1.Width = CST_CHK_SHRINKED_WIDTH;
			oPanel.Children.Add(oBorGray1);

			Border oBorGray2 = new Border();
			oBorGray2.BorderBrush = System.Windows.Media.Brushes.Black;
			oBorGray2.BorderThickness = new Thickness(0, 1, 1, 0);
			oBorGray2.Height = 20d;
			oBorGray2.Width = CST_CHK_SHRINKED_WIDTH;
			oPanel.Children.Add(oBorGray2);

			Border oBorGray3 = new Border();
			oBorGray3.BorderBrush = System.Windows.Media.Brushes.Black;
			oBorGray3.BorderThickness = new Thickness(0, 1, 1, 0);
			oBorGray3.Height = 20d;
			oBorGray3.Width = CST_CHK_SHRINKED_WIDTH;
			oPanel.Children.Add(oBorGray3);

			Border oBorGray4 = new Border();
			oBorGray4.BorderBrush = System.Windows.Media.Brushes.Black;
			oBorGray4.BorderThickness = new Thickness(0, 1, 1, 0);
			oBorGray4.Height = 20d;
			oBorGray4.Width = CST_CHK_SHRINKED_WIDTH;
			oPanel.Children.Add(oBorGray4);

			// This fifth filler brings the column to its full height; adding or removing one would
			// make it differ from the columns made by the other builder.
			Border oBorGray5 = new Border();
			oBorGray5.BorderBrush = System.Windows.Media.Brushes.Black;
			oBorGray5.BorderThickness = new Thickness(0, 1, 1, 0);
			oBorGray5.Height = 20d;
			oBorGray5.Width = CST_CHK_SHRINKED_WIDTH;
			oPanel.Children.Add(oBorGray5);


			// ExcelExport用の値をセット
			ExcelDataColumn excelDataColumn = new ExcelDataColumn();
			// IsChecked is a nullable bool, so only a ticked box gives ☑; false and null both give
			// □.
			if (oChk.IsChecked == true)
			{
				excelDataColumn.dArea = "☑";
			}
			else
			{
				excelDataColumn.dArea = "□";
			}

			// 学期
			excelDataColumn.semester = oText1.Text;
			// 単元回数
			excelDataColumn.unit = oText2.Text;
			// 単元
			excelDataColumn.uName = string.Empty;
			// 観スコ
			excelDataColumn.fore1 = string.Empty;
			// 思スコ
			excelDataColumn.back1 = string.Empty;
			// 合計スコア
			excelDataColumn.total1 = string.Empty;
			// 空
			excelDataColumn.gray1 = string.Empty;
			// 外観
			excelDataColumn.full1F = string.Empty;
			// 思考
			excelDataColumn.full1B = string.Empty;
			// 外観思考合計
			excelDataColumn.full1T = string.Empty;
			// 空
			excelDataColumn.gray2 = string.Empty;
			// 技能
			excelDataColumn.full2F = string.Empty;
			// 知識
			excelDataColumn.full2B = string.Empty;
			// 技能知識合計
			excelDataColumn.full2T = string.Empty;
			// 空
			excelDataColumn.gray3 = string.Empty;
			excelDataColumn.fullTF = string.Empty;
			excelDataColumn.fullTB = string.Empty;
			excelDataColumn.fullTT = string.Empty;
			// 空
			excelDataColumn.gray4 = string.Empty;
			// 観スコ
			excelDataColumn.fore2 = string.Empty;
			// 思スコ
			excelDataColumn.back2 = string.Empty;
			// 合計スコ
			excelDataColumn.total2 = string.Empty;
			// 判定
			excelDataColumn.judge = string.Empty;

			// Only the panel is returned, but its name and the check box's are already registered
			// in stkHeader, so building another column with the same count before those names are
			// unregistered makes RegisterName throw.
			return oPanel;
		}

		/// <summary>
		/// 省略ヘッダーコントロール生成(非表示で学期終了人数取得中)
		/// </summary>
		/// <param name="count"></param>
		/// <returns></returns>
		private StackPanel CreateShrinkedTerminateHeaderControl(int count, string name)
		{
			// グループ化コントロール作成

			StackPanel oPanel = new StackPanel();


			// グループ化コントロールに対してユニークな名前を付ける 
			oPanel.Name = "stkOff" + count.ToString("0##");
			oPanel.Orientation = Orientation.Vertical;
			oPanel.Margin = new Thickness(0.0);

			// 動作チェクを実施できるようにユニーク名対応のコントロール名を付ける
			stkHeader.RegisterName(oPanel.Name, oPanel);



			// Checkコントロールを作成
			CheckBox oChk = new CheckBox();


			// Checkコントロールに対してユニークな名前を付ける 
			oChk.Name = "chkOff" + count.ToString("0##");

			// 既定状態は選択中なのでCheckも付ける
			if (count - 1 < _lstColumnOnOffInfo.Count())
			{
				// State is looked up by the name argument, with the same count-based guard and the
				// same ticked default as in CreateShrinkedHeaderControl.
				int nCheckBoxInfoNumber = JudgeSaveCheckBoxInfoNumber(name);
				oChk.IsChecked = _lstColumnOnOffInfo[nCheckBoxInfoNumber].check;
			}
			else
			{
				oChk.IsChecked = true; // チェック

			}
			// As in the other builder, removing before adding keeps a single subscription per
			// handler, and both builders route to the same pair of handlers.
			oChk.RemoveHandler(CheckBox.CheckedEvent, new RoutedEventHandler(chkOffXXX_Checked));
			oChk.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(chkOffXXX_Checked));
			oChk.RemoveHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(chkOffXXX_Unchecked));
			oChk.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(chkOffXXX_Unchecked));
			// 縦横の位置統一 Center
			oChk.HorizontalAlignment = HorizontalAlignment.Center;
			oChk.VerticalAlignment = VerticalAlignment.Center;

			// 動作チェクを実施できるようにユニーク名対応のコントロール名を付ける
			stkHeader.RegisterName(oChk.Name, oChk);

			
			Border oBorChk = new Border();
			oBorChk.BorderBrush = System.Windows.Media.Brushes.Black;
			oBorChk.BorderThickness = new Thickness(0, 1, 1, 0);
			oBorChk.Height = 20d;
			oBorChk.Width = CST_CHK_SHRINKED_WIDTH;
			oBorChk.Child = oChk;

			oPanel.Children.Add(oBorChk);


			// 学期のテキストコントロール作成
			TextBlock oText1 = new TextBlock();

			// 縦横の位置統一 Center
			oText1.Text = string.Empty; // 学期
			// The text is empty, so the tall cell shows only its background, and the export
			// record's semester comes out empty too.
			oText1.VerticalAlignment = VerticalAlignment.Center;
			oText1.HorizontalAlignment = HorizontalAlignment.Center;

			oText1.FontFamily = new System.Windows.Media.FontFamily(CST_FONT_MS);
			oText1.FontSize = CST_FONT_SIZE1;


			Border oBor1 = new Border();
			oBor1.BorderBrush = System.Windows.Media.Brushes.Black;
			oBor1.BorderThickness = new Thickness(0, 1, 1, 0);
			// This one cell is 60 high, standing in for the term and lesson-count rows (20 + 20)
			// plus the 20 they leave. With the check cell and four 20-high cells the column is
			// again 160 high.
			oBor1.Height = 60d;
			oBor1.Width = CST_CHK_SHRINKED_WIDTH;
			oBor1.Child = oText1;
			// The colour comes from GetBackgroundColor(name). This is the only cell in either
			// builder given a background, and it fills the whole 60-high cell.
			oBor1.Background = GetBackgroundColor(name);
			
			oPanel.Children.Add(oBor1);


			Border oBorGray1 = new Border();
			oBorGray1.BorderBrush = System.Windows.Media.Brushes.Black;
			oBorGray1.BorderThickness = new Thickness(0, 1, 1, 0);
			oBorGray1.Height = 20d;
			oBorGray1.Width = CST_CHK_SHRINKED_WIDTH;
			oPanel.Children.Add(oBorGray1);

			Border oBorGray2 = new Border();
			oBorGray2.BorderBrush = System.Windows.Media.Brushes.Black;
			oBorGray2.BorderThickness = new Thickness(0, 1, 1, 0);
			oBorGray2.Height = 20d;
			oBorGray2.Width = CST_CHK_SHRINKED_WIDTH;
			oPanel.Children.Add(oBorGray2);

			Border oBorGray3 = new Border();
			oBorGray3.BorderBrush = System.Windows.Media.Brushes.Black;
			oBorGray3.BorderThickness = new Thickness(0, 1, 1, 0);
			oBorGray3.Height = 20d;
			oBorGray3.Width = CST_CHK_SHRINKED_WIDTH;
			oPanel.Children.Add(oBorGray3);

			Border oBorGray4 = new Border();
			oBorGray4.BorderBrush = System.Windows.Media.Brushes.Black;
			oBorGray4.BorderThickness = new Thickness(0, 1, 1, 0);
			oBorGray4.Height = 20d;
			oBorGray4.Width = CST_CHK_SHRINKED_WIDTH;
			oPanel.Children.Add(oBorGray4);

			// ExcelExport用の値をセット
			ExcelDataColumn excelDataColumn = new ExcelDataColumn();
			// This uses the same mapping as the other builder: only a ticked box gives ☑, while
			// false or null give □.
			if (oChk.IsChecked == true)
			{
				excelDataColumn.dArea = "☑";
			}
			else
			{
				excelDataColumn.dArea = "□";
			}

			// 学期
			excelDataColumn.semester = oText1.Text;
			// 単元回数
			excelDataColumn.unit = string.Empty;
			// 単元
			excelDataColumn.uName = string.Empty;
			// 観スコ
			excelDataColumn.fore1 = string.Empty;
			// 思スコ
			excelDataColumn.back1 = string.Empty;
			// 合計スコア
			excelDataColumn.total1 = string.Empty;
			// 空
			excelDataColumn.gray1 = string.Empty;
			// 外観
			excelDataColumn.full1F = string.Empty;
			// 思考
			excelDataColumn.full1B = string.Empty;
			// 外観思考合計
			excelDataColumn.full1T = string.Empty;
			// 空
			excelDataColumn.gray2 = string.Empty;
			// 技能
			excelDataColumn.full2F = string.Empty;
			// 知識
			excelDataColumn.full2B = string.Empty;
			// 技能知識合計
			excelDataColumn.full2T = string.Empty;
			// 空
			excelDataColumn.gray3 = string.Empty;
			excelDataColumn.fullTF = string.Empty;
			excelDataColumn.fullTB = string.Empty;
			excelDataColumn.fullTT = string.Empty;
			// 空
			excelDataColumn.gray4 = string.Empty;
			// 観スコ
			excelDataColumn.fore2 = string.Empty;
			// 思スコ
			excelDataColumn.back2 = string.Empty;
			// 合計スコ
			excelDataColumn.total2 = string.Empty;
			// 判定
			excelDataColumn.judge = string.Empty;


			// After this returns, the count-based stkOff and chkOff names are taken in stkHeader
			// just as they are after the other builder, so the two builders share one name space
			// for count.
			return oPanel;
		}
	}

}
