using System;
using System.Collections.Generic;
using Castle.ActiveRecord;
using Castle.ActiveRecord.Queries;
using NHibernate.Criterion;
using NorviDor.DatabaseModels;
using NorviDor.Tools;

namespace NorviDor.DatabaseModels
{
	[Serializable, ActiveRecord("Roles")]
	public class UserRole : ActiveRecordBase
	{
		/// <summary>
		/// Instantiates an empty Roles
		/// </summary>
		public UserRole()
		{
            // Starting with an empty name keeps ToString and PossibleAdmin from failing on a role
            // that was never loaded.
            RoleName = "";
		}
        /// <summary>
        /// Primary key
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Assigned, "ROLE_ID")]
        public int ID
        { get; set; }
       
        [Property("ROLE_NAME", Length = 120)]
        public string RoleName
        { get; set; }

        [Property("UPLOADPHARMACYID")]
        public Guid PharmacyGuid
        { get; set; }

        public static UserRole[] Roles()
        {
			return (UserRole[]) FindAll(typeof(UserRole));
        }

		/// <summary>
		/// Finds a particular role by its role name
		/// </summary>
		/// <param name="userrolename">Name of the role</param>
		public static UserRole FindByRoleName(string userrolename)
		{
			return (UserRole) UserRole.FindFirst(typeof (UserRole), Expression.Eq("RoleName",userrolename));
		}
        /// <summary>
        /// finds roles with a name containing a given string
        /// </summary>
        /// <param name="rolename">Text to search for</param>
        public static UserRole[] FindRoleNameStartWith(string rolename)
        {
            // Despite the method name, the pattern is wrapped in % on both sides, so the text may
            // appear anywhere; comparison is case-insensitive through upper().
            string query = "select f.ID,f.RoleName from UserRole f where upper(f.RoleName) like ?  order by f.RoleName";
            // Only ID and name are selected, so the roles returned are detached copies with
            // PharmacyGuid left empty; saving one would update its row with that empty value.
            object[][] list = new SimpleQuery<object[]>(typeof(Drug), query, "%" + rolename.ToUpper() + "%").Execute();

            List<UserRole> roles = new List<UserRole>();

            foreach (Object[] row in list)
            {
                UserRole role = new UserRole();
                // The cast assumes the ID column comes back as an int; any other numeric type
                // throws here.
                role.ID = (int)row[0];
                role.RoleName = row[1].ToString();
                roles.Add(role);
            }
            return roles.ToArray();
        }
        /// <summary>
        /// This method returns the role that matches a specific ID
        /// </summary>
        /// <param name="roleID"> Role ID </param>
        /// <returns> A user role that mathes the provided role Identification number</returns>
		public static UserRole FindByRoleID(int roleID)
		{
            return (UserRole)UserRole.FindFirst(typeof(UserRole), Expression.Eq("ID", roleID));
		}

        public int SmartSave()
        {
			// Same key rule as User: only an ID of 0 triggers a new key from KeyKeeper, any other
			// value is treated as an update.
			if (ID == 0)
			{
                ID = KeyKeeper.GetNextID(Consts.KEY_USER_ROLE);
                CreateAndFlush();
			}
			else
			{
				UpdateAndFlush();
			}
            return ID;
        }

		public override string ToString()
		{
			return RoleName;
		}
        public bool PossibleAdmin
        {
            get
            {
                // Any role whose name begins with "admin" in any case counts, including names such
                // as "Administrator" or "admin-temp"; a null RoleName throws here.
                return RoleName.ToLower().StartsWith("admin");
            }
        }
	}
}
