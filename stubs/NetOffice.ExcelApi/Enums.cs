// Stand-in for NetOffice.ExcelApi.Enums (package not served here): the Excel constants the screens set.
namespace NetOffice.ExcelApi.Enums
{
    public enum XlHAlign
    {
        xlHAlignCenter,
        xlHAlignLeft,
        xlHAlignRight,
    }

    public enum XlVAlign
    {
        xlVAlignCenter,
    }

    public enum XlBordersIndex
    {
        xlEdgeLeft,
        xlEdgeRight,
        xlEdgeTop,
        xlEdgeBottom,
    }
}
