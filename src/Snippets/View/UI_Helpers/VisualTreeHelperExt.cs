using System.Windows;
using System.Windows.Media;

#pragma warning disable 1591

namespace Snippets.View.UI_Helpers
{
	/// <summary>
	/// Provides visual tree helper methods for traversing the visual tree.
	/// </summary>
	internal class VisualTreeHelperExt
	{
		/// <summary>
		/// Finds a parent element of the specified type, which contains 
		/// the specified child element within its visual tree.
		/// </summary>
		/// <typeparam name="T">The type of the parent element to find.</typeparam>
		/// <param name="element">The child element.</param>
		/// <returns>
		/// The element of the specified type if found; otherwise null.
		/// </returns>
		public static T FindVisualParent<T>(UIElement element) where T : UIElement
		{
			// The element itself is tested first, so it is returned when it is already of type T.
			UIElement parent = element;
			while (parent != null)
			{
				var correctlyTyped = parent as T;
				if (correctlyTyped != null)
				{
					return correctlyTyped;
				}

				// The walk stops with null at the first parent that is not a UIElement, even if a
				// matching element sits higher up.
				parent = VisualTreeHelper.GetParent(parent) as UIElement;
			}

			return null;
		}
	}
}
