/*
 * Shows the last page of the initial-setup window. Each time the page is shown again, it fills its
 * labels from the shared InitSetupModel, and when the parent is in material-only mode it hides the
 * year, storage and statistics fields. On OK in that mode, only the material information is saved.
 * Otherwise, DoConfirmationProc runs a fixed chain: write the app config, create the database in
 * the save folder, save the material information, then store the main setting row; when a step
 * fails it deletes the config file and reports the failure. Material saving looks up basic data
 * codes by grade, textbook and material name, registers the grade setting, and then pushes the
 * choice into CurrentTargetModel.
 */
using Lorrelix.Common;
using Lorrelix.Dialog;
using Lorrelix.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.SettingView
{
    /// <summary>
    /// SettingWindowConfirm.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingWindowConfirm : UserControl
    {
        // 教材名 学習の達成
        private const string CST_GAKUSYUU   = "学習の達成";
        // 教材名 Wプリント
        private const string CST_WPRINT_1 = "Wプリント(確認プリントなし)";
        /// <summary>
        /// Contains the substring "確認プリントあり", which SaveTeachingMaterialInfo checks to set the
        /// confirmation flag; the label without a confirmation print does not contain it.
        /// </summary>
        private const string CST_WPRINT_2 = "Wプリント(確認プリントあり)";
        // 有効/無効
        private const string CST_ENABLED  = "有効";
        private const string CST_DISABLED = "無効";
        // する/しない
        private const string CST_DOEXEC   = "する";
        private const string CST_DONOTEXEC= "しない";

        /// <summary>
        /// Label prefixes that GetTextBook joins to book names with a colon.
        /// </summary>
        private readonly string CST_SELECT_CHIRI = "地理";
        private readonly string CST_SELECT_REKISHI = "歴史";
        private readonly string CST_SELECT_KOUMIN = "公民";
        private readonly string CST_SELECT_HYOUKA = "評価";
        private readonly string CST_SELECT_KAKUNIN = "確認";

        private InitialSettingWindow _parent;

        private InitSetupModel Model;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SettingWindowConfirm(InitialSettingWindow parent, ref InitSetupModel initSetupModel)
        {
            // Keeps a reference to the caller's model object, so later edits to that object show
            // up when the page refreshes. The ref keyword has no further effect, because the
            // parameter is only read.
            this.Model = initSetupModel;
            InitializeComponent();
            _parent = parent;
        }
        /// <summary>
        /// 確認画面の値を設定
        /// </summary>
        public void DisplaySettingValue()
        {
            //==============================================
            // 教材情報
            //==============================================
            if( this.Model.MaterialName == CST_GAKUSYUU )
            {
                // The label text set here is read back by SaveTeachingMaterialInfo as the material
                // name, so DisplaySettingValue must run before saving.
                lblMaterial.Content = CST_GAKUSYUU;
            }
            else
            {
                // Any material name other than the exact TASSEI label is shown as a W print
                // variant, chosen by WithKakunin.
                if(this.Model.WithKakunin == true)
                {
                    lblMaterial.Content = CST_WPRINT_2;
                }
                else
                {
                    lblMaterial.Content = CST_WPRINT_1;
                }
            }
            // The same string is stored as the textbook by InitalizeGradeSetting.
            lblCompliant.Content = GetTextBook();
            // These fields are filled only in full setup mode; the two panel visibilities below
            // are set in both modes.
            if (_parent.OnlyCompliant == false)
            {
                //==============================================
                // データ保存先
                //==============================================
                txtImplementationYyear.Text = this.Model.Year.ToString() + "年度";
                txtEffectiveness.Text = (this.Model.EnableBackup) ? CST_ENABLED : CST_DISABLED;
                txtBackupPath.Text = this.Model.BackupPath;
                txtSaveDestinationPath.Text = this.Model.SavePath;

                //==============================================
                // 集計情報
                //==============================================
                txtSendOnOff.Text = (this.Model.EnableSendingData) ? CST_DOEXEC : CST_DONOTEXEC;
                txtPrefecture.Text = this.Model.PrefName;
                txtSchoolAffairs.Text = this.Model.SupportSoftName;
            }

            if( this.Model.EnableBackup )
            {
                grdAutoBackupPath.Visibility = Visibility.Visible;
            }
            else
            {
                grdAutoBackupPath.Visibility = Visibility.Collapsed;
            }

            if(this.Model.EnableSendingData)
            {
                grdPrefecture.Visibility = Visibility.Visible;
            }
            else
            {
                grdPrefecture.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// コンテンツ表示完了
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_parent.OnlyCompliant)
            {
                // Hidden rather than Collapsed, so the fields still take up their layout space.
                lblData.Visibility = System.Windows.Visibility.Hidden;
                txtSaveDestinationPath.Visibility = System.Windows.Visibility.Hidden;
                lblBackupF.Visibility = System.Windows.Visibility.Hidden;
                txtEffectiveness.Visibility = System.Windows.Visibility.Hidden;
                txtBackupPath.Visibility = System.Windows.Visibility.Hidden;
                lblStatistics.Visibility = System.Windows.Visibility.Hidden;
                txtSendOnOff.Visibility = System.Windows.Visibility.Hidden;
                lblPrefecture.Visibility = System.Windows.Visibility.Hidden;
                txtPrefecture.Visibility = System.Windows.Visibility.Hidden;
                lbImplementationYyear.Visibility = System.Windows.Visibility.Hidden;
                txtImplementationYyear.Visibility = System.Windows.Visibility.Hidden;
                lblSchoolAffairs.Visibility = System.Windows.Visibility.Hidden;
                txtSchoolAffairs.Visibility =  System.Windows.Visibility.Hidden;
            }
        }
        /// <summary>
        /// 戻るボタン押下時
        /// </summary>
        private void btnForward_Click(object sender, RoutedEventArgs e)
        {
            // Hands navigation back to the parent window, identifying this page by its type name.
            _parent.TransitPrev(this.GetType().Name);
        }
        /// <summary>
        /// OKボタン押下時
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // In material-only mode the window closes only after a successful save; after a
            // failure it stays open.
            if( _parent.OnlyCompliant)
            {
                // 学習の達成かWプリントかを設定
                if(SaveTeachingMaterialInfo() == true)
                {
                    Message.Show("教材情報を保存しました。", MessageType.Information);
                    _parent.Close();
                }
                else
                {
                    Message.Show("教材情報の保存に失敗しました。", MessageType.Information);
                }
            }
            else
            {
                DoConfirmationProc(this.Model.Year);
            }
        }
        /// <summary>
        /// 教材情報の保存
        /// </summary>
        private bool SaveTeachingMaterialInfo()
        {
            // Stays false unless registration returns 1; any exception is also turned into false.
            bool ret = false;

            try
            {
                //教科学年設定情報情報を更新			
                if( _parent.RegisterNewMaterial() == false)
                {
                    // If this registration returns false, the method reports and returns before
                    // any lookup.
                    Message.Show("変更元データの削除に失敗しました。", MessageType.Information);
                    return false;
                }
                // The material name is taken from the displayed label, so the text set in
                // DisplaySettingValue decides the stored material.
                string materialName = (string)lblMaterial.Content;
                var socType = (this.Model.SocType == InitSetupModel.SOC_TYPE.PAI) ? Lorrelix.Common.Const.SocialStudeisType.PAI : Lorrelix.Common.Const.SocialStudeisType.ZAB;
                // These zeros and empty names are passed as they are whenever the social-studies
                // branch is not taken.
                int SocGrade1 = 0;
                int SocGrade2 = 0;
                string SocName1 = "";
                string SocName2 = "";
                // Stays null when no matching code is found, which makes the method return false
                // before registering.
                string[]? BasicDataCode = null;
                // Fetches every basic data row for this subject name and year; the filters below
                // then run in memory.
                var bookMaterial = SQliteDatabase.AppDataManeger.GetInstance().GetList<SQliteDatabase.BasicData>
                ( 
                    new SQliteDatabase.BasicData() 
                    { 
                        Subject = SubjectSetting.Instance.GetString( this.Model.Subject, SubjectSetting.STRING_TYPE.NAME),
                        Year = this.Model.Year
                    }
                );
                // 社会か？
                if( this.Model.MaterialName == Materials.NAME.WP ||
                    this.Model.Subject != (int)SubjectSetting.INDEX_TYPE.SOCIETY )
                {
                    // 社会以外、社会 && WP
                    string? code_1  = null;
                    string? code_2  = null;
                    // With no rows, BasicDataCode stays null and the save fails.
                    if (bookMaterial.Count > 0)
                    {
                        // 学年、教科、教材名をキーに、基本情報を取得する
                        IEnumerable<SQliteDatabase.BasicData> hyoukaData = bookMaterial.Where( s => s.Grade == this.Model.Grade && 
                                                                                                    s.Textbook == this.Model.BookName &&
                                                                                                    s.Material.Contains(  this.Model.MaterialName ) &&
                                                                                                    s.Material.Contains("確認") == false );

                        // The first matching row that is not a confirmation item supplies code_1;
                        // if none matches, code_1 stays null.
                        if (hyoukaData.Count() > 0)
                        {
                            code_1 = hyoukaData.First().BasicDataCode;
                        }
                        // WPの場合、確認プリントありの場合は、教材名が設定されている
                        if (this.Model.MaterialName == Materials.NAME.WP && this.Model.WithKakunin)
                        {
                            string kakuninTextbook = this.Model.BookName;
                            // For subject number 1, the confirmation book comes from
                            // BookNameKokugoWP instead of BookName.
                            if (this.Model.Subject == 1)
                            {
                                kakuninTextbook = this.Model.BookNameKokugoWP;
                            }
                            IEnumerable<SQliteDatabase.BasicData> kakuninData = bookMaterial.Where( s => s.Grade == this.Model.Grade && 
                                                                                                         s.Textbook == kakuninTextbook && 
                                                                                                         s.Material.Contains(this.Model.MaterialName) &&
                                                                                                         s.Material.Contains("確認") );
                            // With no confirmation row, BasicDataCode stays null and the save
                            // fails even when code_1 was found. If a confirmation row exists and
                            // code_1 is null, the array's first entry is null.
                            if (kakuninData.Count() > 0)
                            {
                                code_2 = kakuninData.First().BasicDataCode;
                                BasicDataCode = new string[] { code_1, code_2 };
                            }
                        }
                        else
                        {
                            // Always a one-element array here, which may hold null.
                            BasicDataCode = new string[] { code_1 };
                        }
                    }
                }
                else
                {
                    // 社会 && 各務、教科書学習

                    // 社会(各務) と社会(教科書学習)はグレードが異なる
                    // その学年に該当する社会のグレードを取得(ペアであることを想定)
                    (int grade1, int grade2) = Materials.GetSocGrade(this.Model.Grade, this.Model.SocType);
                    // GetSocGrade returns two grades for the model's grade and type; a row must
                    // match both grades and both first and second book names.
                    SocGrade1 = grade1;
                    SocGrade2 = grade2;
                    SocName1 = this.Model.SocFirst.BookName;
                    SocName2 = this.Model.SocSecond.BookName;
                    IEnumerable<SQliteDatabase.BasicData> socialData = bookMaterial.Where( s => s.Grade == grade1 && 
                                                                                                 s.Grade2 == grade2 && 
                                                                                                 s.Textbook == this.Model.SocFirst.BookName && 
                                                                                                 s.Textbook2 == this.Model.SocSecond.BookName);
                    if (socialData.Count() > 0)
                    {
                        // Only the first matching row's code is used.
                        BasicDataCode = new string[] { socialData.First().BasicDataCode };
                    }
                }
                // エラー
                if (BasicDataCode == null)
                {
                    return false;
                }

                // 登録
                int resultSetupYearValue = DBInitalize.InitalizeGradeSetting(
                        this.Model.Year,
                        this.Model.Grade,
                        Utility.GetSubjectString(this.Model.Subject),
                        materialName,
                        GetTextBook(),
                        BasicDataCode,
                        socType,
                        SocGrade1,
                        SocGrade2,
                        SocName1,
                        SocName2
                        );

                // Only a result of 1 counts as success.
                if (resultSetupYearValue == 1)
                {
                    Materials.TYPE material = Materials.TYPE.TASSEI;
                    bool kakuninFlag = false;
                    // Example: the label "Wプリント(確認プリントあり)" gives WP with the flag true,
                    // "Wプリント(確認プリントなし)" gives WP with the flag false, and any other label gives
                    // TASSEI.
                    if (materialName.Contains("Wプリント"))
                    {
                        material = Materials.TYPE.WP;
                        if (materialName.Contains("確認プリントあり"))
                        {
                            kakuninFlag = true;
                        }
                    }
                    // The four-argument overload queries GradeSetting through AppMainManeger,
                    // which CreateDatabase sets up earlier in the full setup chain.
                    Lorrelix.Model.CurrentTargetModel.Instance.SetInfo(this.Model.Grade,this.Model.Subject, material, kakuninFlag);
                    ret = true;
                }
                else
                {
                    // 失敗
                    ret = false;
                }

            }
            catch 
            {
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// setupInfoテーブルに値を登録
        /// </summary>
        /// <returns></returns>
        private bool SaveSettingValueToDatabase()
        {
            try
            {
                //  setupInfoテーブルに値を登録
                //  学校情報と年度は同じだが、Backup情報、集計情報は変更され得る
                //  毎回、「学校選択が正しいかどうか」を確認してもらう。
                //  学校選択が正しくないと学校情報のみならず集計など選択出来ないので、別途案内するしかない

                string UUID = System.Guid.NewGuid().ToString();

                // A new GUID is generated on every call, and a null prefecture number is stored as
                // 0.
                return DBOperation.AddMainSetting( this.Model.Year, this.Model.PrefNumber??0, UUID);
            }
            catch (Exception e)
            {
                SQliteDatabase.Log.Error(e);
                return false;
            }
        }
        /// <summary>
        /// 初期設定完了確認処理
        /// </summary>
        private void DoConfirmationProc(int year)
        {
            // メイン情報の年度を設定する（教科書情報の追加のため）
            Utility.SetCurrentYear(year);

            string message = "";
            // The steps run in a fixed order: config file, then database, then the two saves. Each
            // failure deletes the config file and returns without closing the window.
            var ret = SaveSettingDataToAppConfig();
            if (ret)
            {
                // The folder comes from the text box that DisplaySettingValue fills only in full
                // mode, which is the only mode that reaches this method.
                ret = this.CreateDatabase(txtSaveDestinationPath.Text);
                if(ret)
                {
                    // Both saves run regardless of each other's result, so the failure message can
                    // name either one or both.
                    ret = SaveTeachingMaterialInfo();
                    var ret2 = SaveSettingValueToDatabase();
                    if (ret && ret2)
                    {
                        message = "初期設定が正常に終了しました。";
                        Message.Show(message, MessageType.Information);
                        message = "クラス名簿を設定しますか？";
                        var ret3 = Message.Show(message,MessageType.JudgmentYesNo);
                        // Only a Yes answer asks the parent to show the class-list setup.
                        bool setClassDispFlag = ret3 == MessageResult.Yes ? true : false;
                        _parent.SetClassDispalyRequest(setClassDispFlag);

                    }
                    else
                    {
                        try
                        {
                            // Any error while deleting is ignored.
                            System.IO.File.Delete(SQliteDatabase.AppConfig.FILENAME);
                        }
                        catch
                        {
                        }
                        message = "初期設定はされませんでした。";
                        if( ret == false)
                        {
                            message += "\r\n教材情報の保存に失敗しました。";
                        }
                        if (ret2 == false)
                        {
                            message += "\r\n所在地の保存に失敗しました。";
                        }
                        SQliteDatabase.Log.Warn(message);

                        Message.Show(message, MessageType.Information);
                        return;
                    }
                }
                else
                {
                    try
                    {
                        System.IO.File.Delete(SQliteDatabase.AppConfig.FILENAME);
                    }
                    catch (Exception ee)
                    {
                        SQliteDatabase.Log.Error(ee);
                    }
                    // This message is shown for any exception from CreateDatabase, not only for a
                    // missing folder.
                    message = "初期設定はされませんでした。\r\n集計データ保存先フォルダーが見つかりません。";
                    SQliteDatabase.Log.Warn(message);
                    Message.Show(message, MessageType.Information);
                    return;
                }
            }
            else
            {
                try
                {
                    System.IO.File.Delete(SQliteDatabase.AppConfig.FILENAME);
                }
                catch
                {
                }
                message = "初期設定はされませんでした。\r\n設定値の保存に失敗しました(AppConfig.dat)";
                SQliteDatabase.Log.Warn(message);
                Message.Show(message, MessageType.Information);
                return;
            }

            // Reached only after every step has succeeded.
            _parent.Close();
        }
        /// <summary>
        /// application.configにファイルの保存先などを設定
        /// </summary>
        private bool SaveSettingDataToAppConfig()
        {
            // Copies the backup, data and sending settings into the shared AppConfig before saving
            // it; a null support-software number becomes 0.
            var ac = SQliteDatabase.AppConfig.GetInstance();

            ac.BackupFlag = this.Model.EnableBackup;
            ac.BackupPath = this.Model.BackupPath;
            ac.DataPath = this.Model.SavePath;
            ac.SendFlag = this.Model.EnableSendingData;
            ac.SchoolAffairs = this.Model.SupportSoftNumber??0;
            return ac.Save();
        }
        /// <summary>
        /// ProcidDB.db、ApplicationMainDatabase.dbを生成する。
        /// </summary>
        private bool CreateDatabase(string dbFolder)
        {
            bool ret;
            try
            {
                // Any exception leaves ret false after it is logged.
                SQliteDatabase.AppMainManeger.CreateInstance(dbFolder);
                ret = true;
            }
            catch (System.IO.DirectoryNotFoundException e)
            {
                SQliteDatabase.Log.Error(e);
                ret = false;
            }
            catch (Exception e)
            {
                SQliteDatabase.Log.Error(e);
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// 教科書の表示文字列を生成する。
        /// </summary>
        /// <returns></returns>
        private string GetTextBook()
        {
            // Builds the textbook text shown on this page and stored by the material save.
            var grade = this.Model.Grade;
            // 初期設定の場合はこちら
            if(this.Model.Subject == 1 && 
               this.Model.MaterialName == Materials.NAME.WP && 
               this.Model.WithKakunin == true)
            {
                // Example: BookName "A" and BookNameKokugoWP "B" give the HYOUKA label, ":A,", the
                // KAKUNIN label and ":B".
                return CST_SELECT_HYOUKA + ":" + this.Model.BookName + ","
                        + CST_SELECT_KAKUNIN + ":" + this.Model.BookNameKokugoWP;
            }
            // その他は同じ。
            // 社会以外 || (社会 && 学習の達成以外の場合)の場合はここ
            if( this.Model.Subject != (int)SubjectSetting.INDEX_TYPE.SOCIETY || (this.Model.Subject == (int)SubjectSetting.INDEX_TYPE.SOCIETY && this.Model.MaterialName != Materials.NAME.TASSEI))
            {
                // Used for every non-social subject, and for the social subject with any material
                // other than TASSEI.
                return this.Model.BookName;
            }

            string strFirst = string.Empty;
            string strSecond = string.Empty;
            //２冊本
            if ( this.Model.SocType == InitSetupModel.SOC_TYPE.PAI )
            {
                // For PAI, grades 1 and 2 pair the CHIRI and REKISHI labels, and any other grade
                // pairs REKISHI and KOUMIN.
                if (grade == 1 || grade == 2)
                {
                    strFirst = CST_SELECT_CHIRI + ":" + this.Model.SocFirst.BookName;
                    strSecond =  CST_SELECT_REKISHI + ":" + this.Model.SocSecond.BookName;
                }
                else
                {
                    strFirst =  CST_SELECT_REKISHI + ":" + this.Model.SocFirst.BookName;
                    strSecond = CST_SELECT_KOUMIN + ":" + this.Model.SocSecond.BookName;
                }
                return strFirst + "," + strSecond;
            }
            //一冊本
            if (grade == 1)
            {
                // For the one-book type, grades 1 and 2 use only SocFirst, while any other grade
                // still joins two books.
                strFirst =  CST_SELECT_CHIRI + ":" + this.Model.SocFirst.BookName;
            }
            else if (grade == 2)
            {
                strFirst =  CST_SELECT_REKISHI + ":" + this.Model.SocFirst.BookName;
            }
            else
            {
                strFirst = CST_SELECT_REKISHI + ":" + this.Model.SocFirst.BookName;
                strSecond = CST_SELECT_KOUMIN + ":" + this.Model.SocSecond.BookName;
            }
            // With an empty second part, no trailing comma is added; for example, grade 2 with
            // SocFirst "X" gives the REKISHI label followed by ":X".
            if (strSecond == string.Empty)
            {
                return strFirst;
            }
            return strFirst + "," + strSecond;
        }
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Refills the labels each time the page becomes visible after it has loaded, so the
            // page picks up the model's current values.
            if (((bool)e.NewValue) && IsLoaded)
            {
                this.DisplaySettingValue();
            }
        }
    }
}
