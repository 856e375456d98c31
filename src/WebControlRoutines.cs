/*
 * Attaches client-side behaviour to ASP.NET Web Forms controls and reshapes their server-side
 * control trees. Most methods build JavaScript strings and put them in a control's attributes or
 * register them with the page's ClientScriptManager, so they must run while the page is still
 * building its output, such as during load or row binding. Overloads with fewer arguments pass
 * defaults to one worker: both grid row methods go through performActionOnGridViewRowByDataKey,
 * and each rebind overload ends in a full-argument version. The watermark helper emits one shared
 * set of script functions per page, and each text box's handlers call them with that box's id,
 * text and classes.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Klasses
{
    public static class WebControlRoutines
    {
        /// <summary>
        /// Passes fixed class names for the watermark and normal states; use the four-argument
        /// overload to choose others.
        /// </summary>
        public static void ApplyWatermarkToTextBox(TextBox textBox, string watermarkText)
        {
            ApplyWatermarkToTextBox(textBox, watermarkText, "watermark_textbox", "normal_textbox");
        }

        public static bool SelectGridViewRowByDataKey(GridView gridView, object dataKey)
        {
            return performActionOnGridViewRowByDataKey(gridView, dataKey, false);
        }

        public static bool EditGridViewRowByDataKey(GridView gridView, object dataKey)
        {
            return performActionOnGridViewRowByDataKey(gridView, dataKey, true);
        }

        /// <summary>
        /// Finds the row whose first data key value equals dataKey and sets EditIndex or
        /// SelectedIndex to that row's position within its page. Equals follows the stored key's
        /// runtime type, so a boxed int 5 does not match a boxed long 5. Returns whether a row was
        /// found.
        /// </summary>
        private static bool performActionOnGridViewRowByDataKey(GridView gridView, object dataKey, bool editRow)
        {
            if (gridView == null)
            {
                throw new ArgumentNullException("gridView");
            }
            if (dataKey == null)
            {
                throw new ArgumentNullException("dataKey");
            }

            bool foundRow = false;
            // When PageCount is zero, only the rows the grid already holds are searched, with no
            // rebinding.
            if (gridView.PageCount > 0)
            {
                // The starting page is kept so a failed search can put the grid back where it was.
                int savedPageIndex = gridView.PageIndex;
                // Example: with three pages and the key on the second, page 0 is bound and
                // scanned, then page 1 is bound, the match sets the index and the loop ends with
                // PageIndex left at 1. Each visited page costs one DataBind, so a key on the last
                // page binds every page.
                for (int curPage = 0; curPage < gridView.PageCount && !foundRow; curPage++)
                {
                    // Each PageIndex change moves to another page, and binding again fills Rows
                    // and DataKeys with that page's rows.
                    gridView.PageIndex = curPage;
                    gridView.DataBind();
                    // Both counts bound the index, so DataKeys[curRow] never goes past the keys of
                    // the rows that are shown.
                    for (int curRow = 0; curRow < gridView.Rows.Count && curRow < gridView.DataKeys.Count && !foundRow; curRow++)
                    {
                        if (gridView.DataKeys[curRow].Value.Equals(dataKey))
                        {
                            if (editRow)
                            {
                                gridView.EditIndex = curRow;
                            }
                            else
                            {
                                gridView.SelectedIndex = curRow;
                            }
                            // The search stops at the match, leaving the grid on its page.
                            foundRow = true;
                        }
                    }
                }
                if (!foundRow)
                {
                    // Restoring and rebinding leaves the grid showing its original page, with no
                    // row selected or edited by this call.
                    gridView.PageIndex = savedPageIndex;
                    gridView.DataBind();
                }
            }
            else
            {
                // This loop has no early exit, so if several rows carry the same key the last one
                // wins, while the paged loop above stops at the first.
                for (int curRow = 0; curRow < gridView.Rows.Count && curRow < gridView.DataKeys.Count; curRow++)
                {
                    if (gridView.DataKeys[curRow].Value.Equals(dataKey))
                    {
                        if (editRow)
                        {
                            gridView.EditIndex = curRow;
                        }
                        else
                        {
                            gridView.SelectedIndex = curRow;
                        }
                        foundRow = true;
                    }
                }
            }

            return foundRow;
        }

        /// <summary>
        /// The box and text must be non-null; null class names become empty strings, so the
        /// generated script then sets className to an empty value.
        /// </summary>
        public static void ApplyWatermarkToTextBox(TextBox textBox, string watermarkText, string watermarkCssClass, string normalCssClass)
        {
            if (textBox == null)
            {
                throw new ArgumentNullException("textBox");
            }
            if (watermarkText == null)
            {
                throw new ArgumentNullException("watermarkText");
            }

            if (watermarkCssClass == null)
            {
                watermarkCssClass = String.Empty;
            }
            if (normalCssClass == null)
            {
                normalCssClass = String.Empty;
            }

            // The shared functions built below look the box up through htd_getElement, and the
            // page's cross-browser helper script is registered here first.
            WebRoutines.RegisterCrossBrowserScript(textBox.Page);

            // NOTE: A workaround for the problem in Opera that positions the cursor on the previous
            //       line if the text is exactly on the line size (ie 30 characters for a 30-character
            //       text box). By adding a space (which is subsequently stripped on the client),
            //       preventing Opera from doing the unexpected. A non-breaking space is used to keep
            //       the background level.
            watermarkText += "\u00A0";

            // The same escaped text, including the added space, goes into every handler, because
            // the client functions tell the watermark from user input by comparing the box's value
            // with exactly this string. Focus clears the box only while it still shows the
            // watermark.
            textBox.Attributes.Add("onfocus", "javascript:js_waterMark_Focus('" + textBox.ClientID + "', '" + WebRoutines.EscapeJavascriptString(watermarkText) + "','" + watermarkCssClass + "', '" + normalCssClass + "')");
            // On blur an empty box gets the watermark and watermark class back; any other value
            // keeps the normal class.
            textBox.Attributes.Add("onblur", "javascript:js_waterMark_Blur('" + textBox.ClientID + "', '" + WebRoutines.EscapeJavascriptString(watermarkText) + "','" + watermarkCssClass + "', '" + normalCssClass + "')");
            // Clearing the watermark on submit keeps it from being posted back as if the user had
            // typed it. The key contains the ClientID, so each box registers its own statement.
            textBox.Page.ClientScript.RegisterOnSubmitStatement(textBox.GetType(), textBox.ClientID + "_onLoadWatermark", "js_waterMark_Submit('" + textBox.ClientID + "', '" + WebRoutines.EscapeJavascriptString(watermarkText) + "','" + watermarkCssClass + "', '" + normalCssClass + "');");
            // The load call runs once the page is rendered, putting the watermark into a box that
            // starts empty, while a box that already holds text keeps it with the normal class.
            // This startup script and the submit statement share a key but are kept in separate
            // registrations.
            textBox.Page.ClientScript.RegisterStartupScript(textBox.GetType(), textBox.ClientID + "_onLoadWatermark", WebRoutines.JavascriptStartTag + "js_waterMark_Load('" + textBox.ClientID + "', '" + WebRoutines.EscapeJavascriptString(watermarkText) + "','" + watermarkCssClass + "', '" + normalCssClass + "');" + WebRoutines.JavascriptEndTag);
            // The four functions are shared by every watermarked box, so they are built once per
            // page under a fixed key; the final false argument is needed because the builder
            // already writes its own script tags.
            if (!textBox.Page.ClientScript.IsClientScriptBlockRegistered("VeldaNexWatermarkScript"))
            {
                System.Text.StringBuilder scriptBuilder = new System.Text.StringBuilder();
                scriptBuilder.AppendLine(WebRoutines.JavascriptStartTag);
                scriptBuilder.AppendLine("    function js_waterMark_Focus(objname, watermarkText, watermarkCssClass, normalCssClass) {");
                scriptBuilder.AppendLine("        obj = htd_getElement(objname);");
                scriptBuilder.AppendLine("        if (obj != null) {");
                scriptBuilder.AppendLine("            if( obj.value == watermarkText) {");
                scriptBuilder.AppendLine("                obj.value = \"\";");
                scriptBuilder.AppendLine("                obj.className = normalCssClass;");
                scriptBuilder.AppendLine("            }");
                scriptBuilder.AppendLine("        }");
                scriptBuilder.AppendLine("    }");
                scriptBuilder.AppendLine("    function js_waterMark_Blur(objname, watermarkText, watermarkCssClass, normalCssClass) {");
                scriptBuilder.AppendLine("        obj = htd_getElement(objname);");
                scriptBuilder.AppendLine("        if (obj != null) {");
                scriptBuilder.AppendLine("            if (obj.value == \"\") {");
                scriptBuilder.AppendLine("      \t        obj.value = watermarkText;");
                scriptBuilder.AppendLine("                obj.className = watermarkCssClass");
                scriptBuilder.AppendLine("            } else {");
                scriptBuilder.AppendLine("                obj.className = normalCssClass;");
                scriptBuilder.AppendLine("            }");
                scriptBuilder.AppendLine("        }");
                scriptBuilder.AppendLine("    }");
                scriptBuilder.AppendLine("    function js_waterMark_Load(objname, watermarkText, watermarkCssClass, normalCssClass) {");
                scriptBuilder.AppendLine("        obj = htd_getElement(objname);");
                scriptBuilder.AppendLine("        if (obj != null) {");
                scriptBuilder.AppendLine("            if (obj.value == \"\") {");
                scriptBuilder.AppendLine("  \t            obj.value = watermarkText;");
                scriptBuilder.AppendLine("                obj.className = watermarkCssClass");
                scriptBuilder.AppendLine("            } else {");
                scriptBuilder.AppendLine("                obj.className = normalCssClass;");
                scriptBuilder.AppendLine("            }");
                scriptBuilder.AppendLine("        }");
                scriptBuilder.AppendLine("    }");
                scriptBuilder.AppendLine("    function js_waterMark_Submit(objname, watermarkText, watermarkCssClass, normalCssClass) {");
                scriptBuilder.AppendLine("        obj = htd_getElement(objname);");
                scriptBuilder.AppendLine("        if (obj != null) {");
                scriptBuilder.AppendLine("            if (obj.value == watermarkText) {");
                scriptBuilder.AppendLine("                obj.value = \"\";");
                scriptBuilder.AppendLine("                obj.className = normalCssClass;");
                scriptBuilder.AppendLine("            }");
                scriptBuilder.AppendLine("        }");
                scriptBuilder.AppendLine("    }");
                scriptBuilder.AppendLine(WebRoutines.JavascriptEndTag);
                textBox.Page.ClientScript.RegisterClientScriptBlock(textBox.Page.GetType(), "VeldaNexWatermarkScript", scriptBuilder.ToString(), false);
            }
        }

        /// <summary>
        /// A HyperLink renders its image as a child element of the link, so its handlers swap the
        /// src of the first child node, while the ImageButton overload below swaps the element's
        /// own src.
        /// </summary>
        public static void ApplyRolloverImage(HyperLink imageButton, string rolloverImage)
        {
            if (imageButton == null)
            {
                throw new ArgumentNullException("imageButton");
            }
            if (rolloverImage == null)
            {
                throw new ArgumentNullException("rolloverImage");
            }

            // ResolveUrl turns app-relative paths such as ~/images/a.png into URLs the browser can
            // load; both states are resolved so mouseout can restore the first image.
            string defaultImageUrl = imageButton.Page.ResolveUrl(imageButton.ImageUrl);
            string resolvedRollOverImageUrl = imageButton.Page.ResolveUrl(rolloverImage);
            // Loading the rollover image into an Image object at startup lets the browser fetch it
            // before the first hover. The key includes the ClientID, so each link gets its own
            // preload.
            imageButton.Page.ClientScript.RegisterStartupScript(imageButton.GetType(), imageButton.ClientID + "_preload", "var roImage = new Image();" +
                "roImage.src = '" + resolvedRollOverImageUrl + "';", true);
            imageButton.Attributes.Add("onmouseover", "this.childNodes[0].src='" + resolvedRollOverImageUrl + "';");
            imageButton.Attributes.Add("onmouseout", "this.childNodes[0].src='" + defaultImageUrl + "';");
        }

        public static void ApplyRolloverImage(ImageButton imageButton, string rolloverImage)
        {
            if (imageButton == null)
            {
                throw new ArgumentNullException("imageButton");
            }
            if (rolloverImage == null)
            {
                throw new ArgumentNullException("rolloverImage");
            }

            string defaultImageUrl = imageButton.Page.ResolveUrl(imageButton.ImageUrl);
            string resolvedRollOverImageUrl = imageButton.Page.ResolveUrl(rolloverImage);
            imageButton.Page.ClientScript.RegisterStartupScript(imageButton.GetType(), imageButton.ClientID + "_preload", "var roImage = new Image();" +
                "roImage.src = '" + resolvedRollOverImageUrl + "';", true);
            imageButton.Attributes.Add("onmouseover", "this.src='" + resolvedRollOverImageUrl + "';");
            imageButton.Attributes.Add("onmouseout", "this.src='" + defaultImageUrl + "';");
        }

        public static MasterPage FindMasterPage(Page page)
        {
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }

            MasterPage masterPage = null;
            // The loop body is empty: the increment step casts Controls[i] and advances i, and the
            // condition stops once a cast succeeds, so the first MasterPage among the page's
            // direct children is returned. With no children the loop never runs and null is
            // returned.
            for (int i = 0; i < page.Controls.Count && masterPage == null; masterPage = page.Controls[i] as MasterPage, i++) ;
            return masterPage;
        }

        /// <summary>
        /// Depth-first search: FindControl on parent is tried first, then each child in order is
        /// searched the same way, and the first hit ends the walk. A null parent yields null, so a
        /// branch with nothing in it returns nothing. FindControl runs again at every level, so
        /// deep trees repeat work.
        /// </summary>
        public static Control FindControlRecursively(Control parent, string id)
        {
            Control control = null;

            if (parent != null)
            {
                control = parent.FindControl(id);
                if (control == null)
                {
                    foreach (Control childControl in parent.Controls)
                    {
                        control = FindControlRecursively(childControl, id);
                        if (control != null)
                        {
                            break;
                        }
                    }
                }
            }

            return control;
        }

        /// <summary>
        /// Only these five control types count as input controls for the Enter-key wiring below.
        /// </summary>
        public static bool IsInputControl(Control control)
        {
            return (control is TextBox || control is DropDownList || control is ListBox || control is CheckBox || control is RadioButton);
        }

        /// <summary>
        /// Visits parent itself and then every descendant, giving each input control an Enter-key
        /// handler that triggers button. Parent must not be null, since its Controls are read.
        /// </summary>
        public static void AssignButtonToAllInputControls(Control button, Control parent)
        {
            if (IsInputControl(parent))
            {
                WebControl inputControl = parent as WebControl;
                if (inputControl != null)
                {
                    AssignButtonToWebControl(button, inputControl);
                }
            }

            foreach (Control childControl in parent.Controls)
            {
                AssignButtonToAllInputControls(button, childControl);
            }
        }

        public static void AssignButtonToTextBox(Control button, WebControl textBox)
        {
            if (button == null)
            {
                throw new ArgumentNullException("button");
            }
            if (textBox == null)
            {
                throw new ArgumentNullException("textBox");
            }

            AssignButtonToWebControl(button, textBox);
        }

        public static void AssignButtonToWebControl(Control button, WebControl webControl)
        {
            if (button == null)
            {
                throw new ArgumentNullException("button");
            }
            if (webControl == null)
            {
                throw new ArgumentNullException("webControl");
            }

            // Key code 13 is Enter. Both event.which and event.keyCode are tested because browsers
            // report the key in one or the other; when neither is set the handler returns true and
            // the key acts normally.
            if (button is Button)
            {
                // A Button is clicked through the DOM, and returning false keeps the Enter key
                // from also submitting the form through its default behaviour.
                webControl.Attributes.Add("onkeydown", "if(event.which || event.keyCode){if ((event.which == 13) || (event.keyCode == 13)) {document.getElementById('" + button.ClientID + "').click();return false;}} else {return true}; ");
            }
            else if (button is LinkButton)
            {
                // A LinkButton is followed by assigning its href to location, which runs whatever
                // the link points at. Any other control, such as an ImageButton, gets no handler.
                webControl.Attributes.Add("onkeydown", "if(event.which || event.keyCode){if ((event.which == 13) || (event.keyCode == 13)) {location=document.getElementById('" + button.ClientID + "').href;return false;}} else {return true}; ");
            }

        }

        public static void DisableOnClick(Page page, WebControl control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }

            // The element is disabled first so a second click cannot post again; the postback
            // reference then raises the control's server event itself, since a disabled element is
            // not sent with the form. The ClientID is used as a script global name for the
            // element.
            control.Attributes.Add("onclick", control.ClientID + ".disabled=true;" + page.GetPostBackEventReference(control));
        }

        /// <summary>
        /// Every cell is searched, so a matching id in several cells is removed from each, and the
        /// result is true if any cell held it.
        /// </summary>
        public static bool RemoveControlFromGridViewRow(TableRow row, string id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            bool controlFound = false;
            Control inputControl;
            foreach (TableCell cell in row.Cells)
            {
                inputControl = cell.FindControl(id);
                if (inputControl != null)
                {
                    // FindControl also finds a control nested deeper than the cell's own children,
                    // so it is removed from whatever holds it.
                    inputControl.Parent.Controls.Remove(inputControl);
                    controlFound = true;
                }
            }
            return controlFound;
        }

        /// <summary>
        /// Returns true when at least one control in any cell of any row was removed; only direct
        /// children of each cell are checked, through RemoveControlsFromTableCell.
        /// </summary>
        public static bool RemoveControlsFromDetailsViewRows(DetailsViewRowCollection rows, params string[] ids)
        {
            if (rows == null)
            {
                throw new ArgumentNullException("rows");
            }

            bool found = false;
            foreach (DetailsViewRow row in rows)
            {
                foreach (TableCell cell in row.Cells)
                {
                    if (RemoveControlsFromTableCell(cell, ids))
                    {
                        found = true;
                    }
                }
            }
            return found;
        }

        public static void RemoveCommandsFromGridViewRow(TableRow row, params string[] commands)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            foreach (TableCell cell in row.Cells)
            {
                RemoveCommandsFromControl(cell, commands);
            }
        }

        public static void RemoveCommandsFromDetailsView(DetailsViewRowCollection rows, params string[] commands)
        {
            if (rows == null)
            {
                throw new ArgumentNullException("rows");
            }

            foreach (DetailsViewRow row in rows)
            {
                foreach (TableCell cell in row.Cells)
                {
                    RemoveCommandsFromControl(cell, commands);
                }
            }
        }

        public static void RemoveCommandsFromControl(Control parentControl, params string[] commands)
        {
            if (parentControl == null)
            {
                throw new ArgumentNullException("parentControl");
            }

            // Only direct children are checked, and only those that implement IButtonControl.
            for (int index = 0; index < parentControl.Controls.Count; index++)
            {
                IButtonControl control = parentControl.Controls[index] as IButtonControl;
                if ((control != null) && CollectionRoutines.ContainsValue(commands, control.CommandName))
                {
                    parentControl.Controls.Remove(parentControl.Controls[index]);
                    // Removing shifts the later controls down one place, so index steps back to
                    // look at the same position again. Example: children Edit, Delete, Select with
                    // commands Edit and Delete: Edit goes at 0, Delete moves to 0 and goes next,
                    // then Select stays.
                    index--;
                }
            }
        }

        public static bool RemoveControlsFromTableCell(Control cell, params string[] ids)
        {
            if (cell == null)
            {
                throw new ArgumentNullException("cell");
            }

            int x = 0;
            bool found = false;
            for (; x < cell.Controls.Count; x++)
            {
                Control childControl = cell.Controls[x];
                if (CollectionRoutines.ContainsValue(ids, childControl.ID))
                {
                    cell.Controls.Remove(childControl);
                    // The same step-back as in RemoveCommandsFromControl keeps neighbouring
                    // matches from being skipped. A child without an ID is passed to ContainsValue
                    // with a null ID.
                    x--;
                    found = true;
                }
            }
            return found;
        }

        public static void ConfirmOnClick(WebControl control, string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            // Single quotes and backslashes are escaped so the text stays inside the single-quoted
            // script literal; returning the confirm result cancels the click when the user
            // declines.
            control.Attributes.Add("onclick", "return confirm('" + StringRoutines.EscapeString(text, new char[] { '\'', '\\' }) + "');");
        }

        public static void ConfirmOnChange(WebControl control, string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            // Works like ConfirmOnClick but on the change event, so declining returns false from
            // the change handler.
            control.Attributes.Add("onchange", "return confirm('" + StringRoutines.EscapeString(text, new char[] { '\'', '\\' }) + "');");
        }

        public static void ConfirmOnClick(DropDownList dropDownList, Hashtable conditionalPrompts, string defaultPrompt, int? resetIndex)
        {
            if (dropDownList == null)
            {
                throw new ArgumentNullException("dropDownList");
            }

            // script is the action taken when the user declines: with resetIndex set it also moves
            // the selection back, because by the time change fires the new item is already
            // selected and returning false alone does not undo that.
            string script = string.Empty;
            if (resetIndex != null)
            {
                script += "{ this.selectedIndex = " + resetIndex.Value.ToString() + "; return false; }";
            }
            else
            {
                script += "return false;";
            }

            string scriptBody = string.Empty;
            if (conditionalPrompts != null)
            {
                // Each entry adds one branch testing the selected value; an entry with a null or
                // empty prompt adds an empty branch, so that value changes with no prompt and also
                // skips the default prompt. Hashtable order is unspecified, so branch order can
                // vary between runs.
                foreach (DictionaryEntry conditionalPrompt in conditionalPrompts)
                {
                    if (scriptBody.Length > 0)
                    {
                        scriptBody += " else ";
                    }
                    scriptBody += "if (this.value == '" + WebRoutines.EscapeJavascriptString(conditionalPrompt.Key.ToString()) + "') {";
                    if (conditionalPrompt.Value != null && conditionalPrompt.Value.ToString().Length > 0)
                    {
                        scriptBody += "if (!confirm('" + WebRoutines.EscapeJavascriptString(conditionalPrompt.Value.ToString()) + "')) " + script;
                    }
                    scriptBody += "}";
                }
            }
            if (!String.IsNullOrEmpty(defaultPrompt))
            {
                if (scriptBody.Length > 0)
                {
                    scriptBody += " else ";
                }
                // Example: prompts {A: "Sure?"}, default "Change?" and resetIndex 0 give: if
                // (this.value == 'A') {if (!confirm('Sure?')) { this.selectedIndex = 0; return
                // false; }} else if (!confirm('Change?')) { this.selectedIndex = 0; return false;
                // }. With no prompts and no default the attribute is empty.
                scriptBody += "if (!confirm('" + WebRoutines.EscapeJavascriptString(defaultPrompt) + "')) " + script;
            }

            dropDownList.Attributes.Add("onchange", scriptBody);
        }

        public static void ConfirmGridViewRowOnClick(TableRow row, string commandName, string prompt)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }
            if (commandName == null)
            {
                throw new ArgumentNullException("commandName");
            }
            if (prompt == null)
            {
                throw new ArgumentNullException("prompt");
            }

            // Only direct children of each cell are checked, and CommandName must equal
            // commandName exactly; matching LinkButtons and Buttons get ConfirmOnClick and every
            // other control is left alone.
            foreach (TableCell cell in row.Cells)
            {
                foreach (Control cellControl in cell.Controls)
                {
                    LinkButton linkControl = cellControl as LinkButton;
                    if (linkControl != null)
                    {
                        if (linkControl.CommandName == commandName)
                        {
                            ConfirmOnClick(linkControl, prompt);
                        }
                    }
                    else
                    {
                        Button buttonControl = cellControl as Button;
                        if (buttonControl != null && buttonControl.CommandName == commandName)
                        {
                            ConfirmOnClick(buttonControl, prompt);
                        }
                    }
                }
            }
        }

        public static void RemoveBorderFromEmptyData(DetailsView detailsView)
        {
            if (detailsView == null)
            {
                throw new ArgumentNullException("detailsView");
            }

            // A null SelectedValue means the view has no current record, so outside insert mode it
            // shows empty data and its border is hidden; insert mode has no record but shows a
            // form, so it keeps its border. NotSet leaves the border to styles set elsewhere.
            if (detailsView.SelectedValue == null && detailsView.CurrentMode != DetailsViewMode.Insert)
            {
                detailsView.BorderStyle = BorderStyle.None;
            }
            else
            {
                detailsView.BorderStyle = BorderStyle.NotSet;
            }
        }

        public static TableCell CreateTableCell(string text)
        {
            TableCell cell = new TableCell();
            // LiteralControl writes its text unchanged, so markup inside text is rendered as HTML.
            cell.Controls.Add(new LiteralControl(text));
            return cell;
        }
        
        public static void RebindDropDownList(DropDownList dropDownList, SqlDataSource sqlDataSource, DataSourceSelectArguments selectArguments)
        {
            RebindDropDownList(dropDownList, sqlDataSource, selectArguments, 0);
        }

        public static void RebindDropDownList(DropDownList dropDownList, SqlDataSource sqlDataSource)
        {
            RebindDropDownList(dropDownList, sqlDataSource, new DataSourceSelectArguments(), 0);
        }

        public static void RebindDropDownList(DropDownList dropDownList, SqlDataSource sqlDataSource, int startingIndex)
        {
            RebindDropDownList(dropDownList, sqlDataSource, new DataSourceSelectArguments(), startingIndex);
        }

        public static void RebindDropDownList(DropDownList dropDownList, SqlDataSource sqlDataSource, DataSourceSelectArguments selectArguments, int startingIndex)
        {
            if (dropDownList == null)
            {
                throw new ArgumentNullException("dropDownList");
            }
            if (sqlDataSource == null)
            {
                throw new ArgumentNullException("sqlDataSource");
            }
            if (selectArguments == null)
            {
                throw new ArgumentNullException("selectArguments");
            }

            // Items before startingIndex are kept and all later ones are replaced from the data
            // source. Example: items (any), A, B with startingIndex 1 leave (any), then the
            // selected rows are added after it; startingIndex 0 clears the list.
            string selectedValue = dropDownList.SelectedValue;
            while (dropDownList.Items.Count > startingIndex)
            {
                dropDownList.Items.RemoveAt(startingIndex);
            }
            // Each returned row must be a DataRowView with columns named by DataTextField and
            // DataValueField; both values go through ToString, so a DBNull gives an empty string.
            foreach (DataRowView row in sqlDataSource.Select(selectArguments))
            {
                dropDownList.Items.Add(new ListItem(row.Row[dropDownList.DataTextField].ToString(), row.Row[dropDownList.DataValueField].ToString()));
            }
            // The earlier selection is put back by value, which needs that value to be among the
            // rebuilt items.
            dropDownList.SelectedValue = selectedValue;
        }

        public static void RebindDropDownList(DropDownList dropDownList, ObjectDataSource objectDataSource)
        {
            RebindDropDownList(dropDownList, objectDataSource, 0);
        }

        public static void RebindDropDownList(DropDownList dropDownList, ObjectDataSource objectDataSource, int startingIndex)
        {
            if (dropDownList == null)
            {
                throw new ArgumentNullException("dropDownList");
            }
            if (objectDataSource == null)
            {
                throw new ArgumentNullException("objectDataSource");
            }

            // Same keep, clear, refill and reselect steps as the SqlDataSource version, with
            // Select called without arguments.
            string selectedValue = dropDownList.SelectedValue;
            while (dropDownList.Items.Count > startingIndex)
            {
                dropDownList.Items.RemoveAt(startingIndex);
            }
            foreach (DataRowView row in objectDataSource.Select())
            {
                dropDownList.Items.Add(new ListItem(row.Row[dropDownList.DataTextField].ToString(), row.Row[dropDownList.DataValueField].ToString()));
            }
            dropDownList.SelectedValue = selectedValue;
        }

        public static void ConvertNullsToEmptyStringsInDataSource(IOrderedDictionary parameters, DataTable dataTableDefinition)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            if (dataTableDefinition == null)
            {
                throw new ArgumentNullException("dataTableDefinition");
            }

            DataColumn column;
            // The keys are copied first, since changing an entry invalidates an enumeration of
            // the dictionary. Only non-nullable string columns get an empty string instead of null.
            foreach (string key in new ArrayList(parameters.Keys))
            {
                if (dataTableDefinition.Columns.Contains(key))
                {
                    column = dataTableDefinition.Columns[key];
                    // Example: a non-nullable string column Name with parameter Name null gets "",
                    // while a nullable string column or an int column keeps its null. Parameters
                    // with no matching column are skipped.
                    if (column.DataType == typeof(string) && !column.AllowDBNull && ((IDictionary)parameters)[key] == null)
                    {
                        ((IDictionary)parameters)[key] = string.Empty;
                    }
                }
            }
        }

        public static void AutoTrimTextBox(TextBox textBox)
        {
            if (textBox == null)
            {
                throw new ArgumentNullException("textBox");
            }

            // The first replace drops leading spaces, the second trailing ones: "  abc  " becomes
            // "abc  " and then "abc". Only the space character is trimmed, a value of only spaces
            // matches neither pattern and stays as it is, and because . stops at line breaks a
            // multi-line value is left unchanged.
            textBox.Attributes.Add("onchange", "this.value = this.value.replace(/^ *([^ ].*)$/, \"$1\").replace(/^(.*[^ ]) *$/, \"$1\");");
        }

        public static void AutoPostBackFileUpload(FileUpload fileUpload)
        {
            if (fileUpload == null)
            {
                throw new ArgumentNullException("fileUpload");
            }

            // Submits the form as soon as a file is chosen, so the upload is posted without a
            // button. Page.Form must exist, and its ClientID is used as a script global name.
            // Calling submit() from script does not fire the form's onsubmit, so statements added
            // with RegisterOnSubmitStatement, such as the watermark clearing, do not run on this
            // post.
            fileUpload.Attributes.Add("onchange", fileUpload.Page.Form.ClientID + ".submit();");
        }
    }
}
