/*
 * Two plain property holders: Qscript keeps three integer totals; DoRpt pairs an integer DPATNO
 * with a string DRPTNO.
 */
using NorviDor.DatabaseModels;
using NorviDor.DatabaseModels.Dto;

namespace QscriptMonitor.Model
{
    public class Qscript
    {
        public int TotalLoading { get; set; }
        public int Total { get; set; }
        public int TotalSolreniaRemove { get; set; }
    }

    public class DoRpt
    {
        public int DPATNO { get; set; }
        public string DRPTNO { get; set; }
    }
}
