/*
 * Shows the current grade and subject from the CurrentTargetModel singleton, and passes Update,
 * Save, Cancel and Editing on to LearningView. The parent's BatchInput flag chooses between the
 * per-semester path (Init/Save) and the batch path (Batch/BatchSave). The flag is read on every
 * call, so Update and Save follow whatever the parent holds at that moment.
 */
using System.Windows;
using System.Windows.Controls;
using Lorrelix;
using Lorrelix.Model;
using Lorrelix.View.SubT1.LearningView;

namespace Lorrelix.View
{
	/// <summary>
	/// PortfolioInput.xaml の相互作用ロジック
	/// </summary>
	public partial class PortfolioInput : UserControl
	{
		private PortfolioInputBase _parent;

		public PortfolioInput(PortfolioInputBase parent)
		{
			InitializeComponent();
			this._parent = parent;
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Filled on Loaded, so the text shows the singleton's values at the moment the control
			// is loaded.
			this.txtGrade.Text  = CurrentTargetModel.Instance.GradeString;
			this.txtSubject.Text = CurrentTargetModel.Instance.SubjectString;
		}

		/// <summary>
		/// 表示を更新する
		/// </summary>
		/// <param name="semester">学期</param>
		/// <param name="classes">組</param>
		public void Update(int semester, int[] classes)
		{
			if (this._parent.BatchInput == false)
			{
				this.LearningView.Init(semester, classes);
			}
			else
			{
				// The batch path uses only the classes, and semester is ignored.
				this.LearningView.Batch(classes);
			}
		}

		/// <summary>
		/// 一括入力を保存する
		/// </summary>
		public bool Save()
		{
			if (this._parent.BatchInput == false)
			{
				return this.LearningView.Save();
			}
			else
			{
				return this.LearningView.BatchSave();
			}
		}
		
		/// <summary>
		/// 取り消しを行う
		/// </summary>
		public void Cancel()
		{
			// Cancel reloads data the same way in both modes.
			this.LearningView.ReloadData();
		}

		/// <summary>
		/// 編集中かどうかを取得する
		/// </summary>
		/// <returns></returns>
		public bool Editing()
		{
			return this.LearningView.Editing();
		}
	}
}
