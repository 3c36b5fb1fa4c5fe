/*
 * Finds the nearest ancestor of type T or a subclass, starting from the element's parent and never
 * testing the element itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Lorrelix.View.Utils
{
    static class Extentions
    {
        public static T GetParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            Type type = typeof(T);
            if (element == null)
            {
                return null;
            }

            var parentOfObject = VisualTreeHelper.GetParent(element);
            // With no visual parent, the logical Parent is tried instead; this step casts element
            // to FrameworkElement.
            if (parentOfObject == null && ((FrameworkElement)element).Parent != null)
            {
                parentOfObject = ((FrameworkElement)element).Parent;
            }
            if (parentOfObject == null)
            {
                return null;
            }
            // The test uses the runtime type, so an ancestor deriving from T matches as well as T
            // itself; otherwise the search climbs one more level.
            if (parentOfObject.GetType() == type || parentOfObject.GetType().IsSubclassOf(type))
            {
                return parentOfObject as T;
            }
            else
            {
                return GetParentOfType<T>(parentOfObject);
            }
        }
    }
}
