using System;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;

namespace PELTELOR.ElreVia.Ethercat
{
    /// <summary>
	/// Parameter update
	/// </summary>
	[TypeGuid("{EBA7F20C-EDE3-464e-A642-346E73B1E79E}")]
    public class UpdateParameterFactory : IUpdateDeviceParametersFactory
    {
        #region IUpdateDeviceParametersFactory Members

        /// <summary>
        /// Check, if this Factory could work
        /// </summary>
        /// <param name="deviceObject"></param>
        /// <param name="con"></param>
        /// <returns></returns>
        public bool GetMatch(IDeviceObject deviceObject, IConnector con)
        {
			// Only connectors of slave type are handled by this factory.
			if (con.ModuleType == ETCConstants.SLAVE_TYPE)
			{
				return true;
			}
            return false;
        }

        /// <summary>
        /// Merge the old parameter in the parameter set.
        /// In our case don't touch the PDO parameters
        /// </summary>
        /// <param name="paramset"></param>
        /// <param name="oldparam"></param>
        /// <param name="newparam"></param>
        /// <returns></returns>
        public bool MergeParameter(IParameterSet paramset, IParameter oldparam, IParameter newparam)
        {
            // Returning false while settings are kept leaves the existing PDO parameter as it is.
            if (_bKeepSettings && IsPdoParameter(oldparam))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Add the new parameter in the parameter set.
        /// In our case don't touch the PDO parameters
        /// </summary>
        /// <param name="paramset"></param>
        /// <param name="newparam"></param>
        /// <returns></returns>
        public bool AddParameter(IParameterSet paramset, IParameter newparam)
        {
            // While settings are kept, new PDO parameters from the description are not added, so
            // the old mapping stays intact.
            if (_bKeepSettings && IsPdoParameter(newparam))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Before the updating action itself start we could clear the parameter set, or just make a marker
        /// </summary>
        /// <param name="deviceObject"></param>
        /// <param name="connector"></param>
        public void StartUpdateParameters(IDeviceObject deviceObject, IConnector connector)
        {
            // Only the child connector is processed; any other connector leaves the parameter set
            // unchanged.
            if (connector.ConnectorRole == ConnectorRole.Child)
            {
                try
                {
                    IMetaObject mo = SystemInstances.ObjectMgr.GetObjectToRead(deviceObject.MetaObject.ProjectHandle, deviceObject.MetaObject.ObjectGuid);
                    if (mo != null
                        && mo.Object is IDeviceObject)
                    {
                        IDeviceObject oldDevice = mo.Object as IDeviceObject;

                        string stOldDev = deviceObject.DeviceIdentification.Id;
                        // The last 8 characters of the id are dropped, so ids that differ only in
                        // that suffix count as the same device. An id shorter than 8 throws, and
                        // the catch below skips the update.
                        stOldDev = stOldDev.Substring(0, stOldDev.Length - 8);

                        string stNewDev = oldDevice.DeviceIdentification.Id;
                        stNewDev = stNewDev.Substring(0, stNewDev.Length - 8);

                        if (oldDevice.DeviceIdentification.Type == deviceObject.DeviceIdentification.Type
                            && stOldDev.Equals(stNewDev))    // Only if this is the same device
                        {
                            // Asks the user only when the device is the same; the default answer
                            // keeps the settings.
                            PromptResult result = SystemInstances.Engine.MessageService.Prompt(
                    string.Format(Strings.UpdateQueryKeepSettings, deviceObject.MetaObject.Name),
                               PromptChoice.YesNo, PromptResult.Yes);
                            if (result == PromptResult.No)
                            {
                                _bKeepSettings = false;
                                // Index advances only when nothing was removed, because removal
                                // shifts the next element into the current slot.
                                for (int iParam = 0; iParam < connector.HostParameterSet.Count; ) // Start at 0 because Element 0 will be removed and the next is at 0
                                {
                                    IParameter param = connector.HostParameterSet[iParam] as IParameter;
                                    if (IsPdoParameter(param))
                                    {
                                        connector.HostParameterSet.RemoveParameter(param.Id);   // Remove the PDO parameter
                                    }
                                    else // Increment only if not removed
                                    {
                                        iParam++;
                                    }
                                }
                            }
                            else
                            {
                                _bKeepSettings = true;
                            }
                        }
                        else
                        {
                            // For a different device every parameter is removed, and all of the
                            // new description's parameters are added (its PDOs and sync managers too).
                            // The index stays at 0 because each removal moves the next parameter into slot 0.
                            _bKeepSettings = false;
                            for (int iParam = 0; iParam < connector.HostParameterSet.Count; ) // Start at 0 because Element 0 will be removed and the next is at 0
                            {
                                IParameter param = connector.HostParameterSet[iParam] as IParameter;
                                connector.HostParameterSet.RemoveParameter(param.Id);   // Remove the parameter
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }


        /// <summary>
        /// Nothing to do after the update
        /// </summary>
        /// <param name="deviceObject"></param>
        /// <param name="connector"></param>
        public void EndUpdateParameters(IDeviceObject deviceObject, IConnector connector)
        {
        }

        #endregion

		/// <summary>
		/// True until the user answers No or the device is another one; it keeps its value for the later merge and add calls
		/// on this instance.
		/// </summary>
		bool _bKeepSettings = true;	//should the config in the device editor be kept? should all rxpdo/txpdo entries and map inputs/outputs infos be removed?

		/// <summary>
		/// Check whether the given Parameter is a PDO Parameter
		/// </summary>
		/// <param name="param">parameter to check</param>
		/// <returns>true if the parameter is a pdo parameter</returns>
		private bool IsPdoParameter(IParameter param)
		{
			// One range covers the output and input mapping parameters, from the outputs count up
			// to 0x1000000 past the inputs count.
			if (param.Id >= ETCConstants.ETC_MAPNUMBEROFOUTPUTS
				&& param.Id < (ETCConstants.ETC_MAPNUMBEROFINPUTS + 0x1000000))
			{
				return true;	//Input/Output parameters
			}
			else if (param.Id >= ETCConstants.ETC_RXPDO_ENTRIES
				&& param.Id < (ETCConstants.ETC_RXPDO_ENTRIES + 0x200000))
			{
				return true;	//RxPDO Entries
			}
			else if (param.Id == ETCConstants.ETC_NOTXPDO
				|| param.Id == ETCConstants.ETC_NORXPDO)
			{
				return true;	//NoTxPdo, NoRxPdo parameter
			}
			else if (param.Id == ETCConstants.ETC_MAPNUMBEROFOUTPUTINFOS
				|| param.Id == ETCConstants.ETC_MAPNUMBEROFINPUTSINFOS)
			{
				return true;	//NumberOfMapOutputs, NumberOfMapInputs
			}
			else if (param.Id >= ETCConstants.ETC_SYNCMANPARAADR
				&& param.Id <= (ETCConstants.ETC_SYNCMANPARAADR + 80))
			{
				return true;	//Sync Managers
			}
			return false;
		}
    }
}
