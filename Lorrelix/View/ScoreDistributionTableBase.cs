using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lorrelix;

namespace Lorrelix.View
{
	/// <summary>
	/// output サブ画面
	/// </summary>
	public partial class ScoreDistributionTableBase : UserControl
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
		public ScoreDistributionTableBase(MainWindow mw)
		{
			// Holds one option panel and one distribution table, and passes option changes to the
			// table.
			InitializeComponent();

			InitializeComponent();

			// 表示
			_ucOption = new UserControl[1];
			_ucOption[0] = new OptScoreDistributionTable(this);

			// 表示
			_uc = new UserControl[1];
			_uc[0] = new ScoreDistributionTable(this);

			this._mw = mw;
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// 表示
			grdInputOption.Children.Add(_ucOption[0]);
			grdInputOperation.Children.Add(_uc[0]);

			// 表示を切り替える
			this._uc[0].Visibility = System.Windows.Visibility.Visible;
			this._ucOption[0].Visibility = System.Windows.Visibility.Visible;

			// 選択オプションを更新
			((OptScoreDistributionTable)this._ucOption[0]).UpdateData();
		}


		public MainWindow GetMainWindow()
		{
			return this._mw;
		}

		/// <summary>
		/// サマリーを更新する 全単元評定
		/// </summary>
		/// <param name="classes"></param>
		/// <param name="viewType"></param>
		/// <param name="semester"></param>
		/// <param name="isConfirm"></param>
		public void UpdateSemester(int[] classes, int viewType, int semester, bool isConfirm)
		{
			// _uc is set in the constructor, so this check only matters if an update is called
			// while the constructor is still running.
			if (this._uc != null)
			{
				((ScoreDistributionTable)this._uc[0]).UpdateSemester(classes, viewType, semester, isConfirm);
			}
		}

		/// <summary>
		/// サマリーを更新する 指定単元
		/// </summary>
		/// <param name="classes"></param>
		/// <param name="viewType"></param>
		/// <param name="units"></param>
		public void UpdateUnitNumber(int[] classes, int viewType, int[] units, bool isConfirm)
		{
			if (this._uc != null)
			{
				((ScoreDistributionTable)this._uc[0]).UpdateUnitNumber(classes, viewType, units, isConfirm);
			}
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
			if (this._uc != null)
			{
				((ScoreDistributionTable)this._uc[0]).UpdateUnitRange(classes, viewType, from, to, isConfirm);
			}
		}

		/// <summary>
		/// 画像をコピーする
		/// </summary>
		public void CopyImage()
		{
			RenderTargetBitmap bmp = Utility.RenderElement(this.grdInputOperation);
			// The bitmap is frozen before it is placed on the clipboard.
			bmp.Freeze();

			//クリップボードに保存
			System.Windows.Clipboard.SetImage(bmp);

			Lorrelix.Dialog.Message.Show("クリップボードにコピーしました。", Lorrelix.Dialog.MessageType.Information);
		}
	}
}
