// Stand-in for Microsoft.Office.Interop.Excel (not served here): an open workbook and its sheets.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public class Workbook
    {
        public Sheets Worksheets { get; } = new Sheets();

        /// <summary>
        /// Closes the workbook; the stand-in writes nothing back to the file.
        /// </summary>
        public void Close(object SaveChanges)
        {
        }
    }

    /// <summary>
    /// The sheets of a workbook, found by name or by position (starting at 1, as in Excel).
    /// </summary>
    public class Sheets
    {
        internal readonly List<Worksheet> list = new List<Worksheet>();

        public int Count => list.Count;

        public object this[object Index] =>
            Index is string name ? list.First(s => s.Name == name) : list[(int)Index - 1];

        internal void Add(Worksheet sheet)
        {
            list.Add(sheet);
        }
    }
}
