/*
 * Gives bounds for the species list height: 70% of the desktop work area, for example 728 for a
 * 1040-pixel work area, and a fixed minimum of 70.
 */
using System.Windows;

namespace Peltezo.Naturdata.Client.Helpers
{
	public static class HeightHelper
	{
		public static double MaxSpeciesListHeight
		{
			get
			{
				//Return 70% of the screen height.
				return SystemParameters.WorkArea.Height * 0.7;
			}
		}

		public static double MinSpeciesListHeight
		{
			get
			{
				//Return an estimate of the minimum height needed for one species.
				return 70;
			}
		}
	}
}
