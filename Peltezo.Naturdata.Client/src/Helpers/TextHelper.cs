/*
 * Maps any string to a Guid: standard Guid text is parsed, a base64 form of the 16 Guid bytes is
 * decoded, and anything else is hashed with MD5, so equal strings always give equal Guids.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Peltezo.Naturdata.Client.Helpers
{
	public static class TextHelper
	{
		public static Guid ConvertToGuid(string value)
		{
			Guid id;

			if (Guid.TryParse(value, out id))
			{
				return id;
			}

			if (TryFromBase64String(value, out id))
			{
				return id;
			}

			return HashStringToGuid(value);
		}

		public static bool TryFromBase64String(string value, out Guid result)
		{
			result = Guid.Empty;
			try
			{
				// A 16-byte value encodes to 24 base64 characters ending in "==", so a
				// 22-character trimmed form is restored first.
				if (!value.EndsWith("=="))
				{
					value = value + "==";
				}

				var bytes = Convert.FromBase64String(value);
				result = new Guid(bytes);

				return true;
			}
			catch
			{
				return false;
			}
		}

		public static Guid HashStringToGuid(string value)
		{
			using (var md5Hash = MD5.Create())
			{
				return new Guid(md5Hash.ComputeHash(Encoding.UTF8.GetBytes(value)));
			}
		}
	}
}
