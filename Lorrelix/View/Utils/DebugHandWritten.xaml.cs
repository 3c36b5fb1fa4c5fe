/*
 * Collects bitmaps into a window for inspection, but only when the process was started with a
 * /debug argument. Instance builds the single window lazily and returns null otherwise, so callers
 * must check for null. AddImage converts each bitmap to a WPF image, appends it to Panel, and
 * shows the window until its content has rendered once.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace Lorrelix.View.Utils
{
    /// <summary>
    /// DebugHandWritten.xaml の相互作用ロジック
    /// </summary>
    public partial class DebugHandWritten : Window
    {
        //------------------------------------------------------------------
        // 変数宣言
        //------------------------------------------------------------------
        private static DebugHandWritten gInstance = null;
        private bool IsInitialized = false;
        private bool IsShown;
        private const int NumImagePerRow = 10;

        private bool IsEnabled;     // [false:無効][true:有効]


        /// <summary>
        /// デバッグモードかを判定する
        /// </summary>
        /// <returns>[true:デバッグモードで起動している][false:デバッグモードでは起動していない]</returns>
        public static bool IsDebugMode()
        {
            // The first element is the executable path; an argument matches only if it equals
            // /debug exactly, with case and slash as written.
            string[] args = Environment.GetCommandLineArgs();   // 起動オプションパラメータを取得

            bool ret = false;
            foreach (var arg in args)
            {
                if (arg.Equals("/debug"))
                {
                    ret = true; break;
                }
            }
            return ret;
        }

        public static DebugHandWritten Instance
        {
            get
            {
                if (!IsDebugMode()) return null;

                if (gInstance == null)
                {
                    gInstance = new DebugHandWritten();
                }
                if (!gInstance.IsInitialized)
                {
                    gInstance.Init();
                }
                return gInstance;
            }
        }

        private DebugHandWritten()
        {
            InitializeComponent();
        }

        private void Init()
        {
            IsInitialized = true;
            // Instance returns before calling Init outside debug mode, so this check always
            // succeeds when reached through Instance.
            if (IsDebugMode())
            {
                IsEnabled = true;
            }
        }

        public void AddImage(Bitmap bitmap)
        {
            if (!IsEnabled) return;

            // Bitmapのサイズを利用する
            System.Windows.Controls.Image image = new System.Windows.Controls.Image { Height = bitmap.Height, Width = bitmap.Width };

            // The bitmap is encoded to PNG in memory; OnLoad makes EndInit read the whole stream,
            // which is why the stream can be disposed when the using block ends.
            using (System.IO.Stream stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                stream.Seek(0, SeekOrigin.Begin);
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = stream;
                bitmapImage.EndInit();
                image.Source = bitmapImage;
            }

            image.Margin = new Thickness(2.0);
            Panel.Children.Add(image);

            // IsShown turns true only on ContentRendered, so calls made before the first render
            // call Show again.
            if (!IsShown)
            {
                Show();
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            IsShown = true;
        }
    }
}
