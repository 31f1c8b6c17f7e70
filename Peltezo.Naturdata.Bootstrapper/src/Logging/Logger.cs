/*
 * Static facade over one log4net logger. On first use, its configuration is loaded from the file
 * named by the logConfigurationFileName app setting in the base directory.
 */
using System;
using System.IO;
using System.Reflection;
using System.Configuration;
using log4net;
using log4net.Config;

namespace Peltezo.Naturdata.Bootstrapper.Logging
{
	public class Logger
	{
		private static readonly ILog Log;
		static Logger()
		{
			Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
			// ConfigureAndWatch reloads the logging settings whenever that file changes.
			XmlConfigurator.ConfigureAndWatch(new FileInfo(AppDomain.CurrentDomain.BaseDirectory + ConfigurationManager.AppSettings["logConfigurationFileName"]));
		}

		public static void Info(string message)
		{
			Log.Info(message);
		}

		public static void Debug(string message)
		{
			Log.Debug(message);
		}

		public static void Error(Exception ex)
		{
			Log.Error(ex);
		}
	}
}
