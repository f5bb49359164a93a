using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace gardaLia.Views.ExtensionMethods
{
    /// <summary>
    /// These helpers walk the visual tree, so they find only elements that are present in it.
    /// </summary>
    public static class DependencyObjectEM
    {
        /// <summary>
        /// Seaches recursively for a child element of parent type T.
        /// Optionally, search for XAML object name, if TextBox, for example.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <param name="childName">Perhaps name="VideoPlayback".</param>
        /// <returns></returns>
        public static T FindChild<T>(this DependencyObject parent, string childName = null) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            T foundChild = null;
            var childCount = VisualTreeHelper.GetChildrenCount(parent);

            // The search is depth first: a non-matching child's whole subtree is searched before
            // its later siblings.
            for (var i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                // If the child is not of type requested:
                var childIsOfType = child as T;
                if (childIsOfType == null)
                {
                    // Recursively drill down the tree
                    foundChild = child.FindChild<T>(childName); 

                    // If the child is found, break so we do not overwrite the found child. 
                    if (foundChild != null)
                    {
                        break;
                    }

                    continue;
                }

                // If the child's name is set for search
                if (!string.IsNullOrEmpty(childName))
                {
                    // Elements of type T that fail the name test are skipped without searching
                    // inside them. A named match nested inside another T is therefore never found.
                    // When a name is given, non-FrameworkElement matches are skipped as well.
                    if (!(child is FrameworkElement frameworkElement))
                        continue;

                    // If the child's name is NOT the name requested,
                    if (frameworkElement.Name != childName)
                    {
                        continue;
                    }

                    foundChild = (T) child;
                    break;
                }

                // When no name is given, the first T in depth-first order is returned.
                foundChild = (T) child;
                break;
            }

            // Returns null when nothing matches or the parent has no visual children.
            return foundChild;
        }

        /// <summary>
        /// Search recursively for all children of parent.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static IEnumerable<T> FindChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            // A null parent yields an empty sequence. The tree is walked lazily, only as the
            // result is enumerated.
            if (parent == null)
            {
                yield break;
            }

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // Matches are yielded but not searched inside, so a T nested within another T is
                // never returned.
                if (!(child is T childType))
                {
                    foreach (var obj in FindChildren<T>(child))
                    {
                        yield return obj;
                    }
                }
                else
                {
                    yield return (T) child;
                }
            }
        }
    }
}
