/*
 * Hosts one option panel (OptOverAllJudgement) and one detail panel (OverAllJudgementDetail) for
 * the overall judgement screen. It creates both with itself as their parent, adds them to two
 * grids when loaded, then has the option panel load data. The public and internal methods pass
 * data updates, panel switches, Excel copies and support-information requests straight through to
 * the detail panel.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// OverAllJudgementBase.xaml の相互作用ロジック
    /// </summary>
    public partial class OverAllJudgementBase : UserControl
    {
        /// <summary>
        /// Each array holds one control. Forwarding methods cast element 0 to its concrete type.
        /// </summary>
        private UserControl[] _uc;
        private UserControl[] _ucOption;
        private MainWindow _mw;

        /// <summary>
        /// ｺﾝｽﾄﾗｸﾀ
        /// </summary>
        /// <param name="mw"></param>
        public OverAllJudgementBase(MainWindow mw)
        {
            InitializeComponent();

            // Both children receive this page so they can call back into it.
            _ucOption = new UserControl[1];
            _ucOption[0] = new OptOverAllJudgement(this);

            _uc = new UserControl[1];
            _uc[0] = new OverAllJudgementDetail(this);

            _mw = mw;
        }

        /// <summary>
        /// 表示された時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The children are placed in the grids on Loaded rather than in the constructor.
            this.grdInputOption.Children.Add(_ucOption[0]);
            this.grdInputOperation.Children.Add(_uc[0]);

            this._ucOption[0].Visibility = Visibility.Visible;
            this._uc[0].Visibility = Visibility.Visible;
            ((OptOverAllJudgement)this._ucOption[0]).UpdateData();
        }

        /// <summary>
        /// メインウィンドウ取得
        /// </summary>
        /// <returns></returns>
        public MainWindow GetMainWindow()
        {
            // Lets the child panels reach the main window.
            return this._mw;
        }

        /// <summary>
        /// パネル仕切り替え
        /// </summary>
        public void ChangePanelToDetail()
        {
            if (this._uc != null)
            {
                ((OverAllJudgementDetail)this._uc[0]).ChangePanelToDetail();
            }
        }

        /// <summary>
        /// パネル仕切り替え
        /// </summary>
        public void ChangePanelToSimple()
        {
            if (this._uc != null)
            {
                ((OverAllJudgementDetail)this._uc[0]).ChangePanelToSimple();
            }
        }

        /// <summary>
        /// データ更新
        /// </summary>
        /// <param name="grade"></param>
        /// <param name="subject"></param>
        /// <param name="classes"></param>
        /// <param name="semester"></param>
        /// <param name="basicDataCode"></param>
        public void UpdateData(int grade, int subject, int[] classes, int semester, string basicDataCode)
        {
            // Hands the grade, subject, classes, semester and basic data code unchanged to the
            // detail panel.
            if (this._uc != null)
            {
                ((OverAllJudgementDetail)this._uc[0]).UpdateData(grade, subject, classes, semester, basicDataCode);
            }
        }

        /// <summary>
        /// エクセルコピー
        /// </summary>
        public void CopyExcel(int semester, int[] classes, bool isDetail)
        {
            ((OverAllJudgementDetail)this._uc[0]).CopyExcel(semester, classes, isDetail);
        }

        /// <summary>
        /// 生徒支援情報を反映
        /// </summary>
        /// <param name="semester"></param>
        /// <param name="classes"></param>
        /// <param name="isDetail"></param>
        internal void SchoolAffairsSupport(int semester, int[] classes, bool isDetail)
        {
            ((OverAllJudgementDetail)this._uc[0]).SchoolAffairsSupport(semester, classes, isDetail);
        }
    }
}
