using App.Clock;

namespace App.Presentation
{
    /// <summary>
    /// The game parameters as the Settings menu edits them: kept for the next new game.
    /// </summary>
    internal class SettingsPresenter : GameParametersPresenter
    {
        public SettingsPresenter(RuleType rulesType)
            : base(rulesType)
        {
        }
    }
}
