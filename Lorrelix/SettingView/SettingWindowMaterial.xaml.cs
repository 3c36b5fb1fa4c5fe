/*
 * Lets the user choose the teaching material, whether submitting users are asked to confirm, and
 * the society type, and writes these choices into the InitSetupModel that the wizard window passes
 * in. The radio handlers record the material choice and enable or disable the dependent controls.
 * Loaded sets up the first state according to the subject, and IsVisibleChanged puts the model's
 * values back into the controls when the page is shown again. The next button copies the controls
 * into the model, then calls the parent's TransitNext with this class's name.
 */
using Lorrelix.Common;
using Lorrelix.Model;
using System.Windows;
using System.Windows.Controls;
using static Lorrelix.Model.InitSetupModel;

namespace Lorrelix.SettingView
{
    /// <summary>
    /// SettingWindowMaterial.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingWindowMaterial : UserControl
    {
        /// <summary>
        /// The owning wizard window. TransitNext is called on it with this class's name.
        /// </summary>
        InitialSettingWindow _parent;
        /// <summary>
        /// This is the model object the constructor received. Every handler reads it or writes it
        /// directly.
        /// </summary>
        InitSetupModel Model;

        public SettingWindowMaterial(InitialSettingWindow parent, ref InitSetupModel initSetupModel)
        {
            Model = initSetupModel;
            // DataContext is set before InitializeComponent, so XAML bindings find the model as
            // soon as the elements are created.
            DataContext = Model;
            InitializeComponent();
            _parent = parent;
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            //教材名の設定
            Model.MaterialName = radGakusyuu.IsChecked == true ? Materials.NAME.TASSEI : Materials.NAME.WP;
            //提出ユーザへの確認の有無
            Model.WithKakunin = chkKakunin.IsChecked.Value;
            //配の種類
            Model.SocType = radPai.IsChecked == true ? SOC_TYPE.PAI : SOC_TYPE.ZAB;

            // Navigation happens only after all three model values have been written.
            _parent.TransitNext(this.GetType().Name);
        }

        /// <summary>
        /// This can fire inside InitializeComponent if the XAML checks this button, before
        /// chkKakunin and the later controls exist.
        /// </summary>
        private void radGakusyuu_Checked(object sender, RoutedEventArgs e)
        {
            //提出の確認はMWのみの場合
            if (chkKakunin != null)
            {
                //chkKakunin以降がnullの場合があるためその対応
                chkKakunin.IsEnabled = false;
                //発注教科なら配を使えるようにする
                if (Model.Subject == (int)SubjectSetting.INDEX_TYPE.SOCIETY)
                {
                    radPai.IsEnabled = true;
                    radZabuton.IsEnabled = true;
                }
            }
            // This runs outside the null check, so MaterialName is recorded even during that early
            // call.
            Model.MaterialName = Materials.NAME.TASSEI;
        }

        private void radWprint_Checked(object sender, RoutedEventArgs e)
        {
            //MWの場合は提出の確認を有効にする
            if (chkKakunin != null)
            {
                //chkKakunin以降がnullの場合があるためその対応
                chkKakunin.IsEnabled = true;
                //発注教科なら配は使用できない
                if (Model.Subject == (int)SubjectSetting.INDEX_TYPE.SOCIETY)
                {
                    radPai.IsEnabled = false;
                    radZabuton.IsEnabled = false;
                }
            }
            Model.MaterialName = Materials.NAME.WP;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //発注教科以外は配を見せない
            if (Model.Subject != (int)SubjectSetting.INDEX_TYPE.SOCIETY)
            {
                // Zero-height rows hide the order message and both society-type rows for any
                // subject other than society.
                this.rdfOrderMsg.Height = new GridLength(0);
                this.rdfPai.Height = new GridLength(0);
                this.rdfZabuton.Height = new GridLength(0);
                // Only a stored TASSEI value is pushed into the radio button here. Otherwise the
                // buttons keep their XAML state.
                if (Model.MaterialName == Materials.NAME.TASSEI)
                {
                    this.radGakusyuu.IsChecked = true;          //Materialのラジオボタン初期化
                    this.chkKakunin.IsEnabled = false;          //提出ユーザーへの確認検査ボックス初期化
                }
                this.radPai.IsEnabled = false;                  //配ラジオボタン初期化
                this.radZabuton.IsEnabled = false;              //座布団ラジオボタン初期化
            }
            else
            {
                // For the society subject, TASSEI is always selected on load. This runs
                // radGakusyuu_Checked, which sets Model.MaterialName to TASSEI.
                this.radGakusyuu.IsChecked = true;              //Materialのラジオボタン初期化
                this.chkKakunin.IsEnabled = false;              //提出ユーザーへの確認検査ボックス初期化
                this.radPai.IsEnabled = true;                   //配ラジオボタン初期化
                this.radZabuton.IsEnabled = true;               //座布団ラジオボタン初期化
            }
        }

        private void radPai_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rdo = (RadioButton)sender;
            if (rdo != null)
            {
                // The society type follows the sender's own state: checked gives PAI, anything
                // else gives ZAB.
                Model.SocType = rdo.IsChecked == true ? SOC_TYPE.PAI : SOC_TYPE.ZAB;
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // On first display, Loaded prepares the controls. Restoring from the model
                // therefore only happens when the page becomes visible again after being hidden.
                if (this.IsLoaded)
                {
                    radGakusyuu.IsChecked = Model.MaterialName == Materials.NAME.TASSEI;
                    chkKakunin.IsChecked = Model.WithKakunin;
                    radPai.IsChecked = Model.SocType == SOC_TYPE.PAI;
                }
            }
        }
    }
}
