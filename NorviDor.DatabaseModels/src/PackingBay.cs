/*
 * Maps a packing bay with its facilities and its import and ranking flags, and checks whether a
 * user is assigned to any of its facilities.
 */
using Castle.ActiveRecord;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorviDor.DatabaseModels
{
    [ActiveRecord(Table = "PACKING_BAY")]
    public class PackingBay : ActiveRecordBase
    {
        [PrimaryKey(PrimaryKeyType.Native, "PackingBayId")]
        public int PackingBayId { get; set; }

        [Property]
        public string BayName { get; set; }

        private IList<Facility> facilities = new List<Facility>();
        /// <summary>
        /// Inverse: the Facility side holds the foreign key, so adding to this list alone does not
        /// link a facility.
        /// </summary>
        [HasMany(typeof(Facility), Inverse = true)]
        public IList<Facility> Facilities
        {
            get { return facilities; }
            set { facilities = value; }
        }

        [Property]
        public bool IsImportedFromPatientBalance { get; set; }

        [Property]
        public bool IsLocationAssigned { get; set; }

        [Property]
        public DateTime? DrugRankingLastGeneratedDate { get; set; }

        public static List<PackingBay> GetAllBay()
        {
            PackingBay[] bays = (PackingBay[])FindAll(typeof(PackingBay));
            return bays.ToList<PackingBay>();
        }

        public static PackingBay GetById(int id)
        {
            // This FindByPrimaryKey overload throws when no row has the id rather than returning
            // null.
            return (PackingBay)FindByPrimaryKey(typeof(PackingBay), id);
        }

        /// <summary>
        /// Collects the user IDs assigned across every facility and returns true if UserId is among
        /// them; a bay with no facilities gives false.
        /// </summary>
        public bool CheckPermission(int UserId)
        {
            bool flag = false;
            
            List<int> listUserWithPermission = Facilities.SelectMany(x=> x.AssignedUsers).Select(x=> x.ID).ToList();
            if (listUserWithPermission.Contains(UserId))
                flag = true;
            return flag;
        }

    }
}
