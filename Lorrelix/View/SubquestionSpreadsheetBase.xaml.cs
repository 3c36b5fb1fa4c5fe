/*
 * Builds and switches between a per-class and a per-grade subquestion spreadsheet panel, beside
 * one option panel, and creates the aggregation input for them. The constructor creates the child
 * controls, and the Loaded handler puts them into the grids with the class panel shown. The panel
 * switch methods change Visibility, and CopyExcel uses the class panel's Visibility to pick the
 * panel that copies. AggregateQuestionData reads SurfaceFlg from the shared parameters to set the
 * face. It then builds the header from the material number and aggregates one class or a whole
 * grade.
 */
using Lorrelix.View.SubT2;
using Lorrelix.View.SubT2.SubQuestionSpreadsheet;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static Lorrelix.View.SubT2.SubQuestionSpreadsheet.SubQuestionSpreadsheetInput;

namespace Lorrelix.View {
    /// <summary>
    /// SubquestionSpreadsheetBase.xaml の相互作用ロジック
    /// </summary>
    public partial class SubquestionSpreadsheetBase : UserControl {
        /// <summary>
        /// Operation panels indexed by casting AggregateType; with two slots, Class and College
        /// must cast to 0 and 1.
        /// </summary>
        UserControl[] _uc;
        UserControl[] _ucOption;
        /// <summary>
        /// Parameters held for the whole panel; AggregateQuestionData reads SurfaceFlg from it to
        /// choose front or back.
        /// </summary>
        public ParmSubquestionSpreadsheet ParameterSubquestionSpreadsheet {
            get; set;
        }
        /// <summary>
        /// Main window; in this class it is used only to forward navigation from
        /// GoSubquestionInput.
        /// </summary>
        private MainWindow _mw;

        public SubquestionSpreadsheetBase(MainWindow mw) {
            // Child panels are created here but not added to the grids until Loaded.
            InitializeComponent();
            ParameterSubquestionSpreadsheet = new ParmSubquestionSpreadsheet();
            _ucOption = new UserControl[1];
            _ucOption[0] = new OptSubquestionSpreadsheet(this);
            _uc = new UserControl[2];
            _uc[(int)AggregateType.Class] = new SubquestionSpreadsheetClass(this);
            _uc[(int)AggregateType.College] = new SubquestionSpreadsheetGrade(this);
            _mw = mw;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            grdInputOption.Children.Add(_ucOption[0]);
            // Both operation panels sit in the same grid and overlap, so Visibility alone decides
            // which one is seen.
            grdInputOperation.Children.Add(_uc[(int)AggregateType.Class]);
            grdInputOperation.Children.Add(_uc[(int)AggregateType.College]);
            _ucOption[0].Visibility = Visibility.Visible;
            _uc[(int)AggregateType.Class].Visibility = Visibility.Visible;
            _uc[(int)AggregateType.College].Visibility = Visibility.Hidden;
        }

        // B4に切単票を印刷する指示書を呼び出したとき
        public void ChangePanelToClass() {
            // Hidden keeps the other panel in the tree with its state, so switching back needs no
            // rebuild.
            _uc[(int)AggregateType.Class].Visibility = Visibility.Visible;
            _uc[(int)AggregateType.College].Visibility = Visibility.Hidden;
        }

        // B4に学年単位の切単票を印刷する指示書を呼び出したとき
        public void ChangePanelToGrade() {
            _uc[(int)AggregateType.Class].Visibility = Visibility.Hidden;
            _uc[(int)AggregateType.College].Visibility = Visibility.Visible;
        }
        // Parameter変更
        public void ReDisplaySubquestionSpreadSheetClass() {
            ((SubquestionSpreadsheetClass)_uc[(int)AggregateType.Class]).ReDisplay();
        }
        // Parameter変更
        public void ReDisplaySubquestionSpreadSheetClassSchool() {
            ((SubquestionSpreadsheetGrade)_uc[(int)AggregateType.College]).ReDisplay();
        }


        // エクセル整形コピー（表示中の組または学年の表）
        public void CopyExcel() {
            // Any Visibility other than Visible on the class panel, Hidden or Collapsed, sends the
            // copy to the grade panel.
            if (_uc[(int)AggregateType.Class].Visibility == Visibility.Visible) {
                ((SubquestionSpreadsheetClass)_uc[(int)AggregateType.Class]).CopyExcel();
            } else {
                ((SubquestionSpreadsheetGrade)_uc[(int)AggregateType.College]).CopyExcel();
            }
        }

        public void GoSubquestionInput() {
            _mw.GoSubquestionInput();
        }

        // テスト用メソッド
        public void TestRead(bool classSelect, int grade, string className, int materialType, string printCodeS, string printCodeB) {
            // true aggregates one class by className; false aggregates the whole grade and
            // className is ignored.
            var aggregateType = classSelect == true ? AggregateType.Class : AggregateType.College;
            var subquestion = new SubQuestionSpreadsheetInput(aggregateType);
            // materialType 1 builds the header from printCodeS alone; any other value uses
            // printCodeS and printCodeB.
            if (materialType == 1) {
                subquestion.MakeHeaderInfoForGakusyuu(printCodeS);
                if(aggregateType == AggregateType.Class) {
                    subquestion.Aggregate(grade, className);
                } else {
                    subquestion.Aggregate(grade);
                }
            } else  {
                subquestion.MakeHeaderInfoForWprint(printCodeS, printCodeB);
                if (aggregateType == AggregateType.Class) {
                    subquestion.Aggregate(grade, className);
                } else {
                    subquestion.Aggregate(grade);
                }
            }
        }

        // フォーマットを作成するとき
        public SubQuestionSpreadsheetInput AggregateQuestionData(bool classSelect, int grade, string className, int materialNo, string printCodeS, string printCodeB) {
            var aggregateType = classSelect == true ? AggregateType.Class : AggregateType.College;
            var subquestion = new SubQuestionSpreadsheetInput(aggregateType);

            // SurfaceFlg true sets FRONT and false sets BACK, before the header is built and
            // aggregation runs.
            if (ParameterSubquestionSpreadsheet.SurfaceFlg) {
                subquestion.SetFace(FACE_TYPE.FRONT);
            } else {
                subquestion.SetFace(FACE_TYPE.BACK);
            }

            // Example: materialNo 1 with classSelect false calls
            // MakeHeaderInfoForGakusyuu(printCodeS) and then Aggregate(grade), so printCodeB and
            // className go unused.
            if (materialNo == 1) {
                subquestion.MakeHeaderInfoForGakusyuu(printCodeS);
                if (aggregateType == AggregateType.Class) {
                    subquestion.Aggregate(grade, className);
                } else {
                    subquestion.Aggregate(grade);
                }
            } else {
                // Any materialNo other than 1, such as 0 or 2, takes this branch with both print
                // codes.
                subquestion.MakeHeaderInfoForWprint(printCodeS, printCodeB);
                if (aggregateType == AggregateType.Class) {
                    subquestion.Aggregate(grade, className);
                } else {
                    subquestion.Aggregate(grade);
                }
            }
            // The filled input is returned so the caller can build the format from it.
            return subquestion;
        }
    }
}
