<%@ Page Language="C#" EnableEventValidation="false" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        Klasses.WebRoutines.SetFocusOnStartup(this, name);
        Klasses.WebRoutines.GoToAnchorOnStartup(this, "part\"2");
        Klasses.WebRoutines.OpenUrlInNewWindowOnPostBack(this, "http://example.org/a'b");
        Klasses.WebRoutines.AssignVerticalScrollButtons(this, scroller, up, down, "list", 7);
        Klasses.WebRoutines.PromptToSavePage(form1, save);
        Klasses.WebRoutines.PromptToSavePage(form1, other);
        root.Text = Klasses.WebRoutines.GetVirtualRoot(this);
        postBack.Text = Klasses.WebRoutines.GetPostBackFunction(this, save) + "#" + Klasses.WebRoutines.GetPostBackFunction(this, save, "x");
        posted.Text = Klasses.WebRoutines.DidControlPostback(save) + "," + Klasses.WebRoutines.DidControlPostback(save, "go") + "," + Klasses.WebRoutines.DidControlPostback(other);
        if (Request.QueryString["secure"] != null)
        {
            Klasses.WebRoutines.ForceSecure(this);
        }
    }
</script>
<html><body><form id="form1" runat="server">
<asp:TextBox ID="name" runat="server" />
<div id="scroller" runat="server">rows</div>
<asp:ImageButton ID="up" runat="server" /><asp:ImageButton ID="down" runat="server" />
<asp:Button ID="save" runat="server" Text="Save" /><asp:Button ID="other" runat="server" Text="Other" />
<asp:Label ID="root" runat="server" />|<asp:Label ID="postBack" runat="server" />|<asp:Label ID="posted" runat="server" />|
</form></body></html>
