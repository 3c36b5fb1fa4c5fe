// Stand-in for NetOffice.ExcelApi (package not served here): an open workbook and its sheets.
using System;
using System.Collections.Generic;

namespace NetOffice.ExcelApi
{
    public class Workbook : IDisposable
    {
        internal Workbook(int sheetCount)
        {
            for (int i = 0; i < sheetCount; i++)
            {
                Worksheets.Add(new Worksheet());
            }
        }

        public Sheets Worksheets { get; } = new Sheets();

        /// <summary>
        /// Closes the workbook; the stand-in has nothing to save.
        /// </summary>
        public void Close(object saveChanges)
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The sheets of a workbook. As in Excel, the index starts at 1.
    /// </summary>
    public class Sheets
    {
        readonly List<Worksheet> list = new List<Worksheet>();

        public object this[int index] => list[index - 1];

        internal void Add(Worksheet sheet)
        {
            list.Add(sheet);
        }
    }
}
