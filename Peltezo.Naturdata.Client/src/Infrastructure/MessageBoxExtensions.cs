/*
 * Switches the captions shown on message box buttons through MessageBoxManager; each method
 * unregisters it, sets new captions and registers it again so they take effect.
 */
namespace Peltezo.Naturdata.Client.Infrastructure {
    using System.Windows.Forms;

    public static class MessageBoxExtensions {
        public static void RegisterYesNo(string yes, string no) {
            MessageBoxManager.Unregister();
            MessageBoxManager.Yes = yes;
            MessageBoxManager.No = no;
            // Cancel is reset here as well, while RegisterOk leaves the Yes, No and Cancel
            // captions as they were before.
            MessageBoxManager.Cancel = "Annullér";
            MessageBoxManager.Register();
        }

        public static void RegisterOk(string ok) {
            MessageBoxManager.Unregister();
            MessageBoxManager.OK = ok;
            MessageBoxManager.Register();
        }

        public static void RestoreDefault() {
            MessageBoxManager.Unregister();
            MessageBoxManager.Yes = "Ja";
            MessageBoxManager.No = "Nej";
            MessageBoxManager.OK = "OK";
            MessageBoxManager.Cancel = "Annullér";
            MessageBoxManager.Register();
        }
    }
}
