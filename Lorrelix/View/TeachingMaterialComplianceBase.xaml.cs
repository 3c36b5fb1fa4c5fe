/*
 * Hosts the material change and material selection panels and carries out the material change
 * itself. Both panels are created with this control as parent and added to one grid on load; after
 * that only one is visible at a time. ChangeMaterial hides the main window and opens the initial
 * setting dialog. When the dialog raises its register event, DeleteMaterialInfo removes the
 * current material's print question data, print data, print settings and grade setting between a
 * begin and a commit on AppMainManeger. It then reports the outcome back through the event
 * arguments.
 */
using Lorrelix.Model;
using SQliteDatabase;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// TeachingMaterialComplianceBase.xaml の相互作用ロジック
    /// </summary>
    public partial class TeachingMaterialComplianceBase : UserControl
    {
        /// <summary>
        /// Index 0 is the material change panel and index 1 the material selection panel; the
        /// switch methods below rely on this order.
        /// </summary>
        UserControl[] _uc;
        MainWindow _mw;

        public TeachingMaterialComplianceBase(MainWindow mw)
        {
            InitializeComponent();

            _uc = new UserControl[2];
            _uc[0] = new TeachingMaterialComplianceMaterialChange(this);
            _uc[1] = new TeachingMaterialComplianceMaterialSelection(this);

            this._mw = mw;
            this._mw.ViewMoving += Parent_ViewMoving;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Both panels share the grid and stay in it; switching only changes Visibility, and
            // Hidden keeps each panel's layout space.
            this.grdInputOperation.Children.Add(_uc[0]);
            this.grdInputOperation.Children.Add(_uc[1]);

            _uc[0].Visibility = Visibility.Visible;
            _uc[1].Visibility = Visibility.Hidden;
        }



        private void Parent_ViewMoving(object sender, MainWindow.MoveViewEventArgs e)
        {
            bool TargetVisibility = this.Visibility == Visibility.Visible;
        }

        public void ChangePanelToMaterialSelection()
        {
            _uc[0].Visibility = Visibility.Hidden;
            _uc[1].Visibility = Visibility.Visible;
        }

        public void ChangePanelToMaterialChange()
        {
            _uc[0].Visibility = Visibility.Visible;
            _uc[1].Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 教材削除処理
        /// </summary>
        private bool DeleteMaterialInfo()
        {
            // All target values come from the CurrentTargetModel singleton at the moment of the
            // call, so they describe the material current when the dialog asks for deletion.
            var TargetGrade = CurrentTargetModel.Instance.Grade;                //クエリ文字列に対するグレードを取得
            var TargetCode = CurrentTargetModel.Instance.Subject;               //クエリ文字列に対する教科を取得
            var TargetYear = CurrentTargetModel.Instance.Year;                  //対象年度
            var SubjectString = CurrentTargetModel.Instance.SubjectString;      //教科文字列

            //教材に紐づく情報を削除する処理
            bool BoolBasić = CurrentTargetModel.Instance.BasicDataCode != null;     //基本学習の利用
            bool BoolUnit = CurrentTargetModel.Instance.BasicDataCode2 != null;     //単元テストの利用

            // The unit lists for both codes are read before the transaction starts; each unit
            // carries a front and a back print code whose question data is deleted below.
            var BasicDataUnitInfoList = AppDataManeger.GetInstance().GetList<BasicDataUnitInfo>(new BasicDataUnitInfo
            {
                BasicDataCode = CurrentTargetModel.Instance.BasicDataCode
            });

            var BasicDataUnitInfoList2 = AppDataManeger.GetInstance().GetList<BasicDataUnitInfo>(new BasicDataUnitInfo
            {
                BasicDataCode = CurrentTargetModel.Instance.BasicDataCode2
            });

            // The grade setting is looked up by year, grade and subject string, while PrintData
            // further down is matched by the numeric subject code.
            var ComplianceCondition = AppMainManeger.GetInstance().GetList<GradeSetting>(new GradeSetting()
            {
                Year = TargetYear,
                Grade = TargetGrade,
                Subject = SubjectString
            }).FirstOrDefault();

            AppMainManeger ami = AppMainManeger.GetInstance();

            try
            {
                ami.BeginTransaction();

                // A list is walked only when its code is set, so a material with only one test
                // type leaves the other list unused.
                if (BoolBasić && BasicDataUnitInfoList != null)
                {
                    foreach (BasicDataUnitInfo item in BasicDataUnitInfoList)
                    {
                        AppMainManeger.GetInstance().DeleteAll(new PrintQuestionData
                        {
                            PrintCode = item.FrontPrintCode
                        });

                        AppMainManeger.GetInstance().DeleteAll(new PrintQuestionData
                        {
                            PrintCode = item.BackPrintCode
                        });
                    }
                }

                if (BoolUnit && BasicDataUnitInfoList2 != null)
                {
                    foreach (BasicDataUnitInfo item in BasicDataUnitInfoList2)
                    {
                        AppMainManeger.GetInstance().DeleteAll(new PrintQuestionData
                        {
                            PrintCode = item.FrontPrintCode
                        });

                        AppMainManeger.GetInstance().DeleteAll(new PrintQuestionData
                        {
                            PrintCode = item.BackPrintCode
                        });
                    }
                }


                //PrintDataは接続していなくても削除OK
                AppMainManeger.GetInstance().DeleteAll(new PrintData()
                {
                    Grade = TargetGrade,
                    Subject = TargetCode
                });

                //PrintSettingは印刷情報（PrintData）に接続しているので、先に削除
                if (ComplianceCondition != null)
                {
                    // The print setting codes come from the stored grade setting rather than from
                    // CurrentTargetModel, and each is used only when not null.
                    if (ComplianceCondition.BasicDataCode != null)
                    {
                        AppMainManeger.GetInstance().DeleteAll(new PrintSetting()
                        {
                            //基本学習テストの印刷情報削除
                            BasicDataCode = ComplianceCondition.BasicDataCode
                        });
                    }

                    if (ComplianceCondition.BasicDataCode2 != null)
                    {
                        AppMainManeger.GetInstance().DeleteAll(new PrintSetting()
                        {
                            //単元テストの印刷情報削除
                            BasicDataCode = ComplianceCondition.BasicDataCode2
                        });
                    }
                }

                //教材のコンプライアンス情報の削除
                AppMainManeger.GetInstance().DeleteAll(new GradeSetting()
                {
                    Year = TargetYear,
                    Grade = TargetGrade,
                    Subject = SubjectString
                });

                ami.CommitTransaction();
            }
            catch (Exception e)
            {
                Log.Error(e);
                // On any exception the error is logged, the transaction is rolled back and false
                // tells the dialog that deletion did not complete.
                ami.RollbackTransaction();
                return false;
            }

            return true;
        }

        internal void ChangeMaterial()
        {
            int gradeNum = CurrentTargetModel.Instance.Grade;
            int TargetSubject = CurrentTargetModel.Instance.Subject;  //クエリ文字列のGet
            // TargetSubjects packs subject and grade as subject × 10 + grade; subject 3 and grade
            // 2 give 32.
            InitialSettingWindow initialSettingWindow = new InitialSettingWindow(true)
            {
                TargetSubjects = TargetSubject * 10 + gradeNum
            };
            initialSettingWindow.RegisterNewMaterialEventHandler += Isw_RegisterNewMaterialEventHandler;
            _mw.Hide();
            // ShowDialog blocks until the dialog closes, and the register event it may raise
            // meanwhile runs DeleteMaterialInfo. The handler is detached afterwards so that window
            // no longer calls into this control.
            initialSettingWindow.ShowDialog();
            initialSettingWindow.RegisterNewMaterialEventHandler -= Isw_RegisterNewMaterialEventHandler;
            // The screens built for the old material are built again on their next visit.
            DisplayControlInfo.SetInitFlgAll();
            _mw.Show();
            _mw.GoToTop();
        }

        private void Isw_RegisterNewMaterialEventHandler(object sender, InitialSettingWindow.RegisterNewMaterialEventArgs e)
        {
            // DeleteCompleted carries true after a commit and false after a rollback.
            e.DeleteCompleted = DeleteMaterialInfo();
        }
    }
}
