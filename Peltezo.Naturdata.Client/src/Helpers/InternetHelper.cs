/*
 * Reports connectivity by trying to open a read stream to a public website; any exception,
 * including a timeout, yields false.
 */
using System.Configuration;
using System.Net;

namespace Peltezo.Naturdata.Client.Helpers
{
	public static class InternetHelper
	{
		public static bool HasInternetConnection()
		{
			try
			{
				using (var webClient = new WebClient())
				{
					using (webClient.OpenRead(ConfigurationManager.AppSettings["InternetCheckUrl"] ?? "http://www.google.com"))
					{
						return true;
					}
				}
			}
			catch
			{
				return false;
			}
		}
	}
}
