/*
 * Models one student's row with a list of ItemScoreHK entries, each holding scores for two sides,
 * H and K. Both sides have knowledge and thinking scores as strings, each checked against its own
 * maximum field. Blank input clears, a whole number from 0 to the maximum is kept as typed, and
 * other text throws FormatException with the stored value unchanged. Only the H side has a
 * subjective score, which takes a letter or a digit and stores an uppercase letter. Every accepted
 * assignment on any of the five scores sets the shared isEdit flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorrelix.View.SubT1.ViewPointView
{
    public class ViewPointItemWprintHKModel
    {
        public int StudentId { get; set; }
        public int Grade { get; set; }
        public string Class { get; set; }
        public int No { get; set; }
        public string Gender { get; set; }
        public string Name { get; set; }
        public List<ItemScoreHK> Scores { get; set; }
    }

    public class ItemScoreHK
    {
        /// <summary>
        /// Starts at -1, and this class never assigns it.
        /// </summary>
        public int ItemDataId = -1;

        /// <summary>
        /// Shared by all five setters, so it cannot tell which score changed. Nothing here resets
        /// it.
        /// </summary>
        public bool isEdit = false;

        /// <summary>
        /// Each maximum bounds only its own score. At the default of 0, only "0" or blank is
        /// accepted.
        /// </summary>
        public int KnowledgeMaxScoreH = 0;
        public int ThinkingMaxScoreH = 0;


        public int KnowledgeMaxScoreK = 0;
        public int ThinkingMaxScoreK = 0;


        private string _KnowledgeScoreH = "";
        public string KnowledgeScoreH
        {
            get => _KnowledgeScoreH;
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    _KnowledgeScoreH = string.Empty;
                    isEdit = true;
                    return;
                }

                // 値チェック
                if (int.TryParse(value, out int num))
                {
                    // Example: with a maximum of 20, "20" and " 7" are stored as typed, while "21"
                    // and "-3" throw.
                    if (0 <= num && num <= KnowledgeMaxScoreH)
                    {
                        _KnowledgeScoreH = value;
                        isEdit = true;
                    }
                    else
                    {
                        throw new FormatException("入力エラー");
                    }
                }
                else
                {
                    // Text such as "7.5" or a value beyond the int range fails TryParse.
                    throw new FormatException("入力エラー");
                }
            }
        }

        private string _ThinkingScoreH = "";
        /// <summary>
        /// Same rules as KnowledgeScoreH, bounded by ThinkingMaxScoreH.
        /// </summary>
        public string ThinkingScoreH
        {
            get => _ThinkingScoreH;
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    _ThinkingScoreH = string.Empty;
                    isEdit = true;
                    return;
                }

                // 値チェック
                if (int.TryParse(value, out int num))
                {
                    if (0 <= num && num <= ThinkingMaxScoreH)
                    {
                        _ThinkingScoreH = value;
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

        private string _SubjectiveScoreH = "";
        public string SubjectiveScoreH
        {
            get => _SubjectiveScoreH;
            set
            {
                // The list contains "", so an empty string is stored as "" here. Lowercase a, b
                // and c are uppercased to A, B and C.
                var calueList = new string[7] { "", "a", "b", "c", "A", "B", "C" };

                if (calueList.Contains(value))
                {
                    _SubjectiveScoreH = value.ToUpper();
                    isEdit = true;
                }
                else if (value == "3")
                {
                    _SubjectiveScoreH = "A";
                    isEdit = true;
                }
                else if (value == "2")
                {
                    _SubjectiveScoreH = "B";
                    isEdit = true;
                }
                else if (value == "1")
                {
                    _SubjectiveScoreH = "C";
                    isEdit = true;
                }
                else if (string.IsNullOrEmpty(value))
                {
                    _SubjectiveScoreH = null;
                    isEdit = true;
                }
                else
                {
                    throw new FormatException("入力エラー");
                }
            }
        }

        private string _KnowledgeScoreK = "";
        /// <summary>
        /// The K-side knowledge score follows the same rules as the H side but is bounded by
        /// KnowledgeMaxScoreK.
        /// </summary>
        public string KnowledgeScoreK
        {
            get => _KnowledgeScoreK;
            set
            {
                // Whitespace-only input is stored as an empty string.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _KnowledgeScoreK = string.Empty;
                    isEdit = true;
                    return;
                }

                // 値チェック
                if (int.TryParse(value, out int num))
                {
                    if (0 <= num && num <= KnowledgeMaxScoreK)
                    {
                        _KnowledgeScoreK = value;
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

        private string _ThinkingScoreK = "";
        /// <summary>
        /// Same rules, bounded by ThinkingMaxScoreK.
        /// </summary>
        public string ThinkingScoreK
        {
            get => _ThinkingScoreK;
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    _ThinkingScoreK = string.Empty;
                    isEdit = true;
                    return;
                }

                // 値チェック
                if (int.TryParse(value, out int num))
                {
                    if (0 <= num && num <= ThinkingMaxScoreK)
                    {
                        _ThinkingScoreK = value;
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
        /// Plain fields that none of the setters read.
        /// </summary>
        public int Semester;
        public int Unit;
        public int PrintType;
        public int ViewType;
        public int Surface;
    }
}
