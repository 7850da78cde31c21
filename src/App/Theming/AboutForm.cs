/*
 * Builds the about dialog. Designer code creates and places the labels and buttons. The
 * constructors then restyle the program name and bind the label texts, the register button's
 * visibility and its command to presenter properties. The public constructor chains to the
 * protected one first, so every control exists before binding touches it.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using App.Controls;
using App.Presentation;

#endregion


namespace App.Theming {
  class AboutForm : App.Base.DialogFormBase {
    private AboutPresenter _presenter;
    private System.ComponentModel.IContainer components;
    private AlignedLabel lblProgramName;
    private AlignedLabel lblVersion;
    private AlignedLabel lblCopyright;
    private AlignedLabel lblTrialText;
    private ButtonControl btRegister;
    private ButtonControl btOK;
    private AlignedLabel lblSiteAdverticement;

    protected AboutForm()
      : base() {
      InitializeComponent();
      // This runs after InitializeComponent, so it replaces the designer's font for the name
      // label.
      lblProgramName.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Bold);
      // Replaces the designer caption "About" with the resource string.
      Text = StringResources.GameFormAbout;
    }

    public AboutForm(AboutPresenter presenter)
      : this() {
      _presenter = presenter;

      BindingHelper.BindProperty("Text", _presenter, new Dictionary<object, string>() { {lblCopyright, "Copyright"},
        { lblProgramName, "ProgramName"},
        {lblSiteAdverticement, "SiteAdvertisement"},
        {lblTrialText, "RegisterText"},
        {lblVersion, "Version"}});

      // The register button's Visible is bound to the presenter's IsInTrial property.
      BindingHelper.BindProperty("Visible", _presenter, new Dictionary<object, string>() { {btRegister, "IsInTrial"} });
      BindingHelper.BindCommand(new Dictionary<IExecutableCommand, System.Windows.Input.IRelayCommand>(){{btRegister, _presenter.RegisterCommand}});
    }

    protected override void Dispose(bool disposing) {
      if(disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      this.lblProgramName = new AlignedLabel();
      this.lblVersion = new AlignedLabel();
      this.lblCopyright = new AlignedLabel();
      this.lblTrialText = new AlignedLabel();
      this.btRegister = new ButtonControl();
      this.btOK = new ButtonControl();
      this.lblSiteAdverticement = new AlignedLabel();
      this.SuspendLayout();
      // 
      // lblProgramName
      // 
      this.lblProgramName.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
      this.lblProgramName.Location = new Point(3, 4);
      this.lblProgramName.Name = "lblProgramName";
      this.lblProgramName.Size = new Size(228, 41);
      this.lblProgramName.TabIndex = 0;
      this.lblProgramName.Text = "Chess";
      this.lblProgramName.TextAlign = ContentAlignment.TopCenter;
      // 
      // lblVersion
      // 
      this.lblVersion.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
      this.lblVersion.Location = new Point(3, 43);
      this.lblVersion.Name = "lblVersion";
      this.lblVersion.Size = new Size(228, 13);
      this.lblVersion.TabIndex = 1;
      this.lblVersion.Text = "Version 1.2.2011.801";
      this.lblVersion.TextAlign = ContentAlignment.TopCenter;
      // 
      // lblCopyright
      // 
      this.lblCopyright.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
      this.lblCopyright.Location = new Point(3, 133);
      this.lblCopyright.Name = "lblCopyright";
      this.lblCopyright.Size = new Size(228, 14);
      this.lblCopyright.TabIndex = 5;
      this.lblCopyright.Text = "Copyright (c) 2011 Alex Sample";
      this.lblCopyright.TextAlign = ContentAlignment.TopCenter;
      // 
      // lblTrialText
      // 
      this.lblTrialText.Anchor = AnchorStyles.None;
      this.lblTrialText.Location = new Point(3, 62);
      this.lblTrialText.Name = "lblTrialText";
      this.lblTrialText.Size = new Size(202, 15);
      this.lblTrialText.TabIndex = 2;
      this.lblTrialText.Text = "It is the trial version, please register";
      this.lblTrialText.TextAlign = ContentAlignment.TopCenter;
      // 
      // btRegister
      // 
      this.btRegister.Anchor = AnchorStyles.Right;
      this.btRegister.Location = new Point(206, 57);
      this.btRegister.Name = "btRegister";
      this.btRegister.Size = new Size(27, 23);
      this.btRegister.TabIndex = 3;
      this.btRegister.Text = "...";
      this.btRegister.UseSkin = true;
      // 
      // btOK
      // 
      this.btOK.Anchor = AnchorStyles.None;
      this.btOK.DialogResult = DialogResult.OK;
      this.btOK.Location = new Point(80, 152);
      this.btOK.Name = "btOK";
      this.btOK.Size = new Size(75, 23);
      this.btOK.TabIndex = 6;
      this.btOK.Text = "OK";
      this.btOK.UseSkin = true;
      // 
      // lblSiteAdverticement
      // 
      this.lblSiteAdverticement.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
      this.lblSiteAdverticement.Location = new Point(0, 96);
      this.lblSiteAdverticement.Name = "lblSiteAdverticement";
      this.lblSiteAdverticement.Size = new Size(231, 33);
      this.lblSiteAdverticement.TabIndex = 4;
      this.lblSiteAdverticement.Text = "Visit our website http://games.example to download other logic games";
      this.lblSiteAdverticement.TextAlign = ContentAlignment.TopCenter;
      // 
      // AboutForm
      // 
      this.AutoScaleDimensions = new SizeF(96F, 96F);
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.ClientSize = new Size(234, 179);
      this.Controls.Add(this.lblSiteAdverticement);
      this.Controls.Add(this.btOK);
      this.Controls.Add(this.btRegister);
      this.Controls.Add(this.lblTrialText);
      this.Controls.Add(this.lblCopyright);
      this.Controls.Add(this.lblVersion);
      this.Controls.Add(this.lblProgramName);
      this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
      this.Name = "AboutForm";
      this.Text = "About";
      this.ResumeLayout(false);
    }
  }
}
