namespace Peltezo.Naturdata.Client.Events
{
    public enum OfflineMapStatusType
    {
        None,
        Preparing,
        Fetching,
        Error,

        /// <summary>
        /// Mark that downloading map have been finished.
        /// </summary>
        Done,
    }
}
