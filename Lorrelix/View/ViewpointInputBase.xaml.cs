/*
 * Hosts the viewpoint input screen, which holds an option panel and two input panels: one for
 * material type WP and one for every other material. On load it shows only the panel that matches
 * the shared CurrentTargetModel. Save, cancel, redisplay and Excel output calls are forwarded to
 * that panel. It subscribes to the main window's ViewMoving event and blocks navigation while the
 * active panel still needs saving. Child panels are built in the constructor but are placed into
 * the XAML grids only in the Loaded handler.
 */
using static Lorrelix.Common.Materials;
using Lorrelix.Model;
using Lorrelix.View.SubT1;
using Lorrelix.View.SubT1.ViewPointView;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// ViewpointInputBase.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewpointInputBase : UserControl
    {
        public ParmViewpointInput ParameterViewpointInput { get; set; }

        /// <summary>
        /// Index 0 is ViewpointInputWprint and index 1 is ViewpointInputGakusyuu; every cast in
        /// this class relies on that order.
        /// </summary>
        private UserControl[] _uc;
        private UserControl[] _ucOption;
        private MainWindow _mw;
        private CurrentTargetModel _currentTargetModel;

        public void ReDisplayViewPointInputDataG()
        {
            ((ViewpointInputGakusyuu)_uc[1]).ReDisplayViewPointInputDataG();
        }
        public void ReDisplayViewPointInputDataW()
        {
            ((ViewpointInputWprint)_uc[0]).ReDisplayViewPointInputDataW();
        }

        public MainWindow GetMainWindow()
        {
            return _mw;
        }

        public void Save()
        {
            // Material is read from the shared model at call time rather than cached, so any value
            // other than WP is routed to the index 1 panel.
            if (_currentTargetModel.Material == TYPE.WP)
            {
                ((ViewpointInputWprint)_uc[0]).Save();
            }
            else
            {
                ((ViewpointInputGakusyuu)_uc[1]).Save();
            }
        }

        public void Cancel()
        {
            if (_currentTargetModel.Material == TYPE.WP)
            {
                ((ViewpointInputWprint)_uc[0]).Cancel();
            }
            else
            {
                ((ViewpointInputGakusyuu)_uc[1]).Cancel();
            }
        }

        public ViewpointInputBase(MainWindow mw)
        {
            InitializeComponent();
            _ucOption = new UserControl[1];

            _ucOption[0] = new OptViewpointInput(this);

            _uc = new UserControl[2];
            _uc[0] = new ViewpointInputWprint(this);
            _uc[1] = new ViewpointInputGakusyuu(this);

            _mw = mw;
            _currentTargetModel = CurrentTargetModel.Instance;

            ParameterViewpointInput = new ParmViewpointInput();

            // Subscribed for the lifetime of this instance, so the handler runs on every
            // ViewMoving raised by the window, even while this view is hidden.
            _mw.ViewMoving += Parent_ViewMoving;
        }


        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            grdInputOption.Children.Add(_ucOption[0]);

            // Both panels share one grid cell; only their Visibility decides which one the user
            // sees.
            grdInputOperation.Children.Add(_uc[0]);
            grdInputOperation.Children.Add(_uc[1]);

            if (_currentTargetModel.Material == TYPE.WP)
            {
                _uc[0].Visibility = Visibility.Visible;
                _uc[1].Visibility = Visibility.Hidden;
            }
            else
            {
                _uc[0].Visibility = Visibility.Hidden;
                _uc[1].Visibility = Visibility.Visible;
            }

            _ucOption[0].Visibility = Visibility.Visible;
        }

        private void Parent_ViewMoving(object sender, MainWindow.MoveViewEventArgs e)
        {
            // The visibility check keeps a hidden instance of this screen from vetoing navigation
            // that starts in other views.
            if (this.Visibility == Visibility.Visible)
            {
                bool reqSave = false;
                if (_currentTargetModel.Material == TYPE.WP)
                {
                    reqSave = ((ViewpointInputWprint)_uc[0]).GetRequiredSaving();
                }
                else
                {
                    reqSave = ((ViewpointInputGakusyuu)_uc[1]).GetRequiredSaving();
                }
                if (reqSave == true)
                {
                    // A veto is only ever set here, never cleared, so a permit already refused
                    // elsewhere is preserved.
                    e.MovePermit = false;
                    return;
                }
            }
        }

        public void CreateExcelOutput()
        {
            // The exporter is chosen in three ways: material G uses the Gakusyuu lists; otherwise
            // the HK variant is used only when both WPKakunin and DisplayKakuninPrint are true;
            // anything else gets the H variant. For example, a WP material with WPKakunin true but
            // DisplayKakuninPrint false goes to ViewPointViewExcelWPrintH.
            if (CurrentTargetModel.Instance.Material == TYPE.G)
            {
                var obj = new ViewPointViewExcelGakusyuu();
                var (Hlist,List) = ((ViewpointInputGakusyuu)_uc[1]).GetList();

                obj.Exec(Hlist,List, this.ParameterViewpointInput);
            }
            else if (CurrentTargetModel.Instance.WPKakunin && ParameterViewpointInput.DisplayKakuninPrint)
            {
                var obj = new ViewPointViewExcelWPrintHK();
                var (Hlist,List) = ((ViewpointInputWprint)_uc[0]).GetListHK();

                obj.Exec(Hlist,List, this.ParameterViewpointInput);
            }
            else
            {
                var obj = new ViewPointViewExcelWPrintH();
                var (Hlist, List) = ((ViewpointInputWprint)_uc[0]).GetListH();

                obj.Exec(Hlist, List, this.ParameterViewpointInput);
            }
        }
    }
}
