using System;
using System.Collections.Generic;
using Castle.ActiveRecord;
using Castle.ActiveRecord.Queries;
using NHibernate.Criterion;
using NorviDor.DatabaseModels;
using NorviDor.DatabaseModels.Caching;
using NorviDor.Tools;
using System.Linq;

namespace NorviDor.DatabaseModels
{
    /// <summary>
    /// Summary description for User.
    /// </summary>
    [Serializable, ActiveRecord("Users")]
    public class User : ActiveRecordBase
    {


        /// <summary>
        /// A new user starts with ID -1; SmartSave gives it a fresh key.
        /// </summary>
        public User()
        {
            // Pharmacy carries no mapping attribute, so it is never persisted and is always a
            // fresh, empty instance after loading.
            this.Pharmacy = new Pharmacy();
            ID = -1;
        }

        [PrimaryKey(PrimaryKeyType.Assigned, "USER_ID")]
        public int ID
        { get; set; }
        [Property("FIRST_NAME", Length = 120)]
        public string FirstName
        { get; set; }
        [Property("LAST_NAME", Length = 120)]
        public string LastName
        { get; set; }
        [Property("USER_NAME", Length = 32)]
        public string UserName
        { get; set; }
        [Property("USER_PASSWORD", Length = 150)]
        public string UserPassword
        { get; set; }
        /// <summary>
        /// Every lookup by user name is scoped to this pharmacy key, so the same user name may
        /// exist once per pharmacy.
        /// </summary>
        [Property("UPLOADPHARMACYID")]
        public Guid PharmacyGuid
        { get; set; }
        [BelongsTo("USER_ROLE_ID")]
        public UserRole Role
        { get; set; }
        
        private bool status;
        [Property("STATUS")]
        public bool Status
        { get { return status; } set { status = value; } }

        private IList<Facility> _assignedFacilities = new List<Facility>();
        [HasAndBelongsToMany(typeof(Facility),
            Table = "PB_FACILITY_USER_ASSIGNMENT",
            ColumnKey = "UserId",
            ColumnRef = "FacilityId")]
        public IList<Facility> AssignedFacilities
        {
            get
            {
                return _assignedFacilities;
            }
            set
            {
                _assignedFacilities = value;
            }
        }
        /// <summary>
        /// The Pharmacy of the user
        /// </summary>
        public Pharmacy Pharmacy { get; set; }


        public bool IsSystemUser
        {
            // Identity as the system user rests only on the user name, not on role or ID.
            get { return UserName == Consts.SYSTEM_USER; }
        }



        /// <summary>
        /// This method returns a list of all Active users 
        /// </summary>
        public static User[] ActivrUsers()
        {
            return (User[])User.FindAll(typeof(User), new ICriterion[] { Restrictions.Eq("Status", true) });
        }
        /// <summary>
        /// This method returns a list of all the users
        /// </summary>
        public static User[] Users()
        {
            return (User[])User.FindAll(typeof(User));
        }
        /// <summary>
        /// Returns null when nothing matches; if duplicates exist for the pair, only the first
        /// found is returned.
        /// </summary>
        public static User FindByUserName(string username, Guid pharmacyGuid)
        {
            return (User)User.FindFirst(typeof(User), Restrictions.And
                                                            (Restrictions.Eq("UserName", username),Restrictions.Eq("PharmacyGuid",pharmacyGuid) )
            );
        }
        /// <summary>
        /// Returns a list of users that are similar to the username
        /// </summary>
        public static User[] FindUsers(string username, Guid pharmacyGuid)
        {
            // The name is matched as a substring anywhere, so "an" finds "dan" and "anne"; an
            // empty string matches every user of the pharmacy.
            return (User[])User.FindAll(typeof(User), Restrictions.And
                (Restrictions.Like("UserName", username, MatchMode.Anywhere), Restrictions.Eq("PharmacyGuid", pharmacyGuid))
            );
        }
        /// <summary>
        /// This method returns a user with a specified ID 
        /// </summary>
        public static User FindByUserID(int id)
        {
            return (User)User.FindFirst(typeof(User), Restrictions.Eq("ID", id));
        }

        /// <summary>
        /// Returns a User with a given id, from cache
        /// </summary>
        public static User FindByIdCaching(int id)
        {
            // The cache key is the ID alone; the cache returns whatever SmartSave last stored
            // under it.
            UserCacheItem item = new UserCacheItem(id);
            return CacheManager.GetItem<User>(item);
        }

        /// <summary>
        /// This method returns all the users with a specific role 
        /// </summary>
        public static User[] FindByRoleID(int id)
        {
            return (User[])User.FindAll(typeof(User), Restrictions.Eq("Role.ID",id));
        }
        /// <summary>
        /// Smart saving
        /// </summary>
        public int SmartSave()
        {
            // Assigned keys: an ID of 0 or -1 means unsaved, so a new key is drawn from KeyKeeper
            // before the insert and written back to ID.
            if (ID <= 0)
            {
                ID = KeyKeeper.GetNextID(Consts.KEY_USER);
                CreateAndFlush();
            }
            else
            {
                UpdateAndFlush();
            }

            // Update the item in Cache
            CacheManager.UpdateCache<User>(new UserCacheItem(ID), this);

            return ID;
        }
        /// <summary>
        /// Property to return both first and last names 
        /// </summary>
        public string FullName
        {
            get
            {
                // Gives "Last, First", for example "Smith, Anna", while ToString gives "Anna
                // Smith".
                return string.Format("{0}, {1}", LastName, FirstName);
            }
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", FirstName, LastName);
        }



    }
}
