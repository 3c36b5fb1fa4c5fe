/*
 * Builds a filled spreadsheet in two passes over one grid. The first pass copies cell ranges from
 * a template workbook into a second workbook so each target cell takes the template's formatting.
 * The second pass writes values from ed into those same cells, and the result is saved to a
 * temporary file. Each ed.column entry takes a band of columns from column 7: one column when its
 * dArea is "□", stride_y columns otherwise. Each ed.row entry takes stride_x rows from row 11. The
 * strides are fixed once from _parent.ParameterViewpointSpreadsheet and eSemester, and both passes
 * must advance by exactly the same amounts; the copies must come first because a ClosedXML range
 * copy also carries the template's cell contents, which would overwrite values already written.
 */
using ClosedXML.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Lorrelix.Common;
using static Lorrelix.Common.SemesterPeriod;
using FenteRix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View
{
    public partial class ViewpointSpreadsheetWprint : UserControl
    {
        /// <summary>
        /// Fills the output workbook and leaves its path in ExcelTmpFileName; it takes no arguments
        /// and reads ed, eSemester and _parent.ParameterViewpointSpreadsheet. The regions are
        /// processed in a fixed order: the top-left header block, band header rows 2 to 5, band
        /// rows 6 to 10, the per-student columns 1 to 6, and the per-student score grid, first as
        /// format copies and then again as values. Each region resets its own start_x/start_y
        /// cursor before it begins; the one exception is the trailing-entry block of row 3, which
        /// continues from where the preceding loop stopped.
        /// </summary>
        public void CopyExcelBody()
        {
            // The template folder is resolved from the parent of the process's current working
            // directory, not from the executable's folder. Starting the program from another
            // working directory therefore changes which Data\ExcelTemplate folder is read.
            string Path1 = Directory.GetParent(Environment.CurrentDirectory).FullName.ToString() + $"\\Data\\ExcelTemplate\\";

            // This workbook is the source of every format. Ranges are only read from it, and it is
            // never saved.
            string strWBookInPath1 = Path1 + $"Excel入力(観点別集計表-Wプリント).xlsx";
            // This workbook is the destination for every copy and value. It is saved under a
            // different name at the end, so the file at this path on disk keeps its content.
            string strWBookInPath2 = Path1 + $"Excel出力.xlsx";

            // Path.GetRandomFileName already returns a name with a dot and a short extension, so
            // the result ends like xxxxxxxx.yyy.xlsx inside the temp folder. The field is assigned
            // before either workbook is opened, so if a later step throws, ExcelTmpFileName holds
            // a path where no file has been written.
            ExcelTmpFileName = Path.GetTempPath() + Path.GetRandomFileName() + @".xlsx";

            // Opening either workbook throws if its file is missing or cannot be read, which
            // leaves the method before any range is copied.
            var objBookIn1 = new XLWorkbook(strWBookInPath1);
            var objBookIn2 = new XLWorkbook(strWBookInPath2);

            // Only the first worksheet of each workbook is used. The template's layout is
            // addressed purely by fixed row and column numbers from here on.
            var objSheetIn1 = objBookIn1.Worksheets.First();
            var objSheetIn2 = objBookIn2.Worksheets.First();

            // In every Range and Cell call below, the x value is passed as the row and the y value
            // as the column, because ClosedXML takes Cell(row, column) and Range(firstRow,
            // firstColumn, lastRow, lastColumn). So start_x/start_y are the target row and column
            // in the output sheet, and end_x/end_y are the source row and column in the template.
            // These four initial values are overwritten before their first use.
            int start_x = 1;
            int start_y = 1;
            int end_x = 1;
            int end_y = 1;
            // Rows per ed.row entry: 4 while the third per-student row is shown, 3 once
            // DisplayIndependent is off. Example with 3: student i starts at row 11 + 3 * i, so
            // the third student (i = 2) starts at row 17.
            int stride_x = 4;
            // Columns per ed.column entry whose dArea is not "□": 3, less one for each of
            // DisplayABCJudgment and DisplayKakuninPrint that is off, so the value is always 1, 2
            // or 3. Example with 2: entries regular, □, regular occupy columns 7–8, 9 and 10–11.
            int stride_y = 3;
            // Number of trailing ed.column entries that the row-3, row-4 and row-5 loops skip,
            // because a later block copies three-row-tall ranges for them. It is 4 (the last four
            // entries) for Year and 2 (the last two) for any other semester.
            int bStride_x = 4;

            // Hiding the ABC judgment removes one column from every regular entry's band.
            if (!_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment)
            {
                stride_y -= 1;
            }

            // Hiding the check print removes another column. With both flags off, each band is a
            // single column, the same width as a "□" entry.
            if (!_parent.ParameterViewpointSpreadsheet.DisplayKakuninPrint)
            {
                stride_y -= 1;
            }

            // Without the independent row, each student block loses a row, and the total later
            // moves up into the block's third row.
            if (!_parent.ParameterViewpointSpreadsheet.DisplayIndependent)
            {
                stride_x -= 1;
            }

            // For any semester other than Year, the trailing block handles only two entries: one
            // chosen by eSemester and the final entry.
            if (eSemester != SemesterPeriod.SemesterType.Year)
            {
                bStride_x = 2;
            }

            // The fixed header area, rows 1–10 in columns 1–6, is copied in one piece with its
            // template contents. Two of its cells, (1,5) and (2,1), are overwritten with values
            // near the end.
            objSheetIn1.Range(1, 1, 10, 6).CopyTo(objSheetIn2.Range(1, 1, 10, 6));

            // Row 2 of the band area starts at column 7. This loop formats the cells that later
            // receive dArea.
            start_x = 2;
            start_y = 7;

            // The template column for an entry depends on its position: the last four entries get
            // their own template columns, and for regular entries stride_y picks a template row so
            // source and target widths match. Example with six entries, the second one "□", and
            // stride_y 3: target 7–9 from 7–9, 10 from 11, 11–13 from 13–15, 14–16 from 19–21,
            // 17–19 from 25–27, and 20–22 from 31–33.
            for (int i = 0; i < ed.column.Count; i++)
            {
                // A "□" entry always copies a single cell, whatever stride_y is.
                if (ed.column[i].dArea == "□")
                {
                    end_x = 2;
                    end_y = 11;
                    // Only the final entry uses template column 43 when it is "□". A "□" among the
                    // other trailing entries still uses column 11, like any earlier "□".
                    if (i == ed.column.Count - 1)
                    {
                        objSheetIn1.Range(end_x, 43, end_x, 43).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                    }
                    else
                    {
                        // Single-cell copy from template (2,11) into the current column.
                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));
                    }

                    // One column used, matching the one-cell copy. The value pass for row 2
                    // advances the same way.
                    start_y += 1;
                }
                else
                {
                    // Defaults for the full three-column case. The branches below change them when
                    // the entry's position or a narrower stride calls for another template cell.
                    end_x = 2;
                    end_y = 7;

                    // Fourth-from-last entry: template bands start at column 13, whatever
                    // eSemester is. With fewer than four entries, this position does not exist and
                    // the branch is never taken.
                    if (i == ed.column.Count - 4)
                    {
                        // Narrower bands come from other template rows: stride_y 1 reads row 21,
                        // stride_y 2 reads row 16, and 3 reads row 2. Each copy spans stride_y
                        // columns from the chosen start.
                        if (stride_y == 1)
                        {
                            end_x = 21;
                            end_y = 13;
                            // Source and target are both one row by stride_y columns, so the
                            // shapes match. The last column is start + stride_y - 1; for example,
                            // a single cell 13 to 13 here.
                            objSheetIn1.Range(end_x, end_y, end_x, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y + stride_y - 1));
                        }
                        else if (stride_y == 2)
                        {
                            end_x = 16;
                            end_y = 13;
                            // With stride_y 2, template (16,13)–(16,14) lands on
                            // (2,start_y)–(2,start_y+1).
                            objSheetIn1.Range(end_x, end_y, end_x, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y + stride_y - 1));
                        }
                        else
                        {
                            // Three-column case: end_x stays 2, so this reads template row 2,
                            // columns 13–15.
                            end_y = 13;
                            objSheetIn1.Range(end_x, end_y, end_x, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y + stride_y - 1));
                        }
                    }
                    else if (i == ed.column.Count - 3)
                    {
                        if (stride_y == 1)
                        {
                            end_x = 21;
                            end_y = 19;
                            objSheetIn1.Range(end_x, end_y, end_x, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y + stride_y - 1));
                        }
                        else if (stride_y == 2)
                        {
                            end_x = 16;
                            end_y = 19;
                            objSheetIn1.Range(end_x, end_y, end_x, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y + stride_y - 1));
                        }
                        else
                        {
                            end_y = 19;
                            objSheetIn1.Range(end_x, end_y, end_x, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y + stride_y - 1));
                        }
                    }
                    else if (i == ed.column.Count - 2)
                    {
                        if (stride_y == 1)
                        {
                            end_x = 21;
                            end_y = 25;
                            objSheetIn1.Range(end_x, end_y, end_x, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y + stride_y - 1));
                        }
                        else if (stride_y == 2)
                        {
                            end_x = 16;
                            end_y = 25;
                            objSheetIn1.Range(end_x, end_y, end_x, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y + stride_y - 1));
                        }
                        else
                        {
                            end_y = 25;
                            objSheetIn1.Range(end_x, end_y, end_x, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y + stride_y - 1));
                        }
                    }
                    else if (i == ed.column.Count - 1)
                    {
                        if (stride_y == 1)
                        {
                            end_x = 21;
                            end_y = 31;
                            objSheetIn1.Range(end_x, end_y, end_x, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y + stride_y - 1));
                        }
                        else if (stride_y == 2)
                        {
                            end_x = 16;
                            end_y = 31;
                            objSheetIn1.Range(end_x, end_y, end_x, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y + stride_y - 1));
                        }
                        else
                        {
                            end_y = 31;
                            objSheetIn1.Range(end_x, end_y, end_x, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y + stride_y - 1));
                        }
                    }
                    else
                    {
                        if (stride_y == 1)
                        {
                            end_x = 21;
                            end_y = 7;
                            objSheetIn1.Range(end_x, end_y, end_x, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y + stride_y - 1));
                        }
                        else if (stride_y == 2)
                        {
                            end_x = 16;
                            end_y = 7;
                            objSheetIn1.Range(end_x, end_y, end_x, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y + stride_y - 1));
                        }
                        else
                        {
                            // Three-column case with the defaults: template row 2, columns 7–9.
                            objSheetIn1.Range(end_x, end_y, end_x, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y + stride_y - 1));
                        }
                    }

                    // Advance by the band width. Every later region walks the entries with this
                    // same rule, so each entry keeps the same columns in every row.
                    start_y += stride_y;
                }
            }

            // Row 3, where semester is written later, is formatted here for all but the trailing
            // bStride_x entries. The block after this loop fills those with ranges three rows
            // tall.
            start_x = 3;
            start_y = 7;

            // The loop stops at Count - bStride_x, so start_y ends at the column where the first
            // trailing entry begins. The trailing block keeps using this cursor without resetting
            // it.
            for (int i = 0; i < ed.column.Count - bStride_x; i++)
            {
                // A "□" entry takes template cell (3,11).
                if (ed.column[i].dArea == "□")
                {
                    end_x = 3;
                    end_y = 11;
                    objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                    start_y += 1;
                }
                else
                {
                    // A regular band uses template column 7 of row 3, or of row 22 for stride_y 1
                    // and row 17 for stride_y 2. These are the rows just below the row-2 sources
                    // of the same bands.
                    end_x = 3;
                    end_y = 7;
                    if(stride_y == 1)
                    {
                        end_x = 22;
                        end_y = 7;
                    }
                    else if (stride_y == 2)
                    {
                        end_x = 17;
                        end_y = 7;
                    }
                    // The copy spans stride_y columns, the same width used for this entry in row
                    // 2.
                    objSheetIn1.Range(end_x, end_y, end_x, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y + stride_y - 1));

                    // Same advance as in row 2, so the column cursor stays aligned with the band
                    // edges.
                    start_y += stride_y;
                }
            }

            // Year layout: each of the last four entries gets a range three rows tall (output rows
            // 3 to 5, template rows end_x to end_x + 2). This is why the row-4 and row-5 loops
            // stop before these entries. The block indexes Count - 4 directly, so it needs at
            // least four entries in ed.column.
            if(bStride_x == 4)
            {
                // Fourth from last. Its regular template column, 13, is the same one row 2 used
                // for this position.
                int index = ed.column.Count - 4;
                // A "□" entry copies template rows 3–5 at column 17 into one column.
                if (ed.column[index].dArea == "□")
                {
                    end_x = 3;
                    end_y = 17;
                    // end_x + 2 and start_x + 2 make both ranges three rows tall and one column
                    // wide.
                    objSheetIn1.Range(end_x, end_y, end_x + 2, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x + 2, start_y));

                    start_y += 1;
                }
                else
                {
                    // Regular case: template column 13 in rows 3–5, or in rows 22–24 for stride_y
                    // 1 and rows 17–19 for stride_y 2.
                    end_x = 3;
                    end_y = 13;

                    if (stride_y == 1)
                    {
                        end_x = 22;
                        end_y = 13;
                    }
                    else if (stride_y == 2)
                    {
                        end_x = 17;
                        end_y = 13;
                    }
                    // The block copied is three rows by stride_y columns. With stride_y 2, for
                    // example, template (17,13)–(19,14) goes to (3,start_y)–(5,start_y+1).
                    objSheetIn1.Range(end_x, end_y, end_x + 2, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x + 2, start_y + stride_y - 1));

                    // start_y carries on to the next trailing entry without being reset.
                    start_y += stride_y;
                }

                // Third from last: template column 23 for "□", 19 otherwise.
                index = ed.column.Count - 3;
                if (ed.column[index].dArea == "□")
                {
                    end_x = 3;
                    end_y = 23;
                    objSheetIn1.Range(end_x, end_y, end_x + 2, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x + 2, start_y));

                    start_y += 1;
                }
                else
                {
                    end_x = 3;
                    end_y = 19;

                    if (stride_y == 1)
                    {
                        end_x = 22;
                        end_y = 19;
                    }
                    else if (stride_y == 2)
                    {
                        end_x = 17;
                        end_y = 19;
                    }
                    objSheetIn1.Range(end_x, end_y, end_x + 2, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x + 2, start_y + stride_y - 1));

                    start_y += stride_y;
                }

                // Second from last: template column 29 for "□", 25 otherwise.
                index = ed.column.Count - 2;
                if (ed.column[index].dArea == "□")
                {
                    end_x = 3;
                    end_y = 29;
                    objSheetIn1.Range(end_x, end_y, end_x + 2, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x + 2, start_y));

                    start_y += 1;
                }
                else
                {
                    end_x = 3;
                    end_y = 25;

                    if (stride_y == 1)
                    {
                        end_x = 22;
                        end_y = 25;
                    }
                    else if (stride_y == 2)
                    {
                        end_x = 17;
                        end_y = 25;
                    }
                    objSheetIn1.Range(end_x, end_y, end_x + 2, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x + 2, start_y + stride_y - 1));

                    start_y += stride_y;
                }

                // Final entry: column 43 for "□" (as in row 2) and 31 otherwise.
                index = ed.column.Count - 1;
                if (ed.column[index].dArea == "□")
                {
                    end_x = 3;
                    end_y = 43;
                    objSheetIn1.Range(end_x, end_y, end_x + 2, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x + 2, start_y));

                    start_y += 1;
                }
                else
                {
                    end_x = 3;
                    end_y = 31;

                    if (stride_y == 1)
                    {
                        end_x = 22;
                        end_y = 31;
                    }
                    else if (stride_y == 2)
                    {
                        end_x = 17;
                        end_y = 31;
                    }
                    objSheetIn1.Range(end_x, end_y, end_x + 2, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x + 2, start_y + stride_y - 1));

                    start_y += stride_y;
                }
            }
            else
            {
                // Non-Year layout: two trailing entries. The second-to-last takes the template
                // columns of the semester named by eSemester, and the last takes 31/43. If
                // eSemester is none of First, Second or Third, nothing is copied for the
                // second-to-last entry and start_y is not advanced for it. At least two entries
                // are needed, since Count - 2 is indexed directly.
                int index = ed.column.Count - 2;
                // First uses the same template columns as the Year layout's fourth-from-last
                // entry: 17 for "□", 13 otherwise.
                if(eSemester == SemesterPeriod.SemesterType.First)
                {
                    if (ed.column[index].dArea == "□")
                    {
                        end_x = 3;
                        end_y = 17;
                        objSheetIn1.Range(end_x, end_y, end_x + 2, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x + 2, start_y));

                        start_y += 1;
                    }
                    else
                    {
                        end_x = 3;
                        end_y = 13;

                        if (stride_y == 1)
                        {
                            end_x = 22;
                            end_y = 13;
                        }
                        else if (stride_y == 2)
                        {
                            end_x = 17;
                            end_y = 13;
                        }
                        objSheetIn1.Range(end_x, end_y, end_x + 2, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x + 2, start_y + stride_y - 1));

                        start_y += stride_y;
                    }
                }
                // These are separate ifs rather than else-ifs, but eSemester holds one value, so
                // at most one of the three runs. Second uses columns 23 and 19.
                if (eSemester == SemesterPeriod.SemesterType.Second)
                {
                    if (ed.column[index].dArea == "□")
                    {
                        end_x = 3;
                        end_y = 23;
                        objSheetIn1.Range(end_x, end_y, end_x + 2, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x + 2, start_y));

                        start_y += 1;
                    }
                    else
                    {
                        end_x = 3;
                        end_y = 19;

                        if (stride_y == 1)
                        {
                            end_x = 22;
                            end_y = 19;
                        }
                        else if (stride_y == 2)
                        {
                            end_x = 17;
                            end_y = 19;
                        }
                        objSheetIn1.Range(end_x, end_y, end_x + 2, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x + 2, start_y + stride_y - 1));

                        start_y += stride_y;
                    }
                }

                // Third uses columns 29 and 25.
                if (eSemester == SemesterPeriod.SemesterType.Third)
                {
                    if (ed.column[index].dArea == "□")
                    {
                        end_x = 3;
                        end_y = 29;
                        objSheetIn1.Range(end_x, end_y, end_x + 2, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x + 2, start_y));

                        start_y += 1;
                    }
                    else
                    {
                        end_x = 3;
                        end_y = 25;

                        if (stride_y == 1)
                        {
                            end_x = 22;
                            end_y = 25;
                        }
                        else if (stride_y == 2)
                        {
                            end_x = 17;
                            end_y = 25;
                        }
                        objSheetIn1.Range(end_x, end_y, end_x + 2, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x + 2, start_y + stride_y - 1));

                        start_y += stride_y;
                    }
                }

                // The final entry is handled exactly as in the Year layout.
                index = ed.column.Count - 1;
                if (ed.column[index].dArea == "□")
                {
                    end_x = 3;
                    end_y = 43;
                    objSheetIn1.Range(end_x, end_y, end_x + 2, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x + 2, start_y));

                    start_y += 1;
                }
                else
                {
                    end_x = 3;
                    end_y = 31;

                    if (stride_y == 1)
                    {
                        end_x = 22;
                        end_y = 31;
                    }
                    else if (stride_y == 2)
                    {
                        end_x = 17;
                        end_y = 31;
                    }
                    objSheetIn1.Range(end_x, end_y, end_x + 2, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x + 2, start_y + stride_y - 1));

                    start_y += stride_y;
                }
            }

            // Row 4, where unit is written later, for the non-trailing entries only. "□" uses
            // (4,11); regular bands use template row 4, or row 23 for stride_y 1 and row 18 for
            // stride_y 2.
            start_x = 4;
            start_y = 7;

            for (int i = 0; i < ed.column.Count - bStride_x; i++)
            {
                if (ed.column[i].dArea == "□")
                {
                    end_x = 4;
                    end_y = 11;
                    objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                    start_y += 1;
                }
                else
                {
                    end_x = 4;
                    end_y = 7;

                    if (stride_y == 1)
                    {
                        end_x = 23;
                        end_y = 7;
                    }
                    else if (stride_y == 2)
                    {
                        end_x = 18;
                        end_y = 7;
                    }
                    // Regular bands are again stride_y columns wide, taken from the row chosen
                    // above.
                    objSheetIn1.Range(end_x, end_y, end_x, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y + stride_y - 1));

                    start_y += stride_y;
                }
            }

            // Row 5, where uName is written later. "□" uses (5,11); regular bands use template row
            // 5, or row 24 for stride_y 1 and row 19 for stride_y 2.
            start_x = 5;
            start_y = 7;

            for (int i = 0; i < ed.column.Count - bStride_x; i++)
            {
                if (ed.column[i].dArea == "□")
                {
                    end_x = 5;
                    end_y = 11;
                    objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                    start_y += 1;
                }
                else
                {
                    end_x = 5;
                    end_y = 7;

                    if (stride_y == 1)
                    {
                        end_x = 24;
                        end_y = 7;
                    }
                    else if (stride_y == 2)
                    {
                        end_x = 19;
                        end_y = 7;
                    }
                    objSheetIn1.Range(end_x, end_y, end_x, end_y + stride_y - 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y + stride_y - 1));

                    start_y += stride_y;
                }
            }

            // In rows 6 to 10, only the first column of every band is formatted here, from
            // template column 7 of the same row, and "□" entries get it too. The extra columns of
            // wider bands are formatted in the flag-dependent blocks below.
            start_x = 6;
            start_y = 7;

            for (int i = 0; i < ed.column.Count; i++)
            {
                end_x = 6;
                end_y = 7;

                // Both branches make the same copy; only the advance differs, one column for "□"
                // and stride_y otherwise.
                if (ed.column[i].dArea == "□")
                {
                    objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                    start_y += 1;
                }
                else
                {
                    objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                    start_y += stride_y;
                }
            }

            // Row 7 follows the same pattern from template cell (7,7).
            start_x = 7;
            start_y = 7;

            for (int i = 0; i < ed.column.Count; i++)
            {
                end_x = 7;
                end_y = 7;

                if (ed.column[i].dArea == "□")
                {
                    objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                    start_y += 1;
                }
                else
                {
                    objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                    start_y += stride_y;
                }
            }

            // Row 8 from template cell (8,7).
            start_x = 8;
            start_y = 7;

            for (int i = 0; i < ed.column.Count; i++)
            {
                end_x = 8;
                end_y = 7;

                if (ed.column[i].dArea == "□")
                {
                    objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                    start_y += 1;
                }
                else
                {
                    objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                    start_y += stride_y;
                }
            }

            // Row 9 from template cell (9,7).
            start_x = 9;
            start_y = 7;

            for (int i = 0; i < ed.column.Count; i++)
            {
                end_x = 9;
                end_y = 7;

                if (ed.column[i].dArea == "□")
                {
                    objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                    start_y += 1;
                }
                else
                {
                    objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                    start_y += stride_y;
                }
            }

            // Row 10 from template cell (10,7), the last row of the band header.
            start_x = 10;
            start_y = 7;

            for (int i = 0; i < ed.column.Count; i++)
            {
                end_x = 10;
                end_y = 7;

                if (ed.column[i].dArea == "□")
                {
                    objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                    start_y += 1;
                }
                else
                {
                    objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                    start_y += stride_y;
                }
            }


            // With both flags on, each regular band is three columns wide. For rows 6–10, the
            // second column gets template column 8 and the third gets template column 9. "□"
            // entries are skipped one column with nothing copied, because their only column was
            // formatted above.
            if (_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment && _parent.ParameterViewpointSpreadsheet.DisplayKakuninPrint)
            {
                start_x = 6;
                // Starting at 8 instead of 7 moves every target to the band's second column while
                // the advance rule stays the same. Example with stride_y 3 and entries regular, □,
                // regular: copies land in columns 8 and 12, the bands being 7–9, 10 and 11–13.
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {
                        
                        end_x = 6;
                        end_y = 8;

                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += stride_y;
                    }
                }

                start_x = 7;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {

                        end_x = 7;
                        end_y = 8;

                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += stride_y;
                    }
                }

                start_x = 8;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {

                        end_x = 8;
                        end_y = 8;

                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += stride_y;
                    }
                }

                start_x = 9;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {

                        end_x = 9;
                        end_y = 8;

                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += stride_y;
                    }
                }

                start_x = 10;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {

                        end_x = 10;
                        end_y = 8;

                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += stride_y;
                    }
                }

                // Third column of each band, rows 6–10: the cursor starts at 9 and the source is
                // template column 9.
                start_x = 6;
                start_y = 9;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {

                        end_x = 6;
                        end_y = 9;

                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += stride_y;
                    }
                }

                start_x = 7;
                start_y = 9;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {

                        end_x = 7;
                        end_y = 9;

                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += stride_y;
                    }
                }

                start_x = 8;
                start_y = 9;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {

                        end_x = 8;
                        end_y = 9;

                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += stride_y;
                    }
                }

                start_x = 9;
                start_y = 9;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {

                        end_x = 9;
                        end_y = 9;

                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += stride_y;
                    }
                }

                start_x = 10;
                start_y = 9;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {

                        end_x = 10;
                        end_y = 9;

                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += stride_y;
                    }
                }
            }

            // ABC judgment only: stride_y is 2, so each regular band has one extra column,
            // formatted from template column 8 in rows 6–10.
            if (_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment && !_parent.ParameterViewpointSpreadsheet.DisplayKakuninPrint)
            {
                start_x = 6;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {

                        end_x = 6;
                        end_y = 8;

                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += stride_y;
                    }
                }

                start_x = 7;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {

                        end_x = 7;
                        end_y = 8;

                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += stride_y;
                    }
                }

                start_x = 8;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {

                        end_x = 8;
                        end_y = 8;

                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += stride_y;
                    }
                }

                start_x = 9;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {

                        end_x = 9;
                        end_y = 8;

                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += stride_y;
                    }
                }

                start_x = 10;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {

                        end_x = 10;
                        end_y = 8;

                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += stride_y;
                    }
                }
            }

            // Check print only: the one extra column is formatted from template column 9 rather
            // than 8, the template column that holds this format in the three-column layout. With
            // both flags off, none of these blocks runs, and bands have no extra column.
            if (!_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment && _parent.ParameterViewpointSpreadsheet.DisplayKakuninPrint)
            {
                start_x = 6;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {

                        end_x = 6;
                        end_y = 9;

                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += stride_y;
                    }
                }

                start_x = 7;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {

                        end_x = 7;
                        end_y = 9;

                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += stride_y;
                    }
                }

                start_x = 8;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {

                        end_x = 8;
                        end_y = 9;

                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += stride_y;
                    }
                }

                start_x = 9;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {

                        end_x = 9;
                        end_y = 9;

                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += stride_y;
                    }
                }

                start_x = 10;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {

                        end_x = 10;
                        end_y = 9;

                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += stride_y;
                    }
                }
            }

            // Student header area: each ed.row entry gets a block of stride_x rows starting at row
            // 11, and columns 1 to 6 hold its identifying cells. Column 1 is copied four rows
            // tall, from template rows 11–14, or from rows 26–29 when stride_x is 3.
            start_x = 11;
            start_y = 1;

            for (int i = 0; i < ed.row.Count; i++)
            {
                end_x = 11;
                end_y = 1;

                // stride_x can only be 3 or 4, so this test selects the template rows for the
                // shorter block.
                if(stride_x == 3)
                {
                    end_x = 26;
                    end_y = 1;
                }

                // Source and target are both four rows by one column, so all four rows of the
                // block's column 1 take their formats in one copy.
                objSheetIn1.Range(end_x, end_y, end_x + 3, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x + 3, start_y));

                // Next student block. With stride_x 4, for example, blocks start at rows 11, 15
                // and 19.
                start_x += stride_x;
            }

            // Column 2, the same four-row copy from template column 2.
            start_x = 11;
            start_y = 2;

            for (int i = 0; i < ed.row.Count; i++)
            {
                end_x = 11;
                end_y = 2;

                if (stride_x == 3)
                {
                    end_x = 26;
                    end_y = 2;
                }

                objSheetIn1.Range(end_x, end_y, end_x + 3, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x + 3, start_y));

                start_x += stride_x;
            }

            // Column 3, the same four-row copy from template column 3.
            start_x = 11;
            start_y = 3;

            for (int i = 0; i < ed.row.Count; i++)
            {
                end_x = 11;
                end_y = 3;

                if (stride_x == 3)
                {
                    end_x = 26;
                    end_y = 3;
                }

                objSheetIn1.Range(end_x, end_y, end_x + 3, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x + 3, start_y));

                start_x += stride_x;
            }

            // Columns 4–5: this copy is two columns wide and four rows tall.
            start_x = 11;
            start_y = 4;

            for (int i = 0; i < ed.row.Count; i++)
            {
                end_x = 11;
                end_y = 4;

                if(stride_x == 3)
                {
                    end_x = 26;
                    end_y = 4;
                }

                // end_y + 1 and start_y + 1 widen both ranges to two columns. The name written
                // later into column 4 therefore sits in a two-column area.
                objSheetIn1.Range(end_x, end_y, end_x + 3, end_y + 1).CopyTo(objSheetIn2.Range(start_x, start_y, start_x + 3, start_y + 1));

                start_x += stride_x;
            }

            // Column 6 holds one cell per row of the block. The first row is formatted from
            // template (11,6), whatever stride_x is.
            start_x = 11;
            start_y = 6;

            for (int i = 0; i < ed.row.Count; i++)
            {
                end_x = 11;
                end_y = 6;

                objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                start_x += stride_x;
            }

            // The block's second row takes template (12,6).
            start_x = 12;
            start_y = 6;

            for (int i = 0; i < ed.row.Count; i++)
            {
                end_x = 12;
                end_y = 6;

                objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                start_x += stride_x;
            }

            // With the independent row, the block's third and fourth rows take template rows 13
            // and 14 in column 6.
            if(_parent.ParameterViewpointSpreadsheet.DisplayIndependent)
            {
                start_x = 13;
                start_y = 6;

                for (int i = 0; i < ed.row.Count; i++)
                {
                    end_x = 13;
                    end_y = 6;

                    objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                    start_x += stride_x;
                }

                start_x = 14;
                start_y = 6;

                for (int i = 0; i < ed.row.Count; i++)
                {
                    end_x = 14;
                    end_y = 6;

                    objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                    start_x += stride_x;
                }
            }
            else
            {
                // Without it, the block has three rows, so its third row takes template row 14,
                // the row that holds the total's format.
                start_x = 13;
                start_y = 6;

                for (int i = 0; i < ed.row.Count; i++)
                {
                    end_x = 14;
                    end_y = 6;

                    objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                    start_x += stride_x;
                }
            }

            // Score grid, first row of each student block: for each student, the column cursor
            // restarts at 7 and walks the bands as rows 2–10 do. The band's first column is
            // formatted from template (11,7), or (11,11) for "□". Example with stride_x 4,
            // stride_y 2 and entries regular, □: student 0 gets cells (11,7) and (11,9), and
            // student 1 gets (15,7) and (15,9).
            start_x = 11;
            for (int i = 0; i < ed.row.Count; i++)
            {
                start_y = 7;

                for (int j = 0; j < ed.column.Count; j++)
                {
                    int index = ed.column.Count;

                    if (ed.column[j].dArea == "□")
                    {
                        end_x = 11;
                        end_y = 11;
                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += 1;
                    }
                    else
                    {
                        end_x = 11;
                        end_y = 7;

                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += stride_y;
                    }
                }

                start_x += stride_x;
            }

            // Second row of each block, from template row 12, with the same column rules.
            start_x = 12;
            for (int i = 0; i < ed.row.Count; i++)
            {
                start_y = 7;

                for (int j = 0; j < ed.column.Count; j++)
                {
                    int index = ed.column.Count;

                    if (ed.column[j].dArea == "□")
                    {
                        end_x = 12;
                        end_y = 11;
                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += 1;
                    }
                    else
                    {
                        end_x = 12;
                        end_y = 7;

                        objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                        start_y += stride_y;
                    }
                }

                start_x += stride_x;
            }

            // With the independent row shown, the third and fourth rows take template rows 13 and
            // 14.
            if(_parent.ParameterViewpointSpreadsheet.DisplayIndependent)
            {
                start_x = 13;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    start_y = 7;

                    for (int j = 0; j < ed.column.Count; j++)
                    {
                        int index = ed.column.Count;

                        if (ed.column[j].dArea == "□")
                        {
                            end_x = 13;
                            end_y = 11;
                            objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                            start_y += 1;
                        }
                        else
                        {
                            end_x = 13;
                            end_y = 7;

                            objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                            start_y += stride_y;
                        }
                    }

                    start_x += stride_x;
                }

                start_x = 14;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    start_y = 7;

                    for (int j = 0; j < ed.column.Count; j++)
                    {
                        int index = ed.column.Count;

                        if (ed.column[j].dArea == "□")
                        {
                            end_x = 14;
                            end_y = 11;
                            objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                            start_y += 1;
                        }
                        else
                        {
                            end_x = 14;
                            end_y = 7;

                            objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                            start_y += stride_y;
                        }
                    }

                    start_x += stride_x;
                }
            }
            else
            {
                // Otherwise, the block's third row is formatted from template row 14, in line with
                // column 6 above.
                start_x = 13;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    start_y = 7;

                    for (int j = 0; j < ed.column.Count; j++)
                    {
                        int index = ed.column.Count;

                        if (ed.column[j].dArea == "□")
                        {
                            end_x = 14;
                            end_y = 11;
                            objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                            start_y += 1;
                        }
                        else
                        {
                            end_x = 14;
                            end_y = 7;

                            objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                            start_y += stride_y;
                        }
                    }

                    start_x += stride_x;
                }
            }


            // Both flags on: in each student row, band offsets +1 and +2 take template columns 8
            // and 9 of the matching template row. "□" entries are only skipped, as their band has
            // no such columns.
            if (_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment && _parent.ParameterViewpointSpreadsheet.DisplayKakuninPrint)
            {
                // Offset +1 in the first row: the cursor starts at 8, and the source is template
                // (11,8).
                start_x = 11;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    start_y = 8;

                    for (int j = 0; j < ed.column.Count; j++)
                    {
                        int index = ed.column.Count;

                        if (ed.column[j].dArea == "□")
                        {
                            start_y += 1;
                        }
                        else
                        {
                            end_x = 11;
                            end_y = 8;

                            objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                            start_y += stride_y;
                        }
                    }

                    start_x += stride_x;
                }

                // Offset +2 in the first row: the cursor starts at 9, and the source is template
                // (11,9).
                start_x = 11;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    start_y = 9;

                    for (int j = 0; j < ed.column.Count; j++)
                    {
                        int index = ed.column.Count;

                        if (ed.column[j].dArea == "□")
                        {
                            start_y += 1;
                        }
                        else
                        {
                            end_x = 11;
                            end_y = 9;

                            objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                            start_y += stride_y;
                        }
                    }

                    start_x += stride_x;
                }

                // The same two offsets for the block's second row, from template row 12.
                start_x = 12;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    start_y = 8;

                    for (int j = 0; j < ed.column.Count; j++)
                    {
                        int index = ed.column.Count;

                        if (ed.column[j].dArea == "□")
                        {
                            start_y += 1;
                        }
                        else
                        {
                            end_x = 12;
                            end_y = 8;

                            objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                            start_y += stride_y;
                        }
                    }

                    start_x += stride_x;
                }

                start_x = 12;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    start_y = 9;

                    for (int j = 0; j < ed.column.Count; j++)
                    {
                        int index = ed.column.Count;

                        if (ed.column[j].dArea == "□")
                        {
                            start_y += 1;
                        }
                        else
                        {
                            end_x = 12;
                            end_y = 9;

                            objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                            start_y += stride_y;
                        }
                    }

                    start_x += stride_x;
                }

                // With the independent row, the third and fourth rows take template rows 13 and 14
                // at columns 8 and 9.
                if(_parent.ParameterViewpointSpreadsheet.DisplayIndependent)
                {
                    start_x = 13;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 8;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = ed.column.Count;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                end_x = 13;
                                end_y = 8;

                                objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }

                    start_x = 13;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 9;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = ed.column.Count;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                end_x = 13;
                                end_y = 9;

                                objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }

                    start_x = 14;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 8;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = ed.column.Count;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                end_x = 14;
                                end_y = 8;

                                objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }

                    start_x = 14;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 9;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = ed.column.Count;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                end_x = 14;
                                end_y = 9;

                                objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }
                }
                else
                {
                    // Without the independent row, the block's third row takes template row 14 at
                    // columns 8 and 9.
                    start_x = 13;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 8;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = ed.column.Count;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                end_x = 14;
                                end_y = 8;

                                objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }

                    start_x = 13;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 9;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = ed.column.Count;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                end_x = 14;
                                end_y = 9;

                                objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }
                }
            }

            // ABC judgment only: one extra column per band, formatted from template column 8 in
            // each student row.
            if(_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment && !_parent.ParameterViewpointSpreadsheet.DisplayKakuninPrint)
            {
                start_x = 11;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    start_y = 8;

                    for (int j = 0; j < ed.column.Count; j++)
                    {
                        int index = ed.column.Count;

                        if (ed.column[j].dArea == "□")
                        {
                            start_y += 1;
                        }
                        else
                        {
                            end_x = 11;
                            end_y = 8;

                            objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                            start_y += stride_y;
                        }
                    }

                    start_x += stride_x;
                }


                start_x = 12;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    start_y = 8;

                    for (int j = 0; j < ed.column.Count; j++)
                    {
                        int index = ed.column.Count;

                        if (ed.column[j].dArea == "□")
                        {
                            start_y += 1;
                        }
                        else
                        {
                            end_x = 12;
                            end_y = 8;

                            objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                            start_y += stride_y;
                        }
                    }

                    start_x += stride_x;
                }

                if(_parent.ParameterViewpointSpreadsheet.DisplayIndependent )
                {
                    start_x = 13;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 8;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = ed.column.Count;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                end_x = 13;
                                end_y = 8;

                                objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }

                    start_x = 14;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 8;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = ed.column.Count;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                end_x = 14;
                                end_y = 8;

                                objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }
                }
                else
                {
                    // Three-row block: the third row takes template row 14 at column 8.
                    start_x = 13;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 8;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = ed.column.Count;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                end_x = 14;
                                end_y = 8;

                                objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }
                }
            }

            // Check print only: the extra column takes template column 9, as it did in rows 6–10
            // for this combination.
            if(!_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment && _parent.ParameterViewpointSpreadsheet.DisplayKakuninPrint)
            {
                start_x = 11;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    start_y = 8;

                    for (int j = 0; j < ed.column.Count; j++)
                    {
                        int index = ed.column.Count;

                        if (ed.column[j].dArea == "□")
                        {
                            start_y += 1;
                        }
                        else
                        {
                            end_x = 11;
                            end_y = 9;

                            objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                            start_y += stride_y;
                        }
                    }

                    start_x += stride_x;
                }

                start_x = 12;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    start_y = 8;

                    for (int j = 0; j < ed.column.Count; j++)
                    {
                        int index = ed.column.Count;

                        if (ed.column[j].dArea == "□")
                        {
                            start_y += 1;
                        }
                        else
                        {
                            end_x = 12;
                            end_y = 9;

                            objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                            start_y += stride_y;
                        }
                    }

                    start_x += stride_x;
                }

                if (_parent.ParameterViewpointSpreadsheet.DisplayIndependent)
                {
                    start_x = 13;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 8;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = ed.column.Count;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                end_x = 13;
                                end_y = 9;

                                objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }

                    start_x = 14;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 8;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = ed.column.Count;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                end_x = 14;
                                end_y = 9;

                                objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }
                }
                else
                {
                    start_x = 13;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 8;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = ed.column.Count;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                // Three-row block: the third row takes template row 14 at column
                                // 9.
                                end_x = 14;
                                end_y = 9;

                                objSheetIn1.Range(end_x, end_y, end_x, end_y).CopyTo(objSheetIn2.Range(start_x, start_y, start_x, start_y));

                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }
                }
            }

            // The value pass starts here, after every format copy, because a later copy would
            // overwrite values. Cell(1,5) gets subject and grade joined by a space, and Cell(2,1)
            // gets the title.
            objSheetIn2.Cell(1, 5).Value = ed.fix.subject + " " + ed.fix.grade;
            objSheetIn2.Cell(2, 1).Value = ed.fix.title;

            // Row 2 values: each band's first column receives dArea, so "□" entries show "□"
            // itself. The advance repeats the copy pass exactly; changing it here without changing
            // the copies puts values into cells that received other formats.
            start_x = 2;
            start_y = 7;

            for (int i = 0; i < ed.column.Count; i++)
            {
                if (ed.column[i].dArea == "□")
                {
                    objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].dArea;
                    start_y += 1;
                }
                else
                {
                    objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].dArea;
                    start_y += stride_y;
                }
            }

            // Row 3 values for every entry, including the trailing ones whose formats came from
            // the three-row block.
            start_x = 3;
            start_y = 7;

            for (int i = 0; i < ed.column.Count; i++)
            {
                if (ed.column[i].dArea == "□")
                {
                    objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].semester;
                    start_y += 1;
                }
                else
                {
                    objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].semester;
                    start_y += stride_y;
                }
            }

            // Row 4 receives unit for every entry, "□" included.
            start_x = 4;
            start_y = 7;

            for (int i = 0; i < ed.column.Count; i++)
            {
                if (ed.column[i].dArea == "□")
                {
                    objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].unit;
                    start_y += 1;
                }
                else
                {
                    objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].unit;
                    start_y += stride_y;
                }
            }

            // Row 5: regular entries get uName, and "□" entries get a single space instead.
            start_x = 5;
            start_y = 7;

            for (int i = 0; i < ed.column.Count; i++)
            {
                if (ed.column[i].dArea == "□")
                {
                    objSheetIn2.Cell(start_x, start_y).Value = string.Empty + " ";
                    start_y += 1;
                }
                else
                {
                    objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].uName;
                    start_y += stride_y;
                }
            }

            // Rows 6 to 10, in the band's first column, receive eva1, full1E, full2E, fullTE and
            // eva2, in that order. Each "□" cell gets a single space.
            start_x = 6;
            start_y = 7;

            for (int i = 0; i < ed.column.Count; i++)
            {
                if (ed.column[i].dArea == "□")
                {
                    objSheetIn2.Cell(start_x, start_y).Value = string.Empty + " ";
                    start_y += 1;
                }
                else
                {
                    objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].eva1;
                    start_y += stride_y;
                }
            }

            // Row 7: full1E.
            start_x = 7;
            start_y = 7;

            for (int i = 0; i < ed.column.Count; i++)
            {
                if (ed.column[i].dArea == "□")
                {
                    objSheetIn2.Cell(start_x, start_y).Value = string.Empty + " ";
                    start_y += 1;
                }
                else
                {
                    objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].full1E;
                    start_y += stride_y;
                }
            }

            // Row 8: full2E.
            start_x = 8;
            start_y = 7;

            for (int i = 0; i < ed.column.Count; i++)
            {
                if (ed.column[i].dArea == "□")
                {
                    objSheetIn2.Cell(start_x, start_y).Value = string.Empty + " ";
                    start_y += 1;
                }
                else
                {
                    objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].full2E;
                    start_y += stride_y;
                }
            }

            // Row 9: fullTE.
            start_x = 9;
            start_y = 7;

            for (int i = 0; i < ed.column.Count; i++)
            {
                if (ed.column[i].dArea == "□")
                {
                    objSheetIn2.Cell(start_x, start_y).Value = string.Empty + " ";
                    start_y += 1;
                }
                else
                {
                    objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].fullTE;
                    start_y += stride_y;
                }
            }

            // Row 10: eva2.
            start_x = 10;
            start_y = 7;

            for (int i = 0; i < ed.column.Count; i++)
            {
                if (ed.column[i].dArea == "□")
                {
                    objSheetIn2.Cell(start_x, start_y).Value = string.Empty + " ";
                    start_y += 1;
                }
                else
                {
                    objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].eva2;
                    start_y += stride_y;
                }
            }

            // Both flags on: offset +1 gets gray1, gray2, gray3, gray4 and judge in rows 6–10, and
            // offset +2 gets veri1, full1V, full2V, fullTV and veri2. "□" entries are only
            // skipped.
            if (_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment && _parent.ParameterViewpointSpreadsheet.DisplayKakuninPrint)
            {
                start_x = 6;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].gray1;
                        start_y += stride_y;
                    }
                }

                start_x = 7;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].gray2;
                        start_y += stride_y;
                    }
                }

                start_x = 8;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                       start_y += 1;
                    }
                    else
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].gray3;
                        start_y += stride_y;
                    }
                }

                start_x = 9;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].gray4;
                        start_y += stride_y;
                    }
                }

                start_x = 10;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].judge;
                        start_y += stride_y;
                    }
                }

                // Offset +2 (cursor at 9) starts the veri values, beginning with veri1 in row 6.
                start_x = 6;
                start_y = 9;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].veri1;
                        start_y += stride_y;
                    }
                }

                start_x = 7;
                start_y = 9;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].full1V;
                        start_y += stride_y;
                    }
                }

                start_x = 8;
                start_y = 9;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                       start_y += 1;
                    }
                    else
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].full2V;
                        start_y += stride_y;
                    }
                }

                start_x = 9;
                start_y = 9;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].fullTV;
                        start_y += stride_y;
                    }
                }

                start_x = 10;
                start_y = 9;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].veri2;
                        start_y += stride_y;
                    }
                }
            }

            // ABC judgment only: the gray values and judge go into the single extra column of each
            // band.
            if(_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment && !_parent.ParameterViewpointSpreadsheet.DisplayKakuninPrint)
            {
                start_x = 6;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].gray1;
                        start_y += stride_y;
                    }
                }

                start_x = 7;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].gray2;
                        start_y += stride_y;
                    }
                }

                start_x = 8;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].gray3;
                        start_y += stride_y;
                    }
                }

                start_x = 9;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].gray4;
                        start_y += stride_y;
                    }
                }

                start_x = 10;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].judge;
                        start_y += stride_y;
                    }
                }
            }

            // Check print only: the veri values go into offset +1, the column formatted from
            // template column 9 above.
            if(!_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment && _parent.ParameterViewpointSpreadsheet.DisplayKakuninPrint)
            {
                start_x = 6;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].veri1;
                        start_y += stride_y;
                    }
                }

                start_x = 7;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].full1V;
                        start_y += stride_y;
                    }
                }

                start_x = 8;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].full2V;
                        start_y += stride_y;
                    }
                }

                start_x = 9;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].fullTV;
                        start_y += stride_y;
                    }
                }

                start_x = 10;
                start_y = 8;

                for (int i = 0; i < ed.column.Count; i++)
                {
                    if (ed.column[i].dArea == "□")
                    {
                        start_y += 1;
                    }
                    else
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = ed.column[i].veri2;
                        start_y += stride_y;
                    }
                }
            }

            // Student values go into columns 1 to 6 of each block. cls goes in column 1 of the
            // block's first row, and the row advances by stride_x per student. For example, the
            // third student (i = 2) with stride_x 3 is written at row 17.
            start_x = 11;
            start_y = 1;

            for (int i = 0; i < ed.row.Count; i++)
            {
                objSheetIn2.Cell(start_x, start_y).Value = ed.row[i].cls;
                start_x += stride_x;
            }

            // sex goes in column 2 and number in column 3, both in the block's first row.
            start_x = 11;
            start_y = 2;

            for (int i = 0; i < ed.row.Count; i++)
            {
                objSheetIn2.Cell(start_x, start_y).Value = ed.row[i].sex;
                start_x += stride_x;
            }

            start_x = 11;
            start_y = 3;

            for (int i = 0; i < ed.row.Count; i++)
            {
                objSheetIn2.Cell(start_x, start_y).Value = ed.row[i].number;
                start_x += stride_x;
            }

            // name goes into column 4 only; column 5 belongs to the two-column area formatted with
            // it.
            start_x = 11;
            start_y = 4;

            for (int i = 0; i < ed.row.Count; i++)
            {
                objSheetIn2.Cell(start_x, start_y).Value = ed.row[i].name;
                start_x += stride_x;
            }

            // kind1 and kind2 fill column 6 in the block's first and second rows.
            start_x = 11;
            start_y = 6;

            for (int i = 0; i < ed.row.Count; i++)
            {
                objSheetIn2.Cell(start_x, start_y).Value = ed.row[i].kind1;
                start_x += stride_x;
            }

            start_x = 12;
            start_y = 6;

            for (int i = 0; i < ed.row.Count; i++)
            {
                objSheetIn2.Cell(start_x, start_y).Value = ed.row[i].kind2;
                start_x += stride_x;
            }

            // With the independent row, kind3 goes in the third row and total in the fourth.
            // Without it, total goes in the third row, matching the format copied there.
            if (_parent.ParameterViewpointSpreadsheet.DisplayIndependent)
            {
                start_x = 13;
                start_y = 6;

                for (int i = 0; i < ed.row.Count; i++)
                {
                    objSheetIn2.Cell(start_x, start_y).Value = ed.row[i].kind3;
                    start_x += stride_x;
                }

                start_x = 14;
                start_y = 6;

                for (int i = 0; i < ed.row.Count; i++)
                {
                    objSheetIn2.Cell(start_x, start_y).Value = ed.row[i].total;
                    start_x += stride_x;
                }
            }
            else
            {
                start_x = 13;
                start_y = 6;

                for (int i = 0; i < ed.row.Count; i++)
                {
                    objSheetIn2.Cell(start_x, start_y).Value = ed.row[i].total;
                    start_x += stride_x;
                }
            }

            // Score values: ed.matrix is read as one flat list ordered student by student, at
            // index i * column.Count + j, so it must hold at least row.Count * column.Count items.
            // Example: with five entries, student i = 1 and entry j = 3 give index 8. "□" cells
            // get a single space.
            start_x = 11;
            for (int i = 0; i < ed.row.Count; i++)
            {
                start_y = 7;

                for (int j = 0; j < ed.column.Count; j++)
                {
                    int index = i * ed.column.Count + j;

                    if (ed.column[j].dArea == "□")
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = " " + string.Empty;
                        start_y += 1;
                    }
                    else
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].score1E;
                        start_y += stride_y;
                    }
                }

                start_x += stride_x;
            }

            // score2E goes in each block's second row.
            start_x = 12;
            for (int i = 0; i < ed.row.Count; i++)
            {
                start_y = 7;

                for (int j = 0; j < ed.column.Count; j++)
                {
                    int index = i * ed.column.Count + j;

                    if (ed.column[j].dArea == "□")
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = " " + string.Empty;
                        start_y += 1;
                    }
                    else
                    {
                        objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].score2E;
                        start_y += stride_y;
                    }
                }

                start_x += stride_x;
            }

            // score3E goes in the third row and scoreTE in the fourth; when the independent row is
            // hidden, scoreTE goes in the third row.
            if(_parent.ParameterViewpointSpreadsheet.DisplayIndependent)
            {
                start_x = 13;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    start_y = 7;

                    for (int j = 0; j < ed.column.Count; j++)
                    {
                        int index = i * ed.column.Count + j;

                        if (ed.column[j].dArea == "□")
                        {
                            objSheetIn2.Cell(start_x, start_y).Value = " " + string.Empty;
                            start_y += 1;
                        }
                        else
                        {
                            objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].score3E;
                            start_y += stride_y;
                        }
                    }

                    start_x += stride_x;
                }

                start_x = 14;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    start_y = 7;

                    for (int j = 0; j < ed.column.Count; j++)
                    {
                        int index = i * ed.column.Count + j;

                        if (ed.column[j].dArea == "□")
                        {
                            objSheetIn2.Cell(start_x, start_y).Value = " " + string.Empty;
                            start_y += 1;
                        }
                        else
                        {
                            objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].scoreTE;
                            start_y += stride_y;
                        }
                    }

                    start_x += stride_x;
                }
            }
            else
            {
                start_x = 13;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    start_y = 7;

                    for (int j = 0; j < ed.column.Count; j++)
                    {
                        int index = i * ed.column.Count + j;

                        if (ed.column[j].dArea == "□")
                        {
                            objSheetIn2.Cell(start_x, start_y).Value = " " + string.Empty;
                            start_y += 1;
                        }
                        else
                        {
                            objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].scoreTE;
                            start_y += stride_y;
                        }
                    }

                    start_x += stride_x;
                }
            }

            // Both flags on: J values go at band offset +1 and V values at offset +2, per student
            // row. The pairs are score1J/score1V, score2J/score2V, then score3J/score3V and
            // scoreTJ/scoreTV, or only scoreTJ/scoreTV in the third row when the independent row
            // is hidden.
            if (_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment && _parent.ParameterViewpointSpreadsheet.DisplayKakuninPrint)
            {
                start_x = 11;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    start_y = 8;

                    for (int j = 0; j < ed.column.Count; j++)
                    {
                        int index = i * ed.column.Count + j;

                        if (ed.column[j].dArea == "□")
                        {
                            start_y += 1;
                        }
                        else
                        {
                            objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].score1J;
                            start_y += stride_y;
                        }
                    }

                    start_x += stride_x;
                }

                start_x = 11;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    start_y = 9;

                    for (int j = 0; j < ed.column.Count; j++)
                    {
                        int index = i * ed.column.Count + j;

                        if (ed.column[j].dArea == "□")
                        {
                            start_y += 1;
                        }
                        else
                        {
                            objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].score1V;
                            start_y += stride_y;
                        }
                    }

                    start_x += stride_x;
                }

                start_x = 12;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    start_y = 8;

                    for (int j = 0; j < ed.column.Count; j++)
                    {
                        int index = i * ed.column.Count + j;

                        if (ed.column[j].dArea == "□")
                        {
                            start_y += 1;
                        }
                        else
                        {
                            objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].score2J;
                            start_y += stride_y;
                        }
                    }

                    start_x += stride_x;
                }

                start_x = 12;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    start_y = 9;

                    for (int j = 0; j < ed.column.Count; j++)
                    {
                        int index = i * ed.column.Count + j;

                        if (ed.column[j].dArea == "□")
                        {
                            start_y += 1;
                        }
                        else
                        {
                            objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].score2V;
                            start_y += stride_y;
                        }
                    }

                    start_x += stride_x;
                }

                if(_parent.ParameterViewpointSpreadsheet.DisplayIndependent)
                {
                    start_x = 13;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 8;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = i * ed.column.Count + j;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].score3J;
                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }

                    start_x = 13;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 9;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = i * ed.column.Count + j;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].score3V;
                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }

                    start_x = 14;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 8;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = i * ed.column.Count + j;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].scoreTJ;
                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }

                    start_x = 14;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 9;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = i * ed.column.Count + j;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].scoreTV;
                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }
                }
                else
                {
                    start_x = 13;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 8;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = i * ed.column.Count + j;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].scoreTJ;
                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }

                    start_x = 13;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 9;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = i * ed.column.Count + j;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].scoreTV;
                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }
                }
            }

            // ABC judgment only: the J values go into the single extra column of each band.
            if(_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment && !_parent.ParameterViewpointSpreadsheet.DisplayKakuninPrint)
            {
                start_x = 11;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    start_y = 8;

                    for (int j = 0; j < ed.column.Count; j++)
                    {
                        int index = i * ed.column.Count + j;

                        if (ed.column[j].dArea == "□")
                        {
                            start_y += 1;
                        }
                        else
                        {
                            objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].score1J;
                            start_y += stride_y;
                        }
                    }

                    start_x += stride_x;
                }

                start_x = 12;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    start_y = 8;

                    for (int j = 0; j < ed.column.Count; j++)
                    {
                        int index = i * ed.column.Count + j;

                        if (ed.column[j].dArea == "□")
                        {
                            start_y += 1;
                        }
                        else
                        {
                            objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].score2J;
                            start_y += stride_y;
                        }
                    }

                    start_x += stride_x;
                }

                if(_parent.ParameterViewpointSpreadsheet.DisplayIndependent )
                {
                    start_x = 13;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 8;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = i * ed.column.Count + j;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].score3J;
                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }

                    start_x = 14;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 8;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = i * ed.column.Count + j;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].scoreTJ;
                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }
                }
                else
                {
                    start_x = 13;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 8;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = i * ed.column.Count + j;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].scoreTJ;
                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }
                }
            }

            // Check print only: the V values go into the single extra column, the one formatted
            // from template column 9.
            if(!_parent.ParameterViewpointSpreadsheet.DisplayABCJudgment && _parent.ParameterViewpointSpreadsheet.DisplayKakuninPrint)
            {
                start_x = 11;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    start_y = 8;

                    for (int j = 0; j < ed.column.Count; j++)
                    {
                        int index = i * ed.column.Count + j;

                        if (ed.column[j].dArea == "□")
                        {
                            start_y += 1;
                        }
                        else
                        {
                            objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].score1V;
                            start_y += stride_y;
                        }
                    }

                    start_x += stride_x;
                }

                start_x = 12;
                for (int i = 0; i < ed.row.Count; i++)
                {
                    start_y = 8;

                    for (int j = 0; j < ed.column.Count; j++)
                    {
                        int index = i * ed.column.Count + j;

                        if (ed.column[j].dArea == "□")
                        {
                            start_y += 1;
                        }
                        else
                        {
                            objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].score2V;
                            start_y += stride_y;
                        }
                    }

                    start_x += stride_x;
                }

                if(_parent.ParameterViewpointSpreadsheet.DisplayIndependent)
                {
                    start_x = 13;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 8;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = i * ed.column.Count + j;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].score3V;
                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }

                    start_x = 14;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 8;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = i * ed.column.Count + j;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].scoreTV;
                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }
                }
                else
                {
                    start_x = 13;
                    for (int i = 0; i < ed.row.Count; i++)
                    {
                        start_y = 8;

                        for (int j = 0; j < ed.column.Count; j++)
                        {
                            int index = i * ed.column.Count + j;

                            if (ed.column[j].dArea == "□")
                            {
                                start_y += 1;
                            }
                            else
                            {
                                objSheetIn2.Cell(start_x, start_y).Value = ed.matrix[index].scoreTV;
                                start_y += stride_y;
                            }
                        }

                        start_x += stride_x;
                    }
                }
            }

            // Saves to the temporary path chosen at the start; neither workbook file read at the
            // start is changed on disk.
            objBookIn2.SaveAs(ExcelTmpFileName);

            // ld.Stop() runs only when every step above finishes; an exception in any earlier step
            // skips it.
            ld.Stop();
        }
    }
}
