namespace App.Presentation
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	internal class LocalizedStrings
	{
		private static System.Resources.ResourceManager resourceMan;

		private static System.Globalization.CultureInfo resourceCulture;

		internal LocalizedStrings()
		{
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (System.Object.ReferenceEquals(resourceMan, null))
				{
					var instance = new System.Resources.ResourceManager("UICommon.Presenters.SR", typeof(LocalizedStrings).Assembly);
					resourceMan = instance;
				}
				return resourceMan;
			}
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		internal static System.String LicenseText
		{
			get
			{
				return ResourceManager.GetString("AboutPresenter_LicenseText", resourceCulture);
			}
		}

		internal static System.String SiteAdvertisement
		{
			get
			{
				return ResourceManager.GetString("AboutPresenter_SiteAdverticement", resourceCulture);
			}
		}

		internal static System.String TrialText
		{
			get
			{
				return ResourceManager.GetString("AboutPresenter_TrialText", resourceCulture);
			}
		}

		internal static System.String Version
		{
			get
			{
				return ResourceManager.GetString("AboutPresenter_Version", resourceCulture);
			}
		}

		internal static System.String BlackGivesUp
		{
			get
			{
				return ResourceManager.GetString("GameFormPresenter_BlackGivesUp", resourceCulture);
			}
		}

		internal static System.String BlackHasWon
		{
			get
			{
				return ResourceManager.GetString("GameFormPresenter_BlackHasWon", resourceCulture);
			}
		}

		internal static System.String BlackTimeIsOver
		{
			get
			{
				return ResourceManager.GetString("GameFormPresenter_BlackTimeIsOver", resourceCulture);
			}
		}

		internal static System.String Draw
		{
			get
			{
				return ResourceManager.GetString("GameFormPresenter_Draw", resourceCulture);
			}
		}

		internal static System.String DrawHasBeenRejected
		{
			get
			{
				return ResourceManager.GetString("GameFormPresenter_DrawHasBeenRejected", resourceCulture);
			}
		}

		internal static System.String NewLanguageWillActivateAfterRestart
		{
			get
			{
				return ResourceManager.GetString("GameFormPresenter_NewLanguageWillActivateAfterRestartOfApplication", resourceCulture);
			}
		}

		internal static System.String Notification
		{
			get
			{
				return ResourceManager.GetString("GameFormPresenter_Notification", resourceCulture);
			}
		}

		internal static System.String WhiteGivesUp
		{
			get
			{
				return ResourceManager.GetString("GameFormPresenter_WhiteGivesUp", resourceCulture);
			}
		}

		internal static System.String WhiteHasWon
		{
			get
			{
				return ResourceManager.GetString("GameFormPresenter_WhiteHasWon", resourceCulture);
			}
		}

		internal static System.String WhiteTimeIsOver
		{
			get
			{
				return ResourceManager.GetString("GameFormPresenter_WhiteTimeIsOver", resourceCulture);
			}
		}

		internal static System.String Blitz
		{
			get
			{
				return ResourceManager.GetString("GameParametersPresenter_Blitz", resourceCulture);
			}
		}

		internal static System.String ComputerLevelAdvanced
		{
			get
			{
				return ResourceManager.GetString("GameParametersPresenter_ComputerLevelAdvanced", resourceCulture);
			}
		}

		internal static System.String ComputerLevelBasic
		{
			get
			{
				return ResourceManager.GetString("GameParametersPresenter_ComputerLevelBasic", resourceCulture);
			}
		}

		internal static System.String ComputerLevelIntermediate
		{
			get
			{
				return ResourceManager.GetString("GameParametersPresenter_ComputerLevelIntermediate", resourceCulture);
			}
		}

		internal static System.String ComputerLevelMaster
		{
			get
			{
				return ResourceManager.GetString("GameParametersPresenter_ComputerLevelMaster", resourceCulture);
			}
		}

		internal static System.String ComputerLevelPerMove
		{
			get
			{
				return ResourceManager.GetString("GameParametersPresenter_ComputerLevelPerMove", resourceCulture);
			}
		}

		internal static System.String ComputerVsHuman
		{
			get
			{
				return ResourceManager.GetString("GameParametersPresenter_ComputerVsHuman", resourceCulture);
			}
		}

		internal static System.String HumanVsHuman
		{
			get
			{
				return ResourceManager.GetString("GameParametersPresenter_HumanVsHuman", resourceCulture);
			}
		}

		internal static System.String NoControl
		{
			get
			{
				return ResourceManager.GetString("GameParametersPresenter_NoControl", resourceCulture);
			}
		}

		internal static System.String HumanBlackOffersDraw
		{
			get
			{
				return ResourceManager.GetString("HumanBoardPlayer_BlackOffersDraw", resourceCulture);
			}
		}

		internal static System.String HumanDraw
		{
			get
			{
				return ResourceManager.GetString("HumanBoardPlayer_Draw", resourceCulture);
			}
		}

		internal static System.String HumanWhiteOffersDraw
		{
			get
			{
				return ResourceManager.GetString("HumanBoardPlayer_WhiteOffersDraw", resourceCulture);
			}
		}

		internal static System.String KeyIsNotValid
		{
			get
			{
				return ResourceManager.GetString("RegistryPresenter_KeyIsNotValid", resourceCulture);
			}
		}

		internal static System.String RegisterSite
		{
			get
			{
				return ResourceManager.GetString("RegistryPresenter_RegisterSite", resourceCulture);
			}
		}

		internal static System.String TrialEndText
		{
			get
			{
				return ResourceManager.GetString("RegistryPresenter_TrialEndText", resourceCulture);
			}
		}

		internal static System.String RegistryTrialText
		{
			get
			{
				return ResourceManager.GetString("RegistryPresenter_TrialText", resourceCulture);
			}
		}
	}

}
