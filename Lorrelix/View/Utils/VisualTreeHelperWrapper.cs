/*
 * Searches the visual tree below an element depth first, visiting each child's subtree before its
 * next sibling. FindDescendant returns the first element of type T, and FindChild returns the
 * first of type T with a given Name; the starting element itself is never tested.
 */
using System.Windows;
using System.Windows.Media;

namespace Lorrelix.View.Utils
{
    public static class VisualTreeHelperWrapper
    {
        /// <summary>
        /// 指定した型の最初の子孫要素を取得する
        /// </summary>
        public static T FindDescendant<T>(this DependencyObject obj) where T : DependencyObject
        {
            if (obj == null)
            {
                return null;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                T result = (child as T) ?? FindDescendant<T>(child);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// 指定した型・名前の子要素を取得する
        /// </summary>
        public static T FindChild<T>(this DependencyObject obj, string childName) where T : DependencyObject
        {
            if (obj == null)
            {
                return null;
            }

            // foundChild gets a non-null value only where a Name matches, so a null or empty
            // childName always yields null.
            T foundChild = null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                // Children that are not T are searched into; a T child whose name differs is also
                // searched into, so a named T nested inside another T is found.
                if (!(child is T))
                {
                    // 型が違う場合は子孫を探す
                    foundChild = FindChild<T>(child, childName);
                    if (foundChild != null)
                    {
                        break;
                    }
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    FrameworkElement frameworkElement = child as FrameworkElement;
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        foundChild = (T)child;
                        break;
                    }

                    foundChild = FindChild<T>(child, childName);
                    if (foundChild != null)
                    {
                        break;
                    }
                }
            }
            return foundChild;
        }
    }
}
