/*
 * Holds one student's row for score entry: identity fields and a list of ItemScore entries, each
 * keeping three score texts checked against per-item maximums when they are set. The three setters
 * share one rule: blank input clears the score, an integer from zero to the maximum is stored, an
 * integer above the maximum is stored but raises ScoreRangeError, and anything else throws
 * FormatException. The matching Value properties parse the stored text back to a nullable int for
 * calculation.
 */
using Lorrelix.Common;
using System;
using System.Collections.Generic;

namespace Lorrelix.View.SubT1.UserItemView
{
    public class UserItemModel
    {
        public int StudentId { get; set; }
        public int Grade { get; set; }
        public string Class { get; set; }
        public int No { get; set; }
        public string Gender { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Starts as null rather than an empty list, so a caller must assign it before iterating.
        /// </summary>
        public List<ItemScore> Scores { get; set; } = null;

        public UserItemModel()
        {

        }

    }

    public class ItemScore
    {
        /// <summary>
        /// Raised by any of the three score setters when the parsed value exceeds its maximum; the
        /// value is already stored when handlers run.
        /// </summary>
        public event EventHandler ScoreRangeError;

        /// <summary>
        /// Set to true by every accepted assignment, blank ones included, and never reset in this
        /// class.
        /// </summary>
        public bool isEdit;

        /// <summary>
        /// Both ids start at -1 until a caller assigns them.
        /// </summary>
        public int ItemId = -1;

        public int ItemDataId = -1;
        

        private string _KnowledgeScore = "";
        public string KnowledgeScore
        {
            get => _KnowledgeScore;
            set
            {
                // Whitespace-only text counts as blank and is stored as an empty string, so
                // KnowledgeScoreValue then returns null.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _KnowledgeScore = string.Empty;
                    isEdit = true;
                    return;
                }

                // int.TryParse also accepts surrounding whitespace, so " 12 " passes and is stored
                // with its spaces, while the Value property still reads it as 12.
                if (int.TryParse(value, out int intValue))
                {
                    // Example with KnowledgeMaxScore 50: "60" is stored, isEdit becomes true and
                    // ScoreRangeError fires; "-1" reaches the throw below and leaves the previous
                    // text unchanged.
                    if (0 <= intValue && intValue <= KnowledgeMaxScore)
                    {
                        _KnowledgeScore = value;
                        isEdit = true;
                    }
                    else if(KnowledgeMaxScore < intValue)
                    {
                        _KnowledgeScore = value;
                        isEdit = true;
                        ScoreRangeError?.Invoke(this, new EventArgs());
                    }
                    else
                    {
                        throw new FormatException("入力エラー");
                    }
                }
                else
                {
                    throw new FormatException("入力エラー");
                }

            }
        }
        /// <summary>
        /// No range check happens here, so an over-maximum value kept by the setter comes back as
        /// is.
        /// </summary>
        public int? KnowledgeScoreValue => int.TryParse(_KnowledgeScore, out int parseValue) ? parseValue : (int?)null;


        private string _ThinkingScore = "";
        public string ThinkingScore
        {
            get => _ThinkingScore;
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    _ThinkingScore = string.Empty;
                    isEdit = true;
                    return;
                }

                if (int.TryParse(value, out int intValue))
                {
                    if (0 <= intValue && intValue <= ThinkingMaxScore)
                    {
                        _ThinkingScore = value;
                        isEdit = true;
                    }
                    else if (ThinkingMaxScore < intValue)
                    {
                        _ThinkingScore = value;
                        isEdit = true;
                        ScoreRangeError?.Invoke(this, new EventArgs());
                    }
                    else
                    {
                        throw new FormatException("入力エラー");
                    }
                }
                else
                {
                    throw new FormatException("入力エラー");
                }

            }
        }
        public int? ThinkingScoreValue => int.TryParse(_ThinkingScore, out int parseValue) ? parseValue : (int?)null;


        private string _SubjectiveScore = "";
        public string SubjectiveScore
        {
            get => _SubjectiveScore;
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    _SubjectiveScore = string.Empty;
                    isEdit = true;
                    return;
                }

                if (int.TryParse(value, out int intValue))
                {
                    if (0 <= intValue && intValue <= SubjectiveMaxScore)
                    {
                        _SubjectiveScore = value;
                        isEdit = true;
                    }
                    else if (SubjectiveMaxScore < intValue)
                    {
                        _SubjectiveScore = value;
                        isEdit = true;
                        ScoreRangeError?.Invoke(this, new EventArgs());
                    }
                    else
                    {
                        throw new FormatException("入力エラー");
                    }
                }
                else
                {
                    throw new FormatException("入力エラー");
                }

            }
        }

        public int? SubjectiveScoreValue => int.TryParse(_SubjectiveScore, out int parseValue) ? parseValue : (int?)null;

        /// <summary>
        /// These maximums default to 0, so a score set before they are assigned raises
        /// ScoreRangeError for any value above zero.
        /// </summary>
        public int KnowledgeMaxScore;
         
        public int ThinkingMaxScore;

        public int SubjectiveMaxScore;
    }

}
