/*
 * Holds a from and to DateTime pair, with no check on their order.
 */
using System;

namespace NorviDor.DatabaseModels
{
    public class PackingDateRange
    {
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
    }
}
