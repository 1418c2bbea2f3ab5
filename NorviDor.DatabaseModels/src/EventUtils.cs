using NLog;

namespace NorviDor.DatabaseModels
{
    /// <summary>
    /// The audit event log: who changed what for which patient, written to the "Events" log.
    /// </summary>
    public static class EventUtils
    {
        private static Logger logger = LogManager.GetLogger("Events");

        public static void Add(Patient patient, string logEntry, string category, string state, Prescription prescription, User user)
        {
            logger.Info("{0} {1} patient={2} prescription={3} user={4}: {5}",
                category, state, patient?.Id, prescription?.Id, user?.UserName, logEntry);
        }
    }
}
