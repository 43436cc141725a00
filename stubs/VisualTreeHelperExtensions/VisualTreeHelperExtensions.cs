// Stand-in for Windows.UI.Xaml.Media.VisualTreeHelperExtensions, over WPF's VisualTreeHelper and
// LogicalTreeHelper. Written from NorvoZa's callers; not the real library's code.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Windows.UI.Xaml.Media
{
    public static class VisualTreeHelperExtensions
    {
        /// <summary>
        /// The nearest ancestor of type T named name (any name when name is null or empty), going
        /// up the visual tree, or the logical tree where there is no visual parent; null if none.
        /// </summary>
        public static T GetParentByType<T>(this DependencyObject element, string name) where T : FrameworkElement
        {
            var current = element == null ? null : ParentOf(element);
            while (current != null)
            {
                if (current is T match && IsNamed(match, name))
                    return match;
                current = ParentOf(current);
            }
            return null;
        }

        /// <summary>
        /// The first element of type T named name (any name when name is null or empty) below
        /// element, searched breadth first in the logical tree and then in the visual tree; with
        /// searchDescendants false, only the direct children are looked at. Null if none.
        /// </summary>
        public static T GetFirstLogicalChildByType<T>(this DependencyObject element, bool searchDescendants, string name) where T : FrameworkElement
        {
            if (element == null)
                return null;
            return FindBelow<T>(element, searchDescendants, name, LogicalChildrenOf)
                ?? FindBelow<T>(element, searchDescendants, name, VisualChildrenOf);
        }

        private static T FindBelow<T>(DependencyObject root, bool searchDescendants, string name,
            System.Func<DependencyObject, IEnumerable<DependencyObject>> childrenOf) where T : FrameworkElement
        {
            var queue = new Queue<DependencyObject>(childrenOf(root));
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                if (current is T match && IsNamed(match, name))
                    return match;
                if (searchDescendants)
                {
                    foreach (var child in childrenOf(current))
                        queue.Enqueue(child);
                }
            }
            return null;
        }

        private static bool IsNamed(FrameworkElement element, string name)
        {
            return string.IsNullOrEmpty(name) || element.Name == name;
        }

        private static DependencyObject ParentOf(DependencyObject element)
        {
            var parent = element is Visual || element is System.Windows.Media.Media3D.Visual3D
                ? VisualTreeHelper.GetParent(element)
                : null;
            return parent ?? LogicalTreeHelper.GetParent(element);
        }

        private static IEnumerable<DependencyObject> LogicalChildrenOf(DependencyObject element)
        {
            return LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>();
        }

        private static IEnumerable<DependencyObject> VisualChildrenOf(DependencyObject element)
        {
            if (!(element is Visual) && !(element is System.Windows.Media.Media3D.Visual3D))
                yield break;
            var count = VisualTreeHelper.GetChildrenCount(element);
            for (var i = 0; i < count; i++)
                yield return VisualTreeHelper.GetChild(element, i);
        }
    }
}
