/*
 * Describes the JSON reply from the statistics server: a list of prefectures, each with per-print
 * entries holding a unit average, per-question rates and perspective rates, all carried as
 * strings. ScoreStatistics deserializes a reply into it and then stores each entry locally.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lorrelix.Model
{
    class ScoreStaticsAverages
    {
        [JsonPropertyName("statisticalData")]
        public IList<PrefStatics> PrefData { get; set; }

        public class PrefStatics
        {
            [JsonPropertyName("prefecture")]
            public string Prefecture { get; set; }
            [JsonPropertyName("printData")]
            public IList<PrintStatics> PrintData { get; set; }
        }

        public class PrintStatics
        {
            [JsonPropertyName("printCode")]
            public string PrintCode { get; set; }
            [JsonPropertyName("unitAverage")]
            public string UnitAverage { get; set; }
            [JsonPropertyName("questionRate")]
            public IList<string> QuestionRate { get; set; }
            /// <summary>
            /// The property name differs from its JSON key "perspectiveRate".
            /// </summary>
            [JsonPropertyName("perspectiveRate")]
            public IList<string> PerspectRate { get; set; }
        }
    }
}
