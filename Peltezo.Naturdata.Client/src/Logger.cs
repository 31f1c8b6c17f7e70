/*
 * Exposes one shared log4net logger, named after this Logger class, for the whole client.
 */
namespace Peltezo.Naturdata.Client {
    using System.Reflection;
    using log4net;

    public static class Logger {
        private static readonly ILog Log = LogManager.GetLogger(
            MethodBase.GetCurrentMethod().DeclaringType);

        public static ILog Current {
            get {
                return Log;
            }
        }
    }
}
