// Stand-in for LiveCharts (core assembly, package not served here): where a chart puts its legend.
namespace LiveCharts
{
    public enum LegendLocation
    {
        None,
        Right,
    }
}
