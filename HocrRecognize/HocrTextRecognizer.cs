/*
 * Runs an OCR engine, reached through HocrDllCaller, over whole images or over regions described
 * by HocrTarget. Each region is cut out of a 32bpp copy of the caller's bitmap as a rectangle,
 * ellipse or polygon. The crop is written to a temporary PNG named after the process id, and the
 * engine reads that path and writes text into a StringBuilder buffer of HocrDllCaller.MAX_LEN. The
 * Segment methods follow the same route but read back a preview image from a second temporary
 * file. InitRecognizer starts the engine, and DestroyRecognizer closes it and deletes the ".tmp_"
 * files in the working directory.
 */
using System;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace HocrRecognize
{
    public class HocrTextRecognizer
    {
        #region Public fields & attributes

        /// <summary>
        /// Extension for the temporary files passed to the engine and for the segmentation preview
        /// file read back from it.
        /// </summary>
        public const string SAVE_IMG_EXT = ".png";
        /// <summary>
        /// Used only by the public list overloads of Recognize and Segment. When true, each handled
        /// ellipse or polygon region is painted white on the working copy after it is cropped.
        /// </summary>
        public static bool ERASE_RECOGNIZED_REGION = false;

        #endregion

        #region Recognition

        /// <summary>
        /// Reads one region of the working image, which the public overloads have already cloned.
        /// The engine's preset or custom settings are applied first, so each region is read with
        /// its own settings. The region is then cropped and sent to the recognizer chosen by
        /// RecogType. Returns null when a custom region has no settings or when RecogType matches
        /// none of the three cases.
        /// </summary>
        private static string Recognize(Bitmap image, HocrTarget region, bool erase)
        {
            if (region.TargetPreset != HocrDllCaller.PresetType.Type_Customize)
            {
                HocrDllCaller.HandsOcrSetPreset(region.TargetPreset);
            }
            else
            {
                // An empty CustomizeSettings sequence ends the call before any cropping or engine
                // call, and the list overload then adds an empty line for this region.
                if (!region.CustomizeSettings.Any(p => true))
                {
                    return null;
                }
                // A null CustomizeCodes is sent as a length of 0.
                HocrDllCaller.HandsOcrSetAllWithCustomize(
                  region.CustomizeSettings,
                  region.CustomizeCodes,
                  region.CustomizeCodes != null ? region.CustomizeCodes.Length : 0);
            }

            Bitmap regionImage = image;
            string strRes = null;

            // For a rectangle, the image is cropped to RectBounding before it is sent to the
            // engine.
            if (region.ShapeType == HocrTarget.ShapeCategory.SC_Rectangle)
            {
                regionImage = image.Clone(region.RectBounding, image.PixelFormat);
            }
            else if (region.ShapeType == HocrTarget.ShapeCategory.SC_Ellipse)
            {
                // The ellipse case copies the whole bounding rectangle into a 32bpp ARGB bitmap.
                // No elliptical mask is applied.
                regionImage = new Bitmap(region.RectBounding.Width, region.RectBounding.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                Bitmap temp = image.Clone(region.RectBounding, image.PixelFormat);
                Graphics.FromImage(regionImage).DrawImage(temp, 0, 0);
                temp.Dispose();
                // Erasing whites out the bounding rectangle on the working image, so a later
                // region in the list that overlaps it finds white there. The rectangle case has no
                // erase step.
                if (erase)
                {
                    Graphics.FromImage(image).FillRectangle(Brushes.White, region.RectBounding);
                }
            }
            else if (region.ShapeType == HocrTarget.ShapeCategory.SC_Polygon)
            {
                // Pixels inside the polygon are copied onto a white canvas, and everything outside
                // it stays white.
                regionImage = new Bitmap(region.RectBounding.Width, region.RectBounding.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                Bitmap temp = image.Clone(region.RectBounding, image.PixelFormat);
                TextureBrush tBrush = new TextureBrush(temp);
                Graphics canvas = Graphics.FromImage(regionImage);
                canvas.Clear(Color.White);
                List<Point> boundingList = new List<Point>();
                foreach (Point p in region.BoundingPoints)
                {
                    // Polygon points are shifted into crop coordinates. With RectBounding at left
                    // 100 and top 50, the point (130,70) becomes (30,20), which lines up with the
                    // texture brush drawn from the crop's origin.
                    boundingList.Add(new Point(p.X - region.RectBounding.Left, p.Y - region.RectBounding.Top));
                }
                canvas.FillPolygon(tBrush, boundingList.ToArray());
                if (erase)
                {
                    Graphics.FromImage(image).FillPolygon(Brushes.White, region.BoundingPoints.ToArray());
                }
                tBrush.Dispose();
                temp.Dispose();
            }

            if (region.RecogType == HocrTarget.RecognitionType.RT_Free)
            {
                strRes = HandsFreeRecognize(regionImage);
            }
            else if (region.RecogType == HocrTarget.RecognitionType.RT_Line)
            {
                strRes = HandsRecognize(regionImage);
            }
            else if (region.RecogType == HocrTarget.RecognitionType.RT_Char)
            {
                strRes = HandsCharRecognize(regionImage);
            }

            // Only crops made here are disposed; for an unhandled shape regionImage is the same
            // object as the input.
            if (regionImage != image)
            {
                regionImage.Dispose();
            }
            return strRes;
        }

        /// <summary>
        /// Regions are handled top to bottom, then left to right. Tops of 40 and 10 put the region
        /// at 10 first, and equal tops are ordered by Left. Each result is followed by a newline,
        /// and a null result adds only the newline. An empty list gives "".
        /// </summary>
        private static string Recognize(Bitmap image, List<HocrTarget> lRegions, bool erase)
        {
            string strRes = "";
            foreach (HocrTarget region in lRegions.OrderBy(a => a.RectBounding.Top).ThenBy(a => a.RectBounding.Left).ToList())
            {
                strRes += Recognize(image, region, erase) + Environment.NewLine;
            }
            return strRes;
        }

        /// <summary>
        /// Clones the input into 32bpp ARGB so cropping and painting never touch the caller's
        /// bitmap. Erasing is always off for a single region.
        /// </summary>
        public static string Recognize(Bitmap image, HocrTarget region)
        {
            return Recognize(image.Clone(new Rectangle(Point.Empty, image.Size), System.Drawing.Imaging.PixelFormat.Format32bppArgb), region, false);
        }

        public static string Recognize(Bitmap image, List<HocrTarget> lRegions)
        {
            // The clone is shared by every region in the list, so with erasing on, earlier regions
            // are whited out before later ones are cropped.
            return Recognize(image.Clone(new Rectangle(Point.Empty, image.Size), System.Drawing.Imaging.PixelFormat.Format32bppArgb), lRegions, ERASE_RECOGNIZED_REGION);
        }

        /// <summary>
        /// Line recognition of an image file. A missing file gives "" without calling the engine.
        /// </summary>
        public static string HandsRecognize(string path)
        {
            if (!File.Exists(path))
            {
                return "";
            }
            // The builder's capacity is the output buffer the engine fills.
            StringBuilder sb = new StringBuilder(HocrDllCaller.MAX_LEN);
            HocrDllCaller.HandsOcrRecognize(path, sb);
            return sb.ToString();
        }

        /// <summary>
        /// Saves the bitmap as .tmp_recog_&lt;pid&gt;.png, recognizes it and deletes the file. The
        /// name depends only on the process id, so each such call in one process overwrites the
        /// same file.
        /// </summary>
        public static string HandsRecognize(Bitmap image)
        {
            string fileName = GetRecognizeFileNameWithoutExt() + SAVE_IMG_EXT;
            WriteImage(image, fileName);
            string ret = HandsRecognize(fileName);
            File.Delete(fileName);
            return ret;
        }

        /// <summary>
        /// Single-character recognition of a file. A missing file gives "".
        /// </summary>
        public static string HandsCharRecognize(string path)
        {
            if (!File.Exists(path))
            {
                return "";
            }
            StringBuilder sb = new StringBuilder(HocrDllCaller.MAX_LEN);
            HocrDllCaller.HandsOcrCharRecognize(path, sb);
            return sb.ToString();
        }

        public static string HandsCharRecognize(Bitmap image)
        {
            string fileName = GetRecognizeFileNameWithoutExt() + SAVE_IMG_EXT;
            WriteImage(image, fileName);
            string ret = HandsCharRecognize(fileName);
            File.Delete(fileName);
            return ret;
        }

        /// <summary>
        /// Free-layout recognition of a file. A missing file gives "".
        /// </summary>
        public static string HandsFreeRecognize(string path)
        {
            if (!File.Exists(path))
            {
                return "";
            }
            StringBuilder sb = new StringBuilder(HocrDllCaller.MAX_LEN);
            HocrDllCaller.HandsOcrFreeRecognize(path, sb);
            return sb.ToString();
        }

        public static string HandsFreeRecognize(Bitmap image)
        {
            string fileName = GetRecognizeFileNameWithoutExt() + SAVE_IMG_EXT;
            WriteImage(image, fileName);
            string ret = HandsFreeRecognize(fileName);
            File.Delete(fileName);
            return ret;
        }

        /// <summary>
        /// Recognition of a file with the reference string refStr passed to the engine as well. A
        /// missing file gives "".
        /// </summary>
        public static string HandsRecognize(string path, string refStr)
        {
            if (!File.Exists(path))
            {
                return "";
            }
            StringBuilder sb = new StringBuilder(HocrDllCaller.MAX_LEN);
            HocrDllCaller.HandsOcrRefRecognize(path, refStr, sb);
            return sb.ToString();
        }

        public static string HandsRecognize(Bitmap image, string refStr)
        {
            string fileName = GetRecognizeFileNameWithoutExt() + SAVE_IMG_EXT;
            WriteImage(image, fileName);
            string ret = HandsRecognize(fileName, refStr);
            File.Delete(fileName);
            return ret;
        }

        /// <summary>
        /// Recognizes two files in one engine call. If either file is missing, the ref arguments
        /// keep their incoming values.
        /// </summary>
        public static void HandsPairRecognize(string image1, string image2, ref string result1, ref string result2, ref string recogResult1, ref string recogResult2)
        {
            if (!File.Exists(image1) || !File.Exists(image2))
            {
                return;
            }
            StringBuilder sb1 = new StringBuilder(HocrDllCaller.MAX_LEN);
            StringBuilder sb2 = new StringBuilder(HocrDllCaller.MAX_LEN);
            StringBuilder sb3 = new StringBuilder(HocrDllCaller.MAX_LEN);
            StringBuilder sb4 = new StringBuilder(HocrDllCaller.MAX_LEN);
            // The buffers are passed in the order result1, recogResult1, result2, recogResult2,
            // and each is copied to its ref argument below.
            HocrDllCaller.HandsOcrPairRecognize(image1, image2, sb1, sb3, sb2, sb4);
            result1 = sb1.ToString();
            result2 = sb2.ToString();
            recogResult1 = sb3.ToString();
            recogResult2 = sb4.ToString();
        }

        /// <summary>
        /// Writes the two bitmaps to .tmp_recog_&lt;pid&gt;_1.png and _2.png and passes those paths
        /// to the file overload.
        /// </summary>
        public static void HandsPairRecognize(Bitmap image1, Bitmap image2, ref string result1, ref string result2, ref string recogResult1, ref string recogResult2)
        {
            string fileName1 = GetRecognizeFileNameWithoutExt() + "_1.png";
            string fileName2 = GetRecognizeFileNameWithoutExt() + "_2.png";
            WriteImage(image1, fileName1);
            WriteImage(image2, fileName2);
            HandsPairRecognize(fileName1, fileName2, ref result1, ref result2, ref recogResult1, ref recogResult2);
        }

        /// <summary>
        /// After the engine call, the preview is loaded from .tmp_seg_&lt;pid&gt;.png if that file
        /// exists, and null is returned otherwise. The same file name serves line, character and
        /// free segmentation.
        /// </summary>
        public static Bitmap HandsGetSegmentResult(string image)
        {
            HocrDllCaller.HandsOcrGetSegmentResult(image);
            string fileName = GetSegmentFileNameWithoutExt() + SAVE_IMG_EXT;
            if (File.Exists(fileName))
            {
                return OpenImage(fileName);
            }
            return null;
        }

        /// <summary>
        /// Writes the bitmap to the recognition temp file and returns the line segmentation preview
        /// for it.
        /// </summary>
        public static Bitmap HandsGetSegmentResult(Bitmap image)
        {
            string fileName = GetRecognizeFileNameWithoutExt() + SAVE_IMG_EXT;
            WriteImage(image, fileName);
            return HandsGetSegmentResult(fileName);
        }

        public static Bitmap HandsGetCharSegmentResult(string image)
        {
            HocrDllCaller.HandsOcrGetCharSegmentResult(image);
            string fileName = GetSegmentFileNameWithoutExt() + SAVE_IMG_EXT;
            if (File.Exists(fileName))
            {
                return OpenImage(fileName);
            }
            return null;
        }

        public static Bitmap HandsGetCharSegmentResult(Bitmap image)
        {
            string fileName = GetRecognizeFileNameWithoutExt() + SAVE_IMG_EXT;
            WriteImage(image, fileName);
            return HandsGetCharSegmentResult(fileName);
        }

        public static Bitmap HandsGetFreeSegmentResult(string image)
        {
            HocrDllCaller.HandsOcrGetFreeSegmentResult(image);
            string fileName = GetSegmentFileNameWithoutExt() + SAVE_IMG_EXT;
            if (File.Exists(fileName))
            {
                return OpenImage(fileName);
            }
            return null;
        }

        public static Bitmap HandsGetFreeSegmentResult(Bitmap image)
        {
            string fileName = GetRecognizeFileNameWithoutExt() + SAVE_IMG_EXT;
            WriteImage(image, fileName);
            return HandsGetFreeSegmentResult(fileName);
        }
        #endregion

        #region Segmentation

        /// <summary>
        /// Builds the region crop exactly as the private region overload of Recognize does, then
        /// asks the engine for a segmentation preview instead of text. Returns null when RecogType
        /// matches none of the three cases or when no preview file was found. Custom presets are
        /// not applied here.
        /// </summary>
        private static Bitmap Segment(Bitmap image, HocrTarget region, bool erase)
        {
            Bitmap regionImage = image;
            Bitmap retImage = null;

            if (region.ShapeType == HocrTarget.ShapeCategory.SC_Rectangle)
            {
                regionImage = image.Clone(region.RectBounding, image.PixelFormat);
            }
            else if (region.ShapeType == HocrTarget.ShapeCategory.SC_Ellipse)
            {
                regionImage = new Bitmap(region.RectBounding.Width, region.RectBounding.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                Bitmap temp = image.Clone(region.RectBounding, image.PixelFormat);
                Graphics.FromImage(regionImage).DrawImage(temp, 0, 0);
                temp.Dispose();
                if (erase)
                {
                    Graphics.FromImage(image).FillRectangle(Brushes.White, region.RectBounding);
                }
            }
            else if (region.ShapeType == HocrTarget.ShapeCategory.SC_Polygon)
            {
                regionImage = new Bitmap(region.RectBounding.Width, region.RectBounding.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                Bitmap temp = image.Clone(region.RectBounding, image.PixelFormat);
                TextureBrush tBrush = new TextureBrush(temp);
                Graphics canvas = Graphics.FromImage(regionImage);
                canvas.Clear(Color.White);
                List<Point> boundingList = new List<Point>();
                foreach (Point p in region.BoundingPoints)
                {
                    boundingList.Add(new Point(p.X - region.RectBounding.Left, p.Y - region.RectBounding.Top));
                }
                canvas.FillPolygon(tBrush, boundingList.ToArray());
                if (erase)
                {
                    Graphics.FromImage(image).FillPolygon(Brushes.White, region.BoundingPoints.ToArray());
                }
                tBrush.Dispose();
                temp.Dispose();
            }

            if (region.RecogType == HocrTarget.RecognitionType.RT_Free)
            {
                retImage = HandsGetFreeSegmentResult(regionImage);
            }
            else if (region.RecogType == HocrTarget.RecognitionType.RT_Line)
            {
                retImage = HandsGetSegmentResult(regionImage);
            }
            else if (region.RecogType == HocrTarget.RecognitionType.RT_Char)
            {
                retImage = HandsGetCharSegmentResult(regionImage);
            }

            // A crop made here is disposed after use, while the returned preview is a separate
            // bitmap loaded from disk.
            if (regionImage != image)
            {
                regionImage.Dispose();
            }
            return retImage;
        }

        /// <summary>
        /// retImage is cloned before the loop, so erasing on the working image never shows in the
        /// returned picture. Each preview is drawn at its region's RectBounding location, which
        /// maps crop coordinates back onto the page.
        /// </summary>
        private static Bitmap Segment(Bitmap image, List<HocrTarget> lRegions, bool erase)
        {
            Bitmap retImage = image.Clone(new Rectangle(Point.Empty, image.Size), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics canvas = Graphics.FromImage(retImage);
            foreach (HocrTarget r in lRegions.OrderBy(a => a.RectBounding.Top).ThenBy(a => a.RectBounding.Left).ToList())
            {
                Bitmap preview = Segment(image, r, erase);
                // White becomes transparent so each segmentation preview overlays the page and
                // doesn't blank out the area around it. A null result from the engine is skipped.
                if (preview == null)
                {
                    continue;
                }
                preview.MakeTransparent(Color.White);
                canvas.DrawImage(preview, r.RectBounding.Location);
            }
            return retImage;
        }

        /// <summary>
        /// Segments one region of a 32bpp copy of the input with erasing off.
        /// </summary>
        public static Bitmap Segment(Bitmap image, HocrTarget region)
        {
            return Segment(image.Clone(new Rectangle(Point.Empty, image.Size), System.Drawing.Imaging.PixelFormat.Format32bppArgb), region, false);
        }

        /// <summary>
        /// Uses ERASE_RECOGNIZED_REGION to decide whether handled ellipse and polygon regions are
        /// whited out on the shared working copy.
        /// </summary>
        public static Bitmap Segment(Bitmap image, List<HocrTarget> lRegions)
        {
            return Segment(image.Clone(new Rectangle(Point.Empty, image.Size), System.Drawing.Imaging.PixelFormat.Format32bppArgb), lRegions, ERASE_RECOGNIZED_REGION);
        }

        #endregion

        #region Others
        public static void InitRecognizer()
        {
            HocrDllCaller.HandsOcrInitialize();
        }

        /// <summary>
        /// The search pattern ".tmp_*" matches the recognition and segmentation temp files in the
        /// current directory that the methods above create.
        /// </summary>
        public static void DestroyRecognizer()
        {
            HocrDllCaller.HandsOcrClose();
            foreach (string file in Directory.EnumerateFiles("./", ".tmp_*"))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Copies the image into a new Bitmap and saves that copy to fileName.
        /// </summary>
        public static void WriteImage(Bitmap image, string fileName)
        {
            Bitmap temp = new Bitmap(image);
            temp.Save(fileName);
        }

        /// <summary>
        /// The decoded image is copied into a new Bitmap while the stream is still open. The
        /// returned bitmap therefore does not depend on the stream, and the file is released when
        /// the using block ends.
        /// </summary>
        public static Bitmap OpenImage(string fileName)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                Image temp = Image.FromStream(fs);
                Bitmap image = new Bitmap(temp);
                temp.Dispose();
                return image;
            }
        }

        private static string GetRecognizeFileNameWithoutExt()
        {
            return ".tmp_recog_" + GetProcessId();
        }

        private static string GetSegmentFileNameWithoutExt()
        {
            return ".tmp_seg_" + GetProcessId();
        }

        /// <summary>
        /// The process id makes the temporary names differ between processes that share a working
        /// directory.
        /// </summary>
        private static string GetProcessId()
        {
            return Process.GetCurrentProcess().Id.ToString();
        }
        #endregion

    }
}
