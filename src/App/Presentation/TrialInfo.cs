/*
 * Backs the trial and registration screen. At construction it reads the remaining trial count from
 * the settings node and fixes the status text, registration-site text and device ID; none of these
 * change afterwards. The key is typed into five separate fields, and VerifyCommand's can-execute
 * check is AllCodesValid. On execution the command joins the parts and asks TrialManager whether
 * the key is valid. A valid key resets the presenter and an invalid one shows a warning, so
 * SetServices must be called before the command runs.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using App.Licensing;
using Common.Dialogs;
using Common.Support.Formats;

namespace App.Presentation
{
    /// <summary>
    /// Модель для представления ознакомительной версии и ввода
    /// регистрационного ключа.
    /// </summary>
    internal class TrialInfo : NotifyBase
    {
        public const string Code1PropertyName = "Code1";

        public const string Code2PropertyName = "Code2";

        public const string Code3PropertyName = "Code3";

        public const string Code4PropertyName = "Code4";

        public const string Code5PropertyName = "Code5";

        public const string PersonalIDPropertyName = "PersonalID";

        public const string TrialTextPropertyName = "TrialText";

        public const string RegistraionSitePropertyName = "RegistraionSite";

        /// <summary>Сервис навигации.</summary>
        private IPresenter _presenter;

        /// <summary>Сервис диалоговых окон.</summary>
        private IMessageDialog _dialogs;

        /// <summary>Возвращает true, если пробный период закончен.</summary>
        private bool _trialEnded;

        private string _code1;

        private string _code2;

        private string _code3;

        private string _code4;

        private string _code5;

        /// <summary>Возвращает личный идентификатор прибора.</summary>
        private string _personalId;

        /// <summary>Команда 'Проверить': проверяет введенный регистрационный ключ.</summary>
        private IRelayCommand _verifyCommand;

        /// <summary>Возвращает текст о состоянии пробного периода.</summary>
        private string _trialText;

        /// <summary>Возвращает адрес сайта для получения регистрацинного номера.</summary>
        private string _registrationSite;

        public TrialInfo(DictionaryNode settings)
        {
            int remaining = TrialManager.GetRemainingCount(settings);
            // A count of zero or below ends the trial: 0 selects TrialEndText, while 3 is inserted
            // into RegistryTrialText. The text is fixed for this instance; a later change of the
            // count is not picked up.
            _trialEnded = remaining <= 0;
            // Если счетчик исчерпан, пробный период
            // считается законченным
            _trialText = _trialEnded ?
                LocalizedStrings.TrialEndText
                : string.Format(LocalizedStrings.RegistryTrialText, remaining);

            _registrationSite = string.Format(LocalizedStrings.RegisterSite, "http://calrilio.example");

            // Read once; PersonalID returns this stored value.
            _personalId = TrialManager.DeviceId;
        }

        /// <summary>Устанавливает сервис навигации и сервис диалоговых окон.</summary>
        public void SetServices(IPresenter presenter, IMessageDialog dialogs)
        {
            // Both services are used only by VerifyCommand; until they are set, executing that
            // command fails on a null service.
            _presenter = presenter;
            _dialogs = dialogs;
        }

        /// <summary>Возвращает true, если пробный период закончен.</summary>
        [ObfuscationAttribute()]
        public bool EndTrial
        {
            get
            {
                return _trialEnded;
            }
        }

        // Далее следуют свойства, необходимые для работы привязки к полям ввода в представлении

        [ObfuscationAttribute()]
        public string Code1
        {
            get
            {
                return _code1;
            }
            set
            {
                // The code setters notify only on a change in value; they raise nothing for
                // AllCodesValid, which is recomputed on each read.
                if (_code1 != value)
                {
                    _code1 = value;
                    RaisePropertyChanged(Code1PropertyName);
                }
            }
        }

        [ObfuscationAttribute()]
        public string Code2
        {
            get
            {
                return _code2;
            }
            set
            {
                if (_code2 != value)
                {
                    _code2 = value;
                    RaisePropertyChanged(Code2PropertyName);
                }
            }
        }

        [ObfuscationAttribute()]
        public string Code3
        {
            get
            {
                return _code3;
            }
            set
            {
                if (_code3 != value)
                {
                    _code3 = value;
                    RaisePropertyChanged(Code3PropertyName);
                }
            }
        }

        [ObfuscationAttribute()]
        public string Code4
        {
            get
            {
                return _code4;
            }
            set
            {
                if (_code4 != value)
                {
                    _code4 = value;
                    RaisePropertyChanged(Code4PropertyName);
                }
            }
        }

        [ObfuscationAttribute()]
        public string Code5
        {
            get
            {
                return _code5;
            }
            set
            {
                if (_code5 != value)
                {
                    _code5 = value;
                    RaisePropertyChanged(Code5PropertyName);
                }
            }
        }

        // Возвращает true, если все коды заполнены
        public bool AllCodesValid
        {
            get
            {
                // True only when each of the five parts passes IsCodeValid; one empty or short
                // part makes it false.
                return
                    IsCodeValid(_code1) &&
                    IsCodeValid(_code2) &&
                    IsCodeValid(_code3) &&
                    IsCodeValid(_code4) &&
                    IsCodeValid(_code5);
            }
        }

        // Необходим для работы привязки к полям ввода в представлении

        /// <summary>Возвращает личный идентификатор прибора.</summary>
        [ObfuscationAttribute()]
        public string PersonalID
        {
            get
            {
                return _personalId;
            }
        }

        private bool IsCodeValid(string code)
        {
            // Non-null and exactly five characters after trimming: "AB12C" and " AB12C " pass,
            // "AB12" and null fail.
            return code != null && code.Trim().Length == 5;
        }

        /// <summary>Команда 'Проверить': проверяет введенный регистрационный ключ.</summary>
        public IRelayCommand VerifyCommand
        {
            get
            {
                // Created on first read and cached, so every read returns the same command object.
                return _verifyCommand ??
                    (_verifyCommand = new DelegateCommand(
                             () =>
                             {
                                 // Joins the parts in field order, Code1 through Code5, with
                                 // nothing between them. A valid key resets through the presenter
                                 // and stops; any other result shows the invalid-key warning.
                                 if (TrialManager.IsKeyValid(_code1 + _code2 + _code3 + _code4 + _code5))
                                 {
                                     _presenter.Reset();
                                     return;
                                 }
                                 _dialogs.ShowWarning(LocalizedStrings.KeyIsNotValid);
                             },
                             () => AllCodesValid
                             )
                        );
            }
        }

        // Необходим для работы привязки в представлении

        /// <summary>Возвращает текст о состоянии пробного периода.</summary>
        [ObfuscationAttribute()]
        public string TrialText
        {
            get
            {
                return _trialText;
            }
        }

        // Необходим для работы привязки в представлении

        /// <summary>Возвращает адрес сайта для получения регистрацинного номера.</summary>
        [ObfuscationAttribute()]
        public string RegistraionSite
        {
            get
            {
                return _registrationSite;
            }
        }
    }
}
