namespace Meldaza
{
    /// <summary>
	/// Enumeration that stores the type of setting.
	/// </summary>
	public enum ProfileSettingType
    {
        /// <summary>
        /// Decides which kind of row control the setting is drawn with.
        /// </summary>
        Navigation,
        Switch,
        LabelAction,
        Custom,
        None
    }
}
