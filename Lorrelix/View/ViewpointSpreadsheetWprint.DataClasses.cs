/*
 * Nested helper types for the viewpoint spreadsheet fall into two groups: plain string-field
 * records that make up one ExcelData set, and a layer that averages scores and derives A/B/C
 * judgments. AggregateViewPoint maps an int key to one ViewPointData accumulator. RegisterTarget
 * must run for a key before its Add calls count, and every Add or Get call returns 1 instead of
 * throwing for an unknown key. ViewPointData keeps separate running sums and record counts for
 * Hyouka records and Kakunin records, and turns them into averages, using -1 to mark a viewpoint
 * with no value. JudgmentData, HyoukaPrintData and KakuninPrintData carry those results back,
 * while the remaining score classes hold only sums, counts and judgment strings.
 */
using ClosedXML.Excel;
using Newtonsoft.Json;
using Lorrelix.Model;
using FenteRix;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Lorrelix.View
{
    /// <summary>
    /// ViewpointSpreadsheetWprint.xaml の相互作用ロジック
    /// </summary>
    public partial class ViewpointSpreadsheetWprint : UserControl
    {
        /// <summary>
        /// The defaults 80 and 50 are the same A and B boundaries that
        /// ViewPointData.GetABCBoundaryValue returns as literals, so changing one pair does not
        /// change the other.
        /// </summary>
        public class BorderScore
        {
            public int AB { get; set; } = 80;
            public int BC { get; set; } = 50;
        }

        public class ExcelDataFix
        {
            /// <summary>
            /// Every field here is a string with no initializer, so a field that is never assigned
            /// stays null.
            /// </summary>
            public string grade;                //学年
            public string subject;              //科目名
            public string title;                //タイトル
            public string full;                 //評価材料満点
            public string cls;                  //組
            public string sex;                  //性別
            public string number;               //番号
            public string name;                 //氏名
            public string dArea;                //表示範囲
            public string semester;             //学期
            public string unit;                 //単元
            public string uName;                //単元名
            public string surface;              //観点
            public string kind1;                //観点の種類→観点名
            public string kind2;                //観点の種類2
            public string total;                //総合得点
            public string perspective;          //観点名書き込み欄
        }

        public class ExcelDataRow
        {
            public string cls;                  //組
            public string sex;                  //性別
            public string number;               //番号
            public string name;                 //氏名
            public string kind1;                //知識・技能
            public string kind2;                //思考
            public string kind3;                //主体的
            public string total;                //合計

        }

        public class ExcelDataColumn
        {
            public string dArea;                //表示範囲
            public string semester;             //学期
            public string unit;                 //単元
            public string uName;                //単元名
            public string eva1;                 //評価材料
            public string gray1;                //知技　満点(TestON)
            public string veri1;                //知技　達成水準(TestON)
            public string full1E;               //知技　満点(TestON)(印刷なのに違う名前)
            public string gray2;                //思考　満点(TestON)
            public string full1V;               //知技　達成水準(TestON)(印刷なのに違う名前)
            public string full2E;               //思考　満点(TestOFF)
            public string gray3;                //知技　満点(TestOFF)
            public string full2V;               //思考　達成水準(TestOFF)
            public string fullTE;               //合計　満点(TestOFF)
            public string gray4;                //思考　満点(TestOFF)
            public string fullTV;               //合計　達成水準(TestOFF)
            public string eva2;                 //評価
            public string judge;                //主体的　判定（資料観点の2ではなく）
            public string veri2;                //主体的（未使用）
        }

        public class ExcelDataMatrix
        {
            public string score1E;              //知技(OnTest)
            public string score1J;              //知技(OffTest)
            public string score1V;              //知技(指導者)
            public string score2E;              //思考(OnTest)
            public string score2J;              //思考(OffTest)
            public string score2V;              //思考(指導者)
            public string score3E;              //主体的(OnTest)
            public string score3J;              //主体的(OffTest)
            public string score3V;              //主体的(指導者)
            public string scoreTE;              //合計(OnTest)
            public string scoreTJ;              //合計(OffTest)
            public string scoreTV;              //合計(指導者)
        }

        /// <summary>
        /// Groups one ExcelDataFix with lists of ExcelDataRow, ExcelDataColumn and ExcelDataMatrix;
        /// none of the four fields is initialized, so each starts null until assigned.
        /// </summary>
        public class ExcelData
        {
            public ExcelDataFix fix;
            public List<ExcelDataRow> row;
            public List<ExcelDataColumn> column;
            public List<ExcelDataMatrix> matrix;
        }

        private class ColumnOnOffInfo
        {
            public string StackPanelName { get; set; }
            public string CheckOnName { get; set; }
            public string CheckOffName { get; set; }
            public List<string> ListOnColumn { get; set; }
            public List<string> ListOffColumn { get; set; }
            public bool check { get; set; }
            public string name { get; set; }
            public int number { get; set; }
        }

        private class AggregateViewPoint
        {
            //集計クラスごとに集計したViewPointData
            private Dictionary<int, ViewPointData> _dicViewPointData;


            /// <summary>
            /// コンストラクタ
            /// </summary>
            public AggregateViewPoint()
            {
                this._dicViewPointData = new Dictionary<int, ViewPointData>();
            }


            /// <summary>
            /// クリア
            /// </summary>
            public void Clear()
            {
                // Removes every registration, not only the totals, so RegisterTarget has to run
                // again before further Add calls are counted.
                this._dicViewPointData.Clear();
            }


            /// <summary>
            /// 集計データの登録数返却
            /// </summary>
            /// <returns></returns>
            public int GetCount()
            {
                return this._dicViewPointData.Count;
            }


            /// <summary>
            /// 集計クラスの登録
            /// </summary>
            /// <param name="key">^^</param>
            /// <param name="fullScoreHyoukaKnowledge"></param>
            /// <param name="fullScoreHyoukaThinking"></param>
            /// <param name="fullScoreKakuninKnowledge"></param>
            /// <param name="fullScoreKakuninThinking"></param>
            /// <returns>0：成功、1：すでに登録済み</returns>
            public int RegisterTarget(int key, int fullScoreHyoukaKnowledge, int fullScoreHyoukaThinking, int fullScoreKakuninKnowledge, int fullScoreKakuninThinking, bool rounding = false)
            {
                //すでに登録済み
                if (this._dicViewPointData.ContainsKey(key))
                {
                    // A duplicate key keeps the existing accumulator with its totals, full scores
                    // and rounding flag; the values passed in this call are discarded.
                    return 1;
                }

                // The four full scores later decide which results exist: a full score of 0 or less
                // turns that viewpoint's average into -1 and its judgment into an empty string.
                ViewPointData viewPointData = new ViewPointData(fullScoreHyoukaKnowledge, fullScoreHyoukaThinking, fullScoreKakuninKnowledge, fullScoreKakuninThinking);

                //四捨五入のするかどうか
                viewPointData.SetRounding(rounding);

                this._dicViewPointData.Add(key, viewPointData);
                return 0;
            }


            /// <summary>
            /// 評価データで集計したデータ件数取得
            /// </summary>
            /// <param name="key">^^</param>
            /// <returns></returns>
            public int GetHyoukaPrintNumbers(int key)
            {
                if (!this._dicViewPointData.ContainsKey(key))
                {
                    // An unregistered key yields 0, the same as a registered key with no valid
                    // records, so the count alone cannot tell the two cases apart.
                    return 0;
                }

                // NumberOfDataH counts each Hyouka record in which at least one of the two scores
                // was not -1.
                return this._dicViewPointData[key].NumberOfDataH;
            }


            /// <summary>
            /// 学力診断データで集計したデータ件数取得
            /// </summary>
            /// <param name="key">^^</param>
            /// <returns></returns>
            public int GetKakuninPrintNumbers(int key)
            {
                if (!this._dicViewPointData.ContainsKey(key))
                {
                    return 0;
                }

                return this._dicViewPointData[key].NumberOfDataK;
            }


            /// <summary>
            /// 評価データを集計クラスに計上する
            /// </summary>
            /// <param name="key">^^</param>
            /// <param name="hpKnowledge"></param>
            /// <param name="hpThinking"></param>
            /// <param name="hpSubjective"></param>
            /// <returns></returns>
            public int AddHyoukaData(int key, int hpKnowledge, int hpThinking, string hpSubjective)
            {
                if (!this._dicViewPointData.ContainsKey(key))
                {
                    // A return of 1 means the record was dropped because the key was never
                    // registered; nothing is accumulated.
                    return 1;
                }

                this._dicViewPointData[key].AddHyoukaData(hpKnowledge, hpThinking, hpSubjective);
                return 0;
            }


            /// <summary>
            /// 学力診断データを集計クラスに計上する
            /// </summary>
            /// <param name="key">^^</param>
            /// <param name="kpKnowledge"></param>
            /// <param name="kpThinking"></param>
            /// <returns></returns>
            public int AddKakuninData(int key, int kpKnowledge, int kpThinking)
            {
                if (!this._dicViewPointData.ContainsKey(key))
                {
                    return 1;
                }

                // This path always calls the two-score overload, so KPIndependent stays 0 for
                // records added through AggregateViewPoint.
                this._dicViewPointData[key].AddKakuninData(kpKnowledge, kpThinking);
                return 0;
            }


            /// <summary>
            /// 評価データの平均値を集計クラスごとに取得する
            /// </summary>
            /// <param name="key">^^</param>
            /// <param name="hyoukaPrintData">取得した評価データ平均値</param>
            /// <returns>0：取得成功、1：取得失敗（キー未登録）</returns>
            public int GetHyoukaPrintAverage(int key, out HyoukaPrintData hyoukaPrintData)
            {
                if (!this._dicViewPointData.ContainsKey(key))
                {
                    // On failure the out value is a fresh HyoukaPrintData whose fields are 0, not
                    // the -1 marker used for a missing average, so callers must check the return
                    // code rather than the values.
                    hyoukaPrintData = new HyoukaPrintData();
                    return 1;
                }
                var vpd = this._dicViewPointData[key];
                // The averages are computed from the current sums on every call, so later Add
                // calls change the next result.
                hyoukaPrintData = vpd.GetHyoukaPrintAverage();
                return 0;
            }


            /// <summary>
            /// 学力診断データの平均値を集計クラスごとに取得する
            /// </summary>
            /// <param name="key">^^</param>
            /// <param name="kakuninPrintData">取得した学力診断データ平均値</param>
            /// <returns>0：取得成功、1：取得失敗（キー未登録）</returns>
            public int GetKakuninPrintAverage(int key, out KakuninPrintData kakuninPrintData)
            {
                if (!this._dicViewPointData.ContainsKey(key))
                {
                    // Same contract as GetHyoukaPrintAverage: zeros on failure, and -1 inside a
                    // successful result for a viewpoint without data.
                    kakuninPrintData = new KakuninPrintData();
                    return 1;
                }
                var vpd = this._dicViewPointData[key];
                kakuninPrintData = vpd.GetKakuninPrintAverage();
                return 0;
            }


            /// <summary>
            /// 評価データからの判定を集計クラスごとに取得する
            /// </summary>
            /// <param name="key">^^</param>
            /// <param name="judgmentData">取得した評価データからの判定</param>
            /// <returns>0：取得成功、1：取得失敗（キー未登録）</returns>
            public int GetJudgmentABC(int key, out JudgmentData judgmentData)
            {
                if (!this._dicViewPointData.ContainsKey(key))
                {
                    // On failure this yields three empty strings, which look the same as a
                    // successful result in which no judgment could be made.
                    judgmentData = new JudgmentData();
                    return 1;
                }
                var vpd = this._dicViewPointData[key];
                judgmentData = vpd.GetJudgmentABC();
                return 0;
            }
        }
        private class ViewPointData
        {
            /// <summary>
            /// Defaults to false and is set after construction through SetRounding, which
            /// RegisterTarget always calls.
            /// </summary>
            private bool _roundingFlg;                                  //四捨五入のフラグ


            /// <summary>
            /// These sums grow only through the Add methods and return to 0 only through Clear; a
            /// score of -1 is skipped, so no sum ever includes the -1 marker.
            /// </summary>
            public int HPKnowledge { get; private set; }                //登録された評価データの知識・技能の合計点
            public int HPThinking { get; private set; }                 //登録された評価データの思考・判断・表現の合計点
            public int HPSubjectiveA { get; private set; }              //登録された評価データの主体的に学習に取り組む態度の評価がAの件数
            public int HPSubjectiveB { get; private set; }              //登録された評価データの主体的に学習に取り組む態度の評価がBの件数
            public int HPSubjectiveC { get; private set; }              //登録された評価データの主体的に学習に取り組む態度の評価がCの件数
            public string JDKnowledge { get; private set; }             //登録された評価データの知識・技能の評価判定
            public string JDThinking { get; private set; }              //登録された評価データの思考・判断・表現の評価判定
            public string JDSubjective { get; private set; }            //登録された評価データの主体的に学習に取り組む態度の評価判定

            public int KPKnowledge { get; private set; }                //登録された学力診断データの知識・技能の合計点
            public int KPThinking { get; private set; }                 //登録された学力診断データの思考・判断・表現の合計点
            /// <summary>
            /// Adds 3, 2 or 1 for each A, B or C grade passed to the three-argument AddKakuninData.
            /// </summary>
            public int KPIndependent { get; private set; }              //登録された学力診断データの独自に実施した評価の合計点

            /// <summary>
            /// NumberOfDataK is the single divisor for both Kakunin averages, even when a record
            /// supplied only one of the two scores.
            /// </summary>
            public int NumberOfDataK { get; private set; }              //登録された学力診断データの件数（出席者数）
            public int NumberOfDataH { get; private set; }              //登録された評価データの件数（出席者数）


            /// <summary>
            /// The constructor always replaces these initial values.
            /// </summary>
            private int _fullScoreHyoukaKnowledge = 1;
            private int _fullScoreHyoukaThinking = 1;
            private int _fullScoreKakuninKnowledge = 1;
            private int _fullScoreKakuninThinking = 1;


            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="fullScoreHyoukaKnowledge">評価データの知識・技能の評価材料満点</param>
            /// <param name="fullScoreHyoukaThinking">評価データの思考・判断・表現の評価材料満点</param>
            /// <param name="fullScoreKakuninKnowledge">学力診断データの知識・技能の評価材料満点</param>
            /// <param name="fullScoreKakuninThinking">学力診断データの思考・判断・表現の評価材料満点</param>
            public ViewPointData(int fullScoreHyoukaKnowledge, int fullScoreHyoukaThinking, int fullScoreKakuninKnowledge, int fullScoreKakuninThinking)
            {
                this._fullScoreHyoukaKnowledge = fullScoreHyoukaKnowledge;
                this._fullScoreHyoukaThinking = fullScoreHyoukaThinking;
                this._fullScoreKakuninKnowledge = fullScoreKakuninKnowledge;
                this._fullScoreKakuninThinking = fullScoreKakuninThinking;

                this.Clear();
            }


            /// <summary>
            /// 四捨五入のフラグを設定する
            /// </summary>
            /// <param name="flg"></param>
            public void SetRounding(bool flg)
            {
                // The flag is read only when averages are computed, so changing it after data has
                // been added affects the next average request.
                this._roundingFlg = flg;
            }


            /// <summary>
            /// クリア
            /// </summary>
            public void Clear()
            {
                // Resets the sums, counts and judgment strings but keeps the full scores and the
                // rounding flag, so an accumulator can be emptied without being registered again.
                this.HPKnowledge = 0;
                this.HPThinking = 0;
                this.HPSubjectiveA = 0;
                this.HPSubjectiveB = 0;
                this.HPSubjectiveC = 0;
                this.JDKnowledge = string.Empty;
                this.JDThinking = string.Empty;
                this.JDSubjective = string.Empty;
                this.KPKnowledge = 0;
                this.KPThinking = 0;
                this.KPIndependent = 0;
                this.NumberOfDataH = 0;
                this.NumberOfDataK = 0;
            }


            /// <summary>
            /// 評価データを加算する
            /// ※どちらも-1であれば無効
            /// </summary>
            /// <param name="hpKnowledge">評価データの知識・技能点数(「無」の判定は-1で受けること)</param>
            /// <param name="hpThinking">評価データの思考・判断・表現点数(「無」の判定は-1で受けること)</param>
            /// <param name="hpSubjective">評価データの主体的に学習に取り組む態度の評価(単に「評価」の事)</param>
            public void AddHyoukaData(int hpKnowledge, int hpThinking, string hpSubjective)
            {
                //取得状態が方方無効判定なら
                if (hpKnowledge == -1 && hpThinking == -1)
                {
                    // A record with both scores -1 is ignored entirely: it is not counted as
                    // present, and its subjective grade is not tallied.
                    return;
                }

                //知技点数が有効値以外なら加算対象
                if (hpKnowledge != -1)
                {
                    this.HPKnowledge += hpKnowledge;
                }

                //思判表点数が有効値以外なら加算対象
                if (hpThinking != -1)
                {
                    this.HPThinking += hpThinking;
                }

                //一応有効値が入っていて出席者とみなしたことにするので件数を加算しておく
                this.NumberOfDataH++;

                //主体的は空文字の事あり
                if (string.IsNullOrWhiteSpace(hpSubjective))
                {
                    // The count has already been raised, so a blank subjective grade still counts
                    // the record as present.
                    return;
                }

                // Grades are compared exactly, so "a" or " B" match no branch and are not tallied.
                if (hpSubjective == "A")
                {
                    this.HPSubjectiveA++;
                }
                else if (hpSubjective == "B")
                {
                    this.HPSubjectiveB++;
                }
                else if (hpSubjective == "C")
                {
                    this.HPSubjectiveC++;
                }
            }


            /// <summary>
            /// 学力診断データを加算する
            /// ※どちらも-1であれば無効
            /// </summary>
            /// <param name="kpKnowledge">学力診断データの知識・技能点数(「無」の判定は-1で受けること)</param>
            /// <param name="kpThinking">学力診断データの思考・判断・表現点数(「無」の判定は-1で受けること)</param>
            public void AddKakuninData(int kpKnowledge, int kpThinking)
            {
                //どっちも-1は無効
                if (kpKnowledge == -1 && kpThinking == -1)
                {
                    return;
                }

                if (kpKnowledge != -1)
                {
                    this.KPKnowledge += kpKnowledge;
                }

                if (kpThinking != -1)
                {
                    this.KPThinking += kpThinking;
                }

                this.NumberOfDataK++;
            }


            /// <summary>
            /// 学力診断データ（対象外）を加算する
            /// ※どちらも-1であれば無効
            /// </summary>
            /// <param name="kpKnowledge">学力診断データの対象外の知識・技能点数(「無」の判定は-1で受けること)</param>
            /// <param name="kpThinking">学力診断データの対象外の思考・判断・表現点数(「無」の判定は-1で受けること)</param>
            public void AddKakuninData(int kpKnowledge, int kpThinking, string kpIndependent)
            {
                //どっちも-1は無効
                if (kpKnowledge == -1 && kpThinking == -1)
                {
                    return;
                }

                if (kpKnowledge != -1)
                {
                    this.KPKnowledge += kpKnowledge;
                }

                if (kpThinking != -1)
                {
                    this.KPThinking += kpThinking;
                }

                // Example: grades A, B and an empty string across three records add 3 + 2 + 0 = 5.
                // An unmatched grade adds nothing, but the record is still counted below.
                if (kpIndependent == "A")
                {
                    this.KPIndependent += 3;
                }
                else if (kpIndependent == "B")
                {
                    this.KPIndependent += 2;
                }
                else if (kpIndependent == "C")
                {
                    this.KPIndependent += 1;
                }

                this.NumberOfDataK++;
            }


            /// <summary>
            /// 登録された評価データの平均値を取得する
            /// </summary>
            /// <returns></returns>
            public HyoukaPrintData GetHyoukaPrintAverage()
            {
                // Each average is the viewpoint sum divided by NumberOfDataH, or -1 when the full
                // score is 0 or less or when no record was counted.
                double knowledgeScore = 0;
                double thinkingScore = 0;
                double totalScore = 0;

                //知識のデータが有効であれば取得
                if (this._fullScoreHyoukaKnowledge > 0)
                {
                    //知識技能の平均点
                    if (this.NumberOfDataH > 0)
                    {
                        if (this._roundingFlg)
                        {
                            // Example: 155 over 2 records is 77.5. With rounding on it becomes 78,
                            // since AwayFromZero moves every .5 away from zero (2.5 gives 3, not
                            // the 2 of the default ToEven); with rounding off 77.5 is kept.
                            knowledgeScore = (int)Math.Round((double)this.HPKnowledge / (double)this.NumberOfDataH, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            knowledgeScore = (this.HPKnowledge * 1.0) / this.NumberOfDataH;
                        }
                    }
                    else
                    {
                        knowledgeScore = -1;
                    }
                }
                else
                {
                    knowledgeScore = -1;
                }

                //思考のデータが有効であれば取得
                if (this._fullScoreHyoukaThinking > 0)
                {
                    //思考判断表現の平均点
                    if (this.NumberOfDataH > 0)
                    {
                        if (this._roundingFlg)
                        {
                            thinkingScore = (int)Math.Round((double)this.HPThinking / (double)this.NumberOfDataH, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            thinkingScore = (this.HPThinking * 1.0) / this.NumberOfDataH;
                        }
                    }
                    else
                    {
                        thinkingScore = -1;
                    }
                }
                else
                {
                    thinkingScore = -1;
                }

                //合計点
                if (knowledgeScore != -1 && thinkingScore != -1)
                {
                    // The total adds the values after rounding. With rounding on, averages of 77.5
                    // and 60.5 become 78 + 61 = 139, not 138.
                    totalScore = knowledgeScore + thinkingScore;
                }
                else if (knowledgeScore == -1 && thinkingScore == -1)
                {
                    totalScore = -1;
                }
                else if (knowledgeScore != -1)
                {
                    // With one valid viewpoint the total is that viewpoint alone, so 77.5 and -1
                    // give 77.5; a -1 is never added into a sum.
                    totalScore = knowledgeScore;
                }
                else
                {
                    totalScore = thinkingScore;
                }

                HyoukaPrintData rtn = new HyoukaPrintData();
                rtn.Knowledge = knowledgeScore;
                rtn.Thinking = thinkingScore;
                rtn.Total = totalScore;
                return rtn;
            }


            /// <summary>
            /// 登録された学力診断データの平均値を取得する
            /// </summary>
            /// <returns></returns>
            public KakuninPrintData GetKakuninPrintAverage()
            {
                // Works like GetHyoukaPrintAverage, but on the KP sums, NumberOfDataK and the two
                // Kakunin full scores; the same _roundingFlg applies.
                double knowledgeScore = 0;
                double thinkingScore = 0;
                double totalScore = 0;


                //知識のデータが有効であれば取得
                if (this._fullScoreKakuninKnowledge > 0)
                {
                    //知識技能の平均点
                    if (this.NumberOfDataK > 0)
                    {
                        if (this._roundingFlg)
                        {
                            knowledgeScore = (int)Math.Round((double)this.KPKnowledge / (double)this.NumberOfDataK, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            knowledgeScore = (this.KPKnowledge * 1.0) / this.NumberOfDataK;
                        }
                    }
                    else
                    {
                        knowledgeScore = -1;
                    }
                }
                else
                {
                    knowledgeScore = -1;
                }


                //思考のデータが有効であれば取得
                if (this._fullScoreKakuninThinking > 0)
                {
                    //思考判断表現の平均点
                    if (this.NumberOfDataK > 0)
                    {
                        if (this._roundingFlg)
                        {
                            thinkingScore = (int)Math.Round((double)this.KPThinking / (double)this.NumberOfDataK, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            thinkingScore = (this.KPThinking * 1.0) / this.NumberOfDataK;
                        }
                    }
                    else
                    {
                        thinkingScore = -1;
                    }
                }
                else
                {
                    thinkingScore = -1;
                }

                //対象外データは未処理

                //合計点
                if (knowledgeScore != -1 && thinkingScore != -1)
                {
                    totalScore = knowledgeScore + thinkingScore;
                }
                else if (knowledgeScore == -1 && thinkingScore == -1)
                {
                    totalScore = -1;
                }
                else if (knowledgeScore != -1)
                {
                    totalScore = knowledgeScore;
                }
                else
                {
                    totalScore = thinkingScore;
                }

                KakuninPrintData rtn = new KakuninPrintData();
                rtn.Knowledge = knowledgeScore;
                rtn.Thinking = thinkingScore;
                rtn.Total = totalScore;
                return rtn;
            }


            /// <summary>
            /// 評価データを基にした判定ABCを取得する
            /// </summary>
            /// <returns></returns>
            public JudgmentData GetJudgmentABC()
            {
                // Index 0 holds the knowledge judgment, 1 the thinking judgment and 2 the
                // subjective one. An entry stays empty when its guard below fails, rather than
                // becoming C.
                string[] judge = new string[3] { string.Empty, string.Empty, string.Empty };
                // The ratio below is the score sum × 100 divided by (full score × attendee count).
                // It is tested against the first boundary for A and the second for B, and anything
                // else is C.
                int[] boundaryKnowledge = GetABCBoundaryValue(1);
                int[] boundaryThinking = GetABCBoundaryValue(2);

                //知技
                if ((this.HPKnowledge != -1) && (this._fullScoreHyoukaKnowledge > 0) && (this.NumberOfDataH > 0))
                {
                    //データの取れた件数がまともなら判定
                    if (((double)this.HPKnowledge * 100 / (double)(_fullScoreHyoukaKnowledge * NumberOfDataH)) >= boundaryKnowledge[0])
                    {
                        // Example: HPKnowledge 160 with full score 100 and 2 records gives 160 ×
                        // 100 / 200 = 80, which meets the 80 boundary and is A. A sum of 158 gives
                        // 79 and is B, and 98 gives 49 and is C.
                        judge[0] = "A";
                    }
                    else if (((double)this.HPKnowledge * 100 / (double)(_fullScoreHyoukaKnowledge * NumberOfDataH)) >= boundaryKnowledge[1])
                    {
                        judge[0] = "B";
                    }
                    else
                    {
                        judge[0] = "C";
                    }
                }

                //思考判断表現
                if ((this.HPThinking != -1) && (this._fullScoreHyoukaThinking > 0) && this.NumberOfDataH > 0)
                {
                    //データの取れた件数がまともなら判定
                    if ((double)this.HPThinking * 100 / (double)(this._fullScoreHyoukaThinking * this.NumberOfDataH) >= boundaryThinking[0])
                    {
                        // The guards and ratio match the knowledge block. The ratio reads the raw
                        // sums, so _roundingFlg never affects a judgment.
                        judge[1] = "A";
                    }
                    else if ((double)this.HPThinking * 100 / (double)(this._fullScoreHyoukaThinking * this.NumberOfDataH) >= boundaryThinking[1])
                    {
                        judge[1] = "B";
                    }
                    else
                    {
                        judge[1] = "C";
                    }
                }

                // The subjective judgment is always empty here; HPSubjectiveA, B and C are not
                // read by this method.
                judge[2] = string.Empty;

                JudgmentData rtn = new JudgmentData();
                rtn.JudgementKnowledge = judge[0];
                rtn.JudgementThinking = judge[1];
                rtn.JudgementSubjective = judge[2];
                return rtn;
            }


            private int[] GetABCBoundaryValue(int viewType)
            {
                // Returns the percentage boundaries {80, 50}, A first and B second, for any
                // viewType, so knowledge and thinking share the same thresholds.
                return new int[2] { 80, 50 };
            }
        }


        private class JudgmentData
        {
            public string JudgementKnowledge { get; set; } = string.Empty;       //知技の判定
            public string JudgementThinking { get; set; } = string.Empty;        //思考判断表現の判定
            public string JudgementSubjective { get; set; } = string.Empty;      //主体的に学習に取り組む態度の判定
        }


        /// <summary>
        /// Knowledge and Thinking hold an average or -1. Total is their sum, the one valid value,
        /// or -1 when both are -1.
        /// </summary>
        private class HyoukaPrintData
        {
            public double Knowledge { get; set; }
            public double Thinking { get; set; }
            public double Total { get; set; }
        }


        private class KakuninPrintData
        {
            public double Knowledge { get; set; }
            public double Thinking { get; set; }
            public double Total { get; set; }
        }


        private class JudgeScore
        {
            public double Knowledge { get; set; }
            public double Thinking { get; set; }
            public double Subject { get; set; }
            public int KnowNum { get; set; }
            public int ThinNum { get; set; }
            public int SubjNum { get; set; }
        }

        /// <summary>
        /// StatisticalScore carries an sSubjScore pair that AverageScore lacks; otherwise the two
        /// classes share field names, each field a sum and count pair.
        /// </summary>
        private class StatisticalScore
        {
            public StatisticalScoreData sKnowScore;
            public StatisticalScoreData sThinScore;
            public StatisticalScoreData sSubjScore;
            public StatisticalScoreData sTotaScore;
            public StatisticalScoreData bKnowScore;
            public StatisticalScoreData bThinScore;
            public StatisticalScoreData bTotaScore;
            public StatisticalScoreData KnowJudge;
            public StatisticalScoreData ThinJudge;
            public StatisticalScoreData SubjJudge;

            public struct StatisticalScoreData
            {
                public double sum;
                public int number;
            }
        }

        private class AverageScore
        {
            public AverageScoreData sKnowScore;
            public AverageScoreData sThinScore;
            public AverageScoreData sTotaScore;
            public AverageScoreData bKnowScore;
            public AverageScoreData bThinScore;
            public AverageScoreData bTotaScore;
            public AverageScoreData KnowJudge;
            public AverageScoreData ThinJudge;
            public AverageScoreData SubjJudge;
            
            public struct AverageScoreData
            {
                public double sum;
                public int number;
            }
        }

        /// <summary>
        /// SumScore is a value type, so an assignment copies all nine fields; the scores are
        /// doubles and the judgments are strings.
        /// </summary>
        private struct SumScore
        {
            public double sKnowScore;
            public double sThinScore;
            public double sTotaScore;
            public double bKnowScore;
            public double bThinScore;
            public double bTotaScore;
            public string KnowJudge;
            public string ThinJudge;
            public string SubjJudge;
        }
    }
}
