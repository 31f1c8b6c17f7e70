/*
 * Lets a binding scroll an ItemsControl to the item at a given index. When the index changes and
 * item containers already exist, the item is brought into view at once; otherwise the request
 * waits for the generator to finish. Bringing an item into view first jumps the parent
 * ScrollViewer to the bottom or the top, then asks the container to show itself, and repeats this
 * whenever the first Expander inside the container changes size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace Peltezo.Naturdata.Client.Helpers
{
	public static class ItemsControlHelper
	{
		public static readonly DependencyProperty ScrollToItemProperty =
			DependencyProperty.RegisterAttached("ScrollToItem", typeof(int), typeof(ItemsControlHelper),
			new FrameworkPropertyMetadata(-1, OnScrollToItemChanged));

		private static readonly DependencyProperty DetachExpanderProperty =
			DependencyProperty.RegisterAttached("DetachExpander", typeof(Action), typeof(ItemsControlHelper));

		public static void SetScrollToItem(UIElement sender, int value)
		{
			sender.SetValue(ScrollToItemProperty, value);
		}

		public static int GetScrollToItem(UIElement sender)
		{
			return (int)sender.GetValue(ScrollToItemProperty);
		}

		private static void OnScrollToItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var itemsControl = sender as ItemsControl;
			if (itemsControl == null)
			{
				return;
			}

			if (itemsControl.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
			{
				var value = (int)e.NewValue;
				if (value >= 0 && value < itemsControl.Items.Count)
				{
					OnBringItemIntoView(itemsControl, itemsControl.Items[value]);
				}
			}
			else
			{
				// The lambda captures this change's index; the handler detaches once generation
				// completes or once a newer index has been set.
				EventHandler handler = null;
				handler = (s, a) =>
				{
					var current = (int)e.NewValue == GetScrollToItem(itemsControl);
					if (!current || itemsControl.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
					{
						itemsControl.ItemContainerGenerator.StatusChanged -= handler;
					}

					if (current)
					{
						OnItemsChanged(itemsControl, s, e);
					}
				};
				itemsControl.ItemContainerGenerator.StatusChanged += handler;
			}
		}

		private static void OnItemsChanged(ItemsControl itemsControl, object sender, DependencyPropertyChangedEventArgs e)
		{
			var generator = sender as ItemContainerGenerator;
			if (generator == null)
			{
				return;
			}

			if (generator.Status != GeneratorStatus.ContainersGenerated)
			{
				return;
			}

			var value = (int)e.NewValue;
			if (value >= 0 && value < itemsControl.Items.Count)
			{
				ScrollIntoView(itemsControl, itemsControl.Items[value]);
			}
		}

		private static void ScrollIntoView(ItemsControl itemsControl, object item)
		{
			if (itemsControl.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
			{
				OnBringItemIntoView(itemsControl, item);
			}
			else
			{
				// Deferring at Loaded priority gives layout a chance to create the container
				// before it is looked up.
				Func<object, object> callback = o => OnBringItemIntoView(itemsControl, item);
				itemsControl.Dispatcher.BeginInvoke(
					DispatcherPriority.Loaded, new DispatcherOperationCallback(callback));
			}
		}

		private static object OnBringItemIntoView(ItemsControl itemsControl, object item)
		{
			var element = itemsControl.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
			if (element != null)
			{
				var scrollViewer = itemsControl.Parent as ScrollViewer;
				if (scrollViewer != null)
				{
					// Jumping to the bottom when the viewport is taller than the item, and to the
					// top otherwise, means the following BringIntoView scrolls up to the item and
					// leaves it at the top of the viewport when it fits.
					if (scrollViewer.ActualHeight > element.ActualHeight)
					{
						scrollViewer.ScrollToBottom();
					}
					else
					{
						scrollViewer.ScrollToTop();
					}
				}

				element.BringIntoView();

				var detach = itemsControl.GetValue(DetachExpanderProperty) as Action;
				if (detach != null)
				{
					detach();
					itemsControl.ClearValue(DetachExpanderProperty);
				}

				var innerExpander = GetInnerExpander(element);
				if (innerExpander != null)
				{
					// When the expander opens or closes, the container's height changes, so the
					// same scroll-and-bring sequence runs again, this time using the expander's
					// height.
					SizeChangedEventHandler sizeHandler = (sender, e) =>
					{
						if (scrollViewer != null)
						{
							if (scrollViewer.ActualHeight > innerExpander.ActualHeight)
							{
								scrollViewer.ScrollToBottom();
							}
							else
							{
								scrollViewer.ScrollToTop();
							}
						}

						element.BringIntoView();
					};
					innerExpander.SizeChanged += sizeHandler;
					itemsControl.SetValue(DetachExpanderProperty,
						(Action)(() => innerExpander.SizeChanged -= sizeHandler));
				}
			}

			// The null return only satisfies the DispatcherOperationCallback signature.
			return null;
		}

		private static Expander GetInnerExpander(FrameworkElement element)
		{
			// All direct children are checked before any recursion, so an Expander one level down
			// wins over a deeper one inside an earlier child.
			var childrens = VisualTreeHelper.GetChildrenCount(element);
			var items = new FrameworkElement[childrens];
			for (var i = 0; i < childrens; i++)
			{
				var child = VisualTreeHelper.GetChild(element, i) as FrameworkElement;
				items[i] = child;

				if (child is Expander)
				{
					return (Expander)child;
				}
			}

			for (var i = 0; i < childrens; i++)
			{
				if (items[i] != null)
				{
					var expander = GetInnerExpander(items[i]);
					if (expander != null)
					{
						return expander;
					}
				}
			}

			return null;
		}
	}
}
