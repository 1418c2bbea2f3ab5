/*
 * Holds one display row for the script monitor: patient and drug text, direction, script details
 * and three integer counters, all plain properties with no logic.
 */
using NorviDor.DatabaseModels.Dto;

namespace QscriptMonitor.Model
{
    public class QScriptMonitorInfo
    {
        public string PatientName { get; set; }
        public string DrugName { get; set; }
        public string DrugDirection { get; set; }
        public decimal OriginRx { get; set; }
        public string ScriptType { get; set; }
        public decimal Quantity { get; set; }
        public string Repeats { get; set; }
        public int Total { get; set; }
        public int Loading { get; set; }
        public int Remaining { get; set; }
    }
}
