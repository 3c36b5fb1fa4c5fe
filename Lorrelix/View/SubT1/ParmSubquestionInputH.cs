/*
 * Holds the options chosen for unit-based viewpoint evaluation or printing: target class, front or
 * back side, print kind, unit, print code, orientation, unit order and cursor direction. The
 * constructor runs ClearAll, so a new instance starts with an empty class and unit, the front
 * side, no print kind, the orientation flag set and order 0. GetPrintInfo builds a short label
 * from another instance's unit and side.
 */
using Lorrelix.Common;
using Lorrelix.Model;
using FenteRix;
using System.Runtime.CompilerServices;

namespace Lorrelix.View.SubT1
{
    /// <summary>
    /// 観点別学習状況の評価/印刷時の単元設定の設定Model
    /// </summary>
    public class ParmSubquestionInputH
    {
        /// <summary>
        /// 対象のクラス
        /// </summary>
        public string TargetClass { get; set; }

        /// <summary>
        /// 表面か裏面か
        /// </summary>
        public bool SurfaceFlg { get; set; }

        /// <summary>
        /// 印刷の種類
        /// </summary>
        public WprintKind WPrint { get; set; }

        /// <summary>
        /// 観点別評価の対象の単元
        /// </summary>
        public string UnitSelection { get; set; }

        /// <summary>
        /// 評価/観点印刷時のどれの情報を印刷するかのコード
        /// </summary>
        public string PrintCode { get; set; }

        /// <summary>
        /// 縦横の切り替え
        /// </summary>
        public bool VerticalAndHorizontalFlg { get; set; }

        /// <summary>
        /// 単元の並び順
        /// </summary>
        public int UnitOrder { get; set; }

        /// <summary>
        /// カーソルの移動方向
        /// </summary>
        public CursorMovingKind CursorKind { get; set; }

        /// <summary>
        /// As the first member, VerticalMovement is what CursorKind holds until it is assigned,
        /// because ClearAll does not set it.
        /// </summary>
        public enum CursorMovingKind
        { 
            VerticalMovement,
            LateralMovement,
        }

        public enum WprintKind
        {
            NoUseing,
            Evaluation,
            Kakunin
        }

        public ParmSubquestionInputH()
        {
            this.ClearAll();
        }

        /// <summary>
        /// オブジェクトの変数をクリヤー
        /// </summary>
        public void ClearAll()
        {
            // PrintCode and CursorKind are left as they are, so calling ClearAll on a used
            // instance keeps their earlier values.
            this.TargetClass = string.Empty;
            this.SurfaceFlg = true;
            this.WPrint = WprintKind.NoUseing;
            this.UnitSelection = string.Empty;
            this.VerticalAndHorizontalFlg = true;
            this.UnitOrder = 0;
        }

        public void SwapVerticalAndHorizontal()
        {
            this.VerticalAndHorizontalFlg = !this.VerticalAndHorizontalFlg;
        }

        /// <summary>
        /// 観点別入力表印刷時にどのような配置及び表裏で印刷されるかの情報を生成
        /// </summary>
        /// <param name="parmSubquestionInputH">判断基準</param>
        public string GetPrintInfo(ParmSubquestionInputH parmSubquestionInputH)
        {
            // Only the argument is read, never this instance. A null argument returns the
            // placeholder for both unit and side.
            if (parmSubquestionInputH == null)
            {
                return "不明 不明";
            }
            else
            {
                string str = string.Empty;
                // An empty unit becomes 不明. A null unit is not equal to string.Empty and appends
                // nothing, giving " 表面". Example: unit "2" with SurfaceFlg false returns "2 裏面".
                str += parmSubquestionInputH.UnitSelection == string.Empty ? "不明" : parmSubquestionInputH.UnitSelection;
                if (parmSubquestionInputH.SurfaceFlg)
                {
                    str += " 表面";
                }
                else
                {
                    str += " 裏面";
                }
                return str;
            }
        }
    }
}
