/*
 * Resolves the folder holding the running assembly once and caches it in a static field, so later
 * reads skip the reflection call; if no directory can be derived, InvalidInputException is thrown.
 */
using System.IO;
using System.Reflection;

using Microsoft.IdentityModel.Protocols.WSIdentity;

namespace Peltezo.Naturdata.Client.Helpers
{
	public static class ConfigurationHelper
	{
		private static string _executionPath;

		public static string ExecutionPath
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_executionPath))
				{
					var executionPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

					if (string.IsNullOrWhiteSpace(executionPath))
					{
						throw new InvalidInputException("Invalid exe file");
					}

					_executionPath = executionPath;
				}

				return _executionPath;
			}
		}
	}
}
