using System.Windows;
using System.Windows.Controls;
using Snippets.ViewModels.Commands;

namespace Snippets.View.UI_Helpers
{
	/// <summary>
	/// Handles adding and turning off drop hints on sidebar elements.
	/// This class is currently used only by sidebar. 
	/// </summary>
	internal static class TreeViewDropHighlighter
	{
		#region Private fields and constructor

		/// <summary>
		/// Set once from outside; OnGiveFeedback reads it without a null check, so it must be set
		/// before any drag reaches a sidebar item.
		/// </summary>
		private static ViewModels.DragAndDropBehavior _dragDropBehavior;
		private static TreeViewItem _currentPossibleDropTarget;
		private static SidebarItemDroppingTypeEnum _droppingType;
		private static bool _isDraggingActive;

		/// <summary>
		/// The coerce callback ignores the stored value and returns the shared static field, so
		/// invalidating an item is what pushes the current state into it.
		/// </summary>
		private static readonly DependencyPropertyKey DroppingTypeKey = DependencyProperty.RegisterAttachedReadOnly("DroppingType", typeof(SidebarItemDroppingTypeEnum), typeof(TreeViewDropHighlighter),
			new FrameworkPropertyMetadata(null, new CoerceValueCallback(CalculateDroppingType)));
		public static readonly DependencyProperty DroppingTypeProperty = DroppingTypeKey.DependencyProperty;

		private static readonly DependencyPropertyKey IsDraggingActiveKey = DependencyProperty.RegisterAttachedReadOnly("IsDraggingActive", typeof(bool), typeof(TreeViewDropHighlighter),
			new FrameworkPropertyMetadata(null, new CoerceValueCallback(CalculateIsDraggingActive)));
		public static readonly DependencyProperty IsDraggingActiveProperty = IsDraggingActiveKey.DependencyProperty;

		static TreeViewDropHighlighter()
		{
			// Class handlers with handledEventsToo set to true still run when a control has
			// already marked the event handled, so feedback is seen for drags started from the
			// tree and from grids and lists.
			EventManager.RegisterClassHandler(typeof(TreeView), UIElement.GiveFeedbackEvent, new GiveFeedbackEventHandler(OnGiveFeedback), true);
			EventManager.RegisterClassHandler(typeof(DataGrid), UIElement.GiveFeedbackEvent, new GiveFeedbackEventHandler(OnGiveFeedback), true);
			EventManager.RegisterClassHandler(typeof(ListView), UIElement.GiveFeedbackEvent, new GiveFeedbackEventHandler(OnGiveFeedback), true);

			EventManager.RegisterClassHandler(typeof(TreeViewItem), UIElement.DragEnterEvent, new DragEventHandler(OnDragEnter), true);
			EventManager.RegisterClassHandler(typeof(TreeViewItem), UIElement.DragLeaveEvent, new DragEventHandler(OnDragLeave), true);
			// Drop is routed to the same handler as DragLeave, so a finished drop clears the
			// highlight the same way a leave does.
			EventManager.RegisterClassHandler(typeof(TreeViewItem), UIElement.DropEvent, new DragEventHandler(OnDragLeave), true);
		}

		#endregion

		#region Dependency properies wrappers

		public static SidebarItemDroppingTypeEnum GetDroppingType(DependencyObject obj)
		{
			return (SidebarItemDroppingTypeEnum)obj.GetValue(DroppingTypeProperty);
		}

		/// <summary>
		/// Every item reading this property gets the shared value, so only the item that gets
		/// invalidated picks up a change.
		/// </summary>
		private static object CalculateDroppingType(DependencyObject item, object value)
		{
			// this will be only executed for current possible drop target object.
			return _droppingType;
		}

		public static bool GetIsDraggingActive(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsDraggingActiveProperty);
		}

		private static object CalculateIsDraggingActive(DependencyObject item, object value)
		{
			// this will be only executed for current possible drop target object.
			return _isDraggingActive;
		}

		#endregion

		#region Events handlers

		public static void SetDragDropBehavior(ViewModels.DragAndDropBehavior behavior)
		{
			_dragDropBehavior = behavior;
		}

		/// <summary>
		/// Drag entered.
		/// </summary>
		private static void OnDragEnter(object sender, DragEventArgs e)
		{
			TreeViewItem tvi = SidebarHelper.GetNearestContainer(e.OriginalSource);

			if (tvi != sender)
			{
				// ignore events which orginate from children but are handled by parent because Handled=true; 
				// variable "sender" contains handler which handled passed event.
				return;
			}

			// Only one item is tracked at a time; a new enter first clears the previous target, as
			// its leave would.
			if (_currentPossibleDropTarget != null && _currentPossibleDropTarget != tvi)
				OnDragLeave(_currentPossibleDropTarget, e);
			_currentPossibleDropTarget = tvi;

			_isDraggingActive = true;
			_currentPossibleDropTarget.InvalidateProperty(IsDraggingActiveProperty);
		}

		/// <summary>
		/// Drag hovered.
		/// </summary>
		private static void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			if (_currentPossibleDropTarget == null)
			{
				// drag and drop is not handled by sidebar.
				return;
			}
			SidebarItemDroppingTypeEnum droppingType = SidebarItemDroppingTypeEnum.None;
			if (_dragDropBehavior.SnippetsAreDragging)
			{
				// While snippets are dragged, the hint is shown only when the drag effect allows a
				// drop.
				droppingType = (e.Effects == DragDropEffects.None ? SidebarItemDroppingTypeEnum.None : SidebarItemDroppingTypeEnum.PutInto);
			}
			else if (_dragDropBehavior.SidebarItemIsDragging)
			{
				droppingType = _dragDropBehavior.CurrentDroppingType;
			}

			// Invalidating only on a change avoids re-coercing the property on every feedback
			// event during a drag.
			if (droppingType != _droppingType)
			{
				_droppingType = droppingType;
				_currentPossibleDropTarget.InvalidateProperty(DroppingTypeProperty);
			}
		}

		/// <summary>
		/// Drag left.
		/// </summary>
		private static void OnDragLeave(object sender, DragEventArgs e)
		{
			// A leave from any item other than the tracked target is ignored, so a stale leave
			// cannot clear a newer target.
			if (sender != _currentPossibleDropTarget)
			{
				// ignore events which orginate from children but are handled by parent because Handled=true; 
				// variable "sender" contains handler which handled passed event.
				return;
			}
			_droppingType = SidebarItemDroppingTypeEnum.None;
			_isDraggingActive = false;
			if (_currentPossibleDropTarget != null)
			{
				TreeViewItem tvi = _currentPossibleDropTarget;
				// The field is cleared before invalidating so that anything reading state during
				// coercion already sees no active target.
				_currentPossibleDropTarget = null;
				tvi.InvalidateProperty(DroppingTypeProperty);
				tvi.InvalidateProperty(IsDraggingActiveProperty);
			}
		}

		#endregion
	}
}
