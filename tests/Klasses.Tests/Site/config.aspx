<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.Write(string.Join("|", new[] {
            Klasses.WebRoutines.GetConnectionString(0), Klasses.WebRoutines.GetConnectionString(1),
            Klasses.WebRoutines.GetConnectionString(2), Klasses.WebRoutines.GetConnectionString("reports"),
            Klasses.WebRoutines.GetConnectionString("missing"), Klasses.WebRoutines.GetAppSetting("greeting"),
            (Klasses.WebRoutines.GetAppSetting("missing") == null).ToString() }));
        Response.End();
    }
</script>
