<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        switch (Request.QueryString["job"])
        {
            case "download":
                Klasses.WebRoutines.RespondWithFileDownload(System.Text.Encoding.ASCII.GetBytes("file,bytes"), "report 1.csv");
                break;
            case "csv":
                System.IO.TextWriter csv = Klasses.WebRoutines.GetCsvFileUploadStream(this, "people.csv");
                csv.WriteLine(Klasses.StringRoutines.CreateCsvLine("name", "age"));
                csv.WriteLine(Klasses.StringRoutines.CreateCsvLine("Ada", "36"));
                Response.End();
                break;
            case "moved":
                Klasses.WebRoutines.Perform301Redirect("/new/place.aspx");
                Response.End();
                break;
            case "cache":
                Cache["a"] = 1;
                Cache["b"] = 2;
                int before = Cache.Count;
                Klasses.WebRoutines.ClearCache();
                Response.Write(before + "->" + Cache.Count);
                Response.End();
                break;
            case "log":
                string file = Request.QueryString["file"];
                Klasses.LogRoutines.LogWebNotification(file, "backup done");
                try
                {
                    throw new InvalidOperationException("outer", new ArgumentException("inner"));
                }
                catch (InvalidOperationException error)
                {
                    Klasses.LogRoutines.LogWebError(file, "save failed", error);
                }
                Response.End();
                break;
        }
    }
</script>
