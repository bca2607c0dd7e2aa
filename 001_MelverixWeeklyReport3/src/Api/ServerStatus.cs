namespace Melverix.WeeklyReport3.Api
{
    /// <summary>
    /// Registered as a singleton, so one instance serves all requests.
    /// </summary>
    public class ServerStatus
    {
        internal bool IsReady { get; set; } = true;
        public LicenseInfo LicenseInfo { get; set; }
        internal string StatusMessage { get; set; }
    }
}
