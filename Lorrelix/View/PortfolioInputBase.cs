using System.Windows;
using System.Windows.Controls;
using Lorrelix.Dialog;
using Lorrelix;
using Lorrelix.Model;
using FenteRix;

namespace Lorrelix.View
{
	/// <summary>
	/// input サブ画面
	/// </summary>
	public partial class PortfolioInputBase : UserControl
	{
		#region フィールド

		/// <summary>
		/// input画面
		/// </summary>
		private UserControl[] _uc;

		/// <summary>
		/// 選択オプション画面
		/// </summary>
		private UserControl[] _ucOption;

		/// <summary>
		/// 一括入力
		/// </summary>
		public bool BatchInput = false;

		/// <summary>
		/// メイン画面
		/// </summary>
		private MainWindow _mw;

		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="mw"></param>
		public PortfolioInputBase(MainWindow mw)
		{
			InitializeComponent();

			InitializeComponent();

			// 表示
			_ucOption = new UserControl[1];
			_ucOption[0] = new OptPortfolioInput(this);

			// 表示
			_uc = new UserControl[1];
			_uc[0] = new PortfolioInput(this);

			this._mw = mw;

			// mainwindowのイベントを登録
			this._mw.ViewMoving += this.Parent_ViewMoving;
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// 表示
			grdInputOption.Children.Add(_ucOption[0]);
			grdInputOperation.Children.Add(_uc[0]);

			// 表示を切り替える
			this._uc[0].Visibility = System.Windows.Visibility.Visible;
			this._ucOption[0].Visibility = System.Windows.Visibility.Visible;
		}


		/// <summary>
		/// 表示を更新する
		/// </summary>
		/// <param name="semester">学期</param>
		/// <param name="classes">組</param>
		public void Update(int semester, int[] classes)
		{
			if (this._uc != null)
			{
				((PortfolioInput)this._uc[0]).Update(semester, classes);
			}
		}

		/// <summary>
		/// 一括入力を保存する
		/// </summary>
		public void Save()
		{
			// False from the inner view shows a message; nothing is thrown to the caller.
			if (((PortfolioInput)this._uc[0]).Save() == false)
			{
				Message.Show("保存に失敗しました。", Lorrelix.Dialog.MessageType.Information);
			}
		}
		
		/// <summary>
		/// 取り消しを行う
		/// </summary>
		public void Cancel()
		{
			((PortfolioInput)this._uc[0]).Cancel();
		}

		/// <summary>
		/// 編集中かどうかを取得する
		/// </summary>
		/// <returns></returns>
		public bool Editing()
		{
			return ((PortfolioInput)this._uc[0]).Editing();
		}

		// メイン画面のビューが移動しようとしたときに動いて禁止にする
		private void Parent_ViewMoving(object sender, MainWindow.MoveViewEventArgs e)
		{
			// Only a visible panel with unsaved edits blocks the move, so hidden instances never
			// block navigation.
			if (this.Visibility == System.Windows.Visibility.Visible)
			{
				if (this.Editing() == true) e.MovePermit = false;
			}
		}
	}
}
