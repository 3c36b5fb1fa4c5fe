/*
 * Collects scores per key for two kinds of learning records, turns them into averages and A/B/C
 * judgments, and defines the small result types the control's other code reads. ViewPointData is
 * fed one record at a time through AddHyoukaData and AddKakuninData, where -1 marks an unentered
 * score. It keeps running sums with a separate count for each viewpoint. Its Get methods either
 * divide those sums by the counts, using -1 for a viewpoint with no data or a full score of zero
 * or less, or compare each sum with full score times count as a percentage to choose A, B or C.
 * AggregateViewPoint looks up a ViewPointData by key in _dicViewPointData and returns its results
 * through out parameters together with a status code. SetRounding is set per instance and affects
 * only the later average calls.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    /// <summary>
    /// ViewpointSpreadsheetUser.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewpointSpreadsheetUser : UserControl
    {
        /// <summary>
        /// 観点別学習状況(データ)
        /// </summary>
        private partial class AggregateViewPoint
        {
            /// <summary>
            /// 設定の表検出行最高点へ集計
            /// </summary>
            public int GetKakuninPrintAverage(int key, out KakuninPrintData kakuninPrintData)
            {
                // An absent key returns status 1 with a fresh KakuninPrintData whose values are
                // all 0. This lets callers tell a missing key apart from a key whose viewpoints
                // came out as -1. The out parameter is assigned on both paths, as C# requires.
                if (_dicViewPointData.ContainsKey(key) == false)
                {
                    kakuninPrintData = new KakuninPrintData();
                    return 1;
                }

                // The dictionary is indexed only after ContainsKey, so the indexer cannot throw
                // KeyNotFoundException. Status 0 means the result came from the stored
                // ViewPointData.
                ViewPointData viewPointData = _dicViewPointData[key];
                kakuninPrintData = viewPointData.GetKakuninPrintAverage();
                return 0;
            }
            /// <summary>
            /// 設定の表検出行最高点へ集計
            /// </summary>
            public int GetJudgmentABC(int key, out JudgmentData judgmentData)
            {
                // Uses the same lookup pattern as GetKakuninPrintAverage. An absent key gives
                // status 1 and a JudgmentData whose three judgments are string.Empty from its
                // initializers.
                if (_dicViewPointData.ContainsKey(key) == false)
                {
                    judgmentData = new JudgmentData();
                    return 1;
                }

                // Status 0 returns the judgments computed from this key's accumulated Hyouka sums
                // and counts.
                ViewPointData viewPointData = _dicViewPointData[key];
                judgmentData = viewPointData.GetJudgmentABC();
                return 0;
            }
        }

        /// <summary>
        /// 観点別学習状況(データ)
        /// </summary>
        private class ViewPointData
        {
            /// <summary>
            /// 判定の丸め処理の有無
            /// </summary>
            bool _roundingFlg = false;

            /// <summary>
            /// 評価：知識
            /// </summary>
            public int HPKnowledge { get; private set; }

            /// <summary>
            /// 評価：思考
            /// </summary>
            public int HPThinking { get; private set; }

            /// <summary>
            /// 評価：主体的
            /// </summary>
            public int HPSubjective { get; private set; }

            /// <summary>
            /// 評価：主体的A
            /// </summary>
            public int HPSubjectiveA { get; private set; }

            /// <summary>
            /// 評価：主体的B
            /// </summary>
            public int HPSubjectiveB { get; private set; }

            /// <summary>
            /// 評価：主体的C
            /// </summary>
            public int HPSubjectiveC { get; private set; }

            /// <summary>
            /// 評価：知識判定
            /// </summary>
            public string JDKnowledge { get; private set; }

            /// <summary>
            /// 評価：思考判定
            /// </summary>
            public string JDThinking { get; private set; }

            /// <summary>
            /// 評価：主体判定
            /// </summary>
            public string JDSubjective { get; private set; }

            /// <summary>
            /// 確認：知識
            /// </summary>
            public int KPKnowledge { get; private set; }

            /// <summary>
            /// 確認：思考
            /// </summary>
            public int KPThinking { get; private set; }

            /// <summary>
            /// 確認学習 件数
            /// </summary>
            public int NumberOfDataK { get; private set; }

            /// <summary>
            /// 評価学習 件数
            /// </summary>
            public int NumberOfDataH { get; private set; }

            /// <summary>
            /// 確認学習_知識得点 件数
            /// </summary>
            public int NumberOfDataKC { get; private set; }

            /// <summary>
            /// 確認学習_思考得点 件数
            /// </summary>
            public int NumberOfDataKS { get; private set; }

            /// <summary>
            /// 確認学習_主体的 件数
            /// </summary>
            public int NumberOfDataKI { get; private set; }

            /// <summary>
            /// 確認学習_合計点 件数
            /// </summary>
            public int NumberOfDataKT { get; private set; }

            /// <summary>
            /// 評価学習_知識得点 件数
            /// </summary>
            public int NumberOfDataHC { get; private set; }

            /// <summary>
            /// 評価学習_思考得点 件数
            /// </summary>
            public int NumberOfDataHS { get; private set; }

            /// <summary>
            /// 評価学習_主体的 件数
            /// </summary>
            public int NumberOfDataHI { get; private set; }

            /// <summary>
            /// 評価学習_合計点 件数
            /// </summary>
            public int NumberOfDataHT { get; private set; }


            /// <summary>
            /// 判定計算 満点 評価知識
            /// </summary>
            private int _fullScoreHyoukaKnowledge = 1;

            /// <summary>
            /// 判定計算 満点 評価思考
            /// </summary>
            private int _fullScoreHyoukaThinking = 1;

            /// <summary>
            /// 判定計算 満点 評価主体
            /// </summary>
            private int _fullScoreHyoukaSubjective = 1;

            /// <summary>
            /// 判定計算 満点 確認知識
            /// </summary>
            private int _fullScoreKakuninKnowledge = 1;

            /// <summary>
            /// 判定計算 満点 確認思考
            /// </summary>
            private int _fullScoreKakuninThinking = 1;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="fullScoreHyoukaKnowledge">判定計算 満点 評価知識</param>
            /// <param name="fullScoreHyoukaThinking">判定計算 満点 評価思考</param>
            /// <param name="fullScoreKakuninKnowledge">判定計算 満点 確認知識</param>
            /// <param name="fullScoreKakuninThinking">判定計算 満点 確認思考</param>
            public ViewPointData(int fullScoreHyoukaKnowledge, int fullScoreHyoukaThinking, int fullScoreKakuninKnowledge, int fullScoreKakuninThinking)
            {
                // The Hyouka full scores are read only by GetHyoukaPrintAverage and
                // GetJudgmentABC, and the Kakunin full scores only by GetKakuninPrintAverage. A
                // value of zero or less makes that viewpoint report -1 or an empty judgment. The
                // subjective full score is not a parameter and keeps its initializer value of 1.
                _fullScoreHyoukaKnowledge = fullScoreHyoukaKnowledge;
                _fullScoreHyoukaThinking = fullScoreHyoukaThinking;
                _fullScoreKakuninKnowledge = fullScoreKakuninKnowledge;
                _fullScoreKakuninThinking = fullScoreKakuninThinking;

                // Clear zeroes the counts and the knowledge, thinking and A/B/C tallies before any
                // record is added. It leaves the full scores and the rounding flag unchanged, so
                // an instance can be cleared and refilled with the same settings.
                Clear();
            }

            /// <summary>
            /// 判定計算の丸め処理の有無
            /// </summary>
            /// <param name="flg"></param>
            public void SetRounding(bool flg)
            {
                // Defaults to false and is read only by the two average methods. It decides
                // whether averages become whole numbers; it does not change the sums or the A/B/C
                // judgments.
                _roundingFlg = flg;
            }

            /// <summary>
            /// 初期化
            /// </summary>
            public void Clear()
            {
                HPKnowledge = 0;
                HPThinking = 0;
                // The A, B and C tallies count records, not points; each kept record adds at most
                // one to one of them.
                HPSubjectiveA = 0;
                HPSubjectiveB = 0;
                HPSubjectiveC = 0;
                JDKnowledge = string.Empty;
                JDThinking = string.Empty;
                JDSubjective = string.Empty;
                KPKnowledge = 0;
                KPThinking = 0;
                // NumberOfDataH and NumberOfDataK count every kept record. The HC, HS, HI, KC and
                // KS counts include only the records where that single viewpoint was entered, and
                // those counts are the divisors for the averages.
                NumberOfDataH = 0;
                NumberOfDataK = 0;
                NumberOfDataHC = 0;
                NumberOfDataHS = 0;
                NumberOfDataHI = 0;
                NumberOfDataHT = 0;
                NumberOfDataKC = 0;
                NumberOfDataKS = 0;
                NumberOfDataKI = 0;
                NumberOfDataKT = 0;
            }

            /// <summary>
            /// 評価学習_得点記録を追加
            /// </summary>
            /// <param name="hpKnowledge"></param>
            /// <param name="hpThinking"></param>
            /// <param name="hpSubjective"></param>
            public void AddHyoukaData(int hpKnowledge, int hpThinking, string hpSubjective)
            {
                //-1は未入力 = 集計対象外

                //評価知識、評価思考両者とも未入力は対象外
                if (hpKnowledge == -1 && hpThinking == -1)
                {
                    // A record with neither knowledge nor thinking entered is dropped whole,
                    // including its subjective grade, so it changes no sum and no count.
                    return;
                }

                // Each entered score goes into its own sum and its own count, so the average later
                // divides only by records that had that score. For example, the records (80, -1)
                // and then (60, 70) leave HPKnowledge at 140 over 2 and HPThinking at 70 over 1.
                if (hpKnowledge != -1)
                {
                    HPKnowledge += hpKnowledge;
                    NumberOfDataHC++;
                }

                if (hpThinking != -1)
                {
                    HPThinking += hpThinking;
                    NumberOfDataHS++;
                }

                // Counted once per kept record, even when only one of the two scores was entered.
                NumberOfDataH++;

                // A null or blank subjective grade keeps the record's scores but adds nothing to
                // the A/B/C tallies or to NumberOfDataHI.
                if (string.IsNullOrWhiteSpace(hpSubjective))
                {
                    return;
                }


                // Matching is exact and case-sensitive, so a grade other than "A", "B" or "C"
                // passes all three checks and is not counted. The early returns make sure a record
                // adds to at most one tally.
                if (hpSubjective == "A")
                {
                    HPSubjectiveA++;
                    NumberOfDataHI++;
                    return;
                }

                if (hpSubjective == "B")
                {
                    HPSubjectiveB++;
                    NumberOfDataHI++;
                    return;
                }

                if (hpSubjective == "C")
                {
                    HPSubjectiveC++;
                    NumberOfDataHI++;
                }
            }

            /// <summary>
            /// 確認学習_得点記録を追加
            /// </summary>
            /// <param name="kpKnowledge"></param>
            /// <param name="kpThinking"></param>
            public void AddKakuninData(int kpKnowledge, int kpThinking)
            {
                //-1は未入力 = 集計対象外

                //確認知識、確認思考両者とも未入力は対象外
                if (kpKnowledge == -1 && kpThinking == -1)
                {
                    // Follows the same rule as AddHyoukaData: when both scores are -1 the record
                    // is skipped entirely. This kind of record carries no subjective grade.
                    return;
                }

                // Each sum and its per-viewpoint count move together, so GetKakuninPrintAverage
                // can divide KPKnowledge by NumberOfDataKC.
                if (kpKnowledge != -1)
                {
                    KPKnowledge += kpKnowledge;
                    NumberOfDataKC++;
                }

                if (kpThinking != -1)
                {
                    KPThinking += kpThinking;
                    NumberOfDataKS++;
                }

                // Counts the record once when either score was entered.
                NumberOfDataK++;
            }

            /// <summary>
            /// 表検出行最高点の評価各観点を計算
            /// </summary>
            /// <returns></returns>
            public HyoukaPrintData GetHyoukaPrintAverage()
            {
                // Each viewpoint ends as an average or as -1, which the result uses to mean "no
                // value". The total is then built from those two results.
                double knowl;
                double thinking;
                double total;

                // A full score of zero or less marks the viewpoint as not used, and it gives -1
                // even when scores were recorded.
                if (_fullScoreHyoukaKnowledge > 0)
                {
                    // Checking NumberOfDataHC first keeps the division below from dividing by
                    // zero.
                    if (NumberOfDataHC > 0)
                    {
                        if (_roundingFlg)
                        {
                            Math.Round((double)HPKnowledge / NumberOfDataH, MidpointRounding.AwayFromZero);
                            // With rounding on, a midpoint rounds away from zero and the cast
                            // keeps a whole number. For example, 245 over 2 records is 122.5,
                            // which is stored as 123.
                            knowl = (int)Math.Round((double)HPKnowledge / NumberOfDataHC, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            knowl = (HPKnowledge * 1.0) / NumberOfDataH;
                            // Without rounding the exact mean is kept, so the same 245 over 2
                            // stays 122.5.
                            knowl = (HPKnowledge * 1.0) / NumberOfDataHC;
                        }
                    }
                    else
                    {
                        knowl = -1;
                    }
                }
                else
                {
                    knowl = -1;
                }

                // Thinking goes through the same steps as knowledge, using HPThinking, its own
                // full score and NumberOfDataHS.
                if (_fullScoreHyoukaThinking > 0)
                {
                    if (NumberOfDataHS > 0)
                    {
                        if (_roundingFlg)
                        {
                            Math.Round((double)HPThinking / NumberOfDataH, MidpointRounding.AwayFromZero);
                            // For example, HPThinking 7 over NumberOfDataHS 2 is 3.5, which
                            // becomes 4 with rounding.
                            thinking = (int)Math.Round((double)HPThinking / NumberOfDataHS, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            thinking = (HPThinking * 1.0) / NumberOfDataH;
                            thinking = (HPThinking * 1.0) / NumberOfDataHS;
                        }
                    }
                    else
                    {
                        thinking = -1;
                    }
                }
                else
                {
                    thinking = -1;
                }

                if (_fullScoreHyoukaSubjective > 0 && NumberOfDataHI > 0)
                {
                    if (_roundingFlg)
                    {
                        Math.Round((double)HPSubjective / NumberOfDataH, MidpointRounding.AwayFromZero);

                        double subjective = (int)Math.Round((double)HPSubjective / NumberOfDataHI, MidpointRounding.AwayFromZero);
                    }
                    else
                    {
                        double ddd = (HPSubjective * 1.0) / NumberOfDataH;
                        double aaa = (HPSubjective * 1.0) / NumberOfDataHI;
                    }
                }

                // The total adds up only the viewpoints that have a value. Both present gives
                // their sum, one present gives that one, and none gives -1. For example, knowledge
                // 123 with thinking -1 gives a total of 123.
                if (knowl != -1 && thinking != -1)
                {
                    total = knowl + thinking;
                }
                else if (knowl == -1 && thinking == -1)
                {
                    total = -1;
                }
                else if (knowl != -1)
                {
                    total = knowl;
                }
                else
                {
                    //(thinking != -1)
                    total = thinking;
                }

                return new HyoukaPrintData
                {
                    Knowledge = knowl,
                    Thinking = thinking,
                    Total = total,
                };
            }

            /// <summary>
            /// 表検出行最高点の確認各観点を計算
            /// </summary>
            /// <returns></returns>
            public KakuninPrintData GetKakuninPrintAverage()
            {
                // Works like GetHyoukaPrintAverage but on the Kakunin sums and counts, with no
                // subjective viewpoint. Here too -1 stands for a viewpoint with no records or with
                // a full score of zero or less.
                double knowl;
                double thinking;
                double total;

                if (_fullScoreKakuninKnowledge > 0)
                {
                    // Checking NumberOfDataKC first keeps the division below from dividing by
                    // zero.
                    if (NumberOfDataKC > 0)
                    {
                        if (_roundingFlg)
                        {
                            Math.Round((double)KPKnowledge / NumberOfDataK, MidpointRounding.AwayFromZero);
                            // For example, KPKnowledge 17 over NumberOfDataKC 2 is 8.5, which
                            // becomes 9 with rounding and stays 8.5 without it.
                            knowl = (int)Math.Round((double)KPKnowledge / NumberOfDataKC, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            knowl = (KPKnowledge * 1.0) / NumberOfDataK;
                            knowl = (KPKnowledge * 1.0) / NumberOfDataKC;
                        }
                    }
                    else
                    {
                        knowl = -1;
                    }
                }
                else
                {
                    knowl = -1;
                }

                if (_fullScoreKakuninThinking > 0)
                {
                    // Guarded by NumberOfDataKS, the count of records with a thinking score, for
                    // the same divide-by-zero reason.
                    if (NumberOfDataKS > 0)
                    {
                        if (_roundingFlg)
                        {
                            Math.Round((double)KPThinking / NumberOfDataK, MidpointRounding.AwayFromZero);
                            thinking = (int)Math.Round((double)KPThinking / NumberOfDataKS, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            thinking = (KPThinking * 1.0) / NumberOfDataK;
                            thinking = (KPThinking * 1.0) / NumberOfDataKS;
                        }
                    }
                    else
                    {
                        thinking = -1;
                    }
                }
                else
                {
                    thinking = -1;
                }

                // Uses the same total rule as the Hyouka version: the sum of both, the single
                // present one, or -1 when neither has a value.
                if (knowl != -1 && thinking != -1)
                {
                    total = knowl + thinking;
                }
                else if (knowl == -1 && thinking == -1)
                {
                    total = -1;
                }
                else if (knowl != -1)
                {
                    total = knowl;
                }
                else
                {
                    //(thinking != -1)
                    total = thinking;
                }

                return new KakuninPrintData
                {
                    Knowledge = knowl,
                    Thinking = thinking,
                    Total = total,
                };
            }

            /// <summary>
            /// 表検出行最高点のABCを判定
            /// </summary>
            /// <returns></returns>
            public JudgmentData GetJudgmentABC()
            {
                //「知識・技能」「思考・判断・表現」「主体的に学習に取り組む態度」
                string[] judge = { string.Empty, string.Empty, string.Empty };

                // Both calls return the thresholds 80 and 50, which are compared below against a
                // percentage of the possible score.
                int[] boundaryOfKnowledge = GetABCBoundaryValue(1);
                int[] thinkingBoundary = GetABCBoundaryValue(2);

                // The percentage is the score sum divided by full score times the number of
                // records with a knowledge score, all times 100. For example, with a full score of
                // 100 and NumberOfDataHC 2, a sum of 170 gives 85 and an A, 120 gives 60 and a B,
                // and 90 gives 45 and a C. Without data, or with a full score of zero or less, the
                // judgment stays empty.
                if (HPKnowledge != -1 && _fullScoreHyoukaKnowledge > 0 && NumberOfDataHC > 0)
                {
                    // The thresholds are inclusive, so exactly 80 percent is an A and exactly 50
                    // percent is a B.
                    if ((double)HPKnowledge * 100 / (_fullScoreHyoukaKnowledge * NumberOfDataHC) >= boundaryOfKnowledge[0])
                    {
                        judge[0] = "A";
                    }
                    else if ((double)HPKnowledge * 100 / (_fullScoreHyoukaKnowledge * NumberOfDataHC) >= boundaryOfKnowledge[1])
                    {
                        judge[0] = "B";
                    }
                    else
                    {
                        judge[0] = "C";
                    }
                }

                // Thinking uses the same rule with HPThinking, its own full score and
                // NumberOfDataHS, so neither viewpoint's judgment depends on the other's data.
                if (HPThinking != -1 && _fullScoreHyoukaThinking > 0 && NumberOfDataHS > 0)
                {
                    if ((double)HPThinking * 100 / (_fullScoreHyoukaThinking * NumberOfDataHS) >= thinkingBoundary[0])
                    {
                        judge[1] = "A";
                    }
                    else if ((double)HPThinking * 100 / (_fullScoreHyoukaThinking * NumberOfDataHS) >= thinkingBoundary[1])
                    {
                        judge[1] = "B";
                    }
                    else
                    {
                        judge[1] = "C";
                    }
                }

                // The third judgment is returned as an empty string in every case.
                judge[2] = string.Empty;

                return new JudgmentData
                {
                    JudgementKnowledge = judge[0],
                    JudgementThinking = judge[1],
                    JudgementSubjective = judge[2],
                };
            }

            /// <summary>
            /// 判定値お境界値を取得
            /// </summary>
            /// <param name="viewType">観点タイプ</param>
            /// <returns>判定境界値</returns>
            private int[] GetABCBoundaryValue(int viewType)
            {
                // The same pair is returned for every viewType. Index 0 is the lowest percentage
                // for an A and index 1 the lowest for a B; anything below that is a C.
                int[] retArray = { 80, 50 };

                // A new array is built on each call, so a caller that changes it does not affect
                // later judgments.
                return retArray;
            }
        }

        /// <summary>
        /// 判定データ
        /// </summary>
        private class JudgmentData
        {
            /// <summary>
            /// 知識
            /// </summary>
            public string JudgementKnowledge { get; set; } = string.Empty;

            /// <summary>
            /// 思考
            /// </summary>
            public string JudgementThinking { get; set; } = string.Empty;

            /// <summary>
            /// 主体的
            /// </summary>
            public string JudgementSubjective { get; set; } = string.Empty;
        }

        /// <summary>
        /// 観点別学習状況(評価出力データ)
        /// </summary>
        private class HyoukaPrintData
        {
            /// <summary>
            /// 知識
            /// </summary>
            public double Knowledge { get; set; }

            /// <summary>
            /// 思考
            /// </summary>
            public double Thinking { get; set; }

            /// <summary>
            /// 主体的
            /// </summary>
            public double Subjective { get; set; }

            /// <summary>
            /// 合計点
            /// </summary>
            public double Total { get; set; }
        }

        /// <summary>
        /// 観点別学習状況(確認出力データ)
        /// </summary>
        private class KakuninPrintData
        {
            /// <summary>
            /// 知識
            /// </summary>
            public double Knowledge { get; set; }

            /// <summary>
            /// 思考
            /// </summary>
            public double Thinking { get; set; }

            /// <summary>
            /// 合計点
            /// </summary>
            public double Total { get; set; }
        }

        /// <summary>
        /// 観点集計
        /// </summary>
        private class AverageScore
        {
            /// <summary>
            /// 知識合計得点
            /// </summary>
            public AverageScoreData sKnowScore = new AverageScoreData();

            /// <summary>
            /// 思考合計得点
            /// </summary>
            public AverageScoreData sThinScore = new AverageScoreData();

            /// <summary>
            /// 主体合計得点
            /// </summary>
            public AverageScoreData sSubjScore = new AverageScoreData();

            /// <summary>
            /// 合計得点
            /// </summary>
            public AverageScoreData sTotaScore = new AverageScoreData();

            /// <summary>
            /// 知識判定
            /// </summary>
            public AverageScoreData KnowJudge = new AverageScoreData();

            /// <summary>
            /// 思考判定
            /// </summary>
            public AverageScoreData ThinJudge = new AverageScoreData();

            /// <summary>
            /// 主体判定
            /// </summary>
            public AverageScoreData SubjJudge = new AverageScoreData();

            /// <summary>
            /// 平均値データ
            /// </summary>
            public struct AverageScoreData
            {
                /// <summary>
                /// 合計
                /// </summary>
                public double sum;
                /// <summary>
                /// 件数
                /// </summary>
                public int number;
            }
        }

        /// <summary>
        /// Because this is a struct, a default SumScore has every score at 0 and its three judgment
        /// strings null, not string.Empty as in JudgmentData.
        /// </summary>
        private struct SumScore
        {
            /// <summary>
            /// 知識合計得点
            /// </summary>
            public double sKnowScore;

            /// <summary>
            /// 思考合計得点
            /// </summary>
            public double sThinScore;

            /// <summary>
            /// 主体合計得点
            /// </summary>
            public double sSubjScore;

            /// <summary>
            /// 合計得点
            /// </summary>
            public double sTotaScore;

            /// <summary>
            /// 知識判定
            /// </summary>
            public string KnowJudge;

            /// <summary>
            /// 思考判定
            /// </summary>
            public string ThinJudge;

            /// <summary>
            /// 主体判定
            /// </summary>
            public string SubjJudge;
        }
    }
}
