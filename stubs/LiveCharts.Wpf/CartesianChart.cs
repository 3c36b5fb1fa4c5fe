// Stand-in for LiveCharts.Wpf (package not served here): the chart control. It keeps its series,
// axes and legend place and draws nothing.
using System.Collections.Generic;
using System.Windows;

namespace LiveCharts.Wpf
{
    public class CartesianChart : FrameworkElement
    {
        public static readonly DependencyProperty SeriesProperty =
            DependencyProperty.Register(nameof(Series), typeof(SeriesCollection), typeof(CartesianChart));

        /// <summary>
        /// The series shown. A dependency property so that XAML can bind it.
        /// </summary>
        public SeriesCollection Series
        {
            get { return (SeriesCollection)GetValue(SeriesProperty); }
            set { SetValue(SeriesProperty, value); }
        }

        /// <summary>
        /// The X axes; XAML adds the axes written inside CartesianChart.AxisX.
        /// </summary>
        public List<Axis> AxisX { get; set; } = new List<Axis>();

        /// <summary>
        /// The Y axes; XAML adds the axes written inside CartesianChart.AxisY.
        /// </summary>
        public List<Axis> AxisY { get; set; } = new List<Axis>();

        public LegendLocation LegendLocation { get; set; }
    }
}
