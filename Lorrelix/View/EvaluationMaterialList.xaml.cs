/*
 * Shows evaluation materials for the grade and subject held in the CurrentTargetModel singleton.
 * UpdateData collects one or two basic data codes, looks up the class name, rewrites the header
 * and hands everything to MaterialListView.Init.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// EvaluationMaterialList.xaml の相互作用ロジック
    /// </summary>
    public partial class EvaluationMaterialList : UserControl
    {
        private EvaluationMaterialListBase _parent;
        

        public EvaluationMaterialList(EvaluationMaterialListBase parent)
        {
            InitializeComponent();

            _parent = parent;
            // Shows the grade alone at construction; UpdateData later overwrites this text with
            // the grade and class name.
            txtGrade.Text = String.Format("{0}年", Model.CurrentTargetModel.Instance.Grade);
            txtSubject.Text = Model.CurrentTargetModel.Instance.SubjectString;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        public void UpdateData(int clss, int semester, bool isUnit)
        {

            // isUnit is only written to the console here; it is not passed to MaterialListView.
            Console.WriteLine($"class={clss} semester={semester} isUnit={isUnit}");
            int grade = Model.CurrentTargetModel.Instance.Grade;
            int subject = Model.CurrentTargetModel.Instance.Subject;
            string[] bdc;
            // When WPKakunin is set, the list is built from two codes, BasicDataCode and
            // BasicDataCode2; otherwise only BasicDataCode is used.
            if (Model.CurrentTargetModel.Instance.WPKakunin)
            {
                bdc = new string[2] { Model.CurrentTargetModel.Instance.BasicDataCode, Model.CurrentTargetModel.Instance.BasicDataCode2 };
            }
            else
            {
                bdc = new string[1] { Model.CurrentTargetModel.Instance.BasicDataCode };
            }
            string className = DBOperation.GetClassName(grade, clss);
            txtGrade.Text = string.Format("{0}年 {1}組", grade, className);
            MaterialListView.Init(grade, subject, clss, semester, bdc);
        }
    }
}
