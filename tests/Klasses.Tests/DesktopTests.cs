/*
 * Drives the library's Windows Forms dialogs and helpers on the test thread and checks what they
 * show and return. Drive carries every interactive test: it starts a dialog or message loop and,
 * from a timer on the same thread, runs steps in order, calling a step again on the next tick
 * until it returns true. So each test is a list of checks made while the UI is live. Click,
 * ModalOver and ButtonOf let steps press buttons and find the dialog a click opened. The later
 * tests run external commands with a WaitBox, browse a temp folder with file and folder dialogs,
 * and write event log entries to a folder named by an environment variable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Klasses.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one after another. These tests share Application.OpenForms
    /// and the screen.
    /// </summary>
    [Collection("Alone")]
    public class DesktopTests
    {
        /// <summary>
        /// Runs start, which shows a dialog or runs a message loop, while a timer on the same
        /// thread takes the steps in turn; a step that returns false is tried again on the next
        /// tick.
        /// </summary>
        private static void Drive(Action start, params Func<bool>[] steps)
        {
            // Steps run strictly in order; a step leaves the queue only after it returns true.
            Queue<Func<bool>> queue = new Queue<Func<bool>>(steps);
            // Only the first exception is kept, so a later one caused by closing the forms cannot
            // hide it.
            Exception failure = null;
            int ticks = 0;
            using (Timer timer = new Timer())
            {
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    try
                    {
                        // 300 ticks of 50 ms is about 15 seconds. Past that, the test fails with
                        // the number of steps left and with each open form's title and, for Mono's
                        // message box, its text read from the private msgbox_text field.
                        if (++ticks > 300)
                        {
                            throw new TimeoutException(queue.Count + " steps left; open: " +
                                string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.Text + " " + f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f))));
                        }
                        // A step that returns false stays at the head of the queue and is called
                        // again on the next tick. Once the queue is empty, ticks do nothing until
                        // start returns.
                        if (queue.Count > 0 && queue.Peek()())
                        {
                            queue.Dequeue();
                        }
                    }
                    catch (Exception e)
                    {
                        failure = failure ?? e;
                        // Closing every open form, newest first so dialogs go before their owners,
                        // ends the loop that start is running, so Drive returns and rethrows.
                        foreach (Form form in Application.OpenForms.Cast<Form>().Reverse().ToArray())
                        {
                            form.Close();
                        }
                    }
                };
                timer.Start();
                // start blocks in its own modal or message loop, and that loop is what lets the
                // timer tick; the timer is disposed as soon as start returns.
                start();
            }
            if (failure != null)
            {
                // Rethrown on the test thread, so xUnit reports the step's own assertion failure.
                throw failure;
            }
            // If start returns with steps still queued, for example because a dialog closed early,
            // the test fails here.
            Assert.Empty(queue);
        }

        private static Form ModalOver(Form owner)
        {
            // Takes the newest open modal form other than owner, such as a message box a click
            // opened; with owner null, any modal form matches.
            return Application.OpenForms.Cast<Form>().LastOrDefault(f => f != owner && f.Modal);
        }

        /// <summary>
        /// Clicks once the current tick has ended, so that a dialog the click opens runs its own
        /// loop outside the tick: a timer does not tick again while its handler runs.
        /// </summary>
        private static void Click(Button button)
        {
            button.BeginInvoke((Action)button.PerformClick);
        }

        private static Button ButtonOf(Control parent, string text)
        {
            // Single throws unless exactly one direct child button carries that text, so a step
            // cannot press the wrong button.
            return parent.Controls.OfType<Button>().Single(b => b.Text == text);
        }

        [Fact]
        public void InputBoxReturnsTheTypedText()
        {
            InputBox box = new InputBox();
            bool ok = false;
            // The assertions show the argument order: title, caption, default text.
            // ExecuteInputBox returns true when OK closes the box.
            Drive(() => ok = box.ExecuteInputBox("Customer", "Please enter the customer's name:", "nobody"),
                () =>
                {
                    TextBox text = box.Controls.OfType<TextBox>().Single();
                    Assert.Equal("nobody", text.Text);
                    Assert.Equal("Please enter the customer's name:", box.Caption);
                    Assert.Equal("Customer", box.Text);
                    text.Text = "Ada";
                    Click(ButtonOf(box, "OK"));
                    return true;
                });
            Assert.True(ok);
            Assert.Equal("Ada", box.InputText);
        }

        [Theory]
        [InlineData("Cancel")]
        [InlineData("close")]
        public void InputBoxCancelAndCloseReturnFalse(string how)
        {
            InputBox box = new InputBox();
            bool ok = true;
            // Typed text must not matter: both Cancel and closing the window must make
            // ExecuteInputBox return false.
            Drive(() => ok = box.ExecuteInputBox("Customer", "Name:", ""),
                () =>
                {
                    box.Controls.OfType<TextBox>().Single().Text = "typed";
                    if (how == "close")
                    {
                        box.Close();
                    }
                    else
                    {
                        Click(ButtonOf(box, how));
                    }
                    return true;
                });
            Assert.False(ok);
        }

        [Fact]
        public void InputBoxRefusesAnEmptyValueAndTrims()
        {
            // With these constructor arguments, the box refuses input that is blank once trimmed
            // and returns the trimmed text, as the later steps check.
            InputBox box = new InputBox(false, true);
            box.EmptyValueError = "A name is needed.";
            bool ok = false;
            Form messageBox = null;
            Drive(() => ok = box.ExecuteInputBox("Customer", "Name:", ""),
                () =>
                {
                    // A short caption leaves the form wide enough for OK and Cancel.
                    Button okButton = ButtonOf(box, "OK");
                    Assert.InRange(okButton.Left, 0, box.ClientSize.Width - okButton.Width);
                    // Three spaces count as empty, so OK opens an error message instead of closing
                    // the box.
                    box.Controls.OfType<TextBox>().Single().Text = "   ";
                    Click(okButton);
                    return true;
                },
                () => (messageBox = ModalOver(box)) != null,
                () =>
                {
                    // The message box comes up a tick or more after the click, so the step before
                    // waits for it. Its title repeats the input box's title, and its text, read
                    // from Mono's private msgbox_text field, is EmptyValueError.
                    Assert.Equal("Customer", messageBox.Text);
                    FieldInfo text = messageBox.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    Assert.Equal("A name is needed.", text.GetValue(messageBox));
                    Click(ButtonOf(messageBox, "OK"));
                    return true;
                },
                () =>
                {
                    // Dismissing the error leaves the input box open for another try; this time
                    // the surrounding spaces are trimmed off.
                    Assert.True(box.Visible);
                    box.Controls.OfType<TextBox>().Single().Text = "  Ada  ";
                    Click(ButtonOf(box, "OK"));
                    return true;
                });
            Assert.True(ok);
            Assert.Equal("Ada", box.InputText);
        }

        [Fact]
        public void ProgressBoxShowsProgressAndDisablesItsParent()
        {
            Form parent = new Form();
            ProgressBox box = null;
            // Application.Run gives the parent a message loop. The ProgressBox is shown modeless
            // from a step, so the timer keeps ticking while it is open.
            Drive(() => Application.Run(parent),
                () =>
                {
                    // The checks in the next step show the argument order: owner, title, minimum,
                    // maximum, label text.
                    box = new ProgressBox(parent, "Copying", 0, 10, "Copying files");
                    box.Show();
                    return true;
                },
                () =>
                {
                    // The parent stays disabled while the box is up and is enabled again once the
                    // box closes, as the last step checks.
                    Assert.False(parent.Enabled);
                    Assert.Equal("Copying", box.Text);
                    Assert.Equal("Copying files", box.Controls.OfType<Label>().Single().Text);
                    ProgressBar bar = box.Controls.OfType<ProgressBar>().Single();
                    Assert.Equal(new[] { 0, 10, 0 }, new[] { bar.Minimum, bar.Maximum, bar.Value });
                    box.Increment();
                    box.Increment();
                    Assert.Equal(2, box.Progress);
                    Assert.False(box.Canceled);
                    // Cancel only sets Canceled. The box stays visible until code closes it, so a
                    // running job can check the flag and stop itself.
                    ButtonOf(box, "Cancel").PerformClick();
                    Assert.True(box.Canceled);
                    Assert.True(box.Visible);
                    box.Close();
                    return true;
                },
                () =>
                {
                    Assert.True(parent.Enabled);
                    parent.Close();
                    return true;
                });
        }

        private static bool IsRunning(string commandLine)
        {
            // pgrep -f matches against full command lines and exits with 0 when at least one
            // process matches. Reading the output to the end before waiting keeps a full pipe from
            // blocking the child.
            Process pgrep = Process.Start(new ProcessStartInfo("pgrep", "-f \"" + commandLine + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            pgrep.StandardOutput.ReadToEnd();
            pgrep.WaitForExit();
            return pgrep.ExitCode == 0;
        }

        [Fact]
        public void WaitBoxFollowsItsCaptionAndCancelsAWait()
        {
            WaitBox box = new WaitBox("Working...");
            Drive(() => box.ShowDialog(),
                () =>
                {
                    Label caption = box.Controls.OfType<Label>().Single();
                    PictureBox spinner = box.Controls.OfType<PictureBox>().Single();
                    Button cancel = ButtonOf(box, "Cancel");
                    Assert.Equal("Working...", caption.Text);
                    Assert.Equal("Working...", box.WaitText);
                    int width = box.Width;
                    int height = box.Height;
                    // A longer two-line caption grows the box to fit. The width becomes the
                    // label's preferred width plus 32, and the spinner and Cancel button move down
                    // below the label while staying inside the client area.
                    box.WaitText = "Copying every file of the project to the backup disk\nand then checking each copy";
                    Assert.Equal(caption.PreferredSize.Width + 32, box.Width);
                    Assert.True(box.Width > width);
                    Assert.True(box.Height > height);
                    Assert.True(spinner.Top > caption.Bottom);
                    Assert.True(cancel.Top > spinner.Bottom);
                    Assert.True(cancel.Bottom < box.ClientSize.Height);
                    Assert.InRange(cancel.Left, 0, box.ClientSize.Width - cancel.Width);
                    Assert.False(box.Canceled);
                    cancel.PerformClick();
                    Assert.True(box.Canceled);
                    box.Close();
                    return true;
                });

            Stopwatch clock = Stopwatch.StartNew();
            // RunCommand returns as soon as the process starts: well under 2 seconds later, the
            // 3.25-second sleep is still running. The odd durations give each sleep its own
            // command line for pgrep to find.
            SystemRoutines.RunCommand("/bin/sleep", "3.25", "");
            Assert.True(clock.ElapsedMilliseconds < 2000);
            Assert.True(IsRunning("sleep 3.25"));

            WaitBox waiting = new WaitBox();
            waiting.Show();
            clock = Stopwatch.StartNew();
            // With a WaitBox, RunCommandAndWait blocks until the command exits, so about 600 ms
            // pass and the process is gone afterwards.
            SystemRoutines.RunCommandAndWait("/bin/sleep", "0.6", "", waiting);
            Assert.True(clock.ElapsedMilliseconds >= 550);
            Assert.False(IsRunning("sleep 0.6"));

            clock = Stopwatch.StartNew();
            // Pressing Cancel on the WaitBox makes RunCommandAndWait return long before the
            // 9.75-second sleep ends, and the command is left running, not killed.
            Drive(() => SystemRoutines.RunCommandAndWait("/bin/sleep", "9.75", "", waiting),
                () =>
                {
                    Click(ButtonOf(waiting, "Cancel"));
                    return true;
                });
            Assert.True(clock.ElapsedMilliseconds < 5000);
            Assert.True(IsRunning("sleep 9.75"));
            waiting.Close();
            waiting.Dispose();
        }

        private static void AssertNear(Color expected, Color actual)
        {
            // Each channel may differ by at most 15; the failure message shows the colour that was
            // actually read.
            Assert.True(Math.Abs(expected.R - actual.R) < 16 && Math.Abs(expected.G - actual.G) < 16 && Math.Abs(expected.B - actual.B) < 16, actual.ToString());
        }

        [Fact]
        public void GradientPanelPaintsFromStartToEndColor()
        {
            Form form = new Form();
            GradientPanel panel = new GradientPanel();
            panel.StartColor = Color.Red;
            panel.EndColor = Color.Blue;
            panel.Size = new Size(120, 60);
            GradientPanel second = new GradientPanel();
            second.StartColor = Color.Lime;
            second.EndColor = Color.Lime;
            second.Bounds = new Rectangle(130, 0, 60, 60);
            form.Controls.AddRange(new Control[] { panel, second });
            int paints = 0;
            panel.Paint += delegate { paints++; };
            Stopwatch idle = new Stopwatch();
            Drive(() => Application.Run(form),
                () =>
                {
                    // Once the form is visible, the paint count is reset and the idle clock
                    // starts; the next step waits half a second of ticks before counting.
                    idle.Start();
                    paints = 0;
                    return form.Visible;
                },
                () => idle.ElapsedMilliseconds > 500,
                () =>
                {
                    // Idle, the panel paints a handful of times at most, and both panels show.
                    Assert.InRange(paints, 0, 5);
                    // Copies the form's client area from the screen, so the panels must be on
                    // screen and not covered by another window.
                    using (Bitmap screen = new Bitmap(form.ClientSize.Width, form.ClientSize.Height))
                    {
                        using (Graphics g = Graphics.FromImage(screen))
                        {
                            g.CopyFromScreen(form.PointToScreen(Point.Empty), Point.Empty, screen.Size);
                        }
                        // Red at the top-left, blue at the bottom-right and a red value of 100 to
                        // 155 in the middle show a blend between the two colours. The second panel
                        // has two equal colours, so it is solid lime.
                        AssertNear(Color.Red, screen.GetPixel(1, 1));
                        AssertNear(Color.Blue, screen.GetPixel(118, 58));
                        Assert.InRange(screen.GetPixel(60, 30).R, 100, 155);
                        AssertNear(Color.Lime, screen.GetPixel(160, 30));
                    }
                    // A new colour replaces the bitmap and releases the old one; a collapsed panel
                    // takes a colour too.
                    Image replaced = panel.BackgroundImage;
                    panel.StartColor = Color.Lime;
                    AssertNear(Color.Lime, ((Bitmap)panel.BackgroundImage).GetPixel(0, 0));
                    // System.Drawing throws ArgumentException when a property of a disposed image
                    // is read, which is how the release is observed.
                    Assert.Throws<ArgumentException>(() => replaced.Width);
                    // Setting a colour on a zero-height panel must not throw. The resize must
                    // rebuild the first panel's bitmap at 200 by 80, which the next step waits
                    // for.
                    second.Height = 0;
                    second.EndColor = Color.Blue;
                    panel.Size = new Size(200, 80);
                    return true;
                },
                () => panel.BackgroundImage.Size == new Size(200, 80),
                () =>
                {
                    form.Close();
                    return true;
                });
        }

        [Fact]
        public void WindowRoutinesOnAForm()
        {
            Form form = new Form();
            GroupBox group = new GroupBox();
            RadioButton first = new RadioButton(), second = new RadioButton(), nested = new RadioButton();
            Panel inner = new Panel();
            inner.Controls.Add(nested);
            group.Controls.AddRange(new Control[] { first, second, inner });
            DataTable towns = new DataTable("towns");
            towns.Columns.Add("id", typeof(int));
            towns.Columns.Add("name", typeof(string));
            towns.Rows.Add(1, "Paris");
            towns.Rows.Add(2, "Lyon");
            // The DBNull name in row 3 shows how a null field is written to CSV.
            towns.Rows.Add(3, DBNull.Value);
            ComboBox bound = new ComboBox { DataSource = towns, DisplayMember = "name", ValueMember = "id" };
            ComboBox plain = new ComboBox();
            plain.Items.AddRange(new object[] { "red", "green" });
            DataGrid grid = new DataGrid { DataSource = towns };
            DataGridView view = new DataGridView { AutoGenerateColumns = false };
            view.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "id" });
            view.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "name" });
            TextBox text = new TextBox { Name = "deep" };
            Label label = new Label { Text = "label" };
            inner.Controls.Add(text);
            form.Controls.AddRange(new Control[] { group, bound, plain, grid, view, label });
            MainMenu menu = new MainMenu();
            MenuItem file = menu.MenuItems.Add("File");
            MenuItem open = file.MenuItems.Add("Open");
            form.Menu = menu;

            // The first step waits until the form is shown and the bound combo box has loaded all
            // three rows.
            Drive(() => Application.Run(form),
                () => form.Visible && bound.Items.Count == 3,
                () =>
                {
                    // No radio button starts checked. Setting second unchecks first but not
                    // nested, which lies inside a child panel, and GetSelectedRadioButton then
                    // returns second.
                    Assert.Null(WindowRoutines.GetSelectedRadioButton(group));
                    nested.Checked = true;
                    WindowRoutines.SetSelectedRadioButton(group, second);
                    Assert.Same(second, WindowRoutines.GetSelectedRadioButton(group));
                    Assert.False(first.Checked);
                    Assert.True(nested.Checked);

                    // On a bound box, matching display text selects that row, so the value becomes
                    // its id 2. Text that matches no row, like Nice, is still set as the text. On
                    // a plain list the item is selected, here index 1.
                    WindowRoutines.SetComboBoxText(bound, "Lyon");
                    Assert.Equal(2, bound.SelectedValue);
                    WindowRoutines.SetComboBoxText(bound, "Nice");
                    Assert.Equal("Nice", bound.Text);
                    WindowRoutines.SetComboBoxText(plain, "green");
                    Assert.Equal(1, plain.SelectedIndex);

                    // Only top-level menu items are disabled; Open, under File, keeps its own
                    // Enabled state.
                    WindowRoutines.SetMenuEnabled(menu, false);
                    Assert.False(file.Enabled);
                    Assert.True(open.Enabled);

                    // Looks a column up by its DataPropertyName and returns its index, or -1 when
                    // none matches.
                    Assert.Equal(1, WindowRoutines.GetDataGridViewCellIndex(view, "name"));
                    Assert.Equal(-1, WindowRoutines.GetDataGridViewCellIndex(view, "missing"));
                    // Both helpers take any number of controls. SetTextBoxesText changes only
                    // TextBoxes, so the label keeps its text.
                    WindowRoutines.SetControlsEnabled(false, plain, label);
                    Assert.False(plain.Enabled || label.Enabled);
                    WindowRoutines.SetTextBoxesText("set", text, label);
                    Assert.Equal(new[] { "set", "label" }, new[] { text.Text, label.Text });
                    // FindFirstControl searches nested children by Name, so it finds the text box
                    // inside the group's panel; a name that matches nothing gives null.
                    Assert.Same(text, WindowRoutines.FindFirstControl(form, "deep"));
                    Assert.Null(WindowRoutines.FindFirstControl(form, "none"));
                    return true;
                },
                () =>
                {
                    // AllowNew is turned off on the DataView behind the grid, which the
                    // enumerator's rows expose.
                    WindowRoutines.SetDataGridAllowNew(grid, false);
                    System.Collections.IEnumerator rows = WindowRoutines.GetDataGridDataViewEnumerator(grid);
                    Assert.True(rows.MoveNext());
                    Assert.False(((DataRowView)rows.Current).DataView.AllowNew);
                    // Without a table style, the CSV comes from the table's own columns: column
                    // names as the header, every field quoted, and DBNull written as an empty
                    // string.
                    Assert.Null(WindowRoutines.GetCurrentDataGridTableStyle(grid));
                    StringWriter noStyle = new StringWriter();
                    WindowRoutines.SaveDataGridToCsv(grid, form.BindingContext, noStyle);
                    Assert.Equal("\"id\",\"name\"\n\"1\",\"Paris\"\n\"2\",\"Lyon\"\n\"3\",\"\"\n", noStyle.ToString().Replace("\r", ""));

                    // The style is matched to the table by its MappingName towns. The grid's
                    // default colours are copied onto it so the grid keeps its look once the style
                    // is current.
                    DataGridTableStyle style = new DataGridTableStyle { MappingName = "towns" };
                    WindowRoutines.CopyDefaultDataGridStyle(grid, style);
                    Assert.Equal(grid.HeaderBackColor, style.HeaderBackColor);
                    Assert.Equal(grid.AlternatingBackColor, style.AlternatingBackColor);
                    // Once a style is current, CSV columns follow it. Headers come from
                    // HeaderText, a null name uses NullText, and a mapping name missing from the
                    // table gives an empty field. The id column is not in the style, so it is left
                    // out.
                    style.GridColumnStyles.Add(new DataGridTextBoxColumn { MappingName = "name", HeaderText = "Town", NullText = "(none)" });
                    style.GridColumnStyles.Add(new DataGridTextBoxColumn { MappingName = "gone", HeaderText = "Gone" });
                    grid.TableStyles.Add(style);
                    Assert.Same(style, WindowRoutines.GetCurrentDataGridTableStyle(grid));
                    StringWriter styled = new StringWriter();
                    WindowRoutines.SaveDataGridToCsv(grid, form.BindingContext, styled);
                    Assert.Equal("\"Town\",\"Gone\"\n\"Paris\",\"\"\n\"Lyon\",\"\"\n\"(none)\",\"\"\n", styled.ToString().Replace("\r", ""));
                    // Bound through a sorted DataView, the grid still finds the style by the
                    // table's name, and the CSV follows the view's descending id order.
                    grid.DataSource = new DataView(towns, "", "id DESC", DataViewRowState.CurrentRows);
                    Assert.Same(style, WindowRoutines.GetCurrentDataGridTableStyle(grid));
                    StringWriter fromView = new StringWriter();
                    WindowRoutines.SaveDataGridToCsv(grid, form.BindingContext, fromView);
                    Assert.Equal("\"Town\",\"Gone\"\n\"(none)\",\"\"\n\"Lyon\",\"\"\n\"Paris\",\"\"\n", fromView.ToString().Replace("\r", ""));
                    form.Close();
                    return true;
                });
        }

        [Fact]
        public void FileAndFolderDialogsFillTheTextBox()
        {
            // Mono's file dialog falls back to the desktop folder when the folder it remembers is
            // gone, and stops on a message when that is missing too.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            // A unique temp folder with one file gives the dialogs a known place to browse; the
            // finally block deletes it whatever the outcome.
            string folder = Path.Combine(Path.GetTempPath(), "klasses-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string existing = Path.Combine(folder, "a.txt");
            File.WriteAllText(existing, "x");
            try
            {
                TextBox box = new TextBox();
                Form dialog = null;
                // With a null owner, ModalOver returns any modal form, which here is the file or
                // folder dialog.
                Func<bool> shown = () => (dialog = ModalOver(null)) != null;
                Func<string, string, Func<bool>> typeAndPress = (fileName, button) => () =>
                {
                    // Types a full path into the file name box and presses the named button. The
                    // box is picked as the only plain ComboBox set to DropDown, which skips
                    // subclasses and drop-down lists.
                    dialog.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
                    Click(ButtonOf(dialog, button));
                    return true;
                };

                bool result = false;
                // Open returns true and puts the chosen path into the text box; the filter uses
                // the description|pattern form.
                Drive(() => result = WindowRoutines.OpenFileForTextBox(box, "Text files|*.txt"), shown, typeAndPress(existing, "Open"));
                Assert.True(result);
                Assert.Equal(existing, box.Text);

                string created = Path.Combine(folder, "new.txt");
                // The Save dialog accepts a file that does not exist yet and puts its path into
                // the box.
                Drive(() => result = WindowRoutines.SaveFileForTextBox(box, ""), shown, typeAndPress(created, "Save"));
                Assert.True(result);
                Assert.Equal(created, box.Text);

                // Cancel returns false and leaves the text box as it was.
                Drive(() => result = WindowRoutines.OpenFileForTextBox(box, ""), shown, () => { Click(ButtonOf(dialog, "Cancel")); return true; });
                Assert.False(result);
                Assert.Equal(created, box.Text);

                Drive(() => result = WindowRoutines.BrowseFolderForTextBox(box), shown,
                    () =>
                    {
                        TreeView tree = dialog.Controls.OfType<TreeView>().Single();
                        TreeNode node = tree.Nodes[0];
                        node.Expand();
                        node = node.Nodes.Cast<TreeNode>().Single(n => (string)n.Tag == "MyComputer://");
                        node.Expand();
                        node = node.Nodes.Cast<TreeNode>().Single(n => (string)n.Tag == "/");
                        foreach (string part in folder.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            node.Expand();
                            node = node.Nodes.Cast<TreeNode>().Single(n => n.Text == part);
                        }
                        tree.SelectedNode = node;
                        Click(ButtonOf(dialog, "OK"));
                        return true;
                    });
                Assert.True(result);
                Assert.Equal(folder, box.Text);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void EventLogEntriesAreWrittenAndReadBack()
        {
            string folder = Path.Combine(Path.GetTempPath(), "klasses-eventlog-" + Guid.NewGuid().ToString("N"));
            // Setting MONO_EVENTLOG_TYPE to local: followed by a folder makes Mono's EventLog keep
            // its entries as files in that folder.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + folder);
            try
            {
                LogRoutines.WriteEventLogError("KlassesTests", "disk full");
                LogRoutines.WriteEventLogInfo("KlassesTests", "backup done");
                LogRoutines.WriteEventLogWarning("KlassesTests", "disk almost full");
                LogRoutines.WriteEventLog("KlassesTests", "audit", EventLogEntryType.SuccessAudit);

                // Entries are read back from the Application log and filtered by source. Their
                // order, messages and types must match the four writes, one for each helper.
                EventLogEntry[] entries = new EventLog("Application").Entries.Cast<EventLogEntry>()
                    .Where(e => e.Source == "KlassesTests").ToArray();
                Assert.Equal(new[] { "disk full", "backup done", "disk almost full", "audit" }, entries.Select(e => e.Message).ToArray());
                Assert.Equal(new[] { EventLogEntryType.Error, EventLogEntryType.Information, EventLogEntryType.Warning, EventLogEntryType.SuccessAudit },
                    entries.Select(e => e.EntryType).ToArray());
            }
            finally
            {
                // The variable is cleared before the folder is deleted, so later code in the same
                // process does not keep writing event log entries there.
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
