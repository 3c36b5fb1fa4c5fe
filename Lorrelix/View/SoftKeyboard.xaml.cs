/*
 * A singleton on-screen keypad window that builds text in the tbBuffer box and reports input to
 * subscribers through InputEventHandler. Init maps every key button to a string key, and one
 * shared Click handler looks up the key and routes it. Digits, letters and ○/× edit the buffer
 * only if GetBuffState's reading of the current text allows that kind of key. Clear and blank edit
 * the buffer directly, while back, max and enter raise the event instead. Toggle calls Show the
 * first time, then flips visibility once IsShownOnce has been set after the first render.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Lorrelix.View
{
    /// <summary>
    /// キーボードを表示するウィンドウ
    /// </summary>
    /// <remarks>シングルトンウィンドウ</remarks>
    public partial class SoftKeyboard : Window
    {
        /// <summary>InputEvent デリゲート</summary>
        /// <typeparam name="T">InputEventargs</typeparam>
        /// <param name="args">T</param>
        public delegate void InputEvent<T>(T args);

        /// <summary>InputEvent デリゲートのイベントハンドラ</summary>
        public event InputEvent<InputEventArgs> InputEventHandler;
        /// <summary>InputEventのイベント情報</summary>
        public class InputEventArgs
        {
            /// <summary>
            /// Holds the buffer contents on enter, and an empty string for BACK and MAX.
            /// </summary>
            public string Text
            { get; set; }
            public INPUT_TYPE Type
            { get; set; }
            /// <summary>
            /// The constructor always sets TEXT; the click handler assigns BACK or MAX afterwards.
            /// </summary>
            public enum INPUT_TYPE
            {
                TEXT, BACK, MAX,
            }
            public InputEventArgs(string text)
            {
                Text = text;
                Type = INPUT_TYPE.TEXT;
            }
        }

        /// <summary>キーと、そのキーに対するButton</summary>
        private Dictionary<string, Button> Buttons;

        /// <summary>数値キー</summary>
        private List<string> KeysNumeric;
        /// <summary>アルファベットキー</summary>
        private List<string> KeysAlphabet;
        /// <summary>○×キー</summary>
        private List<string> KeysMaruBatsu;

        /// <summary> キーの定義</summary>
        private readonly string KEY_0 = "0";
        private readonly string KEY_1 = "1";
        private readonly string KEY_2 = "2";
        private readonly string KEY_3 = "3";
        private readonly string KEY_4 = "4";
        private readonly string KEY_5 = "5";
        private readonly string KEY_6 = "6";
        private readonly string KEY_7 = "7";
        private readonly string KEY_8 = "8";
        private readonly string KEY_9 = "9";
        private readonly string KEY_CLEAR = "clear";
        private readonly string KEY_ENTER = "enter";
        private readonly string KEY_BLANK = "blank";
        private readonly string KEY_A = "A";
        private readonly string KEY_B = "B";
        private readonly string KEY_C = "C";
        private readonly string KEY_MAX = "max";
        private readonly string KEY_BACK = "back";
        private readonly string KEY_MARU = "○";
        private readonly string KEY_BATSU = "×";

        /// <summary>
        /// キーボックスの状態
        /// </summary>
        /// <remarks>
        /// キーボックスには、数値、アルファベットまたは○×が入る
        /// </remarks>
        private enum BUFF_STATE { NONE, NUMERIC, ALPHABET, MARU_BATSU };

        /// <summary>一度でもウィンドウが表示されていたか？</summary>
        private bool IsShownOnce;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SoftKeyboard()
        {
            InitializeComponent();

            Init();
        }

        // シングルトンインスタンスの初期化
        private static readonly SoftKeyboard gInstance = new SoftKeyboard();

        /// <summary>シングルトンインスタンス</summary>
        public static SoftKeyboard Instance {
            // The instance is created by the static field initializer when the class is first
            // used, so that first use must happen on a thread that can create WPF windows.
            get { return gInstance; }
        }

        private void Init()
        {
            // For digits, letters and ○/×, the dictionary key is also the text written into the
            // buffer, so each key string must match what should appear.
            Buttons = new Dictionary<string, Button>()
            {
                {KEY_0, bt_0 },
                {KEY_1, bt_1 },
                {KEY_2, bt_2 },
                {KEY_3, bt_3 },
                {KEY_4, bt_4 },
                {KEY_5, bt_5 },
                {KEY_6, bt_6 },
                {KEY_7, bt_7 },
                {KEY_8, bt_8 },
                {KEY_9, bt_9 },
                {KEY_A, bt_A },
                {KEY_B, bt_B },
                {KEY_C, bt_C },
                {KEY_CLEAR, bt_Clear },
                {KEY_ENTER, bt_Enter },
                {KEY_BLANK, bt_Blank },
                {KEY_MAX, bt_Max },
                {KEY_BACK, bt_Back },
                {KEY_MARU, bt_Maru },
                {KEY_BATSU, bt_Batsu },
            };
            // Every one of the 20 buttons gets the same handler, which tells them apart by a
            // reverse lookup in this dictionary.
            foreach (KeyValuePair<string,Button> b in Buttons)
            {
                b.Value.Click += Button_Click;
            }

            KeysNumeric = new List<string>() { KEY_0, KEY_1, KEY_2, KEY_3, KEY_4, KEY_5, KEY_6, KEY_7, KEY_8, KEY_9};
            KeysAlphabet = new List<string>() { KEY_A, KEY_B, KEY_C };
            KeysMaruBatsu = new List<string>() { KEY_MARU, KEY_BATSU };

            tbBuffer.Text = "";
        }

        /// <summary>
        /// ボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button bt = (Button)sender;
            // Finds the key by comparing button references across the dictionary entries.
            string keyPressed = Buttons.FirstOrDefault(s => (s.Value == bt)).Key;

            if (KeysNumeric.Contains(keyPressed))
            {
                // Digits append: buffer "1" plus key 2 gives "12". A digit is ignored while the
                // buffer holds a letter or ○/×. Text with a space is classified as NONE, so "1 "
                // plus key 2 gives "1 2".
                if(GetBuffState()== BUFF_STATE.NUMERIC || GetBuffState()== BUFF_STATE.NONE)
                {
                    tbBuffer.Text = tbBuffer.Text + keyPressed;
                }
                return;
            }
            else if (KeysAlphabet.Contains(keyPressed))
            {
                // Letters replace instead of appending, so the buffer holds one letter: "A" then B
                // gives "B". Because of the NONE rule for spaces, "1 " then A also becomes "A".
                if((GetBuffState()==BUFF_STATE.NONE || GetBuffState()== BUFF_STATE.ALPHABET))
                {
                    tbBuffer.Text = keyPressed;
                }
                return;
            }
            else if (KeysMaruBatsu.Contains(keyPressed))
            {
                // ○ and × also replace and switch between the two marks. If the buffer holds
                // digits or a letter, the key falls through and nothing happens.
                if (GetBuffState() == BUFF_STATE.NONE || GetBuffState() == BUFF_STATE.MARU_BATSU)
                {
                    if(keyPressed.Equals(KEY_MARU))
                    {
                        tbBuffer.Text = KEY_MARU;
                        return;
                    }
                    else
                    {
                        tbBuffer.Text = KEY_BATSU;
                        return;
                    }
                }
            }
            else
            {
                // Clearing makes the buffer empty, which GetBuffState reads as NONE, so any kind
                // of key is accepted again.
                if (keyPressed.Equals(KEY_CLEAR))
                {
                    tbBuffer.Text = "";
                    return;
                }
                else if (keyPressed.Equals(KEY_BLANK))
                {
                    // The space is appended with no state check, and it changes how the buffer is
                    // classified later (see the digit and letter branches).
                    tbBuffer.Text = tbBuffer.Text + " ";
                    return;
                }
                else if (keyPressed.Equals(KEY_BACK))
                {
                    // Back leaves the local buffer untouched. It only notifies subscribers with
                    // Type BACK and empty Text, so any deletion is up to them.
                    if(InputEventHandler != null)
                    {
                        var concreteArgs = new InputEventArgs("");
                        concreteArgs.Type = InputEventArgs.INPUT_TYPE.BACK;
                        InputEventHandler(concreteArgs);
                    }
                    return;
                }
                else if (keyPressed.Equals(KEY_MAX))
                {
                    if(InputEventHandler != null)
                    {
                        var concreteArgs = new InputEventArgs("");
                        concreteArgs.Type = InputEventArgs.INPUT_TYPE.MAX;
                        InputEventHandler(concreteArgs);
                    }
                    return;
                }
                else if (keyPressed.Equals(KEY_ENTER))
                {
                    if(InputEventHandler != null)
                    {
                        // Enter sends the buffer as TEXT but does not clear it, so the next digit
                        // is appended to the text just sent.
                        var concreteArgs = new InputEventArgs(tbBuffer.Text);
                        InputEventHandler(concreteArgs);
                    }
                    return;
                }
            }
        }

        private BUFF_STATE GetBuffState()
        {
            // The tests run in order: all digits, then all uppercase A–Z, then any ○ or × anywhere
            // in the text. Empty text matches none of them and gives NONE. The third pattern is
            // unanchored, so "× " still counts as MARU_BATSU.
            Regex rNum = new Regex(@"^[0-9]+$");
            Regex rAlpha = new Regex(@"^[A-Z]+$");
            Regex rMaruBatsu = new Regex(@"[○×]");
            BUFF_STATE ret = BUFF_STATE.NONE;
            if (rNum.IsMatch(tbBuffer.Text))
            {
                ret = BUFF_STATE.NUMERIC;
            }
            else if (rAlpha.IsMatch(tbBuffer.Text))
            {
                ret = BUFF_STATE.ALPHABET;
            }
            else if (rMaruBatsu.IsMatch(tbBuffer.Text))
            {
                ret = BUFF_STATE.MARU_BATSU;
            }
            else
            {
                ret = BUFF_STATE.NONE;
            }
            return ret;
        }


        /// <summary>
        /// 一度でもウィンドウが表示されたらIsShownOnce = trueにする
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Until this fires, Toggle keeps calling Show, so a second Toggle before the first
            // render shows the window again instead of hiding it.
            this.IsShownOnce = true;
        }

        /// <summary>
        /// ウィンドウのトグル
        /// </summary>
        public void Toggle()
        {
            if (this.IsShownOnce == false)
            {
                this.Show();
                return;
            }
            // Any state other than Hidden, including Collapsed, becomes Hidden.
            this.Visibility = (this.Visibility == Visibility.Hidden) ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
