// Stand-in for LiveCharts (core assembly, package not served here): the values one series shows.
using System.Collections.ObjectModel;

namespace LiveCharts
{
    /// <summary>
    /// The values of one chart series, in order.
    /// </summary>
    public class ChartValues<T> : ObservableCollection<T>
    {
    }
}
