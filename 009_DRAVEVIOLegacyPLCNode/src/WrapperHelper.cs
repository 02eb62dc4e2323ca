/*
 * Resolves a description through a device's string table, splitting the identifier at its colon
 * into the two keys ResolveString takes, with stDefault passed along.
 */
using System;
using _3S.CoDeSys.DeviceObject;

namespace DRAVEVIO.LegacyPLCNode
{
    static class WrapperHelper
    {
        public const int DIAGINPUTIDMIN = 100;

        internal static bool GetCorrespondingString(IDeviceObject6 deviceObject, string stIdentifier, string stDefault, out string stValue)
        {
            if (string.IsNullOrEmpty(stIdentifier))
                throw new System.ArgumentException("stIdentifier");
            if (deviceObject == null)
                throw new ArgumentNullException("deviceObject");

            IStringTable2 stringTable = deviceObject.StringTable;
            stValue = string.Empty;

            if (stringTable == null)
                return false;
            // Example: "a:b" looks up "a" and "b"; "a" or "a:b:c" returns false with stValue
            // empty, as does a device without a string table. An empty identifier or null device
            // throws.
            string[] temp = stIdentifier.Split(':');

            if (temp.Length != 2)
                return false;

            return stringTable.ResolveString(temp[0], temp[1], stDefault, out stValue);
        }
    }
}
