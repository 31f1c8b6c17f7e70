/*
 * Decides whether the primary screen is tablet-sized: each width,height pair in the TabletSize app
 * setting, with pairs separated by semicolons, is tried, and the built-in 1280x800 bound is always
 * tried last.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Windows;

namespace Peltezo.Naturdata.Client.Helpers
{
	public static class ScreenResolutionHelper
	{
		private const int DefaultWidth = 1280;
		private const int DefaultHeight = 800;

		public static bool IsTablet10()
		{
			var config = ConfigurationManager.AppSettings["TabletSize"];
			var sizes = new List<Tuple<int, int>>();
			if (!string.IsNullOrWhiteSpace(config))
			{
				var sizeConfigs = config.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
				sizes.AddRange(sizeConfigs.Select(ParseScreenSize));
				var isMatch = sizes.Any(x => IsMatch(x.Item1, x.Item2));
				if (isMatch)
				{
					return true;
				}
			}

			return IsMatch(DefaultWidth, DefaultHeight);
		}

		private static bool IsMatch(int width, int height)
		{
			// Both dimensions must fit, so 1280x800 and 1024x768 match the default bound while
			// 1366x768 does not.
			return SystemParameters.PrimaryScreenWidth <= width && SystemParameters.PrimaryScreenHeight <= height;
		}

		private static Tuple<int, int> ParseScreenSize(string config)
		{
			var width = DefaultWidth;
			var height = DefaultHeight;

			if (!string.IsNullOrWhiteSpace(config))
			{
				var whConfig = config.Split(new[] { ",", ";" }, StringSplitOptions.RemoveEmptyEntries);
				// A failed TryParse sets the out value to 0, so the default is restored; a lone
				// "1366" keeps the height of 800.
				if (whConfig.Length > 0 && !int.TryParse(whConfig[0].Trim(), out width))
				{
					width = DefaultWidth;
				}

				if (whConfig.Length > 1 && !int.TryParse(whConfig[1].Trim(), out height))
				{
					height = DefaultHeight;
				}
			}

			return Tuple.Create(width, height);
		}
	}
}
