using Lorrelix.ScrollControl;
using Lorrelix.View.SubT1;
using Lorrelix.View.SubT1.ViewPointView;
using Lorrelix.View.Utils;
using SQliteDatabase;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Lorrelix.View {
    /// <summary>
    /// ViewpointInputWprint.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewpointInputWprint : UserControl {
        private const string CST_VIEW_CHI = "知";
        private const string CST_VIEW_SHI = "思";
        private const string CST_FONT_MS = "ＭＳ ゴシック";
        private const double CST_CHK_WIDTH = 114;
		private const double CST_CHK_WIDTH_HK = 179;
        private const double CST_CHK_WIDTH_HY = 111;
        private const double CST_CHK_HEIGHT = 20;
        private const double CST_GRD_HEIGHT2 = 20;
        private const double CST_GRD_HEIGHT3 = 21;
        private const double CST_GRD_HEIGHT4 = 40;
		private const double CST_GRD_WIDTH_HK1 = 108;
		private const double CST_GRD_WIDTH_HK2 = 37;
		private const double CST_GRD_WIDTH_HK3 = 36;
        private const double CST_GRD_WIDTH_HY1 = 111;
        private const double CST_CHK_WIDTH2 = 18;
        private const double CST_FONT_SIZE1 = 14;
        private const double CST_FONT_SIZE3 = 9;
        private const double CST_FONT_SIZE4 = 11;
		private const double CST_FONT_SIZE5 = 10;
		private ObservableCollection<ViewPointItemWprintHKModel> ItemListHK = new ObservableCollection<ViewPointItemWprintHKModel>();
        private ObservableCollection<ViewPointItemWprintHModel> ItemListH = new ObservableCollection<ViewPointItemWprintHModel>();
        private ViewpointInputBase _parent = null;
        private Model.CurrentTargetModel _currentTargetModel;
        private List<ViewPointInputHeaderW> _lstViewPointInputHeaderInfo = null;
        private DataGridScrollSynchronizer _scrollSynchronizer = null;
        private bool IsLoaded = false;
        #region Grid用セル設定
        /// <summary>
        /// 前回のセルのX座標
        /// </summary>
        private int PrevX = -1;
        /// <summary>
        /// 前回のセルのY座標
        /// </summary>
        private int PrevY = -1;
        /// <summary>
        /// 現在のセルのX座標
        /// </summary>
        private int CurrentX = -1;
        /// <summary>
        /// 現在のセルのY座標
        /// </summary>
        private int CurrentY = -1;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent">親ビュー</param>
        public ViewpointInputWprint(ViewpointInputBase parent) {
            InitializeComponent();
            _parent = parent;
            _currentTargetModel = Model.CurrentTargetModel.Instance;
            this.stkHeader.Children.Clear();
        }
        #endregion

		#region コピーメソッド
		/// <summary>
		/// PrintDataのコピーを作る
		/// </summary>
		/// <param name="pd">元データ</param>
		/// <returns>新インスタンス</returns>
		private PrintData CopyPrintData(PrintData pd) {
			// A new instance is returned so the template can be reused for each inserted record
			// without sharing one object.
			PrintData newInstance = new PrintData() {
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
			return newInstance;
		}
		#endregion

        #region UserControlのイベント関数
        /// <summary>
        /// ユーザコントロールの初期化
        /// </summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベント</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            try {
                // Set first so IsVisibleChanged only reloads after the first load, not in addition
                // to it.
                this.IsLoaded = true;
                Mouse.OverrideCursor = Cursors.Wait;
                // With no material selected nothing is built, and the grid and scroll synchronizer
                // stay uncreated.
                if (_currentTargetModel.Material == Common.Materials.TYPE.NULL) {
                    return;
                }

                Init();
                List<object> lstControls = new List<object>();
                // The outer ScrollViewer is synchronized rather than scrViewerHeader itself, so
                // the header scrolls horizontally with the grid while its own bar stays hidden.
                lstControls.Add(this.scrViewerHeader.Parent);
                lstControls.Add(this.dgvViewPoint);
                this._scrollSynchronizer = new DataGridScrollSynchronizer(lstControls, SynchronizeDirection.Horizontal);

                ReDisplayViewPointInputDataW();
            } catch (Exception ex) {
                Log.Warn(ex);
                Dialog.Message.Show("例外発生 " + ex.Message, Dialog.MessageType.Information);
            } finally {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// ユーザコントロールのIsVisibleプロパティの値が変更
        /// </summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e">イベント</param>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if (IsLoaded == false) {
                return;
            }
            // Data is reloaded every time the view becomes visible again, which also discards
            // unsaved edits.
            if ((bool)e.NewValue == true) {
                try {
                    Mouse.OverrideCursor = Cursors.Wait;
                    ReDisplayViewPointInputDataW();
                } catch (Exception ex) {
                    Log.Warn(ex);
                    Dialog.Message.Show("例外発生 " + ex.Message, Dialog.MessageType.Information);
                } finally {
                    Mouse.OverrideCursor = null;
                }
            }
        }
        #endregion

        #region 初期化処理
        /// <summary>
        /// 初期化処理を行う
        /// </summary>
        private void Init() {
            int grade = _currentTargetModel.Grade;
            // Only grades 1 to 3 are shown as a number; anything else shows "?年".
            if (grade <= 0 || grade > 3) {
                this.txtGrade.Text = "?年";
            } else {
                this.txtGrade.Text = grade.ToString() + "年";
            }

            // Subject numbers 1 to 5 map to 0 to 4 here; others show "??".
            int subject = _currentTargetModel.Subject - 1;
            if (subject < 0 || subject > 4) {
                this.txtSubject.Text = "??";
            } else {
                this.txtSubject.Text = _currentTargetModel.SubjectString;
            }
        }

        /// <summary>
        /// ヘッダを作成する
        /// </summary>
        /// <param name="semesterKind">学期種類</param>
        /// <returns>ヘッダ情報</returns>
        private List<ViewPointInputHeaderW> MakeHeader(Common.SemesterPeriod.SemesterType semesterKind, bool displayKakunin) {
            List<ViewPointInputHeaderW> lstHeaderInfo = new List<ViewPointInputHeaderW>();
            var base_material = DBOperation.BasicMaterial.WprintHyouka;
            var subject_no = _currentTargetModel.Subject;
            var semester = (int)semesterKind;
            var grade = _currentTargetModel.Grade;
            // The year passed to the header query is fixed at 2023, as is the year in the grade
            // setting lookup below.
            var nendo = 2023;
            List<DBIO.ViewPointHeaderInfoForSingakusya> headerInfoList = DBOperation.GetViewPointHeaderInfoForSingakusya(
                1, base_material, subject_no, semester, grade, nendo);
            int count = 1;
            foreach (var headerInfo in headerInfoList) {
                // The returned array is read at index 0 and 1. Full marks for a unit are the sum
                // over both print codes.
                var printCodeArray = DBOperation.GetPrintCodeFromBasicCode(headerInfo.BasicCode, headerInfo.UnitOrder);
                string printCode = printCodeArray[0];
                List<DBIO.ViewPointFullScore> viewPointFullScoreHyoukaList = DBOperation.GetViewPointFullScore(headerInfo.BasicCode, printCode);
                printCode = printCodeArray[1];
                List<DBIO.ViewPointFullScore> viewPointFullScoreHyoukaList2 = DBOperation.GetViewPointFullScore(headerInfo.BasicCode, printCode);

                List<DBIO.ViewPointFullScore> viewPointFullScoreKakuninList = new List<DBIO.ViewPointFullScore>();
                List<DBIO.ViewPointFullScore> viewPointFullScoreKakuninList2 = new List<DBIO.ViewPointFullScore>();

				// Confirmation full marks are looked up only when they will be displayed and the
				// grade setting for the year, grade and subject exists; otherwise the lists stay
				// empty and sum to 0.
				if (IsWprintWithKakunin() && displayKakunin) {
					var grades = AppMainManeger.GetInstance().GetList<GradeSetting>(new GradeSetting() {
						Year = 2023,
						Grade = grade,
						Subject = Common.SubjectSetting.Instance.GetString(subject_no, Common.SubjectSetting.STRING_TYPE.NAME)
					});
					var basic_material = "";
					if (grades.Count > 0) {
						basic_material = grades.First().BasicDataCode2;
						printCodeArray = DBOperation.GetPrintCodeFromBasicCode(basic_material, headerInfo.UnitOrder);
						printCode = printCodeArray[0];
						viewPointFullScoreKakuninList = DBOperation.GetViewPointFullScore(basic_material, printCode);
						printCode = printCodeArray[1];
						viewPointFullScoreKakuninList2 = DBOperation.GetViewPointFullScore(basic_material, printCode);
					}
				}

                int knowledgeFullScoreHyouka = 0;
                int thinkingFullScoreHyouka = 0;
                foreach (var viewPointFullScore in viewPointFullScoreHyoukaList) {
                    // Only knowledge and thinking entries are summed; entries for other views do
                    // not contribute to full marks.
                    if (viewPointFullScore.View == CST_VIEW_CHI) {
                        knowledgeFullScoreHyouka += viewPointFullScore.FullScore;
                    }
                    if (viewPointFullScore.View == CST_VIEW_SHI) {
                        thinkingFullScoreHyouka += viewPointFullScore.FullScore;
                    }
                }
                foreach (var viewPointFullScore in viewPointFullScoreHyoukaList2) {
                    if (viewPointFullScore.View == CST_VIEW_CHI) {
                        knowledgeFullScoreHyouka += viewPointFullScore.FullScore;
                    }
                    if (viewPointFullScore.View == CST_VIEW_SHI) {
                        thinkingFullScoreHyouka += viewPointFullScore.FullScore;
                    }
                }

                int knowledgeFullScoreKakunin = 0;
                int thinkingFullScoreKakunin = 0;
                if (IsWprintWithKakunin()) {
                    foreach (var viewPointFullScore in viewPointFullScoreKakuninList) {
                        if (viewPointFullScore.View == CST_VIEW_CHI) {
                            knowledgeFullScoreKakunin += viewPointFullScore.FullScore;
                        }
                        if (viewPointFullScore.View == CST_VIEW_SHI) {
                            thinkingFullScoreKakunin += viewPointFullScore.FullScore;
                        }
                    }
                    foreach (var viewPointFullScore in viewPointFullScoreKakuninList2) {
                        if (viewPointFullScore.View == CST_VIEW_CHI) {
                            knowledgeFullScoreKakunin += viewPointFullScore.FullScore;
                        }
                        if (viewPointFullScore.View == CST_VIEW_SHI) {
                            thinkingFullScoreKakunin += viewPointFullScore.FullScore;
                        }
                    }

                } else {
                    // -1 marks "no confirmation sheet" for this material, as opposed to 0, which
                    // means one exists but nothing was found.
                    knowledgeFullScoreKakunin = -1;
                    thinkingFullScoreKakunin = -1;
                }

                ViewPointInputHeaderW headerInfoW = new ViewPointInputHeaderW();
                headerInfoW.BasicCode = headerInfo.BasicCode;
                headerInfoW.Semester = headerInfo.Semester;
                headerInfoW.UnitNumber = headerInfo.UnitNumber;
                headerInfoW.UnitName = headerInfo.UnitName;
                headerInfoW.UnitOrder = headerInfo.UnitOrder;
                headerInfoW.FullScoreHyoukaKnowledge = knowledgeFullScoreHyouka;
                headerInfoW.FullScoreHyoukaThinking = thinkingFullScoreHyouka;
                headerInfoW.FullScoreKakuninKnowledge = knowledgeFullScoreKakunin;
                headerInfoW.FullScoreKakuninThinking = thinkingFullScoreKakunin;
                lstHeaderInfo.Add(headerInfoW);
                StackPanel stkSingleHeaderControl = null;
                if (IsWprintWithKakunin() && displayKakunin) {
                    // The header panel layout must match the grid columns chosen in
                    // ReDisplayViewPointInputDataW, which use the same condition.
                    stkSingleHeaderControl = CreateHeaderControlWpWithKakunin(count, headerInfo);
                } else {
                    stkSingleHeaderControl = CreateHeaderControlWp(count, headerInfo);
                }
                
                this.stkHeader.Children.Add(stkSingleHeaderControl);
                count++;
            }
            // 末尾項数を置いておくスペース
            var stkLast = new StackPanel();
            stkLast.Width = 100;
            this.stkHeader.Children.Add(stkLast);
            return lstHeaderInfo;
        }

		/// <summary>
		/// ヘッダ部コントロール作成 (評価・確認)
		/// </summary>
		/// <param name="count">総合の回数</param>
		/// <param name="wprint">ヘッダ情報</param>
		/// <returns>コントロールのスタックパネル</returns>
		private StackPanel CreateHeaderControlWpWithKakunin(int count, DBIO.ViewPointHeaderInfoForSingakusya wprint) {
			StackPanel stkSingleHeaderControl = new StackPanel();
			// "0##" pads the count to three digits, e.g. 7 becomes "007". DeleteControlName
			// rebuilds exactly this form from 1 upward, so the count must start at 1 and rise by
			// one.
			stkSingleHeaderControl.Name = "stkOn" + count.ToString("0##");
			stkSingleHeaderControl.Orientation = Orientation.Vertical;
			stkSingleHeaderControl.Margin = new Thickness(0);
			this.stkHeader.RegisterName(stkSingleHeaderControl.Name, stkSingleHeaderControl);
			#region 学期
			TextBlock txtActivityPeriod = new TextBlock();
			txtActivityPeriod.Text = wprint.Semester.ToString();
			txtActivityPeriod.VerticalAlignment = VerticalAlignment.Center;
			txtActivityPeriod.HorizontalAlignment = HorizontalAlignment.Center;
			txtActivityPeriod.FontFamily = new FontFamily(CST_FONT_MS);
			txtActivityPeriod.FontSize = CST_FONT_SIZE1;
			Border bdrActivityPeriod = new Border();
			bdrActivityPeriod.BorderBrush = Brushes.Black;
			bdrActivityPeriod.BorderThickness = new Thickness(0, 1, 1, 0);
			bdrActivityPeriod.Height = CST_CHK_HEIGHT;
			bdrActivityPeriod.Width = CST_CHK_WIDTH_HK;
			bdrActivityPeriod.Child = txtActivityPeriod;
			stkSingleHeaderControl.Children.Add(bdrActivityPeriod);
			#endregion

			#region 回数
			TextBlock txtNumberOfTimes = new TextBlock();
			txtNumberOfTimes.Text = wprint.UnitNumber.ToString() + "回";
			txtNumberOfTimes.VerticalAlignment = VerticalAlignment.Center;
			txtNumberOfTimes.HorizontalAlignment = HorizontalAlignment.Center;
			txtNumberOfTimes.FontFamily = new FontFamily(CST_FONT_MS);
			txtNumberOfTimes.FontSize = CST_FONT_SIZE1;
			Border bdrNumberOfTimes = new Border();
			bdrNumberOfTimes.BorderBrush = Brushes.Black;
			bdrNumberOfTimes.BorderThickness = new Thickness(0, 1, 1, 0);
			bdrNumberOfTimes.Height = CST_CHK_HEIGHT;
			bdrNumberOfTimes.Width = CST_CHK_WIDTH_HK;
			bdrNumberOfTimes.Child = txtNumberOfTimes;
			stkSingleHeaderControl.Children.Add(bdrNumberOfTimes);
			#endregion

			#region 単元名
			TextBlock txtUnitName = new TextBlock();
			txtUnitName.Text = wprint.UnitName;
			txtUnitName.TextAlignment = TextAlignment.Center;
			txtUnitName.VerticalAlignment = VerticalAlignment.Center;
			txtUnitName.HorizontalAlignment = HorizontalAlignment.Center;
			// Names over 10 characters get a smaller font and a tooltip with the full text, since
			// the header width is fixed.
			if (txtUnitName.Text.Length <= 10) {
				txtUnitName.FontSize = CST_FONT_SIZE4;
			} else {
				txtUnitName.FontSize = CST_FONT_SIZE5;
				txtUnitName.ToolTip = txtUnitName.Text;
			}
			Border bdrUnitName = new Border();
			bdrUnitName.BorderBrush = Brushes.Black;
			bdrUnitName.BorderThickness = new Thickness(0, 1, 1, 1);
			bdrUnitName.Height = CST_GRD_HEIGHT3;
			bdrUnitName.Width = CST_CHK_WIDTH_HK;
			bdrUnitName.Child = txtUnitName;
			stkSingleHeaderControl.Children.Add(bdrUnitName);
			#endregion

			#region 学力調査プリントラベル
			Grid hyokaSinnpannGrid = new Grid();
			hyokaSinnpannGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(CST_GRD_WIDTH_HK1) });
			hyokaSinnpannGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(70) });
			Label lblHeaderHyoukaSarced = new Label();
			lblHeaderHyoukaSarced.Content = "評価プリント";
			lblHeaderHyoukaSarced.FontFamily = new FontFamily(CST_FONT_MS);
			lblHeaderHyoukaSarced.FontSize = CST_FONT_SIZE5;
			lblHeaderHyoukaSarced.HorizontalAlignment = HorizontalAlignment.Center;
			Border bdrHeaderHyoukaSarced = new Border();
			bdrHeaderHyoukaSarced.SetValue(Grid.ColumnProperty, 0);
			bdrHeaderHyoukaSarced.SetValue(Grid.RowProperty, 0);
			bdrHeaderHyoukaSarced.BorderBrush = Brushes.Black;
			bdrHeaderHyoukaSarced.Background = Brushes.LemonChiffon;
			bdrHeaderHyoukaSarced.BorderThickness = new Thickness(0, 0, 1, 1);
			bdrHeaderHyoukaSarced.Height = CST_CHK_HEIGHT;
			bdrHeaderHyoukaSarced.Width = CST_GRD_WIDTH_HK1;
			bdrHeaderHyoukaSarced.Child = lblHeaderHyoukaSarced;
			Label lblHeaderKakuninSarced = new Label();
			lblHeaderKakuninSarced.Content = "確認プリント";
			lblHeaderKakuninSarced.FontFamily = new FontFamily(CST_FONT_MS);
			lblHeaderKakuninSarced.FontSize = CST_FONT_SIZE3;
			lblHeaderKakuninSarced.HorizontalAlignment = HorizontalAlignment.Center;
			Border bdrHeaderKakuninSarced = new Border();
			bdrHeaderKakuninSarced.SetValue(Grid.ColumnProperty, 1);
			bdrHeaderKakuninSarced.SetValue(Grid.RowProperty, 0);
			bdrHeaderHyoukaSarced.BorderBrush = Brushes.Black;
			bdrHeaderKakuninSarced.BorderThickness = new Thickness(0, 0, 1, 1);
			bdrHeaderKakuninSarced.Height = CST_CHK_HEIGHT;
			bdrHeaderKakuninSarced.Width = 70;
			bdrHeaderKakuninSarced.Child = lblHeaderKakuninSarced;
			hyokaSinnpannGrid.Children.Add(bdrHeaderHyoukaSarced);
			hyokaSinnpannGrid.Children.Add(bdrHeaderKakuninSarced);
			Border bdrHeaderSarced = new Border();
			bdrHeaderSarced.BorderBrush = Brushes.Black;
			bdrHeaderSarced.BorderThickness = new Thickness(0, 0, 1, 1);
			bdrHeaderSarced.Height = CST_CHK_HEIGHT;
			bdrHeaderSarced.Width = CST_CHK_WIDTH_HK;
			bdrHeaderSarced.Child = hyokaSinnpannGrid;
			stkSingleHeaderControl.Children.Add(bdrHeaderSarced);
			#endregion

			#region 得点
			Grid scoreGrid = new Grid();
			RowDefinition[] rowDefsScore = new RowDefinition[] {
				new RowDefinition()
			};
			rowDefsScore[0].Height = new GridLength(CST_GRD_HEIGHT4);
			ColumnDefinition[] columnDefsScore = new ColumnDefinition[] {
				new ColumnDefinition(),
				new ColumnDefinition(),
				new ColumnDefinition(),
				new ColumnDefinition(),
				new ColumnDefinition()
			};
			columnDefsScore[0].Width = new GridLength(CST_GRD_WIDTH_HK3);
			columnDefsScore[1].Width = new GridLength(CST_GRD_WIDTH_HK3);
			columnDefsScore[2].Width = new GridLength(CST_GRD_WIDTH_HK3);
			// Five equal 36-wide columns: evaluation knowledge, thinking and subjective, then
			// confirmation knowledge and thinking, matching the HK cell views.
			columnDefsScore[3].Width = new GridLength(CST_GRD_WIDTH_HK3);
			columnDefsScore[4].Width = new GridLength(CST_GRD_WIDTH_HK3);
			scoreGrid.ColumnDefinitions.Add(columnDefsScore[0]);
			scoreGrid.ColumnDefinitions.Add(columnDefsScore[1]);
			scoreGrid.ColumnDefinitions.Add(columnDefsScore[2]);
			scoreGrid.ColumnDefinitions.Add(columnDefsScore[3]);
			scoreGrid.ColumnDefinitions.Add(columnDefsScore[4]);

			TextBlock txtPerspective1Hyoka = new TextBlock();
			txtPerspective1Hyoka.Text = "知識\r\n技能";
			txtPerspective1Hyoka.TextAlignment = TextAlignment.Center;
			txtPerspective1Hyoka.VerticalAlignment = VerticalAlignment.Center;
			txtPerspective1Hyoka.HorizontalAlignment = HorizontalAlignment.Center;
			txtPerspective1Hyoka.FontFamily = new FontFamily(CST_FONT_MS);
			txtPerspective1Hyoka.FontSize = CST_FONT_SIZE5;
			Border bdrPerspective1Hyoka = new Border();
			bdrPerspective1Hyoka.SetValue(Grid.ColumnProperty, 0);
			bdrPerspective1Hyoka.SetValue(Grid.RowProperty, 0);
			bdrPerspective1Hyoka.BorderBrush = Brushes.Black;
			bdrPerspective1Hyoka.BorderThickness = new Thickness(0, 0, 1, 1);
			bdrPerspective1Hyoka.Height = 39;
			bdrPerspective1Hyoka.Width = CST_GRD_WIDTH_HK3;
			bdrPerspective1Hyoka.Child = txtPerspective1Hyoka;

			Label lblPerspective2Hyoka = new Label();
			lblPerspective2Hyoka.Content = "思考\r\n判断\r\n表現";
			lblPerspective2Hyoka.FontFamily = new FontFamily(CST_FONT_MS);
			lblPerspective2Hyoka.FontSize = CST_FONT_SIZE5;
			lblPerspective2Hyoka.HorizontalAlignment = HorizontalAlignment.Center;
			Border bdrPerspective2Hyoka = new Border();
			bdrPerspective2Hyoka.SetValue(Grid.ColumnProperty, 1);
			bdrPerspective2Hyoka.SetValue(Grid.RowProperty, 0);
			bdrPerspective2Hyoka.BorderBrush = Brushes.Black;
			bdrPerspective2Hyoka.BorderThickness = new Thickness(0, 0, 1, 1);
			bdrPerspective2Hyoka.Height = 39;
			bdrPerspective2Hyoka.Width = CST_GRD_WIDTH_HK3;
			bdrPerspective2Hyoka.Child = lblPerspective2Hyoka;

			TextBlock txtPerspective3Hyoka = new TextBlock();
			txtPerspective3Hyoka.Text = "主体的";
			txtPerspective3Hyoka.TextAlignment = TextAlignment.Center;
			txtPerspective3Hyoka.VerticalAlignment = VerticalAlignment.Center;
			txtPerspective3Hyoka.HorizontalAlignment = HorizontalAlignment.Center;
			txtPerspective3Hyoka.FontFamily = new FontFamily(CST_FONT_MS);
			txtPerspective3Hyoka.FontSize = CST_FONT_SIZE5;
			Border bdrPerspective3Hyoka = new Border();
			bdrPerspective3Hyoka.SetValue(Grid.ColumnProperty, 2);
			bdrPerspective3Hyoka.SetValue(Grid.RowProperty, 0);
			bdrPerspective3Hyoka.BorderBrush = Brushes.Black;
			bdrPerspective3Hyoka.BorderThickness = new Thickness(0, 0, 1, 1);
			bdrPerspective3Hyoka.Height = 39;
			bdrPerspective3Hyoka.Width = CST_GRD_WIDTH_HK3;
			bdrPerspective3Hyoka.Child = txtPerspective3Hyoka;

			TextBlock txtPerspective1Kakunin = new TextBlock();
			txtPerspective1Kakunin.Text = "知識\r\n技能";
			txtPerspective1Kakunin.TextAlignment = TextAlignment.Center;
			txtPerspective1Kakunin.VerticalAlignment = VerticalAlignment.Center;
			txtPerspective1Kakunin.HorizontalAlignment = HorizontalAlignment.Center;
			txtPerspective1Kakunin.FontFamily = new FontFamily(CST_FONT_MS);
			txtPerspective1Kakunin.FontSize = CST_FONT_SIZE5;
			Border bdrPerspective1Kakunin = new Border();
			bdrPerspective1Kakunin.SetValue(Grid.ColumnProperty, 3);
			bdrPerspective1Kakunin.SetValue(Grid.RowProperty, 0);
			bdrPerspective1Kakunin.BorderBrush = Brushes.Black;
			bdrPerspective1Kakunin.BorderThickness = new Thickness(0, 0, 1, 1);
			bdrPerspective1Kakunin.Height = 39;
			bdrPerspective1Kakunin.Width = CST_GRD_WIDTH_HK3;
			bdrPerspective1Kakunin.Child = txtPerspective1Kakunin;

			Label lblPerspective2Kakunin = new Label();
			lblPerspective2Kakunin.Content = "思考\r\n判断\r\n表現";
			lblPerspective2Kakunin.FontFamily = new FontFamily(CST_FONT_MS);
			lblPerspective2Kakunin.FontSize = CST_FONT_SIZE5;
			lblPerspective2Kakunin.HorizontalAlignment = HorizontalAlignment.Center;
			Border bdrPerspective2Kakunin = new Border();
			bdrPerspective2Kakunin.SetValue(Grid.ColumnProperty, 4);
			bdrPerspective2Kakunin.SetValue(Grid.RowProperty, 0);
			bdrPerspective2Kakunin.BorderBrush = Brushes.Black;
			bdrPerspective2Kakunin.BorderThickness = new Thickness(0, 0, 1, 1);
			bdrPerspective2Kakunin.Height = 39;
			bdrPerspective2Kakunin.Width = CST_GRD_WIDTH_HK3;
			bdrPerspective2Kakunin.Child = lblPerspective2Kakunin;

			scoreGrid.Children.Add(bdrPerspective1Hyoka);
			scoreGrid.Children.Add(bdrPerspective2Hyoka);
			scoreGrid.Children.Add(bdrPerspective3Hyoka);
			scoreGrid.Children.Add(bdrPerspective1Kakunin);
			scoreGrid.Children.Add(bdrPerspective2Kakunin);
			Border bdrScore = new Border();
			bdrScore.BorderBrush = Brushes.Black;
			bdrScore.BorderThickness = new Thickness(0, 0, 1, 1);
			bdrScore.Height = 39;
			bdrScore.Width = CST_CHK_WIDTH_HK;
			bdrScore.Child = scoreGrid;
			stkSingleHeaderControl.Children.Add(bdrScore);
			#endregion

			return stkSingleHeaderControl;
		}

		/// <summary>
		/// ヘッダ部コントロール作成 (評価)
		/// </summary>
		/// <param name="count">総合の回数</param>
		/// <param name="wprint">ヘッダ情報</param>
		/// <returns>コントロールのスタックパネル</returns>
		private StackPanel CreateHeaderControlWp(int count, DBIO.ViewPointHeaderInfoForSingakusya wprint) {
            StackPanel stkSingleHeaderControl = new StackPanel();
            stkSingleHeaderControl.Name = "stkOn" + count.ToString("0##");
            stkSingleHeaderControl.Orientation = Orientation.Vertical;
            stkSingleHeaderControl.Margin = new Thickness(0);
            this.stkHeader.RegisterName(stkSingleHeaderControl.Name, stkSingleHeaderControl);
            #region 学期
            TextBlock txtActivityPeriod = new TextBlock();
            txtActivityPeriod.Text = wprint.Semester.ToString();
            txtActivityPeriod.VerticalAlignment = VerticalAlignment.Center;
            txtActivityPeriod.HorizontalAlignment = HorizontalAlignment.Center;
            txtActivityPeriod.FontFamily = new FontFamily(CST_FONT_MS);
            txtActivityPeriod.FontSize = CST_FONT_SIZE1;
            Border bdrActivityPeriod = new Border();
            bdrActivityPeriod.BorderBrush = Brushes.Black;
            bdrActivityPeriod.BorderThickness = new Thickness(0, 1, 1, 0);
            bdrActivityPeriod.Height = CST_CHK_HEIGHT;
            bdrActivityPeriod.Width = CST_CHK_WIDTH_HY;
            bdrActivityPeriod.Child = txtActivityPeriod;
            stkSingleHeaderControl.Children.Add(bdrActivityPeriod);
            #endregion

            #region 回数
            TextBlock txtNumberOfTimes = new TextBlock();
            txtNumberOfTimes.Text = wprint.UnitNumber.ToString() + "回";
            txtNumberOfTimes.VerticalAlignment = VerticalAlignment.Center;
            txtNumberOfTimes.HorizontalAlignment = HorizontalAlignment.Center;
            txtNumberOfTimes.FontFamily = new FontFamily(CST_FONT_MS);
            txtNumberOfTimes.FontSize = CST_FONT_SIZE1;
            Border bdrNumberOfTimes = new Border();
            bdrNumberOfTimes.BorderBrush = Brushes.Black;
            bdrNumberOfTimes.BorderThickness = new Thickness(0, 1, 1, 0);
            bdrNumberOfTimes.Height = CST_CHK_HEIGHT;
            bdrNumberOfTimes.Width = CST_CHK_WIDTH_HY;
            bdrNumberOfTimes.Child = txtNumberOfTimes;
            stkSingleHeaderControl.Children.Add(bdrNumberOfTimes);
            #endregion

            #region 単元名
            TextBlock txtUnitName = new TextBlock();
            txtUnitName.Text = wprint.UnitName;
            txtUnitName.TextAlignment = TextAlignment.Center;
            txtUnitName.VerticalAlignment = VerticalAlignment.Center;
            txtUnitName.HorizontalAlignment = HorizontalAlignment.Center;
            if (txtUnitName.Text.Length <= 10) {
                txtUnitName.FontSize = CST_FONT_SIZE4;
            } else {
                txtUnitName.FontSize = CST_FONT_SIZE5;
                txtUnitName.ToolTip = txtUnitName.Text;
            }
            Border bdrUnitName = new Border();
            bdrUnitName.BorderBrush = Brushes.Black;
            bdrUnitName.BorderThickness = new Thickness(0, 1, 1, 1);
            bdrUnitName.Height = CST_GRD_HEIGHT3;
            bdrUnitName.Width = CST_GRD_WIDTH_HY1;
            bdrUnitName.Child = txtUnitName;
            stkSingleHeaderControl.Children.Add(bdrUnitName);
            #endregion

            #region 学力調査プリントラベル
            Grid hyokaSinnpannGrid = new Grid();
            
            hyokaSinnpannGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(CST_GRD_WIDTH_HY1 - 1) });
            Label lblHeaderHyoukaSarced = new Label();
            lblHeaderHyoukaSarced.Content = "評価プリント";
            lblHeaderHyoukaSarced.FontFamily = new FontFamily(CST_FONT_MS);
            lblHeaderHyoukaSarced.FontSize = CST_FONT_SIZE5;
            lblHeaderHyoukaSarced.HorizontalAlignment = HorizontalAlignment.Center;
            Border bdrHeaderHyoukaSarced = new Border();
            bdrHeaderHyoukaSarced.SetValue(Grid.ColumnProperty, 0);
            bdrHeaderHyoukaSarced.SetValue(Grid.RowProperty, 0);
            bdrHeaderHyoukaSarced.BorderBrush = Brushes.Black;
            bdrHeaderHyoukaSarced.Background = Brushes.LemonChiffon;
            bdrHeaderHyoukaSarced.BorderThickness = new Thickness(0, 0, 1, 1);
            bdrHeaderHyoukaSarced.Height = CST_CHK_HEIGHT;
            bdrHeaderHyoukaSarced.Width = CST_GRD_WIDTH_HY1;
            bdrHeaderHyoukaSarced.Child = lblHeaderHyoukaSarced;
            hyokaSinnpannGrid.Children.Add(bdrHeaderHyoukaSarced);
            Border bdrHeaderSarced = new Border();
            bdrHeaderSarced.BorderBrush = Brushes.Black;
            bdrHeaderSarced.BorderThickness = new Thickness(0, 0, 1, 1);
            bdrHeaderSarced.Height = CST_CHK_HEIGHT;
            bdrHeaderSarced.Width = CST_CHK_WIDTH_HY;
            bdrHeaderSarced.Child = hyokaSinnpannGrid;
            stkSingleHeaderControl.Children.Add(bdrHeaderSarced);
            #endregion

            #region 得点
            Grid scoreGrid = new Grid();
            RowDefinition[] rowDefsScore = new RowDefinition[] {
                new RowDefinition()
            };
            rowDefsScore[0].Height = new GridLength(CST_GRD_HEIGHT4);
            ColumnDefinition[] columnDefsScore = new ColumnDefinition[] {
                new ColumnDefinition(),
                new ColumnDefinition(),
                new ColumnDefinition()
            };
            // The three evaluation columns, which must line up with the
            // ViewPointItemWprintHScoreView cells below this header.
            columnDefsScore[0].Width = new GridLength(CST_GRD_WIDTH_HK2);
            columnDefsScore[1].Width = new GridLength(CST_GRD_WIDTH_HK2);
            columnDefsScore[2].Width = new GridLength(CST_GRD_WIDTH_HK2);
            scoreGrid.ColumnDefinitions.Add(columnDefsScore[0]);
            scoreGrid.ColumnDefinitions.Add(columnDefsScore[1]);
            scoreGrid.ColumnDefinitions.Add(columnDefsScore[2]);
            TextBlock txtPerspective1Hyoka = new TextBlock();
            txtPerspective1Hyoka.Text = "知識\r\n技能";
            txtPerspective1Hyoka.TextAlignment = TextAlignment.Center;
            txtPerspective1Hyoka.VerticalAlignment = VerticalAlignment.Center;
            txtPerspective1Hyoka.HorizontalAlignment = HorizontalAlignment.Center;
            txtPerspective1Hyoka.FontFamily = new FontFamily(CST_FONT_MS);
            txtPerspective1Hyoka.FontSize = CST_FONT_SIZE5;
            Border bdrPerspective1Hyoka = new Border();
            bdrPerspective1Hyoka.SetValue(Grid.ColumnProperty, 0);
            bdrPerspective1Hyoka.SetValue(Grid.RowProperty, 0);
            bdrPerspective1Hyoka.BorderBrush = Brushes.Black;
            bdrPerspective1Hyoka.BorderThickness = new Thickness(0, 0, 1, 1);
            bdrPerspective1Hyoka.Height = 39;
            bdrPerspective1Hyoka.Width = CST_GRD_WIDTH_HK2;
            bdrPerspective1Hyoka.Child = txtPerspective1Hyoka;
            Label lblPerspective2Hyoka = new Label();
            lblPerspective2Hyoka.Content = "思考\r\n判断\r\n表現";
            lblPerspective2Hyoka.FontFamily = new FontFamily(CST_FONT_MS);
            lblPerspective2Hyoka.FontSize = CST_FONT_SIZE5;
            lblPerspective2Hyoka.HorizontalAlignment = HorizontalAlignment.Center;
            Border bdrPerspective2Hyoka = new Border();
            bdrPerspective2Hyoka.SetValue(Grid.ColumnProperty, 1);
            bdrPerspective2Hyoka.SetValue(Grid.RowProperty, 0);
            bdrPerspective2Hyoka.BorderBrush = Brushes.Black;
            bdrPerspective2Hyoka.BorderThickness = new Thickness(0, 0, 1, 1);
            bdrPerspective2Hyoka.Height = 39;
            bdrPerspective2Hyoka.Width = CST_GRD_WIDTH_HK3;
            bdrPerspective2Hyoka.Child = lblPerspective2Hyoka;
            TextBlock txtPerspective3Hyoka = new TextBlock();
            txtPerspective3Hyoka.Text = "主体的";
            txtPerspective3Hyoka.TextAlignment = TextAlignment.Center;
            txtPerspective3Hyoka.VerticalAlignment = VerticalAlignment.Center;
            txtPerspective3Hyoka.HorizontalAlignment = HorizontalAlignment.Center;
            txtPerspective3Hyoka.FontFamily = new FontFamily(CST_FONT_MS);
            txtPerspective3Hyoka.FontSize = CST_FONT_SIZE5;
            Border bdrPerspective3Hyoka = new Border();
            bdrPerspective3Hyoka.SetValue(Grid.ColumnProperty, 2);
            bdrPerspective3Hyoka.SetValue(Grid.RowProperty, 0);
            bdrPerspective3Hyoka.BorderBrush = Brushes.Black;
            bdrPerspective3Hyoka.BorderThickness = new Thickness(0, 0, 1, 1);
            bdrPerspective3Hyoka.Height = 39;
            bdrPerspective3Hyoka.Width = CST_GRD_WIDTH_HK2;
            bdrPerspective3Hyoka.Child = txtPerspective3Hyoka;
            scoreGrid.Children.Add(bdrPerspective1Hyoka);
            scoreGrid.Children.Add(bdrPerspective2Hyoka);
            scoreGrid.Children.Add(bdrPerspective3Hyoka);
            Border bdrScore = new Border();
            bdrScore.BorderBrush = Brushes.Black;
            bdrScore.BorderThickness = new Thickness(0, 0, 1, 1);
            bdrScore.Height = 39;
            bdrScore.Width = CST_CHK_WIDTH_HY;
            bdrScore.Child = scoreGrid;
            stkSingleHeaderControl.Children.Add(bdrScore);
            #endregion

            return stkSingleHeaderControl;
        }

        /// <summary>
        /// 表示データを作成する
        /// </summary>
        private void MakeHeaderForGridHK() {
            #region ヘッダ
            // 動的に列を生成するため、一旦フリーズしている列以外を削除する
            while (true) {
                DataGridColumn dgCol = this.dgvViewPoint.Columns[this.dgvViewPoint.Columns.Count - 1];
                if (dgCol.IsFrozen == true) {
                    break;
                }
                this.dgvViewPoint.Columns.Remove(dgCol);
            }

            int iHeaderCount = 0;
            foreach (ViewPointInputHeaderW headerInfoW in _lstViewPointInputHeaderInfo) {
                DataGridTemplateColumn column = new DataGridTemplateColumn();
                ViewPointViewHeaderWprintHK viewHeader = new ViewPointViewHeaderWprintHK();
                viewHeader.ItemKnowageH.Text = headerInfoW.FullScoreHyoukaKnowledge.ToString() ?? "";
                viewHeader.ItemThinkingH.Text = headerInfoW.FullScoreHyoukaThinking.ToString() ?? "";
                // Subjective full marks are shown as stored text, not summed here.
                viewHeader.ItemSubjectiveH.Text = headerInfoW.FullScoreHyoukaIndependent ?? "";
                viewHeader.ItemKnowageK.Text = headerInfoW.FullScoreKakuninKnowledge.ToString() ?? "";
                viewHeader.ItemThinkingK.Text = headerInfoW.FullScoreKakuninThinking.ToString() ?? "";
                column.Header = viewHeader;
				// 表示
				DataTemplate dataTemplateView = new DataTemplate();
				var viewScoreWprintScoreView = new FrameworkElementFactory(typeof(ViewPointItemWprintHKScoreView));
				// Column i binds to Scores[i], so the header list order and the order of each
				// student's Scores must stay identical.
				viewScoreWprintScoreView.SetBinding(DataContextProperty, new Binding("Scores[" + iHeaderCount.ToString() + "]"));
				dataTemplateView.VisualTree = viewScoreWprintScoreView;
				column.CellTemplate = dataTemplateView;
				// 編集
				DataTemplate dataTemplateEdit = new DataTemplate();
				var viewScoreWprintScoreEdit = new FrameworkElementFactory(typeof(ViewPointItemWprintHKScoreEdit));
				viewScoreWprintScoreEdit.SetBinding(DataContextProperty, new Binding("Scores[" + iHeaderCount.ToString() + "]"));
				dataTemplateEdit.VisualTree = viewScoreWprintScoreEdit;
				column.CellEditingTemplate = dataTemplateEdit;
				this.dgvViewPoint.Columns.Add(column);
				iHeaderCount++;
			}
			#endregion
		}

		/// <summary>
		/// 表示データを作成する
		/// </summary>
		private void MakeHeaderForGridH() {
			#region ヘッダ
			// 動的に列を生成するため、一旦フリーズしている列以外を削除する
			while (true) {
				DataGridColumn dgCol = this.dgvViewPoint.Columns[this.dgvViewPoint.Columns.Count - 1];
				if (dgCol.IsFrozen == true) {
					break;
				}
				this.dgvViewPoint.Columns.Remove(dgCol);
			}

			int iHeaderCount = 0;
			foreach (ViewPointInputHeaderW headerInfoW in _lstViewPointInputHeaderInfo) {
				DataGridTemplateColumn column = new DataGridTemplateColumn();
				ViewPointViewHeaderWprintH viewHeader = new ViewPointViewHeaderWprintH();
				viewHeader.ItemKnowageH.Text = headerInfoW.FullScoreHyoukaKnowledge.ToString() ?? "";
				viewHeader.ItemThinkingH.Text = headerInfoW.FullScoreHyoukaThinking.ToString() ?? "";
				viewHeader.ItemSubjectiveH.Text = headerInfoW.FullScoreHyoukaIndependent ?? "";
				
				column.Header = viewHeader;
				// 表示
				DataTemplate dataTemplateView = new DataTemplate();
				var viewScoreWprintScoreView = new FrameworkElementFactory(typeof(ViewPointItemWprintHScoreView));
				viewScoreWprintScoreView.SetBinding(DataContextProperty, new Binding("Scores[" + iHeaderCount.ToString() + "]"));
				dataTemplateView.VisualTree = viewScoreWprintScoreView;
				column.CellTemplate = dataTemplateView;
				// 編集
				DataTemplate dataTemplateEdit = new DataTemplate();
				var viewScoreWprintScoreEdit = new FrameworkElementFactory(typeof(ViewPointItemWprintHScoreEdit));
				viewScoreWprintScoreEdit.SetBinding(DataContextProperty, new Binding("Scores[" + iHeaderCount.ToString() + "]"));
				dataTemplateEdit.VisualTree = viewScoreWprintScoreEdit;
				column.CellEditingTemplate = dataTemplateEdit;
				this.dgvViewPoint.Columns.Add(column);
				iHeaderCount++;
			}
			#endregion
		}

		/// <summary>
		/// 表示データを作成する
		/// </summary>
		/// <param name="grade">学年</param>
		/// <param name="subjectNo">科目番号</param>
		/// <param name="csvClassName">対象クラス(CSV)</param>
		/// <returns></returns>
		private bool LoadViewPointDataHK(int grade, int subjectNo, string csvClassName) {
            bool isNoError = true;
            ItemListHK.Clear();
            // With no class settings for the grade or no target class, the list is left empty and
            // no error is reported.
            List<DBIO.ClassSettingInfo> classSettingList = DBOperation.GetClassSettingInfo(grade);
            if (classSettingList.Count <= 0) {
                return isNoError;
            }
            if (csvClassName == null || csvClassName.Trim() == string.Empty) {
                return isNoError;
            }
            String[] lstClassName;
            // 全体？
            if (csvClassName.Trim() == Dialog.ClassDlg.CST_ALL_CLASS_STR) {
                // 対象学年のクラス
                lstClassName = Utility.GetCLassName(grade).ToArray();
            } else {
                // The CSV is split on commas without trimming. Entries made only of spaces are
                // skipped below, but other names keep any surrounding spaces when looked up.
                lstClassName = csvClassName.Split(new string[] { ",", }, StringSplitOptions.None);
            }

			// First() throws when the grade has no ClassSetting, which the caller's Loaded and
			// IsVisibleChanged handlers catch and report.
			var class_setting = AppMainManeger.GetInstance().GetList<ClassSetting>(new ClassSetting() { Grade = grade }).First();
			
			// 対象クラス分繰り返し
			foreach (String className in lstClassName) {
                if (className.Trim() == string.Empty) {
                    continue;
                }

                // クラス番号を取得する
                int classNo = DBOperation.GetClassNoFromClassName(grade, className);
                // A class name that resolves to 0 is not a known class for the grade and is
                // skipped.
                if (classNo == 0) {
                    continue;
                }
                // 生徒表示
                List<Lorrelix.DBIO.StudentInfo> studentList = DBOperation.GetStudentList(grade, classNo, true);
                if (studentList.Count <= 0) {
                    continue;
                }
                // UNITY rosters list students by number; other rosters group by gender first, then
                // number.
                if (class_setting.Type == DBIO.ClassSettingInfo.ROSTER_TYPE.UNITY) {
					studentList = studentList.OrderBy(s => s.No).ToList();
				} else {
					studentList = studentList.OrderBy(s => s.Gender).ThenBy(s => s.No).ToList();
				}
                foreach (var student in studentList) {
                    // Rows still holding the roster's initial or placeholder name are not real
                    // students and are left out.
                    if (ClassRosterBase.MSG_INPUT_INIT_NAME == student.Name || ClassRosterBase.MSG_INPUT_PLACEHOLDER == student.Name) {
                        continue;
                    }
                    ViewPointItemWprintHKModel itemWprint = new ViewPointItemWprintHKModel();
                    itemWprint.StudentId = student.StudentId;
                    itemWprint.Grade = student.Grade;
                    itemWprint.Class = className;
                    itemWprint.No = student.No;
                    itemWprint.Name = student.Name;

                    // Gender 1 shows as male, 2 as female; 0 and any other value show blank.
                    switch (student.Gender) {
                        case 0:
                            itemWprint.Gender = "";
                            break;
                        case 1:
                            itemWprint.Gender = "男";
                            break;
                        case 2:
                            itemWprint.Gender = "女";
                            break;
                        default:
                            itemWprint.Gender = "";
                            break;
                    }
                    itemWprint.Scores = new List<ItemScoreHK>();
                    // All print data for the student, grade and subject is read once and then
                    // filtered per unit in memory.
                    var lstPrintData = AppMainManeger.GetInstance().GetList<PrintData>(new PrintData() {
                        StudentId = student.StudentId,
                        Grade = grade,
                        Subject = subjectNo
                    });
                    // Scores are added in header order, which the "Scores[i]" bindings built in
                    // MakeHeaderForGridHK rely on. Adding, skipping or reordering entries here
                    // would show scores under the wrong unit.
                    foreach (ViewPointInputHeaderW headerInfo in _lstViewPointInputHeaderInfo) {
                        ItemScoreHK score = new ItemScoreHK();
                        score.KnowledgeMaxScoreH = headerInfo.FullScoreHyoukaKnowledge;
                        score.ThinkingMaxScoreH = headerInfo.FullScoreHyoukaThinking;
                        score.KnowledgeMaxScoreK = headerInfo.FullScoreKakuninKnowledge;
                        score.ThinkingMaxScoreK = headerInfo.FullScoreKakuninThinking;
						score.Semester = headerInfo.Semester;
						score.Unit = headerInfo.UnitOrder;


						var print_data = lstPrintData.Where(s => s.Unit == headerInfo.UnitOrder);
                        // PrintType 2 holds evaluation sheets and 3 confirmation sheets; ViewType
                        // 1 is knowledge, 2 thinking, 3 the subjective grade, matching the records
                        // Save_H_K writes.
                        var print_data_hyouka = print_data.Where(s => s.PrintType == 2).Where(s => s.ViewType == 1);
						// -1 marks "no record of this kind for the unit" and is turned into an
						// empty string further down, so a stored 0 still shows as 0.
						int knowledge_hyouka = -1;
						// A Surface 0 record wins outright when present, even if its Score is
						// null, which gives -1 and so a blank cell. Only without one is the value
						// the latest non-null Surface 1 score plus the latest non-null Surface 2
						// score, each counting 0 when missing. Example: Surface 1 rows 10 (id 4)
						// and 12 (id 7), Surface 2 row 8, no Surface 0: 12 + 8 = 20.
						if (print_data_hyouka.Count() > 0) {
							var print_data_hyouka_a = print_data_hyouka.Where(s => s.Surface == 1).Where(s => s.Score != null).OrderByDescending(s => s.PrintDataId);
							int score1 = print_data_hyouka_a.Count() <= 0 ? 0 : (int)print_data_hyouka_a.First().Score;
							var print_data_hyouka_b = print_data_hyouka.Where(s => s.Surface == 2).Where(s => s.Score != null).OrderByDescending(s => s.PrintDataId);
							int score2 = print_data_hyouka_b.Count() <= 0 ? 0 : (int)print_data_hyouka_b.First().Score;
							int score3 = score1 + score2;
							var print_data_hyouka_c = print_data_hyouka.Where(s => s.Surface == 0).OrderByDescending(s => s.PrintDataId);
							if (print_data_hyouka_c.Count() > 0) {
								knowledge_hyouka = print_data_hyouka_c.FirstOrDefault().Score ?? -1;
							} else {
								knowledge_hyouka = score3;
							}

							// PrintType, ViewType and Surface come from whichever matching record
							// enumerates first, and later blocks in this loop overwrite them, so
							// the last block with data decides what the cell carries.
							score.PrintType = (int)print_data_hyouka.First().PrintType;
							score.ViewType = (int)print_data_hyouka.First().ViewType;
							score.Surface = (int)print_data_hyouka.First().Surface;


						}

						var print_data_thinking = print_data.Where(s => s.PrintType == 2).Where(s => s.ViewType == 2);
						int thinking_hyouka = -1;
						if (print_data_thinking.Count() > 0) {
							var print_data_thinking_a = print_data_thinking.Where(s => s.Surface == 1).Where(s => s.Score != null).OrderByDescending(s => s.PrintDataId);
							int score1 = print_data_thinking_a.Count() <= 0 ? 0 : (int)print_data_thinking_a.First().Score;
							var print_data_thinking_b = print_data_thinking.Where(s => s.Surface == 2).Where(s => s.Score != null).OrderByDescending(s => s.PrintDataId);
							int score2 = print_data_thinking_b.Count() <= 0 ? 0 : (int)print_data_thinking_b.First().Score;
							int score3 = score1 + score2;
							var print_data_thinking_c = print_data_thinking.Where(s => s.Surface == 0).OrderByDescending(s => s.PrintDataId);
							if (print_data_thinking_c.Count() > 0) {
								thinking_hyouka = print_data_thinking_c.FirstOrDefault().Score ?? -1;
							} else {
								thinking_hyouka = score3;
							}

							score.PrintType = (int)print_data_thinking.First().PrintType;
							score.ViewType = (int)print_data_thinking.First().ViewType;
							score.Surface = (int)print_data_thinking.First().Surface;


						}

						var print_data_subjectiveh = print_data.Where(s => s.PrintType == 2).Where(s => s.ViewType == 3);
						string subjective_hyouka = string.Empty ;
						if(print_data_subjectiveh.Count() > 0) {
							// Subjective grades are text, so nothing is summed. A Surface 0 record
							// wins even when its text is empty. Otherwise Surface 2 is used
							// whenever it is non-empty, and Surface 1 only when Surface 2 is
							// empty.
							var a = print_data_subjectiveh.Where(s => s.Surface == 1).OrderByDescending(s=> s.PrintDataId);
							var b = print_data_subjectiveh.Where(s => s.Surface == 2).OrderByDescending(s => s.PrintDataId);
							var c = print_data_subjectiveh.Where(s => s.Surface == 0).OrderByDescending(s => s.PrintDataId);
							string subjective1 = a.Count() > 0 ? a.FirstOrDefault().Subjective : string.Empty;
							string subjective2 = b.Count() > 0 ? b.FirstOrDefault().Subjective : string.Empty;
							string subjective3 = c.Count() > 0 ? c.FirstOrDefault().Subjective : string.Empty;

							string subjective4 = string.Empty;
							// Both branches pick subjective2, so when both surfaces hold text
							// Surface 2 always wins, whether or not the texts match.
							if(subjective1 != string.Empty && subjective2 != string.Empty) {
								if(subjective1 != subjective2) {
									subjective4 = subjective2;
								} else {
									subjective4 = subjective2;
								}
							} else if (subjective1 != string.Empty) {
								subjective4 = subjective1;
							} else if (subjective2 != string.Empty) {
								subjective4 = subjective2;
							}
							if(c.Count() > 0) {
								subjective_hyouka = subjective3;
							} else {
								subjective_hyouka = subjective4;
							}

							score.Semester = (int)print_data_subjectiveh.First().Semester;
							score.Unit = (int)print_data_subjectiveh.First().Unit;
							score.PrintType = (int)print_data_subjectiveh.First().PrintType;
							score.ViewType = (int)print_data_subjectiveh.First().ViewType;
							score.Surface = (int)print_data_subjectiveh.First().Surface;

						}

                        var print_data_kakunin = print_data.Where(s => s.PrintType == 3).Where(s => s.ViewType == 1);
						int knowledge_kakunin = -1;
						if (print_data_kakunin.Count() > 0) {
							var print_data_kakunin_a = print_data_kakunin.Where(s => s.Surface == 1).Where(s => s.Score != null).OrderByDescending(s => s.PrintDataId);
							int score1 = print_data_kakunin_a.Count() <= 0 ? 0 :(int)print_data_kakunin_a.First().Score;
							var print_data_kakunin_b = print_data_kakunin.Where(s => s.Surface == 2).Where(s => s.Score != null).OrderByDescending(s => s.PrintDataId);
							int score2 = print_data_kakunin_b.Count() <= 0 ? 0 :(int)print_data_kakunin_b.First().Score;
							int score3 = score1 + score2;
							var print_data_kakunin_c = print_data_kakunin.Where(s => s.Surface == 0).OrderByDescending(s => s.PrintDataId);
							if (print_data_kakunin_c.Count() > 0) {
								knowledge_kakunin = print_data_kakunin_c.FirstOrDefault().Score ?? -1;
							} else {
								knowledge_kakunin = score3;
							}

							score.Semester = (int)print_data_kakunin.First().Semester;
							score.Unit = (int)print_data_kakunin.First().Unit;
							score.PrintType = (int)print_data_kakunin.First().PrintType;
							score.ViewType = (int)print_data_kakunin.First().ViewType;
							score.Surface = (int)print_data_kakunin.First().Surface;


						}

						var print_data_thinkingh = print_data.Where(s => s.PrintType == 3).Where(s => s.ViewType == 2);
						int thinking_kakunin = -1;
						if (print_data_thinkingh.Count() > 0) {
							var print_data_thinkingh_a = print_data_thinkingh.Where(s => s.Surface == 1).Where(s => s.Score != null).OrderByDescending(s => s.PrintDataId);
							int score1 = print_data_thinkingh_a.Count() <= 0 ? 0 : (int)print_data_thinkingh_a.First().Score;
							var print_data_thinkingh_b = print_data_thinkingh.Where(s => s.Surface == 2).Where(s => s.Score != null).OrderByDescending(s => s.PrintDataId);
							int score2 = print_data_thinkingh_b.Count() <= 0 ? 0 : (int)print_data_thinkingh_b.First().Score;
							int score3 = score1 + score2;
							var print_data_thinkingh_c = print_data_thinkingh.Where(s => s.Surface == 0).OrderByDescending(s => s.PrintDataId);
							if (print_data_thinkingh_c.Count() > 0) {
								thinking_kakunin = print_data_thinkingh_c.FirstOrDefault().Score ?? -1;
							} else {
								thinking_kakunin = score3;
							}

							score.Semester = (int)print_data_thinkingh.First().Semester;
							score.Unit = (int)print_data_thinkingh.First().Unit;
							score.PrintType = (int)print_data_thinkingh.First().PrintType;
							score.ViewType = (int)print_data_thinkingh.First().ViewType;
							score.Surface = (int)print_data_thinkingh.First().Surface;


						}

						// Every cell gets the same ItemDataId of 1; nothing here tells cells apart
						// by it.
						score.ItemDataId = 1;

						// 評価
						if (knowledge_hyouka == -1) {
							score.KnowledgeScoreH = string.Empty;
						} else {
							// int.ToString does not throw FormatException, so in this method
							// isNoError stays true through these branches.
							try {
								score.KnowledgeScoreH = knowledge_hyouka.ToString();
							} catch (FormatException fe) {
								isNoError = false;
								score.KnowledgeScoreH = string.Empty;
							}
						}
						if (thinking_hyouka == -1) {
							score.ThinkingScoreH = string.Empty;
						} else {
							try {
								score.ThinkingScoreH = thinking_hyouka.ToString();
							} catch (FormatException fe) {
								isNoError = false;
								score.ThinkingScoreH = string.Empty;
							}
						}

						// 確認
						if (knowledge_kakunin == -1) {
							score.KnowledgeScoreK = string.Empty;
						} else {
							try {
								score.KnowledgeScoreK = knowledge_kakunin.ToString();
							} catch (FormatException fe) {
								isNoError = false;
								score.KnowledgeScoreK = string.Empty;
							}
						}
						if (thinking_kakunin == -1) {
							score.ThinkingScoreK = string.Empty;
						} else {
							try {
								score.ThinkingScoreK = thinking_kakunin.ToString();
							} catch (FormatException fe) {
								isNoError = false;
								score.ThinkingScoreK = string.Empty;
							}
						}

						score.SubjectiveScoreH = subjective_hyouka;

						// isEdit starts false so a freshly loaded grid reports nothing to save
						// until the edit controls set it.
						score.isEdit = false;
                        itemWprint.Scores.Add(score);
                    }
                    ItemListHK.Add(itemWprint);
                }
            }
            return isNoError;
        }

		/// <summary>
		/// 表示データを作成する
		/// </summary>
		/// <param name="grade">学年</param>
		/// <param name="subjectNo">科目番号</param>
		/// <param name="csvClassName">対象クラス(CSV)</param>
		/// <returns></returns>
		private bool LoadViewPointDataH(int grade, int subjectNo, string csvClassName) {
            bool isNoError = true;
            ItemListH.Clear();
            List<DBIO.ClassSettingInfo> classSettingList = DBOperation.GetClassSettingInfo(grade);
            if (classSettingList.Count <= 0) {
                return isNoError;
            }
            if (csvClassName == null || csvClassName.Trim() == string.Empty) {
                return isNoError;
            }
            String[] lstClassName;
            // 全体？
            if (csvClassName.Trim() == Dialog.ClassDlg.CST_ALL_CLASS_STR) {
                // 対象学年のクラス
                lstClassName = Utility.GetCLassName(grade).ToArray();
            } else {
                lstClassName = csvClassName.Split(new string[] { ",", }, StringSplitOptions.None);
            }

			var class_setting = AppMainManeger.GetInstance().GetList<ClassSetting>(new ClassSetting() { Grade = grade }).First();

			// 対象クラス分繰り返し
			foreach (String className in lstClassName) {
                if (className.Trim() == string.Empty) {
                    continue;
                }

                // クラス番号を取得する
                int classNo = DBOperation.GetClassNoFromClassName(grade, className);
                if (classNo == 0) {
                    continue;
                }
                // 生徒表示
                List<Lorrelix.DBIO.StudentInfo> studentList = DBOperation.GetStudentList(grade, classNo, true);
                if (studentList.Count <= 0) {
                    continue;
                }
                if (class_setting.Type == DBIO.ClassSettingInfo.ROSTER_TYPE.UNITY) {
					studentList = studentList.OrderBy(s => s.No).ToList();
				} else {
					studentList = studentList.OrderBy(s => s.Gender).ThenBy(s => s.No).ToList();
				}
				foreach (var student in studentList) {
                    if (ClassRosterBase.MSG_INPUT_INIT_NAME == student.Name || ClassRosterBase.MSG_INPUT_PLACEHOLDER == student.Name) {
                        continue;
                    }
                    ViewPointItemWprintHModel itemWprint = new ViewPointItemWprintHModel();
                    itemWprint.StudentId = student.StudentId;
                    itemWprint.Grade = student.Grade;
                    itemWprint.Class = className;
                    itemWprint.No = student.No;
                    itemWprint.Name = student.Name;

                    switch (student.Gender) {
                        case 0:
                            itemWprint.Gender = "";
                            break;
                        case 1:
                            itemWprint.Gender = "男";
                            break;
                        case 2:
                            itemWprint.Gender = "女";
                            break;
                        default:
                            itemWprint.Gender = "";
                            break;
                    }
                    itemWprint.Scores = new List<ItemScoreH>();
					var lstPrintData = AppMainManeger.GetInstance().GetList<PrintData>(new PrintData() {
						StudentId = student.StudentId,
						Grade = grade,
						Subject = subjectNo
					});
					foreach (ViewPointInputHeaderW headerInfo in _lstViewPointInputHeaderInfo) {
                        ItemScoreH score = new ItemScoreH();
                        score.KnowledgeMaxScoreH = headerInfo.FullScoreHyoukaKnowledge;
                        score.ThinkingMaxScoreH = headerInfo.FullScoreHyoukaThinking;
						score.Semester = headerInfo.Semester;
						score.Unit = headerInfo.UnitOrder;

						var print_data = lstPrintData.Where(s => s.Unit == headerInfo.UnitOrder);
						var print_data_hyouka = print_data.Where(s => s.PrintType == 2).Where(s => s.ViewType == 1);
						int knowledge_hyouka = -1;
						if (print_data_hyouka.Count() > 0) {
							var print_data_hyouka_a = print_data_hyouka.Where(s => s.Surface == 1).Where(s => s.Score != null).OrderByDescending(s => s.PrintDataId);
							int score1 = print_data_hyouka_a.Count() <= 0 ? 0 : (int)print_data_hyouka_a.First().Score;
							var print_data_hyouka_b = print_data_hyouka.Where(s => s.Surface == 2).Where(s => s.Score != null).OrderByDescending(s => s.PrintDataId);
							int score2 = print_data_hyouka_b.Count() <= 0 ? 0 : (int)print_data_hyouka_b.First().Score;
							int score3 = score1 + score2;
							var print_data_hyouka_c = print_data_hyouka.Where(s => s.Surface == 0).OrderByDescending(s => s.PrintDataId);
							if (print_data_hyouka_c.Count() > 0) {
								knowledge_hyouka = print_data_hyouka_c.FirstOrDefault().Score ?? -1;
							} else {
								knowledge_hyouka = score3;
							}

							score.PrintType = (int)print_data_hyouka.First().PrintType;
							score.ViewType = (int)print_data_hyouka.First().ViewType;
							score.Surface = (int)print_data_hyouka.First().Surface;


						}
						var print_data_thinking = print_data.Where(s => s.PrintType == 2).Where(s => s.ViewType == 2);
						int thinking_hyouka = -1;
						if (print_data_thinking.Count() > 0) {
							var print_data_thinking_a = print_data_thinking.Where(s => s.Surface == 1).Where(s => s.Score != null).OrderByDescending(s => s.PrintDataId);
							int score1 = print_data_thinking_a.Count() <= 0 ? 0 : (int)print_data_thinking_a.First().Score;
							var print_data_thinking_b = print_data_thinking.Where(s => s.Surface == 2).Where(s => s.Score != null).OrderByDescending(s => s.PrintDataId);
							int score2 = print_data_thinking_b.Count() <= 0 ? 0 : (int)print_data_thinking_b.First().Score;
							int score3 = score1 + score2;
							var print_data_thinking_c = print_data_thinking.Where(s => s.Surface == 0).OrderByDescending(s => s.PrintDataId);
							if (print_data_thinking_c.Count() > 0) {
								thinking_hyouka = print_data_thinking_c.FirstOrDefault().Score ?? -1;
							} else {
								thinking_hyouka = score3;
							}

							score.PrintType = (int)print_data_thinking.First().PrintType;
							score.ViewType = (int)print_data_thinking.First().ViewType;
							score.Surface = (int)print_data_thinking.First().Surface;


						}

						var print_data_subjectiveh = print_data.Where(s => s.PrintType == 2).Where(s => s.ViewType == 3);
						string subjective_hyouka = string.Empty;
						if (print_data_subjectiveh.Count() > 0) {
							var a = print_data_subjectiveh.Where(s => s.Surface == 1).OrderByDescending(s => s.PrintDataId);
							var b = print_data_subjectiveh.Where(s => s.Surface == 2).OrderByDescending(s => s.PrintDataId);
							var c = print_data_subjectiveh.Where(s => s.Surface == 0).OrderByDescending(s => s.PrintDataId);
							string subjective1 = a.Count() > 0 ? a.FirstOrDefault().Subjective : string.Empty;
							string subjective2 = b.Count() > 0 ? b.FirstOrDefault().Subjective : string.Empty;
							string subjective3 = c.Count() > 0 ? c.FirstOrDefault().Subjective : string.Empty;

							string subjective4 = string.Empty;
							if (subjective1 != string.Empty && subjective2 != string.Empty) {
								if (subjective1 != subjective2) {
									subjective4 = subjective2;
								} else {
									subjective4 = subjective2;
								}
							} else if (subjective1 != string.Empty) {
								subjective4 = subjective1;
							} else if (subjective2 != string.Empty) {
								subjective4 = subjective2;
							}
							if (c.Count() > 0) {
								subjective_hyouka = subjective3;
							} else {
								subjective_hyouka = subjective4;
							}

							score.Semester = (int)print_data_subjectiveh.First().Semester;
							score.Unit = (int)print_data_subjectiveh.First().Unit;
							score.PrintType = (int)print_data_subjectiveh.First().PrintType;
							score.ViewType = (int)print_data_subjectiveh.First().ViewType;
							score.Surface = (int)print_data_subjectiveh.First().Surface;


						}
						score.ItemDataId = 1;
						// 得点を設定
						if (knowledge_hyouka == -1) {
							score.KnowledgeScoreH = string.Empty;
						} else {
							try {
								score.KnowledgeScoreH = knowledge_hyouka.ToString();
							} catch (FormatException fe) {
								isNoError = false;
								score.KnowledgeScoreH = string.Empty;
							}
						}
						if (thinking_hyouka == -1) {
							score.ThinkingScoreH = string.Empty;
						} else {
							try {
								score.ThinkingScoreH = thinking_hyouka.ToString();
							} catch (FormatException fe) {
								isNoError = false;
								score.ThinkingScoreH = string.Empty;
							}
						}
						score.SubjectiveScoreH = subjective_hyouka;
                        score.isEdit = false;
                        itemWprint.Scores.Add(score);
                    }
                    ItemListH.Add(itemWprint);
                }
            }
            return isNoError;
        }
        /// <summary>
        /// 評価得点を取得
        /// </summary>
        /// <param name="studentId">生徒番号</param>
        /// <param name="grade">学年番号</param>
        /// <param name="subjectNo">科目Mo</param>
        /// <param name="headerInfo">ヘッダ情報</param>
        /// <returns></returns>
        private int[] GetScoreForHyoukaKT(int studentId, int grade, int subjectNo, ViewPointInputHeaderW headerInfo) {
            return GetScoreFromWprintData(2, studentId, grade, subjectNo, headerInfo);
        }

        /// <summary>
        /// 確認得点を取得
        /// </summary>
        /// <param name="studentId">生徒番号</param>
        /// <param name="grade">学年番号</param>
        /// <param name="subjectNo">科目Mo</param>
        /// <param name="headerInfo">ヘッダ情報</param>
        /// <returns></returns>
        private int[] GetScoreForKakuninKT(int studentId, int grade, int subjectNo, ViewPointInputHeaderW headerInfo) {
            return GetScoreFromWprintData(3, studentId, grade, subjectNo, headerInfo);
        }
        /// <summary>
        /// Wプリントから得点を取得 
        /// </summary>
        /// <param name="printType">紙種類</param>
        /// <param name="studentId">生徒番号</param>
        /// <param name="grade">学年番号</param>
        /// <param name="subjectNo">科目Mo</param>
        /// <param name="headerInfo">ヘッダ情報</param>
        /// <returns></returns>
        private int[] GetScoreFromWprintData(int printType, int studentId, int grade, int subjectNo, ViewPointInputHeaderW headerInfo) {
            // 得点　知:1 思:2
            int viewDataTypeKT = 1;
            // Only the first returned score is used for each view; an empty result gives -1.
            List<int> lstScore = DBOperation.GetScoreByViewPoint(studentId, viewDataTypeKT, grade, subjectNo, headerInfo.Semester, 0, printType);
            int iKnowledgeScore = -1;
            if (lstScore.Count > 0) {
                iKnowledgeScore = lstScore[0];
            }
            viewDataTypeKT = 2;
            List<int> lstScore2 = DBOperation.GetScoreByViewPoint(studentId, viewDataTypeKT, grade, subjectNo, headerInfo.Semester, 0, printType);
            int iThiningScore = -1;
            if (lstScore2.Count > 0) {
                iThiningScore = lstScore2[0];
            }
            return new int[] { iKnowledgeScore, iThiningScore };
        }
        #endregion

        #region イベント処理
        /// <summary>
        /// 表示を更新する(再計算)
        /// </summary>
        public void ReDisplayViewPointInputDataW() {
            // Header names must be unregistered before the header children are cleared, because
            // DeleteControlName counts the children to know which names to remove. Without it,
            // RegisterName in MakeHeader would throw on the repeated "stkOn001"-style names.
            DeleteControlName();
            this.DataContext = null;
            this.stkHeader.Children.Clear();
            this.dgvViewPoint.DataContext = null;
            this.ItemListHK.Clear();
            this.ItemListH.Clear();
            bool displayKakunin = _parent.ParameterViewpointInput.DisplayKakuninPrint;
            int _grade = _currentTargetModel.Grade;
            int subjectNo = _currentTargetModel.Subject;
            string targetClass = _parent.ParameterViewpointInput.TargetClass;
            // The header list must be built before the grid columns and rows, because both walk
            // _lstViewPointInputHeaderInfo in order.
            _lstViewPointInputHeaderInfo = MakeHeader(_parent.ParameterViewpointInput.SelectedSemester, displayKakunin);
            bool isNoError;
            // The two-sheet layout is used only when the material is a W print with confirmation
            // and the parent asks to display confirmation. Otherwise the evaluation-only layout is
            // shown.
            if (IsWprintWithKakunin() && displayKakunin) {
                this.MakeHeaderForGridHK();
                isNoError = LoadViewPointDataHK(_grade, subjectNo, targetClass);
                // データ表示
                this.dgvViewPoint.DataContext = this.ItemListHK;
            } else {
                this.MakeHeaderForGridH();
                isNoError = LoadViewPointDataH(_grade, subjectNo, targetClass);
                // データ表示
                this.dgvViewPoint.DataContext = this.ItemListH;
            }
            // Pending dispatcher work is processed so the grid is drawn before a possible message
            // box blocks.
            DoEvents();
            if (!isNoError) {
                Dialog.Message.Show("フォーマットエラーとなる(例えば満点を超えるデータ)がありました。\r\nそれらは空白で置換されて表示されています。", Dialog.MessageType.Information);
            }
        }

        /// <summary>
        /// 得点一覧を取得する (評価・確認)
        /// </summary>
        /// <returns>ヘッダ情報と得点情報の組み合わせ</returns>
        public (List<ViewPointInputHeaderW> header, ObservableCollection<ViewPointItemWprintHKModel> score) GetListHK() {
            return (this._lstViewPointInputHeaderInfo, this.ItemListHK);
        }

		/// <summary>
		/// 得点一覧を取得する (評価)
		/// </summary>
		/// <returns>ヘッダ情報と得点情報の組み合わせ</returns>
		public (List<ViewPointInputHeaderW> header, ObservableCollection<ViewPointItemWprintHModel> score) GetListH() {
			return (this._lstViewPointInputHeaderInfo, this.ItemListH);
		}

		/// <summary>
		/// 保存する (評価・確認)
		/// </summary>
		private void Save_H_K() {
			var mrg = AppMainManeger.GetInstance();
			// All print data for the grade and subject is read once, before the transaction, and
			// the per-unit queries below filter this in-memory list.
			var print_data_all = mrg.GetList<PrintData>(new PrintData() { Grade = Model.CurrentTargetModel.Instance.Grade, Subject = Model.CurrentTargetModel.Instance.Subject });

			var savedScores = new List<ItemScoreHK>();
			mrg.BeginTransaction();
			try {
				foreach (var student in ItemListHK) {
					foreach (var question in student.Scores) {
						if (question.isEdit) {
							// The flag is cleared only after the commit, so a cell whose save
							// rolls back is still counted by GetRequiredSaving.
							savedScores.Add(question);
							var print_data = new PrintData() {
								StudentId = student.StudentId,
								Grade = student.Grade,
								Subject = _currentTargetModel.Subject,
								Semester = question.Semester,
								Unit = question.Unit,
								PrintType = question.PrintType,
								Surface = question.Surface,
							};
							// Only Surface 0 records are looked up and written below. A saved
							// value therefore takes precedence over the Surface 1 and 2 sum on the
							// next load.
							var find_print_data = print_data_all.Where(s => s.Unit == question.Unit).Where(s => s.StudentId == student.StudentId);

							var ph = find_print_data.Where(s => s.PrintType == 2).Where(s => s.ViewType == 1).Where(s => s.Surface == 0).FirstOrDefault();
							if (ph != null) {
								// Text that does not parse clears a stored score by deleting the
								// row and inserting it again with a null Score. The row still
								// exists afterwards, so the next load shows a blank instead of
								// falling back to the surface sum.
								if (int.TryParse(question.KnowledgeScoreH, out int hk)) {
									if (hk != ph.Score) {
										ph.Score = hk;
										mrg.Update(ph);
									}
								} else if (ph.Score != null) {
									ph.Score = null;
									mrg.Delete(ph);
									mrg.Insert(ph);
								}
							} else {
								// When no Surface 0 row exists yet, one is created from the
								// template. A score that does not parse, including an empty cell,
								// is stored as null.
								var new_print_data = CopyPrintData(print_data);
								new_print_data.Semester = question.Semester;
								new_print_data.Unit = question.Unit;
								new_print_data.PrintType = 2;
								new_print_data.ViewType = 1;
								new_print_data.Surface = 0;
								try {
									new_print_data.Score = Int32.Parse(question.KnowledgeScoreH);
								} catch {
									new_print_data.Score = null;
								}
								new_print_data.ScoreABC = string.Empty;
								new_print_data.Subjective = string.Empty;
								mrg.Insert(new_print_data);
							}

							var ph2 = find_print_data.Where(s => s.PrintType == 2).Where(s => s.ViewType == 2).Where(s => s.Surface == 0).FirstOrDefault();
							if (ph2 != null) {
								if (int.TryParse(question.ThinkingScoreH, out int hk)) {
									if (hk != ph2.Score) {
										ph2.Score = hk;
										mrg.Update(ph2);
									}
								} else if (ph2.Score != null) {
									ph2.Score = null;
									mrg.Delete(ph2);
									mrg.Insert(ph2);
								}
							} else {
								var new_print_data = CopyPrintData(print_data);
								new_print_data.Semester = question.Semester;
								new_print_data.Unit = question.Unit;
								new_print_data.PrintType = 2;
								new_print_data.ViewType = 2;
								new_print_data.Surface = 0;
								try {
									new_print_data.Score = Int32.Parse(question.ThinkingScoreH);
								} catch {
									new_print_data.Score = null;
								}
								new_print_data.ScoreABC = string.Empty;
								new_print_data.Subjective = string.Empty;
								mrg.Insert(new_print_data);
							}

							var ph3 = find_print_data.Where(s => s.PrintType == 2).Where(s => s.ViewType == 3).Where(s => s.Surface == 0).FirstOrDefault();
							if (ph3 != null) {
								// An empty subjective value deletes and re-inserts the row with a
								// null Subjective; any other change is updated in place.
								if (ph3.Subjective != question.SubjectiveScoreH) {
									if (question.SubjectiveScoreH != string.Empty){
										ph3.Subjective = question.SubjectiveScoreH;
										mrg.Update(ph3);
									} else {
										ph3.Subjective = null;
										mrg.Delete(ph3);
										mrg.Insert(ph3);
									}
								}
							} else {
								var new_print_data = CopyPrintData(print_data);
								new_print_data.Semester = question.Semester;
								new_print_data.Unit = question.Unit;
								new_print_data.PrintType = 2;
								new_print_data.ViewType = 3;
								new_print_data.Surface = 0;
								// New subjective rows store 0 as Score and keep the text in both
								// ScoreABC and Subjective, with Subjective null when the text is
								// empty.
								new_print_data.Score = 0;
								new_print_data.ScoreABC = question.SubjectiveScoreH;
								new_print_data.Subjective = question.SubjectiveScoreH != string.Empty ? question.SubjectiveScoreH : null;
								mrg.Insert(new_print_data);
							}

							var wk = find_print_data.Where(s => s.PrintType == 3).Where(s => s.ViewType == 1).Where(s => s.Surface == 0).FirstOrDefault();
							if (wk != null) {
								if (int.TryParse(question.KnowledgeScoreK, out int hk)) {
									if (hk != wk.Score) {
										wk.Score = hk;
										mrg.Update(wk);
									}
								} else if (wk.Score != null) {
									wk.Score = null;
									mrg.Delete(wk);
									mrg.Insert(wk);
								}
							} else {
								var new_print_data = CopyPrintData(print_data);
								new_print_data.Semester = question.Semester;
								new_print_data.Unit = question.Unit;
								new_print_data.PrintType = 3;
								new_print_data.ViewType = 1;
								new_print_data.Surface = 0;
								try {
									new_print_data.Score = Int32.Parse(question.KnowledgeScoreK);
								} catch {
									new_print_data.Score = null;
								}
								new_print_data.ScoreABC = string.Empty;
								new_print_data.Subjective = string.Empty;
								mrg.Insert(new_print_data);
							}

							var wk2 = find_print_data.Where(s => s.PrintType == 3).Where(s => s.ViewType == 2).Where(s => s.Surface == 0).FirstOrDefault();
							if (wk2 != null) {
								if (int.TryParse(question.ThinkingScoreK, out int hk)) {
									if (hk != wk2.Score) {
										wk2.Score = hk;
										mrg.Update(wk2);
									}
								} else if (wk2.Score != null) {
									wk2.Score = null;
									mrg.Delete(wk2);
									mrg.Insert(wk2);
								}
							} else {
								var new_print_data = CopyPrintData(print_data);
								new_print_data.Semester = question.Semester;
								new_print_data.Unit = question.Unit;
								new_print_data.PrintType = 3;
								new_print_data.ViewType = 2;
								new_print_data.Surface = 0;
								try {
									new_print_data.Score = Int32.Parse(question.ThinkingScoreK);
								} catch {
									new_print_data.Score = null;
								}
								new_print_data.ScoreABC = string.Empty;
								new_print_data.Subjective = string.Empty;
								mrg.Insert(new_print_data);
							}
						}
					}
				}
				// Every edited cell of every student is committed together; any exception rolls
				// all of them back, is logged and shows a failure message.
				mrg.CommitTransaction();
				savedScores.ForEach(saved => saved.isEdit = false);
			} catch (Exception ex) {
				Log.Error(ex);
				mrg.RollbackTransaction();
				Dialog.Message.Show("保存に失敗しました。", Dialog.MessageType.Information);
			}
		}
		/// <summary>
		/// 保存する (評価)
		/// </summary>
		private void Save_H() {
			// The same procedure as Save_H_K, limited to the three evaluation-sheet values.
			var mrg = AppMainManeger.GetInstance();
			var print_data_all = mrg.GetList<PrintData>(new PrintData() { Grade = Model.CurrentTargetModel.Instance.Grade, Subject = Model.CurrentTargetModel.Instance.Subject });

			var savedScores = new List<ItemScoreH>();
			mrg.BeginTransaction();
			try {
				foreach (var student in ItemListH) {
					foreach (var question in student.Scores) {
						if (question.isEdit) {
							savedScores.Add(question);
							var print_data = new PrintData() {
								StudentId = student.StudentId,
								Grade = student.Grade,
								Subject = _currentTargetModel.Subject,
								Semester = question.Semester,
								Unit = question.Unit,
								PrintType = question.PrintType,
								Surface = question.Surface,
							};
							var find_print_data = print_data_all.Where(s => s.Unit == question.Unit).Where(s => s.StudentId == student.StudentId);

							var ph = find_print_data.Where(s => s.PrintType == 2).Where(s => s.ViewType == 1).Where(s => s.Surface == 0).FirstOrDefault();
							if (ph != null) {
								if (int.TryParse(question.KnowledgeScoreH, out int hk)) {
									if (hk != ph.Score) {
										ph.Score = hk;
									}
									// In this variant, Update runs for a parsed knowledge score
									// even when it equals the stored one.
									mrg.Update(ph);
								} else if (ph.Score != null) {
									ph.Score = null;
									mrg.Delete(ph);
									mrg.Insert(ph);
								}
							} else {
								var new_print_data = CopyPrintData(print_data);
								new_print_data.Semester = question.Semester;
								new_print_data.Unit = question.Unit;
								new_print_data.PrintType = 2;
								new_print_data.ViewType = 1;
								new_print_data.Surface = 0;
								try {
									new_print_data.Score = Int32.Parse(question.KnowledgeScoreH);
								} catch {
									new_print_data.Score = null;
								}
								new_print_data.ScoreABC = string.Empty;
								new_print_data.Subjective = string.Empty;
								mrg.Insert(new_print_data);
							}

							var ph2 = find_print_data.Where(s => s.PrintType == 2).Where(s => s.ViewType == 2).Where(s => s.Surface == 0).FirstOrDefault();
							if (ph2 != null) {
								if (int.TryParse(question.ThinkingScoreH, out int hk)) {
									if (hk != ph2.Score) {
										ph2.Score = hk;
										mrg.Update(ph2);
									}
								} else if (ph2.Score != null) {
									ph2.Score = null;
									mrg.Delete(ph2);
									mrg.Insert(ph2);
								}
							} else {
								var new_print_data = CopyPrintData(print_data);
								new_print_data.Semester = question.Semester;
								new_print_data.Unit = question.Unit;
								new_print_data.PrintType = 2;
								new_print_data.ViewType = 2;
								new_print_data.Surface = 0;
								try {
									new_print_data.Score = Int32.Parse(question.ThinkingScoreH);
								} catch {
									new_print_data.Score = null;
								}
								new_print_data.ScoreABC = string.Empty;
								new_print_data.Subjective = string.Empty;
								mrg.Insert(new_print_data);
							}

							var ph3 = find_print_data.Where(s => s.PrintType == 2).Where(s => s.ViewType == 3).Where(s => s.Surface == 0).FirstOrDefault();
							if (ph3 != null) {
								if (ph3.Subjective != question.SubjectiveScoreH) {
									if (question.SubjectiveScoreH != string.Empty) {
										ph3.Subjective = question.SubjectiveScoreH;
										mrg.Update(ph3);
									} else {
										ph3.Subjective = null;
										mrg.Delete(ph3);
										mrg.Insert(ph3);
									}
								}
							} else {
								var new_print_data = CopyPrintData(print_data);
								new_print_data.Semester = question.Semester;
								new_print_data.Unit = question.Unit;
								new_print_data.PrintType = 2;
								new_print_data.ViewType = 3;
								new_print_data.Surface = 0;
								new_print_data.Score = 0;
								new_print_data.ScoreABC = question.SubjectiveScoreH;
								new_print_data.Subjective = question.SubjectiveScoreH != string.Empty ? question.SubjectiveScoreH : null;
								mrg.Insert(new_print_data);
							}
						}
					}
				}
				mrg.CommitTransaction();
				savedScores.ForEach(saved => saved.isEdit = false);
			} catch (Exception ex) {
				Log.Error(ex);
				mrg.RollbackTransaction();
				Dialog.Message.Show("保存に失敗しました。", Dialog.MessageType.Information);
			}
		}


		/// <summary>
		/// 修正中かを取得
		/// </summary>
		/// <returns>保存が必要かどうか</returns>
		internal bool GetRequiredSaving() {
            // The list read is the one ReDisplayViewPointInputDataW put on the grid.
            if (IsWprintWithKakunin() && _parent.ParameterViewpointInput.DisplayKakuninPrint) {
                foreach (ViewPointItemWprintHKModel student in this.ItemListHK) {
                    foreach (ItemScoreHK score in student.Scores) {
                        if (score.isEdit) {
                            return true;
                        }
                    }
                }
            } else {
                foreach (ViewPointItemWprintHModel student in this.ItemListH) {
                    foreach (ItemScoreH score in student.Scores) {
                        if (score.isEdit) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 保存する
        /// </summary>
        public void Save() {
            // The branch matches the layout ReDisplayViewPointInputDataW showed.
            if (IsWprintWithKakunin() && _parent.ParameterViewpointInput.DisplayKakuninPrint) {
                Save_H_K();
            } else {
                Save_H();
            }
        }
		
		/// <summary>
		/// キャンセルする
		/// </summary>
		public void Cancel() {
            // Discarding edits means reloading everything from the database, which also resets
            // every isEdit flag.
            ReDisplayViewPointInputDataW();
        }

		#region コントロール名の削除
		/// <summary>
		/// コントロール名の削除
		/// </summary>
		private void DeleteControlName() {
			// Names are rebuilt as "stkOn" plus a three-digit number. For example, the 12th header
			// becomes "stkOn012", matching what MakeHeader registered. Names not registered throw,
			// and that exception is swallowed so the remaining names are still removed.
			int iHeaderCount = this.stkHeader.Children.Count;
			for (int i = 0; i < iHeaderCount; i++) {
				string stkName = (i + 1).ToString("0##");
				string stkOnName = "stkOn" + stkName;
				string chkOnName = "chkOn" + stkName;
				try {
					this.stkHeader.UnregisterName(stkOnName);
					this.stkHeader.UnregisterName(chkOnName);
				} catch {
				}
			}

		}
		#endregion

		#region 確認の有無の判定
		/// <summary>
		/// 確認の完了ステータスの確認
		/// </summary>
		/// <returns>true：有り、false：無し</returns>
		private bool IsWprintWithKakunin() {
			// Wプリント 且つ 確認プリント対象
			if (_currentTargetModel.Material == Lorrelix.Common.Materials.TYPE.WP &&
				_currentTargetModel.WPKakunin == true) {
				return true;
			}
			return false;
		}

		#endregion

		/// <summary>
		/// ディスパッチャーオペレーションを処理
		/// </summary>
		private void DoEvents() {
			Utility.DoEvents();
		}
		#endregion

		#region Grid用イベントハンドラ
		/// <summary>
		/// カーソルの位置を記憶する
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント</param>
		private void dgvViewPoint_CurrentCellChanged(object sender, System.EventArgs e) {
			Log.Trace("Current Cell Changed");
			// The column's DisplayIndex is recorded, so PreparingCellForEdit compares display
			// positions, not positions in the Columns collection.
			int currItemIndex = this.dgvViewPoint.Items.IndexOf(this.dgvViewPoint.CurrentItem);
			// Nothing is recorded when the current cell has no column, so Prev and Current keep
			// their earlier values.
			if (this.dgvViewPoint.CurrentCell.Column != null) {
				int iColIndex = this.dgvViewPoint.CurrentCell.Column.DisplayIndex;
				this.PrevX = this.CurrentX;
				this.PrevY = this.CurrentY;
				this.CurrentX = iColIndex;
				this.CurrentY = currItemIndex;
			}
		}

		/// <summary>
		/// セルが選択された時
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント</param>
		private void dgvViewPoint_Selected(object sender, RoutedEventArgs e) {
			// Only a whole cell being selected starts editing, which gives single-click entry into
			// the edit controls.
			if (e.OriginalSource.GetType() == typeof(DataGridCell)) {
				// 1クリックで、セル編集ボックスに入る
				this.dgvViewPoint.BeginEdit(e);
			}
		}

		/// <summary>
		/// 前セルが編集する前処理のイベントハンドラ
		/// </summary>
		/// <param name="sender">イベント発生元</param>
		/// <param name="e">イベント</param>
		private void dgvViewPoint_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e) {
			Log.Trace("", "PreparingCellForEdit");
			// カーソルのセル番号を取得
			int columnIndex = this.dgvViewPoint.CurrentCell.Column.DisplayIndex;

			// 現在のセルを取得
			// 行を取得する
			DataGridRow dgRow = e.Row;
			// セル列を取得する
			DataGridCellsPresenter presenter = VisualTreeHelperWrapper.FindDescendant<DataGridCellsPresenter>(dgRow);
			// The cell is looked up by display index inside the row's presenter, assuming display
			// order equals container order.
			DataGridCell currentCell = (DataGridCell)(object)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);

			ViewPointItemWprintHKScoreEdit currentScoreHK = null;
			ViewPointItemWprintHScoreEdit currentScoreH = null;

			// This test uses only WPKakunin, while the column choice also depends on material and
			// display setting; if the expected editor type is not found, both stay null and focus
			// is left alone.
			if (Model.CurrentTargetModel.Instance.WPKakunin){
				currentScoreHK = VisualTreeHelperWrapper.FindDescendant<ViewPointItemWprintHKScoreEdit>(currentCell);
			} else {
				currentScoreH = VisualTreeHelperWrapper.FindDescendant<ViewPointItemWprintHScoreEdit>(currentCell);
			}

			if ((currentScoreHK is null) == false || (currentScoreH is null) == false) {
				// Moving one cell left within the same row puts focus on the last input of the
				// editor, so Shift+Tab style movement continues from the right end.
				if(this.PrevY == this.CurrentY && this.PrevX -1 == this.CurrentX) {
					// 左
					if ((currentScoreHK is null) == false) {
						currentScoreHK.SetFocusLast();
					} else {
						currentScoreH.SetFocusLast();
					}
				} else if(this.PrevY - 1 == this.CurrentY &&  this.PrevX == 5 && this.CurrentX == dgvViewPoint.Columns.Count - 1) {
					// 上から右に移動した時
					if ((currentScoreHK is null) == false) {
						currentScoreHK.SetFocusLast();
					} else {
						currentScoreH.SetFocusLast();
					}
				} else {
					// 右
					if((currentScoreHK is null) == false) {
						currentScoreHK.SetFocusFirst();
					} else {
						currentScoreH.SetFocusFirst();
					}
				}

			}
		}
		#endregion
	}

}
