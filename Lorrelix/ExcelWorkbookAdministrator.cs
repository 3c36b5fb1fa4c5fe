/*
 * Copies a cell range from a workbook to the clipboard by driving Excel through NetOffice, keeping
 * one Excel application and at most one open workbook in static fields. Each SendClipBoard
 * overload calls OpenSheet, which starts Excel on first use with alerts off, closes and deletes
 * the previously opened file, then opens the new one read-only. The overloads return 0 after
 * copying, or -1 if opening the file or fetching the sheet threw. Every file passed in is deleted
 * later, when the next file is opened or when Close runs from the finalizer, so the files given
 * are treated as disposable.
 */
using System;
using NetOffice.ExcelApi;
using System.Windows;
using System.IO;
using System.Runtime.CompilerServices;

namespace Lorrelix
{
    class ExcelWorkbookAdministrator
    {
        static NetOffice.ExcelApi.Application app;
        static Workbook wb;
        /// <summary>
        /// Path of the workbook currently held in wb; this is the file deleted when that workbook
        /// is closed.
        /// </summary>
        static string file_name;

        /// <summary>
        /// The only instance, created by Init; its finalizer is the only caller of Close.
        /// </summary>
        static ExcelWorkbookAdministrator obj;

        //------------------------------------------------------------
        // デストラクタ
        //------------------------------------------------------------
        ~ExcelWorkbookAdministrator()
        {
            Close();
        }

        //------------------------------------------------------------
        // クラスの初期化処理
        //------------------------------------------------------------
        static void Init()
        {
            if (obj == null)
            {
                obj = new ExcelWorkbookAdministrator();
            }
            if (app == null)
            {
                app = new NetOffice.ExcelApi.Application();
                // Alerts are turned off so that closing without saving and other prompts do not
                // leave the automation waiting for a reply.
                app.DisplayAlerts = false;
            }
        }


        static Worksheet OpenSheet(string filename, int sheet_index)
        {
            Init();
            if (wb != null)     // 前回テンプレファイルを開けていた場合
            {
                wb.Close(false);
                wb.Dispose();
                wb = null;
                try
                {
                    // Failures deleting the old file are swallowed, so a locked or missing file
                    // does not stop the new one from opening.
                    File.Delete(file_name);
                }
                catch
                {
                }
            }
            try
            {
                file_name = filename;
                // The third argument opens the file read-only. Excel sheet indexes start at 1; an
                // out-of-range index throws, is caught, and gives null, but the workbook stays
                // open in wb until the next open or Close.
                wb = app.Workbooks.Open(filename, true, true);
                return (Worksheet)wb.Worksheets[sheet_index];
            }
            catch (Exception)
            {
                return null;
            }
        }

        //------------------------------------------------------------
        // クリップボードを送る
        //------------------------------------------------------------
        public static int SendClipBoard(string filename, int sheet_index, object start, object end)
        {
            Worksheet sheet = OpenSheet(filename, sheet_index);
            if (sheet != null)
            {
                // start and end go to Range unchanged, so they can be anything Excel accepts as
                // range corners, such as address strings.
                sheet.Range(start, end).Copy();
                return 0;
            }
            else
            {
                return -1;
            }
        }

        //------------------------------------------------------------
        // クリップボードを送る
        //------------------------------------------------------------
        public static int SendClipBoard(string filename, int sheet_index, object cells)
        {
            Worksheet sheet = OpenSheet(filename, sheet_index);
            if (sheet != null)
            {
                sheet.Range(cells).Copy();
                return 0;
            }
            else
            {
                return -1;
            }
        }

        //------------------------------------------------------------
        // クリップボードを送る
        //------------------------------------------------------------
        public static int SendClipBoard(string filename, int sheet_index, int start_rows, int start_cols, int end_rows, int end_cols)
        {
            Worksheet sheet = OpenSheet(filename, sheet_index);
            if (sheet != null)
            {
                // Row and column numbers are 1-based Excel cell positions, and the two cells are
                // opposite corners of the copied block.
                sheet.Range(sheet.Cells[start_rows, start_cols], sheet.Cells[end_rows, end_cols]).Copy();
                return 0;
            }
            else
            {
                return -1;
            }
        }


        //------------------------------------------------------------
        // ファイルを閉じる
        //------------------------------------------------------------
        static void Close()
        {
            // Closes without saving, then deletes the file, ignoring any failure to delete it.
            if (wb != null)
            {
                wb.Close(false);
                wb.Dispose();
                try
                {
                    File.Delete(file_name);
                }
                catch
                {
                }
            }
            if (app != null)
            {
                app.Dispose();
            }
        }

        //------------------------------------------------------------
        // 「クリップボードにコピーしました」メッセージを表示する
        //------------------------------------------------------------
        public static void ShowComplete()
        {
            MessageBox.Show("クリップボードにコピーしました。\nエクセルを起動して，Ctrl＋Vで貼り付けてください。");
        }
    }
}
