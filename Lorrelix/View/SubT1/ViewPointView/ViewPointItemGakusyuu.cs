/*
 * Models one student's row in the learning-achievement viewpoint grid, with identity fields and a
 * list of per-unit ItemScoreSB entries. Each entry keeps knowledge and thinking scores for the S
 * and B sides as strings, and every setter checks its value against the matching maximum field.
 * Blank or whitespace input clears the score, a whole number from 0 to the maximum is kept as
 * typed, and other input throws FormatException while the stored value stays unchanged. Each
 * accepted assignment sets isEdit, which nothing here resets.
 */
using System;
using System.Collections.Generic;

namespace Lorrelix.View.SubT1.ViewPointView
{
    public class ViewPointItemGakusyuuModel
    {
        public int StudentId { get; set; }
        public int Grade { get; set; }
        public string Class { get; set; }
        public int No { get; set; }
        public string Gender { get; set; }
        public string Name { get; set; }
        public List<ItemScoreSB> Scores { get; set; }
    }

    public class ItemScoreSB
    {
        /// <summary>
        /// Starts at -1, and nothing in this class assigns it.
        /// </summary>
        public int ItemDataId = -1;

        /// <summary>
        /// Becomes true on any accepted set, including a clear or re-entering the same value.
        /// </summary>
        public bool isEdit = false;

        /// <summary>
        /// Maximums must be assigned before scores. At the default of 0, only "0" or blank input
        /// passes.
        /// </summary>
        public int KnowledgeMaxScoreS = 0;
        public int ThinkingMaxScoreS = 0;


        public int KnowledgeMaxScoreB = 0;
        public int ThinkingMaxScoreB = 0;


        private string _KnowledgeScoreS = "";
        public string KnowledgeScoreS
        {
            get => _KnowledgeScoreS;
            set
            {
                // Whitespace-only input is stored as an empty string rather than as typed.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _KnowledgeScoreS = string.Empty;
                    isEdit = true;
                    return;
                }

                // 値チェック
                if (int.TryParse(value, out int num))
                {
                    // The text itself is kept, not num, so "05" or " 5" keep their form. With a
                    // maximum of 10, "10" is stored while "11" and "-1" throw.
                    if (0 <= num && num <= KnowledgeMaxScoreS)
                    {
                        _KnowledgeScoreS = value;
                        isEdit = true;
                    }
                    else
                    {
                        throw new FormatException("入力エラー");
                    }
                }
                else
                {
                    // Decimals such as "5.0" and numbers outside the int range fail TryParse and
                    // throw here.
                    throw new FormatException("入力エラー");
                }
            }
        }

        private string _ThinkingScoreS = "";
        /// <summary>
        /// Same rules as KnowledgeScoreS, bounded by ThinkingMaxScoreS.
        /// </summary>
        public string ThinkingScoreS {
            get => _ThinkingScoreS;
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    _ThinkingScoreS = string.Empty;
                    isEdit = true;
                    return;
                }

                // 値チェック
                if (int.TryParse(value, out int num))
                {
                    if (0 <= num && num <= ThinkingMaxScoreS)
                    {
                        _ThinkingScoreS = value;
                        isEdit = true;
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

       
        private string _KnowledgeScoreB = "";
        /// <summary>
        /// Same rules for the B side, bounded by KnowledgeMaxScoreB.
        /// </summary>
        public string KnowledgeScoreB
        {
            get => _KnowledgeScoreB;
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    _KnowledgeScoreB = string.Empty;
                    isEdit = true;
                    return;
                }

                // 値チェック
                if (int.TryParse(value, out int num))
                {
                    if (0 <= num && num <= KnowledgeMaxScoreB)
                    {
                        _KnowledgeScoreB = value;
                        isEdit = true;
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

        private string _ThinkingScoreB = "";
        /// <summary>
        /// Same rules, bounded by ThinkingMaxScoreB.
        /// </summary>
        public string ThinkingScoreB
        {
            get => _ThinkingScoreB;
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    _ThinkingScoreB = string.Empty;
                    isEdit = true;
                    return;
                }

                // 値チェック
                if (int.TryParse(value, out int num))
                {
                    if (0 <= num && num <= ThinkingMaxScoreB)
                    {
                        _ThinkingScoreB = value;
                        isEdit = true;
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
        /// Plain fields that none of the score setters read.
        /// </summary>
        public int Semester;
        public int Unit;
        public int PrintType;
        public int ViewType;
    }
}
