/*
 * Danish texts shown by the updater window: the title, the status lines, the network retry
 * question and the error caption; DownloadProgress is a format string whose {0} takes the
 * percentage.
 */
namespace Peltezo.Naturdata.Bootstrapper
{
    public static class LocaleResources
    {
        public const string WindowTitle = "Opdatering af programmet";
        public const string DownloadProgress = "Henter opdatering... {0}%";
        public const string NetworkProblem = "Der er problemer med netværksforbindelsen. Vil du prøve igen?";
        public const string Error = "Fejl";
        public const string ExtractProgress = "Udpakker opdatering...";
        public const string UpdatedSuccessfully = "Programmet er opdateret.";
        public const string BackingUp = "Tager sikkerhedskopi...";
        public const string RollingBack = "Der opstod en fejl. Den tidligere version gendannes...";
    }
}
