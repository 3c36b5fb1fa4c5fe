// Stand-in for Microsoft.Office.Interop.Excel (not served here): the Excel application and its open
// workbooks. No Excel runs; opening a workbook reads only the sheet names of the .xlsx file.
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public bool Visible { get; set; }

        public Workbooks Workbooks { get; } = new Workbooks();

        public void Calculate()
        {
        }

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        /// <summary>
        /// Opens the workbook file: a workbook with one Worksheet per sheet of the file, by name.
        /// A missing or unreadable file throws.
        /// </summary>
        public Workbook Open(string Filename)
        {
            var workbook = new Workbook();
            using (var zip = ZipFile.OpenRead(Filename))
            using (var stream = zip.GetEntry("xl/workbook.xml").Open())
            {
                foreach (var sheet in XDocument.Load(stream).Descendants().Where(e => e.Name.LocalName == "sheet"))
                {
                    workbook.Worksheets.Add(new Worksheet(workbook.Worksheets) { Name = (string)sheet.Attribute("name") });
                }
            }
            return workbook;
        }
    }
}
