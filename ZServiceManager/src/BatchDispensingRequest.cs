/*
 * Request shapes for batch dispensing: a batch header carrying the user, a UTC creation time and
 * notes, with a list of scripts each identified by a script id.
 */
using System;
using System.Collections.Generic;

namespace ZService.Manager
{
    public class Script
    {
        public string scriptId { get; set; }
        public bool isCombination { get; set; }//only pass true here
        public string notes { get; set; }
    }

    public class DoseAdminAidRequest
    {
        public string batchId { get; set; }
        public List<Script> scripts { get; set; }
        public string userName { get; set; }
        public DateTime createdDate { get; set; }
        public string notes { get; set; }
    }
}
