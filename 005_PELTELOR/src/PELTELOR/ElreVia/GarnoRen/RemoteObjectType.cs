/*
 * Codes are sparse: RCOT_POU is 0, RCOT_GVL 2, RCOT_TARGETSETTINGS 6.
 */
namespace PELTELOR.ElreVia.GarnoRen
{
	public enum RemoteObjectType
	{
		RCOT_INVALID = -1,
		RCOT_POU,
		RCOT_DUT,
		RCOT_GVL,
		RCOT_LIBLIST = 5,
		RCOT_TARGETSETTINGS,
		RCOT_CUSTOMPLCONFIG = 10,
		RCOT_TASKCONFIG = 12
	}
}
