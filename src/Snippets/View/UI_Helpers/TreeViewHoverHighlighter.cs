using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Snippets.View.UI_Helpers
{
	/// <summary>
	/// Automatically sets <see cref="IsMouseDirectlyOverItemProperty"/> 
	/// when mouse moves over and leaves the item.
	/// </summary>
	internal static class TreeViewHoverHighlighter
	{
		#region Private fields and constructor

		private static TreeViewItem _currentItem = null;

		private static readonly DependencyPropertyKey IsMouseDirectlyOverItemKey = DependencyProperty.RegisterAttachedReadOnly("IsMouseDirectlyOverItem", typeof(bool), typeof(TreeViewHoverHighlighter),
			new FrameworkPropertyMetadata(null, new CoerceValueCallback(CalculateIsMouseDirectlyOverItem)));
		public static readonly DependencyProperty IsMouseDirectlyOverItemProperty = IsMouseDirectlyOverItemKey.DependencyProperty;

		static TreeViewHoverHighlighter()
		{
			// MouseEnter and MouseLeave share one handler because both recompute the hovered item
			// from the current mouse position.
			EventManager.RegisterClassHandler(typeof(TreeViewItem), UIElement.MouseEnterEvent, new MouseEventHandler(MouseMovingsHandler), true);
			EventManager.RegisterClassHandler(typeof(TreeViewItem), UIElement.MouseLeaveEvent, new MouseEventHandler(MouseMovingsHandler), true);
		}

		#endregion

		#region Dependency properies wrappers

		public static bool GetIsMouseDirectlyOverItem(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsMouseDirectlyOverItemProperty);
		}

		private static object CalculateIsMouseDirectlyOverItem(DependencyObject item, object value)
		{
			// this will be only executed for current hover item object.
			return item == _currentItem;
		}

		#endregion

		#region Events handlers

		/// <summary>
		/// Handler for MouseEnter/MouseLeave.
		/// </summary>
		private static void MouseMovingsHandler(object sender, MouseEventArgs args)
		{
			ReevaluateProperty();
		}

		/// <summary>
		/// Update "IsHovered" property.
		/// </summary>
		private static void ReevaluateProperty()
		{
			// Remove old hover highlight.
			if (_currentItem != null)
			{
				DependencyObject tvi = _currentItem;
				// The field is cleared first so the old item coerces to false when it is
				// invalidated.
				_currentItem = null;
				tvi.InvalidateProperty(IsMouseDirectlyOverItemProperty);
			}

			// Current mouse position.
			var mouseOver = Mouse.DirectlyOver;
			var tvi2 = SidebarHelper.GetNearestContainer(mouseOver);

			if (tvi2 == null)
			{
				return;
			}

			// Do not hover root library, highlights and labels elements.
			if ((tvi2.Header is ViewModels.LibraryElementVM) ||
				(tvi2.Header is ViewModels.HighlightsElementVM) ||
				(tvi2.Header is ViewModels.LabelsElementVM))
			{
				return;
			}

			_currentItem = tvi2;

			_currentItem.InvalidateProperty(IsMouseDirectlyOverItemProperty);
		}

		#endregion
	}
}
