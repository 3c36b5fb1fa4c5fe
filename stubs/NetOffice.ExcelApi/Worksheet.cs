// Stand-in for NetOffice.ExcelApi (package not served here): a worksheet and its cell ranges.
namespace NetOffice.ExcelApi
{
    public class _Worksheet
    {
        /// <summary>
        /// All cells; Cells[row, column] (1-based) is one cell.
        /// </summary>
        public Range Cells { get; } = new Range();

        /// <summary>
        /// The range a name like "A1" or "G11:H14", or a cell Range, stands for.
        /// </summary>
        public Range Range(object cell1)
        {
            return new Range();
        }

        /// <summary>
        /// The block from cell1 to cell2, each a name like "A1" or a cell Range.
        /// </summary>
        public Range Range(object cell1, object cell2)
        {
            return new Range();
        }
    }

    public class Worksheet : _Worksheet
    {
    }
}
