namespace Lorrelix.DataDefine
{
    /// <summary>
    /// 評定設定の種類（RatingBaseSetting に数値で保存）
    /// </summary>
    public class DataDefine
    {
        /// <summary>
        /// RatingBaseSetting.RatingType（ComprehensiveEvaluationSettingBase.CRITERIA_INDIPEND_TYPE_* と同じ値）
        /// </summary>
        public enum RATING_TYPE
        {
            RATING_RELATIVE = 0,    // 相対評価
        }

        /// <summary>
        /// RatingBaseSetting.FiveStageType（ComprehensiveEvaluationSettingBase.FIVE_LEVEL_TYPE_* と同じ値）
        /// </summary>
        public enum FIVE_STAGE_RATING_TYPE
        {
            KAKUTEKI_KAISUU = 0,    // 各単元で5段階
        }
    }
}
