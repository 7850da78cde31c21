namespace Draughts.Checkers {
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Strings {

        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal Strings() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceMgr {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("USACheckersEngine.SR", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Checkers.
        /// </summary>
        internal static string Checkers {
            get {
                return ResourceMgr.GetString("USACheckersUtils_Checkers", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Checkers files.
        /// </summary>
        internal static string CheckersFiles {
            get {
                return ResourceMgr.GetString("USACheckersUtils_CheckersFiles", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Giveaway checkers.
        /// </summary>
        internal static string GiveawayCheckers {
            get {
                return ResourceMgr.GetString("USACheckersUtils_GiveawayCheckers", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Giveaway checkers files.
        /// </summary>
        internal static string GiveawayCheckersFiles {
            get {
                return ResourceMgr.GetString("USACheckersUtils_GiveawayCheckersFiles", resourceCulture);
            }
        }
    }
}
