/*
 * Shows a caption, a spinner image and a cancel button, and acts as an ICancelable whose Canceled
 * flag the button raises, for example while RunCommandAndWait polls it. Each caption change,
 * including one made through WaitText, resizes the form to fit.
 */
using System;
using System.Windows.Forms;

namespace Klasses
{
    public partial class WaitBox : Form, ICancelable
    {
        private bool _canceled;

        public WaitBox()
            : this(null)
        {
        }

        public WaitBox(string waitText)
        {
            InitializeComponent();

            // A null text keeps the caption from the form's resources. The resize handler is
            // attached only after those resources are applied, so only a later change resizes the
            // form.
            if (waitText != null)
            {
                lblCaption.Text = waitText;
            }
        }


        #region ICancelable Members

        public bool Canceled
        {
            get { return _canceled; }
            set { _canceled = value; }
        }


        public string WaitText
        {
            get
            {
                return lblCaption.Text;
            }

            set
            {
                lblCaption.Text = value;
            }
        }

        #endregion

        private void pictureBox1_Click(object sender, EventArgs e)
        {
        }

        private void lblCaption_TextChanged(object sender, EventArgs e)
        {
            // The label's own size catches up with its text only after this event, so the size
            // that the text needs is read.
            Width = lblCaption.PreferredSize.Width + 32;
            // With a preferred caption size of 200 by 20, the form becomes 232 by 209 and the
            // spinner sits 45 below the caption's top.
            Height = lblCaption.PreferredSize.Height + 189;
            pictureBox1.Top = lblCaption.Top + lblCaption.PreferredSize.Height + 25;
            btnCancel.Top = pictureBox1.Top + pictureBox1.Height + 23;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            _canceled = true;
        }
    }
}
