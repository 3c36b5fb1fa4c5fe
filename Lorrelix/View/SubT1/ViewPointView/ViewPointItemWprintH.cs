/*
 * Models one student's row with a list of ItemScoreH entries, each holding knowledge, thinking and
 * subjective scores as strings. The numeric scores accept blank input as a clear, or a whole
 * number from 0 to the matching maximum, kept as typed. The subjective score accepts a letter or a
 * digit and stores an uppercase letter. Anything else throws FormatException and leaves the stored
 * value alone, while every accepted value sets isEdit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorrelix.View.SubT1.ViewPointView
{
    public class ViewPointItemWprintHModel
    {
        public int StudentId { get; set; }
        public int Grade { get; set; }
        public string Class { get; set; }
        public int No { get; set; }
        public string Gender { get; set; }
        public string Name { get; set; }
        public List<ItemScoreH> Scores { get; set; }
    }

    public class ItemScoreH
    {
        public int ItemDataId = -1;

        public bool isEdit = false;

        /// <summary>
        /// These must be set before the scores. At the default of 0, only "0" or blank passes.
        /// </summary>
        public int KnowledgeMaxScoreH = 0;
        public int ThinkingMaxScoreH = 0;


        private string _KnowledgeScoreH = "";
        public string KnowledgeScoreH
        {
            get => _KnowledgeScoreH;
            set
            {
                // Whitespace-only input is stored as an empty string.
                if (string.IsNullOrWhiteSpace(value))
                {
                    _KnowledgeScoreH = string.Empty;
                    isEdit = true;
                    return;
                }

                // 値チェック
                if (int.TryParse(value, out int num))
                {
                    // Example: with a maximum of 5, "5" and "05" are stored as typed, while "6"
                    // throws.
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
                    throw new FormatException("入力エラー");
                }
            }
        }

        private string _ThinkingScoreH = "";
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
                // Because the list holds "", an empty string matches here and is stored as "" by
                // ToUpper. Lowercase a, b and c become A, B and C.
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

        /// <summary>
        /// Plain fields that no setter reads.
        /// </summary>
        public int Semester;
        public int Unit;
        public int PrintType;
        public int ViewType;
        public int Surface;
    }
}
