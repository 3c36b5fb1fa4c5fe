/*
 * Keeps the scroll offsets of several grids in step, so that scrolling one moves the others to the
 * same offset on each axis enabled in the direction flags. The constructor finds the first
 * ScrollViewer inside each element, tags it with the element's index in the list, and subscribes
 * to its ScrollChanged event. The handler then uses those tags to skip the viewer that raised the
 * event.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

/// <summary>
/// 一覧の横スクロールを同期を取る改造
/// https://stackoverflow.com/questions/1829387/two-listboxes-one-scrollbar
/// </summary>
namespace Lorrelix.ScrollControl
{
    public class DataGridScrollSynchronizer
    {
        private List<ScrollViewer> ScrollViewerList;
        private SynchronizeDirection Direction { get; set; }

        public DataGridScrollSynchronizer(List<object> dataGridList, SynchronizeDirection direction = SynchronizeDirection.Both)
        {
            ScrollViewerList = new List<ScrollViewer>();
            int count = dataGridList.Count;
            // With fewer than two elements, nothing is subscribed, the list stays empty and
            // Direction keeps its default.
            if (count < 2)
            {
                return;
            }
            for (int i = 0; i < count; i++)
            {
                ScrollViewer sv = null ;
                FrameworkElement f = null;
                // Only objects whose exact type is Grid take this branch; every other entry is
                // cast to DataGrid, which throws for any other type.
                if (dataGridList[i].GetType() == typeof(Grid))
                {
                    f = (FrameworkElement)dataGridList[i];
                    sv = this.GetScrollViewer(f);
                }
                else 
                {
                    f = (DataGrid)dataGridList[i];
                    sv = this.GetScrollViewer(f);
                }
                // GetScrollViewer returns null when no ScrollViewer exists in the tree yet, so the
                // elements' visual trees must already be built when this constructor runs.
                sv.ScrollChanged += ScrollChanged;
                // The handler compares these boxed values by reference, which is true only for
                // viewers other than the sender.
                sv.Tag = i;
                ScrollViewerList.Add(sv);
            }
            this.Direction = direction;
        }
        private ScrollViewer GetScrollViewer(FrameworkElement element)
        {
            // Depth-first search in child order that returns the first ScrollViewer found, or null
            // if there is none.
            int childrenCount = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i) as FrameworkElement;
                if (child != null)
                {
                    if (child is ScrollViewer)
                    {
                        return child as ScrollViewer;
                    }
                    child = GetScrollViewer(child);
                    if (child != null)
                    {
                        return child as ScrollViewer;
                    }
                }
            }
            return null;
        }
        private void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer sv = sender as ScrollViewer;
            // Each axis is checked against its own flag, so one event can move the other viewers
            // on both axes.
            if (Direction.HasFlag(SynchronizeDirection.Horizontal))
            {
                double so = sv.HorizontalOffset;
                foreach (ScrollViewer s in ScrollViewerList)
                {
                    if (s.Tag != sv.Tag)
                    {
                        s.ScrollToHorizontalOffset(so);
                    }
                }
            }
            if (Direction.HasFlag(SynchronizeDirection.Vertical))
            {
                double so = sv.VerticalOffset;
                foreach (ScrollViewer s in ScrollViewerList)
                {
                    if (s.Tag != sv.Tag)
                    {
                        s.ScrollToVerticalOffset(so);
                    }
                }
            }
        }
    }
}
