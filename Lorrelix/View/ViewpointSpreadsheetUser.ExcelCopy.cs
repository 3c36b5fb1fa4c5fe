/*
 * Builds an Excel sheet from two template workbooks and the data in ed. Styled cell blocks are
 * copied from the first worksheet of a source template into the first worksheet of a loaded output
 * template. Header texts, student details and scores are then written over them, and the result is
 * saved to a new temporary file whose path is kept in ExcelTmpFileName. Three counters shape the
 * whole layout: m is how many sheet columns each non-"□" column of ed.column takes, k is how many
 * sheet rows each student takes, and n is how many trailing columns get a three-row header block.
 * Every copy runs before any value is written, and ld.Stop() is called last.
 */
using Lorrelix.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;
using ClosedXML.Excel;


namespace Lorrelix.View
{
    public partial class ViewpointSpreadsheetUser : UserControl, IComponentConnector
    {
        /// <summary>
        /// Takes no arguments. It reads ed, eSemester and the DisplayABCJudgment and
        /// DisplayIndependent flags of _parent.ParameterViewpointSpreadsheet, and leaves the
        /// finished workbook at ExcelTmpFileName. There is no exception handling, so a failure
        /// while opening, copying or saving leaves the method before ld.Stop() is reached.
        /// </summary>
        public void CopyExcelBody()
        {
            // Templates are looked up under the parent of the process's current working directory,
            // not under the executable's own folder, so the result depends on where the program
            // was started from. For example, a current directory of X\bin gives
            // X\Data\ExcelTemplate\. The literal backslashes tie the path format to Windows.
            string path = (Directory.GetParent(Environment.CurrentDirectory).FullName).ToString() + @"\Data\ExcelTemplate\";
            // The source template holds the styled sample cells. Every copy below reads it by
            // fixed row and column numbers, so moving anything inside this workbook shifts every
            // copy.
            string srcPath = path + @"Excel入力(観点別集計表-ユーザ独自項目).xlsx";
            // The output template is only loaded and changed in memory. SaveAs at the end writes
            // to the temporary path instead, so this file on disk keeps its original content.
            string dstPath = path + @"Excel出力.xlsx";

            // Path.GetRandomFileName already returns a name with its own short extension, so the
            // result looks like xxxxxxxx.yyy.xlsx inside the user's temp folder. A fresh name is
            // made on every call and replaces any earlier value of the field.
            ExcelTmpFileName = Path.GetTempPath() + Path.GetRandomFileName() + ".xlsx";

            // Both workbooks are opened from disk here, before any layout work. A missing or
            // unreadable template throws at this point.
            var srcWorkbook = new XLWorkbook(srcPath);
            var dstWorkbook = new XLWorkbook(dstPath);
            // Only the first worksheet of each workbook is used. Any other sheets in the output
            // template are saved unchanged.
            var srcWorksheet = srcWorkbook.Worksheets.First();
            var dstWorksheet = dstWorkbook.Worksheets.First();

            // n is the number of trailing ed.column entries that get one merged three-row copy on
            // rows 3 to 5, instead of the separate per-row copies used for the other columns. It
            // ends up as 4 or 2.
            int n;
            // m is the number of sheet columns taken by each non-"□" column. With 2, a score cell
            // is followed by an ABC judgment cell at dc + 1. With 1, only the score cell exists. A
            // "□" column always takes exactly one sheet column.
            int m = 2;              // 1学力/三観点毎のABC判定の表示
            // k is the number of sheet rows in each student block. It is 4 with the independence
            // row and 3 without it, and every per-student loop below moves its destination row by
            // k.
            int k = 4;              // 4：通常行,  3：観点独立性B以上は行は3行移動
            // In every ClosedXML Range(firstRow, firstColumn, lastRow, lastColumn) call below, sc
            // is passed as the source row and sr as the source column. dr and dc are the
            // destination row and column in the same order.
            int sr;
            int sc;
            int dr;
            int dc;
            // abcCol is an index into ed.column for one of the trailing columns. It is only used
            // in the row 3 section.
            int abcCol;

            // All four positions start at A1 for the header copy that follows.
            sr = 1;
            sc = 1;
            dr = 1;
            dc = 1;
            // k and m are reset here to the same values they were declared with, so the flag tests
            // below always start from 4 and 2. n starts at 4.
            k = 4; // 4：通常行,  3：観点独立性B以上は行は3行移動
            m = 2; // 1：学力以外のABC判定表示
            n = 4;

            // When DisplayABCJudgment is off, m becomes 1. Each non-"□" column then takes a single
            // sheet column, and the header rows switch to the template's single-column samples in
            // rows 16 to 19. The judgment-only sections further down are skipped under the same
            // flag, so m is 2 exactly when those sections run.
            if (_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment == false)
            {
                m = m - 1;
            }

            // When DisplayIndependent is off, k becomes 3. Each student block loses its third row,
            // and the total row moves from the fourth row of the block up to the third.
            if (_parent.ParameterViewpointSpreadsheet.DisplayIndependent == false)
            {
                k = k - 1;
            }

            // Any eSemester other than the enum's default value cuts the trailing header block to
            // two columns: the semester's own column at index Count - 2, and the last column at
            // Count - 1.
            if (eSemester != default(SemesterPeriod.SemesterType))
            {
                n = 2;
            }


            //======= 処理順」 先にヘッダーと左部をコピー後、右部をコピー、最後にデータをコピー =======
            //  ファイルインポート時、学力・学習状況別合計用列がないファイルも処理できるように考慮
            // ２列目以降を先にコピーして、左部と上部はコピー後にデータを貼り付ける

            // =================== 見出しのコピー
            {
                // Copies the 10-row by 6-column block A1:F10 as it is. This covers the whole
                // header area left of column G, where the per-column part of the sheet begins.
                srcWorksheet.Range(sr, sc, sr + 9, sc + 5).CopyTo(dstWorksheet.Range(dr, dc, dr + 9, dc + 5));
            }


            // ================= コピー　学力/学習状況別合計 ===(2行目)====
            {
                // Row 2 gets one styled cell, or pair of cells, for every entry of ed.column,
                // starting at column G (7).
                dr = 2;
                dc = 7;
                for (int i = 0; i < ed.column.Count; i++)
                {
                    // A "□" entry is matched by its dArea being exactly that one-character string.
                    // Its style is always one cell wide, whatever m is.
                    if (ed.column[i].dArea == "□") // 学力合計、学習状況合計用の列が無い時
                    {
                        sc = 2;
                        sr = 12;
                        // The last "□" column takes its row 2 style from template column 32. Every
                        // other "□" column takes it from template column 12.
                        if (i == ed.column.Count - 1)  // 学力/学習状況別合計列の時
                        {
                            // The column is written here as the literal 32, so the sr value set
                            // above is not used on this branch.
                            srcWorksheet.Range(sc, 32, sc, 32).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                        }
                        else
                        {
                            srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                        }

                        dc = dc + 1;
                    }
                    else   // 観点別列
                    {
                        sc = 2;
                        sr = 7;

                        // The trailing columns are found only by position. The indexes Count - 4
                        // to Count - 1 are checked in turn whether n is 4 or 2, so with n = 2 the
                        // semester column at Count - 2 takes the third position's style here.
                        if (i == ed.column.Count - (3 + 1))      // ABC判定列その1
                        {
                            // With m == 1, each of the four trailing positions has its own
                            // one-cell sample in template row 16, at columns 12, 17, 22 and 27,
                            // and every other column uses row 16, column 7. With m == 2, all
                            // non-"□" columns copy the same two cells from row 2, columns 7 and 8.
                            if (m == 1) /* 1学力/三観点+総合のABC判定の表示の状態 */
                            {
                                sc = 16;
                                sr = 12;
                                // Because m is 1 on this branch, sr + m - 1 equals sr and dc + m -
                                // 1 equals dc, so exactly one cell is copied.
                                srcWorksheet.Range(sc, sr, sc, sr + m - 1).CopyTo(dstWorksheet.Range(dr, dc, dr, dc + m - 1));
                            }
                            else
                            {
                                // m is 2 on this branch. Two cells (template row 2, columns 7 and
                                // 8) are copied into dc and dc + 1.
                                srcWorksheet.Range(sc, sr, sc, sr + m - 1).CopyTo(dstWorksheet.Range(dr, dc, dr, dc + m - 1));
                            }
                        }
                        else if (i == ed.column.Count - (2 + 1))  // ABC判定その2
                        {
                            if (m == 1) /* 1学力/三観点+総合のABC判定の表示の状態 */
                            {
                                sc = 16;
                                sr = 17;
                                srcWorksheet.Range(sc, sr, sc, sr + m - 1).CopyTo(dstWorksheet.Range(dr, dc, dr, dc + m - 1));
                            }
                            else
                            {
                                srcWorksheet.Range(sc, sr, sc, sr + m - 1).CopyTo(dstWorksheet.Range(dr, dc, dr, dc + m - 1));
                            }
                        }
                        else if (i == ed.column.Count - (1 + 1))  // ABC判定その3
                        {
                            if (m == 1) /* 1学力/三観点+総合のABC判定の表示の状態 */
                            {
                                sc = 16;
                                sr = 22;
                                srcWorksheet.Range(sc, sr, sc, sr + m - 1).CopyTo(dstWorksheet.Range(dr, dc, dr, dc + m - 1));
                            }
                            else
                            {
                                srcWorksheet.Range(sc, sr, sc, sr + m - 1).CopyTo(dstWorksheet.Range(dr, dc, dr, dc + m - 1));
                            }

                        }

                        else if (i == ed.column.Count - 1)  // ABC判定その4
                        {
                            if (m == 1) /* 1学力/三観点+総合のABC判定の表示の状態 */
                            {
                                sc = 16;
                                sr = 27;
                                srcWorksheet.Range(sc, sr, sc, sr + m - 1).CopyTo(dstWorksheet.Range(dr, dc, dr, dc + m - 1));
                            }
                            else
                            {
                                srcWorksheet.Range(sc, sr, sc, sr + m - 1).CopyTo(dstWorksheet.Range(dr, dc, dr, dc + m - 1));
                            }
                        }
                        else
                        {
                            if (m == 1) /* 1学力/三観点+総合のABC判定の表示の状態 */
                            {
                                sc = 16;
                                sr = 7;
                                srcWorksheet.Range(sc, sr, sc, sr + m - 1).CopyTo(dstWorksheet.Range(dr, dc, dr, dc + m - 1));
                            }
                            else
                            {
                                srcWorksheet.Range(sc, sr, sc, sr + m - 1).CopyTo(dstWorksheet.Range(dr, dc, dr, dc + m - 1));
                            }
                        }
                        // dc moves past the width just filled. For example, with m = 2 and columns
                        // [x, x, "□", x], the copies land at columns 7, 9, 11 and 12, and the last
                        // pair covers 12 and 13. With m = 1 the same columns land at 7, 8, 9 and
                        // 10.
                        dc += m;
                    }
                }
            }

            // ================= コピー　学力/学習状況別合計 ===(3行目)====
            {
                // Rows 3, 4 and 5 are styled one row at a time, but only for the first Count - n
                // columns. The last n columns get the three-row copies further down in this block,
                // which fill all three rows at once.
                dr = 3;
                dc = 7;
                // The upper bound Count - n is what leaves room for the trailing block. dc carries
                // on from this loop into that block without being reset.
                for (int i = 0; i < ed.column.Count - n; i++)
                {
                    if (ed.column[i].dArea == "□") // 学力合計、学習状況合計用の列が無い時
                    {
                        // A "□" cell on row 3 takes its style from template row 3, column 10. Rows
                        // 4 to 14 use column 10 of the matching template row in the same way.
                        sc = 3;
                        sr = 10;
                        srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                        dc = dc + 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                    }
                    else                // 観点別列
                    {
                        sc = 3;
                        sr = 7;

                        // The single-column sample for row 3 sits in template row 17, column 7.
                        // Rows 4 and 5 use template rows 18 and 19 in the same way.
                        if (m == 1) /* 1学力/三観点+総合のABC判定の表示の状態 */
                        {
                            sc = 17;
                            sr = 7;
                        }

                        srcWorksheet.Range(sc, sr, sc, sr + m - 1).CopyTo(dstWorksheet.Range(dr, dc, dr, dc + m - 1));
                        dc += m;
                    }
                }

                // 観点別学力合計/学習状況合計列四列 
                if (n == 4)
                {
                    // abcCol is used directly as an index, so with n = 4 ed.column needs at least
                    // four entries. Otherwise the index falls below zero.
                    abcCol = ed.column.Count - (3 + 1);    // ABC判定列その1
                    // Template columns for the four positions are 15, 20, 25 and 32 for "□", and
                    // 12, 17, 22 and 27 for non-"□". A non-"□" column is read from template rows
                    // 17 to 19 instead of 3 to 5 when m == 1.
                    if (ed.column[abcCol].dArea == "□") // 学力合計、学習状況合計用の列が無い時
                    {
                        sc = 3;
                        sr = 15;
                        // A "□" block is one column wide, so dc moves on by one.
                        srcWorksheet.Range(sc, sr, sc + 2, sr).CopyTo(dstWorksheet.Range(dr, dc, dr + 2, dc));
                        dc++;
                    }
                    else  // 観点別列
                    {
                        sc = 3;
                        sr = 12;
                        if (m == 1) /* 1学力/三観点+総合のABC判定の表示の状態 */
                        {
                            sc = 17;
                            sr = 12;
                        }
                        // With m = 2 this copies template rows 3 to 5 at columns 12 and 13 onto
                        // destination rows 3 to 5 at dc and dc + 1.
                        srcWorksheet.Range(sc, sr, sc + 2, sr + m - 1).CopyTo(dstWorksheet.Range(dr, dc, dr + 2, dc + m - 1));
                        dc += m;
                    }

                    abcCol = ed.column.Count - (2 + 1);    // ABC判定列その2
                    if (ed.column[abcCol].dArea == "□") // 学力合計、学習状況合計用の列が無い時
                    {
                        sc = 3;
                        sr = 20;
                        srcWorksheet.Range(sc, sr, sc + 2, sr).CopyTo(dstWorksheet.Range(dr, dc, dr + 2, dc));
                        dc++;
                    }
                    else  // 観点別列
                    {
                        sc = 3;
                        sr = 17;
                        if (m == 1) /* 1学力/三観点+総合のABC判定の表示の状態 */
                        {
                            sc = 17;
                            sr = 17;
                        }
                        srcWorksheet.Range(sc, sr, sc + 2, sr + m - 1).CopyTo(dstWorksheet.Range(dr, dc, dr + 2, dc + m - 1));
                        dc += m;
                    }

                    abcCol = ed.column.Count - (1 + 1); // ABC判定列その3
                    if (ed.column[abcCol].dArea == "□") // 学力合計、学習状況合計用の列が無い時
                    {
                        sc = 3;
                        sr = 25;
                        srcWorksheet.Range(sc, sr, sc + 2, sr).CopyTo(dstWorksheet.Range(dr, dc, dr + 2, dc));
                        dc++;
                    }
                    else  // 観点別列
                    {
                        sc = 3;
                        sr = 22;
                        if (m == 1) /* 1学力/三観点+総合のABC判定の表示の状態 */
                        {
                            sc = 17;
                            sr = 22;
                        }
                        srcWorksheet.Range(sc, sr, sc + 2, sr + m - 1).CopyTo(dstWorksheet.Range(dr, dc, dr + 2, dc + m - 1));
                        dc += m;
                    }

                    // The last column is handled the same way whether n is 4 or 2. The n == 2
                    // branch below repeats this block.
                    abcCol = ed.column.Count - 1;      // ABC判定列その4
                    if (ed.column[abcCol].dArea == "□") // 学力合計、学習状況合計用の列が無い時
                    {
                        sc = 3;
                        sr = 32;
                        // As in the row 2 copy of a last "□" column, the column is the literal 32
                        // and the sr value just set is not used.
                        srcWorksheet.Range(sc, 32, sc + 2, 32).CopyTo(dstWorksheet.Range(dr, dc, dr + 2, dc));
                        dc++;
                    }
                    else  // 観点別列
                    {
                        sc = 3;
                        sr = 27;
                        if (m == 1) /* 1学力/三観点+総合のABC判定の表示の状態 */
                        {
                            sc = 17;
                            sr = 27;
                        }
                        srcWorksheet.Range(sc, sr, sc + 2, sr + m - 1).CopyTo(dstWorksheet.Range(dr, dc, dr + 2, dc + m - 1));
                        dc += m;
                    }
                }
                else /* n == 2 */
                {
                    // With n == 2, only one semester column sits before the last column, at index
                    // Count - 2. Which template block it receives depends on eSemester.
                    abcCol = ed.column.Count - 2;    //  学期別のABC判定列
                    // First, Second and Third reuse the template columns of positions one, two and
                    // three from the four-column case. If eSemester matches none of these three,
                    // nothing is copied for index Count - 2 and dc is not advanced before the last
                    // column.
                    if (eSemester == SemesterPeriod.SemesterType.First)
                    {
                        if (ed.column[abcCol].dArea == "□") // 学力合計、学習状況合計用の列が無い時
                        {
                            sc = 3;
                            sr = 15;
                            srcWorksheet.Range(sc, sr, sc + 2, sr).CopyTo(dstWorksheet.Range(dr, dc, dr + 2, dc));
                            dc++;
                        }
                        else  // 観点別列
                        {
                            sc = 3;
                            sr = 12;
                            if (m == 1) /* 1学力/三観点+総合のABC判定の表示の状態 */
                            {
                                sc = 17;
                                sr = 12;
                            }
                            srcWorksheet.Range(sc, sr, sc + 2, sr + m - 1).CopyTo(dstWorksheet.Range(dr, dc, dr + 2, dc + m - 1));
                            dc += m;
                        }
                    }

                    if (eSemester == SemesterPeriod.SemesterType.Second)
                    {
                        if (ed.column[abcCol].dArea == "□") // 学力合計、学習状況合計用の列が無い時
                        {
                            sc = 3;
                            sr = 20;
                            srcWorksheet.Range(sc, sr, sc + 2, sr).CopyTo(dstWorksheet.Range(dr, dc, dr + 2, dc));
                            dc++;
                        }
                        else  // 観点別列
                        {
                            sc = 3;
                            sr = 17;
                            if (m == 1) /* 1学力/三観点+総合のABC判定の表示の状態 */
                            {
                                sc = 17;
                                sr = 17;
                            }
                            srcWorksheet.Range(sc, sr, sc + 2, sr + m - 1).CopyTo(dstWorksheet.Range(dr, dc, dr + 2, dc + m - 1));
                            dc += m;
                        }
                    }

                    if (eSemester == SemesterPeriod.SemesterType.Third)
                    {
                        if (ed.column[abcCol].dArea == "□") // 学力合計、学習状況合計用の列が無い時
                        {
                            sc = 3;
                            sr = 25;
                            srcWorksheet.Range(sc, sr, sc + 2, sr).CopyTo(dstWorksheet.Range(dr, dc, dr + 2, dc));
                            dc++;
                        }
                        else  // 観点別列
                        {
                            sc = 3;
                            sr = 22;
                            if (m == 1) /* 1学力/三観点+総合のABC判定の表示の状態 */
                            {
                                sc = 17;
                                sr = 22;
                            }
                            srcWorksheet.Range(sc, sr, sc + 2, sr + m - 1).CopyTo(dstWorksheet.Range(dr, dc, dr + 2, dc + m - 1));
                            dc += m;
                        }
                    }

                    // With n == 2 the last column again uses template column 32 for "□", or column
                    // 27 for non-"□" (from rows 17 to 19 when m == 1).
                    abcCol = ed.column.Count - 1;      // ABC判定列その4
                    if (ed.column[abcCol].dArea == "□") // 学力合計、学習状況合計用の列が無い時
                    {
                        sc = 3;
                        sr = 32;
                        srcWorksheet.Range(sc, 32, sc + 2, 32).CopyTo(dstWorksheet.Range(dr, dc, dr + 2, dc));
                        dc++;
                    }
                    else  // 観点別列
                    {
                        sc = 3;
                        sr = 27;
                        if (m == 1) /* 1学力/三観点+総合のABC判定の表示の状態 */
                        {
                            sc = 17;
                            sr = 27;
                        }
                        srcWorksheet.Range(sc, sr, sc + 2, sr + m - 1).CopyTo(dstWorksheet.Range(dr, dc, dr + 2, dc + m - 1));
                        dc += m;
                    }
                }
            }

            // ================= コピー　学力/学習状況別合計 ===(4行目)====
            {
                // Row 4 has no trailing block of its own. Its last n columns were already filled
                // by the three-row copies in the row 3 section, so this loop also stops at Count -
                // n.
                dr = 4;
                dc = 7;
                for (int i = 0; i < ed.column.Count - n; i++)
                {
                    if (ed.column[i].dArea == "□") // 学力合計、学習状況合計用の列が無い時
                    {
                        sc = 4;
                        sr = 10;
                        srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                        dc = dc + 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                    }
                    else                // 観点別列
                    {
                        sc = 4;
                        sr = 7;

                        // With m == 1 the row 4 style comes from template row 18, column 7,
                        // instead of row 4, columns 7 and 8.
                        if (m == 1) /* 1学力/三観点+総合のABC判定の表示の状態 */
                        {
                            sc = 18;
                            sr = 7;
                        }
                        srcWorksheet.Range(sc, sr, sc, sr + m - 1).CopyTo(dstWorksheet.Range(dr, dc, dr, dc + m - 1));
                        dc += m;
                    }
                }
            }

            // ================= コピー　学力/学習状況別合計 ===(5行目)====
            {
                // Row 5 follows the row 4 pattern: it stops at Count - n and reads template row 5,
                // or row 19 when m == 1.
                dr = 5;
                dc = 7;
                for (int i = 0; i < ed.column.Count - n; i++)
                {
                    if (ed.column[i].dArea == "□") // 学力合計、学習状況合計用の列が無い時
                    {
                        sc = 5;
                        sr = 10;
                        srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                        dc = dc + 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                    }
                    else                // 観点別列
                    {
                        sc = 5;
                        sr = 7;
                        if (m == 1) /* 1学力/三観点+総合のABC判定の表示の状態 */
                        {
                            sc = 19;
                            sr = 7;
                        }
                        srcWorksheet.Range(sc, sr, sc, sr + m - 1).CopyTo(dstWorksheet.Range(dr, dc, dr, dc + m - 1));
                        dc += m;
                    }
                }
            }

            // ================= コピー　学力/学習状況別合計 ===(6行目)====
            {
                // Rows 6 to 10 loop over every column, not Count - n, because the trailing
                // three-row block stops at row 5.
                dr = 6;
                dc = 7;
                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□") // 学力合計、学習状況合計用の列が無い時
                    {
                        sc = 6;
                        sr = 10;
                        srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                        dc = dc + 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                    }
                    else                // 観点別列
                    {
                        sc = 6;
                        sr = 7;
                        // Only the first cell of a non-"□" column is styled here, from template
                        // column 7. When m == 2, the judgment cell at dc + 1 is styled in the
                        // DisplayABCJudgment section below, and that is the only case in which m
                        // is 2.
                        srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                        dc += m;
                    }
                }

            }
            // ================= コピー　学力/学習状況別合計 ===(7行目)====
            {
                // Row 7 follows the row 6 pattern, reading template row 7 at column 7, or at
                // column 10 for "□".
                dr = 7;
                dc = 7;
                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□") // 学力合計、学習状況合計用の列が無い時
                    {
                        sc = 7;
                        sr = 10;
                        srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                        dc = dc + 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                    }
                    else                // 観点別列
                    {
                        sc = 7;
                        sr = 7;
                        srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                        dc += m;
                    }
                }
            }

            // ================= コピー　学力/学習状況別合計 ===(8行目)====
            {
                // Row 8 follows the same pattern, reading template row 8.
                dr = 8;
                dc = 7;
                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□") // 学力合計、学習状況合計用の列が無い時
                    {
                        sc = 8;
                        sr = 10;
                        srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                        dc = dc + 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                    }
                    else                // 観点別列
                    {
                        sc = 8;
                        sr = 7;
                        srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                        dc += m;
                    }
                }
            }

            // ================= コピー　学力/学習状況別合計 ===(9行目)====
            {
                // Row 9 follows the same pattern, reading template row 9.
                dr = 9;
                dc = 7;
                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□") // 学力合計、学習状況合計用の列が無い時
                    {
                        sc = 9;
                        sr = 10;
                        srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                        dc = dc + 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                    }
                    else                // 観点別列
                    {
                        sc = 9;
                        sr = 7;
                        srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                        dc += m;
                    }
                }
            }

            // ================= コピー　学力/学習状況別合計 ===(10行目)====
            {
                // Row 10 follows the same pattern, reading template row 10. This is the last
                // header row, and student blocks start at row 11.
                dr = 10;
                dc = 7;
                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□") // 学力合計、学習状況合計用の列が無い時
                    {
                        sc = 10;
                        sr = 10;
                        srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                        dc = dc + 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                    }
                    else                // 観点別列
                    {
                        sc = 10;
                        sr = 7;
                        srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                        dc += m;
                    }
                }
            }

            // ================= ABC判定　学力/学習状況別合計 ===(6〜10行目)====
            if (_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment)
            {
                // ================= コピー　学力/学習状況別合計 ===(6行目)====
                {
                    // The judgment loops start at column 8 so that each copy lands on the second
                    // cell of a non-"□" pair. A "□" column is passed over by one column with no
                    // copy, which keeps dc in step with the loops above.
                    dr = 6;
                    dc = 8;
                    for (int i = 0; i < ed.column.Count; i++)
                    {
                        if (ed.column[i].dArea == "□") // 学力合計、学習状況合計用の列が無い時
                        {
                            dc = dc + 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                        }
                        else                // 観点別列
                        {
                            sc = 6;
                            sr = 8;
                            // The judgment-cell style for header row 6 comes from template row 6,
                            // column 8, the cell just right of the score sample.
                            srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                            dc += m;
                        }
                    }
                }

                // ================= コピー　学力/学習状況別合計 ===(7行目)====
                {
                    // Rows 7 to 10 repeat this with template rows 7 to 10, column 8.
                    dr = 7;
                    dc = 8;
                    for (int i = 0; i < ed.column.Count; i++)
                    {
                        if (ed.column[i].dArea == "□") // 学力合計、学習状況合計用の列が無い時
                        {
                            dc = dc + 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                        }
                        else                // 観点別列
                        {
                            sc = 7;
                            sr = 8;
                            srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                            dc += m;
                        }
                    }
                }

                // ================= コピー　学力/学習状況別合計 ===(8行目)====
                {
                    dr = 8;
                    dc = 8;
                    for (int i = 0; i < ed.column.Count; i++)
                    {
                        if (ed.column[i].dArea == "□") // 学力合計、学習状況合計用の列が無い時
                        {
                            dc = dc + 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                        }
                        else                // 観点別列
                        {
                            sc = 8;
                            sr = 8;
                            srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                            dc += m;
                        }
                    }
                }

                // ================= コピー　学力/学習状況別合計 ===(9行目)====
                {
                    dr = 9;
                    dc = 8;
                    for (int i = 0; i < ed.column.Count; i++)
                    {
                        if (ed.column[i].dArea == "□") // 学力合計、学習状況合計用の列が無い時
                        {
                            dc = dc + 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                        }
                        else                // 観点別列
                        {
                            sc = 9;
                            sr = 8;
                            srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                            dc += m;
                        }
                    }
                }

                // ================= コピー　学力/学習状況別合計 ===(10行目)====
                {
                    dr = 10;
                    dc = 8;
                    for (int i = 0; i < ed.column.Count; i++)
                    {
                        if (ed.column[i].dArea == "□") // 学力合計、学習状況合計用の列が無い時
                        {
                            dc = dc + 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                        }
                        else                // 観点別列
                        {
                            sc = 10;
                            sr = 8;
                            srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                            dc += m;
                        }
                    }
                }

            }


            // ================= A列コピー ===(4行分×数名分コピー)=========
            {
                // Column A gets one four-row block per student from template column 1. It reads
                // rows 11 to 14 when k is 4, or rows 21 to 24 when k is 3.
                dr = 11;
                dc = 1;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    sc = 11;
                    sr = 1;
                    if (k == 3)
                    {
                        sc = 21;
                        sr = 1;
                    }
                    // Destination rows are 11, 15, 19, ... for k = 4 and 11, 14, 17, ... for k =
                    // 3. The copy is always four rows tall, so with k = 3 the next student's copy
                    // rewrites the fourth row written here.
                    srcWorksheet.Range(sc, sr, sc + 3, sr).CopyTo(dstWorksheet.Range(dr, dc, dr + 3, dc));
                    dr = dr + k;
                }
            }

            // ================= B列コピー =(4行分×数名分コピー)=========
            {
                dr = 11;
                dc = 2;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    sc = 11;
                    sr = 2;
                    if (k == 3)
                    {
                        sc = 21;
                        sr = 2;
                    }
                    // Column B uses the same block rule, reading template column 2.
                    srcWorksheet.Range(sc, sr, sc + 3, sr).CopyTo(dstWorksheet.Range(dr, dc, dr + 3, dc));
                    dr = dr + k;
                }
            }

            // ================= C列コピー =(4行分×数名分コピー)=========4        
            {
                dr = 11;
                dc = 3;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    sc = 11;
                    sr = 3;
                    if (k == 3)
                    {
                        sc = 21;
                        sr = 3;
                    }
                    // Column C uses the same block rule, reading template column 3.
                    srcWorksheet.Range(sc, sr, sc + 3, sr).CopyTo(dstWorksheet.Range(dr, dc, dr + 3, dc));
                    dr = dr + k;
                }
            }

            // ================= D列、E列コピー =(4行分×数名分コピー)=========4        
            {
                dr = 11;
                dc = 4;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    sc = 11;
                    sr = 4;
                    if (k == 3)
                    {
                        sc = 21;
                        sr = 4;
                    }
                    // Columns D and E are copied together as a block four rows tall and two
                    // columns wide, from template columns 4 and 5.
                    srcWorksheet.Range(sc, sr, sc + 3, sr + 1).CopyTo(dstWorksheet.Range(dr, dc, dr + 3, dc + 1));
                    dr = dr + k;
                }
            }

            // ================= F列(11行) コピー =(数名分コピー)=========
            {
                // Column F is styled one row of the block at a time, and always from template rows
                // 11 to 14 regardless of k. The third-row choice below is what adapts it to the
                // three-row layout.
                dr = 11;
                dc = 6;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    sc = 11;
                    sr = 6;
                    srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                    dr = dr + k;
                }
            }
            // ================= F列(12行) コピー =(数名分コピー)=========
            {
                // The second row of each block takes template row 12, column 6.
                dr = 12;
                dc = 6;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    sc = 12;
                    sr = 6;
                    srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                    dr = dr + k;
                }
            }
            // F列(13行)
            if (_parent.ParameterViewpointSpreadsheet.DisplayIndependent)
            {
                // With the independence row on, block rows three and four take template rows 13
                // and 14.
                dr = 13;
                dc = 6;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    sc = 13;
                    sr = 6;
                    srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                    dr = dr + k;
                }
                // F列(14行)
                dr = 14;
                dc = 6;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    sc = 14;
                    sr = 6;
                    srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                    dr = dr + k;
                }
            }
            else
            {
                // With it off, the block's third row takes the style of template row 14, which
                // holds the total in the four-row layout, so the total row looks the same in both
                // layouts.
                dr = 13;
                dc = 6;
                for (int i = 0; i < ed.row.Count; i++) // 学力/学習状況別合計、13行にF列を転写
                {
                    sc = 14;
                    sr = 6;
                    srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                    dr = dr + k;
                }
            }

            // 奇数：黒色行コピー       2021/01/06
            {
                // Body cells for the first row of each student block take template row 11: column
                // 10 for "□" and column 7 for non-"□". The second cell of a pair is left to the
                // judgment section.
                dr = 11;
                for (int j = 0; j < ed.row.Count; j++)        // 行
                {
                    dc = 7;
                    for (int i = 0; i < ed.column.Count; i++) // 列数
                    {
                        if (ed.column[i].dArea == "□")  // 学力合計、学習状況合計用の列が無い時
                        {
                            sc = 11;
                            sr = 10;
                            srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                            dc += 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                        }
                        else                                     // 観点毎採点結果
                        {
                            sc = 11;
                            sr = 7;
                            srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                            dc += m;
                        }
                    }
                    // dr moves to the same row of the next student, and dc restarts at 7 for each
                    // student because it is reset inside the outer loop.
                    dr += k;
                }
            }
            // 偶数：グレー行コピー       2021/01/06
            {
                // The second row of each block uses template row 12 with the same column choices.
                dr = 12;
                for (int j = 0; j < ed.row.Count; j++)        // 行
                {
                    dc = 7;
                    for (int i = 0; i < ed.column.Count; i++) // 列数
                    {
                        if (ed.column[i].dArea == "□")  // 学力合計、学習状況合計用の列が無い時
                        {
                            sc = 12;
                            sr = 10;
                            srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                            dc += 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                        }
                        else                                     // 観点毎採点結果
                        {
                            sc = 12;
                            sr = 7;
                            srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                            dc += m;
                        }
                    }
                    dr += k;
                }
            }
            // 13行目
            if (_parent.ParameterViewpointSpreadsheet.DisplayIndependent)
            {
                // The third and fourth block rows use template rows 13 and 14 when the
                // independence row is shown.
                dr = 13;
                for (int j = 0; j < ed.row.Count; j++)        // 行
                {
                    dc = 7;
                    for (int i = 0; i < ed.column.Count; i++) // 列数
                    {
                        if (ed.column[i].dArea == "□")  // 学力合計、学習状況合計用の列が無い時
                        {
                            sc = 13;
                            sr = 10;
                            srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                            dc += 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                        }
                        else                                     // 観点毎採点結果
                        {
                            sc = 13;
                            sr = 7;
                            srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                            dc += m;
                        }
                    }
                    dr += k;
                }
                // 14行目
                dr = 14;
                for (int j = 0; j < ed.row.Count; j++)        // 行
                {
                    dc = 7;
                    for (int i = 0; i < ed.column.Count; i++) // 列数
                    {
                        if (ed.column[i].dArea == "□")  // 学力合計、学習状況合計用の列が無い時
                        {
                            sc = 14;
                            sr = 10;
                            srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                            dc += 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                        }
                        else                                     // 観点毎採点結果
                        {
                            sc = 14;
                            sr = 7;
                            srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                            dc += m;
                        }
                    }
                    dr += k;
                }
            }
            else
            {
                // Without the independence row, the third block row uses template row 14, matching
                // what column F received above.
                dr = 13;
                for (int j = 0; j < ed.row.Count; j++)        // 行
                {
                    dc = 7;
                    for (int i = 0; i < ed.column.Count; i++) // 列数
                    {
                        if (ed.column[i].dArea == "□")  // 学力合計、学習状況合計用の列が無い時
                        {
                            sc = 14;
                            sr = 10;
                            srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                            dc += 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                        }
                        else                                     // 観点毎採点結果
                        {
                            sc = 14;
                            sr = 7;
                            srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                            dc += m;
                        }
                    }
                    dr += k;
                }
            }

            // Judgment cells are styled only under this flag, which is also exactly when m is 2.
            // Starting dc at 8 and stepping by m therefore always lands on the second cell of each
            // pair.
            if (_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment)   // ABC判定
            {
                //奇数：黒色行コピー       2021/01/06
                dr = 11;
                for (int j = 0; j < ed.row.Count; j++)        // 行
                {
                    dc = 8;
                    for (int i = 0; i < ed.column.Count; i++) // 列数
                    {
                        if (ed.column[i].dArea == "□")  // 学力合計、学習状況合計用の列が無い時
                        {
                            dc += 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                        }
                        else                                     // 観点毎採点結果
                        {
                            sc = 11;
                            sr = 8;
                            // The judgment style for the first block row comes from template row
                            // 11, column 8. The following loops use rows 12, 13 and 14.
                            srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                            dc += m;
                        }
                    }
                    dr += k;
                }
                //偶数：グレー行コピー       2021/01/06
                dr = 12;
                for (int j = 0; j < ed.row.Count; j++)        // 行
                {
                    dc = 8;
                    for (int i = 0; i < ed.column.Count; i++) // 列数
                    {
                        if (ed.column[i].dArea == "□")  // 学力合計、学習状況合計用の列が無い時
                        {
                            dc += 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                        }
                        else                                     // 観点毎採点結果
                        {
                            sc = 12;
                            sr = 8;
                            srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                            dc += m;
                        }
                    }
                    dr += k;
                }

                if (_parent.ParameterViewpointSpreadsheet.DisplayIndependent) // 行 13
                {
                    //奇数：黒色行コピー       2021/01/06
                    dr = 13;
                    for (int j = 0; j < ed.row.Count; j++)        // 行
                    {
                        dc = 8;
                        for (int i = 0; i < ed.column.Count; i++) // 列数
                        {
                            if (ed.column[i].dArea == "□")  // 学力合計、学習状況合計用の列が無い時
                            {
                                dc += 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                            }
                            else                                     // 観点毎採点結果
                            {
                                sc = 13;
                                sr = 8;
                                srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                                dc += m;
                            }
                        }
                        dr += k;
                    }
                    //偶数：グレー行コピー       2021/01/06
                    dr = 14;
                    for (int j = 0; j < ed.row.Count; j++)        // 行
                    {
                        dc = 8;
                        for (int i = 0; i < ed.column.Count; i++) // 列数
                        {
                            if (ed.column[i].dArea == "□")  // 学力合計、学習状況合計用の列が無い時
                            {
                                dc += 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                            }
                            else                                     // 観点毎採点結果
                            {
                                sc = 14;
                                sr = 8;
                                srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                                dc += m;
                            }
                        }
                        dr += k;
                    }
                }
                else
                {
                    //奇数：黒色行コピー       2021/01/06
                    dr = 13;
                    for (int j = 0; j < ed.row.Count; j++)        // 行
                    {
                        dc = 8;
                        for (int i = 0; i < ed.column.Count; i++) // 列数
                        {
                            if (ed.column[i].dArea == "□")  // 学力合計、学習状況合計用の列が無い時
                            {
                                dc += 1;        // 学力合計、学習状況合計用の列が無い時は 1列分
                            }
                            else                                     // 観点毎採点結果
                            {
                                // In the three-row layout only one more row is styled, again from
                                // template row 14, to match the total row.
                                sc = 14;
                                sr = 8;
                                srcWorksheet.Range(sc, sr, sc, sr).CopyTo(dstWorksheet.Range(dr, dc, dr, dc));
                                dc += m;
                            }
                        }
                        dr += k;
                    }
                }
            }

            //===データを書き込む===================================================
            //----グレー文字追加-----------
            dstWorksheet.Cell(1, 5).Value = ed.fix.subject + " " + ed.fix.grade;
            // Values are written only after every copy, so no copy can replace them. Cell(1, 5)
            // gets subject and grade joined by a space, and A2 gets the title, both inside the
            // header area copied earlier.
            dstWorksheet.Cell(2, 1).Value = ed.fix.title;
            // Every write loop from here walks dc with the same rule as the copy loops (+1 for
            // "□", +m otherwise), so each value lands on the cell styled for it.
            dr = 2;
            dc = 7;
            // 学力合計、学習状況別合計-観点IDの名称を書き込む====
            for (int i = 0; i < ed.column.Count; i++)
            {
                // Both branches write dArea. They differ only in how far dc moves, and on the "□"
                // branch the text written is "□" itself.
                if (ed.column[i].dArea == "□")
                {
                    dstWorksheet.Cell(dr, dc).Value = ed.column[i].dArea;
                    dc += 1;
                }
                else
                {
                    dstWorksheet.Cell(dr, dc).Value = ed.column[i].dArea;
                    dc += m;
                }
            }

            // 学力合計、学習状況別合計-学年・学期・単元名を書き込む====
            {
                // Row 3 gets the semester of every column, including the trailing ones whose rows
                // 3 to 5 came from the three-row block.
                dr = 3;
                dc = 7;
                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        dstWorksheet.Cell(dr, dc).Value = ed.column[i].semester;
                        dc += 1;
                    }
                    else
                    {
                        dstWorksheet.Cell(dr, dc).Value = ed.column[i].semester;
                        dc += m;
                    }
                }
            }

            {
                // Row 4 gets the unit of every column in the same way.
                dr = 4;
                dc = 7;
                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        dstWorksheet.Cell(dr, dc).Value = ed.column[i].unit;
                        dc += 1;
                    }
                    else
                    {
                        dstWorksheet.Cell(dr, dc).Value = ed.column[i].unit;
                        dc += m;
                    }
                }
            }

            // 学力合計、学習状況別合計-観点カテゴリ名を書き込む====
            {
                // From row 5 on, a "□" column gets a single space (string.Empty + " " is " "), not
                // its own field. Row 5 gets uName for the other columns.
                dr = 5;
                dc = 7;
                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        dstWorksheet.Cell(dr, dc).Value = string.Empty + " ";
                        dc += 1;
                    }
                    else
                    {
                        dstWorksheet.Cell(dr, dc).Value = ed.column[i].uName;
                        dc += m;
                    }
                }
            }

            // 学力合計、学習状況別合計-配置指定文字（1行）======================================
            {
                // Rows 6 to 10 hold, in order, full1, full2, full3, fullT and space for each
                // non-"□" column, written into the score cell at dc.
                dr = 6;
                dc = 7;
                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        dstWorksheet.Cell(dr, dc).Value = string.Empty + " ";
                        dc += 1;
                    }
                    else
                    {
                        dstWorksheet.Cell(dr, dc).Value = ed.column[i].full1;
                        dc += m;
                    }
                }
            }
            // 学力合計、学習状況別合計-配置指定文字（行）======================================
            {
                dr = 7;
                dc = 7;
                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        dstWorksheet.Cell(dr, dc).Value = string.Empty + " ";
                        dc += 1;
                    }
                    else
                    {
                        dstWorksheet.Cell(dr, dc).Value = ed.column[i].full2;
                        dc += m;
                    }
                }
            }
            // 学力合計、学習状況別合計-配置指定文字（行）======================================
            {
                dr = 8;
                dc = 7;
                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        dstWorksheet.Cell(dr, dc).Value = string.Empty + " ";
                        dc += 1;
                    }
                    else
                    {
                        dstWorksheet.Cell(dr, dc).Value = ed.column[i].full3;
                        dc += m;
                    }
                }
            }
            // 学力合計、学習状況別合計-配置指定文字（行）======================================
            {
                dr = 9;
                dc = 7;
                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        dstWorksheet.Cell(dr, dc).Value = string.Empty + " ";
                        dc += 1;
                    }
                    else
                    {
                        dstWorksheet.Cell(dr, dc).Value = ed.column[i].fullT;
                        dc += m;
                    }
                }
            }
            // 学力合計、学習状況別合計-配置指定の文字（行）======================================
            {
                dr = 10;
                dc = 7;
                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        dstWorksheet.Cell(dr, dc).Value = string.Empty + " ";
                        dc += 1;
                    }
                    else
                    {
                        dstWorksheet.Cell(dr, dc).Value = ed.column[i].space;
                        dc += m;
                    }
                }
            }

            // Under the judgment flag, gray1 to gray4 and judge go to rows 6 to 10 of the second
            // cell of each pair. "□" columns are skipped with no value written.
            if (_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment)  // ABC判定あり
            {
                // 学力合計、学習状況別合計-グレー文字追加
                {
                    {
                        dr = 6;
                        dc = 8;
                        for (int i = 0; i < ed.column.Count; i++)
                        {
                            if (ed.column[i].dArea == "□")
                            {
                                dc += 1;
                            }
                            else
                            {
                                dstWorksheet.Cell(dr, dc).Value = ed.column[i].gray1;
                                dc += m;
                            }
                        }
                    }
                }
                // 学力合計、学習状況別合計-グレー文字追加
                {
                    {
                        dr = 7;
                        dc = 8;
                        for (int i = 0; i < ed.column.Count; i++)
                        {
                            if (ed.column[i].dArea == "□")
                            {
                                dc += 1;
                            }
                            else
                            {
                                dstWorksheet.Cell(dr, dc).Value = ed.column[i].gray2;
                                dc += m;
                            }
                        }
                    }
                }
                // 学力合計、学習状況別合計-グレー文字追加
                {
                    {
                        dr = 8;
                        dc = 8;
                        for (int i = 0; i < ed.column.Count; i++)
                        {
                            if (ed.column[i].dArea == "□")
                            {
                                dc += 1;
                            }
                            else
                            {
                                dstWorksheet.Cell(dr, dc).Value = ed.column[i].gray3;
                                dc += m;
                            }
                        }
                    }
                }
                // 学力合計、学習状況別合計-グレー文字追加
                {
                    {
                        dr = 9;
                        dc = 8;
                        for (int i = 0; i < ed.column.Count; i++)
                        {
                            if (ed.column[i].dArea == "□")
                            {
                                dc += 1;
                            }
                            else
                            {
                                dstWorksheet.Cell(dr, dc).Value = ed.column[i].gray4;
                                dc += m;
                            }
                        }
                    }
                }
                {
                    dr = 10;
                    dc = 8;
                    for (int i = 0; i < ed.column.Count; i++)
                    {
                        if (ed.column[i].dArea == "□")
                        {
                            dc += 1;
                        }
                        else
                        {
                            dstWorksheet.Cell(dr, dc).Value = ed.column[i].judge;
                            dc += m;
                        }
                    }
                }
            }

            // 学力合計、学習状況別合計-生徒情報（クラス、性別、出席番号、氏名）===(数名分)=========
            {
                // Student details go into the first row of each block: cls in column A, then sex,
                // number and name in columns B to D. The row follows 11, 11 + k, 11 + 2k, and so
                // on.
                dr = 11;
                for (int j = 0; j < ed.row.Count; j++)
                {
                    dstWorksheet.Cell(dr, 1).Value = ed.row[j].cls;
                    dr += k;
                }
            }
            {
                dr = 11;
                for (int j = 0; j < ed.row.Count; j++)
                {
                    dstWorksheet.Cell(dr, 2).Value = ed.row[j].sex;
                    dr += k;
                }
            }
            {
                dr = 11;
                for (int j = 0; j < ed.row.Count; j++)
                {
                    dstWorksheet.Cell(dr, 3).Value = ed.row[j].number;
                    dr += k;
                }
            }
            {
                dr = 11;
                for (int j = 0; j < ed.row.Count; j++)
                {
                    dstWorksheet.Cell(dr, 4).Value = ed.row[j].name;
                    dr += k;
                }
            }

            // Column F gets kind1 on the first block row and kind2 on the second.
            dr = 11;
            for (int j = 0; j < ed.row.Count; j++)
            {
                dstWorksheet.Cell(dr, 6).Value = ed.row[j].kind1;
                dr = dr + k;
            }

            dr = 12;
            for (int j = 0; j < ed.row.Count; j++)
            {
                dstWorksheet.Cell(dr, 6).Value = ed.row[j].kind2;
                dr = dr + k;
            }

            // With the independence row, kind3 goes on the third row and total on the fourth.
            // Without it, total goes on the third row and kind3 is not written.
            if (_parent.ParameterViewpointSpreadsheet.DisplayIndependent)     // 観点区分 B判定以上
            {
                dr = 13;
                for (int j = 0; j < ed.row.Count; j++)
                {
                    dstWorksheet.Cell(dr, 6).Value = ed.row[j].kind3;
                    dr = dr + k;
                }

                dr = 14;
                for (int j = 0; j < ed.row.Count; j++)
                {
                    dstWorksheet.Cell(dr, 6).Value = ed.row[j].total;
                    dr = dr + k;
                }
            }
            else
            {
                dr = 13;
                for (int j = 0; j < ed.row.Count; j++)      // 観点区分 B判定なし
                {
                    dstWorksheet.Cell(dr, 6).Value = ed.row[j].total;
                    dr = dr + k;
                }
            }
            // 生徒毎学力合計、学習状況合計
            dr = 11;
            for (int j = 0; j < ed.row.Count; j++)
            {
                dc = 7;
                for (int i = 0; i < ed.column.Count; i++)
                {
                    // ed.matrix is read row-major. For example, with 5 columns, student j = 2 and
                    // column i = 3 give s = 13. It needs at least ed.row.Count * ed.column.Count
                    // entries, and it is also indexed for "□" columns even though they are not
                    // read there.
                    int s = j * ed.column.Count + i;
                    if (ed.column[i].dArea == "□")
                    {
                        // A "□" column gets a single space on every block row, instead of a score.
                        dstWorksheet.Cell(dr, dc).Value = " " + string.Empty;
                        dc += 1;
                    }
                    else
                    {
                        // score1 goes into the score cell on the first block row. The next loops
                        // write score2, then score3 and scoreT, or only scoreT in the three-row
                        // layout.
                        dstWorksheet.Cell(dr, dc).Value = ed.matrix[s].score1;
                        dc += m;
                    }
                }
                dr += k;
            }

            dr = 12;
            for (int j = 0; j < ed.row.Count; j++)
            {
                dc = 7;
                for (int i = 0; i < ed.column.Count; i++)
                {
                    int s = j * ed.column.Count + i;
                    if (ed.column[i].dArea == "□")
                    {
                        dstWorksheet.Cell(dr, dc).Value = " " + string.Empty;
                        dc += 1;
                    }
                    else
                    {
                        dstWorksheet.Cell(dr, dc).Value = ed.matrix[s].score2;
                        dc += m;
                    }
                }
                dr += k;
            }

            if (_parent.ParameterViewpointSpreadsheet.DisplayIndependent)      // 観点区分 B判定以上
            {
                dr = 13;
                for (int j = 0; j < ed.row.Count; j++)
                {
                    dc = 7;
                    for (int i = 0; i < ed.column.Count; i++)
                    {
                        // o is computed the same way as s in the other loops. Only the name
                        // differs.
                        int o = j * ed.column.Count + i;
                        if (ed.column[i].dArea == "□")
                        {
                            dstWorksheet.Cell(dr, dc).Value = " " + string.Empty;
                            dc += 1;
                        }
                        else
                        {
                            dstWorksheet.Cell(dr, dc).Value = ed.matrix[o].score3;
                            dc += m;
                        }
                    }
                    dr += k;
                }

                dr = 14;
                for (int j = 0; j < ed.row.Count; j++)
                {
                    dc = 7;
                    for (int i = 0; i < ed.column.Count; i++)
                    {
                        int s = j * ed.column.Count + i;
                        if (ed.column[i].dArea == "□")
                        {
                            dstWorksheet.Cell(dr, dc).Value = " " + string.Empty;
                            dc += 1;
                        }
                        else
                        {
                            dstWorksheet.Cell(dr, dc).Value = ed.matrix[s].scoreT;
                            dc += m;
                        }
                    }
                    dr += k;
                }
            }
            else
            {
                // In the three-row layout the third block row carries scoreT, matching the total
                // label written in column F.
                dr = 13;
                for (int j = 0; j < ed.row.Count; j++)      // 観点区分 3行
                {
                    dc = 7;
                    for (int i = 0; i < ed.column.Count; i++)
                    {
                        int s = j * ed.column.Count + i;
                        if (ed.column[i].dArea == "□")
                        {
                            dstWorksheet.Cell(dr, dc).Value = " " + string.Empty;
                            dc += 1;
                        }
                        else
                        {
                            dstWorksheet.Cell(dr, dc).Value = ed.matrix[s].scoreT;
                            dc += m;
                        }
                    }
                    dr += k;
                }
            }

            // The judgment values score1J, score2J, score3J and scoreTJ go into the second cell of
            // each pair. They follow the same row rules as the scores, and "□" columns are
            // skipped.
            if (_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment)  // ABC 判定グレー文字用ファイル
            {
                // 生徒毎学力合計、学習状況合計
                dr = 11;
                for (int j = 0; j < ed.row.Count; j++)
                {
                    dc = 8;
                    for (int i = 0; i < ed.column.Count; i++)
                    {
                        int s = j * ed.column.Count + i;
                        if (ed.column[i].dArea == "□")
                        {
                            dc += 1;
                        }
                        else
                        {
                            dstWorksheet.Cell(dr, dc).Value = ed.matrix[s].score1J;
                            dc += m;
                        }
                    }
                    dr += k;
                }

                dr = 12;
                for (int j = 0; j < ed.row.Count; j++)
                {
                    dc = 8;
                    for (int i = 0; i < ed.column.Count; i++)
                    {
                        int s = j * ed.column.Count + i;
                        if (ed.column[i].dArea == "□")
                        {
                            dc += 1;
                        }
                        else
                        {
                            dstWorksheet.Cell(dr, dc).Value = ed.matrix[s].score2J;
                            dc += m;
                        }
                    }
                    dr += k;
                }

                if (_parent.ParameterViewpointSpreadsheet.DisplayIndependent)      // 観点区分 B判定以上
                {
                    dr = 13;
                    for (int j = 0; j < ed.row.Count; j++)
                    {
                        dc = 8;
                        for (int i = 0; i < ed.column.Count; i++)
                        {
                            int o = j * ed.column.Count + i;
                            if (ed.column[i].dArea == "□")
                            {
                                dc += 1;
                            }
                            else
                            {
                                dstWorksheet.Cell(dr, dc).Value = ed.matrix[o].score3J;
                                dc += m;
                            }
                        }
                        dr += k;
                    }

                    dr = 14;
                    for (int j = 0; j < ed.row.Count; j++)
                    {
                        dc = 8;
                        for (int i = 0; i < ed.column.Count; i++)
                        {
                            int s = j * ed.column.Count + i;
                            if (ed.column[i].dArea == "□")
                            {
                                dc += 1;
                            }
                            else
                            {
                                dstWorksheet.Cell(dr, dc).Value = ed.matrix[s].scoreTJ;
                                dc += m;
                            }
                        }
                        dr += k;
                    }
                }
                else
                {
                    dr = 13;
                    for (int j = 0; j < ed.row.Count; j++)           // 観点区分 3行
                    {
                        dc = 8;
                        for (int i = 0; i < ed.column.Count; i++)
                        {
                            int s = j * ed.column.Count + i;
                            if (ed.column[i].dArea == "□")
                            {
                                dc += 1;
                            }
                            else
                            {
                                dstWorksheet.Cell(dr, dc).Value = ed.matrix[s].scoreTJ;
                                dc += m;
                            }
                        }
                        dr += k;
                    }
                }
            }

            // Saves to the temporary path chosen at the start. The template file at dstPath is not
            // written.
            dstWorkbook.SaveAs(ExcelTmpFileName);

            // Reached only if every step above completed without an exception.
            ld.Stop();
        }

    }
}
