// Stand-in for NetOffice.ExcelApi (package not served here): the Excel application and its open
// workbooks. No Excel runs; opening a workbook reads only which sheets the .xlsx file has.
using System;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace NetOffice.ExcelApi
{
    public class Application : IDisposable
    {
        public bool DisplayAlerts { get; set; }

        public Workbooks Workbooks { get; } = new Workbooks();

        public void Dispose()
        {
        }
    }

    public class Workbooks
    {
        /// <summary>
        /// Opens the workbook file: a workbook with one Worksheet per sheet of the file. A missing or
        /// unreadable file throws.
        /// </summary>
        public Workbook Open(string fileName, object updateLinks, object readOnly)
        {
            using (var zip = ZipFile.OpenRead(fileName))
            using (var stream = zip.GetEntry("xl/workbook.xml").Open())
            {
                int count = XDocument.Load(stream).Descendants().Count(e => e.Name.LocalName == "sheet");
                return new Workbook(count);
            }
        }
    }
}
