/*
 * Supplies two WPF visual-tree aids: an attached bool property that, when set true, moves keyboard
 * focus forward once the element loads, and a depth-first search that returns the first descendant
 * with a given type and exact name, or null.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Peltezo.Naturdata.Client.Helpers
{
	public static class ControlHelper
	{
		public static readonly DependencyProperty FocusOnFirstControlProperty =
			DependencyProperty.RegisterAttached("FocusOnFirstControl", typeof(bool), typeof(ControlHelper), new PropertyMetadata(false, FocusOnFirstControlChanged));

		private static void FocusOnFirstControlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var fe = d as FrameworkElement;
			if (fe == null)
			{
				return;
			}

			if ((bool)e.NewValue == false)
			{
				return;
			}

			// Moving Next from the element itself lands on the first focusable control in tab
			// order; setting the property false later does not remove this Loaded handler.
			fe.Loaded += (sender, evt) => fe.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
		}

		public static bool GetFocusOnFirstControl(UIElement sender)
		{
			return (bool)sender.GetValue(FocusOnFirstControlProperty);
		}

		public static void SetFocusOnFirstControl(UIElement sender, bool value)
		{
			sender.SetValue(FocusOnFirstControlProperty, value);
		}

		public static T FindElementByName<T>(FrameworkElement element, string sChildName) where T : FrameworkElement
		{
			var result = default(T);

			var childrens = VisualTreeHelper.GetChildrenCount(element);
			for (var i = 0; i < childrens; i++)
			{
				var child = VisualTreeHelper.GetChild(element, i) as FrameworkElement;
				if (child == null)
				{
					continue;
				}

				// A child with the right name but the wrong type is not a match; the search still
				// descends into it below.
				if (child is T && child.Name.Equals(sChildName))
				{
					result = (T)child;
					break;
				}

				result = FindElementByName<T>(child, sChildName);
				if (result != null)
				{
					break;
				}
			}

			return result;
		}
	}
}
