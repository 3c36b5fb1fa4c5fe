/*
 * Plain data holders for a personal score report, plus a Viewbox that reshapes its child before
 * scaling it. PersonalReportModel gathers header fields, three PrintScore categories with
 * LiveCharts series, totals and two lists of SubQuestionData rows, with Visibility flags that show
 * or hide sections. Its text fields start as "-" until they are set. ViewboxEx changes its child's
 * width until the child's aspect ratio matches the available space, so scaling fills that space.
 */
using LiveCharts;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Lorrelix.View.MainT.PersonalReport
{
    public class SubQuestionData
    {
        /// <summary>
        /// Numeric average kept beside the formatted Average text.
        /// </summary>
        public double AveRaw { get; set; }
        public string LargeNo { get; set; } = "-";
        public string MiddleNo { get; set; } = "-";
        public string SmallNo { get; set; } = "-";
        public string SmallContent { get; set; } = "-";
        public string Judge { get; set; } = "-";
        public string Average { get; set; } = "-";
        public string SameQuestion { get; set; } = "-";
        public string ViewPoint { get; set; } = "-";
    }

    public class PrintScore
    {
        public string LargeNo { get; set; }
        public string Content { get; set; }
        public string Score { get; set; }
        public string Judge { get; set; }
        public string ScoreRate { get; set; }
        public string ScoreAverage { get; set; }
        public string Advice { get; set; }
        public ChartValues<double> chartScoreRate { get; set; }
        public ChartValues<double> chartScoreAverageRate { get; set; }
        public ChartValues<double> chartScoreAvePref { get; set; }
        public ChartValues<double> chartScoreAveNational { get; set; }
        public string ScoreRaw { get; set; }
        public string MaxRaw { get; set; }
        public double ScoreRateRaw { get; set; }
        public double ScoreAveRaw { get; set; }
    }

    public class PersonalReportModel
    {
        public string SubjectName { get; set; } = "-";
        public string UnitNumber { get; set; } = "-";
        public string UnitName { get; set; } = "-";
        public string Grade { get; set; } = "-";
        public string Class { get; set; } = "-";
        public string No { get; set; } = "-";
        public string Name { get; set; } = "-";
        public Visibility IsClassVisible { get; set; } = Visibility.Collapsed;

        /// <summary>
        /// These three have no default, so any category left unset stays null.
        /// </summary>
        public PrintScore Knowlage { get; set; }
        public PrintScore Thinking { get; set; }
        public PrintScore Subjective { get; set; }
        public string TotalScore { get; set; } = "-";
        public string TotalScoreRaw { get; set; } = "-";
        public string TotalMaxRaw { get; set; } = "-";
        public string TotalJudge { get; set; } = "-";
        public List<SubQuestionData> SubQuestionList { get; set; } = new List<SubQuestionData>();

        public Visibility IsConfirmVisible { get; set; } = Visibility.Collapsed;
        /// <summary>
        /// Hidden, unlike Collapsed, still keeps the memo's layout space.
        /// </summary>
        public Visibility IsMemoVisible { get; set; } = Visibility.Hidden;
        public List<SubQuestionData> ConfirmList { get; set; } = new List<SubQuestionData>();
        public string ConfirmSectionScoreTotal { get; set; } = "-";
        public string ConfirmKnowledge { get; set; } = "-";
        public string ConfirmThinking { get; set; } = "-";
    }

    public class ViewboxEx : Viewbox
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            var child = Child as FrameworkElement;
            if (child == null)
            {
                return base.MeasureOverride(availableSize);
            }

            // Resets any width or height set by a previous pass to auto, so each measure starts
            // from the child's natural size.
            child.Width = double.NaN;
            child.Height = double.NaN;
            switch (StretchDirection)
            {
                case StretchDirection.Both:
                    child.ClearValue(FrameworkElement.MinWidthProperty);
                    child.ClearValue(FrameworkElement.MaxWidthProperty);
                    break;
                // DownOnly keeps the child at least as wide as the available width, and UpOnly
                // keeps it at most that wide.
                case StretchDirection.DownOnly:
                    child.MinWidth = availableSize.Width;
                    child.ClearValue(FrameworkElement.MaxWidthProperty);
                    break;
                case StretchDirection.UpOnly:
                    child.ClearValue(FrameworkElement.MinWidthProperty);
                    child.MaxWidth = availableSize.Width;
                    break;
            }

            var measuredSize = base.MeasureOverride(availableSize);
            // Fitting is skipped when a measured side is zero, which also avoids dividing by zero
            // in the ratios.
            if (measuredSize.Width != 0 && measuredSize.Height != 0)
            {
                // The natural size from before reshaping is the base for every correction step
                // below.
                var desiredSize = Child.DesiredSize;
                double availableSizeRatio = availableSize.Width / availableSize.Height;
                double childSizeRatio = child.DesiredSize.Width / child.DesiredSize.Height;
                if (childSizeRatio != availableSizeRatio)
                {
                    double step = 1;
                    // The first guess takes the width from the current height, with height on auto
                    // so the content can reflow. For example, 800x400 available (ratio 2) with a
                    // 300x200 child gives width 400.
                    child.Width = child.DesiredSize.Height * availableSizeRatio;
                    child.Height = double.NaN;
                    measuredSize = base.MeasureOverride(availableSize);
                    // Each pass moves the width by natural width / step, and step doubles every
                    // time. For a natural width of 300 the moves are 300, then 150, then 75,
                    // narrowing in on the target ratio. The loop stops at 100 passes or on an
                    // exact match.
                    for (int i = 0; i < 100; i++)
                    {
                        childSizeRatio = child.DesiredSize.Width / child.DesiredSize.Height;
                        if (childSizeRatio < availableSizeRatio)
                        {
                            child.Width = child.DesiredSize.Width + desiredSize.Width / step;
                        }
                        else if (childSizeRatio > availableSizeRatio)
                        {
                            // Clamped so a large correction never makes the width negative.
                            child.Width = Math.Max(0, child.DesiredSize.Width - desiredSize.Width / step);
                        }
                        else if (childSizeRatio == availableSizeRatio)
                        {
                            break;
                        }
                        measuredSize = base.MeasureOverride(availableSize);
                        step *= 2;
                    }
                }
            }
            // Returns the size from the last base measure, so it matches the child's final width.
            return measuredSize;
        }
    }

}
