<%@ Page Language="C#" EnableSessionState="True" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        string before = Klasses.SessionRoutines.IsSet("count") + "," + Klasses.SessionRoutines.GetInt("count") + "," +
            Klasses.SessionRoutines.GetInt("count", -1) + "," + Klasses.SessionRoutines.GetString("name") + "," +
            Klasses.SessionRoutines.GetString("name", "none") + "," + (Klasses.SessionRoutines.Get("name") ?? "null");
        Klasses.SessionRoutines.Set("count", Klasses.SessionRoutines.GetInt("count") + 1);
        Klasses.SessionRoutines.Set("name", "Ada");
        Response.Write(Klasses.SessionRoutines.SessionId + "|" + before);
        Response.End();
    }
</script>
