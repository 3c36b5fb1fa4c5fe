/*
 * Holds one student row for a learning-evaluation grid: the student's identity fields plus a list
 * of ItemScore cells. ItemScore turns each entered score into "", "A", "B" or "C". It accepts the
 * letters a to c in either case, or the digits 3, 2 and 1, which map to A, B and C. Every accepted
 * assignment sets isEdit, so callers can tell which cells changed; other input throws.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lorrelix.View.SubT1.LearningView
{
    public class LearningItemModel
    {
        //生徒ID
        public int StudentId { get; set; }
        //学年
        public int Grade { get; set; }
        //組
        public string Class { get; set; }
        //出席番号
        public int No { get; set; }
        //性別
        public string Gender { get; set; }
        //氏名
        public string Name { get; set; }

        //学習評価
        public List<ItemScore> Scores { get; set; }
    }

    /// <summary>
    /// 学習評価項目
    /// </summary>
    public class ItemScore
    {
        /// <summary>
        /// Set to true by every accepted Score assignment, including clearing it to empty; nothing
        /// in this class resets it.
        /// </summary>
        public bool isEdit = false;
        // ユーザ独自データID
        public int ItemDataId = -1;

        private string _Score = "";
        public int Semester;
        public int UnitOrder;

        /// <summary>
        /// 得点
        /// </summary>
        public string Score
        {
            get { return _Score; }
            set
            {
                string[] allows = new string[] { "", "a", "b", "c", "A", "B", "C" };

                // An empty string clears the score and still counts as an edit.
                if (value.Length == 0)
                {
                    _Score = "";
                    isEdit = true;
                    return;
                }
                else if (allows.Contains(value.Substring(0, 1)))
                {
                    _Score = value.Substring(0, 1).ToUpper();
                    isEdit = true;
                    return;
                }

                // Digits map in reverse order, so "3" stores "A", "2" stores "B" and "1" stores
                // "C".
                if (value.Substring(0, 1) == "3")
                {
                    _Score = "A";
                    isEdit = true;
                    return;
                }
                else if (value.Substring(0, 1) == "2")
                {
                    _Score = "B";
                    isEdit = true;
                    return;
                }
                else if (value.Substring(0, 1) == "1")
                {
                    _Score = "C";
                    isEdit = true;
                    return;
                }
                else
                {
                    // Any other first character, such as "4" or "d", leaves the old score and
                    // isEdit untouched.
                    throw new System.FormatException("入力エラー");
                }
            }
        }
    }
}
