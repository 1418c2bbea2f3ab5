/*
 * Stores rows that assign a user to a facility within a packing bay, and filters them with an
 * optional-criteria LINQ query.
 */
using Castle.ActiveRecord;
using Castle.ActiveRecord.Framework;
using System.Collections.Generic;
using System.Linq;

namespace NorviDor.DatabaseModels
{
    [ActiveRecord("PB_FACILITY_USER_ASSIGNMENT")]
    public class PBFacilityUserAssignment : ActiveRecordLinqBase<PBFacilityUserAssignment> 
    {
        [PrimaryKey(PrimaryKeyType.Native, "Id")]
        public int Id { get; set; }
        [Property("PackingBayId")]
        public int PackingBayId { get; set; }
        [Property("FacilityId")]
        public int FacilityId { get; set; }
        [Property("USERID")]
        public int UserId { get; set; }

        /// <summary>
        /// Each non-null argument adds an equality filter and null skips it, so Query(3, null, 7)
        /// returns rows with bay 3 and user 7, and all nulls return every row. The query runs at
        /// ToList.
        /// </summary>
        public static IList<PBFacilityUserAssignment> Query(int? PB_Id, int? FacId, int? UserId)
        {
            IQueryable<PBFacilityUserAssignment> reg = ActiveRecordLinq.AsQueryable<PBFacilityUserAssignment>();
            if (PB_Id != null) {
                reg = reg.Where(x => x.PackingBayId == PB_Id);
            }
            if(FacId != null)
            {
                reg = reg.Where(x => x.FacilityId == FacId);
            }
            if(UserId != null)
            {
                reg = reg.Where(x => x.UserId == UserId);
            }
            return reg.ToList<PBFacilityUserAssignment>();
        }
    }
}
