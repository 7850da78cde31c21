namespace App.Theming
{
    partial class TrialRegistrationForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private App.Controls.InputTextBox edCode3;
        private App.Controls.InputTextBox edCode4;
        private App.Controls.InputTextBox edCode5;
        private App.Controls.InputTextBox edCode1;
        private App.Controls.InputTextBox edCode2;
        private App.Controls.ButtonControl btRegister;
        private App.Controls.ButtonControl btCancel;
        private App.Controls.InputTextBox edIdentifier;
        private App.Controls.AlignedLabel lblRegistrationNumber;
        private App.Controls.AlignedLabel lbTrialText;
        private App.Controls.AlignedLabel lbTrialDescription;
        private App.Controls.AlignedLabel lblKey;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.edCode3 = new App.Controls.InputTextBox();
            this.edCode4 = new App.Controls.InputTextBox();
            this.edCode5 = new App.Controls.InputTextBox();
            this.edCode1 = new App.Controls.InputTextBox();
            this.edCode2 = new App.Controls.InputTextBox();
            this.btRegister = new App.Controls.ButtonControl();
            this.btCancel = new App.Controls.ButtonControl();
            this.edIdentifier = new App.Controls.InputTextBox();
            this.lblRegistrationNumber = new App.Controls.AlignedLabel();
            this.lbTrialText = new App.Controls.AlignedLabel();
            this.lbTrialDescription = new App.Controls.AlignedLabel();
            this.lblKey = new App.Controls.AlignedLabel();
            this.SuspendLayout();
            // 
            // edCode3
            // 
            this.edCode3.Location = new System.Drawing.Point(5, 53);
            this.edCode3.MaxLength = 5;
            this.edCode3.Name = "edCode3";
            this.edCode3.Size = new System.Drawing.Size(67, 20);
            this.edCode3.TabIndex = 3;
            // 
            // edCode4
            // 
            this.edCode4.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.edCode4.Location = new System.Drawing.Point(80, 53);
            this.edCode4.MaxLength = 5;
            this.edCode4.Name = "edCode4";
            this.edCode4.Size = new System.Drawing.Size(67, 20);
            this.edCode4.TabIndex = 4;
            // 
            // edCode5
            // 
            this.edCode5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.edCode5.Location = new System.Drawing.Point(155, 53);
            this.edCode5.MaxLength = 5;
            this.edCode5.Name = "edCode5";
            this.edCode5.Size = new System.Drawing.Size(67, 20);
            this.edCode5.TabIndex = 5;
            // 
            // edCode1
            // 
            this.edCode1.Location = new System.Drawing.Point(39, 29);
            this.edCode1.MaxLength = 5;
            this.edCode1.Name = "edCode1";
            this.edCode1.Size = new System.Drawing.Size(67, 20);
            this.edCode1.TabIndex = 1;
            // 
            // edCode2
            // 
            this.edCode2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.edCode2.Location = new System.Drawing.Point(115, 29);
            this.edCode2.MaxLength = 5;
            this.edCode2.Name = "edCode2";
            this.edCode2.Size = new System.Drawing.Size(67, 20);
            this.edCode2.TabIndex = 2;
            // 
            // btRegister
            // 
            this.btRegister.Location = new System.Drawing.Point(3, 78);
            this.btRegister.Name = "btRegister";
            this.btRegister.Size = new System.Drawing.Size(105, 23);
            this.btRegister.TabIndex = 6;
            this.btRegister.Text = "Register";
            this.btRegister.IsExecuting = true;
            // 
            // btCancel
            // 
            this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(116, 78);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(105, 23);
            this.btCancel.TabIndex = 7;
            this.btCancel.Text = "Continue";
            this.btCancel.IsExecuting = true;
            // 
            // edIdentifier
            // 
            this.edIdentifier.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.edIdentifier.Location = new System.Drawing.Point(80, 4);
            this.edIdentifier.Name = "edIdentifier";
            this.edIdentifier.ReadOnly = true;
            this.edIdentifier.Size = new System.Drawing.Size(140, 20);
            this.edIdentifier.TabIndex = 11;
            // 
            // lblRegistrationNumber
            // 
            this.lblRegistrationNumber.Location = new System.Drawing.Point(4, 6);
            this.lblRegistrationNumber.Name = "lblRegistrationNumber";
            this.lblRegistrationNumber.Size = new System.Drawing.Size(75, 15);
            this.lblRegistrationNumber.TabIndex = 10;
            this.lblRegistrationNumber.Text = "Reg №";
            // 
            // lbTrialText
            // 
            this.lbTrialText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lbTrialText.Location = new System.Drawing.Point(3, 102);
            this.lbTrialText.Name = "lbTrialText";
            this.lbTrialText.Size = new System.Drawing.Size(219, 27);
            this.lbTrialText.TabIndex = 8;
            this.lbTrialText.Text = "Trial period will finish after 30 days";
            this.lbTrialText.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lbTrialDescription
            // 
            this.lbTrialDescription.Anchor = (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Top) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.lbTrialDescription.Location = new System.Drawing.Point(2, 132);
            this.lbTrialDescription.Name = "lbTrialDescription";
            this.lbTrialDescription.Size = new System.Drawing.Size(220, 52);
            this.lbTrialDescription.TabIndex = 9;
            this.lbTrialDescription.Text = "If you would like to continue use the software after the trial period you should" +
                " register it at http://calrilio.com";
            this.lbTrialDescription.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblKey
            // 
            this.lblKey.Location = new System.Drawing.Point(2, 31);
            this.lblKey.Name = "lblKey";
            this.lblKey.Size = new System.Drawing.Size(35, 13);
            this.lblKey.TabIndex = 0;
            this.lblKey.Text = "Key";
            // 
            // TrialRegistrationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(224, 185);
            this.Controls.Add(this.lbTrialText);
            this.Controls.Add(this.lbTrialDescription);
            this.Controls.Add(this.lblKey);
            this.Controls.Add(this.lblRegistrationNumber);
            this.Controls.Add(this.edIdentifier);
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btRegister);
            this.Controls.Add(this.edCode2);
            this.Controls.Add(this.edCode1);
            this.Controls.Add(this.edCode5);
            this.Controls.Add(this.edCode4);
            this.Controls.Add(this.edCode3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Title = "RegisterForm";
            this.Name = "RegisterForm";
            this.Text = "Trial";
            this.ResumeLayout(false);
            this.CompleteLayout();
        }
        #endregion
    }
}
