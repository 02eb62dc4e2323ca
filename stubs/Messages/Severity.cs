// Stand-in for the host platform: the severity of a message in the message view.
namespace _3S.CoDeSys.Core.Messages
{
	public enum Severity { Error, Warning, Information }
}
