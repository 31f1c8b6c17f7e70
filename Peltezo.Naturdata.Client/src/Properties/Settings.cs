/*
 * Settings class with one shared, synchronized default instance that stores a UserWindowSetting
 * per user for the main window and for the activity search view.
 */
using System.Configuration;
using Peltezo.Naturdata.Client.Infrastructure;

namespace Peltezo.Naturdata.Client.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is serialized; every
        /// caller shares this one instance through Default.
        /// </summary>
        private static readonly Settings DefaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return DefaultInstance; }
        }

        [UserScopedSetting]
        public UserWindowSetting MainWindow
        {
            // The indexer key must equal the property name, because ApplicationSettingsBase looks
            // settings up by the property's name.
            get { return (UserWindowSetting)this["MainWindow"]; }
            set { this["MainWindow"] = value; }
        }

        [UserScopedSetting]
        public UserWindowSetting SearchActivityView
        {
            get { return (UserWindowSetting)this["SearchActivityView"]; }
            set { this["SearchActivityView"] = value; }
        }
    }
}
