/*
 * Wraps a native mark-sheet scoring library and a handwriting OCR engine behind one singleton that
 * starts itself on first use and loads its tuning values from an ini file. A caller passes a
 * scanned page to CSR_SetInputImage, which pads the page to the paper aspect ratio and hands the
 * pixels to the native side. CSR_CorrectPosition then normalizes the size, records it in inSize
 * and starts skew correction. After that, each field is cut out by the native library by rectangle
 * and copied from a native BGR buffer into the shared bitmap field or into info, and is then
 * either read as characters or checked for a mark. The shared bitmap is disposed at the end of
 * every recognition or check, so each call trims its own field first.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using HocrRecognize;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Text;

namespace CushyScoreReadingAPI
{
    /// <summary>
    /// マーク式解答用紙アプリケーションクラス
    /// </summary>
    internal class CSR_API
    {
        /// <summary>
        /// 初期化済みフラグ（初期化：true）
        /// </summary>
        private bool IsInitialized = false;

        /// <summary>
        /// ビットマップデータ（切り出した認識対象画像）
        /// </summary>
        private Bitmap bitmap;

        /// <summary>
        /// PrintCode切り出し高さ
        /// </summary>
        private int pcSize;
        /// <summary>
        /// Size of the padded input image set by CSR_SetInputImage. Unlike inSize, normalization
        /// does not change it. The trim methods size their native output buffers from it.
        /// </summary>
        public int width;
        public int height;

        /// <summary>
        /// 画像情報（マーク式アルゴリズムに渡す画像情報）
        /// </summary>
        public ImageInfo info;

        /// <summary>
        /// 入力画像サイズ（正規化後はそのサイズで更新される）
        /// </summary>
        public Size inSize;

        /// <summary>
        /// 標準用紙サイズ
        /// </summary>
        private const double RATIO_LONG_SHORT = 1.414148;
        /// <summary>
        /// This value and RATIO_LONG_SHORT are reciprocals of the paper's long-to-short side ratio.
        /// CSR_CorrectInputAspect uses them as the largest allowed width/height and height/width of
        /// an input page.
        /// </summary>
        private const double RATIO_SHORT_LONG = 0.70714;     // 297/210,  1654/2339
        private const double A4_LONG_MM = 297.0;
        private const double A4_SHORT_MM = 210.0;
        private const double B5_LONG_MM = 257.0;
        private const double B5_SHORT_MM = 182.0;
        /// <summary>
        /// Page lengths in pixels that GetPrintCodeArea divides the current image size by, to scale
        /// its fixed reference rectangles. Portrait forms use the short side and landscape forms
        /// use the long side.
        /// </summary>
        private const double A4_LONG_PX = 2339.0;
        private const double A4_SHORT_PX = 1654.0;
        private const double B5_LONG_PX = 2024.0;
        private const double B5_SHORT_PX = 1433.0;

        /// <summary>
        /// PrintCode切り出し位置
        /// </summary>
        private const double PCODE_AREA_OFFSET = 0.0;

        /// <summary>
        /// デバッグ用　画像保存要求フラグ
        /// </summary>
        private bool SaveImage = false;

        /// <summary>
        /// DLLの検索ディレクトリを設定する
        /// </summary>
        /// <param name="pathName">ディレクトリパス</param>
        /// <returns>実行結果</returns>
        [DllImport("KERNEL32.DLL", EntryPoint = "SetDllDirectory")]
        public static extern bool SetDllDirectory(String pathName);

        /// <summary>
        /// 文字列の取得
        /// </summary>
        /// <param name="lpAppName">セクション名</param>
        /// <param name="lpKeyName">キー名</param>
        /// <param name="lpDefault">デフォルト値</param>
        /// <param name="lpReturnedString">取得文字列</param>
        /// <param name="nSize">取得文字列のサイズ</param>
        /// <param name="lpFileName">iniファイル名(フルパス)</param>
        /// <returns>取得文字列の文字数</returns>
        [DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileString")]
        public static extern uint GetPrivateProfileString(String lpAppName, String lpKeyName,
                                                String lpDefault, StringBuilder lpReturnedString,
                                                uint nSize, String lpFileName);

        /// <summary>
        /// 採点開始
        /// </summary>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "Run")]
        public static extern void Run();

        /// <summary>
        /// 評価対象画像の入力
        /// （呼出し後、直ちに、入力した画像は複製されるため評価対象画像を開放することが出来る。）
        /// </summary>
        /// <param name="w">入力画像の幅</param>
        /// <param name="h">入力画像の高さ</param>
        /// <param name="s">入力画像のStride</param>
        /// <param name="d">入力画像の先頭ポインタ</param>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "SetInput")]
        public static extern void SetInput(int w, int h, int s, System.IntPtr d);

        /// <summary>
        /// 傾き補正後の画像の高品質取得
        /// </summary>
        /// <param name="w">出力画像の幅</param>
        /// <param name="h">出力画像の高さ</param>
        /// <param name="d">出力画像の先頭ポインタ</param>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "GetCorrectImage")]
        public static extern void GetCorrectImage(ref int w, ref int h, System.IntPtr d);

        /// <summary>
        /// 傾き補正後の画像の高品質取得
        /// </summary>
        /// <param name="w">出力画像の幅</param>
        /// <param name="h">出力画像の高さ</param>
        /// <param name="d">出力画像の先頭ポインタ</param>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "GetCorrectInfoImage")]
        public static extern void GetCorrectInfoImage(ref int w, ref int h, System.IntPtr d);

        /// <summary>
        /// OCR用の切り出し
        /// </summary>
        /// <param name="d">出力画像の先頭ポインタ</param>
        /// <param name="area">指定領域</param>
        /// <param name="nSize">取得の大きさ（0で領域をそのまま抜き出す）</param>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "TrimInputField")]
        public static extern void TrimInputField(System.IntPtr d, CSRBRect area, Int32 nSize);

        /// <summary>
        /// PrintCode用の切り出し
        /// </summary>
        /// <param name="d">出力画像の先頭ポインタ</param>
        /// <param name="area">指定領域</param>
        /// <param name="nSize">取得の大きさ（0で領域をそのまま抜き出す）</param>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "TrimInputFieldRP")]
        public static extern void TrimInputFieldRP(System.IntPtr d, CSRBRect area, Int32 nSize);

        /// <summary>
        /// チェック検出
        /// </summary>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "DetectCheck")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool DetectCheck(ImageInfo info);

        /// <summary>
        /// マーク式走査位置の正規化（評価基準画像の各フィールドの位置、大きさを、入力画像に成るよう調整する）
        /// </summary>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "NormalizeSize")]
        public static extern void NormalizeSize();

        /// <summary>
        /// 正規化の起点とする入力画像大きさの指定
        /// </summary>
        /// <param name="w">入力画像の幅</param>
        /// <param name="h">入力画像の高さ</param>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "SetInputNormalSize")]
        public static extern void SetInputNormalSize(int w, int h);
                
        /// <summary>
        /// 正規化の起点とするA4横画像大きさの指定
        /// </summary>
        /// <param name="w">入力画像の幅</param>
        /// <param name="h">入力画像の高さ</param>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "SetA4HorizontalSize")]
        public static extern void SetA4HorizontalSize(int w, int h);

        /// <summary>
        /// 正規化の起点とするA4縦画像大きさの指定
        /// </summary>
        /// <param name="w">入力画像の幅</param>
        /// <param name="h">入力画像の高さ</param>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "SetA4VerticalSize")]
        public static extern void SetA4VerticalSize(int w, int h);

        /// <summary>
        /// 正規化の起点とするB5横画像大きさの指定
        /// </summary>
        /// <param name="w">入力画像の幅</param>
        /// <param name="h">入力画像の高さ</param>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "SetB5HorizontalSize")]
        public static extern void SetB5HorizontalSize(int w, int h);

        /// <summary>
        /// 正規化の起点とするB5縦画像大きさの指定
        /// </summary>
        /// <param name="w">入力画像の幅</param>
        /// <param name="h">入力画像の高さ</param>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "SetB5VerticalSize")]
        public static extern void SetB5VerticalSize(int w, int h);

        /// <summary>
        /// 正規化後の大きさの取得
        /// </summary>
        /// <param name="w">出力画像の幅</param>
        /// <param name="h">出力画像の高さ</param>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "GetNormalSize")]
        public static extern void GetNormalSize(ref int w, ref int h);

        /// <summary>
        /// エラー情報の取得
        /// </summary>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "GetErrorInfo")]
        public static extern ErrorInfo GetErrorInfo();

        /// <summary>
        /// アルゴリズム用用紙の情報取得
        /// </summary>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "GetFormatJH")]
        public static extern int GetFormatJH();

        /// <summary>
        /// マーク位置基準トリミング率の設定
        /// </summary>
        /// <param name="rate">設定値</param>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "SetMarkTrimmingRateJH")]
        public static extern void SetMarkTrimmingRateJH(double rate);

        /// <summary>
        /// マーク矩形切出し時のシフト量の設定
        /// </summary>
        /// <param name="shift">設定値</param>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "SetMarkShift")]
        public static extern void SetMarkShift(Int32 shift);

        /// <summary>
        /// 白閾値の設定
        /// </summary>
        /// <param name="woTh">設定値</param>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "SetOrgWhiteTh")]
        public static extern void SetOrgWhiteTh(double woTh);

        /// <summary>
        /// 白閾値の設定
        /// </summary>
        /// <param name="wtTh">設定値</param>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "SetThinWhiteTh")]
        public static extern void SetThinWhiteTh(double wtTh);

        /// <summary>
        /// 白面積閾値の設定
        /// </summary>
        /// <param name="soTh">設定値</param>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "SetOrgWhiteSizeTh")]
        public static extern void SetOrgWhiteSizeTh(double soTh);

        /// <summary>
        /// 白面積閾値の設定
        /// </summary>
        /// <param name="stTh">設定値</param>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "SetThinWhiteSizeTh")]
        public static extern void SetThinWhiteSizeTh(double stTh);

        /// <summary>
        /// 2値化閾値の設定
        /// </summary>
        /// <param name="bTh">設定値</param>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "SetBinarizeTh")]
        public static extern void SetBinarizeTh(double bTh);

        /// <summary>
        /// 枠浸食閾値の設定
        /// </summary>
        /// <param name="dfTh">設定値</param>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "SetDeleteFrameTh")]
        public static extern void SetDeleteFrameTh(int dfTh);

        /// <summary>
        /// ちり除閾値の設定
        /// </summary>
        /// <param name="dmrTh">設定値</param>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "SetDeleteMiniRegionTh")]
        public static extern void SetDeleteMiniRegionTh(int dmrTh);

        /// <summary>
        /// マーク（黒丸）画素数閾値の設定
        /// </summary>
        /// <param name="dcSize">設定値</param>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "SetDotChainTh")]
        public static extern void SetDotChainTh(int dcSize);

        /// <summary>
        /// マーク（文字）画素数閾値の設定
        /// </summary>
        /// <param name="ccSize">設定値</param>
        [DllImport("CushyScoreReadingDLL.dll", EntryPoint = "SetCharChainTh")]
        public static extern void SetCharChainTh(int ccSize);

        /// <summary>
        /// OCRエンジンの初期化
        /// </summary>
        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrInitialize")]
        public static extern void HandsOcrInitialize();

        /// <summary>
        /// 全文字種の認識対象設定
        /// </summary>
        /// <param name="flag">設定値</param>
        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetAll")]
        public static extern void HandsOcrSetAll(bool flag);

        /// <summary>
        /// アルファベットの認識対象設定
        /// </summary>
        /// <param name="flag">設定値</param>
        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetAlphabet")]
        public static extern void HandsOcrSetAlphabet(bool flag);

        /// <summary>
        /// 数字の認識対象設定
        /// </summary>
        /// <param name="flag">設定値</param>
        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetNumeric")]
        public static extern void HandsOcrSetNumeric(bool flag);

        /// <summary>
        /// ひらがなの認識対象設定
        /// </summary>
        /// <param name="flag">設定値</param>
        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetHiragana")]
        public static extern void HandsOcrSetHiragana(bool flag);

        /// <summary>
        /// カタカナの認識対象設定
        /// </summary>
        /// <param name="flag">設定値</param>
        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetKatakana")]
        public static extern void HandsOcrSetKatakana(bool flag);

        /// <summary>
        /// 記号の認識対象設定
        /// </summary>
        /// <param name="flag">設定値</param>
        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetSymbol")]
        public static extern void HandsOcrSetSymbol(bool flag);

        /// <summary>
        /// 句読点の認識対象設定
        /// </summary>
        /// <param name="flag">設定値</param>
        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetPunctuation")]
        public static extern void HandsOcrSetPunctuation(bool flag);

        /// <summary>
        /// JIS第1水準漢字の認識対象設定
        /// </summary>
        /// <param name="flag">設定値</param>
        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetJis1Kanji")]
        public static extern void HandsOcrSetJis1Kanji(bool flag);

        /// <summary>
        /// JIS第2水準漢字の認識対象設定
        /// </summary>
        /// <param name="flag">設定値</param>
        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetJis2Kanji")]
        public static extern void HandsOcrSetJis2Kanji(bool flag);

        /// <summary>
        /// ギリシャ文字の認識対象設定
        /// </summary>
        /// <param name="flag">設定値</param>
        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetGreek")]
        public static extern void HandsOcrSetGreek(bool flag);

        /// <summary>
        /// 任意文字集合の認識対象設定
        /// </summary>
        /// <param name="characterArray">文字配列</param>
        /// <param name="n">文字数</param>
        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetCustomize")]
        public static extern void HandsOcrSetCustomize(UInt16[] characterArray, int n);

        /// <summary>
        /// 任意文字集合のクリア
        /// </summary>
        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrClearCustomize")]
        public static extern void HandsOcrClearCustomize();

        /// <summary>
        /// 認識対象の更新
        /// </summary>
        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrSetTargetUpdate")]
        public static extern void HandsOcrSetTargetUpdate();

        /// <summary>
        /// 文字認識
        /// </summary>
        /// <param name="image">認識対象画像</param>
        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsRecognize")]
        public static extern string HandsRecognize(Bitmap image);

        /// <summary>
        /// 認識結果のクリア
        /// </summary>
        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrClearRecognitionResult")]
        public static extern void HandsOcrClearRecognitionResult();

        /// <summary>
        /// OCRエンジンの終了
        /// </summary>
        [DllImport("HandsOcrEngine.dll", EntryPoint = "HandsOcrClose")]
        public static extern void HandsOcrClose();

        /// <summary>
        /// インスタンス（シングルトンパターンから取得・初期化）
        /// </summary>
        public static CSR_API Instance
        {
            // Startup runs on the first access to Instance, so the DLL search path, the ini
            // parameters and the OCR engine are set up before any caller method is reached.
            get
            {                
                if (!gInstance.IsInitialized)
                {
                    // CSR_OnStartup sets IsInitialized as its first step, so later accesses skip
                    // this branch.
                    gInstance.CSR_OnStartup();
                }

                return gInstance;
            }
        }

        /// <summary>
        /// インスタンス（シングルトンパターン）
        /// </summary>
        private static readonly CSR_API gInstance = new CSR_API();

        /// <summary>
        /// コンストラクタ（シングルトンパターン）
        /// </summary>
        private CSR_API()
        {
        }
 
         ~CSR_API()
        {
        }


        /// <summary>
        /// 初回起動時に行う処理
        /// </summary>
        public void CSR_OnStartup()
        {
            // 初期化済
            IsInitialized = true;

            // Shift-JISの変換（ShiftJisStrToUShort）に必要なコードページを登録する
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            // The native DLLs are looked for in ../Dll/x86 relative to the folder that holds this
            // assembly, not relative to the working directory.
            string dllDirectory = Path.Combine(
                Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location).ToString(),
                @"../Dll/x86");
            // This has to come before InputParam. InputParam's setters are the first calls into
            // CushyScoreReadingDLL.dll, and a P/Invoke library is located when it is first called.
            SetDllDirectory(dllDirectory);

            // Default height for PrintCode trimming. InputParam overwrites it with the pcSize key
            // from the ini file.
            pcSize = 100;

            // パラメータの入力
            InputParam();

            // 初期化
            HocrDllCaller.HandsOcrInitialize();

            // コマンド引数でデバッグのON/OFFをチェックする
            foreach (string arg in System.Environment.GetCommandLineArgs())
            {
                // Only the exact, case-sensitive switch /debug_image turns on saving of trimmed
                // images. CSR_DebugSaveImage can change the setting later.
                if (arg.Equals("/debug_image"))
                {
                    SaveImage = true;
                }
            }

        }

        /// <summary>
        /// 終了時に行う処理
        /// </summary>
        public void CSR_Close()
        {
            // IsInitialized stays true after this, so Instance will not run CSR_OnStartup again to
            // bring the OCR engine back.
            HandsOcrClose();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void CSR_Init()
        {
            // Resets the OCR targets to the combined digit and letter set before the next sheet.
            CSR_SetHocrNumeric_Alphabet();

            // Clears the handle to the mark-check buffer, so the next CSR_TrimInputFieldDC
            // allocates a new buffer for info.
            info.pixel = System.IntPtr.Zero;

        }

        /// <summary>
        /// マーク式解答用紙認識の対象となる入力画像の指定
        /// </summary>
        /// <param name="bitmap"></param>
        public void CSR_SetInputImage(Bitmap bitmap)
        {
            // ビットマップファイルを入力画像のメモリ領域にコピー
            Bitmap b = CSR_CorrectInputAspect(bitmap);

            // The padded size, not the caller's original size, becomes both width/height and the
            // starting value of inSize.
            width = b.Width;
            height = b.Height;
            inSize.Width = width;
            inSize.Height = height;
            // Locking as Format24bppRgb gives three bytes per pixel in B, G, R order. The stride
            // can include row padding, which is why it is passed to SetInput along with the width.
            BitmapData data = b.LockBits(
                new Rectangle(0, 0, width, height),
                ImageLockMode.ReadWrite,
                PixelFormat.Format24bppRgb);
            IntPtr ptr = data.Scan0;
            byte[] rgbValues = new byte[data.Stride * height];

            Marshal.Copy(ptr, rgbValues, 0, rgbValues.Length);

            // The pointer is valid only while the bits are locked, so SetInput, which copies the
            // image, has to run before UnlockBits.
            SetInput(width, height, data.Stride, ptr);

            b.UnlockBits(data);
        }

        /// <summary>
        /// 傾き補正画像の高品質取得（マーク式アルゴリズム内の画像の高画質を取得する）
        /// </summary>
        /// <returns></returns>
        public Bitmap CSR_GetCorrectImage()
        {
            // The buffer is sized from inSize, so this should follow CSR_CorrectPosition, which
            // sets inSize to the normalized size that the native side holds.
            int w = inSize.Width;
            int h = inSize.Height;

            Bitmap b;
            IntPtr p = new IntPtr();
            p = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(
                            System.Runtime.InteropServices.Marshal.SizeOf(
                                typeof(System.Byte)) * w * h * 3);
            // w and h are passed by reference, and the bitmap below is built from their values
            // after the call.
            GetCorrectImage(ref w, ref h, p);

            b = new Bitmap(w, h);

            // The native buffer is read as tightly packed rows of three bytes per pixel, with no
            // row padding.
            byte[] rgbValues = new byte[w * h * 3];
            System.Runtime.InteropServices.Marshal.Copy(p, rgbValues, 0, w * h * 3);

            // content transmission
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    // Byte offset of pixel (x, y). For w = 1654, pixel (2, 1) starts at 1*1654*3 +
                    // 2*3 = 4968. Bytes t+2, t+1 and t are taken as red, green and blue.
                    int t = y * w * 3 + x * 3;
                    b.SetPixel(x, y, Color.FromArgb(rgbValues[t + 2]
                        , rgbValues[t + 1], rgbValues[t + 0]));
                }
            }

            // The unmanaged buffer is freed only after its bytes have been copied into rgbValues.
            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(p);

            return b;
        }

        /// <summary>
        /// 傾き補正画像の高品質取得（マーク式アルゴリズム内の画像の高画質を取得する）
        /// </summary>
        /// <returns></returns>
        public Bitmap CSR_GetCorrectInfoImage()
        {
            // Uses the same sizing, copy and BGR-to-RGB loop as CSR_GetCorrectImage, but the
            // buffer is filled by GetCorrectInfoImage.
            int w = inSize.Width;
            int h = inSize.Height;

            Bitmap b;
            IntPtr p = new IntPtr();
            p = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(
                            System.Runtime.InteropServices.Marshal.SizeOf(
                                typeof(System.Byte)) * w * h * 3);
            // As in CSR_GetCorrectImage, the returned w and h decide the bitmap size, while the
            // buffer was allocated from inSize before the call.
            GetCorrectInfoImage(ref w, ref h, p);

            b = new Bitmap(w, h);

            byte[] rgbValues = new byte[w * h * 3];
            System.Runtime.InteropServices.Marshal.Copy(p, rgbValues, 0, w * h * 3);

            // content transmission
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int t = y * w * 3 + x * 3;
                    b.SetPixel(x, y, Color.FromArgb(rgbValues[t + 2]
                        , rgbValues[t + 1], rgbValues[t + 0]));
                }
            }

            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(p);

            return b;
        }

        /// <summary>
        /// 傾き補正と明るさ補正をする
        /// </summary>
        public void CSR_CorrectPosition()
        {
            // サイズを基準サイズ、枠座標に正規化する
            int newWidth = 0, newHeight = 0;
            // NormalizeSize has to come first. GetNormalSize then reports the size the native
            // image was scaled to.
            NormalizeSize();
            GetNormalSize(ref newWidth, ref newHeight);
            // inSize now holds the normalized size, which GetPrintCodeArea and both
            // corrected-image getters rely on.
            inSize.Width = newWidth;
            inSize.Height = newHeight;

            // Skew correction starts only after the normalized size has been recorded.
            Run();      // 傾き補正
        }

        /// <summary>
        /// 文字認識
        /// </summary>
        /// <param name="area">画像のサイズを100%(=5000)とした割合の矩形</param>
        /// <param name="k">入力ブックのindex情報（0が数字、１がアルファベット）</param>
        /// <returns>文字認識結果</returns>
        public string CSR_RecognizeCharacter(CSRBRect area, int k)
        {
            // The character set has to be chosen before recognition: k = 0 gives digits, 1 gives A
            // to Z, 2 gives A to C, and any other value gives digits.
            CSR_SetHocrTarget(k);
            // Fills the shared bitmap field with a 64 by 64 copy of the area.
            CSR_TrimInputField(area);

            string retVal = HocrTextRecognizer.HandsRecognize(bitmap);
            // The result is cleared right after it is read, so the next field starts from an empty
            // result.
            HocrDllCaller.HandsOcrClearRecognitionResult();
            //  全角→半角
            var wordTmp = Regex.Replace(retVal.Replace("\r", "").Replace("\n", ""), @"[０-９]"
                                    , p => ((char)(p.Value[0] - 0xFF10 + 0x30)).ToString());
            // The line above removed line breaks and mapped full-width digits to ASCII. This line
            // maps full-width A to Z the same way: U+FF23 minus 0xFF21 plus 0x41 gives 0x43, which
            // is 'C'. Other characters pass through unchanged.
            wordTmp = Regex.Replace(wordTmp, @"[Ａ-Ｚ]"
                                    , p => ((char)(p.Value[0] - 0xFF21 + 0x41)).ToString());

            // The image is saved before CSR_Clear disposes it. The file name is the timestamp plus
            // -Character.png, relative to the current working directory.
            if (SaveImage)
            {
                bitmap.Save( DateTimeString + "-Character.png", System.Drawing.Imaging.ImageFormat.Png);
            }

            // Disposes the shared bitmap, so the bitmap cannot be reused and every call trims its
            // field afresh.
            CSR_Clear();
            return wordTmp;
        }

        /// <summary>
        /// 文字認識
        /// </summary>
        /// <param name="bitmap">認識対象画像</param>
        /// <returns>文字認識結果</returns>
        public string CSR_RecognizeCharacter2(Bitmap bitmap)
        {
            // Uses whatever character set was configured last. It trims nothing and does not
            // dispose the caller's bitmap.
            string retVal = HocrTextRecognizer.HandsRecognize(bitmap);
            HocrDllCaller.HandsOcrClearRecognitionResult();
            //  全角→半角
            var wordTmp = Regex.Replace(retVal.Replace("\r", "").Replace("\n", ""), @"[０-９]"
                                    , p => ((char)(p.Value[0] - 0xFF10 + 0x30)).ToString());
            // Same full-width to ASCII mapping as CSR_RecognizeCharacter. For example, '５'
            // (U+FF15) becomes '5' through 0xFF15 - 0xFF10 + 0x30.
            wordTmp = Regex.Replace(wordTmp, @"[Ａ-Ｚ]"
                                    , p => ((char)(p.Value[0] - 0xFF21 + 0x41)).ToString());
            return wordTmp;
        }

        /// <summary>
        /// チェック検出
        /// </summary>
        /// <param name="area">画像のサイズを100%(=5000)とした割合の矩形</param>
        /// <returns></returns>
        public bool CSR_DetectCheck(CSRBRect area)
        {
            // Copies the area at its own size into both the shared bitmap and info.pixel.
            CSR_TrimInputFieldDC(area);

            // The native check reads the pixels through info. That buffer stays allocated after
            // this call until the next check replaces it.
            bool ret = DetectCheck(info);

            // Only the bitmap is disposed here. info.pixel is released at the start of the next
            // CSR_TrimInputFieldDC.
            CSR_Clear();
            return ret;
        }

        /// <summary>
        /// PrintCode文字認識
        /// </summary>
        /// <param name="area">画像のサイズを100%(=5000)とした割合の矩形</param>
        /// <param name="k">入力ブックのindex情報（0が数字、１がアルファベット）</param>
        /// <returns>文字認識結果</returns>
        public string CSR_RecognizePrintCode(CSRBRect area, int k)
        {
            // Same flow as CSR_RecognizeCharacter, except that the field is trimmed by the
            // PrintCode routine, scaled to pcSize pixels high, and no debug image is saved.
            CSR_SetHocrTarget(k);
            CSR_TrimInputFieldRP(area);

            string retVal = HocrTextRecognizer.HandsRecognize(bitmap);
            HocrDllCaller.HandsOcrClearRecognitionResult();


            //  全角→半角
            var wordTmp = Regex.Replace(retVal.Replace("\r", "").Replace("\n", ""), @"[０-９]"
                                    , p => ((char)(p.Value[0] - 0xFF10 + 0x30)).ToString());
            wordTmp = Regex.Replace(wordTmp, @"[Ａ-Ｚ]"
                                    , p => ((char)(p.Value[0] - 0xFF21 + 0x41)).ToString());


            CSR_Clear();

            return wordTmp;
        }

        /// <summary>
        /// PrintCode文字認識（用紙種類から決まる既定領域を数字として認識する）
        /// </summary>
        /// <returns>文字認識結果</returns>
        public string CSR_RecognizePrintCode()
        {
            // The PrintCode read by this overload is always treated as digits.
            CSR_SetHocrTarget(0);   // 数字
            // The area is derived from the paper format and inSize, so CSR_CorrectPosition has to
            // have run first for the rectangle to match the image.
            CSR_TrimInputFieldRP(GetPrintCodeArea());

            string retVal = HocrTextRecognizer.HandsRecognize(bitmap);
            HocrDllCaller.HandsOcrClearRecognitionResult();


            //  全角→半角
            var wordTmp = Regex.Replace(retVal.Replace("\r", "").Replace("\n", ""), @"[０-９]"
                                    , p => ((char)(p.Value[0] - 0xFF10 + 0x30)).ToString());
            wordTmp = Regex.Replace(wordTmp, @"[Ａ-Ｚ]"
                                    , p => ((char)(p.Value[0] - 0xFF21 + 0x41)).ToString());

            // Besides the trimmed PrintCode, the whole corrected page is saved. This builds a new
            // full-size bitmap through CSR_GetCorrectImage on every call.
            if (SaveImage)
            {
                bitmap.Save(DateTimeString + "-PC.png", System.Drawing.Imaging.ImageFormat.Png);
                CSR_GetCorrectImage().Save(DateTimeString + "-CR.png", System.Drawing.Imaging.ImageFormat.Png);
            }

            CSR_Clear();

            return wordTmp;
        }

        /// <summary>
        /// 正規化の起点とする入力画像大きさの指定
        /// </summary>
        /// <param name="w">入力画像の幅</param>
        /// <param name="h">入力画像の高さ</param>
        public void CSR_SetInputNormalSize(int w, int h)
        {
            // Only this setter also overwrites inSize. The A4 and B5 variants just forward their
            // values to the native library.
            inSize.Width = w;
            inSize.Height = h;
            SetInputNormalSize(w, h);
        }

        /// <summary>
        /// 正規化の起点とするA4横画像大きさの指定
        /// </summary>
        /// <param name="w">入力画像の幅</param>
        /// <param name="h">入力画像の高さ</param>
        public void CSR_SetA4HorizontalSize(int w, int h)
        {
            SetA4HorizontalSize(w, h);
        }

        /// <summary>
        /// 正規化の起点とするA4縦画像大きさの指定
        /// </summary>
        /// <param name="w">入力画像の幅</param>
        /// <param name="h">入力画像の高さ</param>
        public void CSR_SetA4VerticalSize(int w, int h)
        {
            SetA4VerticalSize(w, h);
        }

        

        /// <summary>
        /// 正規化の起点とするB5横画像大きさの指定
        /// </summary>
        /// <param name="w">入力画像の幅</param>
        /// <param name="h">入力画像の高さ</param>
        public void CSR_SetB5HorizontalSize(int w, int h)
        {
            SetB5HorizontalSize(w, h);
        }

        /// <summary>
        /// 正規化の起点とするB5縦画像大きさの指定
        /// </summary>
        /// <param name="w">入力画像の幅</param>
        /// <param name="h">入力画像の高さ</param>
        public void CSR_SetB5VerticalSize(int w, int h)
        {
            SetB5VerticalSize(w, h);
        }

        /// <summary>
        /// エラー情報の取得
        /// </summary>
        /// <returns></returns>
        public ErrorInfo CSR_GetErrorInfo()
        {
            return GetErrorInfo();
        }

        /// <summary>
        /// マーク位置基準トリミング率の設定
        /// </summary>
        /// <param name="rate">設定値</param>

        public void CSR_SetMarkTrimmingRateJH(double rate)
        {
            // This setter and the ones below forward values straight to the native library. They
            // are called once from InputParam during startup.
            SetMarkTrimmingRateJH(rate);
        }

        /// <summary>
        /// マーク矩形切出し時のシフト量の設定
        /// </summary>
        /// <param name="shift">設定値</param>
        public void CSR_SetMarkShift(int shift)
        {
            SetMarkShift(shift);
        }

        /// <summary>
        /// 白閾値の設定
        /// </summary>
        /// <param name="woTh">設定値</param>
        public void CSR_SetOrgWhiteTh(double woTh)
        {
            SetOrgWhiteTh(woTh);
        }

        /// <summary>
        /// 白閾値の設定
        /// </summary>
        /// <param name="wtTh">設定値</param>
        public void CSR_SetThinWhiteTh(double wtTh)
        {
            SetThinWhiteTh(wtTh);
        }

        /// <summary>
        /// 白面積閾値の設定
        /// </summary>
        /// <param name="soTh">設定値</param>
        public void CSR_SetOrgWhiteSizeTh(double soTh)
        {
            SetOrgWhiteSizeTh(soTh);
        }

        /// <summary>
        /// 白面積閾値の設定
        /// </summary>
        /// <param name="stTh">設定値</param>
        public void CSR_SetThinWhiteSizeTh(double stTh)
        {
            SetThinWhiteSizeTh(stTh);
        }

        /// <summary>
        /// 2値化閾値の設定
        /// </summary>
        /// <param name="bTh">設定値</param>
        public void CSR_SetBinarizeTh(double bTh)
        {
            SetBinarizeTh(bTh);
        }

        /// <summary>
        /// 枠浸食閾値の設定
        /// </summary>
        /// <param name="dfTh">設定値</param>
        public void CSR_SetDeleteFrameTh(int dfTh)
        {
            SetDeleteFrameTh(dfTh);
        }

        /// <summary>
        /// ちり除閾値の設定
        /// </summary>
        /// <param name="dmrTh">設定値</param>
        public void CSR_SetDeleteMiniRegionTh(int dmrTh)
        {
            SetDeleteMiniRegionTh(dmrTh);
        }

        /// <summary>
        /// マーク（黒丸）画素数閾値の設定
        /// </summary>
        /// <param name="dcSize">設定値</param>
        public void CSR_SetDotChainTh(int dcSize)
        {
            SetDotChainTh(dcSize);
        }

        /// <summary>
        /// マーク（文字）画素数閾値の設定
        /// </summary>
        /// <param name="ccSize">設定値</param>
        public void CSR_SetCharChainTh(int ccSize)
        {
            SetCharChainTh(ccSize);
        }

        /// <summary>
        /// Packs a Shift-JIS string into one 16-bit code per character for HandsOcrSetCustomize.
        /// Every character is assumed to encode to two bytes, which holds for the full-width
        /// strings passed in by the CSR_SetHocr methods.
        /// </summary>
        private static UInt16[] ShiftJisStrToUShort(string inputString)
        {
            // Relies on the code-page provider that CSR_OnStartup registers before any call
            // reaches this method.
            byte[] inputByteArray = System.Text.Encoding.GetEncoding("Shift-Jis").GetBytes(inputString);
            UInt16[] outputUShortArray = new UInt16[inputString.Length];
            byte[] tmpByteArray = new byte[2];

            // Each byte pair is swapped before BitConverter reads it, so on a little-endian host
            // the lead byte becomes the high byte: a pair (lead, trail) yields lead * 256 + trail.
            for (int i = 0; i < inputByteArray.Length; i = i + 2)
            {
                tmpByteArray[0] = inputByteArray[i + 1];
                tmpByteArray[1] = inputByteArray[i];
                // i / 2 maps bytes 0 and 1 to element 0, bytes 2 and 3 to element 1, and so on.
                // This keeps one element per character.
                outputUShortArray[i / 2] = BitConverter.ToUInt16(tmpByteArray, 0);
            }

            return outputUShortArray;

        }

        // データ格納領域を解放
        private void CSR_Clear()
        {
            // Every recognition and check path ends here, so the bitmap field is unusable until
            // the next trim assigns a new one.
            bitmap.Dispose();
            System.GC.Collect();
            HocrDllCaller.HandsOcrClearRecognitionResult();
        }

        //core
        private void CSR_TrimInputField(CSRBRect area)
        {
            IntPtr p = new IntPtr();
            // Passed as nSize, so the native side returns a trimSize by trimSize image. w and h
            // must stay equal to trimSize for the copy below to match.
            int trimSize = 64;
            int cnt = 3;
            int w = trimSize;
            int h = trimSize;

            // The buffer is sized for the whole input image, which is larger than the 64 by 64 by
            // 3 bytes actually copied out.
            p = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(
                            System.Runtime.InteropServices.Marshal.SizeOf(
                                typeof(System.Byte)) * width * height * cnt);
            TrimInputField(p, area, trimSize);

            bitmap = new Bitmap(w, h);
            byte[] rgbValues = new byte[width * height * cnt];

            // Only w * h * 3 bytes are read, matching the trimmed output rather than the buffer
            // size.
            System.Runtime.InteropServices.Marshal.Copy(p, rgbValues, 0, w * h * cnt);
           
            // content transmission
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    // For example, pixel (1, 2) of the 64-wide image starts at 2*64*3 + 1*3 = 387.
                    int t = y * w * cnt + x * cnt;
                    bitmap.SetPixel(x, y, Color.FromArgb(rgbValues[t + 2]
                        , rgbValues[t + 1], rgbValues[t + 0]));
                }
            }

            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(p);
        }

        /// <summary>
        /// チェック検出用に領域取得
        /// </summary>
        /// <param name="area"></param>
        private void CSR_TrimInputFieldDC(CSRBRect area)
        {
            // nSize 0 below makes the native side return the area unscaled, so the copy and the
            // loop use area.width and area.height.
            IntPtr p = new IntPtr();
            int cnt = 3;

            p = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(
                            System.Runtime.InteropServices.Marshal.SizeOf(
                                typeof(System.Byte)) * width * height * cnt);
            TrimInputField(p, area, 0);

            bitmap = new Bitmap(area.width, area.height);
            byte[] rgbValues = new byte[width * height * cnt];

            // For a 30 by 20 area, 30 * 20 * 3 = 1800 bytes are read, packed without row padding.
            System.Runtime.InteropServices.Marshal.Copy(p, rgbValues, 0, area.width * area.height * cnt);

            for (int y = 0; y < area.height; y++)
            {
                for (int x = 0; x < area.width; x++)
                {
                    int t = y * area.width * cnt + x * cnt;
                    bitmap.SetPixel(x, y, Color.FromArgb(rgbValues[t + 2]
                        , rgbValues[t + 1], rgbValues[t + 0]));
                }
            }

            if (SaveImage)
            {
                bitmap.Save(DateTimeString + "-DC.png", System.Drawing.Imaging.ImageFormat.Png);
            }
            // info.pixel owns an HGlobal block between calls. The previous block is released
            // before a new one is allocated.
            if (info.pixel != System.IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(info.pixel);
                info.pixel = System.IntPtr.Zero;
            }

            // The pixels go into separate HGlobal memory because the CoTaskMem buffer p is freed
            // at the end of this method, while DetectCheck reads info afterwards.
            info.pixel = System.Runtime.InteropServices.Marshal.AllocHGlobal(area.width * area.height * cnt);
            System.Runtime.InteropServices.Marshal.Copy(rgbValues, 0, info.pixel, area.width * area.height * cnt);
            // width, height and channel describe the buffer to the native check: tightly packed
            // rows with three bytes per pixel in B, G, R order.
            info.width = area.width;
            info.height = area.height;
            info.channel = cnt;

            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(p);
        }

        /// <summary>
        /// PrintCode認識用に領域取得
        /// </summary>
        /// <param name="area"></param>
        private void CSR_TrimInputFieldRP(CSRBRect area)
        {
            IntPtr p = new IntPtr();

            int w;
            int h;

            // pcSize is the target height of the trimmed PrintCode. The width is scaled by the
            // same factor, which keeps the area's proportions.
            int trimSize = pcSize;
            if (0 < pcSize)
            {
                // For example, pcSize 100 and an area 240 wide and 50 high give k = 2.0, so the
                // bitmap is 480 by 100. The width is truncated, not rounded.
                double k = (double)trimSize / area.height;
                w = (int)(area.width * k);
                h = trimSize;
            }
            else
            {
                // With pcSize at 0 or below, the bitmap takes the area's own size. A zero nSize
                // asks TrimInputFieldRP for the area as it is.
                w = area.width;
                h = area.height;
            }

            int cnt = 3;

            p = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(
                            System.Runtime.InteropServices.Marshal.SizeOf(
                                typeof(System.Byte)) * width * height * cnt);
            // The native result has to have exactly the w by h computed above, because the copy
            // and the pixel loop assume those dimensions.
            TrimInputFieldRP(p, area, trimSize);

            bitmap = new Bitmap(w, h);
            byte[] rgbValues = new byte[width * height * cnt];

            System.Runtime.InteropServices.Marshal.Copy(p, rgbValues, 0, w * h * cnt);

            // content transmission
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    // Same tightly packed BGR indexing as the other trims, using the computed
                    // width w.
                    int t = y * w * cnt + x * cnt;
                    bitmap.SetPixel(x, y, Color.FromArgb(rgbValues[t + 2]
                        , rgbValues[t + 1], rgbValues[t + 0]));
                }
            }

            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(p);
        }

        public void CSR_SetHocrTarget(int k)
        {
            // Chooses the OCR character set from the field index: 0 gives digits, 1 gives A to Z,
            // 2 gives only A, B and C. Any other value falls back to digits.
            switch (k)
            {
                case 0:
                    CSR_SetHocrNumeric();
                    break;
                case 1:
                    CSR_SetHocrAlphabet();
                    break;
                case 2:
                    CSR_SetHocrABC();
                    break;
                default:
                    CSR_SetHocrNumeric();
                    break;
            }
        }

        /// <summary>
        /// Pads a page with white on the right or at the bottom, so that its aspect ratio is no
        /// wider or taller than the paper ratio. The original pixels keep their positions at the
        /// top left.
        /// </summary>
        public Bitmap CSR_CorrectInputAspect(Bitmap input)
        {
            int width = input.Width;
            int height = input.Height;

            double ratio1, ratio2;
            // The orientation decides which ratio limits the page: a landscape page may be at most
            // 1.414148 times as wide as it is high. A square page counts as portrait.
            if (height < width)
            {
                ratio1 = RATIO_LONG_SHORT;
                ratio2 = RATIO_SHORT_LONG;
            }
            else
            {
                ratio1 = RATIO_SHORT_LONG;
                ratio2 = RATIO_LONG_SHORT;
            }

            double ratioInputA = (double)input.Width / (double)input.Height;
            double ratioInputB = (double)input.Height / (double)input.Width;

            if (ratio1 < ratioInputA)
            {
                // A page that is too wide has its height raised to width / ratio1, rounded. For
                // example, 2000 by 1000 has ratioInputA 2.0, so height becomes (int)(1000 * 2.0 /
                // 1.414148 + 0.5) = 1414 and the page is 2000 by 1414.
                height = (int)((double)input.Height * ratioInputA / ratio1 + 0.5);
            }
            if (ratio2 < ratioInputB)
            {
                // A page that is too tall has its width raised the same way, so a portrait 1000 by
                // 2000 page becomes 1414 by 2000. Pages already within the ratio keep their size.
                width = (int)((double)input.Width * ratioInputB / ratio2 + 0.5);
            }

            Bitmap correctionBmp = new Bitmap(width, height);
            Graphics g = Graphics.FromImage(correctionBmp);
            // An opaque white fill makes the padded strips read as blank paper.
            g.Clear(Color.FromArgb(255, 255, 255, 255));
            Rectangle inputRect = new Rectangle(0, 0, input.Width, input.Height);
            // DrawImage with a rectangle of the input's own size draws the page unscaled at the
            // origin.
            g.DrawImage(input, inputRect);
            g.Dispose();
            return correctionBmp;

        }

        /// <summary>
        /// 認識対象を数字に設定する
        /// </summary>
        private void CSR_SetHocrNumeric()
        {
            // The Shift-JIS codes of the full-width digits form the custom character list.
            UInt16[] num = ShiftJisStrToUShort("０１２３４５６７８９");

            // Every built-in class is switched off first, so only the custom list and the preset
            // select targets. HandsOcrSetTargetUpdate then applies the settings.
            HocrDllCaller.HandsOcrSetAll(false);
            HocrDllCaller.HandsOcrSetCustomize(num, num.Length);
            HocrDllCaller.HandsOcrSetPreset(HocrDllCaller.PresetType.AcceptOnlyNumeral);
            HocrDllCaller.HandsOcrSetTargetUpdate();
        }

        private void CSR_SetHocrAlphabet()
        {
            // Full-width A to Z as the custom list, with the alphabet-only preset.
            UInt16[] en = ShiftJisStrToUShort("ＡＢＣＤＥＦＧＨＩＪＫＬＭＮＯＰＱＲＳＴＵＶＷＸＹＺ");

            HocrDllCaller.HandsOcrSetAll(false);
            HocrDllCaller.HandsOcrSetCustomize(en, en.Length);
            HocrDllCaller.HandsOcrSetPreset(HocrDllCaller.PresetType.AcceptOnlyAlphabet);
            HocrDllCaller.HandsOcrSetTargetUpdate();
        }

        private void CSR_SetHocrNumeric_Alphabet()
        {
            // Digits and letters together, with the numeral-and-alphabet preset. CSR_Init uses
            // this set.
            UInt16[] list_str = ShiftJisStrToUShort("０１２３４５６７８９ＡＢＣＤＥＦＧＨＩＪＫＬＭＮＯＰＱＲＳＴＵＶＷＸＹＺ");

            HocrDllCaller.HandsOcrSetAll(false);
            HocrDllCaller.HandsOcrSetCustomize(list_str, list_str.Length);
            HocrDllCaller.HandsOcrSetPreset(HocrDllCaller.PresetType.NumeralAlphabet);
            HocrDllCaller.HandsOcrSetTargetUpdate();
        }

        private void CSR_SetHocrABC()
        {
            // Only A, B and C are listed, and this method makes no preset call.
            UInt16[] abc = ShiftJisStrToUShort("ＡＢＣ");

            HocrDllCaller.HandsOcrSetAll(false);
            HocrDllCaller.HandsOcrSetCustomize(abc, abc.Length);
            HocrDllCaller.HandsOcrSetTargetUpdate();
        }

        /// <summary>
        /// PrintCode領域の算出（用紙種類ごとの基準座標を入力画像サイズに合わせて拡縮する）
        /// </summary>
        /// <returns></returns>
        private CSRBRect GetPrintCodeArea()
        {
            CSRBRect area;
            double ratio;
            double offset;

            // The case labels map the paper format as follows: 0 is A4 portrait, 1 is A4
            // landscape, 2 is B5 portrait, 3 is B5 landscape. Any other value is treated as A4
            // portrait.
            switch (GetFormatJH())
            {
                // サイズが変わっても相対値は変わらないので、あらかじめ大きさを固定して計算しておく
                case 0:     // A4縦
                    // The offset is zero, so the rectangle is the reference one scaled, with no
                    // margin added.
                    offset = PCODE_AREA_OFFSET;
                    // The scale is the short side divided by 1654. For example, inSize 827 by 1170
                    // gives 0.5, so the area becomes x 53, y 27, width 119, height 17, each value
                    // truncated.
                    ratio = ((inSize.Width < inSize.Height) ? inSize.Width : inSize.Height) / A4_SHORT_PX;
                    area.x = (int)((PCODE_A4_VERT.x - offset) * ratio);
                    area.y = (int)((PCODE_A4_VERT.y - offset) * ratio);
                    area.width = (int)((PCODE_A4_VERT.width + offset * 2.0) * ratio);
                    area.height = (int)((PCODE_A4_VERT.height + offset * 2.0) * ratio);
                    break;
                case 2:     // B5縦
                    offset = PCODE_AREA_OFFSET;
                    // B5 portrait scales by the short side divided by 1433.
                    ratio = ((inSize.Width < inSize.Height) ? inSize.Width : inSize.Height) / B5_SHORT_PX;
                    area.x = (int)((PCODE_B5_VERT.x - offset) * ratio);
                    area.y = (int)((PCODE_B5_VERT.y - offset) * ratio);
                    area.width = (int)((PCODE_B5_VERT.width + offset * 2.0) * ratio);
                    area.height = (int)((PCODE_B5_VERT.height + offset * 2.0) * ratio);
                    break;
                case 1:     // A4横
                    offset = PCODE_AREA_OFFSET;
                    // Landscape forms scale by the long side instead, here divided by 2339.
                    ratio = ((inSize.Width > inSize.Height) ? inSize.Width : inSize.Height) / A4_LONG_PX;
                    area.x = (int)((PCODE_A4_HORZ.x - offset) * ratio);
                    area.y = (int)((PCODE_A4_HORZ.y - offset) * ratio);
                    area.width = (int)((PCODE_A4_HORZ.width + offset * 2.0) * ratio);
                    area.height = (int)((PCODE_A4_HORZ.height + offset * 2.0) * ratio);
                    break;
                case 3:     // B5横
                    offset = PCODE_AREA_OFFSET;
                    // B5 landscape scales by the long side divided by 2024.
                    ratio = ((inSize.Width > inSize.Height) ? inSize.Width : inSize.Height) / B5_LONG_PX;
                    area.x = (int)((PCODE_B5_HORZ.x - offset) * ratio);
                    area.y = (int)((PCODE_B5_HORZ.y - offset) * ratio);
                    area.width = (int)((PCODE_B5_HORZ.width + offset * 2.0) * ratio);
                    area.height = (int)((PCODE_B5_HORZ.height + offset * 2.0) * ratio);
                    break;
                default:
                    offset = PCODE_AREA_OFFSET;
                    ratio = ((inSize.Width < inSize.Height) ? inSize.Width : inSize.Height) / A4_SHORT_PX;
                    area.x = (int)((PCODE_A4_VERT.x - offset) * ratio);
                    area.y = (int)((PCODE_A4_VERT.y - offset) * ratio);
                    area.width = (int)((PCODE_A4_VERT.width + offset * 2.0) * ratio);
                    area.height = (int)((PCODE_A4_VERT.height + offset * 2.0) * ratio);
                    break;
            }

            return area;
        }

        /// <summary>
        /// パラメータファイルからアルゴリズムの設定値を読み込む
        /// </summary>
        private void InputParam()
        {
            // One 256-character buffer is reused for every key.
            StringBuilder retValue = new StringBuilder(256);

            // The ini path is built from the application base directory plus the relative path in
            // Constants, which points to a Param folder beside the application folder.
            string filePath = AppDomain.CurrentDomain.BaseDirectory + Constants.paramFileNmae;

            // 入力項目座標調整変数の入力
            GetPrivateProfileString(@"Algorithm", @"tRateJH", "ありません", retValue, Convert.ToUInt32(retValue.Capacity), filePath);
            // A missing key yields the default text, which double.Parse and int.Parse reject with
            // a FormatException, so every key must be present. Parsing follows the current
            // culture.
            CSR_SetMarkTrimmingRateJH(double.Parse(retValue.ToString()));
            GetPrivateProfileString(@"Algorithm", @"mShift", "ありません", retValue, Convert.ToUInt32(retValue.Capacity), filePath);
            CSR_SetMarkShift(int.Parse(retValue.ToString()));

            // 閾値変数の入力
            GetPrivateProfileString(@"Algorithm", @"woTh", "ありません", retValue, Convert.ToUInt32(retValue.Capacity), filePath);
            CSR_SetOrgWhiteTh(double.Parse(retValue.ToString()));
            GetPrivateProfileString(@"Algorithm", @"wtTh", "ありません", retValue, Convert.ToUInt32(retValue.Capacity), filePath);
            CSR_SetThinWhiteTh(double.Parse(retValue.ToString()));
            GetPrivateProfileString(@"Algorithm", @"soTh", "ありません", retValue, Convert.ToUInt32(retValue.Capacity), filePath);
            CSR_SetOrgWhiteSizeTh(double.Parse(retValue.ToString()));
            GetPrivateProfileString(@"Algorithm", @"stTh", "ありません", retValue, Convert.ToUInt32(retValue.Capacity), filePath);
            CSR_SetThinWhiteSizeTh(double.Parse(retValue.ToString()));
            GetPrivateProfileString(@"Algorithm", @"bTh", "ありません", retValue, Convert.ToUInt32(retValue.Capacity), filePath);
            CSR_SetBinarizeTh(double.Parse(retValue.ToString()));
            GetPrivateProfileString(@"Algorithm", @"dfTh", "ありません", retValue, Convert.ToUInt32(retValue.Capacity), filePath);
            CSR_SetDeleteFrameTh(int.Parse(retValue.ToString()));
            GetPrivateProfileString(@"Algorithm", @"dmrTh", "ありません", retValue, Convert.ToUInt32(retValue.Capacity), filePath);
            CSR_SetDeleteMiniRegionTh(int.Parse(retValue.ToString()));
            GetPrivateProfileString(@"Algorithm", @"dcSize", "ありません", retValue, Convert.ToUInt32(retValue.Capacity), filePath);
            CSR_SetDotChainTh(int.Parse(retValue.ToString()));
            GetPrivateProfileString(@"Algorithm", @"ccSize", "ありません", retValue, Convert.ToUInt32(retValue.Capacity), filePath);
            CSR_SetCharChainTh(int.Parse(retValue.ToString()));
            GetPrivateProfileString(@"Algorithm", @"pcSize", "ありません", retValue, Convert.ToUInt32(retValue.Capacity), filePath);
            // pcSize is kept in this class rather than sent to the native library.
            // CSR_TrimInputFieldRP uses it.
            pcSize = int.Parse(retValue.ToString());

        }

        public void CSR_DebugSaveImage(bool flag)
        {
            // Replaces the value set by the /debug_image switch at any time.
            SaveImage = flag;
        }

        /// <summary>
        /// 現在時刻（年月日 - 時分秒ミリ秒）
        /// </summary>
        private string DateTimeString
        {
            // A timestamp with millisecond precision, used as the prefix of debug image file
            // names.
            get { return System.DateTime.Now.ToString("yyyyMMdd-HHmmss.fff"); }
        }

        /// <summary>
        /// Reference PrintCode rectangle in pixels of a portrait A4 page whose short side is 1654.
        /// GetPrintCodeArea scales it to the current size.
        /// </summary>
        private static CSRBRect PCODE_A4_VERT = new CSRBRect
        {
            x = 106,
            y = 55,
            width = 238,
            height = 35
        };

        /// <summary>
        /// Reference rectangle for landscape A4, in pixels of a page whose long side is 2339.
        /// </summary>
        private static CSRBRect PCODE_A4_HORZ = new CSRBRect
        {
            x = 2012,
            y = 1553,
            width = 240,
            height = 58
        };

        /// <summary>
        /// Reference rectangle for portrait B5, in pixels of a page whose short side is 1433.
        /// </summary>
        private static CSRBRect PCODE_B5_VERT = new CSRBRect
        {
            x = 106,
            y = 55,
            width = 238,
            height = 36
        };

        /// <summary>
        /// Reference rectangle for landscape B5, in pixels of a page whose long side is 2024.
        /// </summary>
        private static CSRBRect PCODE_B5_HORZ = new CSRBRect
        {
            x = 1697,
            y = 1330,
            width = 240,
            height = 58
        };

        /// <summary>
        /// 定数定義
        /// </summary>
        private static class Constants
        {
            /// <summary>
            /// InputParam reads this path relative to AppDomain.CurrentDomain.BaseDirectory.
            /// </summary>
            public const string paramFileNmae = @"../Param/param.ini";
            public const string dllName = @"CushyScoreReadingDLL.dll";
            public const string dllOcrName = @"HandsOcrEngine.dll";
            public const string mInput = @"入力します";
            public const string mInputTitle = @"入力";
            public const string mRun = @"実行します";
            public const string mRunTitle = @"実行";
            public const string mEnd = @"終了しますか？";
            public const string mEndTitle = @"終了確認";
            public const string mError01 = @"画像ファイルを入力して下さい";
            public const string mErrorNum01 = @"エラー01";
            public const string dInputTitle = "入力ディレクトリを選択して下さい";
            public const string dInputFilter = "画像ファイル |*.jpg| 画像ファイル |*.jpeg| 画像ファイル |*.jpe";
            public const string dOutputTitle = "出力ファイルを設定して下さい";
            public const string dOutputFilter = "csvファイル |*.csv";
            public const string dInputExt = @"*.jpg";
            public const int maxNum = 15;
        }
    }
}
