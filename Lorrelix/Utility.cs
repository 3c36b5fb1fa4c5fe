/*
 * Collects static helpers used across screens: fixed lookups for subject names and teaching
 * material types, path and image conversions, class lists from the database, DataGrid cursor
 * moves, a message pump, score-rate arithmetic, and export of what is on screen. Printing renders
 * a WPF visual to a RenderTargetBitmap, copies its pixels into a System.Drawing Bitmap and scales
 * that onto the page. Copying flattens a header panel's Border, StackPanel and TextBlock tree into
 * columns, aligns them on the right with the DataGrid rows, and puts tab-separated text on the
 * clipboard.
 */
using Lorrelix.Dialog;
using Lorrelix.DBIO;
using SQliteDatabase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using static System.Net.Mime.MediaTypeNames;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using Image = System.Drawing.Image;

namespace Lorrelix
{
	public class Utility
    {
        /// <summary>
        /// GetTeachingMaterialType maps exactly these three strings to 1, 2 and 3.
        /// </summary>
        public const string CST_GAKUSYUU = "学習の達成";
        public const string CST_WPRINT_1 = "Wプリント(確認プリントなし)";
        public const string CST_WPRINT_2 = "Wプリント(確認プリントあり)";

        /// <summary>
        /// Indexed by subject number minus one, so subject 1 is the first entry.
        /// </summary>
        private static readonly string[] _subject = { "国語", "社会", "数学", "理科", "英語" };

        /// <summary>
        /// 今年度を取得するメンバ変数
        /// </summary>
        private static int _cuurentYear = 2023;
        /// <summary>
        /// 外部から今年度を設定するメソッド
        /// </summary>
        /// <param name="year">絶対年度の値</param>
        public static void SetCurrentYear(int year)
        {
            _cuurentYear = year;
        }

        /// <summary>
        /// 指定したディレクトリパスの末尾に\(￥)がなければ追加して返します。
        /// </summary>
        /// <param name="dirPath">指定ディレクトリパス</param>
        /// <returns>ファイルパスの末尾に\(￥)が追加されたディレクトリパス</returns>
        public static string AddDirectorySeparatorChar(string dirPath)
        {
            // A path ending in either slash counts as already terminated; otherwise the platform
            // separator is appended, so C:\data becomes C:\data\.
            if (dirPath.EndsWith("\\") == false && dirPath.EndsWith("/") == false)
            {
                dirPath += System.IO.Path.DirectorySeparatorChar;
            }

            return dirPath;
        }

        /// <summary>
        /// 教科番号から教科名を取得します。
        /// </summary>
        /// <param name="subject">教科の番号</param>
        /// <returns>教科名</returns>
        public static string GetSubjectString(int subject)
        {
            // Numbers outside 1 to 5 give an empty string instead of an index error; for example,
            // 3 returns 数学 and 6 returns an empty string.
            if(subject < 1 || subject > 5)
            {
                return string.Empty;
            }

            return _subject[subject - 1];
        }


        /// <summary>
        /// 教材種別、列挙クラスを文字列から取得します。
        /// </summary>
        /// <param name="material">教材種類を示す文字列</param>
        /// <returns>教材種別</returns>
        public static int GetTeachingMaterialType(string material)
        {
            // The comparisons are exact and case sensitive; any other text, including null, gives
            // 0.
            if(material == CST_GAKUSYUU)
            {
                return 1;
            }
            else if(material == CST_WPRINT_1)
            {
                return 2;
            }
            else if(material == CST_WPRINT_2)
            {
                return 3;
            }

            return 0;
        }
        /// <summary>
        /// JPEGファイルをビットマップ形式へ変換し、
        ///  BMPファイルとして保存します。
        /// </summary>
        /// <param name="flName">JPEGファイル名(フルパス)</param>
        /// <param name="saveFlg">ビットマップへの変換の保存指定(true: 保存する, false: 保存しない)</param>
        /// <param name="saveDir">ビットマップフォーマットで保存する場所のフォルダを指定する</param>
        /// <returns>
        /// 成功時: Image形式の画像,
        /// 失敗時: null
        /// </returns>
        public static Image ConvertJpegToBitmap(string flName, bool saveFlg = false, string saveDir = null)
        {
            Image img = null;

            try
            {
                FileStream fs = null;
                byte[] b = null;
                // The whole file is read into a byte array first, so the file is closed before
                // decoding starts.
                using (fs = new System.IO.FileStream(flName, System.IO.FileMode.Open,
                                                               System.IO.FileAccess.Read))
                {
                    //byte配列をFileStreamの長さで作る
                    b = new byte[fs.Length];
                    //FileStreamからbyte配列に読み込む
                    fs.Read(b, 0, (int)fs.Length);
                }

                MemoryStream ms = null;
                using (ms = new System.IO.MemoryStream(b))
                {
                    //MemoryStreamから画像オブジェクトを作る
                    using (Image src = new System.Drawing.Bitmap(ms))
                    {
                        // GDI+ needs the stream of a stream-based Bitmap to stay open. The pixels
                        // are therefore copied into a new Bitmap, which stays valid after src and
                        // the MemoryStream are disposed.
                        img = new System.Drawing.Bitmap(src);
                    }
                    // Saving needs both the flag and a folder. The file keeps the JPEG's base
                    // name, so C:\in\a.jpg saved to C:\out becomes C:\out\a.bmp.
                    if (saveFlg == true && saveDir != null)
                    {
                        //ビットマップ形式で保存する
                        string name = System.IO.Path.GetFileNameWithoutExtension(flName);
                        string savePath = AddDirectorySeparatorChar(saveDir) + name + ".bmp";
                        img.Save(savePath, ImageFormat.Bmp);
                    }
                    // MemoryStreamのクローズ
                }
                // The caller owns the returned Image; any exception along the way makes the method
                // return null instead.
                return img;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// ファイルをBitmapイメージに変換して取得
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <returns>Bitmapイメージ</returns>
        public static BitmapImage GetBitmapImage(string fileName)
        {
            var image = new BitmapImage();
            var uri = "file://" + fileName;

            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = new Uri(uri);
            image.EndInit();

            return image;
        }

        /// <summary>
        /// 学年に紐づくクラスを取得します。
        /// </summary>
        /// <param name="grade">学年</param>
        /// <returns>学年なクラスリスト</returns>
        public static List<string> GetCLassName(int grade)
        {
            List<string> classList = DBOperation.GetAllClassName(grade);

            // A null result from the database gives a new empty list; a non-empty result is
            // returned as it is.
            if (classList == null)
            {
                return new List<string>();  //空のリストを返却
            }

            // クラスの全情報が取得できた場合は該当クラスを取得
            if (classList.Count != 0)
            {
                return classList;
            }

            // With no named classes, numbered classes are generated from the first setting row's
            // Max; for example, Max 3 gives "1", "2", "3". No setting rows gives an empty list.
            List<ClassSettingInfo> settingInfo = DBOperation.GetClassSettingInfo(grade);

            classList.Clear();
            if (settingInfo.Count <= 0)
            {
                return classList;
            }

            for (int i = 0; i < settingInfo[0].Max; ++i)
            {
                string num = (i + 1).ToString();
                classList.Add(num);
            }

            return classList;
        }

        public override string ToString()
        {
            return base.ToString();
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// DataGridのカレントセルを指定した位置へ移動します。
        /// </summary>
        /// <param name="dgvTarget">対象のDataGrid</param>
        /// <param name="row">行番号</param>
        /// <param name="column">列番号</param>
        /// <param name="isBeginEdit">移動後に編集を開始する場合は true</param>
        /// <returns>移動に失敗した場合は false</returns>
        public static bool MoveDataGridCurrentCell(DataGrid dgvTarget, int row, int column, bool isBeginEdit = true)
        {
            // An out-of-range row or column returns false before focus or selection are touched.
            if (row < 0 || dgvTarget.Items.Count <= row || column < 0 || dgvTarget.Columns.Count <= column)
            {
                return false;
            }

            DataGridCellInfo cellInfo = new DataGridCellInfo(dgvTarget.Items[row], dgvTarget.Columns[column]);
            // Focus and SelectedIndex are set before CurrentCell, so the grid is focused and its
            // row selected when the current cell moves.
            dgvTarget.Focus();
            dgvTarget.SelectedIndex = row;

            try
            {
                dgvTarget.CurrentCell = cellInfo;
            }
            catch (ArgumentNullException ex)
            {
                // An ArgumentNullException from setting CurrentCell is logged and reported as
                // false; other exceptions propagate to the caller.
                Log.Error(ex);
                return false;
            }

            if (isBeginEdit == true)
            {
                dgvTarget.BeginEdit();
            }

            return true;
        }

        /// <summary>
        /// 待機中のメッセージを処理します。
        /// </summary>
        public static void DoEvents()
        {
            // Pushes a nested dispatcher frame that keeps processing messages until ExitFrames
            // runs. That callback is queued at Background priority, so the frame ends only after
            // messages already waiting at higher priority, such as rendering and input, have been
            // handled.
            DispatcherFrame frame = new DispatcherFrame();
            var callback = new DispatcherOperationCallback(ExitFrames);
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, callback, frame);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// 得点率を計算します。
        /// </summary>
        /// <param name="score">得点</param>
        /// <param name="fullScore">満点</param>
        /// <returns>得点率(%)、計算できない場合は -1</returns>
        public static double CalculateScoreRate(string score, string fullScore)
        {
            double full;
            // The result is -1 when either string fails to parse, the full score is zero or less,
            // or the score is negative; for example, "45" of "60" gives 75.
            if (double.TryParse(fullScore, out full) == false)
            {
                return -1d;
            }

            double value;
            if (double.TryParse(score, out value) == false)
            {
                return -1d;
            }

            if (full <= 0d || value < 0d)
            {
                return -1d;
            }

            return value / full * 100d;
        }

        /// <summary>
        /// 得点率を計算します。
        /// </summary>
        /// <param name="score">得点</param>
        /// <param name="fullScore">満点</param>
        /// <returns>得点率(%)、計算できない場合は -1</returns>
        public static double CalculateScoreRate(int score, int fullScore)
        {
            // Both values are cast to double before dividing, since integer 45 / 60 would give 0.
            if (score < 0 || fullScore <= 0)
            {
                return -1d;
            }

            return (double)score / (double)fullScore * 100d;
        }

        /// <summary>
        /// 得点率を計算します。
        /// </summary>
        /// <param name="score">得点</param>
        /// <param name="fullScore">満点</param>
        /// <returns>得点率(%)、計算できない場合は -1</returns>
        public static double CalculateScoreRate(string score, int fullScore)
        {
            // A full score of zero or less is rejected before the score is parsed; for example,
            // "30" of 40 gives 75.
            if (fullScore <= 0)
            {
                return -1d;
            }

            double value;
            if (double.TryParse(score, out value) == false)
            {
                return -1d;
            }

            return value / fullScore * 100d;
        }

        /// <summary>
        /// 得点率を計算します。
        /// </summary>
        /// <param name="score">得点</param>
        /// <param name="fullScore">満点</param>
        /// <returns>得点率(%)、計算できない場合は -1</returns>
        public static double CalculateScoreRate(int score, string fullScore)
        {
            // A negative score is rejected before parsing. The int score is promoted to double in
            // the division, so 18 of "24" gives 75.
            if (score < 0)
            {
                return -1d;
            }

            double full;
            if (double.TryParse(fullScore, out full) == false)
            {
                return -1d;
            }

            if (full <= 0d)
            {
                return -1d;
            }

            return score / full * 100d;
        }

        /// <summary>
        /// 要素の表示範囲を画像にします。
        /// </summary>
        /// <param name="targetElement">画像にする要素</param>
        /// <returns>96dpi の画像</returns>
        public static RenderTargetBitmap RenderElement(System.Windows.Media.Visual targetElement)
        {
            //取得対象のサイズを取得
            var area = System.Windows.Media.VisualTreeHelper.GetDescendantBounds(targetElement);

            //ビットマップを作成
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)area.Width, (int)area.Height, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);

            // The element is painted through a VisualBrush into a separate DrawingVisual at its
            // descendant bounds. The bitmap size is those bounds truncated to whole pixels at 96
            // dpi.
            var dv = new System.Windows.Media.DrawingVisual();
            using (var ctx = dv.RenderOpen())
            {
                var vb = new System.Windows.Media.VisualBrush(targetElement);
                ctx.DrawRectangle(vb, null, area);
            }
            bmp.Render(dv);
            return bmp;
        }

        /// <summary>
        /// WPF の画像を印刷用の Bitmap に写します。
        /// </summary>
        /// <param name="elementImage">32ビットの WPF の画像</param>
        /// <returns>同じ大きさの Bitmap</returns>
        public static Bitmap ToBitmap(BitmapSource elementImage)
        {
            // Pixel rows are copied straight into the locked bitmap memory, using the Bitmap's own
            // stride and a buffer of height times stride; Int32Rect.Empty copies the whole source.
            // UnlockBits must run before the Bitmap is used.
            Bitmap bmp = new Bitmap(elementImage.PixelWidth, elementImage.PixelHeight, PixelFormat.Format32bppArgb);
            BitmapData data = bmp.LockBits(new Rectangle(System.Drawing.Point.Empty, bmp.Size), ImageLockMode.WriteOnly, bmp.PixelFormat);
            elementImage.CopyPixels(Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
            bmp.UnlockBits(data);
            return bmp;
        }

        /// <summary>
        /// 画像を印刷可能範囲に縦横比を保って合わせ、中央に描きます。
        /// </summary>
        /// <param name="e">印刷するページ</param>
        /// <param name="bmp">描く画像</param>
        public static void DrawImageToFit(System.Drawing.Printing.PrintPageEventArgs e, Bitmap bmp)
        {
            // For example, a 2400x1800 bitmap on an 800x1100 area gives a factor of 1/3 and a top
            // offset of 250.
            double rasioFactor = Math.Min((int)e.PageSettings.PrintableArea.Width / (double)bmp.Width, (int)e.PageSettings.PrintableArea.Height / (double)bmp.Height);
            // High-quality bicubic sampling applies to the scaled DrawImage call below.
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            // The side that limits the factor fills the printable area, so its offset is about 0,
            // and the other side's leftover space is split in two.
            int left = (int)((e.PageSettings.PrintableArea.Width - bmp.Width * rasioFactor) / 2);
            int top = (int)((e.PageSettings.PrintableArea.Height - bmp.Height * rasioFactor) / 2);
            e.Graphics.DrawImage(bmp, left, top, (int)(bmp.Width * rasioFactor), (int)(bmp.Height * rasioFactor));
        }

        /// <summary>
        /// 表示中の要素を１ページに印刷します。
        /// </summary>
        /// <param name="targetElement">印刷する要素（表示中の表やグラフ）</param>
        public static void PrintElement(FrameworkElement targetElement)
        {
            try
            {
                // Print runs the PrintPage handler before returning, so the bitmap is still alive
                // when DrawImageToFit uses it and is disposed only afterwards.
                using (Bitmap bmp = ToBitmap(RenderElement(targetElement)))
                {
                    var pd = new System.Drawing.Printing.PrintDocument();
                    pd.PrintPage += (sender, e) => DrawImageToFit(e, bmp);
                    // Margins are given in hundredths of an inch.
                    pd.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins(10, 10, 10, 10);
                    System.Windows.Forms.PrintDialog pdlg = new System.Windows.Forms.PrintDialog();
                    pdlg.Document = pd;
                    // Printing happens only when the print dialog returns OK; cancelling ends the
                    // method with nothing printed.
                    if (pdlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) pd.Print();
                }
            }
            catch (Exception ex)
            {
                // Any failure in rendering, in the dialog or in printing is logged and shown to
                // the user as one generic message.
                Log.Error(ex);
                Lorrelix.Dialog.Message.Show("印刷に失敗しました。", Lorrelix.Dialog.MessageType.Information);
            }
        }

        /// <summary>
        /// 表をタブ区切りのテキストでクリップボードにコピーします。Excel に貼り付けると同じセルになります。
        /// </summary>
        /// <param name="rows">見出しの行から順に、１行ずつのセルの値</param>
        public static void CopyTable(IEnumerable<IEnumerable<object>> rows)
        {
            // Each row becomes one line of tab-joined values; for example, rows {"A", 1} and {"B",
            // 2} give A, tab, 1 and B, tab, 2 on separate lines. string.Join writes null cells as
            // empty text.
            StringWriter writer = new StringWriter();
            foreach (var row in rows)
            {
                writer.WriteLine(string.Join("\t", row));
            }
            System.Windows.Clipboard.SetDataObject(writer.ToString());
            Lorrelix.Dialog.Message.Show("クリップボードにコピーしました。", Lorrelix.Dialog.MessageType.Information);
        }

        /// <summary>
        /// 見出しパネルと表を、表に見えている列のとおりにクリップボードにコピーします。
        /// 見出しと列の少ない表は、列の一番多い表に右端をそろえます。
        /// </summary>
        /// <param name="header">見出しパネル</param>
        /// <param name="grids">上から順の表（DataTable を表示している）</param>
        public static void CopyTable(Panel header, params DataGrid[] grids)
        {
            // width is the column count of the widest grid; narrower grids and the header are
            // padded on the left so every right edge lines up.
            int width = grids.Max(g => g.Columns.Count);
            var rows = new List<IEnumerable<object>>();

            // 見出しは列ごとに下の段をそろえる（題名はその列のまとまりの先頭の列に入る）
            List<List<string>> columns = HeaderColumns(header);
            int height = columns.Select(c => c.Count).DefaultIfEmpty(0).Max();
            // lead pads the header by the difference between the widest and the narrowest grid.
            int lead = width - grids.Min(g => g.Columns.Count);
            for (int r = 0; r < height; r++)
            {
                // line counts back from the bottom, so short header columns sit on the lowest
                // rows. With height 2, a one-entry column is empty on row 0 and holds its text on
                // row 1.
                int line = r - height;
                rows.Add(Enumerable.Repeat(string.Empty, lead)
                    .Concat(columns.Select(c => line + c.Count >= 0 ? c[line + c.Count] : string.Empty)).ToArray());
            }

            foreach (DataGrid grid in grids)
            {
                // OfType skips items that are not DataRowView, such as the new-item placeholder.
                // Each value is read by the binding path of a bound column, so other column types
                // contribute no cell.
                foreach (System.Data.DataRowView row in grid.Items.OfType<System.Data.DataRowView>())
                {
                    rows.Add(Enumerable.Repeat<object>(string.Empty, width - grid.Columns.Count)
                        .Concat(grid.Columns.OfType<DataGridBoundColumn>().Select(c => row[((System.Windows.Data.Binding)c.Binding).Path.Path])).ToArray());
                }
            }

            CopyTable(rows);
        }

        /// <summary>
        /// 見出しの文字を列ごとに上から取得します。縦の StackPanel は段を積み、横の StackPanel は列を並べます。
        /// </summary>
        private static List<List<string>> HeaderColumns(object element)
        {
            var columns = new List<List<string>>();
            // A Border unwraps to its child; any element type not handled below yields no columns.
            if (element is Border border)
            {
                return HeaderColumns(border.Child);
            }
            // A TextBlock becomes a single column with one entry.
            if (element is TextBlock text)
            {
                // 縦書き表示のための改行は取り除く
                columns.Add(new List<string> { text.Text.Replace("\r", string.Empty).Replace("\n", string.Empty) });
            }
            if (element is StackPanel panel)
            {
                foreach (var child in panel.Children)
                {
                    List<List<string>> sub = HeaderColumns(child);
                    // A horizontal panel places its children's columns side by side; a vertical
                    // one stacks them, appending child column i below existing column i. For
                    // example, a vertical panel holding Title over a horizontal panel of A and B
                    // gives columns [Title, A] and [B].
                    if (panel.Orientation == Orientation.Horizontal)
                    {
                        columns.AddRange(sub);
                        continue;
                    }
                    for (int i = 0; i < sub.Count; i++)
                    {
                        if (i == columns.Count) columns.Add(new List<string>());
                        columns[i].AddRange(sub[i]);
                    }
                }
            }
            return columns;
        }

        /// <summary>
        /// Stopping the frame lets Dispatcher.PushFrame in DoEvents return.
        /// </summary>
        private static object ExitFrames(object obj)
        {
            ((DispatcherFrame)obj).Continue = false;
            return null;
        }
    }
}
