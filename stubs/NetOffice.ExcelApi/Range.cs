// Stand-in for NetOffice.ExcelApi (package not served here): a cell range and its format. It keeps
// the values set on it; Copy and Merge do nothing.
using System.Collections.Generic;
using NetOffice.ExcelApi.Enums;

namespace NetOffice.ExcelApi
{
    public class Range
    {
        /// <summary>
        /// One cell of this range, by row and column (1-based).
        /// </summary>
        public Range this[object rowIndex, object columnIndex] => new Range();

        public object HorizontalAlignment { get; set; }

        public object VerticalAlignment { get; set; }

        public Font Font { get; } = new Font();

        public Borders Borders { get; } = new Borders();

        public Interior Interior { get; } = new Interior();

        /// <summary>
        /// Copies the range to the clipboard; the stand-in copies nothing.
        /// </summary>
        public void Copy()
        {
        }

        /// <summary>
        /// Merges the cells of the range; the stand-in keeps no cells.
        /// </summary>
        public void Merge()
        {
        }
    }

    public class Font
    {
        public object Name { get; set; }

        public object Size { get; set; }

        public object Color { get; set; }
    }

    public class Interior
    {
        public object Color { get; set; }
    }

    /// <summary>
    /// The border lines of a range, one per edge.
    /// </summary>
    public class Borders
    {
        /// <summary>
        /// One border line. Nested so that it does not clash with System.Windows.Controls.Border
        /// in files that import both namespaces.
        /// </summary>
        public class Border
        {
            public object LineStyle { get; set; }
        }

        readonly Dictionary<XlBordersIndex, Border> edges = new Dictionary<XlBordersIndex, Border>();

        public Border this[XlBordersIndex index]
        {
            get
            {
                if (!edges.TryGetValue(index, out var border))
                {
                    border = edges[index] = new Border();
                }
                return border;
            }
        }
    }
}
