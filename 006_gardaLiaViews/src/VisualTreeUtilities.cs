using System.Windows;
using System.Windows.Media;

namespace gardaLia.Views
{
	public class VisualTreeUtilities
	{
		/// <summary>
		/// Iteratively searches a visual tree for the first child with a given name.
		/// </summary>
		/// <typeparam name="T">The type of framework element.</typeparam>
		/// <param name="parent">The parent element to search under.</param>
		/// <param name="name">The name of the child.</param>
		/// <returns>The element with the given name and type, or null if not found.</returns>
		public static T FindVisualChildByName<T>(DependencyObject parent, string name) where T : DependencyObject
		{
			// Depth-first, pre-order: a match at this level wins over deeper ones, but an earlier
			// sibling's subtree is searched before later siblings.
			var childCount = VisualTreeHelper.GetChildrenCount(parent);

			for (var i = 0; i < childCount; i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);

				if ((child.GetValue(FrameworkElement.NameProperty) as string) == name)
				{
					// A name match of the wrong type returns null here and ends the search instead
					// of looking further.
					return child as T;
				}

				var c = FindVisualChildByName<T>(child, name);

				if (c != null)
				{
					return c;
				}
			}

			return null;
		}
	}
}
