/*
 * Exposes the ASP.NET role provider as a data object for data-source controls, offering a list of
 * roles, role creation and role deletion through the static Roles and Membership classes.
 */
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.ComponentModel;

namespace Klasses.Membership
{
    [DataObject(true)]
    public class RoleDataObject
    {

        [DataObjectMethod(DataObjectMethodType.Select, true)]
        public static List<RoleData> GetRoles()
        {
            return GetRoles(null, false);
        }


        /// <summary>
        /// For each role, checks whether userName holds it when a name is given, and counts the
        /// role's users with one GetUsersInRole call per listed role. With showOnlyAssignedRolls
        /// set and a null userName, foundUser stays false for every role, so the list is empty.
        /// </summary>
        [DataObjectMethod(DataObjectMethodType.Select, false)]
        public static List<RoleData> GetRoles(string userName, bool showOnlyAssignedRolls)
        {
            List<RoleData> result = new List<RoleData>();
            string[] roles = Roles.GetAllRoles();
            foreach (string roleName in roles)
            {
                bool foundUser = false;
                if (userName != null)
                {
                    foundUser = Roles.IsUserInRole(userName, roleName);
                }
                if (!showOnlyAssignedRolls || foundUser)
                {
                    string[] users = Roles.GetUsersInRole(roleName);

                    RoleData data = new RoleData();
                    data.RoleName = roleName;
                    data.UserName = userName;
                    data.UserInRole = foundUser;
                    data.NumberOfUsersInRole = users.Length;

                    result.Add(data);
                }
            }
            return result;
        }

        [DataObjectMethod(DataObjectMethodType.Insert, true)]
        public static void Insert(string roleName)
        {
            // Creating the role only when it is missing makes a repeated insert of the same name
            // do nothing.
            if (!Roles.RoleExists(roleName))
            {
                Roles.CreateRole(roleName);
            }
        }


        [DataObjectMethod(DataObjectMethodType.Delete, true)]
        public static void Delete(string roleName)
        {
            // Roles.DeleteRole called with only a name throws when the role still has members.
            // Every user found in the role is therefore removed first, one call per user, reusing
            // the one-element array.
            MembershipUserCollection allUsers = System.Web.Security.Membership.GetAllUsers();
            string[] userArray = new string[1];
            foreach (MembershipUser user in allUsers)
            {
                if (Roles.IsUserInRole(user.UserName, roleName))
                {
                    userArray[0] = user.UserName;
                    Roles.RemoveUsersFromRole(userArray, roleName);
                }
            }
            Roles.DeleteRole(roleName);
        }
    }




}
