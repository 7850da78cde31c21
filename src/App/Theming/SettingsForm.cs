namespace App.Theming
{
    /// <summary>
    /// The parameters dialog shown for the Settings menu.
    /// </summary>
    internal class SettingsForm : GameParametersForm
    {
        public SettingsForm(App.Presentation.SettingsPresenter presenter)
            : base(presenter)
        {
        }
    }
}
