/*
 * When the attached property turns true, the element's Visibility is mirrored onto its nearest
 * ListBoxItem ancestor, so hiding an item's content also hides the list row itself.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Peltezo.Naturdata.Client.Helpers
{
	public static class ListBoxItemHelper
	{
		public static readonly DependencyProperty UpdateParentVisibilityProperty =
			DependencyProperty.RegisterAttached("UpdateParentVisibility", typeof(bool), typeof(ListBoxItemHelper),
			new FrameworkPropertyMetadata(false, OnUpdateParentVisibilityChanged));

		public static void SetUpdateParentVisibility(UIElement sender, bool value)
		{
			sender.SetValue(UpdateParentVisibilityProperty, value);
		}

		public static bool GetUpdateParentVisibility(UIElement sender)
		{
			return (bool)sender.GetValue(UpdateParentVisibilityProperty);
		}

		private static void OnUpdateParentVisibilityChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var element = sender as UIElement;
			if (element == null)
			{
				return;
			}

			if ((bool)e.NewValue)
			{
				// The ancestor is found once, at the moment the property turns true, by walking up
				// the visual tree; the value-change handler keeps that reference.
				var parent = GetParent(element);
				// Setting the property back to false does not remove this handler.
				DependencyPropertyDescriptor.FromProperty(UIElement.VisibilityProperty, element.GetType()).
					AddValueChanged(element, (a, b) => parent.Visibility = element.Visibility);
			}
		}

		private static ListBoxItem GetParent(UIElement element)
		{
			var parent = VisualTreeHelper.GetParent(element) as UIElement;
			if (parent is ListBoxItem)
			{
				return (ListBoxItem)parent;
			}

			return GetParent(parent);
		}
	}
}
