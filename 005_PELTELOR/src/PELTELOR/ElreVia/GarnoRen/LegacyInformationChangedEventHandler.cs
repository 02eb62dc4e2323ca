/*
 * Signature for handlers that take the sender and a LegacyInformationChangedEventArgs.
 */
using System.Runtime.CompilerServices;

namespace PELTELOR.ElreVia.GarnoRen
{
	public delegate void LegacyInformationChangedEventHandler(object sender, LegacyInformationChangedEventArgs e);
}
