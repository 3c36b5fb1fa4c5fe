// Stand-in for LiveCharts.Wpf (package not served here): one chart axis. It keeps its settings and
// draws nothing.
using System;
using System.Collections.Generic;
using System.Windows;

namespace LiveCharts.Wpf
{
    public class Axis : FrameworkElement
    {
        public static readonly DependencyProperty LabelsProperty =
            DependencyProperty.Register(nameof(Labels), typeof(IList<string>), typeof(Axis));

        public static readonly DependencyProperty LabelFormatterProperty =
            DependencyProperty.Register(nameof(LabelFormatter), typeof(Func<double, string>), typeof(Axis));

        /// <summary>
        /// The label of each step along the axis. A dependency property so that XAML can bind it.
        /// </summary>
        public IList<string> Labels
        {
            get { return (IList<string>)GetValue(LabelsProperty); }
            set { SetValue(LabelsProperty, value); }
        }

        /// <summary>
        /// Turns an axis value into its label. A dependency property so that XAML can bind it.
        /// </summary>
        public Func<double, string> LabelFormatter
        {
            get { return (Func<double, string>)GetValue(LabelFormatterProperty); }
            set { SetValue(LabelFormatterProperty, value); }
        }

        public string Title { get; set; }

        public double MinValue { get; set; }
    }
}
