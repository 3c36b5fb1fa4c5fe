// Stand-in for LiveCharts.Wpf (package not served here): a series drawn as columns. It keeps its
// settings and draws nothing.
using System.Collections;
using System.Windows.Media;

namespace LiveCharts.Wpf
{
    public class ColumnSeries : ISeriesView
    {
        public string Title { get; set; }

        /// <summary>
        /// The values shown, e.g. a ChartValues&lt;double&gt;.
        /// </summary>
        public IList Values { get; set; }

        public bool DataLabels { get; set; }

        public Brush Stroke { get; set; }

        public double StrokeThickness { get; set; }
    }
}
