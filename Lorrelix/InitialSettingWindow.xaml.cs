/*
 * Runs the first-time setup as a wizard inside one window. Eight setting pages are created up
 * front as UserControls, each given this window and the same InitSetupModel by reference, and
 * stacked in one grid with only one page visible. The Navi list maps each page's class name to its
 * next and previous pages; TransitNext and TransitPrev look up the name they are given and show
 * the linked page. With onlyCompliantFlg set, the route shrinks to the material, textbook and
 * confirm pages, though all eight pages are still built and added. RegisterNewMaterial raises an
 * event so the owner can delete the old database and report back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using Lorrelix.Dialog;
using Lorrelix.Model;
using Lorrelix.SettingView;

namespace Lorrelix
{
    public partial class InitialSettingWindow : Window
    {
        //  教科書ではなく，科目がほしい
        public int TargetSubjects
        {
            get { return _TargetSubjects; }
            set
            {
                _TargetSubjects= value;
                // The code is split into two digits: 23 sets Grade to 3 and Subject to 2, the same
                // tens-and-units layout that SelectedSubjectInformation.Get checks.
                InitSetupModel.Grade = value % 10;
                InitSetupModel.Subject = value / 10;
            }
        }

        //  準拠である旨のメッセージを表示するかどうかはこれで決める
        public bool OnlyCompliant { get; private set; }

        public event System.EventHandler<RegisterNewMaterialEventArgs> RegisterNewMaterialEventHandler;

        public bool ClassListDisplayRequest { get; private set; } // クラス名簿 モデルの保持はせません
        private UserControl[] _uc;                              // 画面用のユーザーコントロールを展開する

        private class InitSetupNavigation
        {
            public string ClassName { get; set; }
            public UserControl Next { get; set; }
            public UserControl Prev { get; set; }
        }
        /// <summary>
        /// Built in the constructor; a ClassName must match exactly the name given to TransitNext
        /// or TransitPrev, or the call does nothing.
        /// </summary>
        private List<InitSetupNavigation> Navi;

        private InitSetupModel InitSetupModel = new InitSetupModel();
        /// <summary>
        /// Public backing field; assigning it directly bypasses the setter, so InitSetupModel's
        /// Grade and Subject are not updated.
        /// </summary>
        public int _TargetSubjects;
        


        /// <summary>
        /// These constants index _uc; W_SIZE is the array length and the bound of the loop that
        /// adds the pages to the grid.
        /// </summary>
        private const int W_MATERIAL = 0;   //  通常
        private const int W_TEXT_BOOK = 1;
        private const int W_YEAR = 2;
        private const int W_SAVE_DEST = 3;
        private const int W_BACK_UP = 4;
        private const int W_SEND_DATA = 5;
        private const int W_SUPPORT_SOFT = 6;
        private const int W_CONFIRM = 7;
        private const int W_SIZE = 8;

        public InitialSettingWindow(bool onlyCompliantFlg=false)
        {
            InitializeComponent();
            InitSetupModel.Year = 2023;   //  指定しないと空白表示になるので　学年暦対応
            // ユーザーコントロールを展開する
            _uc = new UserControl[W_SIZE];
            _uc[W_MATERIAL]     = new Lorrelix.SettingView.SettingWindowMaterial(this, ref InitSetupModel);
            _uc[W_TEXT_BOOK]    = new Lorrelix.SettingView.SettingWindowTextBook(this, ref InitSetupModel);
            _uc[W_YEAR]         = new Lorrelix.SettingView.SettingWindowYear(this, ref InitSetupModel);
            _uc[W_SAVE_DEST]    = new Lorrelix.SettingView.SettingWindowSaveDest(this, ref InitSetupModel);
            _uc[W_BACK_UP]      = new Lorrelix.SettingView.SettingWindowBackUp(this, ref InitSetupModel);
            _uc[W_SEND_DATA]    = new Lorrelix.SettingView.SettingWindowSendData(this, ref InitSetupModel);
            _uc[W_SUPPORT_SOFT] = new Lorrelix.SettingView.SettingWindowSupportSoft(this, ref InitSetupModel);
            _uc[W_CONFIRM]      = new Lorrelix.SettingView.SettingWindowConfirm(this, ref InitSetupModel);
            OnlyCompliant = onlyCompliantFlg;
            // The flag is copied into the model as well, so code that holds only the model can
            // tell which route is active.
            InitSetupModel.OnlyCompliant = onlyCompliantFlg;
            if (!onlyCompliantFlg)  //  通常の操作：フルスペックで
            {
                // ページ遷移を定義する(※User Controlを直接指定してはいないので、使用前に展開した User Controlを渡す必要があります)
                Navi = new List<InitSetupNavigation>()
                {
                    new InitSetupNavigation(){ ClassName = "SettingWindowMaterial"    , Next = _uc[W_TEXT_BOOK]    , Prev = null  },
                    new InitSetupNavigation(){ ClassName = "SettingWindowTextBook"    , Next = _uc[W_YEAR]        , Prev = _uc[W_MATERIAL] },
                    new InitSetupNavigation(){ ClassName = "SettingWindowYear"        , Next = _uc[W_SAVE_DEST]   , Prev = _uc[W_TEXT_BOOK]  },
                    new InitSetupNavigation(){ ClassName = "SettingWindowSaveDest"    , Next = _uc[W_BACK_UP]     , Prev = _uc[W_YEAR]       },
                    new InitSetupNavigation(){ ClassName = "SettingWindowBackUp"      , Next = _uc[W_SEND_DATA]   , Prev = _uc[W_SAVE_DEST]  },
                    new InitSetupNavigation(){ ClassName = "SettingWindowSendData"    , Next = _uc[W_SUPPORT_SOFT], Prev = _uc[W_BACK_UP]    },
                    new InitSetupNavigation(){ ClassName = "SettingWindowSupportSoft" , Next = _uc[W_CONFIRM]    , Prev = _uc[W_SEND_DATA]  },
					new InitSetupNavigation(){ ClassName = "SettingWindowConfirm"     , Next = null               , Prev = _uc[W_SUPPORT_SOFT] },
                };
            }
            else
            {
                // ページ遷移を定義する(※User Controlを直接指定してはいないので、使用前に展開した User Controlを渡す必要があります)
                Navi = new List<InitSetupNavigation>()
                {
                    new InitSetupNavigation(){ ClassName = "SettingWindowMaterial"    , Next = _uc[W_TEXT_BOOK]    , Prev = null  },
                    new InitSetupNavigation(){ ClassName = "SettingWindowTextBook"    , Next = _uc[W_CONFIRM]     , Prev = _uc[W_MATERIAL] },
					new InitSetupNavigation(){ ClassName = "SettingWindowConfirm"     , Next = null               , Prev = _uc[W_TEXT_BOOK]}, 
                };
             }            
        }

        /// <summary>
        /// 次の画面へ遷移
        /// </summary>
        /// <param name="className"></param>
        public void TransitNext(string className)
        {
            // Only the first entry with a matching name is used; an unknown name, or a last page
            // with no Next, leaves the current page showing.
            var res = Navi.Where(s => s.ClassName == className);
            if (res.Count() < 1) { return; }
            if (res.First().Next == null) { return; }

            // 全てのパネルを非表示にして、指定したパネルを表示状態にする
            HideAllPanel();
            res.First().Next.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 前の画面へ遷移
        /// </summary>
        /// <param name="className"></param>
        public void TransitPrev(string className)
        {
            var res = Navi.Where(s => s.ClassName == className);
            if (res.Count() < 1) { return; }
            // The first page's Prev is null, so going back from it does nothing.
            if (res.First().Prev == null) { return; }

            // 全てのパネルを非表示にして、指定したパネルを表示状態にする
            HideAllPanel();
            res.First().Prev.Visibility = Visibility.Visible;
        }


        /// <summary>
        /// The only way to change ClassListDisplayRequest, whose setter is private; being internal,
        /// it is reachable from other classes in this assembly.
        /// </summary>
        internal void SetClassDispalyRequest(bool flgValue)
        {
            ClassListDisplayRequest = flgValue;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // ページ遷移用ユーザーコントロールを配置
            for (int i = 0; i < W_SIZE; i++)
            {
                // Every page is added, even in the shortened route; each starts Hidden rather than
                // Collapsed, so it keeps its layout space in the grid.
                grdInputOperation.Children.Add(_uc[i]);
                _uc[i].Visibility = Visibility.Hidden;
            }

            // 最初の画面を表示する
            _uc[0].Visibility = Visibility.Visible;
        }

        // 全てのパネルをを非表示にする
        private void HideAllPanel()
        {
            foreach (UserControl u in _uc)
            {
                u.Visibility = Visibility.Hidden;
            }
        }

        public class RegisterNewMaterialEventArgs : System.EventArgs
        {
            /// <summary>
            /// RegisterNewMaterial always creates the args with DeleteOldDB true; DeleteCompleted
            /// starts false, and a handler must set it to report success.
            /// </summary>
            public bool DeleteOldDB { get; set; }
            public bool DeleteCompleted { get; set; }

            public RegisterNewMaterialEventArgs(bool deleteOldDB) { DeleteOldDB = deleteOldDB; }
        }

        internal bool RegisterNewMaterial()
        {
            RegisterNewMaterialEventArgs args = new RegisterNewMaterialEventArgs(true);
            OnRegisterNewMaterial(args);
            // Returns what the handlers left in DeleteCompleted, or true when no one has
            // subscribed.
            return args.DeleteCompleted;
		}


        protected virtual bool OnRegisterNewMaterial(RegisterNewMaterialEventArgs e)
        {
            // With no subscriber, the deletion counts as done. With several subscribers, they
            // share one args object and run in order, so the last one to write DeleteCompleted
            // decides the result.
            if (RegisterNewMaterialEventHandler == null)
            {
                e.DeleteCompleted = true;
            }
            else
            {
                RegisterNewMaterialEventHandler?.Invoke(this, e);
            }
            return e.DeleteCompleted;
        }
        

	}
}
