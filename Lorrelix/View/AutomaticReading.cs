/*
 * Reads a folder of answer-sheet JPEG images on a worker task through the shared CSR_API instance
 * and reports a list of per-sheet results. Execute lists and sorts the files and starts ReadAll.
 * ReadAll calls ReadSheet for each image, raises ProgressEvent with the running count, and ends
 * with FinishReadHandler. A cancel or an exception makes that list null, with ErrMessage set.
 * ReadSheet corrects the sheet position and resolves the print code to a print and a unit. It then
 * scales the registered frames, recognizes each one, and lets Judge derive the class, the
 * attendance number and the result code.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CushyScoreReadingAPI;
using Lorrelix.Model;
using SQliteDatabase;

namespace Lorrelix.View
{
    /// <summary>
    /// 自動読取（フォルダ内の解答用紙画像を読み取り、読取結果を返す）
    /// </summary>
    public class AutomaticReading
    {
        /// <summary>
        /// 読取終了（読取結果、全体が失敗した場合はnull）
        /// </summary>
        public event EventHandler<List<ResultReadingData>> FinishReadHandler;

        /// <summary>
        /// 読取済み枚数
        /// </summary>
        public event EventHandler<int> ProgressEvent;

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public string ErrMessage { get; private set; } = string.Empty;

        private readonly string TargetFolder;
        /// <summary>
        /// Selects the NUMERIC or ALPHA class type on each result and the recognition mode used for
        /// class frames.
        /// </summary>
        private readonly bool IsNumericClass;
        /// <summary>
        /// Marked volatile because CancelReading sets it on the caller's thread while ReadAll polls
        /// it on the worker task.
        /// </summary>
        private volatile bool IsCancel = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="targetFolder">読取対象フォルダ</param>
        /// <param name="isNumericClass">クラス名が数字か</param>
        public AutomaticReading(string targetFolder, bool isNumericClass)
        {
            TargetFolder = targetFolder;
            IsNumericClass = isNumericClass;
        }

        /// <summary>
        /// 読取を非同期で開始する
        /// </summary>
        /// <param name="isBothFace">両面読取（偶数枚目は直前の表面のクラス・出席番号を引き継ぐ）</param>
        /// <returns>読取対象の画像数（0以下は開始しなかった）</returns>
        public int Execute(bool isBothFace)
        {
            string[] files;
            try
            {
                // Only the top folder is searched. The ordinal, case-insensitive sort fixes the
                // reading order, and double-sided reading depends on that order: front, back,
                // front, back.
                files = Directory.GetFiles(TargetFolder, "*.jpg")
                    .Concat(Directory.GetFiles(TargetFolder, "*.jpeg"))
                    .OrderBy(s => s, StringComparer.OrdinalIgnoreCase).ToArray();
            }
            catch (Exception e)
            {
                Log.Error(e);
                ErrMessage = "読み取りフォルダを開けません。\n" + TargetFolder;
                // -1 tells the caller the folder could not be listed, unlike 0 for an empty
                // folder; neither case starts a task.
                return -1;
            }
            if (files.Length < 1)
            {
                ErrMessage = "読み取りフォルダに画像ファイル（jpg）がありません。";
                return 0;
            }

            // Reset here so that a cancel from an earlier run does not stop this run at once.
            IsCancel = false;
            // The read runs on a thread-pool task, so ProgressEvent and FinishReadHandler are
            // raised off the calling thread.
            Task.Run(() => ReadAll(files, isBothFace));
            return files.Length;
        }

        /// <summary>
        /// 読取を中止する
        /// </summary>
        public void CancelReading()
        {
            // Checked only between images, so the sheet being read still finishes before the run
            // stops.
            IsCancel = true;
        }

        /// <summary>
        /// 読取結果コードのメッセージを取得する
        /// </summary>
        public string GetErrMessage(int code)
        {
            // Maps result codes to display text. Of these, only -1, -2, -3 and -11 are set in this
            // class. Any unlisted code is shown as its number in parentheses.
            switch (code)
            {
                case 0: return "正常";
                case -1: return "画像を読み取れませんでした。";
                case -2: return "用紙の位置を補正できませんでした。";
                case -3: return "プリントコードを読み取れませんでした。";
                case -7: return "選択中の教材のプリントではありません。";
                case -11: return "クラスを読み取れませんでした。";
                case -14: return "自由記述欄はA、B、Cのいずれかで入力してください。";
                case -15: return "出席番号が重複しています。";
                case -16: return "部分点が満点を超えています。";
                case -17: return "登録されていないクラスです。";
                case -18: return "名簿に存在しない出席番号です。";
                default: return "不明なエラーです。(" + code.ToString() + ")";
            }
        }

        /// <summary>
        /// すべての画像を読み取り、終了イベントを発行する
        /// </summary>
        private void ReadAll(string[] files, bool isBothFace)
        {
            // Each pass adds exactly one entry, so results[i] always belongs to files[i]; the
            // back-side step relies on this when it reads results[i - 1].
            List<ResultReadingData> results = new List<ResultReadingData>();
            try
            {
                CSR_API api = CSR_API.Instance;
                for (int i = 0; i < files.Length; i++)
                {
                    if (IsCancel)
                    {
                        ErrMessage = "読み取りを中止しました。";
                        // Partial results are dropped, so a cancel reaches FinishReadHandler as
                        // null, the same as a failure.
                        results = null;
                        break;
                    }
                    var data = ReadSheet(api, files[i], i + 1);
                    // 両面読取では裏面（偶数枚目）にクラス・出席番号が無ければ表面のものを使う
                    if (isBothFace && i % 2 == 1 && data.Result != -3 && results[i - 1].Result != -3 && data.ClassName == string.Empty)
                    {
                        data.ClassName = results[i - 1].ClassName;
                        data.AttendanceNumber = results[i - 1].AttendanceNumber;
                        if (data.Result == -11)
                        {
                            data.Result = 0;
                        }
                    }
                    results.Add(data);
                    // Reports the count of sheets processed so far, from 1 to files.Length.
                    ProgressEvent?.Invoke(this, i + 1);
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                ErrMessage = "自動読取に失敗しました。\n" + e.Message;
                results = null;
            }
            // Raised once per run, after the loop or after the catch.
            FinishReadHandler?.Invoke(this, results);
        }

        /// <summary>
        /// 1枚の画像を読み取る
        /// </summary>
        private ResultReadingData ReadSheet(CSR_API api, string file, int order)
        {
            // ID and ReadOrder both take the 1-based position. BitmapFileName starts as the source
            // file and is replaced by the corrected image once position correction succeeds.
            var data = new ResultReadingData
            {
                ID = order,
                ReadOrder = order,
                BitmapFileName = file,
                ClassType = IsNumericClass ? ResultReadingData.CLASS_TYPE.NUMERIC : ResultReadingData.CLASS_TYPE.ALPHA,
                ListRect = new List<ReadingRectangleInfo>(),
                ListJudge = new List<ResultJudgement>(),
            };
            try
            {
                using (var bitmap = new Bitmap(file))
                {
                    // The API is initialized and given the image anew for each sheet.
                    api.CSR_Init();
                    api.CSR_SetInputImage(bitmap);
                }
                api.CSR_CorrectPosition();
                data.ErrCode = api.CSR_GetErrorInfo().code;
                // A nonzero correction error ends the sheet as -2, with no frames read and no
                // Judge call.
                if (data.ErrCode != 0)
                {
                    data.Result = -2;
                    return data;
                }

                // 補正後の画像を表示用に保存する（枠の座標はこの画像に合わせる）
                using (var corrected = api.CSR_GetCorrectImage())
                {
                    data.ImageWidth = corrected.Width;
                    data.ImageHeight = corrected.Height;
                    // Each corrected image is saved to a uniquely named PNG in the temp folder.
                    // The frame coordinates below are scaled to this image's size.
                    data.BitmapFileName = Path.Combine(Path.GetTempPath(), "Lorrelix_" + Guid.NewGuid().ToString("N") + ".png");
                    corrected.Save(data.BitmapFileName, System.Drawing.Imaging.ImageFormat.Png);
                }

                data.PrintCode = api.CSR_RecognizePrintCode().Trim();
                var printInfo = AppDataManeger.GetInstance().GetList<PrintInfo>(new PrintInfo { PrintCode = data.PrintCode }).FirstOrDefault();
                // An empty code or a code with no PrintInfo row gives -3 and returns before any
                // frame is read.
                if (data.PrintCode == string.Empty || printInfo == null)
                {
                    data.Result = -3;
                    return data;
                }
                // A null FrontOrBack is treated as the front side.
                data.FrontBack = printInfo.FrontOrBack ?? PrintInfo.PRINT_FRONT;
                SetBasicCode(data);

                // 読取枠は教材画像の座標で登録されているため、補正後の画像の大きさに合わせる
                double scaleX = (printInfo.ImageWidth ?? 0) > 0 ? (double)data.ImageWidth / printInfo.ImageWidth.Value : 1.0;
                double scaleY = (printInfo.ImageHeight ?? 0) > 0 ? (double)data.ImageHeight / printInfo.ImageHeight.Value : 1.0;
                data.ListRect = MakeRectangles(data.PrintCode, scaleX, scaleY);
                foreach (var rect in data.ListRect)
                {
                    // The cast to int drops the fraction of the scaled double coordinates.
                    CSRBRect area = new CSRBRect
                    {
                        x = (int)rect.PosX,
                        y = (int)rect.PosY,
                        width = (int)rect.Width,
                        height = (int)rect.Height,
                    };
                    rect.Result = Recognize(api, rect.ReadingType, area);
                }
            }
            catch (Exception e)
            {
                // An exception on one sheet marks only that sheet -1, so the rest of the folder is
                // still read.
                Log.Error(e);
                data.Result = -1;
                return data;
            }
            // Judge runs only for sheets whose print code was resolved and whose frames were
            // recognized.
            Judge(data);
            return data;
        }

        /// <summary>
        /// 読取枠の種類に応じて認識する
        /// </summary>
        private string Recognize(CSR_API api, string readingType, CSRBRect area)
        {
            // The reading type comes from the print attribute's Type, and an unknown type gives an
            // empty result. Score and number frames use mode 0, and class frames share that mode
            // only when class names are numeric.
            switch (readingType)
            {
                case "x":       // 設問（採点の印があれば正解）
                    return api.CSR_DetectCheck(area) ? "〇" : "×";
                case "p":       // 部分点
                case "p2":
                case "n":       // 出席番号
                case "n2":
                    return api.CSR_RecognizeCharacter(area, 0).Trim();
                case "c":       // クラス
                    return api.CSR_RecognizeCharacter(area, IsNumericClass ? 0 : 1).Trim();
                case "s":       // 自由記述（ABC）
                    return api.CSR_RecognizeCharacter(area, 2).Trim();
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// プリントコードから基本データコード・単元順を設定する（選択中の教材を優先）
        /// </summary>
        private static void SetBasicCode(ResultReadingData data)
        {
            // Several units can share a print code. The unit whose basic data code matches either
            // current selection wins; otherwise the first match is used. With no match, BasicCode
            // and Number are left as they were.
            var units = AppDataManeger.GetInstance().GetList<BasicDataUnitInfo>()
                .Where(s => s.FrontPrintCode == data.PrintCode || s.BackPrintCode == data.PrintCode).ToList();
            var current = new[] { CurrentTargetModel.Instance.BasicDataCode, CurrentTargetModel.Instance.BasicDataCode2 };
            var unit = units.FirstOrDefault(s => current.Contains(s.BasicDataCode)) ?? units.FirstOrDefault();
            if (unit != null)
            {
                data.BasicCode = unit.BasicDataCode;
                // A null unit order becomes 0.
                data.Number = unit.UnitOrder ?? 0;
            }
        }

        /// <summary>
        /// 印刷属性と読取枠（Flag=1）から読取位置のリストを属性番号順に作る
        /// </summary>
        internal static List<ReadingRectangleInfo> MakeRectangles(string printCode, double scaleX, double scaleY)
        {
            // Only frames with Flag 1 are reading frames. An attribute without a matching frame is
            // skipped, so the list can be shorter than the attribute list.
            var attributes = AppDataManeger.GetInstance().GetList<PrintInfoAttribute>(new PrintInfoAttribute { PrintCode = printCode });
            var rects = AppDataManeger.GetInstance().GetList<PrintInfoRect>(new PrintInfoRect { PrintCode = printCode, Flag = 1 });
            var list = new List<ReadingRectangleInfo>();
            // Output follows attribute number order; when several frames share an attribute
            // number, only the first one found is used.
            foreach (var attr in attributes.OrderBy(s => s.AttributeNo))
            {
                var rect = rects.FirstOrDefault(s => s.AttributeNo == attr.AttributeNo);
                if (rect == null)
                {
                    continue;
                }
                // Null strings become empty and null numbers become 0, so later comparisons on
                // ReadingType and Result never see null.
                list.Add(new ReadingRectangleInfo
                {
                    ReadingType = attr.Type ?? string.Empty,
                    PosX = (rect.X ?? 0) * scaleX,
                    PosY = (rect.Y ?? 0) * scaleY,
                    Width = (rect.Width ?? 0) * scaleX,
                    Height = (rect.Height ?? 0) * scaleY,
                    AttributeNumber = attr.AttributeNo ?? 0,
                    Kind = attr.View ?? string.Empty,
                    LargeQuestion = attr.LargeQuestion ?? string.Empty,
                    MiddleQuestion = attr.MiddleQuestion ?? string.Empty,
                    Question = attr.SmallQuestion ?? string.Empty,
                    Score = attr.Score ?? string.Empty,
                    Result = string.Empty,
                });
            }
            return list;
        }

        /// <summary>
        /// 読取枠の結果からクラス名・出席番号・判定結果を設定する
        /// （クラスが読めない場合は-11）
        /// </summary>
        internal static void Judge(ResultReadingData data)
        {
            // The first frame of each type is used: c for the class, n for the tens digit and n2
            // for the ones digit. A sheet with no class frame gets an empty class name.
            data.ClassName = data.ListRect.Where(s => s.ReadingType == "c").Select(s => s.Result).FirstOrDefault() ?? string.Empty;
            string tens = data.ListRect.Where(s => s.ReadingType == "n").Select(s => s.Result).FirstOrDefault();
            string ones = data.ListRect.Where(s => s.ReadingType == "n2").Select(s => s.Result).FirstOrDefault();
            data.AttendanceNumber = GetAttendanceNumber(tens, ones);
            // ListJudge is rebuilt with one entry per frame, pairing the attribute number with the
            // raw recognized text.
            data.ListJudge = data.ListRect.Select(s => new ResultJudgement { AttributeNumber = s.AttributeNumber, Result = s.Result }).ToList();
            // Only an empty class name changes Result. An unread attendance number just becomes 0.
            if (data.ClassName == string.Empty)
            {
                data.Result = -11;
            }
        }

        /// <summary>
        /// 十の位・一の位から出席番号を作る（片方だけなら1～9をそのまま、読めなければ0）
        /// </summary>
        private static int GetAttendanceNumber(string tens, string ones)
        {
            // Each digit must parse as an integer from 0 to 9; null, blanks or anything else count
            // as unread.
            bool hasTens = int.TryParse(tens, out int t) && 0 <= t && t <= 9;
            bool hasOnes = int.TryParse(ones, out int o) && 0 <= o && o <= 9;
            if (hasTens && hasOnes)
            {
                // Example: tens "1" and ones "2" give 12. Tens "3" alone gives 3. Tens "12" fails
                // the range check, so a ones value of "7" alone gives 7.
                return t * 10 + o;
            }
            if (hasOnes)
            {
                return o;
            }
            if (hasTens)
            {
                return t;
            }
            return 0;
        }
    }
}
