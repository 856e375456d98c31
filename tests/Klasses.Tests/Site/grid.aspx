<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        DataTable table = new DataTable();
        table.Columns.Add("id", typeof(int));
        table.Columns.Add("name", typeof(string));
        for (int i = 1; i <= 7; i++)
        {
            table.Rows.Add(i, "row " + i);
        }
        grid.DataSource = table;
        grid.PageIndex = 0;
        grid.DataBind();
        int key = int.Parse(Request.QueryString["key"]);
        bool found = Request.QueryString["edit"] != null
            ? Klasses.WebControlRoutines.EditGridViewRowByDataKey(grid, key)
            : Klasses.WebControlRoutines.SelectGridViewRowByDataKey(grid, key);
        Response.Write(found + "," + grid.PageIndex + "," + grid.SelectedIndex + "," + grid.EditIndex + "," + grid.Rows[0].Cells[0].Text);
        Response.End();
    }
</script>
<html><body><form runat="server">
<asp:GridView ID="grid" runat="server" AllowPaging="true" PageSize="3" DataKeyNames="id" />
</form></body></html>
