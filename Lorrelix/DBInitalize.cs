/*
 * Builds the per-grade, per-subject settings in the main store (AppMainManeger) when a grade
 * setting is registered, largely by copying default rows from the reference store
 * (AppDataManeger). InitalizeGradeSetting opens a transaction, replaces the GradeSetting row,
 * resets the rating base setting, then runs MakePrintSemesterSetting, MakePrintSetting once per
 * basic data code and MakeRatingSettings. It finishes with DeletePrintDataAndUserItemData, fed
 * with the basic data codes read before the old row was deleted. Most steps delete the rows for
 * the grade and subject before inserting, so running them again replaces rows rather than adding
 * more. InitMaterialWeightSetting is a separate entry point that redistributes test weights over
 * the user items that now exist.
 */
using SQliteDatabase;
using Lorrelix.Common;
using System;
using System.Linq;
using System.Data.SQLite;

namespace Lorrelix
{
    /// <summary>
    /// A stateless holder of static methods; the only state they share is what each reaches through
    /// the GetInstance calls of the two managers.
    /// </summary>
    internal class DBInitalize
    {
        /// <summary>
        /// 学年設定を追加し、それに付随する初期設定をおこなう
        /// </summary>
        /// <returns></returns>
        public static int InitalizeGradeSetting(int year, int grade, string subjectName, string materialName, string textBookName, string[] newBasicDataCode, Const.SocialStudeisType SocType, int SocGrade1, int SocGrade2, string SocBook1, string SocBook2)
        {
            // The helper methods called below fetch the manager through the same GetInstance call,
            // and the whole sequence up to CommitTransaction is undone by RollbackTransaction in
            // the catch block.
            var appMainManager = AppMainManeger.GetInstance();
            appMainManager.BeginTransaction();

            try
            {
                // 基本データコードが変更されるか確認
                var newSubjectCode = ConstSubject.Find(subjectName).Id;

                // 既存データのロード
                string oldBasicDataCode = null;
                string oldBasicDataCode2 = null;
                // The previous row is read before the DeleteAll below because its basic data codes
                // are needed at the very end to remove question data of the old prints; when no
                // row exists both codes stay null and that cleanup is skipped.
                var oldDatList = appMainManager.GetList<GradeSetting>(new GradeSetting { Year = year, Grade = grade, Subject = subjectName });
                // Only the first matching row is consulted if several exist.
                if (oldDatList.Count > 0)
                {
                    oldBasicDataCode = oldDatList[0].BasicDataCode;
                    oldBasicDataCode2 = oldDatList[0].BasicDataCode2;
                }

                // 古い設定データを削除
                appMainManager.DeleteAll<GradeSetting>(new GradeSetting { Year = year, Grade = grade, Subject = subjectName });

                // The starting value is always overwritten by one of the two Insert calls below.
                var ret = 1;

                // When the material is the TASSEI material and the subject is the society subject,
                // the extra social-studies fields are stored as strings, with SocType converted
                // through its int value. An empty newBasicDataCode array makes the index [0]
                // throw, which ends in the rollback path and a return of -1.
                if (materialName.Equals(Materials.GetString(Materials.TYPE.TASSEI)) && subjectName.Equals(SubjectSetting.Instance.GetString((int)SubjectSetting.INDEX_TYPE.SOCIETY, SubjectSetting.STRING_TYPE.NAME)))
                {
                    // 社会の場合はこの処理をする（2020.10.5追加）
                    ret = appMainManager.Insert(new GradeSetting
                    {
                        Year = year,
                        Subject = subjectName,
                        Grade = grade,
                        Material = materialName,
                        Textbook = textBookName,
                        BasicDataCode = newBasicDataCode[0],
                        BasicDataCode2 = newBasicDataCode.Length > 1 ? newBasicDataCode[1] : null,
                        SocialStudeisType = ((int)SocType).ToString(),
                        SocialGrade1 = SocGrade1.ToString(),
                        SocialTextBook1 = SocBook1,
                        SocialGrade2 = SocGrade2.ToString(),
                        SocialTextBook2 = SocBook2
                    });
                }
                else
                {
                    // 設定データを格納
                    ret = appMainManager.Insert(new GradeSetting
                    {
                        Year = year,
                        Subject = subjectName,
                        Grade = grade,
                        Material = materialName,
                        Textbook = textBookName,
                        BasicDataCode = newBasicDataCode[0],
                        BasicDataCode2 = newBasicDataCode.Length > 1 ? newBasicDataCode[1] : null
                    });
                }

                // Insert is expected to report exactly one affected row; any other count is turned
                // into an exception so the transaction is rolled back. From here on the rating
                // rows are keyed by the numeric subject id from ConstSubject, while GradeSetting
                // uses the year and the subject name.
                if (ret != 1)
                    throw new Exception("学年設定登録に失敗しました");

                // 古い評定設定データを削除
                appMainManager.DeleteAll<RatingBaseSetting>(new RatingBaseSetting() { Grade = grade, Subject = newSubjectCode });

                // 評定設定データを格納
                appMainManager.Insert(new RatingBaseSetting
                {
                    Grade = grade,
                    Subject = newSubjectCode,
                    RatingType = (int)DataDefine.DataDefine.RATING_TYPE.RATING_RELATIVE,// 相対評価
                    FiveStageType = (int)DataDefine.DataDefine.FIVE_STAGE_RATING_TYPE.KAKUTEKI_KAISUU // 各単元で5段階
                });

                // 印刷学期設定生成
                MakePrintSemesterSetting(grade, newSubjectCode);

                // 印刷項目設定生成
                MakePrintSetting(grade, newSubjectCode, newBasicDataCode[0]);
                // Print settings are built for the first code and for the second one only when the
                // array holds at least two; further elements are ignored.
                if (newBasicDataCode.Length > 1)
                {
                    MakePrintSetting(grade, newSubjectCode, newBasicDataCode[1]);
                }

                // 固定の評価表
                MakeRatingSettings(grade, newSubjectCode);

                // 今までの画用データ・児童データ・記入データ等を削除
                DeletePrintDataAndUserItemData(grade, newSubjectCode, oldBasicDataCode, oldBasicDataCode2);

                // Commit happens only after the old data cleanup has also succeeded, and 1 signals
                // success to the caller.
                appMainManager.CommitTransaction();
                return 1;
            }
            catch (Exception e)
            {
                // Any exception from this method or its helpers is logged and reported only
                // through the -1 return value.
                appMainManager.RollbackTransaction();
                Log.Error(e);
                return -1;
            }
        }

        /// <summary>
        /// Replaces eight groups of rating tables for one grade and subject. Material weights get a
        /// generated default, and each of the other seven groups is a delete followed by one insert
        /// per row of the matching reference table, with Grade and Subject set before Copy is
        /// called on the reference row. Insert results are not checked here, and no transaction is
        /// opened, so atomicity depends on the caller.
        /// </summary>
        public static void MakeRatingSettings(int grade, int subject)
        {
            var appDataManeger = AppDataManeger.GetInstance();
            var appMainManeger = AppMainManeger.GetInstance();

            // 評価材重みづけ設定
            appMainManeger.DeleteAll<MaterialWeightSetting>(new MaterialWeightSetting { Grade = grade, Subject = subject });
            // Semesters 1 to 3 each get a single unit 0 row carrying the full weight of 100;
            // InitMaterialWeightSetting later splits that weight among user items.
            for (int semester = 1; semester <= 3; semester++)
            {
                var record = new MaterialWeightSetting
                {
                    Grade = grade,
                    Subject = subject,
                    Semester = semester,
                    Unit = 0,
                    Weight = 100
                };

                appMainManeger.Insert(record);
            }

            // 観点別評価重みづけ設定
            appMainManeger.DeleteAll<ViewWeightSetting>(new ViewWeightSetting { Grade = grade, Subject = subject });
            // GetList is called without a filter, so every reference row becomes a row for this
            // grade and subject; an empty reference table leaves this group empty after the
            // delete.
            var listViewWeight = appDataManeger.GetList<SettingViewWeight>();
            foreach (var viewWeight in listViewWeight)
            {
                ViewWeightSetting record = new ViewWeightSetting
                {
                    Grade = grade,
                    Subject = subject,
                };

                // Grade and Subject are already set on the record when the reference row's Copy
                // receives it.
                viewWeight.Copy(record);

                appMainManeger.Insert(record);
            }

            // 知識・技能、思考・判断プリントの評定評価表設定
            appMainManeger.DeleteAll<RatingOfPrintAndLeaningSetting>(new RatingOfPrintAndLeaningSetting { Grade = grade, Subject = subject });
            var listPrintAndLeaning = appDataManeger.GetList<RatingOfPrintAndLeaning>();
            foreach (var printAndLeaning in listPrintAndLeaning)
            {
                RatingOfPrintAndLeaningSetting record = new RatingOfPrintAndLeaningSetting
                {
                    Grade = grade,
                    Subject = subject,
                };

                printAndLeaning.Copy(record);

                appMainManeger.Insert(record);
            }

            // プリントとその他の評定評価表設定
            appMainManeger.DeleteAll<RatingOfPrintAndOtherSetting>(new RatingOfPrintAndOtherSetting { Grade = grade, Subject = subject });
            // Same delete-then-copy pattern as the groups above, for the print-and-other table.
            var listPrintAndOther = appDataManeger.GetList<RatingOfPrintAndOther>();
            foreach (var printAndOther in listPrintAndOther)
            {
                RatingOfPrintAndOtherSetting record = new RatingOfPrintAndOtherSetting
                {
                    Grade = grade,
                    Subject = subject,
                };

                printAndOther.Copy(record);

                appMainManeger.Insert(record);
            }

            // プリントと知識・技能と思考・判断とその他の評定評価表設定
            appMainManeger.DeleteAll<RatingOfPrintAndLearningAndOtherSetting>(new RatingOfPrintAndLearningAndOtherSetting { Grade = grade, Subject = subject });
            var listPrintAndLeaningAndOther = appDataManeger.GetList<RatingOfPrintAndLearningAndOther>();
            foreach (var printAndLeaningAndOther in listPrintAndLeaningAndOther)
            {
                RatingOfPrintAndLearningAndOtherSetting record = new RatingOfPrintAndLearningAndOtherSetting
                {
                    Grade = grade,
                    Subject = subject,
                };

                printAndLeaningAndOther.Copy(record);

                appMainManeger.Insert(record);
            }

            // 評定への換算表設定
            appMainManeger.DeleteAll<RatingConversionSetting>(new RatingConversionSetting { Grade = grade, Subject = subject });
            // Same pattern again for the conversion table to ratings.
            var listRatingConversion = appDataManeger.GetList<RatingConversion>();
            foreach (var ratingConversion in listRatingConversion)
            {
                RatingConversionSetting record = new RatingConversionSetting
                {
                    Grade = grade,
                    Subject = subject,
                };

                ratingConversion.Copy(record);

                appMainManeger.Insert(record);
            }

            // 5段階評価への換算表設定
            appMainManeger.DeleteAll<FiveStageConversionSetting>(new FiveStageConversionSetting { Grade = grade, Subject = subject });
            var listFiveStageConversion = appDataManeger.GetList<FiveStageConversion>();
            foreach (var fiveStageConversion in listFiveStageConversion)
            {
                FiveStageConversionSetting record = new FiveStageConversionSetting
                {
                    Grade = grade,
                    Subject = subject,
                };

                fiveStageConversion.Copy(record);

                appMainManeger.Insert(record);
            }

            // 5段階評価評定評価表
            appMainManeger.DeleteAll<FiveStageRatingSetting>(new FiveStageRatingSetting { Grade = grade, Subject = subject });
            // The last group; it follows the same pattern, without a result check on Insert.
            var listFiveStageRatingConversion = appDataManeger.GetList<FiveStageRating>();
            foreach (var fiveStageRating in listFiveStageRatingConversion)
            {
                FiveStageRatingSetting record = new FiveStageRatingSetting
                {
                    Grade = grade,
                    Subject = subject
                };

                fiveStageRating.Copy(record);

                appMainManeger.Insert(record);
            }
        }

        /// <summary>
        /// Deletes the print and user item semester settings, then copies the reference rows for
        /// each semester. Rows for the subjective view take only the Subjective text; all others
        /// take Score and both boundaries through Value, so a null in the reference data throws and
        /// aborts the calling transaction.
        /// </summary>
        private static void MakePrintSemesterSetting(int grade, int subject)
        {
            var appDataManeger = AppDataManeger.GetInstance();
            var appMainManeger = AppMainManeger.GetInstance();

            appMainManeger.DeleteAll<PrintSemesterSetting>(new PrintSemesterSetting { Grade = grade, Subject = subject });
            appMainManeger.DeleteAll<UserItemSemesterSetting>(new UserItemSemesterSetting { Grade = grade, Subject = subject });

            // Four passes, semesters 0 through 3, unlike the 1 to 3 range used for material
            // weights.
            for (int semester = 0; semester < 4; semester++)
            {
                var printSettings = appDataManeger.GetList<SettingPrint>(new SettingPrint { Semester = semester });
                var userItems = appDataManeger.GetList<SettingUserItem>(new SettingUserItem { Semester = semester });

                foreach (var printSetting in printSettings)
                {
                    var record = new PrintSemesterSetting
                    {
                        Grade = grade,
                        Subject = subject,
                        Semester = semester,
                        View = printSetting.View
                    };

                    // For print settings, subjective rows leave Score and boundaries unset.
                    if (printSetting.View == ConstView.Subjective.Id)
                    {
                        record.Subjective = printSetting.Subjective;
                    }
                    else
                    {
                        record.Score = printSetting.Score.Value;
                        record.AbBoundary = printSetting.AbBoundary.Value;
                        record.BcBoundary = printSetting.BcBoundary.Value;
                    }

                    appMainManeger.Insert(record);
                }

                // These carry the values of the latest non-subjective user item within the current
                // semester and restart at 0 for each semester. Example: items in order score 50 /
                // AB 40 / BC 20, then subjective give the subjective row 50, 40 and 20; if the
                // subjective item comes first it gets 0, 0 and 0.
                int prevAbBoundary = 0, prevBcBoundary = 0, prevScore = 0;
                foreach (var userItem in userItems)
                {
                    var record = new UserItemSemesterSetting
                    {
                        Grade = grade,
                        Subject = subject,
                        Semester = semester,
                        View = userItem.View
                    };

                    // Depends on list order: the subjective row inherits whatever non-subjective
                    // row was inserted just before it.
                    if (userItem.View == ConstView.Subjective.Id)
                    {
                        record.Subjective = userItem.Subjective;
                        record.Score = prevScore;
                        record.AbBoundary = prevAbBoundary;
                        record.BcBoundary = prevBcBoundary;
                    }
                    else
                    {
                        record.Score = userItem.Score.Value;
                        record.AbBoundary = userItem.AbBoundary.Value;
                        record.BcBoundary = userItem.BcBoundary.Value;

                        // 総合の前のデータを保存
                        prevScore = record.Score.Value;
                        prevAbBoundary = record.AbBoundary.Value;
                        prevBcBoundary = record.BcBoundary.Value;
                    }

                    appMainManeger.Insert(record);
                }
            }
        }

        /// <summary>
        /// Creates one PrintSetting per unit of the basic data code, in the order returned by the
        /// reference store, after deleting the existing rows for the same grade, subject and code.
        /// Scores and boundaries start at zero and are filled from the unit's info row when one
        /// exists.
        /// </summary>
        private static void MakePrintSetting(int grade, int subject, string basicDataCode)
        {
            var appMainManeger = AppMainManeger.GetInstance();

            // 規定ソートで取得する
            var searchRecord = new BasicDataUnit { BasicDataCode = basicDataCode };
            var list = AppDataManeger.GetInstance().GetList<BasicDataUnit>(searchRecord);

            // 古い印刷項目の削除
            appMainManeger.DeleteAll<PrintSetting>(new PrintSetting { Grade = grade, Subject = subject, BasicDataCode = basicDataCode });

            foreach (var unit in list)
            {
                // UnitOrderDefault takes the same value as UnitOrder so the initial order is kept
                // even if UnitOrder is changed later. The explicit zeros leave a usable record
                // when no info row is found.
                PrintSetting record = new PrintSetting
                {
                    BasicDataCode = basicDataCode,
                    Grade = grade,
                    Subject = subject,
                    UnitNumber = unit.UnitNumber,
                    UnitName = unit.UnitName,
                    UnitOrder = unit.UnitOrder,
                    UnitOrderDefault = unit.UnitOrder,
                    Semester = unit.Semester,
                    ScoreOfKnowledge = 0,
                    ScoreOfThinking = 0,
                    ScoreOfKnowledge1 = 0,
                    ScoreOfKnowledge2 = 0,
                    ScoreOfThinking1 = 0,
                    ScoreOfThinking2 = 0,
                    ScoreOfSubjective = string.Empty,
                    AbBoundaryOfKnowledge = 0,
                    BcBoundaryOfKnowledge = 0,
                    AbBoundaryOfThinking = 0,
                    BcBoundaryOfThinking = 0
                };

                // Info rows are matched by code and UnitOrder, and only the first match is used;
                // without a match the record is inserted with zero scores and no print codes.
                var listInfo = AppDataManeger.GetInstance().GetList<BasicDataUnitInfo>(new BasicDataUnitInfo { BasicDataCode = basicDataCode, UnitOrder = unit.UnitOrder });
                if (listInfo.Count > 0)
                {
                    var info = listInfo[0];

                    // もし印刷コードが登録されていたらそっちを使用する（2020.11.20修正）
                    var printScoreFront = GetPrintScore(info.FrontPrintCode);
                    // Scores summed from the print's attributes take priority; the Max values in
                    // the info row are used only when GetPrintScore finds no attributes for the
                    // code.
                    if (printScoreFront != null)
                    {
                        record.ScoreOfKnowledge1 = printScoreFront.Knowlage;
                        record.ScoreOfThinking1 = printScoreFront.Thinking;
                    }
                    else
                    {
                        // A missing maximum becomes 0, so the sums below never involve null.
                        record.ScoreOfKnowledge1 = info.MaxKnowledgeFront.HasValue ? info.MaxKnowledgeFront : 0;
                        record.ScoreOfThinking1 = info.MaxThinkingFront.HasValue ? info.MaxThinkingFront : 0;
                    }

                    var printScoreBack = GetPrintScore(info.BackPrintCode);
                    if (printScoreBack != null)
                    {
                        record.ScoreOfKnowledge2 = printScoreBack.Knowlage;
                        record.ScoreOfThinking2 = printScoreBack.Thinking;
                    }
                    else
                    {
                        record.ScoreOfKnowledge2 = info.MaxKnowledgeBack.HasValue ? info.MaxKnowledgeBack : 0;
                        record.ScoreOfThinking2 = info.MaxThinkingBack.HasValue ? info.MaxThinkingBack : 0;
                    }

                    // The totals add front and back, for example knowledge 20 on the front and 30
                    // on the back give ScoreOfKnowledge 50.
                    record.ScoreOfKnowledge = record.ScoreOfKnowledge1 + record.ScoreOfKnowledge2;
                    record.ScoreOfThinking = record.ScoreOfThinking1 + record.ScoreOfThinking2;

                    record.ScoreOfSubjective = info.ScoreOfSubjective;

                    // The first character of the basic data code selects how boundaries are set.
                    // With '1' a ratio is applied to the total, with '2' the stored integer is
                    // used as is, and with '3' or any other character the boundaries stay 0. An
                    // empty code throws here once an info row exists.
                    if (basicDataCode.ElementAt(0) != '3')
                    {
                        if (basicDataCode.ElementAt(0) == '1')
                        {
                            // The boundary is the total times the ratio parsed from text, cut
                            // toward zero. Example: total 50 and ratio "0.8" give 40, and total 45
                            // with "0.75" gives 33 from 33.75. A string that double.Parse cannot
                            // read throws and aborts the caller.
                            record.AbBoundaryOfKnowledge = (int)((double?)record.ScoreOfKnowledge * double.Parse(info.AbBoundaryOfKnowledge));
                            record.BcBoundaryOfKnowledge = (int)((double?)record.ScoreOfKnowledge * double.Parse(info.BcBoundaryOfKnowledge));

                            record.AbBoundaryOfThinking = (int)((double?)record.ScoreOfThinking * double.Parse(info.AbBoundaryOfThinking));
                            record.BcBoundaryOfThinking = (int)((double?)record.ScoreOfThinking * double.Parse(info.BcBoundaryOfThinking));
                        }
                        else if (basicDataCode.ElementAt(0) == '2')
                        {
                            // 生活科は読み込んだ値をそのまま入力
                            record.AbBoundaryOfKnowledge = int.Parse(info.AbBoundaryOfKnowledge);
                            // int.Parse rejects decimal text, so these fields must hold whole
                            // numbers for codes starting with '2'.
                            record.BcBoundaryOfKnowledge = int.Parse(info.BcBoundaryOfKnowledge);

                            record.AbBoundaryOfThinking = int.Parse(info.AbBoundaryOfThinking);
                            record.BcBoundaryOfThinking = int.Parse(info.BcBoundaryOfThinking);
                        }
                    }

                    // Print codes are kept on the setting; missing info leaves them unset.
                    record.PrintCodeFront = info.FrontPrintCode;
                    record.PrintCodeBack = info.BackPrintCode;
                }

                // Any result other than one row throws, which stops the remaining units and, under
                // InitalizeGradeSetting, rolls everything back.
                int result = appMainManeger.Insert(record);

                if (result != 1)
                    throw new Exception("バラプリント設定データの生成に失敗しました。");
            }
        }

        /// <summary>
        /// 印刷コードから観点別得点を抜き出す
        /// </summary>
        /// <param name="printCode"></param>
        /// <returns></returns>
        private static PrintScore GetPrintScore(string printCode)
        {
            // The print code is passed as a SQLite parameter, not spliced into the condition. No
            // matching attributes gives null, which tells MakePrintSetting to fall back to the
            // unit's stored maxima.
            var dbCon = AppDataManeger.GetInstance();
            var listPrintInfoAtr  = dbCon.GetList<PrintInfoAttribute>("PrintCode = @PrintCode", new SQLiteParameter("@PrintCode", printCode));

            if (listPrintInfoAtr == null || listPrintInfoAtr.Count < 1)
                return null;


            PrintScore score = new PrintScore();
            // Knowledge and thinking scores are summed over all matching rows, for example two
            // knowledge rows "10" and "15" give 25. The subjective score keeps the last row's
            // text, and rows with other view labels are ignored. A non-integer score makes
            // int.Parse throw.
            foreach (var printInfoAtr in listPrintInfoAtr)
            {
                if (printInfoAtr.View == "知")
                {
                    score.Knowlage += int.Parse(printInfoAtr.Score);
                }
                else if (printInfoAtr.View == "思")
                {
                    score.Thinking += int.Parse(printInfoAtr.Score);
                }
                else if (printInfoAtr.View == "主")
                {
                    score.Subjective = printInfoAtr.Score;
                }
            }

            return score;
        }

        /// <summary>
        /// Accumulator for GetPrintScore; its starting values give 0 for a view the print has no
        /// rows for.
        /// </summary>
        private class PrintScore
        {
            public int Knowlage = 0;
            public int Thinking = 0;
            public string Subjective = "";
        }

        /// <summary>
        /// 印刷データと児童データを削除する
        /// </summary>
        /// <param name="grade"></param>
        /// <param name="subject"></param>
        private static void DeletePrintDataAndUserItemData(int grade, int subject, string oldBasicDataCode, string oldBasicDataCode2)
        {
            // Clears the learner and print data for the grade and subject, and the question data
            // tied to the old basic data codes. UserItemData must be removed before
            // UserItemSetting, because the ids it is deleted by are read from those settings.
            var appMainManager = AppMainManeger.GetInstance();

            // 学習データの削除
            foreach (var userData in appMainManager.GetList<UserItemSetting>(new UserItemSetting { Grade = grade, Subject = subject }))
            {
                appMainManager.DeleteAll<UserItemData>(new UserItemData { UserItemId = userData.UserItemId });
            }

            // ユーザー設定の削除
            appMainManager.DeleteAll<UserItemSetting>(new UserItemSetting { Grade = grade, Subject = subject });

            // 学習データの削除
            appMainManager.DeleteAll<LearningData>(new LearningData { Grade = grade, Subject = subject });

            // 印刷データの削除
            appMainManager.DeleteAll<PrintData>(new PrintData { Grade = grade, Subject = subject });

            // 問題データの削除
            if ((oldBasicDataCode != null) && (oldBasicDataCode.Length > 0))
            {
                // Print codes are looked up in the reference store by the old code; null or empty
                // front and back codes are skipped. If the old code equals the new one, question
                // data for the current prints is removed as well.
                foreach (var printCode in AppDataManeger.GetInstance().GetList<BasicDataUnitInfo>(new BasicDataUnitInfo { BasicDataCode = oldBasicDataCode }))
                {
                    if ((printCode.FrontPrintCode != null) && (printCode.FrontPrintCode.Length > 0))
                    {
                        appMainManager.DeleteAll<PrintQuestionData>(new PrintQuestionData { PrintCode = printCode.FrontPrintCode });
                    }
                    if ((printCode.BackPrintCode != null) && (printCode.BackPrintCode.Length > 0))
                    {
                        appMainManager.DeleteAll<PrintQuestionData>(new PrintQuestionData { PrintCode = printCode.BackPrintCode });
                    }
                }
            }
            // The second old code is handled exactly like the first and is skipped when null or
            // empty.
            if ((oldBasicDataCode2 != null) && (oldBasicDataCode2.Length > 0))
            {
                foreach (var printCode in AppDataManeger.GetInstance().GetList<BasicDataUnitInfo>(new BasicDataUnitInfo { BasicDataCode = oldBasicDataCode2 }))
                {
                    if ((printCode.FrontPrintCode != null) && (printCode.FrontPrintCode.Length > 0))
                    {
                        appMainManager.DeleteAll<PrintQuestionData>(new PrintQuestionData { PrintCode = printCode.FrontPrintCode });
                    }
                    if ((printCode.BackPrintCode != null) && (printCode.BackPrintCode.Length > 0))
                    {
                        appMainManager.DeleteAll<PrintQuestionData>(new PrintQuestionData { PrintCode = printCode.BackPrintCode });
                    }
                }
            }
        }

        /// <summary>
        /// 評価材重みづけ設定の更新（初期化でなく更新）
        /// </summary>
        public static bool InitMaterialWeightSetting(int grade, int subject)
        {
            // Unlike InitalizeGradeSetting this opens no transaction; an exception after the
            // DeleteAll is logged and reported as false.
            var appMainManeger = AppMainManeger.GetInstance();

            try
            {
                appMainManeger.DeleteAll<MaterialWeightSetting>(new MaterialWeightSetting { Grade = grade, Subject = subject });

                for (int semester = 1; semester <= 3; semester++)
                {
                    var userItemList = appMainManeger.GetList<UserItemSetting>(new UserItemSetting { Grade = grade, Subject = subject, Semester = semester }, "Unit");

                    var record = new MaterialWeightSetting
                    {
                        Grade = grade,
                        Subject = subject,
                        Semester = semester,
                        Unit = 0
                    };

                    // With no user items in a semester, the unit 0 row keeps the whole weight of
                    // 100.
                    if (userItemList.Count == 0)
                    {
                        record.Weight = 100;

                        if (appMainManeger.Insert(record) != 1)
                            throw new Exception("評価材重みづけの更新に失敗しました。");

                        continue;
                    }

                    // Weight is shared evenly between the unit 0 row and each user item, and the
                    // remainder of the division goes to unit 0. Example: 2 items give 100 / 3 = 33
                    // with 1 left, so unit 0 gets 34 and each item 33; 6 items give 14 with 2
                    // left, so unit 0 gets 16. The total is always 100.
                    int weight = 100 / (userItemList.Count + 1);
                    int restWeight = 100 - (weight * (userItemList.Count + 1));

                    record.Weight = weight + restWeight;// あまりはテストの重みづけが重くなるように調整

                    if (appMainManeger.Insert(record) != 1)
                        throw new Exception("評価材重みづけの更新に失敗しました。");

                    foreach (var userItem in userItemList)
                    {
                        // Semester comes from the item, which matches the loop semester because
                        // the list was filtered by it; Unit comes from the item.
                        record = new MaterialWeightSetting
                        {
                            Grade = grade,
                            Subject = subject,
                            Semester = userItem.Semester,
                            Unit = userItem.Unit,
                            Weight = weight
                        };

                        if (appMainManeger.Insert(record) != 1)
                            throw new Exception("評価材重みづけの更新に失敗しました。");
                    }

                }

                // True only when every semester's rows were inserted with one affected row each.
                return true;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return false;
            }
        }
    }
}
