/*
 * Holds settings for a timed sachet export to a folder; the constructor starts with export
 * switched off, a zero interval and age threshold, no folder, and auto-delete off.
 */
namespace Common
{
    public class AutoExportSachetToFileConfiguration
    {
        public AutoExportSachetToFileConfiguration()
        {
            this.IsActivate = false;
            this.TimeIntervalInMinutes = 0;
            this.ExportSachetOlderThan = 0;
            this.ExportFolder = null;
            this.AutoDeleteSachetFile = false;
        }
        public bool IsActivate { get; set; }
        public int TimeIntervalInMinutes { get; set; }
        public int ExportSachetOlderThan { get; set; }
        public string ExportFolder { get; set; }
        public bool AutoDeleteSachetFile { get; set; }
    }
}
