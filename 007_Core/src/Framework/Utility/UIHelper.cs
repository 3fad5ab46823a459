/*
 * Static helpers for walking WPF element trees: a depth-first search down the visual tree for a
 * descendant of a given type and optional name, and two upward walks that mix visual and logical
 * parents.
 */
using System.Windows;
using System.Windows.Media;

namespace Core.Framework.Utility
{
    public static class UIHelper
    {
        /// <summary>
        /// Pre-order depth-first search; a null parent returns null, and an empty or null childName
        /// returns the first T found.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null)
                return null;

            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                T childType = child as T;

                // Only children that are not T are searched into, so a T with the wrong name is
                // skipped along with its whole subtree, e.g. a Grid named Other hides any Grid
                // inside it when looking for Grid Main.
                if (childType == null)
                {
                    foundChild = FindChild<T>(child, childName);
                    if (foundChild != null)
                        break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    var frameworkElement = child as FrameworkElement;
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {
                    foundChild = (T)child;
                    break;
                }
            }

            return foundChild;
        }

        public static DependencyObject FindVisualTreeRoot(DependencyObject initial)
        {
            DependencyObject current = initial;
            DependencyObject result = initial;

            while (current != null)
            {
                result = current;

                // Visual and Visual3D nodes step up the visual tree, anything else, such as a Run,
                // up the logical tree; the last non-null node is returned, or null if initial is
                // null.
                if (current is Visual || current is System.Windows.Media.Media3D.Visual3D)
                {
                    current = VisualTreeHelper.GetParent(current);
                }
                else
                {
                    current = LogicalTreeHelper.GetParent(current);
                }
            }

            return result;
        }
        public static T FindVisualTreeParentOfType<T>(DependencyObject initial) where T : DependencyObject
        {
            DependencyObject current = initial;
            DependencyObject result = initial;

            while (current != null)
            {
                result = current;

                if (current is Visual || current is System.Windows.Media.Media3D.Visual3D)
                {
                    current = VisualTreeHelper.GetParent(current);
                    // Only ancestors reached by a visual step are tested: initial itself and any
                    // parent obtained through LogicalTreeHelper are never returned, and reaching
                    // the top gives null.
                    if (current is T) return current as T;
                }
                else
                {
                    current = LogicalTreeHelper.GetParent(current);
                }
            }

            return null;
        }

    }
}
