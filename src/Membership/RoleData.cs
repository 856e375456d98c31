/*
 * Carries one row of role information for data binding: a role name, how many users hold the role,
 * and, for a given user name, whether that user is in it.
 */
using System.ComponentModel;

namespace Klasses.Membership
{
    public class RoleData
    {
        private int numberOfUsersInRole;
        public int NumberOfUsersInRole
        {
            get { return numberOfUsersInRole; }
            set { numberOfUsersInRole = value; }
        }

        private string roleName;
        /// <summary>
        /// The true argument marks RoleName as the primary key field for data-bound controls.
        /// </summary>
        [DataObjectFieldAttribute(true)]
        public string RoleName
        {
            get { return roleName; }
            set { roleName = value; }
        }


        private string userName;
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        private bool userInRole;
        public bool UserInRole
        {
            get { return userInRole; }
            set { userInRole = value; }
        }

    }

}
