/*
 * Attached command that a list or grid runs with its selected items whenever its selection
 * changes, for view models that follow a multi-selection (SelectedActivitiesChangedCommand etc.).
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Peltezo.Naturdata.Client.Helpers
{
	public static class SelectorHelper
	{
		public static readonly DependencyProperty SelectionChangedCommandProperty =
			DependencyProperty.RegisterAttached("SelectionChangedCommand", typeof(ICommand), typeof(SelectorHelper), new PropertyMetadata(null, SelectionChangedCommandChanged));

		public static ICommand GetSelectionChangedCommand(Selector sender)
		{
			return (ICommand)sender.GetValue(SelectionChangedCommandProperty);
		}

		public static void SetSelectionChangedCommand(Selector sender, ICommand value)
		{
			sender.SetValue(SelectionChangedCommandProperty, value);
		}

		private static void SelectionChangedCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var selector = (Selector)d;
			selector.SelectionChanged -= OnSelectionChanged;
			if (e.NewValue != null)
			{
				selector.SelectionChanged += OnSelectionChanged;
			}
		}

		private static void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Combo boxes inside rows bubble their own SelectionChanged up to the grid.
			if (e.OriginalSource != sender)
			{
				return;
			}

			var selector = (Selector)sender;
			var multi = selector as MultiSelector;
			var list = selector as ListBox;
			IList items = multi != null ? multi.SelectedItems : list != null ? list.SelectedItems : new[] { selector.SelectedItem };
			var command = GetSelectionChangedCommand(selector);
			if (command != null && command.CanExecute(items))
			{
				command.Execute(items);
			}
		}
	}
}
