/*
 * Attached commands that a map host runs with the map coordinate of each click and double-click on
 * the map, so that a view model hears of them (OnMapMouseClickedCommand, OnMapMouseDoubleClickedCommand),
 * and whether the left button is down on the map (IsMapMouseDown).
 */
using System.Windows;
using System.Windows.Input;
using NetTopologySuite.Geometries;
using SharpMap.Forms;
using SharpMap.UI.WPF;

namespace Peltezo.Naturdata.Client.Helpers
{
	public static class MapHostHelper
	{
		public static readonly DependencyProperty MouseClickCommandProperty =
			DependencyProperty.RegisterAttached("MouseClickCommand", typeof(ICommand), typeof(MapHostHelper), new PropertyMetadata(null, MouseClickCommandChanged));

		public static readonly DependencyProperty MouseDoubleClickCommandProperty =
			DependencyProperty.RegisterAttached("MouseDoubleClickCommand", typeof(ICommand), typeof(MapHostHelper), new PropertyMetadata(null));

		public static readonly DependencyProperty IsMouseDownProperty =
			DependencyProperty.RegisterAttached("IsMouseDown", typeof(bool), typeof(MapHostHelper), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public static ICommand GetMouseClickCommand(SharpMapHost host)
		{
			return (ICommand)host.GetValue(MouseClickCommandProperty);
		}

		public static void SetMouseClickCommand(SharpMapHost host, ICommand value)
		{
			host.SetValue(MouseClickCommandProperty, value);
		}

		public static ICommand GetMouseDoubleClickCommand(SharpMapHost host)
		{
			return (ICommand)host.GetValue(MouseDoubleClickCommandProperty);
		}

		public static void SetMouseDoubleClickCommand(SharpMapHost host, ICommand value)
		{
			host.SetValue(MouseDoubleClickCommandProperty, value);
		}

		public static bool GetIsMouseDown(SharpMapHost host)
		{
			return (bool)host.GetValue(IsMouseDownProperty);
		}

		public static void SetIsMouseDown(SharpMapHost host, bool value)
		{
			host.SetValue(IsMouseDownProperty, value);
		}

		private static void MouseClickCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var host = (SharpMapHost)d;
			var mapBox = host.Child as MapBox;

			// The handlers read the current commands, so they are hooked up once, for the first click command.
			if (mapBox == null || e.OldValue != null)
			{
				return;
			}

			mapBox.MapMouseClick += (coordinate, args) => Execute(GetMouseClickCommand(host), coordinate);
			mapBox.MapMouseDoubleClick += (coordinate, args) => Execute(GetMouseDoubleClickCommand(host), coordinate);
			mapBox.MouseDown += (sender, args) => { if (args.Button == System.Windows.Forms.MouseButtons.Left) SetIsMouseDown(host, true); };
			mapBox.MouseUp += (sender, args) => { if (args.Button == System.Windows.Forms.MouseButtons.Left) SetIsMouseDown(host, false); };
		}

		private static void Execute(ICommand command, Coordinate coordinate)
		{
			if (command != null && command.CanExecute(coordinate))
			{
				command.Execute(coordinate);
			}
		}
	}
}
