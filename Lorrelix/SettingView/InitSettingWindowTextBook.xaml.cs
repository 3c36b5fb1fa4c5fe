/*
 * Fills one or two textbook combo boxes for the setup wizard's current subject, material, grade
 * and SocType, then saves the chosen names back into the shared InitSetupModel. There are three
 * layouts: subject 1 with the WP material and WithKakunin gets two combos from the same list; any
 * non-social subject, or social with a material other than TASSEI, gets one combo; social with
 * TASSEI gets one or two combos by grade and SocType. ReceiveSelectedMarerialNo builds the layout
 * and lists, IsVisibleChanged reselects saved names, and SaveSelectedTextBook writes names back
 * before the parent moves to another step. GetTextBook turns the current selections into a display
 * string.
 */
namespace Lorrelix.SettingView
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using Lorrelix.Common;
    using Lorrelix.Model;
    using SQliteDatabase;

    /// <summary>
    /// SettingWindowTextBook.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingWindowTextBook: UserControl
    {
        #region 定数
        private const string CST_SELECT_MSG1 = "使用する教材が対応している教科書を選択してください。";
        /// <summary>
        /// {0} receives the division name, so formatting with CST_SELECT_CHIRI puts "地理" into the
        /// message.
        /// </summary>
        private const string CST_SELECT_MSG_MAERIAL_F = "使用する教材の {0} が対応している教科書を選択してください。";
        private const string CST_SELECT_MSG_MAERIAL_L = "使用する教材の {0} が対応している教科書を選択してください。";
        private const string CST_SELECT_MSG_MAERIAL_G = "使用する教材の {0} が対応している教科書を選択してください。";
        private const string CST_SELECT_CHIRI = "地理";
        private const string CST_SELECT_REKISHI = "歴史";
        private const string CST_SELECT_KOUMIN = "公民";
        private const string CST_SELECT_HYOUKA = "評価プリントが対応している教科書を選択してください。";
        private const string CST_SELECT_KAKUNIN = "確認プリントが対応している教科書を選択してください。";

        /// <summary>
        /// These are the only order values GetCompliantItemSocial accepts. MakeCompliantCombobox
        /// uses a negative order to take the non-social list instead.
        /// </summary>
        private const int TEXTBOOK_1ST = 0;
        private const int TEXTBOOK_2ND = 1;

        #endregion

        #region プロパティ

        private InitialSettingWindow _parent;

        /// <summary>
        /// When true, GetTextBook always builds a two-part string, even for grades 1 and 2.
        /// </summary>
        bool _paiGata;

        private string[] _subjectName = { "国語", "社会", "数学", "理科", "英語" };

        private string SocTextbook1 = String.Empty;

        private string SocTextbook2 = String.Empty;

        /// <summary>
        /// SocGrade1 and SocGrade2 are set by GetCompliantItemSocial from Materials.GetSocGrade and
        /// returned by GetSocGrade. SaveSelectedTextBook uses SocGrade2 for the second social book.
        /// </summary>
        private int SocGrade1;

        private int SocGrade2;

        #endregion

        #region 公開メソッド

        private Model.InitSetupModel Model;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SettingWindowTextBook(InitialSettingWindow parent, ref InitSetupModel initSetupModel)
        {
            this.Model = initSetupModel;

            this.InitializeComponent();
            this._parent = parent;
        }

        /// <summary>
        /// 教科書名取得処理
        /// </summary>
        /// <returns>教科書名称</returns>
        public string GetTextBook()
        {
            // Non-social subjects, and social subjects with a material other than TASSEI, return
            // the single name in cmbCompliant1, or an empty string when nothing is selected.
            if (this.Model.Subject != (int)SubjectSetting.INDEX_TYPE.SOCIETY ||
                (this.Model.Subject == (int)SubjectSetting.INDEX_TYPE.SOCIETY && this.Model.MaterialName != Materials.NAME.TASSEI))
            {
                if (this.cmbCompliant1.SelectedIndex == -1)
                {
                    return string.Empty;
                }

                // 上記以外
                var item = (CompliantItem)this.cmbCompliant1.SelectedItem;
                return item.Name;
            }


            var socstr1 = string.Empty;
            var socstr2 = string.Empty;

            if (this._paiGata)
            {
                if (this.Model.Grade == 1 || this.Model.Grade == 2)
                {
                    socstr1 = "地理:";
                    if (this.cmbCompliant1.SelectedIndex != -1)
                    {
                        var item1 = (CompliantItem)this.cmbCompliant1.SelectedItem;
                        socstr1 += item1.Name;
                    }

                    socstr2 = "歴史:";

                    if (this.cmbCompliant2.SelectedIndex != -1)
                    {
                        var item2 = (CompliantItem)this.cmbCompliant2.SelectedItem;
                        socstr2 += item2.Name;
                    }
                }
                else
                {
                    socstr1 = "歴史:";
                    if (this.cmbCompliant1.SelectedIndex != -1)
                    {
                        var item1 = (CompliantItem)this.cmbCompliant1.SelectedItem;
                        socstr1 += item1.Name;
                    }

                    socstr2 = "公民:";

                    if (this.cmbCompliant2.SelectedIndex != -1)
                    {
                        var item2 = (CompliantItem)this.cmbCompliant2.SelectedItem;
                        socstr2 += item2.Name;
                    }
                }

                // Both parts are always joined, so grade 1 with nothing chosen in the second combo
                // gives "地理:A,歴史:".
                return socstr1 + ',' + socstr2;
            }
            else
            {
                // 地理
                if (this.Model.Grade == 1)
                {
                    socstr1 = "地理:";
                    if (this.cmbCompliant1.SelectedIndex != -1)
                    {
                        var item1 = (CompliantItem)this.cmbCompliant1.SelectedItem;
                        socstr1 += item1.Name;
                    }
                }
                else if (this.Model.Grade == 2)
                {
                    socstr1 = "歴史:";
                    if (this.cmbCompliant1.SelectedIndex != -1)
                    {
                        var item1 = (CompliantItem)this.cmbCompliant1.SelectedItem;
                        socstr1 += item1.Name;
                    }
                }
                else
                {
                    socstr1 = "歴史:";
                    if (this.cmbCompliant1.SelectedIndex != -1)
                    {
                        var item1 = (CompliantItem)this.cmbCompliant1.SelectedItem;
                        socstr1 += item1.Name;
                    }

                    socstr2 = "公民:";

                    if (this.cmbCompliant2.SelectedIndex != -1)
                    {
                        var item2 = (CompliantItem)this.cmbCompliant2.SelectedItem;
                        socstr2 += item2.Name;
                    }
                }

                // Only the branch for grades other than 1 and 2 fills socstr2. Grade 3 with A and
                // B gives "歴史:A,公民:B", while grade 1 gives "地理:A" with no comma.
                if (socstr2 == string.Empty)
                {
                    return socstr1;
                }

                return socstr1 + ',' + socstr2;
            }
        }

        /// <summary>
        /// 選択された教科必番号を取得
        /// </summary>
        public void ReceiveSelectedMarerialNo()
        {
            // Subject 1 is compared as a plain number. This test comes before the social test, so
            // it wins whenever it matches.
            if (Model.Subject == 1
                && Model.MaterialName == Materials.NAME.WP
                && Model.WithKakunin)
            {
                this.lblSelect1.Content = CST_SELECT_HYOUKA;
                this.lblSelect2.Content = CST_SELECT_KAKUNIN;

                this.lblSelect2.Visibility = Visibility.Visible;
                this.cmbCompliant2.Visibility = Visibility.Visible;

                // Order -1 sends both combos through GetCompliantItem, so they get the same list
                // and each starts on its first item.
                this.MakeCompliantCombobox
                    (
                    _parent.TargetSubjects,
                    this.cmbCompliant1,
                    -1,
                    (int)Model.SocType == (int)Materials.JI_TYPE.GAKKO
                    );

                this.MakeCompliantCombobox
                    (
                    _parent.TargetSubjects,
                    this.cmbCompliant2,
                    -1,
                    (int)Model.SocType == (int)Materials.JI_TYPE.GAKKO
                    );
            }
            else if (Model.Subject != (int)SubjectSetting.INDEX_TYPE.SOCIETY ||
                (Model.Subject == (int)SubjectSetting.INDEX_TYPE.SOCIETY && Model.MaterialName != Materials.NAME.TASSEI))
            {
                this.lblSelect1.Content = CST_SELECT_MSG1;
                this.lblSelect2.Visibility = Visibility.Hidden;
                this.cmbCompliant2.Visibility = Visibility.Hidden;

                // 国語、数学、理科、英語

                // 教科書名設定
                this.MakeCompliantCombobox
                    (
                    _parent.TargetSubjects,
                    this.cmbCompliant1,
                    -1,
                    (int)Model.SocType == (int)Materials.JI_TYPE.GAKKO
                    );
            }
            else
            {
                // 社会
                var socstr1 = string.Empty;
                var socstr2 = string.Empty;

                // In the GAKKO branch, every grade shows two combos: grades 1 and 2 are labelled
                // 地理 and 歴史, and other grades 歴史 and 公民.
                bool paiGata = (int)Model.SocType == (int)Materials.JI_TYPE.GAKKO;

                if ((int)this.Model.SocType == (int)Materials.JI_TYPE.GAKKO)
                {
                    if (this.Model.Grade == 1)
                    {
                        socstr1 = string.Format(CST_SELECT_MSG_MAERIAL_F, CST_SELECT_CHIRI);
                        socstr2 = string.Format(CST_SELECT_MSG_MAERIAL_F, CST_SELECT_REKISHI);

                        // Orders 0 and 1 only pass the range check in GetCompliantItemSocial. The
                        // query itself depends on grade and paiGata, so both combos receive the
                        // same list.
                        this.MakeCompliantCombobox(this._parent.TargetSubjects, this.cmbCompliant1, 0, paiGata);
                        this.MakeCompliantCombobox(this._parent.TargetSubjects, this.cmbCompliant2, 1, paiGata);
                    }
                    else if (this.Model.Grade == 2)
                    {
                        socstr1 = string.Format(CST_SELECT_MSG_MAERIAL_L, CST_SELECT_CHIRI);
                        socstr2 = string.Format(CST_SELECT_MSG_MAERIAL_L, CST_SELECT_REKISHI);

                        this.MakeCompliantCombobox(this._parent.TargetSubjects, this.cmbCompliant1, 0, paiGata);
                        this.MakeCompliantCombobox(this._parent.TargetSubjects, this.cmbCompliant2, 1, paiGata);
                    }
                    else
                    {
                        socstr1 = string.Format(CST_SELECT_MSG_MAERIAL_L, CST_SELECT_REKISHI);
                        socstr2 = string.Format(CST_SELECT_MSG_MAERIAL_L, CST_SELECT_KOUMIN);

                        this.MakeCompliantCombobox(this._parent.TargetSubjects, this.cmbCompliant1, 0, paiGata);
                        this.MakeCompliantCombobox(this._parent.TargetSubjects, this.cmbCompliant2, 1, paiGata);
                    }

                    this.lblSelect1.Content = socstr1;
                    this.lblSelect2.Content = socstr2;

                    this.lblSelect1.Visibility = Visibility.Visible;
                    this.lblSelect2.Visibility = Visibility.Visible;
                    this.cmbCompliant1.Visibility = Visibility.Visible;
                    this.cmbCompliant2.Visibility = Visibility.Visible;
                }
                else
                {
                    if (this.Model.Grade == 1)
                    {
                        socstr1 = string.Format(CST_SELECT_MSG_MAERIAL_G, CST_SELECT_CHIRI);
                        // In the non-GAKKO branch, grades 1 and 2 use cmbCompliant1 only.
                        // cmbCompliant2 is hidden but not refilled, so it keeps its items and
                        // selection from any earlier layout.
                        this.MakeCompliantCombobox(this._parent.TargetSubjects, this.cmbCompliant1, 0, paiGata);

                        this.lblSelect1.Content = socstr1;

                        this.lblSelect1.Visibility = Visibility.Visible;
                        this.lblSelect2.Visibility = Visibility.Hidden;
                        this.cmbCompliant1.Visibility = Visibility.Visible;
                        this.cmbCompliant2.Visibility = Visibility.Hidden;
                    }
                    else if (this.Model.Grade == 2)
                    {
                        // The grade 2 message is built in socstr2 but shown on the first label,
                        // beside cmbCompliant1.
                        socstr2 = string.Format(CST_SELECT_MSG_MAERIAL_G, CST_SELECT_REKISHI);
                        this.MakeCompliantCombobox(this._parent.TargetSubjects, this.cmbCompliant1, 0, paiGata);

                        this.lblSelect1.Content = socstr2;

                        this.lblSelect1.Visibility = Visibility.Visible;
                        this.lblSelect2.Visibility = Visibility.Hidden;
                        this.cmbCompliant1.Visibility = Visibility.Visible;
                        this.cmbCompliant2.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        socstr1 = string.Format(CST_SELECT_MSG_MAERIAL_G, CST_SELECT_REKISHI);
                        socstr2 = string.Format(CST_SELECT_MSG_MAERIAL_G, CST_SELECT_KOUMIN);

                        this.MakeCompliantCombobox(this._parent.TargetSubjects, this.cmbCompliant1, 0, paiGata);
                        this.MakeCompliantCombobox(this._parent.TargetSubjects, this.cmbCompliant2, 1, paiGata);

                        this.lblSelect1.Content = socstr1;
                        this.lblSelect2.Content = socstr2;

                        this.lblSelect1.Visibility = Visibility.Visible;
                        this.lblSelect2.Visibility = Visibility.Visible;
                        this.cmbCompliant1.Visibility = Visibility.Visible;
                        this.cmbCompliant2.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the grade pair stored by the last social list build, or (0, 0) before any social
        /// list has been built.
        /// </summary>
        public (int grade1, int grade2) GetSocGrade()
        {
            return (SocGrade1, SocGrade2);
        }
        #endregion // 公開メソッド

        #region 非公開メソッド

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Saves before moving back so the choice survives returning to this step. A combo with no
        /// selection saves no name.
        /// </summary>
        private void btnForward_Click(object sender, RoutedEventArgs e)
        {
            this.SaveSelectedTextBook();

            _parent.TransitPrev(this.GetType().Name);
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            this.SaveSelectedTextBook();

            _parent.TransitNext(this.GetType().Name);
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Nothing is rebuilt while the control is not yet loaded. Rebuilding selects the first
            // item of each non-empty list, so a saved name that is missing from the new list
            // leaves the first item selected.
            if ((bool)e.NewValue && this.IsLoaded)
            {
                this.ReceiveSelectedMarerialNo();

                if (this.Model.Subject == 1 &&
                    this.Model.MaterialName == Materials.GetString(Materials.TYPE.WP) &&
                    this.Model.WithKakunin)
                {
                    for (var i = 0; i < cmbCompliant1.Items.Count; i++)
                    {
                        var item = (CompliantItem)cmbCompliant1.Items[i];
                        if (item.Name == Model.BookName)
                        {
                            cmbCompliant1.SelectedIndex = i;
                            break;
                        }
                    }

                    for (var i = 0; i < cmbCompliant2.Items.Count; i++)
                    {
                        var item = (CompliantItem)cmbCompliant2.Items[i];
                        if (item.Name == Model.BookNameKokugoWP)
                        {
                            cmbCompliant2.SelectedIndex = i;
                            break;
                        }
                    }
                }
                else if (!Model.IsSoc2Books)
                {
                    for (var i = 0; i < cmbCompliant1.Items.Count; i++)
                    {
                        var item = (CompliantItem)cmbCompliant1.Items[i];
                        if (item.Name == Model.BookName)
                        {
                            cmbCompliant1.SelectedIndex = i;
                            break;
                        }
                    }
                }
                else
                {
                    // After a one-book social save, SocSecond.BookName equals the first name.
                    // Reselecting it only affects the hidden second combo.
                    for (var i = 0; i < cmbCompliant1.Items.Count; i++)
                    {
                        var item = (CompliantItem)cmbCompliant1.Items[i];
                        if (item.Name == Model.SocFirst.BookName)
                        {
                            cmbCompliant1.SelectedIndex = i;
                            break;
                        }
                    }

                    for (var i = 0; i < cmbCompliant2.Items.Count; i++)
                    {
                        var item = (CompliantItem)cmbCompliant2.Items[i];
                        if (item.Name == Model.SocSecond.BookName)
                        {
                            cmbCompliant2.SelectedIndex = i;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A negative order takes the non-social list for subjectNo. Otherwise the social list is
        /// built from Model.Grade, ignoring subjectNo. SelectedValuePath and DisplayMemberPath
        /// point at CompliantItem's Number and Name. The first item is selected, or none when the
        /// list is empty.
        /// </summary>
        private void MakeCompliantCombobox(int subjectNo, ComboBox combo, int textBookOrder, bool IsPi)
        {
            List<CompliantItem> list = null;

            if (textBookOrder < 0)
            {
                // 国語、数学、理科、英語の場合はここでリスト取得
                list = this.GetCompliantItem(subjectNo);
            }
            else
            {
                // 社会の場合はここでリスト取得
                list = this.GetCompliantItemSocial(Model.Grade, textBookOrder, IsPi);
            }

            // アイテムソースセット
            combo.ItemsSource = list;

            // アイテムバインドを有効化
            combo.SelectedValuePath = "Number";
            combo.DisplayMemberPath = "Name";

            if (list.Count > 0)
            {
                combo.SelectedIndex = 0;
            }
            else
            {
                combo.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Reads TASSEI BasicData rows for the social subject name and keeps those whose Grade and
        /// Grade2 equal the pair from Materials.GetSocGrade. It then returns the social textbooks,
        /// in the data manager's order, whose Name appears in any kept row. For example, a pair of
        /// (1, 2) keeps only rows with Grade 1 and Grade2 2.
        /// </summary>
        private List<CompliantItem> GetCompliantItemSocial(int grade, int textBookOrder, bool IsPi)
        {
            var result = new List<CompliantItem>();

            var subjectNo = (int)SubjectSetting.INDEX_TYPE.SOCIETY; // 社会固定

            // An out-of-range order returns an empty list before any query runs, leaving SocGrade1
            // and SocGrade2 unchanged.
            if (textBookOrder != TEXTBOOK_1ST &&
                textBookOrder != TEXTBOOK_2ND)
            {
                return result;
            }

            string materialName = Materials.NAME.TASSEI;

            var mdata1 = AppDataManeger.GetInstance()
                .GetList<BasicData>
                (
                new BasicData()
                {
                    Material = materialName,
                    Subject = SubjectSetting.Instance
                        .GetString(subjectNo, SubjectSetting.STRING_TYPE.NAME)
                }
                ).ToList();

            IEnumerable<BasicData>? ms = null;

            (int gr1, int gr2) = Materials.GetSocGrade(grade, Model.SocType);

            // These fields are set as a side effect, so later GetSocGrade and SaveSelectedTextBook
            // calls see the grades of the most recent list.
            SocGrade1 = gr1;
            SocGrade2 = gr2;

            // The Where is deferred, so it is re-evaluated against mdata1 for every textbook in
            // the loop below.
            ms = mdata1.Where(s => s.Grade == gr1 && s.Grade2 == gr2);

            foreach (var data in AppDataManeger.GetInstance()
                .GetList<TextBookData>
                (
                new TextBookData()
                {
                    Subject = subjectNo,
                }
                ))
            {
                if (ms != null && ms.Where(s => s.Textbook == data.Name).Count() > 0)
                {
                    var item = new CompliantItem();

                    item.Name = data.Name;

                    if (data != null)
                    {
                        // A null No makes this cast throw.
                        item.Number = (int)data.No!;

                        result.Add(item);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// subjectNo packs the subject code and the grade as subject*10+grade, so 23 gives subject
        /// 2, grade 3. Any value below 10 gives subject 0, which returns an empty list.
        /// </summary>
        private List<CompliantItem> GetCompliantItem(int subjectNo)
        {
            var result = new List<CompliantItem>();

            var subject = subjectNo / 10;
            var grade = subjectNo % 10;

            if (subject <= 0) return result;

            var materialName = Materials.NAME.TASSEI;

            // Any material other than TASSEI is looked up under the fixed name "Wプリント(評価)".
            if (this.Model.MaterialName != Materials.NAME.TASSEI) materialName = "Wプリント(評価)";

            // Rows must match the material, the grade and the subject's name. Textbooks of that
            // subject are then kept only when some row's Textbook equals their Name.
            var mdata1 = AppDataManeger.GetInstance()
                .GetList<BasicData>
                (
                new BasicData()
                {
                    Material = materialName,
                    Grade = grade,
                    Subject = SubjectSetting.Instance
                        .GetString(subject, SubjectSetting.STRING_TYPE.NAME)
                }
                ).ToList();

            foreach (var data in AppDataManeger.GetInstance()
                .GetList<TextBookData>
                (
                new TextBookData()
                {
                    Subject = subject,
                }
                ))
            {
                if (mdata1 != null && mdata1.Where(s => s.Textbook == data.Name).Count() > 0)
                {
                    var item = new CompliantItem();

                    item.Name = data.Name;

                    if (data != null)
                    {
                        item.Number = (int)data.No!;

                        result.Add(item);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Uses the same three-way test as ReceiveSelectedMarerialNo, so the fields written match
        /// the combos that were shown. A combo with no selection stores a null name through ?..
        /// </summary>
        private void SaveSelectedTextBook()
        {
            CompliantItem item;

            // This branch leaves IsSoc2Books unchanged. It stores the second name in
            // BookNameKokugoWP, which IsVisibleChanged reads back for cmbCompliant2.
            if (Model.Subject == 1
                && Model.MaterialName == Materials.NAME.WP
                && Model.WithKakunin)
            {
                item = (CompliantItem)cmbCompliant1.SelectedItem;
                Model.BookName = item?.Name;

                item = (CompliantItem)cmbCompliant2.SelectedItem;
                Model.BookNameKokugoWP = item?.Name;

            }
            else if (Model.Subject != (int)SubjectSetting.INDEX_TYPE.SOCIETY ||
                (Model.Subject == (int)SubjectSetting.INDEX_TYPE.SOCIETY && Model.MaterialName != Materials.NAME.TASSEI))
            {
                // False makes IsVisibleChanged restore from BookName on the next visit.
                this.Model.IsSoc2Books = false;

                item = (CompliantItem)this.cmbCompliant1.SelectedItem;
                this.Model.BookName = item?.Name;
            }
            else
            {
                // True makes IsVisibleChanged restore from SocFirst and SocSecond. The grades come
                // from Materials.GetSocGrade with the model's current grade and SocType.
                this.Model.IsSoc2Books = true;

                (int gr1, int gr2) = Materials.GetSocGrade(Model.Grade, Model.SocType);
                this.Model.SocFirst.Grade = gr1;

                var item1 = (CompliantItem)this.cmbCompliant1.SelectedItem;
                this.Model.SocFirst.BookName = item1?.Name;

                var item2 = (CompliantItem)this.cmbCompliant2.SelectedItem;
                this.Model.SocSecond.Grade = gr2;

                // In one-book social layouts the second combo is hidden and may have no selection,
                // or keep one from an earlier layout. The first book's name is then stored for both.
                if (item2 != null && this.cmbCompliant2.Visibility == Visibility.Visible)
                {
                    // When the visible second combo has a selection, its grade is replaced with
                    // SocGrade2, the value saved when the lists were last built.
                    this.Model.SocSecond.Grade = SocGrade2;
                    this.Model.SocSecond.BookName = item2.Name;
                }
                else
                {
                    this.Model.SocSecond.BookName = item1?.Name;
                }
            }
        }

        #endregion // 非公開メソッド

    }

    /// <summary>
    /// コンボボックス用のコレクションクラス
    /// </summary>
    public class CompliantItem
    {
        /// <summary>
        /// 番号プロパティ
        /// </summary>
        public int Number { get; set; }
        /// <summary>
        /// 名称プロパティ
        /// </summary>
        public string Name { get; set; }
    }
}
