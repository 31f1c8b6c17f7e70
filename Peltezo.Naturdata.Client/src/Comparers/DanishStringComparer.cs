using System;
using System.Collections;
using System.Collections.Generic;

namespace Peltezo.Naturdata.Client.Comparers
{
	/// <summary>
	/// This is a workaround for the string comparison. We need a custom method,
	/// because Danish characters must placed at the end of the alphabet when sorting.
	/// http://stackoverflow.com/questions/3842224/c-sharp-swap-value-for-danish-letters
	/// </summary>
	public class DanishStringComparer : IComparer, IComparer<string>
	{
		public int Compare(object x, object y)
		{
			return Compare(x as string, y as string);
		}

		public int Compare(string str1, string str2)
		{
			//give the danish breakers more heavy weight when they are at the beginning of compared words
			//AAB should come before ÆAB, but AZZZ was coming after ÆAB when I tested it.
			string a = str1.Replace("Æ", "ZA").Replace("Ø", "ZB").Replace("Å", "ZC");
			string b = str2.Replace("Æ", "ZA").Replace("Ø", "ZB").Replace("Å", "ZC");
			return String.Compare(a, b, StringComparison.Ordinal);
		}
	}
}
