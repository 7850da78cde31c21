/*
 * Connects the trial registration dialog to a TrialInfo presenter. The public constructor builds
 * the designed controls and binds the identifier box, the five code boxes and the two trial labels
 * to presenter properties. It binds the register button to the presenter's verify command and
 * gives the presenter this form and the message box service. It then labels the cancel button and
 * menu according to whether the trial has ended, and applies localized resources.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using App.Base;
using App.Controls;
using App.Controls.Localization;
using App.Presentation;

namespace App.Theming
{
    internal partial class TrialRegistrationForm : DialogFormBase
    {
        private TrialInfo _presenter;

        /// <summary>
        /// Creates the controls only; no presenter, bindings or menu are set up.
        /// </summary>
        protected TrialRegistrationForm()
        {
            InitializeComponent();
        }

        public TrialRegistrationForm(TrialInfo presenter)
        {
            InitializeComponent();
            _presenter = presenter;

            // Each key is a control and each value a presenter property name, which must match the
            // presenter's member exactly.
            BindingHelper.BindValues(_presenter, new Dictionary<object, string>
                                                             {
                                                                     {edIdentifier, "PersonalID"},
                                                                     {edCode1, "Code1"},
                                                                     {edCode2, "Code2"},
                                                                     {edCode3, "Code3"},
                                                                     {edCode4, "Code4"},
                                                                     {edCode5, "Code5"},
                                                                     {lbTrialText, "TrialText"},
                                                                     {lbTrialDescription, "RegistraionSite"},
                                                             });
            BindingHelper.BindCommand(new Dictionary<IExecutableCommand, System.Windows.Input.IRelayCommand>()
                                               {
                                                   {btRegister, _presenter.VerifyCommand} 
                                               });
            presenter.SetServices(this, MessageBoxService.Instance);

            // EndTrial true gives the exit label and false the continue label; the button and the
            // menu entry share this text.
            var cancelName = _presenter.EndTrial ? StringResources.RegisterExit : StringResources.RegisterContinue;
            btCancel.Text = cancelName;
            Menu = new MenuBar(new[]{
                                        new MenuCommand(StringResources.RegisterRegister, _presenter.VerifyCommand),
                                        new MenuCommand(cancelName, CreateCancelCommand()), 
                                    });
            this.ShowView();
        }
        public void ShowView()
        {
            ControlRegistry.ApplyResources(this, StringResources.ResourceManager);
        }
    }
}
