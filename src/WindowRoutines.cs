using System;
using System.Collections;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.ServiceProcess;
using System.Text;
using System.Web;
using System.Windows.Forms;

namespace Klasses
{
    /// <summary>
    /// Routines concerning window and window controls.
    /// </summary>
    public static class WindowRoutines
    {

        #region Text Box Filesystem Browse Routines

        /// <summary>
        /// Shows a <see cref="System.Windows.Forms.FolderBrowserDialog"/>
        /// for a <see cref="System.Windows.Forms.Control"/> 
        /// </summary>
        /// <param name="textBox">The control whose Text property will be
        /// used to set the reading of the dialog.</param>
        /// <returns>True if user clicked, and the textbox is filled
        /// with a new folder name. False if user cancelled.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when <c>textBox</c> is null.</exception>
        public static bool BrowseFolderForTextBox(Control textBox)
        {
            if (textBox == null)
            {
                throw new ArgumentNullException("textBox");
            }

            bool browsed = false;
            
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.SelectedPath = textBox.Text;
            if (fbd.ShowDialog() == DialogResult.OK)
            {
                textBox.Text = fbd.SelectedPath;
                browsed = true;
            }
            fbd.Dispose();

            return browsed;
        }

        /// <summary>
        /// Gets the selected control among a group of
        /// <see cref="System.Windows.Forms.RadioButton"/>
        /// controls.
        /// </summary>
        /// <param name="parent">A control containing several
        /// <see cref="System.Windows.Forms.RadioButton"/> controls.</param>
        /// <returns>The <see cref="System.Windows.Forms.RadioButton"/>
        /// control that is selected.</returns>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when <c>parent</c> is null.</exception>
        public static RadioButton GetSelectedRadioButton(Control parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            RadioButton ret = null;

            // Stops at the first checked button, and only direct children are searched, so buttons
            // inside nested containers are ignored.
            for (int i = 0; i < parent.Controls.Count && ret == null; i++)
            {
                if (parent.Controls[i] is RadioButton)
                {
                    if (((RadioButton)(parent.Controls[i])).Checked)
                    {
                        ret = ((RadioButton)(parent.Controls[i]));
                    }
                }
            }
            
            return ret;
        }

        /// <summary>
        /// Sets the selected control among a group of
        /// <see cref="System.Windows.Forms.RadioButton"/>
        /// controls.
        /// </summary>
        /// <param name="parent">A control containing several
        /// <see cref="System.Windows.Forms.RadioButton"/> controls.</param>
        /// <param name="radioButton">The <see cref="System.Windows.Forms.RadioButton"/>
        /// to select.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when the <c>parent</c> or <c>radioButton</c> is null.</exception>
        public static void SetSelectedRadioButton(Control parent, RadioButton radioButton)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            if (radioButton == null)
            {
                throw new ArgumentNullException("radioButton");
            }

            for (int i = 0; i < parent.Controls.Count; i++)
            {
                if (parent.Controls[i] is RadioButton)
                {
                    RadioButton cur = ((RadioButton)(parent.Controls[i]));
                    // Every other radio button among the direct children is unchecked.
                    cur.Checked = cur == radioButton;
                }
            }
        }

        /// <summary>
        /// Sets the selected value of a <see cref="System.Windows.Forms.ComboBox"/>.
        /// </summary>
        /// <param name="comboBox">The Combo Box control to search.</param>
        /// <param name="text">The text to search for.</param>
        /// <remarks>
        /// Performs an exhaustive string-based search 
        /// through the items of the combo box until the
        /// text is found. If text is not found, the text
        /// is set in the edit area of the combo box and
        /// no item is selected. Otherwise, it is selected.
        /// </remarks>
        /// <exception cref="ArgumentNullException">Thrown when 
        /// <c>comboBox</c> or <c>text</c> are null.</exception>
        public static void SetComboBoxText(ComboBox comboBox, string text)
        {
            if (comboBox == null)
            {
                throw new ArgumentNullException("comboBox");
            }

            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            object objFound = null;

            for (int i = 0; i < comboBox.Items.Count && objFound == null; i++)
            {
                if (comboBox.Items[i] is DataRowView)
                {
                    DataRowView drv  = (DataRowView)comboBox.Items[i];                    
                    // Data-bound rows are matched on the DisplayMember column; other items are
                    // matched by ToString, and the comparison is case sensitive.
                    if (drv[comboBox.DisplayMember].ToString() == text)
                    {
                        objFound = drv;
                    }
                }
                else
                {
                    if (comboBox.Items[i].ToString() == text)
                    {
                        objFound = comboBox.Items[i];
                    }
                }
            }

            if (objFound != null)
            {
                comboBox.SelectedItem = objFound;
            }
            else
            {
                // Clearing the selection first keeps a previous selection from overriding the free
                // text.
                comboBox.SelectedIndex = -1;
                comboBox.Text = text;
            }           
        }
        #endregion
                
        #region Menu routines
        /// <summary>
        /// Enables or disables all the menu items in a menu.
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown when
        /// <c>menu</c> is null.</exception>
        public static void SetMenuEnabled(Menu menu, bool value)
        {
            if (menu == null)
            {
                throw new ArgumentNullException("menu");
            }

            // Only top-level items change; submenus keep their own state.
            foreach (MenuItem mnu in menu.MenuItems)
            {
                mnu.Enabled = value;
            }
        }
        #endregion

        #region DataGrid manipulation routines
        /// <summary>
        /// Sets whether or not clients can add new row to grid.
        /// </summary>
        public static void SetDataGridAllowNew(DataGrid dataGrid, bool value)
        {
            if (dataGrid != null)
            {
                CurrencyManager cm =
                    (CurrencyManager)
                    dataGrid.BindingContext[dataGrid.DataSource];
                // The cast assumes the grid is bound to a DataView-backed source such as a
                // DataTable.
                DataView dv = (DataView)cm.List;
                dv.AllowNew = value;
            }
        }
        
        /// <summary>
        /// Retrieves an enumerator for a <see cref="System.Windows.Forms.DataGrid"/>.
        /// </summary>
        /// <param name="dataGrid">The <see
        /// cref="System.Windows.Forms.DataGrid"/> to retrieve an enumerator for.</param>
        /// <returns>An <see cref="System.Collections.IEnumerator"/> instance that enumerates
        /// the <see cref="System.Windows.Forms.DataGrid"/> rows.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when <c>dataGrid</c> is null.</exception>
        public static IEnumerator GetDataGridDataViewEnumerator(DataGrid dataGrid)
        {
            if (dataGrid == null)
            {
                throw new ArgumentNullException("dataGrid");
            }
            
            IEnumerator en = null;

            if (dataGrid.DataSource != null)
            {
                CurrencyManager cm = (CurrencyManager)dataGrid.BindingContext[dataGrid.DataSource];
                DataView dv = (DataView)cm.List;
                en = dv.GetEnumerator();
            }

            return en;
        }

        /// <summary>
        /// Copies the <see cref="System.Windows.Forms.DataGrid"/> settings to a <see cref="System.Windows.Forms.DataGridTableStyle"/>.
        /// </summary>
        /// <param name="dataGrid">The <see cref="System.Windows.Forms.DataGrid"/> whose settings will be copied.</param>
        /// <param name="tableStyle">The <see cref="System.Windows.Forms.DataGridTableStyle"/> to copy the <see
        /// cref="System.Windows.Forms.DataGrid"/> settings to. This instance is modified by this call.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when <c>dataGrid</c> or <c>tableStyle</c> is null.</exception>
        public static void CopyDefaultDataGridStyle(DataGrid dataGrid, DataGridTableStyle tableStyle)
        {
            if (dataGrid == null)
            {
                throw new ArgumentNullException("dataGrid");
            }

            if (tableStyle == null)
            {
                throw new ArgumentNullException("tableStyle");
            }

            tableStyle.AlternatingBackColor = dataGrid.AlternatingBackColor;
            tableStyle.BackColor = dataGrid.BackColor;
            tableStyle.ReadOnly = dataGrid.ReadOnly;
            tableStyle.HeaderForeColor = dataGrid.HeaderForeColor;
            tableStyle.HeaderBackColor = dataGrid.HeaderBackColor;
            tableStyle.HeaderFont = dataGrid.HeaderFont;
            tableStyle.GridLineColor = dataGrid.GridLineColor;
        }

        /// <summary>
        /// Gets the current <see cref="System.Windows.Forms.DataGridTableStyle"/>
        /// that the <see cref="System.Windows.Forms.DataGrid"/> is set
        /// to.
        /// </summary>
        /// <returns>The <see cref="System.Windows.Forms.DataGridTableStyle"/>
        /// that the current <see cref="System.Windows.Forms.DataGrid"/> is set
        /// to, or null if not found.</returns>
        public static DataGridTableStyle GetCurrentDataGridTableStyle(DataGrid dg)
        {
            DataGridTableStyle ret = null;
            if (dg != null && dg.DataSource != null && (dg.DataSource is DataTable || dg.DataSource is DataView))
            {
                DataTable dt = dg.DataSource is DataView ? ((DataView)dg.DataSource).Table : (DataTable)dg.DataSource;
                // The table style is found by the DataTable's name, also for a grid bound to one
                // of its views, so a style under another mapping name is not found.
                if (dg.TableStyles.Contains(dt.TableName))
                {
                    ret = dg.TableStyles[dt.TableName];
                }
            }
            return ret;
        }
        #endregion

        #region Control Routines

        /// <summary>
        /// Sets the <see cref="System.Windows.Forms.Control.Enabled"/>
        /// properties of a group of controls.
        /// </summary>
        /// <param name="value">The value to set the 
        /// <see cref="System.Windows.Forms.Control.Enabled"/>
        /// properties.</param>
        /// <param name="controls">The controls to set the properties
        /// of.</param>        
        public static void SetControlsEnabled(bool value, params Control[] controls)
        {
            if (controls != null)
            {
                foreach (Control ctrl in controls)
                {
                    ctrl.Enabled = value;
                }
            }
        }

        /// <summary>
        /// Sets the <see cref="System.Windows.Forms.Control.Text"/>
        /// properties of a group of 
        /// <see cref="System.Windows.Forms.TextBox"/> controls.
        /// </summary>
        /// <param name="text">The text to set the 
        /// <see cref="System.Windows.Forms.Control.Text"/>
        /// properties.</param>
        /// <param name="controls">The controls to set the properties
        /// of.</param>        
        public static void SetTextBoxesText(string text, params Control[] controls)
        {
            if (controls != null)
            {
                foreach (Control ctrl in controls)
                {
                    TextBox txt = ctrl as TextBox;
                    if (txt != null)
                    {
                        txt.Text = text;
                    }
                }
            }
        }
        
        /// <summary>
        /// Searches for the first control with the specified <c>name</c> using
        /// depth-first search, searching this and all its children.
        /// </summary>
        /// <param name="parent">The parent control to search.</param>
        /// <param name="name">The name of the control to search for.</param>
        /// <returns>The first control found using depth-first search, or null if not found.</returns>
        public static Control FindFirstControl(Control parent, string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            Control ret = null;
            // Controls.Find with true searches all descendants, and the first match is returned.
            Control[] ctrls = parent.Controls.Find(name, true);

            if (ctrls != null && ctrls.Length > 0)
            {
                ret = ctrls[0];
            }

            return ret;
        }        
        #endregion        

        #region Data Grid Routines
        #region CSV
        /// <summary>
        /// Saves a <see cref="System.Windows.Forms.DataGrid"/>'s contents
        /// to a CSV file.
        /// </summary>
        /// <param name="dataGrid">The datagrid to save.</param>
        /// <param name="bindingContext">The binding context owning 
        /// the <see cref="System.Windows.Forms.DataGrid"/>'s
        /// <see cref="System.Windows.Forms.DataGrid.DataSource"/>.</param>
        /// <param name="textWriter">The text writer to write to.</param>
        public static void SaveDataGridToCsv(DataGrid dataGrid,
            BindingContext bindingContext,
            TextWriter textWriter)
        {
            if (dataGrid == null)
            {
                throw new ArgumentNullException("dataGrid");
            }

            if (bindingContext == null)
            {
                throw new ArgumentNullException("bindingContext");
            }

            if (textWriter == null)
            {
                throw new ArgumentNullException("textWriter");
            }

            // Get an enumerator for the data set.
            CurrencyManager cmMaster = (CurrencyManager)bindingContext[dataGrid.DataSource];
            DataView dvMaster = (DataView)cmMaster.List;
            IEnumerator enMaster = dvMaster.GetEnumerator();
            
            // Get the current table style being displayed.
            DataGridTableStyle ts = GetCurrentDataGridTableStyle(dataGrid);            
            DataTable dt = null;

            // Build header line.
            StringBuilder sb = null;
            if (ts != null)
            {
                sb = new StringBuilder();
                foreach (DataGridColumnStyle colStyle in ts.GridColumnStyles)
                {
                    StringRoutines.DaisyChain(
                        sb, "\"" +
                        StringRoutines.AddCsvQuotes(colStyle.HeaderText) + "\"", ",");

                }
                textWriter.WriteLine(sb.ToString());
            }
            else
            {
                // no table style
                sb = new StringBuilder();
                // Without a table style the columns come from the table behind the bound view.
                dt = dvMaster.Table;
                foreach (DataColumn col in dt.Columns)
                {
                    StringRoutines.DaisyChain(
                        sb, "\"" + 
                        StringRoutines.AddCsvQuotes(col.ColumnName) + "\"", ",");
                }
                textWriter.WriteLine(sb.ToString());
            }
                       

            while (enMaster.MoveNext())
            {
                // Lets the UI keep responding during a long export, but it also allows other
                // events to run partway through the write.
                Application.DoEvents();
                DataRowView drvCurrent = (DataRowView)enMaster.Current;
                sb = new StringBuilder();
                if (ts != null)
                {                    
                    // with table style
                    foreach (DataGridColumnStyle colStyle in ts.GridColumnStyles)
                    {
                        // A column style mapped to a missing column writes an empty field so the
                        // row keeps the header's column count.
                        if (!drvCurrent.Row.Table.Columns.Contains(colStyle.MappingName))
                        {
                            StringRoutines.DaisyChain(sb, "\"\"", ",");
                            continue;
                        }

                        if (Convert.IsDBNull(drvCurrent.Row[colStyle.MappingName]))
                        {
                            // DBNull is written as the column style's NullText, matching what the
                            // grid shows.
                            StringRoutines.DaisyChain(
                                sb, "\"" +
                                StringRoutines.AddCsvQuotes(colStyle.NullText) + "\"", ",");
                        }
                        else if (drvCurrent.Row[colStyle.MappingName] == null)
                        {
                            StringRoutines.DaisyChain(sb, "\"\"", ",");
                        }
                        else
                        {
                            StringRoutines.DaisyChain(
                                sb, "\"" +
                                StringRoutines.AddCsvQuotes(
                                drvCurrent.Row[colStyle.MappingName].ToString()) + "\"", ",");
                        }
                    }
                }
                else
                {
                    // no table style
                    foreach (DataColumn col in dt.Columns)
                    {
                        if (Convert.IsDBNull(drvCurrent.Row[col]) ||
                            drvCurrent.Row[col] == null)
                        {
                            StringRoutines.DaisyChain(sb, "\"\"", ",");
                        }
                        else
                        {
                            StringRoutines.DaisyChain(
                                sb, "\"" +
                                StringRoutines.AddCsvQuotes(
                                drvCurrent.Row[col].ToString()) + "\"", ",");
                        }
                    }
                }               

                textWriter.WriteLine(sb.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Retrieves the index of the <see cref="System.Windows.Forms.DataGridViewColumn"/>
        /// bound to a data property.
        /// </summary>
        /// <param name="dataGridView">The <see cref="System.Windows.Forms.DataGridView"/> to
        /// search in.</param>
        /// <param name="mappingName">The data property name of the
        /// <see cref="System.Windows.Forms.DataGridViewColumn"/> whose index to find.</param>
        /// <returns>Index of the <see cref="System.Windows.Forms.DataGridViewColumn"/>, or -1 if
        /// not found.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when 
        /// <c>dataGridView</c> or <c>mappingName</c> are null.</exception>
        public static int GetDataGridViewCellIndex(DataGridView dataGridView,
            string mappingName)
        {
            if (dataGridView == null)
            {
                throw new ArgumentNullException("dataGridView");
            }

            if (mappingName == null)
            {
                throw new ArgumentNullException("mappingName");
            }

            int index = -1;
            // With several matching columns the last one wins.
            foreach (DataGridViewColumn dgvc in dataGridView.Columns)
            {
                if (dgvc.DataPropertyName == mappingName)
                {
                    index = dgvc.Index;
                }
            }

            return index;
        }
        #endregion        

        #region Simple System-Interaction Routines

        #region File Browsing and Saving Routines
        /// <summary>
        /// Prompts the user for opening a file for a text box.
        /// </summary>
        /// <param name="textBox">The text box whose contents shall
        /// be the initial filename of the file browsing prompt.</param>
        /// <param name="filter">The filters of the browse box.</param>
        /// <returns>Whether or not the user hit an OK button.</returns>
        public static bool OpenFileForTextBox(Control textBox, string filter)
        {
            if (textBox == null)
            {
                throw new ArgumentNullException("textBox");
            }

            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }

            bool ret = false;

            OpenFileDialog ofd = new OpenFileDialog();
            ofd.FileName = textBox.Text;

            // An empty filter leaves the dialog's default filter as it is.
            if (filter.Length > 0)
            {
                ofd.Filter = filter;
            }

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                textBox.Text = ofd.FileName;
                ret = true;
            }
            ofd.Dispose();

            return ret;
        }

        /// <summary>
        /// Prompts the user for saving a file for a text box.
        /// </summary>
        /// <param name="textBox">The text box whose contents shall
        /// be the initial filename of the file saving prompt.</param>        
        /// <param name="filter">The filters of the save box.</param>
        /// <returns>Whether or not the user hit an OK button.</returns>
        public static bool SaveFileForTextBox(Control textBox, string filter)
        {
            if (textBox == null)
            {
                throw new ArgumentNullException("textBox");
            }

            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }

            bool ret = false;

            SaveFileDialog sfd = new SaveFileDialog();
            sfd.FileName = textBox.Text;

            // An empty filter leaves the dialog's default filter as it is.
            if (filter.Length > 0)
            {
                sfd.Filter = filter;
            }

            if (sfd.ShowDialog() == DialogResult.OK)
            {
                textBox.Text = sfd.FileName;
                ret = true;
            }
            sfd.Dispose();

            return ret;
        }
        #endregion
        #endregion

    }
}
