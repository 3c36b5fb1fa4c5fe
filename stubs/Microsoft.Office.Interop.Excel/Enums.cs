// Stand-in for Microsoft.Office.Interop.Excel (not served here): the Excel constants PersonalReportExcel sets.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlChartType
    {
        xlBarClustered,
    }

    public enum XlChartLocation
    {
        xlLocationAsObject,
    }
}
