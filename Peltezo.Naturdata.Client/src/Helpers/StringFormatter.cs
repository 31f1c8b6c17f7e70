/*
 * Builds a species label as "Danish || Latin", for example "Solsort || Turdus merula"; if either
 * name is blank only the other is returned, and a null species gives an empty string.
 */
using Peltezo.Naturdata.Domain;

namespace Peltezo.Naturdata.Client.Helpers
{
	public static class StringFormatter
	{
		public static string ToDisplayName(this SpeciesStructure species)
		{
			if (species == null)
			{
				return string.Empty;
			}

			if (string.IsNullOrWhiteSpace(species.LatinName))
			{
				return species.DanishName;
			}

			if (string.IsNullOrWhiteSpace(species.DanishName))
			{
				return species.LatinName;
			}

			return string.Format("{0} || {1}", species.DanishName, species.LatinName);
		}
	}
}
