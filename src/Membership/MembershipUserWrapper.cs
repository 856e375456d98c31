using System;
using System.Web.Security;
using System.ComponentModel;

namespace Klasses.Membership
{
    /// <summary>
    /// Make some parts of a MembershipUser data-bindable.
    /// </summary>
    public class MembershipUserWrapper : MembershipUser
    {
        /// <summary>
        /// Retrieves the user name of the membership user from the membership data source.
        /// </summary>
        [DataObjectField(true)]
        public override string UserName
        {
            // The override exists only to carry DataObjectField(true), which marks the member as a
            // key field for data-source designers. The value comes from the base user.
            get { return base.UserName; }
        }

        /// <summary>
        /// Retrieves the user identifier from the membership data source for the user.
        /// </summary>
        [DataObjectField(true)]
        public object UserId
        {
            // The type of ProviderUserKey depends on the membership provider, hence object.
            get { return base.ProviderUserKey; }
        }

        /// <summary>
        /// Gets or sets a comma delimited list of roles the user belongs to.
        /// </summary>
        [DataObjectField(true)]
        public string RoleMembership
        {
            // Built from Roles rather than from the membership user, so the role manager has to be
            // enabled for this to work.
            get
            {
                string result = "";
                // Queries the role provider on every read. With roles Admin and Sales the result
                // is "Admin, Sales", and a user with no roles gives an empty string.
                string[] rolesForUser = Roles.GetRolesForUser(UserName);
                bool first = true;
                foreach (string role in rolesForUser)
                {
                    // No separator is written before the first role.
                    if (!first)
                    {
                        result += ", ";
                    }
                    else
                    {
                        first = false;
                    }

                    result += role;
                }
                return result;
            }
            set
            {
                // We don't use this one
            }
        }

        /// <summary>
        /// Initializes a new instance of the MembershipUser class.
        /// </summary>
        /// <param name="mu">A MembershipUser object that you want to extend with data binding capability.</param>
        public MembershipUserWrapper(MembershipUser mu)
            : base(mu.ProviderName, mu.UserName, mu.ProviderUserKey, mu.Email, mu.PasswordQuestion,
                    mu.Comment, mu.IsApproved, mu.IsLockedOut, mu.CreationDate, mu.LastLoginDate,
                    mu.LastActivityDate, mu.LastPasswordChangedDate, mu.LastLockoutDate)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MembershipUserWrapper"/> class.
        /// </summary>
        /// <param name="comment">The comment.</param>
        /// <param name="creationDate">The creation date.</param>
        /// <param name="email">The email.</param>
        /// <param name="isApproved">if set to <c>true</c> [is approved].</param>
        /// <param name="lastActivityDate">The last activity date.</param>
        /// <param name="lastLoginDate">The last login date.</param>
        /// <param name="passwordQuestion">The password question.</param>
        /// <param name="providerUserKey">The provider user key.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="lastLockoutDate">The last lockout date.</param>
        /// <param name="providerName">Name of the provider.</param>
        public MembershipUserWrapper(string comment, DateTime creationDate, string email, bool isApproved, DateTime lastActivityDate, DateTime lastLoginDate, string passwordQuestion, object providerUserKey, string userName, DateTime lastLockoutDate, string providerName)
            : base(providerName, userName, providerUserKey, email, passwordQuestion, comment, isApproved, false, creationDate, lastLoginDate, lastActivityDate, DateTime.Now, lastLockoutDate)
        {
        }
    }
}
