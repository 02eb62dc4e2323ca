namespace PELTELOR.ElreVia.LegacyHelper.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings.
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PELTELOR.ElreVia.LegacyHelper.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The F-parameters of the device are invalid..
        /// </summary>
        internal static string InvalidFParameters {
            get {
                return ResourceManager.GetString("InvalidFParameters");
            }
        }
    }
}
