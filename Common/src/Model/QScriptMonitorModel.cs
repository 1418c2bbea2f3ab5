using System;

namespace Common.Model
{
    /// <summary>
    /// Settings and progress for one script monitor run. IndexSend and TotalScript track how far
    /// sending has got, and WaitSOLRENIAInSeconds gives a wait in seconds.
    /// </summary>
    public class QScriptMonitorModel
    {
        public string DispenseCode { get; set; }
        public string SolreniaDataBaseFolder { get; set; }
        public string PathForDORPTS { get; set; }
        public Boolean EnhancedDORPTS { get; set; }
        public Guid PharmacyGuid { get; set; }
        public string PathToSOLRENIAProgram { get; set; }
        public int WaitSOLRENIAInSeconds { get; set; }
        public Boolean IsSendQuantity { get; set; }
        public int TotalScript { get; set; }
        public int IndexSend { get; set; }
    }
}
