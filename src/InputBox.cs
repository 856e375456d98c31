using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace Klasses
{
	/// <summary>
	/// Summary description for InputBox.
	/// </summary>
	public class InputBox : System.Windows.Forms.Form
	{
		/// <summary>
		/// Modal single-line text prompt. OK is validated in btnOk_Click before the dialog closes.
		/// </summary>
		private System.Windows.Forms.TextBox txtInput;
		private System.Windows.Forms.Label lblCaption;
		private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private bool _trimInputText;
        private bool _allowEmptyValue = true;
        private string _emptyValueError = "Please fill in a value.";

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The value put in the InputBox.
		/// </summary>
		public string InputText
		{
			get
			{
				return txtInput.Text;
			}
			set
			{
				txtInput.Text = value;
			}
		}

		/// <summary>
		/// The caption given to the InputText textbox, used to tell the
		/// user what should be put into the InputText box.
		/// </summary>
		public string Caption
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

        /// <summary>
        /// If false, user must supply a value.
        /// </summary>
        public bool AllowEmptyValue
        {
            get 
            {
                return _allowEmptyValue;            
            }
            set 
            {
                _allowEmptyValue = value;
            }
        }

        /// <summary>
        /// The error that is shown to the user if they try
        /// to OK an empty InputBox with AllowEmptyValue set to false.
        /// </summary>
        public string EmptyValueError
        {
            get
            {
                return _emptyValueError;
            }
            set
            {
                _emptyValueError = value;
            }
        }

        /// <summary>
        /// When true, leading and trailing whitespace is removed before the empty check, and the
        /// trimmed text is written back to InputText.
        /// </summary>
        public bool TrimInputText
        {
            get { return _trimInputText; }
            set { _trimInputText = value; }
        }

        /// <summary>
        /// Constructs an InputBox object.
        /// </summary>
        public InputBox(bool allowEmptyValue, bool trimInputText):base()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Set after InitializeComponent, and the designer code does not touch these fields.
            _allowEmptyValue = allowEmptyValue;
            _trimInputText = trimInputText;
        }

        /// <summary>
        /// Constructs an InputBox object.
        /// </summary>
        public InputBox() : this(true, false)
        {
        }

		/// <summary>
		/// Clean up any resources being used.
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

        /// <summary>
        /// Executes the InputBox with a custom window title, prompt text and default value.
        /// </summary>
        /// <param name="windowTitle">This text appears in the window's title bar.</param>
        /// <param name="promptText">This text appears above the InputText box. It should give
        /// the user a hint as to what kind of input needs to be entered.</param>
        /// <param name="defaultText">The default value that appears in the InputText box when the
        /// dialog initially shows.</param>
        /// <returns>A value indicating whether the OK button was pressed by the user.</returns>
		public bool ExecuteInputBox(string windowTitle, string promptText, string defaultText)
		{
			bool ok = false;

			this.Text = windowTitle;
			// Setting the caption resizes the form through lblCaption_TextChanged before it is
			// shown.
			lblCaption.Text = promptText;
			txtInput.Text = defaultText;

			if (this.ShowDialog() == DialogResult.OK)
			{
				ok = true;
			}

			return ok;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InputBox));
            this.txtInput = new System.Windows.Forms.TextBox();
            this.lblCaption = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtInput
            // 
            resources.ApplyResources(this.txtInput, "txtInput");
            this.txtInput.Name = "txtInput";
            // 
            // lblCaption
            // 
            resources.ApplyResources(this.lblCaption, "lblCaption");
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.TextChanged += new System.EventHandler(this.lblCaption_TextChanged);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // InputBox
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblCaption);
            this.Controls.Add(this.txtInput);
            this.Name = "InputBox";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.InputBox_Closing);
            this.Load += new System.EventHandler(this.InputBox_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
		#endregion

		private void InputBox_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Any close that is not a validated OK, such as the title-bar close box or Escape,
			// reports Cancel to the caller.
			if (this.DialogResult != DialogResult.OK)
			{
				this.DialogResult = DialogResult.Cancel;
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

        private void btnOk_Click(object sender, System.EventArgs e)
        {
            // btnOk has no DialogResult of its own, so the dialog stays open until this handler
            // sets one. The early return keeps it open after the error is shown.
            string inputText = _trimInputText ? this.InputText.Trim() : this.InputText;
            // Only checked when empty values are disallowed. With trimming on, whitespace-only
            // input counts as empty.
            if (!this._allowEmptyValue && inputText.Length == 0)
            {
                MessageBox.Show(EmptyValueError, this.Text);
                return;
            }
            this.InputText = inputText;
            this.DialogResult = DialogResult.OK;
        }

		private void InputBox_Load(object sender, System.EventArgs e)
		{
		}

		private void lblCaption_TextChanged(object sender, System.EventArgs e)
		{
			// The form follows the caption size, so a 300-pixel-wide caption gives a
			// 332-pixel-wide form, but never narrower than MinimumSize, which keeps OK and
			// Cancel on it. The label's own size catches up with its text only after this
			// event, so the size that the text needs is read.
			this.Width = Math.Max(this.MinimumSize.Width, this.lblCaption.PreferredSize.Width + 32);
			this.Height = this.lblCaption.PreferredSize.Height + 128;
		}
    }
}
