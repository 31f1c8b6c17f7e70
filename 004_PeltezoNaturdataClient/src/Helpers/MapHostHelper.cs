/*
 * Attached command that a map host runs with the map coordinate of each click on the map, so
 * that a view model hears of clicks (OnMapMouseClickedCommand).
 */
using System.Windows;
using System.Windows.Input;
using SharpMap.Forms;
using SharpMap.UI.WPF;

namespace Peltezo.Naturdata.Client.Helpers
{
	public static class MapHostHelper
	{
		public static readonly DependencyProperty MouseClickCommandProperty =
			DependencyProperty.RegisterAttached("MouseClickCommand", typeof(ICommand), typeof(MapHostHelper), new PropertyMetadata(null, MouseClickCommandChanged));

		public static ICommand GetMouseClickCommand(SharpMapHost host)
		{
			return (ICommand)host.GetValue(MouseClickCommandProperty);
		}

		public static void SetMouseClickCommand(SharpMapHost host, ICommand value)
		{
			host.SetValue(MouseClickCommandProperty, value);
		}

		private static void MouseClickCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var host = (SharpMapHost)d;
			var mapBox = host.Child as MapBox;

			// The handler reads the current command, so it is hooked up once, for the first command.
			if (mapBox == null || e.OldValue != null)
			{
				return;
			}

			mapBox.MapMouseClick += (coordinate, args) =>
			{
				var command = GetMouseClickCommand(host);
				if (command != null && command.CanExecute(coordinate))
				{
					command.Execute(coordinate);
				}
			};
		}
	}
}
