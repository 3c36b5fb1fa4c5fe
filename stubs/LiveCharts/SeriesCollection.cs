// Stand-in for LiveCharts (core assembly, package not served here): the series a chart shows.
using System.Collections.ObjectModel;

namespace LiveCharts
{
    /// <summary>
    /// A series that a chart can show (LiveCharts.Wpf.ColumnSeries).
    /// </summary>
    public interface ISeriesView
    {
    }

    /// <summary>
    /// The series of one chart, in order.
    /// </summary>
    public class SeriesCollection : ObservableCollection<ISeriesView>
    {
    }
}
