// Stand-in for the V2.3 IDE's automation interfaces (its COM type library): the project that
// ICoDeSys.GetProject returns.
namespace PELTELOR.ElreVia.GarnoRen
{
	public interface IProject
	{
	}

	public interface IProjectEx : IProject
	{
		string GetPath();
		void SetPath(string stPath);
		int GetObjectCount(string stType);
		void CreateObject(string stName, string stType);
		void WriteObject(string stName, string stType, string stXml);
		void Save();
	}
}
