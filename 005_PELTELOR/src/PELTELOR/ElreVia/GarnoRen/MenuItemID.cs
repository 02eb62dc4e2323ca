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
		RCIDM_FILELASTOPEN = 45020
	}
}
