/*
 * Modal message box offering either an OK button for Information messages or Yes and No buttons
 * for any other type. The static Message.Show opens it, waits for it to close and returns the
 * button pressed. On load it collapses row gr04 or gr05 depending on the type and focuses the
 * matching default button. It then measures the message unwrapped with FormattedText at the
 * window's DPI and grows the text block and window whenever the text exceeds the default 470 by
 * 135 area. Each button stores its MessageResult and closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Lorrelix.Dialog {
    //*********************
    //
    //   MsgDialog
    //
    //*********************
    /// <summary>
    /// MsgDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class MsgDialog : Window {

        /// <summary>
        /// Starting window size; the height is reset to this value on load before any growth is
        /// added.
        /// </summary>
        private const double CST_DEFAULT_WIN_HEIGHT = 230;
        private const double CST_DEFAULT_WIN_WIDTH  = 520;
        
        /// <summary>
        /// Default text area; text larger than this in either dimension makes the text block and
        /// window grow.
        /// </summary>
        private const double CST_DEFAULT_MSG_WIDTH  = 470;
        private const double CST_DEFAULT_MSG_HEIGHT = 135;
        
        private MessageType _messgeType;
        private string _msg = string.Empty;

        /// <summary>
        /// DPI scale passed to FormattedText so the measured size matches the display scaling; it
        /// is read once in the constructor.
        /// </summary>
        private double _pixelsPerDip;

        // Result
        public MessageResult Result { get; private set; }

        public MsgDialog(string msg, MessageType messageType) {
            InitializeComponent();

            this._msg = msg;
            this._messgeType = messageType;

            _pixelsPerDip = VisualTreeHelper.GetDpi(this).DpiScaleX;
        }

        //=========================================
        // ウィンドウでマウスの左ボタンが押された
        //=========================================
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            // 基本クラスのイベントハンドラを呼び出す
            base.OnMouseLeftButtonDown(e);

            // ウィンドウのドラッグ移動
            this.DragMove();
        }

        //=========================================
        // ウインドウ ロード
        //=========================================
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            txtMsg.Text = string.Empty;

            double msgMinHeight = CST_DEFAULT_MSG_HEIGHT;
            double msgMinWidth  = CST_DEFAULT_MSG_WIDTH;

            // Any type other than Information takes the Yes/No branch.
            if (this._messgeType == MessageType.Information) {
                // メッセージボックスタイプに合わせた処理
                this.gr04.Height = new GridLength(0);
                this.Height = CST_DEFAULT_WIN_HEIGHT;
                this.btnOK.Focus();
            }
            else {
                // メッセージボックスタイプに合わせた処理
                this.gr05.Height = new GridLength(0);
                this.Height = CST_DEFAULT_WIN_HEIGHT;
                this.btnYes.Focus();
            }

            double[] textHeightAndWith;

            // NoWrap makes the measured width that of the longest line, while explicit line breaks
            // add to the height.
            txtMsg.TextWrapping = TextWrapping.NoWrap;
            txtMsg.Text = _msg;
            // Index 0 is the height and index 1 the width, as returned by GetTextHeightAndWith.
            textHeightAndWith = GetTextHeightAndWith(this.txtMsg);

            if (msgMinHeight < textHeightAndWith[0]) {
                // Adds 10 of padding: text 200 high against 135 gives diff 75, a text block height
                // of 210, and a window 75 taller.
                double diff = textHeightAndWith[0] - msgMinHeight + 10;
                msgMinHeight = textHeightAndWith[0] + 10;
                this.txtMsg.Height = msgMinHeight;
                this.Height += diff;           
            }
            if (msgMinWidth < textHeightAndWith[1]) {
                // Same rule for width: text 600 wide against 470 gives diff 140, a text block
                // width of 610, and a window 140 wider.
                double diff = textHeightAndWith[1] - msgMinWidth + 10;
                msgMinWidth = textHeightAndWith[1] + 10;
                txtMsg.Width = msgMinWidth;
                this.Width += diff;
            }
            this.txtMsg.VerticalAlignment = VerticalAlignment.Center;
            this.txtMsg.HorizontalAlignment = HorizontalAlignment.Center;

        }

        //=========================================
        // はいボタンが押された
        //=========================================
        private void btnYes_Click(object sender, RoutedEventArgs e) {
            Result = MessageResult.Yes;
            this.Close();
        }

        //=========================================
        // いいえボタンが押された
        //=========================================
        private void btnNo_Click(object sender, RoutedEventArgs e) {
            Result = MessageResult.No;
            this.Close();
        }

        //=========================================
        // OKボタンが押された
        //=========================================
        private void btnOK_Click(object sender, RoutedEventArgs e) {
            Result = MessageResult.OK;
            this.Close();
        }


        //========================================================
        //  表示テキストの高さ、幅取得
        //========================================================
        // 
        //  <param>
        //    TextBlock textBlock ：Viewに表示する文字の属性を持つだけのTextBlock
        //  <return>
        //    double[0] ：高さ
        //    double[1] ：幅
        //--------------------------
        private double[] GetTextHeightAndWith(TextBlock textBlock) {
            double[] result = new double[2];
            // Measures the text with the block's own font family, style, weight, stretch and size,
            // so the result reflects what the block will render.
            var retFormattedText = new FormattedText(
                textBlock.Text,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(
                    textBlock.FontFamily,
                    textBlock.FontStyle,
                    textBlock.FontWeight,
                    textBlock.FontStretch),
                textBlock.FontSize,
                Brushes.Black,
                _pixelsPerDip
            );
            result[0] = retFormattedText.Height;
            result[1] = retFormattedText.Width;

            return result;

        }

    }
    //*********************
    //
    //   メッセージダイアログ
    //
    //*********************
    public class Message {
        ////=========================================
        ////   メッセージダイアログ表示
        ////=========================================
        //// 
        ////  <param>
        ////   string msg              　：メッセージ文字列
        ////   MessageType messageType ：メッセージタイプ(YesNo/OKのいずれか)
        ////  <return>
        ////   MessageResult             ：ダイアログの結果
        ////--------------------------
        public static MessageResult Show(string msg, MessageType messageType = MessageType.Information) {
            // メッセージボックスを表示
            MsgDialog dlg = new MsgDialog(msg, messageType);
            // Blocks until a button closes the dialog; its Result is then returned.
            dlg.ShowDialog();
            return dlg.Result;
        }
    }

}
