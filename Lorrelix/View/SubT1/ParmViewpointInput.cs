using Lorrelix.Common;

namespace Lorrelix.View.SubT1
{
    /// <summary>
    /// 「観点判定表記入」 パラメータクラス
    /// </summary>
    public class ParmViewpointInput
    {
        /// <summary>
        /// カーソル移動種別: 操作によって、カーソルが移動する方向(縦/横)を表します。
        /// </summary>
        public enum CursorMovingKind
        {
            /// <summary>
            /// Says which way the cursor moves on input: down a column or across a row.
            /// </summary>
            VerticalMovement,   // 縦移動
            LateralMovement,    // 横移動
        }
        /// <summary>
        /// 対象クラス
        /// </summary>
        public string TargetClass { get; set; }
        /// <summary>
        /// 学期情報
        /// </summary>
        public SemesterPeriod.SemesterType SelectedSemester { get; set; }
        /// <summary>
        /// 表示確認プリント
        /// </summary>
        public bool DisplayKakuninPrint { get; set; }
        /// <summary>
        /// 縦移動or横移動
        /// </summary>
        public CursorMovingKind CursorKind { get; set; }
        /// <summary>
        /// クリア―メソッド
        /// </summary>
        /// <remarks>独自</remarks>
        public void ClearAll()
        {
            // CursorKind is not reset here, so it keeps its default, VerticalMovement, or whatever
            // value was set before.
            this.TargetClass = string.Empty;
            this.DisplayKakuninPrint = false;
            // All is the cleared state for the semester selection.
            this.SelectedSemester = SemesterPeriod.SemesterType.All;
        }

        public ParmViewpointInput()
        {
            // Starts from the cleared state, so TargetClass is empty rather than null.
            this.ClearAll();
        }
    }

    /// <summary>
    /// 「基本情報入力 (観点判定表/通常)」データモデル　(観点判定表/通常)
    /// </summary>
    public class ViewPointInputHeaderG
    {
        /// <summary>
        /// 観点判定表コード
        /// </summary>
        public string BasicCode{get;set;}
        /// <summary>
        /// 学期
        /// </summary>
        public int Semester{ get;set;}
        /// <summary>
        /// 単元コード
        /// </summary>
        public string UnitNumber{get;set;}
        /// <summary>
        /// 単元箇所
        /// </summary>
        public int UnitOrder { get; set; }
        /// <summary>
        /// 単元名
        /// </summary>
        public string UnitName{get;set;}
        /// <summary>
        /// 表面 - 知識・技術
        /// </summary>
        public int FullScoreSurfaceKnowledge { get; set; }
        /// <summary>
        /// 表面 - 思考・判断・表現
        /// </summary>
        public int FullScoreSurfaceThinking { get; set; }
        /// <summary>
        /// 裏面 - 知識・技術
        /// </summary>
        public int FullScoreBacksideKnowledge { get; set; }
        /// <summary>
        /// 裏面 - 思考・判断・表現
        /// </summary>
        public int FullScoreBacksideThinking { get; set; }
    }

    /// <summary>
    /// 「基本情報入力 (観点判定表/通常)」データモデル　(観点判定表/生徒用)
    /// </summary>
    public class ViewPointInputHeaderW
    {
        /// <summary>
        /// 観点判定表コード
        /// </summary>
        public string BasicCode{get;set;}
        /// <summary>
        /// 学期
        /// </summary>
        public int Semester{get;set;}
        /// <summary>
        /// 単元コード
        /// </summary>
        public string UnitNumber{get;set;}
        /// <summary>
        /// 単元箇所
        /// </summary>
        public int UnitOrder { get; set; }
        /// <summary>
        /// 単元名
        /// </summary>
        public string UnitName{get;set;}
        /// <summary>
        /// 評価プリント4.知識・技能
        /// </summary>
        public int FullScoreHyoukaKnowledge{ get;set;}
        /// <summary>
        /// 評価プリント4.思考・判断・表現
        /// </summary>
        public int FullScoreHyoukaThinking{get;set;}
       /// <summary>
       /// 評価プリント4.主体的に学習に取り組む態度
       /// </summary>
        public string FullScoreHyoukaIndependent { get; set; } = "A";
        /// <summary>
        /// 確認プリント4④.知識・技能
        /// </summary>
        public int FullScoreKakuninKnowledge { get; set; }
        /// <summary>
        /// 確認プリント4④.思考・判断・表現
        /// </summary>
        public int FullScoreKakuninThinking{get;set;}
    }

    /// <summary>
    /// 「観点判定表記入(自動読取)」 パラメータクラス
    /// </summary>
    public class ParmAutoReading
    {
        /// <summary>
        /// 参照スキャナ画像(OCR用)
        /// </summary>
        public string InputImageFolder { get; set; }
        /// <summary>
        /// 対象クラス
        /// </summary>
        public string TargetClass { get; set; }

        /// <summary>
        /// 対象学年
        /// </summary>
        public int TargetGrade { get; set; }

        /// <summary>
        /// 対象性別（男女別名簿のとき 1:男 2:女、それ以外 0）
        /// </summary>
        public int TargetGender { get; set; }
        /// <summary>
        /// クリア―メソッド
        /// </summary>
        /// <remarks>独自</remarks>
        public void ClearAll()
        {
            // Empty strings, grade 0 and gender 0 mark an unset target.
            this.InputImageFolder = string.Empty;
            this.TargetClass = string.Empty;
            this.TargetGrade = 0;
            this.TargetGender = 0;
        }

        // 設定メソッド
        public void SetParameters(string folder, string targetClass, int grade, int gender)
        {
            // Values are stored as given, without checks.
            this.InputImageFolder = folder;
            this.TargetClass = targetClass;
            this.TargetGrade = grade;
            this.TargetGender = gender;
        }

        public ParmAutoReading()
        {
            this.ClearAll();
        }


        /// <summary>
        /// Builds a label of the unit selection followed by the side of the print.
        /// </summary>
        public string GetDispPrintInfo(ParmSubquestionInputH parmSubquestionInputH)
        {
            if (parmSubquestionInputH == null)
            {
                // Without input both parts show as unknown.
                return "不明 不明";
            }

            var sb = string.Empty;
            // An empty selection shows as unknown; a null selection is not equal to empty and adds
            // nothing.
            sb += parmSubquestionInputH.UnitSelection == string.Empty ? "不明" : parmSubquestionInputH.UnitSelection;

            // SurfaceFlg true means the front side, false means the back.
            sb += parmSubquestionInputH.SurfaceFlg ? " 表面" : " 裏面";

            return sb;
        }
    }
}
