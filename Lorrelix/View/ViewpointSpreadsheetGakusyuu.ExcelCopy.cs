/*
 * Fills one worksheet from two template workbooks. Cell blocks are copied from the first sheet of
 * the input template into the first sheet of a separate output template, then header values,
 * per-student values and the score matrix are written over them. The result is saved under a fresh
 * temp-file name kept in ExcelTmpFileName. Layout follows ed.column, ed.row and ed.matrix: from
 * column 7, a column whose dArea is "□" takes one sheet column and any other takes wideS, and each
 * student takes three sheet rows from row 11. DisplayABCJudgment and eSemester choose the template
 * blocks and how many trailing columns get special header blocks.
 */
using ClosedXML.Excel;
using Lorrelix.Common;
using FenteRix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Data.SQLite;
using System.IO;
namespace Lorrelix.View
{
	/// <summary>
	/// ViewpointSpreadsheetGakusyuu.xaml の相互作用ロジック
	/// </summary>
	public partial class ViewpointSpreadsheetGakusyuu : UserControl
	{
        /// <summary>
        /// All template copies run before any value is written, because IXLRange.CopyTo carries
        /// cell contents along with formatting, so a copy made after a write would replace the
        /// written value. Every formatting pass and every data pass must start at the same column
        /// and step toColumn by the same rule: 1 for a "□" column, wideS otherwise. If one pass
        /// steps differently, headers, formats and scores stop lining up.
        /// </summary>
        public void CopyExcelBody()
        {
            // The template folder is resolved from the process working directory, not from the
            // executable's location: a working directory of X\bin gives X\Data\ExcelTemplate\.
            // GetParent returns null at a drive root, so FullName would then throw.
            string template = System.IO.Directory.GetParent(System.Environment.CurrentDirectory).FullName.ToString() + @"\Data\ExcelTemplate\";
            // This workbook only supplies source blocks; nothing in it is changed or saved.
            string fnameFrom = template + "Excel入力(観点別集計表-学習の達成).xlsx";
            // This workbook is the base of the output but is never written back, because the
            // result is saved under ExcelTmpFileName instead.
            string fnameTo = template + "Excel出力.xlsx";
            // A new random name is drawn on every call, so repeated exports do not reuse a file;
            // the field keeps the path after this method returns.
            ExcelTmpFileName = System.IO.Path.GetTempPath() + System.IO.Path.GetRandomFileName() + ".xlsx";
            // Both workbooks are opened from disk here, so a missing template makes the
            // constructor throw before any copying happens.
            var bookFrom = new ClosedXML.Excel.XLWorkbook(fnameFrom);
            var bookTo = new ClosedXML.Excel.XLWorkbook(fnameTo);
            // Only the first worksheet of each book is used; First throws if a book has no sheets.
            var sheetFrom = bookFrom.Worksheets.First();
            var sheetTo = bookTo.Worksheets.First();
            // Empties the system clipboard; none of the copying below goes through it, since
            // ranges are copied directly between the two in-memory workbooks.
            System.Windows.Clipboard.Clear();
            int lastCol;
            // ClosedXML's Range(a, b, c, d) takes first row, first column, last row, last column.
            // The source calls pass fromColumn first, so throughout this method fromColumn holds
            // the template row and fromRow the template column. The target calls pass toRow and
            // toColumn in the expected order.
            int fromColumn = 1, fromRow = 1, toColumn = 1, toRow = 1;
            // Each student fills three consecutive sheet rows, 11 to 13 for the first student and
            // 14 to 16 for the next. The trailing header blocks of sheet row 3 also span three
            // rows, 3 to 5.
            int vertical = 3;  // 垂直オフセット
            // Sheet columns per non-"□" column: 4 when the ABC judgment is shown (sub-columns at
            // offsets 0 to 3), otherwise 3.
            int wideS = 4;  // コピー元：横幅
            // Number of trailing columns that get their own three-row header block; the loops for
            // sheet rows 3, 4 and 5 stop this many columns before the end for that reason.
            int wideD = 4; //  コピー先：横幅
            // Dropping to three sub-columns also switches most header sources to the three-wide
            // blocks in template rows 15 to 18.
            if (!_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment) { wideS--; }
            // Only the Third semester keeps four trailing header blocks; any other value leaves
            // two: a semester-specific block at Count-2 and the final one at Count-1.
            if (eSemester != SemesterPeriod.SemesterType.Third) { wideD = 2; }
            // 書式
            sheetFrom.Range(1, 1, 10, 6).CopyTo(sheetTo.Range(1, 1, 10, 6));
            // １行目
            toRow = 2; toColumn = 7;
            // Sheet row 2 gets one cell per "□" column and a wideS-wide block per other column,
            // after rows 1 to 10, columns 1 to 6, were taken whole from the template. Example with
            // wideS 4 and columns [A, □, B]: A gets columns 7 to 10, □ gets 11, B gets 12 to 15.
            for (int col = 0; col < ed.column.Count; col++) {
                // The "□" test is checked before any position test, so a "□" column among the last
                // four still takes a one-cell block.
                if (ed.column[col].dArea == "□") {
                    // A "□" cell comes from template row 2; the column is 12 by default.
                    fromColumn = 2; fromRow = 12;
                    // The last column, when it is "□", takes template row 2, column 44 instead of
                    // column 12.
                    if (col == ed.column.Count-1) { sheetFrom.Range(fromColumn, 44, fromColumn, 44).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn)); }
                    else { sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn)); }
                    // A "□" column always advances by exactly one sheet column, whatever wideS is.
                    toColumn += 1;
                } else {
                    // The default source is template row 2 from column 7. With wideS 4, every
                    // position below copies this same block; only in the three-wide case do the
                    // last four columns each get a separate block.
                    fromColumn = 2; fromRow = 7;
                    // Positions are measured from the end, so with fewer than four columns Count-4
                    // is negative and never matches, and the remaining columns are caught by the
                    // later tests.
                    if (col == ed.column.Count - 4)
                    {
                        // Three-wide case for position Count-4: template row 15, columns 14 to 16.
                        if (wideS == 3) { fromColumn = 15; fromRow = 14; sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow + wideS - 1).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn + wideS - 1)); }
                        else { sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow + wideS - 1).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn + wideS - 1)); }
                    }
                    else if (col == ed.column.Count - 3)
                    {
                        // Three-wide case for Count-3: template row 15, columns 21 to 23.
                        if (wideS == 3) { fromColumn = 15; fromRow = 21; sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow + wideS - 1).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn + wideS - 1)); }
                        else { sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow + wideS - 1).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn + wideS - 1)); }
                    }
                    else if (col == ed.column.Count - 2)
                    {
                        // Three-wide case for Count-2: template row 15, columns 28 to 30.
                        if (wideS == 3) { fromColumn = 15; fromRow = 28; sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow + wideS - 1).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn + wideS - 1)); }
                        else { sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow + wideS - 1).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn + wideS - 1)); }
                    }
                    else if (col == ed.column.Count - 1)
                    {
                        // Three-wide case for the last column: template row 15, columns 35 to 37.
                        if (wideS == 3) { fromColumn = 15; fromRow = 35; sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow + wideS - 1).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn + wideS - 1)); }
                        else { sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow + wideS - 1).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn + wideS - 1)); }
                    }
                    else
                    {
                        // Three-wide case for every other column: template row 15, columns 7 to 9.
                        if (wideS == 3) { fromColumn = 15; fromRow = 7; sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow + wideS - 1).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn + wideS - 1)); }
                        else { sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow + wideS - 1).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn + wideS - 1)); }
                    }
                    // This step matches the one the dArea data pass uses, so the text written
                    // later lands in the first cell of the block copied here.
                    toColumn += wideS;
                }
            }
            // ２行目
            toRow = 3; toColumn = 7;
            // Sheet row 3 for every column except the last wideD, copied from one-row template
            // blocks. The trailing columns are handled after the loop with blocks three rows tall.
            // With fewer than wideD columns the bound is negative and the loop does not run.
            for (int col = 0; col < ed.column.Count - wideD; col++) {
                if (ed.column[col].dArea == "□") {
                    // "□" cell for sheet row 3: template row 3, column 12.
                    fromColumn = 3; fromRow = 12;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += 1;
                } else {
                    fromColumn = 3; fromRow = 7;
                    // The three-wide source for general columns is template row 16 from column 7;
                    // rows 17 and 18 hold the matching blocks for sheet rows 4 and 5.
                    if (wideS == 3) { fromColumn = 16; fromRow = 7; }
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow + wideS - 1).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn + wideS - 1));
                    // toColumn leaves this loop at the start of the first trailing column, which
                    // is where the trailing blocks below begin.
                    toColumn += wideS;
                }
            }
            // Third semester: each of the last four columns gets a block covering sheet rows 3 to
            // 5, from template rows 3 to 5 (16 to 18 when three wide). Indexes are Count-4 to
            // Count-1, so ed.column needs at least four entries or the index goes negative.
            if (wideD == 4) {
                lastCol = ed.column.Count - 4;
                // A "□" block here is one column wide and three rows tall. Source columns differ
                // by position: 19, 26, 33 and 44 for "□", and 14, 21, 28 and 35 for other columns.
                if (ed.column[lastCol].dArea == "□") {
                    fromColumn = 3; fromRow = 19;
                    // Example: from template row 3, column 19, this copies template rows 3 to 5 of
                    // column 19 into sheet rows 3 to 5 at the current toColumn.
                    sheetFrom.Range(fromColumn, fromRow, fromColumn + vertical - 1, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow + vertical - 1, toColumn));
                    toColumn += 1;
                } else {
                    fromColumn = 3; fromRow = 14;
                    if (wideS == 3) { fromColumn = 16; fromRow = 14; }
                    // With wideS 4 and the block at column 14, this copies template rows 3 to 5,
                    // columns 14 to 17, into sheet rows 3 to 5, columns toColumn to toColumn+3.
                    sheetFrom.Range(fromColumn, fromRow, fromColumn + vertical - 1, fromRow + wideS - 1).CopyTo(sheetTo.Range(toRow, toColumn, toRow + vertical - 1, toColumn + wideS - 1));
                    toColumn += wideS;
                }

                // Second-to-last-but-one position: sources at column 26 for "□" and 21 otherwise.
                lastCol = ed.column.Count - 3;
                if (ed.column[lastCol].dArea == "□") {
                    fromColumn = 3; fromRow = 26;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn + vertical - 1, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow + vertical - 1, toColumn));
                    toColumn += 1;
                } else {
                    fromColumn = 3; fromRow = 21;
                    if (wideS == 3) { fromColumn = 16; fromRow = 21; }
                    sheetFrom.Range(fromColumn, fromRow, fromColumn + vertical - 1, fromRow + wideS - 1).CopyTo(sheetTo.Range(toRow, toColumn, toRow + vertical - 1, toColumn + wideS - 1));
                    toColumn += wideS;
                }

                // Position Count-2: sources at column 33 for "□" and 28 otherwise.
                lastCol = ed.column.Count - 2;
                if (ed.column[lastCol].dArea == "□") {
                    fromColumn = 3; fromRow = 33;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn + vertical - 1, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow + vertical - 1, toColumn));
                    toColumn += 1;
                } else {
                    fromColumn = 3; fromRow = 28;
                    if (wideS == 3) { fromColumn = 16; fromRow = 28; }
                    sheetFrom.Range(fromColumn, fromRow, fromColumn + vertical - 1, fromRow + wideS - 1).CopyTo(sheetTo.Range(toRow, toColumn, toRow + vertical - 1, toColumn + wideS - 1));
                    toColumn += wideS;
                }

                // The final column uses column 44 for "□" and 35 otherwise, here and in the
                // two-column branch below alike.
                lastCol = ed.column.Count - 1;
                if (ed.column[lastCol].dArea == "□") {
                    fromColumn = 3; fromRow = 44;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn + vertical - 1, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow + vertical - 1, toColumn));
                    toColumn += 1;
                } else {
                    fromColumn = 3; fromRow = 35;
                    if (wideS == 3) { fromColumn = 16; fromRow = 35; }
                    sheetFrom.Range(fromColumn, fromRow, fromColumn + vertical - 1, fromRow + wideS - 1).CopyTo(sheetTo.Range(toRow, toColumn, toRow + vertical - 1, toColumn + wideS - 1));
                    toColumn += wideS;
                }
            } else {
                // Other semesters: only Count-2 and Count-1 get trailing blocks, so ed.column
                // needs at least two entries. The Count-2 block follows eSemester: First reuses
                // the sources of position Count-4 above, Second those of Count-3.
                lastCol = ed.column.Count - 2;
                // Exactly one of these tests can match a given eSemester; when none matches,
                // column Count-2 gets no block and toColumn is not advanced for it.
                if (eSemester == SemesterPeriod.SemesterType.First) {
                    if (ed.column[lastCol].dArea == "□") {
                        fromColumn = 3; fromRow = 19;
                        sheetFrom.Range(fromColumn, fromRow, fromColumn + vertical - 1, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow + vertical - 1, toColumn));
                        toColumn += 1;
                    } else {
                        fromColumn = 3; fromRow = 14;
                        if (wideS == 3) { fromColumn = 16; fromRow = 14; }
                        sheetFrom.Range(fromColumn, fromRow, fromColumn + vertical - 1, fromRow + wideS - 1).CopyTo(sheetTo.Range(toRow, toColumn, toRow + vertical - 1, toColumn + wideS - 1));
                        toColumn += wideS;
                    }
                }
                // Second semester: columns 26 for "□" and 21 otherwise, the same as position
                // Count-3 in the four-column branch.
                if (eSemester == SemesterPeriod.SemesterType.Second) {
                    if (ed.column[lastCol].dArea == "□") {
                        fromColumn = 3; fromRow = 26;
                        sheetFrom.Range(fromColumn, fromRow, fromColumn + vertical - 1, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow + vertical - 1, toColumn));
                        toColumn += 1;
                    } else {
                        fromColumn = 3; fromRow = 21;
                        if (wideS == 3) { fromColumn = 16; fromRow = 21; }
                        sheetFrom.Range(fromColumn, fromRow, fromColumn + vertical - 1, fromRow + wideS - 1).CopyTo(sheetTo.Range(toRow, toColumn, toRow + vertical - 1, toColumn + wideS - 1));
                        toColumn += wideS;
                    }
                }
                if (eSemester == SemesterPeriod.SemesterType.Third) {
                    if (ed.column[lastCol].dArea == "□") {
                        fromColumn = 3; fromRow = 33;
                        sheetFrom.Range(fromColumn, fromRow, fromColumn + vertical - 1, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow + vertical - 1, toColumn));
                        toColumn += 1;
                    } else {
                        fromColumn = 3; fromRow = 28;
                        if (wideS == 3) { fromColumn = 16; fromRow = 28; }
                        sheetFrom.Range(fromColumn, fromRow, fromColumn + vertical - 1, fromRow + wideS - 1).CopyTo(sheetTo.Range(toRow, toColumn, toRow + vertical - 1, toColumn + wideS - 1));
                        toColumn += wideS;
                    }
                }
                // The final column takes the same blocks as in the four-column branch, so its
                // header looks the same for every semester.
                lastCol = ed.column.Count - 1;
                if (ed.column[lastCol].dArea == "□") {
                    fromColumn = 3; fromRow = 44;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn + vertical - 1, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow + vertical - 1, toColumn));
                    toColumn += 1;
                } else {
                    fromColumn = 3; fromRow = 35;
                    if (wideS == 3) { fromColumn = 16; fromRow = 35; }
                    sheetFrom.Range(fromColumn, fromRow, fromColumn + vertical - 1, fromRow + wideS - 1).CopyTo(sheetTo.Range(toRow, toColumn, toRow + vertical - 1, toColumn + wideS - 1));
                    toColumn += wideS;
                }
            }
            // ４行目
            toRow = 4; toColumn = 7;
            // Sheet row 4 repeats the row-3 loop with template row 4, or row 17 when three wide.
            // It again stops before the trailing columns, whose blocks already cover this row.
            for (int col = 0; col < ed.column.Count - wideD; col++) {
                if (ed.column[col].dArea == "□") {
                    // "□" cell for sheet row 4: template row 4, column 12.
                    fromColumn = 4; fromRow = 12;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += 1;
                } else {
                    fromColumn = 4; fromRow = 7;
                    if (wideS == 3) { fromColumn = 17; fromRow = 7; }
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow + wideS - 1).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn + wideS - 1));
                    toColumn += wideS;
                }
            }
            // ５行目
            toRow = 5; toColumn = 7;
            // Sheet row 5 works the same way, from template row 5 (row 18 when three wide); this
            // is the last row the trailing blocks cover.
            for (int col = 0; col < ed.column.Count - wideD; col++) {
                if (ed.column[col].dArea == "□") {
                    fromColumn = 5; fromRow = 12;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += 1;
                } else {
                    fromColumn = 5; fromRow = 7;
                    if (wideS == 3) { fromColumn = 18; fromRow = 7; }
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow + wideS - 1).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn + wideS - 1));
                    toColumn += wideS;
                }
            }
            // ６行目：左側
            toRow = 6; toColumn = 7;
            // From sheet row 6 to row 10, each header row is built in separate passes per
            // sub-column, and these loops cover every column, trailing ones included. The left
            // pass starts at column 7 and copies one cell: template column 7 for normal columns,
            // column 12 for "□".
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    fromColumn = 6; fromRow = 12;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += 1;
                } else {
                    fromColumn = 6; fromRow = 7;
                    // Only offset 0 of the block is filled here; the next passes fill offsets 1
                    // and 2.
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += wideS;
                }
            }
            // ６行目：中央
            toRow = 6; toColumn = 8;
            // Center pass: it starts one column to the right (8) and steps the same way, so
            // toColumn lands on offset 1 of each block. A "□" column gets only a step of 1, since
            // its single cell was filled by the left pass.
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    toColumn += 1;
                } else {
                    fromColumn = 6; fromRow = 8;
                    // Offset 1 comes from template column 8 of the same row.
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += wideS;
                }
            }
            // ６行目：右側
            toRow = 6; toColumn = 9;
            // Right pass: starting at column 9, it hits offset 2 of each block, taken from
            // template column 9.
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    toColumn += 1;
                } else {
                    fromColumn = 6; fromRow = 9;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += wideS;
                }
            }
            // ７行目：左側
            toRow = 7; toColumn = 7;
            // Sheet row 7 repeats the three passes with template row 7; sheet rows 8, 9 and 10
            // below do the same with template rows 8, 9 and 10.
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    fromColumn = 7; fromRow = 12;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += 1;
                } else {
                    fromColumn = 7; fromRow = 7;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += wideS;
                }
            }
            // ７行目：中央
            toRow = 7; toColumn = 8;
            // Offset 1 of sheet row 7 from template row 7, column 8.
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    toColumn += 1;
                } else {
                    fromColumn = 7; fromRow = 8;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += wideS;
                }
            }
            // ７行目：右側
            toRow = 7; toColumn = 9;
            // Offset 2 of sheet row 7 from template row 7, column 9.
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    toColumn += 1;
                } else {
                    fromColumn = 7; fromRow = 9;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += wideS;
                }
            }
            // ８行目：左側
            toRow = 8; toColumn = 7;
            // Sheet row 8, left pass: template row 8, column 7, or column 12 for "□".
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    fromColumn = 8; fromRow = 12;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += 1;
                } else {
                    fromColumn = 8; fromRow = 7;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += wideS;
                }
            }
            // ８行目：中央
            toRow = 8; toColumn = 8;
            // Offset 1 of sheet row 8 from template column 8.
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    toColumn += 1;
                } else {
                    fromColumn = 8; fromRow = 8;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += wideS;
                }
            }
            // ８行目：右側
            toRow = 8; toColumn = 9;
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    toColumn += 1;
                } else {
                    fromColumn = 8; fromRow = 9;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += wideS;
                }
            }
            // ９行目：左側
            toRow = 9; toColumn = 7;
            // Sheet row 9, left pass: template row 9, column 7, or column 12 for "□".
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    fromColumn = 9; fromRow = 12;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += 1;
                } else {
                    fromColumn = 9; fromRow = 7;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += wideS;
                }
            }
            // ９行目：中央
            toRow = 9; toColumn = 8;
            // Offset 1 of sheet row 9 from template column 8.
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    toColumn += 1;
                } else {
                    fromColumn = 9; fromRow = 8;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += wideS;
                }
            }
            // ９行目：右側
            toRow = 9; toColumn = 9;
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    toColumn += 1;
                } else {
                    fromColumn = 9; fromRow = 9;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += wideS;
                }
            }
            // 10行目：左側
            toRow = 10; toColumn = 7;
            // Sheet row 10 is the last header row; below it the student blocks begin at row 11.
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    fromColumn = 10; fromRow = 12;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += 1;
                } else {
                    fromColumn = 10; fromRow = 7;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += wideS;
                }
            }
            // 10行目：中央
            toRow = 10; toColumn = 8;
            // Offset 1 of sheet row 10 from template column 8.
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    toColumn += 1;
                } else {
                    fromColumn = 10; fromRow = 8;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += wideS;
                }
            }
            // 10行目：右側
            toRow = 10; toColumn = 9;
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    toColumn += 1;
                } else {
                    fromColumn = 10; fromRow = 9;
                    sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                    toColumn += wideS;
                }
            }
            // ６行目
            if (_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment) {
                // With the ABC judgment shown, a fourth pass starting at column 10 fills offset 3
                // of every block in sheet rows 6 to 10 from template column 10. Without it wideS
                // is 3 and offset 3 would be the next column's first cell, so these passes must
                // stay inside this condition.
                toRow = 6; toColumn = 10;
                for (int col = 0; col < ed.column.Count; col++) {
                    if (ed.column[col].dArea == "□") {
                        toColumn += 1;
                    } else {
                        fromColumn = 6; fromRow = 10;
                        sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                        toColumn += wideS;
                    }
                }
                // ７行目：評定
                toRow = 7; toColumn = 10;
                // Offset 3 of sheet row 7 from template row 7, column 10.
                for (int col = 0; col < ed.column.Count; col++) {
                    if (ed.column[col].dArea == "□") {
                        toColumn += 1;
                    } else {
                        fromColumn = 7; fromRow = 10;
                        sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                        toColumn += wideS;
                    }
                }
                // ８行目：評定
                toRow = 8; toColumn = 10;
                // Offset 3 of sheet row 8 from template row 8, column 10.
                for (int col = 0; col < ed.column.Count; col++) {
                    if (ed.column[col].dArea == "□") {
                        toColumn += 1;
                    } else {
                        fromColumn = 8; fromRow = 10;
                        sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                        toColumn += wideS;
                    }
                }
                // ９行目：評定
                toRow = 9; toColumn = 10;
                for (int col = 0; col < ed.column.Count; col++) {
                    if (ed.column[col].dArea == "□") {
                        toColumn += 1;
                    } else {
                        fromColumn = 9; fromRow = 10;
                        sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                        toColumn += wideS;
                    }
                }
                // 10行目：評定
                toRow = 10; toColumn = 10;
                // Offset 3 of sheet row 10 from template row 10, column 10.
                for (int col = 0; col < ed.column.Count; col++) {
                    if (ed.column[col].dArea == "□") {
                        toColumn += 1;
                    } else {
                        fromColumn = 10; fromRow = 10;
                        sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                        toColumn += wideS;
                    }
                }
            }
            // 生徒
            toRow = 11; toColumn = 1;
            // Each student's column-1 cell is copied as a three-row block from template rows 11 to
            // 13, column 1, to sheet rows 11, 14, 17 and so on. That way the formatting covers all
            // three of the student's rows. With no students none of the student loops runs and
            // only the header is produced.
            for (int row = 0; row < ed.row.Count; row++) {
                fromColumn = 11; fromRow = 1;
                sheetFrom.Range(fromColumn, fromRow, fromColumn + vertical - 1, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow + vertical - 1, toColumn));
                // toRow moves by vertical (3) so consecutive students never overlap.
                toRow += vertical;
            }
            toRow = 11; toColumn = 2;
            // Column 2 follows the same pattern from template column 2.
            for (int row = 0; row < ed.row.Count; row++) {
                fromColumn = 11; fromRow = 2;
                sheetFrom.Range(fromColumn, fromRow, fromColumn + vertical - 1, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow + vertical - 1, toColumn));
                toRow += vertical;
            }
            toRow = 11; toColumn = 3;
            // Column 3 follows the same pattern from template column 3.
            for (int row = 0; row < ed.row.Count; row++) {
                fromColumn = 11; fromRow = 3;
                sheetFrom.Range(fromColumn, fromRow, fromColumn + vertical - 1, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow + vertical - 1, toColumn));
                toRow += vertical;
            }
            // 生徒
            toRow = 11; toColumn = 4;
            // The name block is two columns wide (4 and 5) and three rows tall, from template rows
            // 11 to 13, columns 4 to 5.
            for (int row = 0; row < ed.row.Count; row++) {
                fromColumn = 11; fromRow = 4;
                sheetFrom.Range(fromColumn, fromRow, fromColumn + vertical - 1, fromRow + 1).CopyTo(sheetTo.Range(toRow, toColumn, toRow + vertical - 1, toColumn + 1));
                toRow += vertical;
            }
            // 種別１学習の達成
            toRow = 11; toColumn = 6;
            // Column 6 gets one cell per student line, each from its own template row: row 11 here
            // for the first line.
            for (int row = 0; row < ed.row.Count; row++) {
                fromColumn = 11; fromRow = 6;
                sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                toRow += vertical;
            }
            // 種別２学びに向かう力
            toRow = 12; toColumn = 6;
            // The second line of each student (rows 12, 15, 18 and so on) takes template row 12,
            // column 6.
            for (int row = 0; row < ed.row.Count; row++) {
                fromColumn = 12; fromRow = 6;
                sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                toRow += vertical;
            }
            // 合成
            toRow = 13; toColumn = 6;
            // The third line (rows 13, 16, 19 and so on) takes template row 13, column 6.
            for (int row = 0; row < ed.row.Count; row++) {
                fromColumn = 13; fromRow = 6;
                sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                toRow += vertical;
            }
            // 成績：左
            toRow = 11;
            // Score-grid formatting: for each student, left, center and right passes run across
            // the columns, stepping exactly like the header passes. The first line uses template
            // row 11; the passes further down use rows 12 and 13.
            for (int row = 0; row < ed.row.Count; row++) {
                // toColumn restarts for every student while toRow keeps advancing by three, so
                // student k's first line is at row 11 + 3k; for k = 2 that is row 17.
                toColumn = 7;
                for (int col = 0; col < ed.column.Count; col++) {
                    if (ed.column[col].dArea == "□") {
                        // A "□" column gets template column 12 here, matching the single-cell
                        // header above it.
                        fromColumn = 11; fromRow = 12;
                        sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                        toColumn += 1;
                    } else {
                        fromColumn = 11; fromRow = 7;
                        sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                        toColumn += wideS;
                    }
                }
                // Moving to the next student only after all columns are done keeps each student's
                // cells in one row.
                toRow += vertical;
            }
            // 成績：中
            toRow = 11;
            // Center pass on the first line: offset 1 of each block from template column 8; "□"
            // columns are stepped over by 1.
            for (int row = 0; row < ed.row.Count; row++) {
                toColumn = 8;
                for (int col = 0; col < ed.column.Count; col++) {
                    if (ed.column[col].dArea == "□") {
                        toColumn += 1;
                    } else {
                        fromColumn = 11; fromRow = 8;
                        sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                        toColumn += wideS;
                    }
                }
                toRow += vertical;
            }
            // 成績：右
            toRow = 11;
            // Right pass on the first line: offset 2 from template column 9.
            for (int row = 0; row < ed.row.Count; row++) {
                toColumn = 9;
                for (int col = 0; col < ed.column.Count; col++) {
                    if (ed.column[col].dArea == "□") {
                        toColumn += 1;
                    } else {
                        fromColumn = 11; fromRow = 9;
                        sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                        toColumn += wideS;
                    }
                }
                toRow += vertical;
            }
            // Ｔ２成績：左
            toRow = 12;
            // The second line of each student (starting at row 12) uses template row 12 in the
            // same three passes.
            for (int row = 0; row < ed.row.Count; row++) {
                toColumn = 7;
                for (int col = 0; col < ed.column.Count; col++) {
                    if (ed.column[col].dArea == "□") {
                        // "□" cell on the second line: template row 12, column 12.
                        fromColumn = 12; fromRow = 12;
                        sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                        toColumn += 1;
                    } else {
                        fromColumn = 12; fromRow = 7;
                        sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                        toColumn += wideS;
                    }
                }
                toRow += vertical;
            }
            // Ｔ２成績：中
            toRow = 12;
            // Offset 1 of the second line from template row 12, column 8.
            for (int row = 0; row < ed.row.Count; row++) {
                toColumn = 8;
                for (int col = 0; col < ed.column.Count; col++) {
                    if (ed.column[col].dArea == "□") {
                        toColumn += 1;
                    } else {
                        fromColumn = 12; fromRow = 8;
                        sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                        toColumn += wideS;
                    }
                }
                toRow += vertical;
            }
            // Ｔ２成績：右
            toRow = 12;
            // Offset 2 of the second line from template row 12, column 9.
            for (int row = 0; row < ed.row.Count; row++) {
                toColumn = 9;
                for (int col = 0; col < ed.column.Count; col++) {
                    if (ed.column[col].dArea == "□") {
                        toColumn += 1;
                    } else {
                        fromColumn = 12; fromRow = 9;
                        sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                        toColumn += wideS;
                    }
                }
                toRow += vertical;
            }
            // 合成成績：左
            toRow = 13;
            // The third line of each student (starting at row 13) uses template row 13.
            for (int row = 0; row < ed.row.Count; row++) {
                toColumn = 7;
                for (int col = 0; col < ed.column.Count; col++) {
                    if (ed.column[col].dArea == "□") {
                        fromColumn = 13; fromRow = 12;
                        sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                        toColumn += 1;
                    } else {
                        fromColumn = 13; fromRow = 7;
                        sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                        toColumn += wideS;
                    }
                }
                toRow += vertical;
            }
            // 合成成績：中
            toRow = 13;
            // Offset 1 of the third line from template row 13, column 8.
            for (int row = 0; row < ed.row.Count; row++) {
                toColumn = 8;
                for (int col = 0; col < ed.column.Count; col++) {
                    if (ed.column[col].dArea == "□") {
                        toColumn += 1;
                    } else {
                        fromColumn = 13; fromRow = 8;
                        sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                        toColumn += wideS;
                    }
                }
                toRow += vertical;
            }
            // 合成成績：右
            toRow = 13;
            // Offset 2 of the third line from template row 13, column 9.
            for (int row = 0; row < ed.row.Count; row++) {
                toColumn = 9;
                for (int col = 0; col < ed.column.Count; col++) {
                    if (ed.column[col].dArea == "□") {
                        toColumn += 1;
                    } else {
                        fromColumn = 13; fromRow = 9;
                        sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                        toColumn += wideS;
                    }
                }
                toRow += vertical;
            }
            // 成績
            if (_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment) {
                // 評定：成績
                toRow = 11;
                // Judgment cells at offset 3 of each student's first line, only when wideS is 4,
                // from template row 11, column 10.
                for (int row = 0; row < ed.row.Count; row++) {
                    toColumn = 10;
                    for (int col = 0; col < ed.column.Count; col++) {
                        if (ed.column[col].dArea == "□") {
                            toColumn += 1;
                        } else {
                            fromColumn = 11; fromRow = 10;
                            sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                            toColumn += wideS;
                        }
                    }
                    toRow += vertical;
                }
                // 評定：Ｔ２
                toRow = 12;
                // Offset 3 of the second line from template row 12, column 10.
                for (int row = 0; row < ed.row.Count; row++) {
                    toColumn = 10;
                    for (int col = 0; col < ed.column.Count; col++) {
                        if (ed.column[col].dArea == "□") {
                            toColumn += 1;
                        } else {
                            fromColumn = 12; fromRow = 10;
                            sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                            toColumn += wideS;
                        }
                    }
                    toRow += vertical;
                }
                // 評定：合成
                toRow = 13;
                // Offset 3 of the third line from template row 13, column 10.
                for (int row = 0; row < ed.row.Count; row++) {
                    toColumn = 10;
                    for (int col = 0; col < ed.column.Count; col++) {
                        if (ed.column[col].dArea == "□") {
                            toColumn += 1;
                        } else {
                            fromColumn = 13; fromRow = 10;
                            sheetFrom.Range(fromColumn, fromRow, fromColumn, fromRow).CopyTo(sheetTo.Range(toRow, toColumn, toRow, toColumn));
                            toColumn += wideS;
                        }
                    }
                    toRow += vertical;
                }
            }
            // データ
            sheetTo.Cell(1, 5).Value = ed.fix.subject + " " + ed.fix.grade;
            // Subject and grade, joined by a space, go in row 1, column 5; the title goes in row
            // 2, column 1. Both cells lie inside the rows 1 to 10, columns 1 to 6 block copied
            // first, which is why these writes come after it.
            sheetTo.Cell(2, 1).Value = ed.fix.title;
            // １行目
            toRow = 2; toColumn = 7;
            // Sheet row 2 receives dArea at the first cell of each column's block, stepping as in
            // the formatting pass. Both branches write the same value and differ only in the step,
            // so a "□" column shows "□" itself.
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    sheetTo.Cell(toRow, toColumn).Value = ed.column[col].dArea;
                    toColumn += 1;
                } else {
                    sheetTo.Cell(toRow, toColumn).Value = ed.column[col].dArea;
                    toColumn += wideS;
                }
            }
            // ２行目
            toRow = 3; toColumn = 7;
            // Semester text goes into sheet row 3 for every column, including the trailing ones
            // whose row-3 block reaches down to row 5.
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    sheetTo.Cell(toRow, toColumn).Value = ed.column[col].semester;
                    toColumn += 1;
                } else {
                    sheetTo.Cell(toRow, toColumn).Value = ed.column[col].semester;
                    toColumn += wideS;
                }
            }
            // ３行目
            toRow = 4; toColumn = 7;
            // unit goes into sheet row 4 at the same starting columns.
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    sheetTo.Cell(toRow, toColumn).Value = ed.column[col].unit;
                    toColumn += 1;
                } else {
                    sheetTo.Cell(toRow, toColumn).Value = ed.column[col].unit;
                    toColumn += wideS;
                }
            }
            // ４行目：列の特殊名称
            toRow = 5; toColumn = 7;
            // From sheet row 5 on, a "□" column gets a single space rather than a field value, and
            // only in its one cell; the center and right passes below just step over it.
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    sheetTo.Cell(toRow, toColumn).Value = string.Empty + " ";
                    toColumn += 1;
                } else {
                    // uName is the only value written to sheet row 5 for a normal column; offsets
                    // 1 to 3 keep only their copied formatting.
                    sheetTo.Cell(toRow, toColumn).Value = ed.column[col].uName;
                    toColumn += wideS;
                }
            }
            // ５行目
            toRow = 6; toColumn = 7;
            // Sheet row 6 splits each block into three cells: fore1 at offset 0, then back1
            // (starting column 8) and total1 (starting column 9).
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    sheetTo.Cell(toRow, toColumn).Value = string.Empty + " ";
                    toColumn += 1;
                } else {
                    sheetTo.Cell(toRow, toColumn).Value = ed.column[col].fore1;
                    toColumn += wideS;
                }
            }
            // ５行目
            toRow = 6; toColumn = 8;
            // back1 at offset 1 of sheet row 6.
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    toColumn += 1;
                } else {
                    sheetTo.Cell(toRow, toColumn).Value = ed.column[col].back1;
                    toColumn += wideS;
                }
            }
            // ５行目
            toRow = 6; toColumn = 9;
            // total1 at offset 2 of sheet row 6.
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    toColumn += 1;
                } else {
                    sheetTo.Cell(toRow, toColumn).Value = ed.column[col].total1;
                    toColumn += wideS;
                }
            }
            // ６行目
            toRow = 7; toColumn = 7;
            // Sheet rows 7, 8 and 9 use the same three-way split: full1F/full1B/full1T, then
            // full2F/full2B/full2T, then fullTF/fullTB/fullTT.
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    sheetTo.Cell(toRow, toColumn).Value = string.Empty + " ";
                    toColumn += 1;
                } else {
                    sheetTo.Cell(toRow, toColumn).Value = ed.column[col].full1F;
                    toColumn += wideS;
                }
            }
            // ６行目
            toRow = 7; toColumn = 8;
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    toColumn += 1;
                } else {
                    sheetTo.Cell(toRow, toColumn).Value = ed.column[col].full1B;
                    toColumn += wideS;
                }
            }
            // ６行目
            toRow = 7; toColumn = 9;
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    toColumn += 1;
                } else {
                    sheetTo.Cell(toRow, toColumn).Value = ed.column[col].full1T;
                    toColumn += wideS;
                }
            }
            // ７行目
            toRow = 8; toColumn = 7;
            // Sheet row 8, left cell: full2F, or a single space for "□".
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    sheetTo.Cell(toRow, toColumn).Value = string.Empty + " ";
                    toColumn += 1;
                } else {
                    sheetTo.Cell(toRow, toColumn).Value = ed.column[col].full2F;
                    toColumn += wideS;
                }
            }
            // ７行目
            toRow = 8; toColumn = 8;
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    toColumn += 1;
                } else {
                    sheetTo.Cell(toRow, toColumn).Value = ed.column[col].full2B;
                    toColumn += wideS;
                }
            }
            // ７行目
            toRow = 8; toColumn = 9;
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    toColumn += 1;
                } else {
                    sheetTo.Cell(toRow, toColumn).Value = ed.column[col].full2T;
                    toColumn += wideS;
                }
            }
            // ８行目
            toRow = 9; toColumn = 7;
            // Sheet row 9, left cell: fullTF, or a single space for "□".
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    sheetTo.Cell(toRow, toColumn).Value = string.Empty + " ";
                    toColumn += 1;
                } else {
                    sheetTo.Cell(toRow, toColumn).Value = ed.column[col].fullTF;
                    toColumn += wideS;
                }
            }
            // ８行目
            toRow = 9; toColumn = 8;
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    toColumn += 1;
                } else {
                    sheetTo.Cell(toRow, toColumn).Value = ed.column[col].fullTB;
                    toColumn += wideS;
                }
            }
            // ８行目
            toRow = 9; toColumn = 9;
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    toColumn += 1;
                } else {
                    sheetTo.Cell(toRow, toColumn).Value = ed.column[col].fullTT;
                    toColumn += wideS;
                }
            }
            // ９行目
            toRow = 10; toColumn = 7;
            // Sheet row 10 takes fore2, back2 and total2 at offsets 0, 1 and 2.
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    sheetTo.Cell(toRow, toColumn).Value = string.Empty + " ";
                    toColumn += 1;
                } else {
                    sheetTo.Cell(toRow, toColumn).Value = ed.column[col].fore2;
                    toColumn += wideS;
                }
            }
            // ９行目
            toRow = 10; toColumn = 8;
            // back2 at offset 1 of sheet row 10.
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    toColumn += 1;
                } else {
                    sheetTo.Cell(toRow, toColumn).Value = ed.column[col].back2;
                    toColumn += wideS;
                }
            }
            // ９行目
            toRow = 10; toColumn = 9;
            // total2 at offset 2 of sheet row 10.
            for (int col = 0; col < ed.column.Count; col++) {
                if (ed.column[col].dArea == "□") {
                    toColumn += 1;
                } else {
                    sheetTo.Cell(toRow, toColumn).Value = ed.column[col].total2;
                    toColumn += wideS;
                }
            }
            // With the judgment shown, offset 3 of sheet rows 6 to 10 receives gray1 to gray4 and
            // then judge. The guard is needed for the same reason as in the formatting passes:
            // with wideS 3, offset 3 belongs to the next column.
            if (_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment) {
                // 評定
                toRow = 6; toColumn = 10;
                for (int col = 0; col < ed.column.Count; col++) {
                    if (ed.column[col].dArea == "□") {
                        toColumn += 1;
                    } else {
                        sheetTo.Cell(toRow, toColumn).Value = ed.column[col].gray1;
                        toColumn += wideS;
                    }
                }
                // 評定
                toRow = 7; toColumn = 10;
                for (int col = 0; col < ed.column.Count; col++) {
                    if (ed.column[col].dArea == "□") {
                        toColumn += 1;
                    } else {
                        sheetTo.Cell(toRow, toColumn).Value = ed.column[col].gray2;
                        toColumn += wideS;
                    }
                }
                // 評定
                toRow = 8; toColumn = 10;
                // gray3 at offset 3 of sheet row 8.
                for (int col = 0; col < ed.column.Count; col++) {
                    if (ed.column[col].dArea == "□") {
                        toColumn += 1;
                    } else {
                        sheetTo.Cell(toRow, toColumn).Value = ed.column[col].gray3;
                        toColumn += wideS;
                    }
                }
                // 評定
                toRow = 9; toColumn = 10;
                for (int col = 0; col < ed.column.Count; col++) {
                    if (ed.column[col].dArea == "□") {
                        toColumn += 1;
                    } else {
                        sheetTo.Cell(toRow, toColumn).Value = ed.column[col].gray4;
                        toColumn += wideS;
                    }
                }
                // 評定
                toRow = 10; toColumn = 10;
                // judge at offset 3 of sheet row 10.
                for (int col = 0; col < ed.column.Count; col++) {
                    if (ed.column[col].dArea == "□") {
                        toColumn += 1;
                    } else {
                        sheetTo.Cell(toRow, toColumn).Value = ed.column[col].judge;
                        toColumn += wideS;
                    }
                }
            }
            // 生徒
            toRow = 11; toColumn = 1;
            // One value per student at rows 11, 14, 17 and so on: cls in column 1, then sex,
            // number and name in columns 2, 3 and 4. Each goes in the top cell of the three-row
            // block copied earlier.
            for (int row = 0; row < ed.row.Count; row++) {
                sheetTo.Cell(toRow, toColumn).Value = ed.row[row].cls;
                toRow += vertical;
            }
            // sex in column 2.
            toRow = 11; toColumn = 2;
            for (int row = 0; row < ed.row.Count; row++) {
                sheetTo.Cell(toRow, toColumn).Value = ed.row[row].sex;
                toRow += vertical;
            }
            // number in column 3.
            toRow = 11; toColumn = 3;
            for (int row = 0; row < ed.row.Count; row++) {
                sheetTo.Cell(toRow, toColumn).Value = ed.row[row].number;
                toRow += vertical;
            }
            // name in column 4, the left cell of the two-column name block.
            toRow = 11; toColumn = 4;
            for (int row = 0; row < ed.row.Count; row++) {
                sheetTo.Cell(toRow, toColumn).Value = ed.row[row].name;
                toRow += vertical;
            }
            // 種別１
            toRow = 11; toColumn = 6;
            // kind1, kind2 and total go into column 6 on the first, second and third line of each
            // student's block.
            for (int row = 0; row < ed.row.Count; row++) {
                sheetTo.Cell(toRow, toColumn).Value = ed.row[row].kind1;
                toRow += vertical;
            }
            // 種別２
            toRow = 12; toColumn = 6;
            // kind2 in column 6 on each student's second line.
            for (int row = 0; row < ed.row.Count; row++) {
                sheetTo.Cell(toRow, toColumn).Value = ed.row[row].kind2;
                toRow += vertical;
            }
            // 合成
            toRow = 13; toColumn = 6;
            // total in column 6 on each student's third line.
            for (int row = 0; row < ed.row.Count; row++) {
                sheetTo.Cell(toRow, toColumn).Value = ed.row[row].total;
                toRow += vertical;
            }
            // 評価１
            toRow = 11;
            // Scores come from ed.matrix in row-major order, with dataIndex = row × column count +
            // col. With 5 columns, student 2 and column 3 give index 13. The matrix therefore
            // needs at least row count × column count entries.
            for (int row = 0; row < ed.row.Count; row++) {
                toColumn = 7;
                for (int col = 0; col < ed.column.Count; col++) {
                    int dataIndex = row * ed.column.Count + col;
                    if (ed.column[col].dArea == "□") {
                        // A "□" column gets a single space in its one cell on each line, matching
                        // the header rows above.
                        sheetTo.Cell(toRow, toColumn).Value = " " + string.Empty;
                        toColumn += 1;
                    } else {
                        // score1F at offset 0 of the first line.
                        sheetTo.Cell(toRow, toColumn).Value = ed.matrix[dataIndex].score1F;
                        toColumn += wideS;
                    }
                }
                toRow += vertical;
            }
            // 評価２
            toRow = 11;
            // Offset 1 of the first line gets score1B; "□" columns get no write, only a step of 1.
            for (int row = 0; row < ed.row.Count; row++) {
                toColumn = 8;
                for (int col = 0; col < ed.column.Count; col++) {
                    int dataIndex = row * ed.column.Count + col;
                    if (ed.column[col].dArea == "□") {
                        toColumn += 1;
                    } else {
                        sheetTo.Cell(toRow, toColumn).Value = ed.matrix[dataIndex].score1B;
                        toColumn += wideS;
                    }
                }
                toRow += vertical;
            }
            // 評価３
            toRow = 11;
            // Offset 2 of the first line gets score1T.
            for (int row = 0; row < ed.row.Count; row++) {
                toColumn = 9;
                for (int col = 0; col < ed.column.Count; col++) {
                    int dataIndex = row * ed.column.Count + col;
                    if (ed.column[col].dArea == "□") {
                        toColumn += 1;
                    } else {
                        sheetTo.Cell(toRow, toColumn).Value = ed.matrix[dataIndex].score1T;
                        toColumn += wideS;
                    }
                }
                toRow += vertical;
            }
            // Ｔ２評価１
            toRow = 12;
            // The second line of each student (starting at row 12) takes score2F, score2B and
            // score2T at offsets 0 to 2.
            for (int row = 0; row < ed.row.Count; row++) {
                toColumn = 7;
                for (int col = 0; col < ed.column.Count; col++) {
                    int dataIndex = row * ed.column.Count + col;
                    if (ed.column[col].dArea == "□") {
                        sheetTo.Cell(toRow, toColumn).Value = " " + string.Empty;
                        toColumn += 1;
                    } else {
                        sheetTo.Cell(toRow, toColumn).Value = ed.matrix[dataIndex].score2F;
                        toColumn += wideS;
                    }
                }
                toRow += vertical;
            }

            // Ｔ２評価２
            toRow = 12;
            // score2B at offset 1 of the second line.
            for (int row = 0; row < ed.row.Count; row++) {
                toColumn = 8;
                for (int col = 0; col < ed.column.Count; col++) {
                    int dataIndex = row * ed.column.Count + col;
                    if (ed.column[col].dArea == "□") {
                        toColumn += 1;
                    } else {
                        sheetTo.Cell(toRow, toColumn).Value = ed.matrix[dataIndex].score2B;
                        toColumn += wideS;
                    }
                }
                toRow += vertical;
            }
            // Ｔ２評価３
            toRow = 12;
            // score2T at offset 2 of the second line.
            for (int row = 0; row < ed.row.Count; row++) {
                toColumn = 9;
                for (int col = 0; col < ed.column.Count; col++) {
                    int dataIndex = row * ed.column.Count + col;
                    if (ed.column[col].dArea == "□") {
                        toColumn += 1;
                    } else {
                        sheetTo.Cell(toRow, toColumn).Value = ed.matrix[dataIndex].score2T;
                        toColumn += wideS;
                    }
                }
                toRow += vertical;
            }
            // 合成評価１
            toRow = 13;
            // The third line (starting at row 13) takes scoreTF, scoreTB and scoreTT.
            for (int row = 0; row < ed.row.Count; row++) {
                toColumn = 7;
                for (int col = 0; col < ed.column.Count; col++) {
                    int dataIndex = row * ed.column.Count + col;
                    if (ed.column[col].dArea == "□") {
                        sheetTo.Cell(toRow, toColumn).Value = " " + string.Empty;
                        toColumn += 1;
                    } else {
                        sheetTo.Cell(toRow, toColumn).Value = ed.matrix[dataIndex].scoreTF;
                        toColumn += wideS;
                    }
                }
                toRow += vertical;
            }
            // 合成評価２
            toRow = 13;
            // scoreTB at offset 1 of the third line.
            for (int row = 0; row < ed.row.Count; row++) {
                toColumn = 8;
                for (int col = 0; col < ed.column.Count; col++) {
                    int dataIndex = row * ed.column.Count + col;
                    if (ed.column[col].dArea == "□") {
                        toColumn += 1;
                    } else {
                        sheetTo.Cell(toRow, toColumn).Value = ed.matrix[dataIndex].scoreTB;
                        toColumn += wideS;
                    }
                }
                toRow += vertical;
            }
            // 合成評価３
            toRow = 13;
            // scoreTT at offset 2 of the third line.
            for (int row = 0; row < ed.row.Count; row++) {
                toColumn = 9;
                for (int col = 0; col < ed.column.Count; col++) {
                    int dataIndex = row * ed.column.Count + col;
                    if (ed.column[col].dArea == "□") {
                        toColumn += 1;
                    } else {
                        sheetTo.Cell(toRow, toColumn).Value = ed.matrix[dataIndex].scoreTT;
                        toColumn += wideS;
                    }
                }
                toRow += vertical;
            }
            // 評価
            if (_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment) {
                // With the judgment shown, offset 3 of each student's three lines gets score1J,
                // score2J and scoreTJ, using the same dataIndex as the other scores.
                toRow = 11;
                for (int row = 0; row < ed.row.Count; row++) {
                    toColumn = 10;
                    for (int col = 0; col < ed.column.Count; col++) {
                        int dataIndex = row * ed.column.Count + col;
                        if (ed.column[col].dArea == "□") {
                            toColumn += 1;
                        } else {
                            sheetTo.Cell(toRow, toColumn).Value = ed.matrix[dataIndex].score1J;
                            toColumn += wideS;
                        }
                    }
                    toRow += vertical;
                }
                // score2J at offset 3 of each second line.
                toRow = 12;
                for (int row = 0; row < ed.row.Count; row++) {
                    toColumn = 10;
                    for (int col = 0; col < ed.column.Count; col++) {
                        int dataIndex = row * ed.column.Count + col;
                        if (ed.column[col].dArea == "□") {
                            toColumn += 1;
                        } else {
                            sheetTo.Cell(toRow, toColumn).Value = ed.matrix[dataIndex].score2J;
                            toColumn += wideS;
                        }
                    }
                    toRow += vertical;
                }
                // scoreTJ at offset 3 of each third line, the last value written before the
                // workbook is saved to ExcelTmpFileName.
                toRow = 13;
                for (int row = 0; row < ed.row.Count; row++) {
                    toColumn = 10;
                    for (int col = 0; col < ed.column.Count; col++) {
                        int dataIndex = row * ed.column.Count + col;
                        if (ed.column[col].dArea == "□") {
                            toColumn += 1;
                        } else {
                            sheetTo.Cell(toRow, toColumn).Value = ed.matrix[dataIndex].scoreTJ;
                            toColumn += wideS;
                        }
                    }
                    toRow += vertical;
                }
            }
            // ファイルに保存
            bookTo.SaveAs(ExcelTmpFileName);
            // 処理時間
            ld.Stop();
        }
    }
}
