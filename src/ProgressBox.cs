using System;
using System.Windows.Forms;

namespace Klasses
{
    /// <summary>
    /// Simple class that shows a progress box on the screen.
    /// </summary>
    public class ProgressBox : Form
    {
        #region Class private members
        /// <summary>
        /// Cancel only sets this flag; the caller must poll Canceled and close the box itself.
        /// </summary>
        private bool canceled = false;
        private Form parentForm;
        private ProgressBar progressBar;
        private Button btnCancel;
        private Label lblStatus;
        private System.ComponentModel.Container components = null;
        #endregion

        #region Class timing properties
        /// <summary>
        /// Gets or sets the minimum limit.
        /// </summary>
        public int Minimum
        {
            get
            {
                return progressBar.Minimum;
            }
            set
            {
                progressBar.Minimum = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum count.
        /// </summary>
        public int Maximum
        {
            get
            {
                return progressBar.Maximum;
            }
            set
            {
                progressBar.Maximum = value;
            }
        }

        /// <summary>
        /// Gets or sets the current progress.
        /// </summary>
        public int Progress
        {
            get
            {
                return progressBar.Value;
            }
            set
            {
                progressBar.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the text to display.
        /// </summary>
        public string Status
        {
            get
            {
                return lblStatus.Text;
            }
            set
            {
                lblStatus.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets whether or not cancel button has been hit.
        /// </summary>
        public bool Canceled
        {
            get
            {
                return canceled;
            }
            set
            {
                canceled = value;
            }
        }
        #endregion

        #region Class public methods
        /// <summary>
        /// Increments the progress count.
        /// </summary>
        public void Increment()
        {
            progressBar.Increment(1);
        }
        #endregion

        #region Class construction and destruction
        /// <summary>
        /// Initializes an instance.
        /// </summary>
        /// <param name="parent">The parent form of this dialog box.</param>
        /// <param name="title">The title of the dialog box.</param>
        /// <param name="min">Minimum count of progress bar.</param>
        /// <param name="max">Maximum count of progress bar.</param>
        /// <param name="status">The status message.</param>
        public ProgressBox(Form parent, string title, int min, int max, string status)
        {
            InitializeComponent();
            Text = title;
            progressBar.Minimum = min;
            progressBar.Maximum = max;
            // Minimum and Maximum are set before Value so the start value falls inside the new
            // range.
            progressBar.Value = min;
            lblStatus.Text = status;            
            parentForm = parent;
        }
        
        /// <summary>
        /// Initializes an instance.
        /// </summary>
        public ProgressBox()
        {
            InitializeComponent();
            progressBar.Value = progressBar.Minimum;
        }

        /// <summary>
        /// Disposes the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Win Forms generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressBox));
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblStatus
            // 
            resources.ApplyResources(this.lblStatus, "lblStatus");
            this.lblStatus.Name = "lblStatus";
            // 
            // ProgressBox
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "ProgressBox";
            this.Closed += new System.EventHandler(this.ProgressBox_Closed);
            this.Load += new System.EventHandler(this.ProgressBox_Load);
            this.ResumeLayout(false);
        }
        #endregion

        #region Class Win Forms event handling methods
        private void btnCancel_Click(object sender, EventArgs e)
        {
            canceled = true;
        }

        private void ProgressBox_Load(object sender, EventArgs e)
        {
            if (parentForm != null)
            {
                // The parent stays disabled while this box is open, making it behave modally even
                // when shown with Show.
                parentForm.Enabled = false;
            }
        }

        private void ProgressBox_Closed(object sender, EventArgs e)
        {
            if (parentForm != null)
            {
                // Re-enables the parent however the box is closed, including through Cancel
                // handling by the caller.
                parentForm.Enabled = true;
            }
        }
        #endregion
    }
}
