/*
 * Holds one process-wide selection of year, grade, subject and teaching material, along with the
 * basic data codes and textbook looked up for that grade and subject. The first read of Instance
 * sets the year and calls Update. Update splits a two-digit value from SelectedSubjectInformation
 * into subject and grade and passes them to SetInfo. SetInfo checks both numbers, stores them, and
 * queries the GradeSetting table by year, subject name and grade to fill in the codes, textbook,
 * material type and confirmation-print flag. The longer SetInfo overloads chain onto that one to
 * override the material and the flag, and can raise PropertyChanged carrying the calling method's
 * name.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Lorrelix.Common;


namespace Lorrelix.Model
{
    /// <summary>
    /// 対象科目、学年
    /// 本アプリケーション起動後に活動に変更されない前提
    /// シングルトンで実装
    /// </summary>
    public sealed class CurrentTargetModel : INotifyPropertyChanged
    {
        // [INotifyPropertyChanged実装 - START]
        public event PropertyChangedEventHandler? PropertyChanged;
        // [INotifyPropertyChanged実装 - END]

        private const int GRADE_MIN = 1;
        /// <summary>
        /// SetInfo accepts grades 1 to 3 inclusive and rejects anything else.
        /// </summary>
        private const int GRADE_MAX = 3;
        /// <summary>
        /// SetYear silently ignores any year outside this inclusive range.
        /// </summary>
        private const int YEAR_MIN = 2021;
        private const int YEAR_MAX = 2099;

        /// <summary>
        /// シングルトンインスタンス（インスタンス用）
        /// </summary>
        private static readonly CurrentTargetModel gInstance = new CurrentTargetModel();

        /// <summary>
        /// シングルトンインスタンス（初期化済み false:）
        /// </summary>
        private bool IsInitialized = false;
        /// <summary>
        /// 年度
        /// </summary>
        private int _Year { get; set; }
        /// <summary>
        /// プロパティ：学年
        /// </summary>
        private int _Grade { get; set; }
        /// <summary>
        /// プロパティ：教科
        /// </summary>
        private int _SubjectNumber { get; set; }
        /// <summary>
        /// プロパティ：教材
        /// </summary>
        private Lorrelix.Common.Materials.TYPE _Material { get; set; }
        /// <summary>
        /// プロパティ：確認WPワークであるか
        /// </summary>        
        private bool _WPKakunin { get; set; }
        /// <summary>
        /// プロパティ：基本データコード（様式６９の教科）
        /// </summary>
        private string _BasicDataCode { get; set; }
        /// <summary>
        /// プロパティ：基本データコード２（ 都道府県基本情報ファイルの教科）
        /// </summary>
        private string _BasicDataCode2 { get; set; }
        /// <summary>
        /// プロパティ：GradeSettingテーブルのtextbook
        /// </summary>
        private string _TextBook { get; set; }
        /// <summary>
        /// SetInfo searches for this substring in the GradeSetting material text of a WP row to set
        /// the confirmation-print flag.
        /// </summary>
        private readonly string STR_WP_KAKUNIN = "確認プリントあり";
        
        /// <summary>
        /// Private, so gInstance is the only object; its fields stay at their defaults until Init
        /// runs.
        /// </summary>
        private CurrentTargetModel()
        {

        }
        /// <summary>
        /// シングルトンインスタンス
        /// </summary>
        public static CurrentTargetModel Instance
        {
            get
            {
                // Init runs only on the first read, because it sets IsInitialized before doing
                // anything else.
                if (gInstance.IsInitialized == false)
                {
                    gInstance.Init();
                }
                return gInstance;
            }
        }

        /// <summary>
        /// プロパティ初期化
        /// </summary>
        private void Init()
        {
            // This must come before Update: Update and SetInfo read Instance, and if the flag were
            // still false that nested read would call Init again and recurse without end.
            this.IsInitialized = true;
            // The year is assigned before Update because SetInfo's GradeSetting query filters on
            // _Year.
            this._Year = 2023;
            this.Update();
        }
        /// <summary>
        /// 通知処理部
        /// </summary>
        /// <param name="propertyName">CallerMemberName []呼出し元メソッドの名称を取得</param>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // With no handler attached, nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// 通知とプロパティ更新処理
        /// </summary>
        public void Update()
        {
            SelectedSubjectInformation si = new SelectedSubjectInformation();

            // 2桁 (教科(十の位) 学年（一の位）)
            int subjectAndGrade = si.Get();

            // Example: 23 gives subject 2 and grade 3. A value of 25 gives grade 5, outside 1–3,
            // so SetInfo returns false and keeps the previous grade and subject.
            int subjectValue = subjectAndGrade / 10;
            int gradeValue = subjectAndGrade % 10;

            // notify is false here, so the only event is the one raised on the next line.
            Instance.SetInfo(gradeValue, subjectValue, false);

            // CallerMemberName fills in "Update", so listeners receive that method name rather
            // than a property name.
            this.NotifyPropertyChanged();

        }
        /// <summary>
        /// 年度の設定
        /// </summary>
        public void SetYear(int year)
        {
            // Changing the year does not rerun the lookup. The codes and textbook keep their
            // old-year values until SetInfo or Update runs again.
            if(year>=YEAR_MIN && year <= YEAR_MAX)
            {
                this._Year = year;
            }
        }
        /// <summary>
        /// プロパティ設定実装（通知あり）
        /// </summary>
        public bool SetInfo(int grade, int subject, bool notify = true)
        {
            bool ret = true;
            // Both checks always run. Failing either one leaves every field untouched and returns
            // false.
            if(grade < GRADE_MIN || grade > GRADE_MAX)
            {
                ret = false;
            }
            if( subject < SubjectSetting.Instance.Min || subject > SubjectSetting.Instance.Max )
            {
                ret = false;
            }
            if( ret )
            {
                // These assignments must come before the query, because SubjectString reads
                // _SubjectNumber to build the Subject filter.
                _Grade = grade;
                _SubjectNumber = subject;
                // グレードテーブルから教材、基本コード、基本コード２、教材名を取得
                var gradeSettings = SQliteDatabase.AppMainManeger.GetInstance()
                        .GetList<SQliteDatabase.GradeSetting>(new SQliteDatabase.GradeSetting() { Year = this._Year, Subject = this.SubjectString,  Grade = this._Grade });
                // If no row matches, the grade and subject are already updated, but the codes,
                // textbook, material and flag keep their previous values.
                if(gradeSettings.Count>0)
                {
                    _BasicDataCode  = gradeSettings[0].BasicDataCode;
                    _BasicDataCode2 = gradeSettings[0].BasicDataCode2;
                    _TextBook       = gradeSettings[0].Textbook;

                    // TASSEI is tested first, so a material text containing both names counts as
                    // TASSEI.
                    if( gradeSettings[0].Material.Contains(Materials.GetString ( Materials.TYPE.TASSEI ) ) )
                    {
                        _Material = Materials.TYPE.TASSEI;
                        this._WPKakunin = false;
                    }
                    else if( gradeSettings[0].Material.Contains(Materials.GetString ( Materials.TYPE.WP ) ))
                    {
                        // If the text contains neither name, _Material and _WPKakunin keep their
                        // previous values.
                        Instance._Material = Materials.TYPE.WP;
                        if( gradeSettings[0].Material.Contains(STR_WP_KAKUNIN))
                        {
                            this._WPKakunin = true;
                        }
                        else
                        {
                            this._WPKakunin = false;
                        }
                    }
                }
                if (notify)
                {
                    // The event carries the name "SetInfo".
                    this.NotifyPropertyChanged();
                }
            }
            return ret;
        }
        /// <summary>
        /// プロパティ設定（通知あり)
        /// 確認WPプリントは単に"WP"で指定して良い場合
        /// </summary>        
        public bool SetInfo(int grade, int subject, Lorrelix.Common.Materials.TYPE material, bool notify = true)
        {
            // Runs the full validation and lookup without notifying, so the material can be
            // overridden before any event.
            bool ret = SetInfo(grade, subject, false);
            if (ret)
            {
                // Replaces the material taken from the lookup; _WPKakunin stays as the lookup set
                // it.
                Instance._Material = material;
                if (notify)
                {
                    this.NotifyPropertyChanged();
                }
            }
            return ret;
        }
        /// <summary>
        /// プロパティ設定（通知あり)
        /// 確認WPフラグ指定
        /// </summary>
        public bool SetInfo(int grade, int subject, Lorrelix.Common.Materials.TYPE material,bool kakuninPrint, bool notify = true)
        {
            // This passes notify as true, so the middle overload raises one event before
            // _WPKakunin is written, and this method raises another when notify is true.
            bool ret = SetInfo(grade, subject, material, true);
            if (ret)
            {
                Instance._WPKakunin = kakuninPrint;
                if (notify)
                {
                    this.NotifyPropertyChanged();
                }
            }
            return ret;
        }
        /// <summary>
        /// プロパティ：学年 
        /// </summary>
        public int Grade
        {
            // Instance always returns gInstance, so reading through it gives the same field as
            // this and also runs Init if it has not run yet.
            get { return Instance._Grade; }
        }
        /// <summary>
        /// プロパティ：教科
        /// </summary>
        public int Subject
        {
            get { return Instance._SubjectNumber; }
        }
        /// <summary>
        /// プロパティ：教材
        /// </summary>
        public Lorrelix.Common.Materials.TYPE Material
        {
            get { return Instance._Material; }
        }
        /// <summary>
        /// プロパティ：確認WPであるか
        /// </summary>
        public bool WPKakunin
        {
            get { return Instance._WPKakunin; }
        }
        /// <summary>
        /// プロパティ：学年（文字列）
        /// </summary>
        public string GradeString
        {
            // Example: grade 2 gives "2年".
            get { return Instance._Grade.ToString() + "年"; }
        }
        /// <summary>
        /// プロパティ：教科(文字列) 
        /// </summary>
        public string SubjectString
        {
            // Converts the stored number to its subject name; the same string is the Subject
            // filter in SetInfo's GradeSetting query.
            get { return Lorrelix.Common.SubjectSetting.Instance.GetString(this._SubjectNumber, Lorrelix.Common.SubjectSetting.STRING_TYPE.NAME); }
        }
        /// <summary>
        /// プロパティ：教科(文字列) 
        /// </summary>
        public string SubjectStringShort
        {
            get { return Lorrelix.Common.SubjectSetting.Instance.GetString(Instance._SubjectNumber, Lorrelix.Common.SubjectSetting.STRING_TYPE.NAME); }
        }
        /// <summary>
        /// プロパティ：教材(文字列) 
        /// </summary>
        public string MaterialString
        {
            // Returns the name Materials gives for the current type, which is the same name
            // SetInfo searches for in the material text.
            get { return Lorrelix.Common.Materials.GetString(Instance._Material); }
        }       
        /// <summary>
        /// プロパティ：年度
        /// </summary>
        public int Year
        {
            get { return _Year; }
        }
        /// <summary>
        /// プロパティ：基本データコード
        /// </summary>
        public string BasicDataCode
        {
            get { return _BasicDataCode;}
        }
        /// <summary>
        /// プロパティ：基本データコード2
        /// </summary>
        public string BasicDataCode2
        {
            get { return _BasicDataCode2; }
        }
        /// <summary>
        /// プロパティ：教科書
        /// </summary>
        public string TextBook
        {
            get { return _TextBook; }
        }
    }
}
