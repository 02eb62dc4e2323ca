/*
 * Members without explicit values continue from the previous one: for example, ID_CONNECT is 10,
 * ID_EXIT is 36 and ID_DELETEOBJECT is 84.
 */
namespace PELTELOR.ElreVia.GarnoRen
{
	public enum MessageID
	{
		ID_SETVERSION = 9,
		ID_CONNECT,
		ID_DISCONNECT,
		ID_PROCESSID,
		ID_COMMSTRUCT,
		ID_WINDOWDESTROY = 24,
		ID_PROJECTSAVEAS = 32,
		ID_PROJECTSAVE = 35,
		ID_EXIT,
		ID_ANSWERQUERY = 71,
		ID_EXECUTECOMMAND = 80,
		ID_READOBJECTLIST,
		ID_READOBJECT,
		ID_WRITEOBJECT,
		ID_DELETEOBJECT,
		ID_HIDEMENU = 86,
		ID_GETPROJECTSTATE = 94,
		ID_GETPROJECTSTATEEX2 = 113
	}
}
