namespace PELTELOR.ElreVia.GarnoRen
{
	/// <summary>
	/// Values are menu command codes; implicit members continue from the previous one, so
	/// RCIDM_FILEOPEN is 45002.
	/// </summary>
	public enum MenuItemID
	{
		RCIDM_FILENEW = 45001,
		RCIDM_FILEOPEN,
		RCIDM_FILESAVEAS = 45004,
		RCIDM_FILENEWTEMPLATE = 45010,
		RCIDM_FILELASTOPEN = 45020,
		// The V2.3 menu items the legacy PLC node hides: rebuild all, memory and configuration
		// pages, target settings and settings.
		MI_V23_ALLCMP = 46001,
		MI_V23_MC,
		MI_V23_CPS,
		MI_V23_TRG,
		MI_V23_SET
	}
}
