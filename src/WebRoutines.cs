using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Specialized;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Configuration;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace Klasses
{
    /// <summary>
    /// Useful routines for dealing with the .NET web controls.
    /// </summary>
    public static class WebRoutines
    {
        /// <summary>
        /// Html break tag.
        /// </summary>
        public const string HtmlBreak = "<br />";
        
        /// <summary>
        /// The start of JavaScript tag.
        /// </summary>
        public static string JavascriptStartTag = 
            "<script language=\"javascript\" type=\"text/javascript\">" + Environment.NewLine +
            "// <![CDATA[" + Environment.NewLine;
        
        /// <summary>
        /// The end of JavaScript tag.
        /// </summary>
        public static string JavascriptEndTag = Environment.NewLine + "// ]]>" + Environment.NewLine + "</script>";

        /// <summary>
        /// Converts newline (\n) characters to &lt;br/&gt; chars.
        /// Useful for converting data from textboxes to some other control.
        /// </summary>
        /// <param name="value">String to process.</param>
        /// <returns>Converted value.</returns>
        public static string NewLineToHtmlBreak(string value)
        {
            return value.Replace("\n", HtmlBreak);
        }

        /// <summary>
        /// Gets the virtual root of the current page.
        /// </summary>
        /// <param name="page">Used to get the virtual relative root and the request.Url</param>
        /// <returns>Virtual root (starts with http:// and terminates with a '/').</returns>
        public static string GetVirtualRoot(Page page)
        {
            String virtualRelativeRoot = page.ResolveUrl("~");
            String hostRelativeRequestUrl = page.Request.Url.ToString();

            String scheme = String.Empty;
            int schemeIndex = hostRelativeRequestUrl.IndexOf("//");
            if (schemeIndex >= 0)
            {
                // Skips past the two slashes. A URL without "//" is treated as having no scheme.
                schemeIndex += 2;
            }
            else
            {
                schemeIndex = 0;
            }

            scheme = hostRelativeRequestUrl.Substring(0, schemeIndex);
            hostRelativeRequestUrl = hostRelativeRequestUrl.Substring(schemeIndex);

            int virtualRootStartIndex = hostRelativeRequestUrl.IndexOf(virtualRelativeRoot);

            String virtualRoot = virtualRelativeRoot;
            // When the relative root is not found, or is found at index 0 with no host before it,
            // only the relative root is returned.
            if (virtualRootStartIndex > 0)
            {
                virtualRoot = scheme + hostRelativeRequestUrl.Substring(0, virtualRootStartIndex + virtualRelativeRoot.Length);
            }

            return virtualRoot;
        }

        /// <summary>
        /// Gets the post back function associated with the given control.
        /// </summary>
        /// <param name="control">The control to use.</param>
        /// <returns>The post back function string.</returns>
        public static string GetPostBackFunction(Page page, Control control)
        {
            // buttonPostBack is an argument given to the control that allows us to determine 
            // which button posted back (useful if we have more than one button on the page)
            return GetPostBackFunction(page, control, "@@@@@buttonPostBack");
        }

        /// <summary>
        /// Gets the post back function associated with the given control and argument.
        /// </summary>
        /// <param name="control">The control to use.</param>
        /// <param name="argument">The argument to give.</param>
        /// <returns>The post back function string.</returns>
        public static string GetPostBackFunction(Page page, Control control, string argument)
        {
            return page.GetPostBackEventReference(control, argument);
        }

        /// <summary>
        /// Determines whether a given control posted back.
        /// </summary>
        /// <param name="control">The control to check.</param>
        /// <returns>true if the control posted back.</returns>
        public static bool DidControlPostback(Control control)
        {
            return DidControlPostback(control, null);
        }

        /// <summary>
        /// Determines whether a given control posted back with a given argument string.
        /// </summary>
        /// <param name="control">The control to check.</param>
        /// <param name="argument">The argument to check.</param>
        /// <returns>true if the control posted back.</returns>
        public static bool DidControlPostback(Control control, string argument)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            // __EVENTTARGET and __EVENTARGUMENT are the hidden form fields filled by the
            // client-side postback function. A null argument matches any posted argument;
            // otherwise the posted argument must match exactly.
            bool ret = false;

            // buttonPostBack is an argument given to the control that allows us to determine 
            // which button posted back (useful if we have more than one button on the page)
            if (control.UniqueID.Equals(HttpContext.Current.Request.Form["__EVENTTARGET"]))
            {
                if (argument == null || HttpContext.Current.Request.Form["__EVENTARGUMENT"] == argument)
                {
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Escapes a string for javascript.
        /// </summary>
        /// <param name="value">The string to use.</param>
        /// <returns>The javascript-neutered string.</returns>
        public static string EscapeJavascriptString(string value)
        {
            // Only the single quote and the backslash are passed as characters to escape. Double
            // quotes and line breaks are not in this list.
            return StringRoutines.EscapeString(value, new char[] {'\'', '\\'});
        }

        /// <summary>
        /// Registers a javascript function that calls the following functions:
        /// htd_getElement(elementId)
        /// A browser neutral way to find an element by ID
        /// </summary>
        /// <param name="page">The page to add the javascript to.</param>
        public static void RegisterCrossBrowserScript(Page page)
        {
            // The key guard emits the script once per page. AssignVerticalScrollButtons and
            // PromptToSavePage call this so that htd_getElement exists for their own scripts.
            if (!page.ClientScript.IsClientScriptBlockRegistered("VeldaNexCrossBrowserScript"))
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine(JavascriptStartTag);
                builder.AppendLine("var ns6 = false; // modern firefox");
                builder.AppendLine("var ns4 = false; ");
                builder.AppendLine("var ie5 = false; // modern ie");
                builder.AppendLine("var ie4 = false;");
                builder.AppendLine("var op5 = false;");
                // init() can be called before its definition because JavaScript hoists function
                // declarations.
                builder.AppendLine("init();");
                builder.AppendLine("function init() {");
                builder.AppendLine("    ns6 = (document.getElementById && !document.all) ? true : false;");
                builder.AppendLine("    ns4 = (!document.getElementById && !document.all) ? true : false;");
                builder.AppendLine("    ie5 = (document.all && document.getElementById) ? true : false;");
                builder.AppendLine("    ie4 = (document.all && !document.getElementById) ? true : false;");
                builder.AppendLine("    op5 = ((typeof window.opera != \"undefined\") && (/opera[\\/ ][5]/.test(navigator.userAgent.toLowerCase()))) ? true : false;");
                builder.AppendLine("}");
                builder.AppendLine("function htd_getElement(elementId) {");
                builder.AppendLine("    var element;");
                builder.AppendLine("    if (ns4) {");
                builder.AppendLine("        element = getObjNN4(document, elementId);");
                builder.AppendLine("    } else if (document.all) {");
                builder.AppendLine("        element = document.all[elementId];");
                builder.AppendLine("    } else if (document.getElementById) {");
                builder.AppendLine("        element = document.getElementById(elementId); ");
                builder.AppendLine("    }");
                builder.AppendLine("    return element;");
                builder.AppendLine("}");
                builder.AppendLine(JavascriptEndTag);
                // Registered as a client script block, so it renders near the top of the form,
                // ahead of the startup scripts that call htd_getElement.
                page.ClientScript.RegisterClientScriptBlock(
                    page.GetType(), "VeldaNexCrossBrowserScript", builder.ToString(), false);
            }
        }

        /// <summary>
        /// Forces a secure connection (HTTPS) for the page.
        /// </summary>
        /// <param name="page">The current page.</param>
        public static void ForceSecure(Page page)
        {
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }

            if (!page.Request.IsSecureConnection)
            {
                string url = page.Request.Url.ToString().Replace("http:", "https:");
                // Response.Redirect(url) ends the current response, so the rest of the page does
                // not run for a non-secure request.
                page.Response.Redirect(url);
            }
        }

        /// <summary>
        /// Sets the focus for the given control when the given page is loaded.
        /// </summary>
        /// <param name="page">The current page.</param>
        /// <param name="control">The control to focus.</param>
        public static void SetFocusOnStartup(Page page, Control control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            if (page == null)
            {
                throw new ArgumentNullException("page");
            }

            // Write the JavaScript block to do the SetFocus when needed
            string focusScript = JavascriptStartTag + 
                "document.getElementById('" + control.ClientID + "').focus();" +
                JavascriptEndTag;
            // With the fixed key "focus", only the first control registered in a request gets
            // focus, and later calls are ignored. Startup scripts render at the end of the form,
            // after the element exists.
            page.ClientScript.RegisterStartupScript(page.GetType(), "focus", focusScript);
        }

        /// <summary>
        /// Goes to a specified anchor on the given page when the page is loaded.
        /// </summary>
        /// <param name="anchor">The name of the anchor</param>
        /// <param name="page">The page to navigate to the anchor for</param>
        public static void GoToAnchorOnStartup(Page page, string anchor)
        {
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }

            // JavaScriptStringEncode escapes quotes and backslashes in the anchor so it cannot end
            // the string literal early.
            string anchorScript = JavascriptStartTag +
                "document.location = \"#" + HttpUtility.JavaScriptStringEncode(anchor) + "\";" +
                JavascriptEndTag;
            // With the fixed key "anchor", only the first call per request takes effect.
            page.ClientScript.RegisterStartupScript(page.GetType(), "anchor", anchorScript);
        }

        /// <summary>
        /// Tests the platform (retrieved via Request.Browser.Platform).
        /// </summary>
        /// <param name="platform">Retrieved via Request.Browser.Platform</param>
        /// <returns>True if its a mobile platform.</returns>
        public static bool IsMobilePlatform(string platform)
        {
            if (platform == null)
            {
                throw new ArgumentNullException("platform");
            }

            // This is a case-sensitive substring test, so "wince" would not match.
            return (platform.IndexOf("WinCE") > -1 || platform.IndexOf("Palm") > -1 || platform.IndexOf("Pocket") > -1);
        }

        /// <summary>
        /// Gets a connection string from the web.config/app.config.
        /// </summary>
        /// <param name="index">The index of the connection string to get.</param>
        public static string GetConnectionString(int index)
        {
            string connectionString = string.Empty;
            // The collection can include entries inherited from machine-level configuration, and
            // these count toward the index. An index past the end gives an empty string.
            ConnectionStringsSection connectionSection =
                (ConnectionStringsSection)System.Web.Configuration.WebConfigurationManager.GetSection("connectionStrings");

            if (connectionSection.ConnectionStrings.Count > index)
            {
                connectionString = connectionSection.ConnectionStrings[index].ConnectionString;
            }

            return connectionString;
        }

        /// <summary>
        /// Gets a connection string from the web.config/app.config.
        /// </summary>
        /// <param name="name">The name of the connection string to get.</param>
        public static string GetConnectionString(string name)
        {
            string connectionString = string.Empty;
            ConnectionStringsSection connectionSection =
                (ConnectionStringsSection)System.Web.Configuration.WebConfigurationManager.GetSection("connectionStrings");

            // A missing name gives an empty string, not null.
            if (connectionSection.ConnectionStrings[name] != null)
            {
                connectionString = connectionSection.ConnectionStrings[name].ConnectionString;
            }

            return connectionString;
        }

        /// <summary>
        /// Gets an application setting.
        /// </summary>
        /// <param name="key">The key to lookup.</param>
        /// <returns>The setting associated with the given key.</returns>
        public static string GetAppSetting(string key)
        {
            // Returns null when the key is absent.
            return System.Web.Configuration.WebConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// Gets a stream that can be used to write data to the client.
        /// </summary>
        /// <param name="page">The page to use.</param>
        /// <param name="fileName">The name to give the file.</param>
        /// <returns>The stream.</returns>
        public static TextWriter GetCsvFileUploadStream(Control page, string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            if (page == null)
            {
                throw new ArgumentNullException("page");
            }

            // Clear discards anything already buffered, and Buffer holds written data until the
            // response ends. The caller writes the CSV to the returned writer and must end the
            // response so that no page markup follows it.
            HttpContext.Current.Response.Clear();
            HttpContext.Current.Response.Buffer = true;
            HttpContext.Current.Response.ContentType = "application/vnd.ms-excel";
            // "inline" lets the browser open the file directly instead of forcing a save.
            HttpContext.Current.Response.AddHeader("Content-Disposition", "inline;filename=" + fileName);
            // An empty charset leaves the charset parameter off the Content-Type header.
            HttpContext.Current.Response.Charset = string.Empty;
            // Disable the viewstate so it doesn't end up in the response
            page.EnableViewState = false;
            return HttpContext.Current.Response.Output;
        }

        /// <summary>
        /// Assigns scroll button events to the given image buttons using the
        /// given div.
        /// </summary>
        /// <param name="scrollDiv">The HtmlControl (div element) containing the scrollable data</param>
        /// <param name="upButton">The WebControl to use as a scroll up button.</param>
        /// <param name="downButton">The WebControl to use as a scroll down button.</param>
        /// <param name="name">The script variable name.</param>
        /// <param name="scrollRate">The rate at which to scroll, in pixels</param>
        public static void AssignVerticalScrollButtons(
            Page page,
            HtmlGenericControl scrollDiv,
            WebControl upButton,
            WebControl downButton,
            string name,
            int scrollRate)
        {
            WebRoutines.RegisterCrossBrowserScript(page);

            // name is pasted into JavaScript variable and function names, so it must be a valid
            // identifier fragment. Distinct names let several scroll areas coexist on one page,
            // each under its own startup key.
            string varName = "ScrollV_" + name;
            string timerVarName = "timer_" + name;
            string scrollUpFunction = "scrollup_" + name;
            string scrollDownFunction = "scrolldown_" + name;

            StringBuilder builder = new StringBuilder();
            builder.Append(JavascriptStartTag);
            // Placeholders are written first and replaced afterwards, so every reference to the
            // timer, the functions and the div uses the same generated names.
            builder.AppendLine("var " + "{timer_var}" + ";");
            builder.AppendLine("function " + "{scrollup_func}" + "() {");
            builder.AppendLine("    clearInterval(" + "{timer_var}" + ");");
            string scrollUpCode = "var o = htd_getElement('{div_id}'); if (o.scrollTop > 0) o.scrollTop -= {scroll_rate}; else clearInterval(" + "{timer_var}" + ");";
            // setInterval with a string runs the code in global scope every 15 ms, which is why
            // the timer variable is global. Each tick moves scrollTop by scrollRate pixels.
            builder.AppendLine("    " + "{timer_var}" + " = setInterval(\"" + scrollUpCode + "\", 15);");
            builder.AppendLine("}");
            builder.AppendLine("function " + "{scrolldown_func}" + "() {");
            builder.AppendLine("    clearInterval(" + "{timer_var}" + ");");
            string scrollDownCode = "var o = htd_getElement('{div_id}'); if (o.scrollTop < o.scrollHeight) o.scrollTop += {scroll_rate}; else clearInterval(" + "{timer_var}" + ");";
            builder.AppendLine("    " + "{timer_var}" + " = setInterval(\"" + scrollDownCode + "\", 15);");
            builder.AppendLine("}");
            builder.Append(JavascriptEndTag);

            string fixedScript = builder.ToString();
            fixedScript = fixedScript.Replace("{timer_var}", timerVarName);
            fixedScript = fixedScript.Replace("{div_id}", scrollDiv.ClientID);
            fixedScript = fixedScript.Replace("{scrollup_func}", scrollUpFunction);
            fixedScript = fixedScript.Replace("{scrolldown_func}", scrollDownFunction);
            fixedScript = fixedScript.Replace("{scroll_rate}", scrollRate.ToString());

            // Add the client script, so it gets loaded on startup
            page.ClientScript.RegisterStartupScript(page.GetType(), varName, fixedScript);
            // Add the attributes to the images
            // Want to be sure 'onmouseup' is added -- allows IE to
            // register a javascript press and keep it pressed after mouse goes mouse up.
            upButton.Attributes.Add("onmousedown", scrollUpFunction + "();");
            // Releasing the mouse stops the running timer.
            upButton.Attributes.Add("onmouseup", "clearInterval(" + timerVarName + ");");
            // Returning false from onclick keeps the button from posting back or navigating.
            upButton.Attributes.Add("onclick", "return false;");
            downButton.Attributes.Add("onmousedown", scrollDownFunction + "();");
            downButton.Attributes.Add("onmouseup", "clearInterval(" + timerVarName + ");");
            downButton.Attributes.Add("onclick", "return false;");
        }

        /// <summary>
        /// Opens a webpage in a new window on postback.
        /// </summary>
        /// <param name="page">The page issuing the postback.</param>
        /// <param name="url">The url to open.</param>
        public static void OpenUrlInNewWindowOnPostBack(Page page, string url)
        {
            // The URL is encoded for a single-quoted JavaScript string. With the fixed key, only
            // one window opens per response.
            string script = JavascriptStartTag +
                string.Format("window.open('{0}');", HttpUtility.JavaScriptStringEncode(url)) + 
                JavascriptEndTag;

            page.ClientScript.RegisterStartupScript(
                page.GetType(), "NewWindowScript", script);
        }

        /// <summary>
        /// Clears the output cache.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods",
            MessageId = "System.Web.HttpContext.Current",
            Justification = "Class is new, needs to be refactored.")]
        public static void ClearCache()
        {
            // To improve performance, the Argument passed must be a StringCollection
            StringCollection cacheList = new StringCollection();

            // Keys are collected first so that no removal happens while the cache is being
            // enumerated. This clears the whole application cache, for every user.
            IDictionaryEnumerator cacheEnum = HttpContext.Current.Cache.GetEnumerator();

            while (cacheEnum.MoveNext())
            {
                cacheList.Add(cacheEnum.Key.ToString());
            }

            // Remove all collected tags from the cache
            foreach (string s in cacheList)
            {
                HttpContext.Current.Cache.Remove(s);
            }
        }

        /// <summary>
        /// Prompts the user to save if they have changed the page in any way.
        /// </summary>
        /// <param name="container">The control to monitor for changes.</param>
        /// <param name="saveButtons">The save buttons that prevent the prompt.</param>
        [SuppressMessage("Gendarme.Rules.Design.Generic", "OverrideWithGenericArgumentRule",
            Justification = "Not performance critical, ease of use for callers is more important.")]
        public static void PromptToSavePage(Control container, params Control[] saveButtons)
        {
            // container must already be on a page, since a detached control has no Page.
            Page page = container.Page;
            RegisterCrossBrowserScript(page);

            // Register the javascript and add the save button events
            if (!page.ClientScript.IsStartupScriptRegistered(page.GetType(), "PromptToSaveScript"))
            {
                // Because of the guard, only the first call per page registers the script and
                // wires its save buttons. Later calls on the same page do nothing.
                StringBuilder builder = new StringBuilder();
                builder.Append(JavascriptStartTag);
                builder.AppendLine("var needToConfirm = true;");
                // A string returned from onbeforeunload makes the browser ask before leaving,
                // while returning nothing lets the page unload silently.
                builder.AppendLine("window.onbeforeunload = confirmExit;");
                builder.AppendLine("function confirmExit() {");
                builder.AppendLine("    if (needToConfirm) {");
                builder.AppendLine("        if (checkControlValues()) {");
                builder.AppendLine("            return \"All changes will be lost if you continue.\";");
                builder.AppendLine("        }");
                builder.AppendLine("    }");
                builder.AppendLine("}");
                builder.AppendLine("var arrayIds = new Array();       ");
                builder.AppendLine("var arrayValues = new Array();");
                // The snapshot is taken once at startup and keyed by element id. Checkboxes and
                // radios are stored by checked state, selects by selected index, and other inputs
                // by value.
                builder.AppendLine("function rememberControlValues(parentId) {");
                builder.AppendLine("    var parent = htd_getElement(parentId);");
                builder.AppendLine("    var inputs = parent.getElementsByTagName(\"INPUT\");");
                builder.AppendLine("    var selects = parent.getElementsByTagName(\"SELECT\");");
                builder.AppendLine("    arrayIds = new Array();       ");
                builder.AppendLine("    arrayValues = new Array();");
                builder.AppendLine("    var index = 0;");
                builder.AppendLine("    for (var i = 0; i < inputs.length; i++) {");
                builder.AppendLine("        arrayIds[index] = inputs[i].id;");
                builder.AppendLine("        if ((inputs[i].type == \"checkbox\") || (inputs[i].type == \"radio\")) {");
                builder.AppendLine("            arrayValues[index] = inputs[i].checked;           ");
                builder.AppendLine("        } else {");
                builder.AppendLine("            arrayValues[index] = inputs[i].value;");
                builder.AppendLine("        }");
                builder.AppendLine("        index++;");
                builder.AppendLine("    }");
                builder.AppendLine("    for (var i = 0; i < selects.length; i++) {");
                builder.AppendLine("        arrayIds[index] = selects[i].id;");
                builder.AppendLine("        arrayValues[index] = selects[i].selectedIndex;");
                builder.AppendLine("        index++;");
                builder.AppendLine("    }");
                builder.AppendLine("}");
                builder.AppendLine("function checkControlValues() {");
                builder.AppendLine("    var changed = false;");
                builder.AppendLine("    for (var i = 0; i < arrayIds.length; i++) {");
                builder.AppendLine("        var element = htd_getElement(arrayIds[i]);");
                builder.AppendLine("        if (element) {");
                builder.AppendLine("            if (element.tagName == \"INPUT\") {");
                builder.AppendLine("                if ((element.type == \"checkbox\") || (element.type == \"radio\")) {");
                builder.AppendLine("                    if (arrayValues[i] != element.checked) {");
                builder.AppendLine("                        changed = true;");
                builder.AppendLine("                    }");
                builder.AppendLine("                } else {");
                builder.AppendLine("                    if (arrayValues[i] != element.value) {");
                builder.AppendLine("                        changed = true;");
                builder.AppendLine("                    }");
                builder.AppendLine("                }");
                builder.AppendLine("            } else if (element.tagName == \"SELECT\") {");
                builder.AppendLine("                if (arrayValues[i] != element.selectedIndex) {");
                builder.AppendLine("                    changed = true;");
                builder.AppendLine("                }");
                builder.AppendLine("            } else {");
                builder.AppendLine("                changed = true;");
                builder.AppendLine("            }");
                // A remembered element that can no longer be found counts as a change.
                builder.AppendLine("        } else {");
                builder.AppendLine("            changed = true;");
                builder.AppendLine("        }");
                builder.AppendLine("    }");
                builder.AppendLine("    return changed;");
                builder.AppendLine("}");
                // Called at the end of the startup script, after the controls have rendered.
                builder.AppendLine("rememberControlValues('" + container.ClientID + "');");
                builder.Append(JavascriptEndTag);
                page.ClientScript.RegisterStartupScript(page.GetType(), "PromptToSaveScript", builder.ToString());

                foreach (Control saveButton in saveButtons)
                {
                    // Each save button must be a WebControl, and any other control throws
                    // InvalidCastException. Clearing needToConfirm lets the save postback leave
                    // without a prompt.
                    WebControl wc = (WebControl)saveButton;
                    wc.Attributes.Add("onclick", "needToConfirm = false;");
                }
            }
        }

        /// <summary>
        /// Sends the supplied bytes to the client and ends response
        /// </summary>
        /// <param name="bytes">Bytes to send to client.</param>
        /// <param name="fileNameForClient">File name which client should see on download.</param>
        public static void RespondWithFileDownload(byte[] bytes, string fileNameForClient)
        {
            HttpContext.Current.Response.Clear();
            HttpContext.Current.Response.ContentType = "application/octet-stream";
            HttpContext.Current.Response.AddHeader("content-disposition", "attachment; filename=\"" + fileNameForClient + "\"");
            // content-length comes from the array, so a null array throws here. The file name is
            // quoted so that names with spaces survive.
            HttpContext.Current.Response.AddHeader("content-length", bytes.Length.ToString());
            HttpContext.Current.Response.BinaryWrite(bytes);
            // Response.End stops the page with a ThreadAbortException, so code after this call
            // never runs and nothing else is appended to the file.
            HttpContext.Current.Response.End();           
        }

        /// <summary>
        /// Redirect the user to the new url!
        /// </summary>
        /// <param name="url">The new url.</param>
        public static void Perform301Redirect(string url)
        {
            // Only the status and the Location header are set. The response is not ended, so the
            // page still runs and renders its body unless the caller ends it.
            HttpContext.Current.Response.Status = "301 Moved Permanently";
            HttpContext.Current.Response.AddHeader("Location", url);
        }

        /// <summary>
        /// Sends an XML request to the given url with the given XML data.
        /// </summary>
        /// <param name="url">The URL to send the request to.</param>
        /// <param name="xmlData">The XML data to send.</param>
        /// <param name="returnResponse">Whether or not to return the response from the site.</param>
        /// <param name="certificateFileName">The file name of the certificate to use.</param>
        /// <param name="certificatePassword">The password for the certificate.</param>
        /// <returns>The response from the vendor site.</returns>
        [SuppressMessage("Microsoft.Security", "CA2102:CatchNonClsCompliantExceptionsInGeneralHandlers",
            Justification="")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope",
            MessageId = "x509",
            Justification = "")]
        public static string SendXmlRequestToWebsite(string url, string xmlData, bool returnResponse, string certificateFileName, string certificatePassword)
        {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);

            if (!string.IsNullOrEmpty(certificateFileName))
            {
                // MachineKeySet keeps the private key in the machine store. This is needed when
                // the process has no loaded user profile, as under many service accounts. The
                // constructor loads the file, as Import did; Mono refuses Import.
                X509Certificate2 x509 = new X509Certificate2(certificateFileName, certificatePassword, X509KeyStorageFlags.MachineKeySet);
                webRequest.ClientCertificates.Add(x509);
            }

            webRequest.Method = "POST";
            // Closes the connection after this single request.
            webRequest.KeepAlive = false;


            // xmlData must not be null. An empty string sends a POST with no body.
            if (xmlData.Length > 0)
            {
                byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(xmlData);
                // ContentLength is the byte count, not the character count: "é" is one character
                // but two UTF-8 bytes. It must be set before GetRequestStream and must match what
                // is written.
                webRequest.ContentLength = byteArray.Length;
                webRequest.ContentType = "text/xml";

                using (Stream dataStream = webRequest.GetRequestStream())
                {
                    // Write the data to the request stream.
                    dataStream.Write(byteArray, 0, byteArray.Length);
                }
            }

            // Do the request to get the response
            string response = string.Empty;
            // GetResponse throws WebException for error status codes, so the finally below only
            // covers a received response.
            HttpWebResponse site = (HttpWebResponse)webRequest.GetResponse();
            try
            {
                using (Stream stream = site.GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8))
                    {
                        // With returnResponse false the body is not read, and an empty string is
                        // returned.
                        if (returnResponse)
                        {
                            response = reader.ReadToEnd();
                        }
                    }
                }
            }
            finally
            {
                // Need to do this
                site.Close();
            }

            return response;
        }

        /// <summary>
        /// Sends a request to the vendor site (for Inbound travel to get policy prices).
        /// </summary>
        /// <param name="queryString">The query string containing the necessary data.</param>
        /// <returns>The response from the vendor site.</returns>
        public static string SendRequestToWebsite(string url, string queryString, bool postMethod, bool returnResponse)
        {
            if (!postMethod && queryString.Length > 0)
            {
                url = url + "?" + queryString;
                queryString = string.Empty; // clear it out
            }

            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
            // Have to set the content type before an HTTP POST or else WebException 410 is thrown
            // WebException 410 = The server has been configured not to accept HTTP POST requests.
            webRequest.Method = postMethod ? "POST" : "GET";

            // Don't set these if you don't have a querystring (or else
            // the remote website will think you have a POST request and ignore your web method)
            if (queryString.Length > 0)
            {
                // ASCII encoding turns any non-ASCII character into '?', so queryString must
                // already be URL-encoded.
                byte[] byteArray = Encoding.ASCII.GetBytes(queryString);
                webRequest.ContentType = "application/x-www-form-urlencoded";
                webRequest.ContentLength = byteArray.Length;
                using (Stream dataStream = webRequest.GetRequestStream())
                {
                    dataStream.Write(byteArray, 0, byteArray.Length);
                }
            }

            // GetResponse throws WebException for error status codes.
            string response = string.Empty;
            using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse())
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8))
            {
                if (returnResponse)
                {
                    response = reader.ReadToEnd();
                }
            }

            return response;
        }
    }
}
