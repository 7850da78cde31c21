using System.Reflection;
using System.Windows.Input;
using App.Events;
using App.Licensing;
using Common.Dialogs;
using Common.Support.Formats;

namespace App.Presentation
{
    /// <summary>
    /// The about box: program name, version, copyright, the site, and the trial state with the
    /// way to register.
    /// </summary>
    internal class AboutPresenter : NotifyBase
    {
        private readonly IPresenterFactory _views;
        private readonly TrialInfo _trial;
        private readonly DictionaryNode _settings;
        private readonly Assembly _assembly = typeof(AboutPresenter).Assembly;
        private IRelayCommand _registerCommand;

        public AboutPresenter(IPresenterFactory views, TrialInfo trial, DictionaryNode settings)
        {
            _views = views;
            _trial = trial;
            _settings = settings;
        }

        [Obfuscation]
        public string ProgramName
        {
            get { return AssemblyInfo.GetProduct(_assembly); }
        }

        [Obfuscation]
        public string Version
        {
            get { return string.Format(LocalizedStrings.Version, AssemblyInfo.GetVersion(_assembly)); }
        }

        [Obfuscation]
        public string Copyright
        {
            get { return AssemblyInfo.GetCopyright(_assembly); }
        }

        [Obfuscation]
        public string SiteAdvertisement
        {
            get { return LocalizedStrings.SiteAdvertisement; }
        }

        [Obfuscation]
        public bool IsInTrial
        {
            // This is checked against the settings on every read, so a key that
            // TrialManager.IsKeyValid stored during registration counts at once.
            get { return !TrialManager.IsRegistered(_settings); }
        }

        [Obfuscation]
        public string RegisterText
        {
            get { return IsInTrial ? LocalizedStrings.TrialText : LocalizedStrings.LicenseText; }
        }

        /// <summary>Opens the registration form of this run's trial.</summary>
        public IRelayCommand RegisterCommand
        {
            get
            {
                // The command is made once and cached. It can run only while IsInTrial is true, so
                // it is disabled once a valid key is stored.
                return _registerCommand ?? (_registerCommand = new RelayCommand(() =>
                {
                    _views.CreatePresenter(_trial).GetResult();
                    // These values are computed and have no setters, so nothing else raises
                    // PropertyChanged for them after the form closes.
                    RaisePropertyChanged("IsInTrial");
                    RaisePropertyChanged("RegisterText");
                }, () => IsInTrial));
            }
        }
    }
}
