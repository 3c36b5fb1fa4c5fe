// Stand-in for Microsoft.Office.Interop.Excel (not served here): a worksheet. Copy adds the copy to
// the workbook's sheets; the stand-in keeps no cells and no charts.
using System.Collections.Generic;
using System.Reflection;

namespace Microsoft.Office.Interop.Excel
{
    public class Worksheet
    {
        readonly Sheets sheets;
        readonly List<ChartObject> charts = new List<ChartObject>();

        internal Worksheet(Sheets sheets)
        {
            this.sheets = sheets;
        }

        public string Name { get; set; }

        /// <summary>
        /// Puts a copy of this sheet directly after the sheet After.
        /// </summary>
        public void Copy(Worksheet After)
        {
            sheets.list.Insert(sheets.list.IndexOf(After) + 1, new Worksheet(sheets) { Name = Name });
        }

        /// <summary>
        /// Without an index (Type.Missing) the sheet's charts, which have a Count; with an index
        /// (starting at 1) that one ChartObject.
        /// </summary>
        public dynamic ChartObjects(object Index)
        {
            if (Index is Missing)
            {
                return charts;
            }
            return charts[(int)Index - 1];
        }

        public void Calculate()
        {
        }
    }
}
