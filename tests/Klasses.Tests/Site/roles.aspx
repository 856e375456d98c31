<%@ Page Language="C#" %>
<%@ Import Namespace="Klasses.Membership" %>
<script runat="server">
    private static string Show(System.Collections.Generic.List<RoleData> roles)
    {
        string text = "";
        foreach (RoleData role in roles)
        {
            text += (text.Length > 0 ? " " : "") + role.RoleName + ":" + role.NumberOfUsersInRole + ":" + role.UserName + ":" + role.UserInRole;
        }
        return text;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        Klasses.Tests.TestMembershipProvider.Users.Clear();
        Klasses.Tests.TestMembershipProvider.Users.AddRange(new[] { "ada", "alan" });
        Klasses.Tests.TestRoleProvider.UsersOfRole.Clear();
        RoleDataObject.Insert("Sales");
        RoleDataObject.Insert("Admin");
        RoleDataObject.Insert("Admin");
        Roles.AddUsersToRoles(new[] { "ada" }, new[] { "Admin", "Sales" });
        Roles.AddUserToRole("alan", "Sales");
        MembershipUserWrapper ada = new MembershipUserWrapper(Membership.GetUser("ada"));
        MembershipUserWrapper alan = new MembershipUserWrapper(Membership.GetUser("alan"));
        string before = Show(RoleDataObject.GetRoles()) + "|" + Show(RoleDataObject.GetRoles("alan", true)) + "|" +
            Show(RoleDataObject.GetRoles("alan", false)) + "|" + ada.UserName + "," + ada.UserId + "," + ada.RoleMembership + "|" + alan.RoleMembership;
        RoleDataObject.Delete("Sales");
        Response.Write(before + "|" + Show(RoleDataObject.GetRoles()) + "|" + ada.RoleMembership + "|" + alan.RoleMembership + ".");
        Response.End();
    }
</script>
