/*
 * Overlays a login control on the main window by adding it to the window's root Grid, preferring
 * the active window; Hide removes it, disposes it when it is IDisposable, and clears the stored
 * control.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Peltezo.Naturdata.Client.Helpers
{
	public static class LoginDialogHelper
	{
		private static Grid _parent;
		private static UserControl _login;

		public static void Show(UserControl login)
		{
			// SingleOrDefault throws if more than one window matches.
			var window = Application.Current.Windows.Cast<Window>().SingleOrDefault(x => x.IsActive && x.Content is Grid);
			if (window == null)
			{
				window = Application.Current.Windows.Cast<Window>().SingleOrDefault(x => x.Content is Grid);
			}

			if (window == null)
			{
				return;
			}

			_parent = window.Content as Grid;
			_login = login;
			_parent.Children.Add(_login);
		}

		public static void Hide()
		{
			if (_parent == null || _login == null)
			{
				return;
			}

			_parent.Children.Remove(_login);

			if (_login is IDisposable)
			{
				((IDisposable)_login).Dispose();
			}

			_login = null;
		}
	}
}
