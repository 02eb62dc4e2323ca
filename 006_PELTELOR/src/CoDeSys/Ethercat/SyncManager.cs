/*
 * Reads EtherCAT sync manager settings from a connector's host parameter set. One parameter holds
 * the sync manager count as text, and each parameter at the following IDs holds one sync manager's
 * sub-elements. GetSyncManagersFromDevice calls GetNumberofSyncManagers first, then turns each
 * entry's sub-element strings into the numeric fields of an ETCStructSyncChannel through the
 * language model's IEC converter.
 */
using System;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core;

namespace PELTELOR.ElreVia.Ethercat
{
    public abstract class SyncManager
    {
        /// <summary>
        /// Returns 0 when the connector is null, lacks the count parameter or holds an empty value.
        /// Text that int.TryParse rejects also yields 0, because the out value is then zero.
        /// </summary>
        public static int GetNumberofSyncManagers(IConnector con)
        {
            if (con == null)
            {
                return 0;
            }
            if (!con.HostParameterSet.Contains((long)ETCConstants.ETC_SYNCMANPARAADR))
            {
                return 0;
            }
            string strcnt = con.HostParameterSet.GetParameter((long)ETCConstants.ETC_SYNCMANPARAADR).Value;
            if (strcnt.Length == 0)
            {
                return 0;
            }

            int cnt;
            int.TryParse(strcnt, out cnt);

            return cnt;
        }

        public static ETCStructSyncChannel[] GetSyncManagersFromDevice(IConnector con)
        {
            ETCStructSyncChannel[] channelArray;
            // A null connector gives null, while a count of 0 gives an empty array, so callers
            // must tell these two results apart.
            if (con == null)
                return null;
            int count = GetNumberofSyncManagers(con);
            if (count == 0)
                return new ETCStructSyncChannel[0];
            IConverterFromIEC functionToSyncManager = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
            channelArray = new ETCStructSyncChannel[count];
            // Entries sit at consecutive IDs after the count parameter: with a count of 3, IDs
            // base+1 to base+3 fill slots 0 to 2.
            for (uint j = 1; j <= count; j++)
            {
                IParameter syncParam = con.HostParameterSet.GetParameter((long)(ETCConstants.ETC_SYNCMANPARAADR + j));
                ETCStructSyncChannel channel = new ETCStructSyncChannel();
                // A missing entry leaves its slot at the array's default value.
                if (syncParam == null)
                    continue;
                string strValue;
                // numValue is reused for both ushort fields, while the byte fields are converted
                // straight into the channel.
                ushort numValue;
                strValue = syncParam.SubElements[ETCConstants.ETC_PARAMETER_SYNC_PHYSADDR].Value;
                ConvertHelper.ConvertToUInt16(functionToSyncManager, strValue, out numValue);
                channel.uiPhysStartAdr = numValue;

                strValue = syncParam.SubElements[ETCConstants.ETC_PARAMETER_SYNC_LENGTH].Value;
                ConvertHelper.ConvertToUInt16(functionToSyncManager, strValue, out numValue);
                channel.uiLength = numValue;

                strValue = syncParam.SubElements[ETCConstants.ETC_PARAMETER_SYNC_FLAGTYPE].Value;
                ConvertHelper.ConvertToByte(functionToSyncManager, strValue, out channel.byFlagTypeDir);

                strValue = syncParam.SubElements[ETCConstants.ETC_PARAMETER_SYNC_FLAGEVENT].Value;
                ConvertHelper.ConvertToByte(functionToSyncManager, strValue, out channel.byFlagEvent);

                strValue = syncParam.SubElements[ETCConstants.ETC_PARAMETER_SYNC_FLAGCTRL].Value;
                ConvertHelper.ConvertToByte(functionToSyncManager, strValue, out channel.byFlagCtrl);

                strValue = syncParam.SubElements[ETCConstants.ETC_PARAMETER_SYNC_TYPE].Value;
                ConvertHelper.ConvertToByte(functionToSyncManager, strValue, out channel.byType);

                channelArray[j - 1] = channel;

            }
            return channelArray;
        }
    }

}
