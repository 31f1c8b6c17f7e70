/*
 * When the attached property turns true, the element's Visibility is mirrored onto its nearest
 * ListBoxItem ancestor, so hiding an item's content also hides the list row itself.
 */
using System;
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

		private static readonly DependencyProperty VisibilityHandlerProperty =
			DependencyProperty.RegisterAttached("VisibilityHandler", typeof(EventHandler), typeof(ListBoxItemHelper));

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
				var frameworkElement = element as FrameworkElement;
				if (frameworkElement != null)
				{
					frameworkElement.Loaded -= OnElementLoaded;
					frameworkElement.Loaded += OnElementLoaded;
					frameworkElement.Unloaded -= OnElementUnloaded;
					frameworkElement.Unloaded += OnElementUnloaded;
				}
				AttachToParent(element);
			}
		}

		private static void AttachToParent(UIElement element)
		{
			// The ancestor is found by walking up the visual tree when the property turns true and
			// again each time the element is loaded; the value-change handler keeps that reference.
			var parent = GetParent(element);
			if (parent == null)
			{
				return;
			}
			// Setting the property back to false does not remove this handler.
			SetHandlerAttached(element, false);
			EventHandler handler = (a, b) => parent.Visibility = element.Visibility;
			element.SetValue(VisibilityHandlerProperty, handler);
			SetHandlerAttached(element, true);
		}

		private static void OnElementLoaded(object sender, RoutedEventArgs e)
		{
			var element = (UIElement)sender;
			if (GetUpdateParentVisibility(element))
			{
				AttachToParent(element);
			}
		}

		private static void OnElementUnloaded(object sender, RoutedEventArgs e)
		{
			SetHandlerAttached((UIElement)sender, false);
		}

		private static void SetHandlerAttached(UIElement element, bool attach)
		{
			var handler = element.GetValue(VisibilityHandlerProperty) as EventHandler;
			if (handler == null)
			{
				return;
			}
			var descriptor = DependencyPropertyDescriptor.FromProperty(UIElement.VisibilityProperty, element.GetType());
			descriptor.RemoveValueChanged(element, handler);
			if (attach)
			{
				descriptor.AddValueChanged(element, handler);
			}
		}

		private static ListBoxItem GetParent(UIElement element)
		{
			var parent = VisualTreeHelper.GetParent(element) as UIElement;
			if (parent == null)
			{
				return null;
			}
			if (parent is ListBoxItem)
			{
				return (ListBoxItem)parent;
			}

			return GetParent(parent);
		}
	}
}
