/*
 * Hosts the viewpoint spreadsheet screen: an option panel plus three panels (Gakusyuu for material
 * G, Wprint for other materials, and a User panel). The material is captured once at construction,
 * so later changes to the shared model do not change which material panel this instance uses.
 * Loaded shows the material panel and hides the User panel. The two ChangePanel methods then
 * switch between those two and reset the check boxes of the panel being shown. The redisplay and
 * copy methods call fixed indices whether or not that panel is visible.
 */
using static Lorrelix.Common.Materials;
using Lorrelix.Model;
using Lorrelix.View.SubT2;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// ViewpointSpreadsheetBase.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewpointSpreadsheetBase : UserControl
    {

        public ParmViewpointSpreadsheet ParameterViewpointSpreadsheet { get; set; }

        private CurrentTargetModel _currentTargetModel;
        /// <summary>
        /// Index 0 is Gakusyuu, 1 is Wprint and 2 is User; the casts below depend on this order.
        /// </summary>
        private UserControl[] _uc;
        private UserControl[] _ucOption;
        private MainWindow _mw;
        /// <summary>
        /// This is a snapshot of the material taken in the constructor and used by Loaded and the
        /// panel switches.
        /// </summary>
        private TYPE _currentMaterial;

        public ViewpointSpreadsheetBase(MainWindow mw)
        {
            InitializeComponent();


            this.ParameterViewpointSpreadsheet = new ParmViewpointSpreadsheet();

            _ucOption = new UserControl[1];

            _ucOption[0] = new OptViewpointSpreadsheet(this);

            _uc = new UserControl[3];
            _uc[0] = new ViewpointSpreadsheetGakusyuu(this);
            _uc[1] = new ViewpointSpreadsheetWprint(this);
            _uc[2] = new ViewpointSpreadsheetUser(this);

            _mw = mw;

            _currentTargetModel = CurrentTargetModel.Instance;
            _currentMaterial = _currentTargetModel.Material;

            _mw.ViewMoving += Parent_ViewMoving;
        }


        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            grdInputOption.Children.Add(_ucOption[0]);

            // All three panels sit in the same grid, and visibility alone selects the one
            // displayed.
            grdInputOperation.Children.Add(_uc[0]);
            grdInputOperation.Children.Add(_uc[1]);
            grdInputOperation.Children.Add(_uc[2]);


            _ucOption[0].Visibility = Visibility.Visible;
            if(_currentMaterial == TYPE.G)
            {
                _uc[0].Visibility = Visibility.Visible;
                _uc[1].Visibility = Visibility.Hidden;
            }
            else
            {
                _uc[0].Visibility = Visibility.Hidden;
                _uc[1].Visibility = Visibility.Visible;
            }
            _uc[2].Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The handler is subscribed but empty, so this view never vetoes navigation.
        /// </summary>
        private void Parent_ViewMoving(object sender, MainWindow.MoveViewEventArgs e)
        {
        }

        public void ChangePanelToSingakusya()
        {
            if (_currentMaterial == TYPE.G)
            {
                // Only the panel for the captured material is shown; the other material panel
                // stays hidden from Loaded.
                _uc[0].Visibility = Visibility.Visible;
                ((ViewpointSpreadsheetGakusyuu)_uc[0]).ResetCheckBox();
            }
            else
            {
                _uc[1].Visibility = Visibility.Visible;
                ((ViewpointSpreadsheetWprint)_uc[1]).ResetCheckBox();
            }
            _uc[2].Visibility = Visibility.Hidden;
        }

        public void ChangePanelToUser()
        {
            if (_currentMaterial == TYPE.G)
            {
                _uc[0].Visibility = Visibility.Hidden;
            }
            else
            {
                _uc[1].Visibility = Visibility.Hidden;
            }
            _uc[2].Visibility = Visibility.Visible;
            ((ViewpointSpreadsheetUser)_uc[2]).ResetCheckBox();
        }

        /// <summary>
        /// This forwards to the Wprint panel even when the current material is G and that panel is
        /// hidden.
        /// </summary>
        public void ReDisplayViewPointSheetW()
        {
            ((ViewpointSpreadsheetWprint)_uc[1]).ReDisplayViewPointSheetW();
        }

        public void ReDisplayViewPointSheetG()
        {
            ((ViewpointSpreadsheetGakusyuu)_uc[0]).ReDisplayViewPointSheetG();
        }

        public void ReDisplayViewPointSheetU()
        {
            ((ViewpointSpreadsheetUser)_uc[2]).ReDisplayViewPointSheetU();
        }

        /// <summary>
        /// The body contains no await, so it runs synchronously like the other copy methods.
        /// </summary>
        public async void CopyExcelG()
        {
            ((ViewpointSpreadsheetGakusyuu)_uc[0]).CopyExcel();
        }

        public void CopyExcelW()
        {
            ((ViewpointSpreadsheetWprint)_uc[1]).CopyExcel();
        }

        public void CopyExcelU()
        {
            ((ViewpointSpreadsheetUser)_uc[2]).CopyExcel();
        }

        public MainWindow GetMainWindow()
        {
            return _mw;
        }

        /// <summary>
        /// This is an empty event handler; it changes no visibility.
        /// </summary>
        private void VisibleInit(object sender, RoutedEventArgs e)
        {

        }
    }
}
