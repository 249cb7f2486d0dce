/*
 * Shows a modal single-line text prompt and returns what the user typed. ShowInputBox builds the
 * form, sets its caption, prompt and optional default, then blocks in ShowDialog. Confirm or Enter
 * closes it with OK, while Cancel or Escape closes it with Cancel. Only an OK result returns the
 * text box contents, and any other result returns null. With OnlyNumbers set, key presses are
 * limited to digits, control keys and one decimal point, and a hint label is shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DialogPlugin
{
    internal class InputBoxDialog : Form
    {
        private TextBox txtData;

        private Label lblText;

        private Container components = null;

        private Button btnConfirm;

        private Label lblNumbersOnly;

        private Button btnCancel;

        private bool onlyNumbers;

        /// <summary>
        /// The setter also shows or hides the numbers-only hint, so it must not run before
        /// InitializeComponent has created that label.
        /// </summary>
        public bool OnlyNumbers
        {
            get
            {
                return this.onlyNumbers;
            }
            set
            {
                this.onlyNumbers = value;
                this.lblNumbersOnly.Visible = value;
            }
        }

        /// <summary>
        /// The constructor is private, so instances come only from ShowInputBox.
        /// </summary>
        private InputBoxDialog()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.txtData = new TextBox();
            this.lblText = new Label();
            this.btnConfirm = new Button();
            this.btnCancel = new Button();
            this.lblNumbersOnly = new Label();
            base.SuspendLayout();
            this.txtData.Font = new Font("宋体", 10.5f, FontStyle.Regular, GraphicsUnit.Point, 134);
            this.txtData.Location = new Point(12, 42);
            this.txtData.Name = "txtData";
            this.txtData.Size = new Size(358, 23);
            this.txtData.TabIndex = 0;
            this.txtData.KeyDown += new KeyEventHandler(this.txtData_KeyDown);
            this.txtData.KeyPress += new KeyPressEventHandler(this.TxtData_KeyPress);
            this.lblText.BackColor = SystemColors.Control;
            this.lblText.FlatStyle = FlatStyle.System;
            this.lblText.Font = new Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            this.lblText.ForeColor = SystemColors.ControlText;
            this.lblText.Location = new Point(12, 16);
            this.lblText.Name = "lblText";
            this.lblText.Size = new Size(317, 16);
            this.lblText.TabIndex = 2;
            this.lblText.Text = "请输入内容";
            this.btnConfirm.Font = new Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            this.btnConfirm.Location = new Point(214, 96);
            this.btnConfirm.Name = "btnConfirm";
            this.btnConfirm.Size = new Size(75, 23);
            this.btnConfirm.TabIndex = 3;
            this.btnConfirm.Text = EltaRen.Plugin.GetString("Dialog/Button/Confirm");
            this.btnConfirm.Click += new EventHandler(this.BtnConfirm_Click);
            this.btnCancel.Location = new Point(295, 96);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = EltaRen.Plugin.GetString("Dialog/Button/Cancel");
            this.btnCancel.Click += new EventHandler(this.BtnCancel_Click);
            this.lblNumbersOnly.AutoSize = true;
            this.lblNumbersOnly.Location = new Point(12, 74);
            this.lblNumbersOnly.Name = "lblNumbersOnly";
            this.lblNumbersOnly.Size = new Size(0, 12);
            this.lblNumbersOnly.TabIndex = 5;
            this.lblNumbersOnly.Text = EltaRen.Plugin.GetString("Dialog/Message/NumbersOnly");
            this.lblNumbersOnly.BackColor = SystemColors.Control;
            this.lblNumbersOnly.FlatStyle = FlatStyle.System;
            this.lblNumbersOnly.Font = new Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            this.lblNumbersOnly.ForeColor = SystemColors.GrayText;
            base.AcceptButton = this.btnConfirm;
            base.AutoScaleBaseSize = new Size(6, 14);
            base.ClientSize = new Size(382, 132);
            base.ControlBox = false;
            base.Controls.Add(this.lblNumbersOnly);
            base.Controls.Add(this.lblText);
            base.Controls.Add(this.txtData);
            base.Controls.Add(this.btnConfirm);
            base.Controls.Add(this.btnCancel);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.Name = "InputBoxDialog";
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "InputBox";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Brings the window to the front and moves focus to the text box, so typing goes straight
        /// into it.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            base.TopMost = true;
            base.Activate();
            this.txtData.Focus();
        }

        private void TxtData_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (this.OnlyNumbers)
            {
                // Control characters such as Backspace pass through. With the text "3.5", pressing
                // 'a' is rejected, and a second '.' is rejected by the next check.
                if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar != '.')
                {
                    e.Handled = true;
                }
                if (e.KeyChar == '.' && (sender as TextBox).Text.IndexOf('.') > -1)
                {
                    e.Handled = true;
                }
            }
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            this.txtData.Text = string.Empty;
            base.DialogResult = DialogResult.Cancel;
            base.Close();
        }

        private void BtnConfirm_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.OK;
            base.Close();
        }

        private void txtData_KeyDown(object sender, KeyEventArgs e)
        {
            // With ControlBox off, these keys and the two buttons are the ways to close the
            // dialog.
            if (e.KeyCode == Keys.Return)
            {
                base.DialogResult = DialogResult.OK;
                base.Close();
            }
            else if (e.KeyCode == Keys.Escape)
            {
                this.txtData.Text = string.Empty;
                base.DialogResult = DialogResult.Cancel;
                base.Close();
            }
        }

        public static string ShowInputBox(string strText, string strTitle, string strDefault, bool bNumberOnly)
        {
            InputBoxDialog inputBoxDialog = new InputBoxDialog();
            inputBoxDialog.Text = strTitle;
            inputBoxDialog.lblText.Text = strText;
            inputBoxDialog.OnlyNumbers = bNumberOnly;
            // A null, empty or whitespace-only default leaves the box empty.
            if (!string.IsNullOrWhiteSpace(strDefault))
            {
                inputBoxDialog.txtData.Text = strDefault;
            }
            inputBoxDialog.StartPosition = FormStartPosition.CenterScreen;
            inputBoxDialog.TopMost = true;
            string result = null;
            if (inputBoxDialog.ShowDialog() == DialogResult.OK)
            {
                result = inputBoxDialog.txtData.Text;
            }
            // The text is read before the form is disposed.
            inputBoxDialog.Dispose();
            return result;
        }
    }
}
