/*
 * Shows the overall evaluation table for one grade and subject, limited to selected classes and
 * one period. Init loads every student through OverallEval and keeps the full list as DataContext.
 * It filters the grid source by class number and builds the columns. ChangeEvaluationView switches
 * between the detailed and simple layouts by rebuilding the columns. Each column binds by string
 * path into EvaluationDataModel at the stored period index.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using Lorrelix.DBIO.OverallEval;

namespace Lorrelix.View.MainT.Evaluation
{
    /// <summary>
    /// EvaluationView.xaml の相互作用ロジック
    /// 総合判定の一覧（DataContext は学年全員の List&lt;EvaluationDataModel&gt;、表示は選択クラスのみ）
    /// </summary>
    public partial class EvaluationView : UserControl
    {
        /// <summary>
        /// 表示形式
        /// </summary>
        public enum EvaluationViewType
        {
            Detail,
            Simple,
        }

        private EvaluationViewType ViewType = EvaluationViewType.Detail;
        /// <summary>
        /// Kept so that ChangeEvaluationView rebuilds the columns for the same period that Init
        /// used.
        /// </summary>
        private int Semester = 0;

        public EvaluationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 表示データを作成する
        /// </summary>
        public void Init(int grade, int subject, int[] classes, int semester, string basicDataCode)
        {
            this.Semester = semester;
            var data = OverallEval.GetData(grade, subject, basicDataCode);
            this.DataContext = data;
            // A null class number is compared as -1, so such students are dropped unless classes
            // contains -1.
            this.DataGrid.ItemsSource = data.Where(s => Array.IndexOf(classes, s.ClassNumber ?? -1) >= 0).ToList();
            MakeColumns();
        }

        /// <summary>
        /// 詳細／簡易の切り替え
        /// </summary>
        public void ChangeEvaluationView(EvaluationViewType type)
        {
            this.ViewType = type;
            MakeColumns();
        }

        private void MakeColumns()
        {
            // The columns are cleared first, so switching layouts never duplicates them.
            DataGrid.Columns.Clear();
            AddColumn("組", "Class");
            AddColumn("番号", "No");
            AddColumn("氏名", "Name");
            AddColumn("性別", "Gender");
            // Example: period 2 gives paths like Semester[2].Thinking.UserScore. The detail layout
            // has 4 + 3×4 + 2 = 18 columns; the simple layout has 4 + 3 + 2 = 9.
            string sem = $"Semester[{this.Semester}]";
            string[] views = { "Knowlage", "Thinking", "Subjective" };
            string[] names = { "知識・技能", "思考・判断・表現", "主体的" };
            for (int i = 0; i < views.Length; i++)
            {
                if (this.ViewType == EvaluationViewType.Detail)
                {
                    AddColumn(names[i] + "\nプリント", $"{sem}.{views[i]}.PrintScore");
                    AddColumn(names[i] + "\nユーザ項目", $"{sem}.{views[i]}.UserScore");
                    AddColumn(names[i] + "\n得点率", $"{sem}.{views[i]}.ViewScore");
                }
                AddColumn(names[i] + "\n判定", $"{sem}.{views[i]}.AbcJudge");
            }
            AddColumn("総合", $"{sem}.TotalScore");
            AddColumn("評定", $"{sem}.FiveStage");
        }

        private void AddColumn(string header, string path)
        {
            DataGrid.Columns.Add(new DataGridTextColumn { Header = header, Binding = new Binding(path) });
        }
    }
}
