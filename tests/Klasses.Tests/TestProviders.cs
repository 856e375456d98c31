/*
 * Implements ASP.NET's RoleProvider and MembershipProvider on in-memory static collections that
 * tests fill and read directly. UsersOfRole maps each role to a set of user names, and members are
 * the names in Users. Both collections are static, so every provider instance and every test sees
 * the same data until a test changes it. Operations the tests don't use throw
 * NotSupportedException, and the membership policy properties return fixed values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Security;

namespace Klasses.Tests
{
    /// <summary>
    /// The test site's role store, kept in memory: only what Roles and RoleDataObject call.
    /// </summary>
    public class TestRoleProvider : RoleProvider
    {
        /// <summary>
        /// Maps each role name to its users. The indexer throws KeyNotFoundException for an unknown
        /// role, so every method that indexes it fails that way instead of returning an empty
        /// result.
        /// </summary>
        public static readonly Dictionary<string, HashSet<string>> UsersOfRole = new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// Abstract in the base class; nothing here reads it.
        /// </summary>
        public override string ApplicationName { get; set; }

        public override void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            foreach (string role in roleNames)
            {
                // Every listed role must already exist. UnionWith ignores users who are already in
                // a role.
                UsersOfRole[role].UnionWith(usernames);
            }
        }

        public override void CreateRole(string roleName)
        {
            // Dictionary.Add throws ArgumentException if the role already exists.
            UsersOfRole.Add(roleName, new HashSet<string>());
        }

        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
        {
            // With the flag set, an unknown role throws KeyNotFoundException from the indexer.
            // Without the flag, Remove just returns false.
            if (throwOnPopulatedRole && UsersOfRole[roleName].Count > 0)
            {
                throw new System.Configuration.Provider.ProviderException("Role is not empty.");
            }
            return UsersOfRole.Remove(roleName);
        }

        public override string[] FindUsersInRole(string roleName, string usernameToMatch)
        {
            throw new NotSupportedException();
        }

        public override string[] GetAllRoles()
        {
            // Sorting makes the result independent of the order in which roles were added.
            return UsersOfRole.Keys.OrderBy(r => r).ToArray();
        }

        public override string[] GetRolesForUser(string username)
        {
            // Scans every role and returns, in sorted order, those that contain the user. An
            // unknown user gives an empty array.
            return UsersOfRole.Where(r => r.Value.Contains(username)).Select(r => r.Key).OrderBy(r => r).ToArray();
        }

        public override string[] GetUsersInRole(string roleName)
        {
            return UsersOfRole[roleName].OrderBy(u => u).ToArray();
        }

        public override bool IsUserInRole(string username, string roleName)
        {
            return UsersOfRole[roleName].Contains(username);
        }

        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            foreach (string role in roleNames)
            {
                // ExceptWith ignores users who are not in the role.
                UsersOfRole[role].ExceptWith(usernames);
            }
        }

        public override bool RoleExists(string roleName)
        {
            return UsersOfRole.ContainsKey(roleName);
        }
    }

    /// <summary>
    /// The test site's users, kept in memory: only what Membership and RoleDataObject call.
    /// </summary>
    public class TestMembershipProvider : MembershipProvider
    {
        /// <summary>
        /// Member names. A user's position in this list plus one becomes its provider user key.
        /// </summary>
        public static readonly List<string> Users = new List<string>();

        public override string ApplicationName { get; set; }

        /// <summary>
        /// Builds a new MembershipUser on each call, under this provider's Name. It gets an email
        /// made from the name, is approved and not locked out, and has every date set to today. A
        /// name missing from Users would get key 0.
        /// </summary>
        private MembershipUser User(string name)
        {
            return new MembershipUser(Name, name, Users.IndexOf(name) + 1, name + "@example.org", null, null, true, false,
                DateTime.Today, DateTime.Today, DateTime.Today, DateTime.Today, DateTime.Today);
        }

        /// <summary>
        /// Ignores pageIndex and pageSize and returns every user, so totalRecords always equals the
        /// count returned.
        /// </summary>
        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords)
        {
            MembershipUserCollection users = new MembershipUserCollection();
            foreach (string name in Users)
            {
                users.Add(User(name));
            }
            totalRecords = users.Count;
            return users;
        }

        public override MembershipUser GetUser(string username, bool userIsOnline)
        {
            // An unknown name gives null instead of throwing.
            return Users.Contains(username) ? User(username) : null;
        }

        /// <summary>
        /// Fixed policy: no password reset or retrieval, clear-text format, no security question,
        /// and a minimum length of one character.
        /// </summary>
        public override bool EnablePasswordReset { get { return false; } }
        public override bool EnablePasswordRetrieval { get { return false; } }
        public override int MaxInvalidPasswordAttempts { get { return 5; } }
        public override int MinRequiredNonAlphanumericCharacters { get { return 0; } }
        public override int MinRequiredPasswordLength { get { return 1; } }
        public override int PasswordAttemptWindow { get { return 10; } }
        public override MembershipPasswordFormat PasswordFormat { get { return MembershipPasswordFormat.Clear; } }
        public override string PasswordStrengthRegularExpression { get { return ""; } }
        public override bool RequiresQuestionAndAnswer { get { return false; } }
        public override bool RequiresUniqueEmail { get { return false; } }
        public override bool ChangePassword(string username, string oldPassword, string newPassword) { throw new NotSupportedException(); }
        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer) { throw new NotSupportedException(); }
        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status) { throw new NotSupportedException(); }
        public override bool DeleteUser(string username, bool deleteAllRelatedData) { throw new NotSupportedException(); }
        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override int GetNumberOfUsersOnline() { throw new NotSupportedException(); }
        public override string GetPassword(string username, string answer) { throw new NotSupportedException(); }
        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline) { throw new NotSupportedException(); }
        public override string GetUserNameByEmail(string email) { throw new NotSupportedException(); }
        public override string ResetPassword(string username, string answer) { throw new NotSupportedException(); }
        public override bool UnlockUser(string userName) { throw new NotSupportedException(); }
        public override void UpdateUser(MembershipUser user) { throw new NotSupportedException(); }
        public override bool ValidateUser(string username, string password) { throw new NotSupportedException(); }
    }
}
