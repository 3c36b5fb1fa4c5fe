/*
 * Provides the option panel of a score distribution table, where the user picks a single class or
 * the whole grade, an aggregation range, a viewpoint, and evaluation or confirmed figures. The
 * constructor reads the current target model, and Init fills the lists from the unit print
 * settings. Every later change ends in UpdateData, which passes the current choices to one of
 * three update methods on the parent. IsLoading keeps UpdateData silent until Init has finished,
 * and FindNo turns a unit list entry back into that unit's default order.
 */
using Lorrelix.Common;
using Lorrelix.Dialog;
using Lorrelix.Model;
using SQliteDatabase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lorrelix.View
{
	public partial class OptScoreDistributionTable : UserControl
	{
		/// <summary>
		/// Host control that receives every refresh request and supplies the print target, the
		/// image copy and the main window.
		/// </summary>
		private ScoreDistributionTableBase _parent;

		private int Grade;
		private int Subject;
		private string BasicDataCode;
		/// <summary>
		/// True from the start of the constructor until the end of Init, so events raised while the
		/// controls are filled do not reach the parent before the lists and RangeType are ready.
		/// </summary>
		private bool IsLoading;

		/// <summary>
		/// Class numbers sent to the parent: one entry for a single class, or an empty array when
		/// the whole grade is chosen.
		/// </summary>
		private int[] Classes = { 1 };
		/// <summary>
		/// Last class picked, so switching from grade back to class restores it instead of class 1.
		/// </summary>
		private int SelectedClass { get; set; } = 1;


		/// <summary>
		/// Chooses which parent update method UpdateData calls; it is set from the aggregation
		/// range combo.
		/// </summary>
		private RANGE_TYPE RangeType;


		private bool IsConfirm;	//Falseなら評価、Trueなら確定表示を行う

		private enum RANGE_TYPE
		{
			Semester,
			UnitRange,
			UnitNumber,
		}

		List<PrintSetting> PrintSettings;

		public OptScoreDistributionTable( ScoreDistributionTableBase parent )
		{
			IsLoading = true;
			InitializeComponent();
			this._parent = parent;
			Grade = CurrentTargetModel.Instance.Grade;
			Subject = CurrentTargetModel.Instance.Subject;
			BasicDataCode = CurrentTargetModel.Instance.BasicDataCode;
			this.Init();
		}

		private void UserControl_Loaded( object sender, RoutedEventArgs e )
		{
			

		}

		private void Init()
		{
			// Reset to class 1 to match the class name shown in txtClass.
			Classes = new int[]{ 1 };

			// クラスリストを取得
			this.txtClass.Text = DBOperation.GetClassName( this.Grade, 1 );
			this.radClass.IsChecked = true;

			this.cmbAggregationRange.Items.Add( "学期・年間合計" );
			this.cmbAggregationRange.Items.Add( "単元ごと" );
			this.cmbAggregationRange.Items.Add( "回数範囲指定" );
			this.cmbAggregationRange.SelectedIndex = 0;

			this.cmbPeriod.Items.Add( "年間" );
			this.cmbPeriod.Items.Add( "1学期" );
			this.cmbPeriod.Items.Add( "2学期" );
			this.cmbPeriod.Items.Add( "3学期" );
			this.cmbPeriod.SelectedIndex = 0;

			// This extra first entry puts cmbUnit2 indexes one above those of cmbUnit1; in
			// UpdateData, index 0 means no second unit.
			this.cmbUnit2.Items.Add( "指定なし" );

			// 単元情報を取得
			var tmp = AppMainManeger.GetInstance().GetList( new PrintSetting()
			{
				BasicDataCode = BasicDataCode,
			} );

			// Sorted by UnitOrder so all four unit lists follow that order; FindNo depends on the
			// "number:name" text built below.
			this.PrintSettings = tmp.OrderBy( s => s.UnitOrder ).ToList();

			// 単元情報からデータを作る
			foreach( var s in this.PrintSettings )
			{
				this.cmbUnit1.Items.Add( s.UnitNumber + ":" + s.UnitName );
				this.cmbUnit2.Items.Add( s.UnitNumber + ":" + s.UnitName );
				this.cmbFromNumber.Items.Add( s.UnitNumber + ":" + s.UnitName );
				this.cmbToNumber.Items.Add( s.UnitNumber + ":" + s.UnitName );
				
			}

			this.cmbUnit1.SelectedIndex = 0;
			this.cmbUnit2.SelectedIndex = 0;
			this.cmbFromNumber.SelectedIndex = 0;
			this.cmbToNumber.SelectedIndex = 0;

			this.cmbViewpointSelection.Items.Add( "総合" );
			this.cmbViewpointSelection.Items.Add( "知識・技能" );
			this.cmbViewpointSelection.Items.Add( "思考・判断・表現" );
			this.cmbViewpointSelection.SelectedIndex = 0;

			// 評価／確定はオーダーのみタブでは非表示
			switch( (int)CurrentTargetModel.Instance.Material )
			{
				// Case 0 hides the evaluation/confirmation choice; WP keeps it visible but
				// disables it when WPKakunin is false.
				case 0: // オーダー
					this.grdEvalConf.Visibility = Visibility.Collapsed;
					break;

				case (int)Materials.TYPE.WP: // WordPrint
					// 評価／確定は設定により表示のオン／オフ
					if( !CurrentTargetModel.Instance.WPKakunin )
					{
						this.grdEvalConf.IsEnabled = false;
					}
					break;
				default:
					break;

			}

			// Set directly so the range starts as Semester whether or not the selection change
			// above reached its handler.
			RangeType = RANGE_TYPE.Semester;
			IsLoading = false;
		}

		private void radClass_Checked( object sender, RoutedEventArgs e )
		{
			this.btnClassSelection.IsEnabled = true;
			this.txtClass.IsEnabled = true;
			this.Classes = new int[]{ SelectedClass };

			UpdateData();
		}

		private void radGrade_Checked( object sender, RoutedEventArgs e )
		{
			this.btnClassSelection.IsEnabled = false;
			this.txtClass.IsEnabled = false;
			this.Classes = new int[] { };

			UpdateData();
		}

		private void radEvaluation_Checked( object sender, RoutedEventArgs e )
		{
			// Refresh only when the flag actually changes, so checking the same choice again does
			// not reload.
			if( this.IsConfirm == true )
			{
				this.IsConfirm = false;
				UpdateData();
			}

		}

		private void radConfirmation_Checked( object sender, RoutedEventArgs e )
		{
			if( this.IsConfirm == false )
			{
				this.IsConfirm = true;
				UpdateData();
			}

		}

		// クラス選択
		private void btnClassSelection_Click( object sender, RoutedEventArgs e )
		{
			// Blank class text falls back to the all-class string as the dialog default.
			string defaultClassStr = ClassDlg.CST_ALL_CLASS_STR;
			if( this.txtClass.Text.Trim() != string.Empty )
			{
				defaultClassStr = this.txtClass.Text;
			}

			// クラス選択ダイアログ表示
			ClassResult result = ClassDlg.Show( this.Grade, ClassSelectType.Single, defaultClassStr );


			// 選択キャンセル時
			if( result.ListClassName == null || result.ListClassName.Count == 0 )
			{
				return;
			}

			// Reached only when the dialog returned at least one name; a null or empty list counts
			// as cancel and leaves the classes unchanged.
			this.txtClass.Text = result.GetClassCSV();

			List<int> classList = new List<int>();
			foreach( string className in result.ListClassName )
			{
				classList.Add( DBOperation.GetClassNoFromClassName( Grade, className ) );
			}

			this.Classes = classList.ToArray();
			// First class remembered so that radClass_Checked can restore it.
			SelectedClass = Classes[0];
			UpdateData();
		}

		private void btnPrint_Click( object sender, RoutedEventArgs e )
		{
			Utility.PrintElement( this._parent.grdInputOperation );
		}

		private void btnSaveImage_Click( object sender, RoutedEventArgs e )
		{
			this._parent.CopyImage();
		}

		// 表示データをアップデートする
		private void cmb_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			UpdateData();
		}

		private void cmbAggregationRange_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			// Index 1 maps to UnitNumber (one or two single units) and index 2 to UnitRange (a
			// from/to span); only the controls of the chosen mode stay enabled. Any other index
			// returns without a refresh.
			switch( this.cmbAggregationRange.SelectedIndex )
			{
				case 0:
					this.cmbPeriod.IsEnabled = true;
					this.cmbUnit1.IsEnabled = false;
					this.cmbUnit2.IsEnabled = false;
					this.cmbFromNumber.IsEnabled = false;
					this.cmbToNumber.IsEnabled = false;
					RangeType = RANGE_TYPE.Semester;
					break;
				case 1:
					this.cmbPeriod.IsEnabled = false;
					this.cmbUnit1.IsEnabled = true;
					this.cmbUnit2.IsEnabled = true;
					this.cmbFromNumber.IsEnabled = false;
					this.cmbToNumber.IsEnabled = false;
					RangeType = RANGE_TYPE.UnitNumber;
					break;
				case 2:
					this.cmbPeriod.IsEnabled = false;
					this.cmbUnit1.IsEnabled = false;
					this.cmbUnit2.IsEnabled = false;
					this.cmbFromNumber.IsEnabled = true;
					this.cmbToNumber.IsEnabled = true;
					RangeType = RANGE_TYPE.UnitRange;
					break;
				default:
					return;
			}
			UpdateData();
		}


		public void UpdateData()
		{
			// Skips the refresh while Init is still filling the controls.
			if( IsLoading == true )
			{
				return;
			}

			try
			{
				var classes = Classes;
				int viewpoint = this.cmbViewpointSelection.SelectedIndex;
				// The wait cursor is set inside try, so finally clears it even if the parent
				// update throws.
				Mouse.OverrideCursor = Cursors.Wait;

				switch( this.RangeType )
				{
					case RANGE_TYPE.Semester:
						int period = this.cmbPeriod.SelectedIndex;
						this._parent.UpdateSemester( classes, viewpoint, period, this.IsConfirm );
						break;
					case RANGE_TYPE.UnitNumber:
						{
							List<int> unitNumber = new List<int>();
							// The second unit is added only past cmbUnit2's extra first entry:
							// index 0 sends one unit, index 3 sends two.
							unitNumber.Add( FindNo( this.cmbUnit1.SelectedItem.ToString() ) );
							if( this.cmbUnit2.SelectedIndex != 0 )
							{
								unitNumber.Add( FindNo( this.cmbUnit2.SelectedItem.ToString() ) );
							}
							this._parent.UpdateUnitNumber( classes, viewpoint, unitNumber.ToArray(), this.IsConfirm );
							break;
						}

					case RANGE_TYPE.UnitRange:
						int fromNumber = FindNo( this.cmbFromNumber.SelectedItem.ToString() );
						int toNumber = FindNo( this.cmbToNumber.SelectedItem.ToString() );
						this._parent.UpdateUnitRange( classes, viewpoint, fromNumber, toNumber, this.IsConfirm );
						break;
				}
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}

		/// <summary>
		/// Splits the entry on ':' and returns the UnitOrderDefault of the first print setting with
		/// the same unit name. For example, "4:Area" yields "4" and "Area" and looks up "Area"; the
		/// number part is ignored. Returns -1 when there are not exactly two parts (so a name
		/// containing ':' fails), when no name matches, or when the default order is null.
		/// </summary>
		private int FindNo( string str )
		{
			string[] data = str.Split( ':' );

			if( data.Length != 2 )
			{
				return -1;
			}

			var list =  this.PrintSettings.Where( s => s.UnitName == data[1] );

			if( list.Count() < 1 )
			{
				return -1;
			}

			int? result = list.First().UnitOrderDefault;

			if( result == null )
			{
				return -1;
			}
			return (int)result;
		}

		/// <summary>
		/// Asks the parent's main window to move to viewpoint input.
		/// </summary>
		private void btnTransition_Click( object sender, RoutedEventArgs e )
		{
			var window = this._parent.GetMainWindow();
			window.GoViewpointInput();
		}
	}
}
