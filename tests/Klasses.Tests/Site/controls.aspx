<%@ Page Language="C#" EnableEventValidation="false" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="Klasses" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        WebControlRoutines.ApplyWatermarkToTextBox(search, "Search 'all'");
        WebControlRoutines.ApplyWatermarkToTextBox(city, "City", null, "plain");
        WebControlRoutines.ApplyRolloverImage(link, "~/images/over.png");
        WebControlRoutines.ApplyRolloverImage(image, "~/images/over2.png");
        WebControlRoutines.AssignButtonToAllInputControls(go, inputs);
        WebControlRoutines.AssignButtonToTextBox(more, city);
        WebControlRoutines.DisableOnClick(this, go);
        WebControlRoutines.ConfirmOnClick(more, "Sure it's \\ ok?");
        WebControlRoutines.ConfirmOnChange(city, "Change?");
        System.Collections.Hashtable prompts = new System.Collections.Hashtable();
        prompts["2"] = "Pick Lyon?";
        WebControlRoutines.ConfirmOnClick(towns, prompts, "Really?", 0);
        WebControlRoutines.AutoTrimTextBox(search);
        WebControlRoutines.AutoPostBackFileUpload(upload);

        DataTable table = new DataTable();
        table.Columns.Add("id", typeof(int));
        table.Rows.Add(1);
        grid.DataSource = table;
        grid.DataBind();
        details.DataSource = table;
        details.DataBind();
        GridViewRow row = grid.Rows[0];
        Label extra = new Label();
        extra.ID = "extra";
        extra.Text = "EXTRA";
        Panel holder = new Panel();
        holder.Controls.Add(extra);
        row.Cells[2].Controls.Add(holder);
        WebControlRoutines.ConfirmGridViewRowOnClick(row, "Delete", "Delete the row?");
        WebControlRoutines.RemoveCommandsFromGridViewRow(row, "Edit");
        bool removedFromGrid = WebControlRoutines.RemoveControlFromGridViewRow(row, "extra");
        WebControlRoutines.RemoveCommandsFromDetailsView(details.Rows, "Delete");
        bool removedFromDetails = WebControlRoutines.RemoveControlsFromDetailsViewRows(details.Rows, "note");
        WebControlRoutines.RemoveBorderFromEmptyData(emptyDetails);
        TableCell cell = WebControlRoutines.CreateTableCell("made <b>here</b>");
        cells.Rows[0].Cells.Add(cell);

        towns.Items.Add(new ListItem("(pick)", ""));
        towns.Items.Add(new ListItem("Old", "2"));
        towns.SelectedValue = "2";
        WebControlRoutines.RebindDropDownList(towns, townsFromSql, 1);
        moreTowns.Items.Add(new ListItem("Paris", "1"));
        moreTowns.SelectedValue = "1";
        WebControlRoutines.RebindDropDownList(moreTowns, townsFromObjects);

        found.Text = string.Join(",", new[] {
            (WebControlRoutines.FindMasterPage(this) == null).ToString(),
            WebControlRoutines.FindControlRecursively(this, "deep").ID,
            (WebControlRoutines.FindControlRecursively(this, "none") == null).ToString(),
            WebControlRoutines.IsInputControl(city).ToString(), WebControlRoutines.IsInputControl(go).ToString(),
            removedFromGrid.ToString(), removedFromDetails.ToString(), emptyDetails.BorderStyle.ToString(),
            towns.SelectedItem.Text, towns.Items.Count.ToString(), moreTowns.SelectedItem.Text, moreTowns.Items.Count.ToString() });
    }

</script>
<html><body><form id="form1" runat="server">
<asp:Panel ID="inputs" runat="server">
<asp:TextBox ID="search" runat="server" /><asp:TextBox ID="city" runat="server" />
<asp:CheckBox ID="agree" runat="server" /><asp:Panel ID="inner" runat="server"><asp:Label ID="deep" runat="server" /></asp:Panel>
</asp:Panel>
<asp:HyperLink ID="link" runat="server" ImageUrl="~/images/out.png" NavigateUrl="~/next.aspx" />
<asp:ImageButton ID="image" runat="server" ImageUrl="~/images/out2.png" />
<asp:Button ID="go" runat="server" Text="Go" /><asp:LinkButton ID="more" runat="server" Text="More" />
<asp:FileUpload ID="upload" runat="server" />
<asp:DropDownList ID="towns" runat="server" DataTextField="name" DataValueField="id" />
<asp:DropDownList ID="moreTowns" runat="server" DataTextField="name" DataValueField="id" />
<asp:SqlDataSource ID="townsFromSql" runat="server" ProviderName="System.Data.Odbc" ConnectionString="Driver=SQLite3;Database=:memory:"
    SelectCommand="SELECT 1 AS id, 'Paris' AS name UNION ALL SELECT 2, 'Lyon'" />
<asp:ObjectDataSource ID="townsFromObjects" runat="server" TypeName="Klasses.Tests.TownData" SelectMethod="GetTowns" />
<asp:GridView ID="grid" runat="server" AutoGenerateColumns="false">
  <Columns>
    <asp:BoundField DataField="id" />
    <asp:ButtonField CommandName="Delete" Text="Remove" />
    <asp:ButtonField CommandName="Edit" Text="Modify" ButtonType="Button" />
  </Columns>
</asp:GridView>
<asp:DetailsView ID="details" runat="server" AutoGenerateRows="false">
  <Fields>
    <asp:BoundField DataField="id" />
    <asp:ButtonField CommandName="Delete" Text="Drop" />
    <asp:TemplateField><ItemTemplate><asp:Label ID="note" runat="server" Text="NOTE" /></ItemTemplate></asp:TemplateField>
  </Fields>
</asp:DetailsView>
<asp:DetailsView ID="emptyDetails" runat="server" BorderStyle="Solid" />
<asp:Table ID="cells" runat="server"><asp:TableRow /></asp:Table>
<asp:Label ID="found" runat="server" />
</form></body></html>
