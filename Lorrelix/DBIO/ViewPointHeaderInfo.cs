/*
 * Plain header records for viewpoint columns. One kind is keyed by basic data code and unit order.
 * Another holds a semester unit's full mark and its A/B and B/C boundaries for three viewpoint
 * groups. The third holds one full score per print code and viewpoint.
 */
namespace Lorrelix.DBIO {
    //*********************
    //
    //   観点ヘッダー情報クラス（学習の達成・Wプリント）
    //
    //*********************
    public class ViewPointHeaderInfoForSingakusya {
        public string BasicCode { get; set; }
        public string UnitName { get; set; }
        public string UnitNumber { get; set; }
        public int UnitOrder { get; set; }
        public int Semester { get; set; }
    }

    //*********************
    //
    //   観点ヘッダー情報クラス（オリジナル観点）
    //
    //*********************
    public class ViewPointHeaderInfoForUserDefine {
        public int Semester { get; set; }
        public string UnitNumber { get; set; }
        public string UnitName { get; set; }
        /// <summary>
        /// Each Chi, Shi and Ind group is a full mark followed by its two boundary scores, the same
        /// shape as ScoreParams' Max, ThAtoB and ThBtoC.
        /// </summary>
        public int ChiMax { get; set; }
        public int ChiThAtoB { get; set; }
        public int ChiThBtoC { get; set; }
        public int ShiMax { get; set; }
        public int ShiThAtoB { get; set; }
        public int ShiThBtoC { get; set; }
        public int IndMax { get; set; }
        public int IndThAtoB { get; set; }
        public int IndThBtoC { get; set; }
    }

    //*********************
    //
    //   観点別満点クラス
    //
    //*********************
    public class ViewPointFullScore {
        public string PrintCode { get; set; }
        public string View { get; set; }
        public int FullScore { get; set; }
    }
}
