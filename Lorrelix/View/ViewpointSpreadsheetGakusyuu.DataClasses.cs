/*
 * Holds the nested data types of the ViewpointSpreadsheetGakusyuu user control: plain string
 * holders for spreadsheet header, row, column and matrix cells, a column show/hide descriptor, and
 * a per-key score aggregator with its result types. AggregateViewPoint keeps one ViewPointData per
 * integer key, and a key must first be registered with RegisterTarget, which fixes its four full
 * scores and rounding flag, before the Add and Get calls for it do anything. ViewPointData adds up
 * surface and backside knowledge and thinking points, treating -1 as no value, and turns them into
 * averages, totals and A/B/C judgments returned in small result objects. The remaining classes and
 * structs carry sums, counts and strings.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using FenteRix;
using Lorrelix.Model;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Controls;
namespace Lorrelix.View {
	/// <summary>
	/// ViewpointSpreadsheetGakusyuu.xaml の相互作用ロジック
	/// </summary>
	public partial class ViewpointSpreadsheetGakusyuu : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// ExcelDataFix:表頭
        /// </summary>
        public class ExcelDataFix
        {
            /// <summary>
            /// Every field is a public string with no initializer, so each stays null until
            /// assigned; the class stores values as text and has no behavior of its own.
            /// </summary>
            public string grade;
            public string subject;
            public string title;
            public string full;
            public string cls;
            public string sex;
            public string number;
            public string name;
            public string dArea;
            public string semester;
            public string unit;
            public string uName;
            public string surface;
            public string kind1;
            public string kind2;
            public string total;
            public string perspective;

            public ExcelDataFix()
            {
            }
        }

        /// <summary>
        /// ExcelDataRow:表側
        /// </summary>
        public class ExcelDataRow
        {
            /// <summary>
            /// Same pattern as ExcelDataFix: public string fields that stay null until set,
            /// repeating the cls, sex, number, name, kind and total fields of ExcelDataFix.
            /// </summary>
            public string cls;
            public string sex;
            public string number;
            public string name;
            public string kind1;
            public string kind2;
            public string total;

            public ExcelDataRow()
            {
            }

        }

        /// <summary>
        /// ExcelDataColumn:表頭
        /// </summary>
        public class ExcelDataColumn
        {
            /// <summary>
            /// The fore, back, total, gray and full fields come in groups suffixed 1, 2 and T, the
            /// same suffixes used by the score fields of ExcelDataMatrix.
            /// </summary>
            public string dArea;
            public string semester;
            public string unit;
            public string uName;
            public string fore1;
            public string back1;
            public string total1;
            public string gray1;
            public string full1F;
            public string full1B;
            public string full1T;
            public string gray2;
            public string full2F;
            public string full2B;
            public string full2T;
            public string gray3;
            public string fullTF;
            public string fullTB;
            public string fullTT;
            public string gray4;
            public string fore2;
            public string back2;
            public string total2;
            public string judge;

            public ExcelDataColumn()
            {
            }

        }
        /// <summary>
        /// ExcelDataMatrix:表頭
        /// </summary>
        public class ExcelDataMatrix
        {
            /// <summary>
            /// Scores are grouped by 1, 2 and T with F, B, T and J endings, lining up with the
            /// full1F to fullTT fields of ExcelDataColumn; all are stored as strings.
            /// </summary>
            public string score1F;
            public string score1B;
            public string score1T;
            public string score1J;
            public string score2F;
            public string score2B;
            public string score2T;
            public string score2J;
            public string scoreTF;
            public string scoreTB;
            public string scoreTT;
            public string scoreTJ;
            public ExcelDataMatrix()
            {
            }
        }

        /// <summary>
        /// ExcelData:エクセルデータ全部
        /// </summary>
        public class ExcelData
        {
            /// <summary>
            /// The constructor creates neither fix nor any of the three lists, so each is null
            /// until the caller assigns it.
            /// </summary>
            public ExcelDataFix fix;

            public List<ExcelDataRow> row;

            public List<ExcelDataColumn> column;

            public List<ExcelDataMatrix> matrix;

            public ExcelData()
            {
            }
        }

        /// <summary>
        /// ColumnOnOffInfo
        /// </summary>
        private class ColumnOnOffInfo
        {
            /// <summary>
            /// StackPanelName
            /// </summary>
            public string? StackPanelName { get; set; } = null;

            /// <summary>
            /// CheckOnName
            /// </summary>
            public string? CheckOnName { get; set; } = null;

            /// <summary>
            /// CheckOffName
            /// </summary>
            public string? CheckOffName { get; set; } = null;

            /// <summary>
            /// ListOnColumn
            /// </summary>
            public List<string>? ListOnColumn { get; set; } = null;

            /// <summary>
            /// ListOffColumn
            /// </summary>
            public List<string>? ListOffColumn { get; set; } = null;
            /// <summary>
            /// Unlike the documented properties above, name has no initializer and stays null until
            /// set, while number starts at 0 and check at false.
            /// </summary>
            public bool check { get; set; } = false;
            public string name { get; set; }
            public int number { get; set; }
        }

        /// <summary>
        /// Routes every call by integer key to its own ViewPointData. The Add and Get-average
        /// methods return 0 on success and 1 when the key is not registered, while RegisterTarget
        /// returns 1 for a key that already exists.
        /// </summary>
        private class AggregateViewPoint
        {
            /// <summary>
            /// 個人特定キー(クラス番号)と評価観点データの辞書
            /// </summary>
            private Dictionary<int, ViewPointData>? _dicViewPointData;

            public AggregateViewPoint()
            {
                // The dictionary is created here and never reassigned, so Clear and the lookups
                // below do not meet a null field despite its nullable declaration.
                _dicViewPointData = new Dictionary<int, ViewPointData>();
            }

            public void Clear()
            {
                // Drops every key together with its sums, counts and full scores, so
                // RegisterTarget must run again before any data can be added for a key.
                _dicViewPointData.Clear();
            }

            public int GetCount()
            {
                return _dicViewPointData.Count;
            }

            public int RegisterTarget(int key, int fullScoreSurfaceKnowledge, int fullScoreSurfaceThinking, int fullScoreBacksideKnowledge, int fullScoreBacksideThinking, bool rounding = false)
            {
                // A duplicate key leaves the existing entry untouched, including its full scores,
                // rounding flag and sums; the new arguments are discarded.
                if (_dicViewPointData.ContainsKey(key))
                {
                    return 1;
                }

                ViewPointData viewPointData = new ViewPointData(fullScoreSurfaceKnowledge, fullScoreSurfaceThinking, fullScoreBacksideKnowledge, fullScoreBacksideThinking);

                // The rounding flag only affects the surface and backside averages; GetTotalPrint
                // and GetJudgmentABC work on the unrounded sums.
                viewPointData.SetRounding(rounding);

                // 登録
                _dicViewPointData.Add(key, viewPointData);

                return 0;
            }

            public int GetSurfacePrintNumbers(int key)
            {
                // An unknown key yields 0, the same value as a registered key with no surface
                // data, so the result alone cannot tell the two apart.
                if (_dicViewPointData.ContainsKey(key) == false)
                {
                    return 0;
                }

                // 表面に印がつけられた人数
                return _dicViewPointData[key].NumberOfDataSF;
            }

            public int GetBacksidePrintNumbers(int key)
            {
                // Same rule as the surface count: an unknown key gives 0.
                if (_dicViewPointData.ContainsKey(key) == false)
                {
                    return 0;
                }

                // 裏面に印がつけられた人数
                return _dicViewPointData[key].NumberOfDataBS;
            }

            public int AddSurfaceData(int key, int hpKnowledge, int hpThinking)
            {
                // An unknown key is reported with 1 and the values are dropped; nothing is
                // registered automatically.
                if (_dicViewPointData.ContainsKey(key) == false)
                {
                    return 1;
                }

                _dicViewPointData[key].AddSurfaceData(hpKnowledge, hpThinking);

                return 0;
            }

            public int AddBacksideData(int key, int kpKnowledge, int kpThinking)
            {
                if (_dicViewPointData.ContainsKey(key) == false)
                {
                    return 1;
                }

                _dicViewPointData[key].AddBacksideData(kpKnowledge, kpThinking);

                return 0;
            }

            /// <summary>
            /// Each call adds the positive surface and backside knowledge full scores once more, so
            /// the number of calls decides the denominator later used by GetJudgmentABC.
            /// </summary>
            public int AddKnowledgeFullScore(int key)
            {
                if (_dicViewPointData.ContainsKey(key) == false)
                {
                    return 1;
                }

                _dicViewPointData[key].AddKnowledgeFullScore();

                return 0;
            }

            /// <summary>
            /// Same as AddKnowledgeFullScore, for the thinking full scores.
            /// </summary>
            public int AddThinkingFullScore(int key)
            {
                if (_dicViewPointData.ContainsKey(key) == false)
                {
                    return 1;
                }

                _dicViewPointData[key].AddThinkingFullScore();

                return 0;
            }

            public int GetSurfacePrintAverage(int key, out SurfacePrintData hyoukaPrintData)
            {
                if (_dicViewPointData.ContainsKey(key) == false)
                {
                    // On an unknown key the out value is a fresh object whose fields are 0 rather
                    // than the -1 no-data marker, so callers must check the return code before
                    // reading it.
                    hyoukaPrintData = new SurfacePrintData();
                    return 1;
                }

                ViewPointData data = _dicViewPointData[key];

                hyoukaPrintData = data.GetSurfacePrintAverage();

                return 0;
            }

            public int GetBacksidePrintAverage(int key, out BacksidePrintData kakuninPrintData)
            {
                if (_dicViewPointData.ContainsKey(key) == false)
                {
                    // Same fallback as the surface case: zero-filled object and result 1.
                    kakuninPrintData = new BacksidePrintData();
                    return 1;
                }

                ViewPointData data = _dicViewPointData[key];

                kakuninPrintData = data.GetKakuninPrintAverage();

                return 0;
            }
            public int GetTotalPrint(int key, out TotalPrintData totalPrintData)
            {
                if (_dicViewPointData.ContainsKey(key) == false)
                {
                    // Zero-filled fallback here as well, which differs from the -1 totals a
                    // registered key with no data returns.
                    totalPrintData = new TotalPrintData();
                    return 1;
                }

                ViewPointData data = _dicViewPointData[key];

                totalPrintData = data.GetTotalPrint();

                return 0;
            }

            /// <summary>
            /// GetJudgmentABC
            /// </summary>
            /// <param name="key">key</param>
            /// <param name="judgmentData">judgmentData</param>
            /// <returns>result</returns>
            public int GetJudgmentABC(int key, out JudgmentData judgmentData)
            {
                if (_dicViewPointData.ContainsKey(key) == false)
                {
                    // The fallback judgments are empty strings, the same as a registered key whose
                    // parts had no data.
                    judgmentData = new JudgmentData();
                    return 1;
                }

                ViewPointData data = _dicViewPointData[key];

                judgmentData = data.GetJudgmentABC();

                return 0;
            }
        }

        /// <summary>
        /// Per-key accumulator. The SF and BS properties hold surface and backside point sums,
        /// NumberOfDataSF and NumberOfDataBS count add calls that carried at least one value, the
        /// TO sums combine both sides with -1 meaning nothing added yet, and the TO full scores
        /// grow with each full-score call.
        /// </summary>
        private class ViewPointData
        {
            public int SFKnowledge { get; private set; }

            public int SFThinking { get; private set; }

            public int BSKnowledge { get; private set; }

            public int BSThinking { get; private set; }

            public double TOKnowledge { get; private set; }

            public double TOThinking { get; private set; }

            public int NumberOfDataBS { get; private set; }

            public int NumberOfDataSF { get; private set; }

            public int TOKnowledgeFullScore { get; private set; }

            public int TOThinkingFullScore { get; private set; }


            /// <summary>
            /// The initial 1 values are always replaced by the constructor; a full score of 0 or
            /// less marks that part as not scored, which makes its average -1 and keeps it out of
            /// the full-score totals.
            /// </summary>
            private int _fullScoreSurfaceKnowledge = 1;

            private int _fullScoreSurfaceThinking = 1;

            private int _fullScoreBacksideKnowledge = 1;

            private int _fullScoreBacksideThinking = 1;

            private bool _roundingFlg;

            public ViewPointData(int fullScoreSurfaceKnowledge, int fullScoreSurfaceThinking, int fullScoreBacksideKnowledge, int fullScoreBacksideThinking)
            {
                _fullScoreSurfaceKnowledge = fullScoreSurfaceKnowledge;
                _fullScoreSurfaceThinking = fullScoreSurfaceThinking;
                _fullScoreBacksideKnowledge = fullScoreBacksideKnowledge;
                _fullScoreBacksideThinking = fullScoreBacksideThinking;

                // Clear sets the sums and counts to 0 and the TO sums to -1, the no-data marker
                // tested by GetTotalPrint and GetJudgmentABC.
                Clear();
            }

            public void SetRounding(bool flg)
            {
                _roundingFlg = flg;
            }

            public void Clear()
            {
                SFKnowledge = 0;
                SFThinking = 0;

                BSKnowledge = 0;
                BSThinking = 0;

                // -1 rather than 0, so a key with no data at all can be told apart from one whose
                // points add up to 0.
                TOKnowledge = -1;
                TOThinking = -1;

                NumberOfDataSF = 0;
                NumberOfDataBS = 0;

                TOKnowledgeFullScore = 0;
                TOThinkingFullScore = 0;
            }

            public void AddSurfaceData(int hpKnowledge, int hpThinking)
            {
                // -1 marks a missing value; when both values are missing the call is ignored and
                // NumberOfDataSF does not grow.
                if (hpKnowledge == -1 && hpThinking == -1)
                {
                    return;
                }

                if (hpKnowledge != -1)
                {
                    SFKnowledge += hpKnowledge;

                    // The first real value replaces the -1 marker with 0 before adding, so -1
                    // followed by 6 gives 6, not 5.
                    if (TOKnowledge == -1)
                    {
                        TOKnowledge = 0;
                    }

                    TOKnowledge += hpKnowledge;
                }

                if (hpThinking != -1)
                {
                    SFThinking += hpThinking;

                    if (TOThinking == -1)
                    {
                        TOThinking = 0;
                    }

                    TOThinking += hpThinking;
                }

                // Counted once per call that had at least one value, so a call carrying only a
                // thinking value still raises the divisor of the surface knowledge average.
                NumberOfDataSF++;
            }

            public void AddBacksideData(int kpKnowledge, int kpThinking)
            {
                if (kpKnowledge == -1 && kpThinking == -1)
                {
                    return;
                }

                // Backside points go into the same TO sums as surface points, so TOKnowledge and
                // TOThinking cover both sides together.
                if (kpKnowledge != -1)
                {
                    BSKnowledge += kpKnowledge;

                    if (TOKnowledge == -1)
                    {
                        TOKnowledge = 0;
                    }

                    TOKnowledge += kpKnowledge;
                }

                if (kpThinking != -1)
                {
                    BSThinking += kpThinking;

                    if (TOThinking == -1)
                    {
                        TOThinking = 0;
                    }

                    TOThinking += kpThinking;
                }

                // Counted once per call with at least one value, as on the surface side.
                NumberOfDataBS++;
            }

            public void AddKnowledgeFullScore()
            {
                // Parts with a full score of 0 or less add nothing; with 20 on the surface and 25
                // on the backside each call adds 45.
                if (_fullScoreSurfaceKnowledge > 0)
                {
                    TOKnowledgeFullScore += _fullScoreSurfaceKnowledge;
                }

                if (_fullScoreBacksideKnowledge > 0)
                {
                    TOKnowledgeFullScore += _fullScoreBacksideKnowledge;
                }
            }

            public void AddThinkingFullScore()
            {
                if (_fullScoreSurfaceThinking > 0)
                {
                    TOThinkingFullScore += _fullScoreSurfaceThinking;
                }

                if (_fullScoreBacksideThinking > 0)
                {
                    TOThinkingFullScore += _fullScoreBacksideThinking;
                }
            }

            /// <summary>
            /// Each part is -1 when its surface full score is not positive or no surface data was
            /// added; otherwise it is the sum divided by NumberOfDataSF, which also keeps the
            /// division away from zero.
            /// </summary>
            public SurfacePrintData GetSurfacePrintAverage()
            {
                double pK = 0;       // 表面知識ポイント(-1の場合あり)
                double pT = 0;       // 表面思考ポイント(-1の場合あり)
                double pS = 0;       // 表面合計ポイント(-1の場合あり)

                //表面知識得点
                if (_fullScoreSurfaceKnowledge > 0)
                {
                    if (NumberOfDataSF > 0)
                    {
                        if (_roundingFlg)
                        {
                            // AwayFromZero sends halves upward for these non-negative values: 5
                            // over 2 is 2.5 and becomes 3, where the default banker's rounding
                            // would give 2.
                            pK = Math.Round(((double)SFKnowledge / (double)NumberOfDataSF), MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            // Multiplying by 1.0 forces floating-point division, so 7 over 2 gives
                            // 3.5 instead of 3.
                            pK = (SFKnowledge * 1.0) / NumberOfDataSF;
                        }
                    }
                    else
                    {
                        pK = -1;
                    }
                }
                else
                {
                    pK = -1;
                }

                //表面思考得点
                if (_fullScoreSurfaceThinking > 0)
                {
                    if (NumberOfDataSF > 0)
                    {
                        if (_roundingFlg)
                        {
                            pT = Math.Round(((double)SFThinking / (double)NumberOfDataSF), MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            pT = (SFThinking * 1.0) / NumberOfDataSF;
                        }
                    }
                    else
                    {
                        pT = -1;
                    }
                }
                else
                {
                    pT = -1;
                }

                // Adds only the parts that are 0 or more: 3.5 and 2 give 5.5, 3.5 and -1 give 3.5,
                // and two -1 values give -1.
                if ((0 <= pK) && (0 <= pT))
                {
                    pS = pK + pT;
                }
                else if ((pK < 0) && (pT < 0))
                {
                    pS = -1;
                }
                else if (0 <= pK)
                {
                    pS = pK;
                }
                else
                {
                    pS = pT;
                }

                return new SurfacePrintData()
                {
                    Knowledge = pK,
                    Thinking = pT,
                    Total = pS
                };
            }

            /// <summary>
            /// Mirrors GetSurfacePrintAverage over the backside sums and NumberOfDataBS, with the
            /// same -1 rules and the same rounding choice.
            /// </summary>
            public BacksidePrintData GetKakuninPrintAverage()
            {
                double pK = 0;       // 裏面知識ポイント(-1の場合あり)
                double pT = 0;       // 裏面思考ポイント(-1の場合あり)
                double pS = 0;       // 裏面合計ポイント(-1の場合あり)

                //裏面知識得点
                if (_fullScoreBacksideKnowledge > 0)
                {
                    if (NumberOfDataBS > 0)
                    {
                        if (_roundingFlg)
                        {
                            pK = Math.Round(((double)BSKnowledge / (double)NumberOfDataBS), MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            pK = (BSKnowledge * 1.0) / NumberOfDataBS;
                        }
                    }
                    else
                    {
                        pK = -1;
                    }
                }
                else
                {
                    pK = -1;
                }

                //裏面思考得点
                if (_fullScoreBacksideThinking > 0)
                {
                    if (NumberOfDataBS > 0)
                    {
                        if (_roundingFlg)
                        {
                            pT = Math.Round(((double)BSThinking / (double)NumberOfDataBS), MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            pT = (BSThinking * 1.0) / (double)NumberOfDataBS;
                        }
                    }
                    else
                    {
                        pT = -1;
                    }
                }
                else
                {
                    pT = -1;
                }

                // Same combination rule as the surface total: only non-negative parts are added,
                // -1 when neither is.
                if ((0 <= pK) && (0 <= pT))
                {
                    pS = pK + pT;
                }
                else if ((pK < 0) && (pT < 0))
                {
                    pS = -1;
                }
                else if (0 <= pK)
                {
                    pS = pK;
                }
                else
                {
                    pS = pT;
                }

                return new BacksidePrintData()
                {
                    Knowledge = pK,
                    Thinking = pT,
                    Total = pS
                };
            }
            /// <summary>
            /// Uses the combined TO sums directly, with no division by a count and no rounding, so
            /// these are totals rather than averages.
            /// </summary>
            public TotalPrintData GetTotalPrint()
            {
                TotalPrintData totalPrintData = new TotalPrintData()
                {
                    Knowledge = TOKnowledge,
                    Thinking = TOThinking
                };

                // A -1 part stays -1 in its own field; Total adds only parts that are 0 or more,
                // so 12 and -1 give 12, and two -1 parts give -1.
                if ((TOKnowledge < 0) && (TOThinking < 0))
                {
                    totalPrintData.Total = -1;
                }
                else if ((0 <= TOKnowledge) && (0 <= TOThinking))
                {
                    totalPrintData.Total = TOKnowledge + TOThinking;
                }
                else if (0 <= TOKnowledge)
                {
                    totalPrintData.Total = TOKnowledge;
                }
                else
                {
                    totalPrintData.Total = TOThinking;
                }

                return totalPrintData;
            }

            /// <summary>
            /// GetJudgmentABC
            /// </summary>
            /// <returns></returns>
            public JudgmentData GetJudgmentABC()
            {
                // Index 0 holds the knowledge judgment and index 1 the thinking one; a part stays
                // empty when it has no data or no positive full score.
                string[] judge = new string[2];

                judge[0] = string.Empty;
                judge[1] = string.Empty;

                // Index 0 of each array is the A boundary and index 1 the B boundary, both in
                // percent.
                int[] knowABC_Percent = this.GetABCBoundaryValue((int)Define.ViewType.知識);
                int[] thinABC_Percent = this.GetABCBoundaryValue((int)Define.ViewType.思考);

                if (TOKnowledge != -1 && TOKnowledgeFullScore > 0)
                {
                    // TOKnowledge is a double, so the division is not truncated: 36 of 45 gives
                    // 80.0, which meets the A boundary of 80; 22 of 45 gives about 48.9, below 50,
                    // so C.
                    if (TOKnowledge / TOKnowledgeFullScore * 100.0 >= knowABC_Percent[0])
                    {
                        judge[0] = "A";
                    }
                    else if (TOKnowledge / TOKnowledgeFullScore * 100.0 >= knowABC_Percent[1])
                    {
                        judge[0] = "B";
                    }
                    else
                    {
                        judge[0] = "C";
                    }
                }

                if (TOThinking != -1 && TOThinkingFullScore > 0)
                {
                    // The thinking share is judged against its own boundaries in the same way,
                    // e.g. 30 of 50 gives 60 percent, which is B.
                    if (TOThinking / TOThinkingFullScore * 100.0 >= thinABC_Percent[0])
                    {
                        judge[1] = "A";
                    }
                    else if (TOThinking / TOThinkingFullScore * 100.0 >= thinABC_Percent[1])
                    {
                        judge[1] = "B";
                    }
                    else
                    {
                        judge[1] = "C";
                    }
                }

                return new JudgmentData()
                {
                    JudgementKnowledge = judge[0],
                    JudgementThinking = judge[1]
                };
            }

            /// <summary>
            /// Builds a new array on each call holding 80 for A and 50 for B, so a caller that
            /// changes the returned array does not affect later judgments.
            /// </summary>
            private int[] GetABCBoundaryValue(int viewType)
            {
                int[] valueABC = new int[2];

                valueABC[0] = 80;
                valueABC[1] = 50;

                return valueABC;
            }
        } // class ViewPointData

        /// <summary>
        /// An empty string means no judgment could be made for that part.
        /// </summary>
        private class JudgmentData
        {
            public string JudgementKnowledge { get; set; } = string.Empty;
            public string JudgementThinking { get; set; } = string.Empty;
        }

        /// <summary>
        /// A -1 in any field means the part had no data or was not scored; otherwise the values are
        /// averages per counted entry.
        /// </summary>
        private class SurfacePrintData
        {
            public double Knowledge { get; set; }
            public double Thinking { get; set; }
            public double Total { get; set; }
        }

        /// <summary>
        /// Same meaning as SurfacePrintData, filled from the backside sums.
        /// </summary>
        private class BacksidePrintData
        {
            public double Knowledge { get; set; }
            public double Thinking { get; set; }
            public double Total { get; set; }
        }
        /// <summary>
        /// Knowledge and Thinking here are combined sums of both sides, not averages, with -1 for a
        /// part that received no data.
        /// </summary>
        private class TotalPrintData
        {
            public double Knowledge { get; set; }
            public double Thinking { get; set; }
            public double Total { get; set; }
        }
        /// <summary>
        /// Pairs each of the knowledge and thinking values with its own count in KnowNum and
        /// ThinNum.
        /// </summary>
        private class JudgeScore
        {
            public double Knowledge { get; set; }

            public double Thinking { get; set; }

            public int KnowNum { get; set; }

            public int ThinNum { get; set; }
        }
        private class AverageScore // 各平均評価点
        {
            /// <summary>
            /// Pairs a sum with a count, so an average can be taken as sum over number once number
            /// is above 0.
            /// </summary>
            public struct AverageScoreData
            {
                public double sum;
                public int number;
            }

            /// <summary>
            /// AverageScoreData is a struct, so copying a field into a local and changing the local
            /// leaves this field unchanged; updates must be made on the field itself.
            /// </summary>
            public AverageScoreData sKnowScore;

            public AverageScoreData sThinScore;

            public AverageScoreData sTotaScore;

            public AverageScoreData bKnowScore;

            public AverageScoreData bThinScore;

            public AverageScoreData bTotaScore;

            public AverageScoreData tKnowScore;

            public AverageScoreData tThinScore;

            public AverageScoreData tTotaScore;

            /// <summary>
            /// The three Judge fields use the same sum and count pair as the score fields.
            /// </summary>
            public AverageScoreData KnowJudge;

            public AverageScoreData ThinJudge;

            public AverageScoreData SubjJudge;
        }

        /// <summary>
        /// A value type: assignment and parameter passing copy all twelve fields, and the three
        /// Judge strings default to null rather than empty.
        /// </summary>
        private struct SumScore
        {
            public double sKnowScore;
            public double sThinScore;
            public double sTotaScore;
            public double bKnowScore;
            public double bThinScore;
            public double bTotaScore;
            public double tKnowScore;
            public double tThinScore;
            public double tTotaScore;
            public string KnowJudge;
            public string ThinJudge;
            public string SubjJudge;
        }

    }
}
