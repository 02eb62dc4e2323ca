/*
 * Picks the editor control for one connector of a device, based on the connector's module type,
 * its role (parent or child) and, for all but the CANopen slave case, whether the device
 * identification Id starts with "1020". GetMatch scores a connector and Create builds its control.
 * Both test the same combinations, so a connector that GetMatch scores 100 always gets a non-null
 * control from Create, and one scored -1 gets null.
 */
using System;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;

namespace DRAVEVIO.AC500.DeviceEditor_Couplers
{
    [TypeGuid("{9D782848-1FB1-40ec-B28E-96FEBC9D6F9A}")]
    internal class CouplersFactory : IConnectorEditorFactory
    {
        /// <summary>
        /// These module type codes are compared with connector.ModuleType in both Create and
        /// GetMatch, so changing a value here changes both methods at once.
        /// </summary>
        private const int ProfinetSlaveModuleType = 81;
        private const int ProfinetMasterModuleType = 80;
        private const int ProfibusSlaveModuleType = 33;
        private const int ProfibusMasterModuleType = 32;
        private const int CanBusModuleType = 35308;
        private const int CanOpenSlaveModuleType = 18;

        #region IConnectorEditorFactory Members

        /// <summary>
        /// Branches are tested top to bottom and the first match returns. For example, module type
        /// 33 with role Child on a device whose Id starts with "1020" yields ProfibusSlave_Control,
        /// while the same type with role Parent matches no branch and reaches the null return.
        /// </summary>
        public IConnectorEditor Create(IDeviceObject deviceObject, IConnector connector, HideParameterDelegate paramFilter)
        {
            if ((connector.ModuleType == ProfinetSlaveModuleType) && (connector.ConnectorRole == ConnectorRole.Child) &&
                 (deviceObject.DeviceIdentification.Id.StartsWith("1020"))) //1020 is the category of all AC500 devices
            {
                return new ProfinetSlave_Control(deviceObject, connector);
            }
            if (((connector.ModuleType == ProfinetMasterModuleType) && (connector.ConnectorRole == ConnectorRole.Parent) && (deviceObject.DeviceIdentification.Id.StartsWith("1020"))))
            {
                return new ProfinetMaster_Control(deviceObject, connector);
            }
            if (((connector.ModuleType == ProfibusSlaveModuleType) && (connector.ConnectorRole == ConnectorRole.Child) && (deviceObject.DeviceIdentification.Id.StartsWith("1020"))))
            {
                return new ProfibusSlave_Control(deviceObject, connector);
            }
            if ((connector.ModuleType == ProfibusMasterModuleType) && (connector.ConnectorRole == ConnectorRole.Parent) && (deviceObject.DeviceIdentification.Id.StartsWith("1020")))
            {
                return new ProfibusMaster_Control(deviceObject, connector);
            }
            if ((connector.ModuleType == CanBusModuleType) && (connector.ConnectorRole == ConnectorRole.Child) && (deviceObject.DeviceIdentification.Id.StartsWith("1020")))
            {
                return new CANBus_Control(deviceObject, connector);
            }
            // This branch has no Id prefix check, so a CANopen slave child connector gets
            // CANSlave_Control on any device.
            if (connector.ModuleType == CanOpenSlaveModuleType && connector.ConnectorRole == ConnectorRole.Child)
            {
                return new CANSlave_Control(deviceObject, connector);
            }

            return null;
        }

        /// <summary>
        /// Groups Create's branches by role and returns 100 where Create would build a control. Any
        /// branch added to or removed from Create needs the same change here, or the two methods
        /// disagree.
        /// </summary>
        public int GetMatch(IDeviceObject deviceObject, IConnector connector)
        {
            if (
                ((connector.ModuleType == ProfinetSlaveModuleType) ||
                (connector.ModuleType == ProfibusSlaveModuleType))
                && (connector.ConnectorRole == ConnectorRole.Child)
                && deviceObject.DeviceIdentification.Id.StartsWith("1020")
                )
            {
                return 100;
            }
            if (((connector.ModuleType == ProfibusMasterModuleType) ||
                (connector.ModuleType == ProfinetMasterModuleType))
                && (connector.ConnectorRole == ConnectorRole.Parent)
                && (deviceObject.DeviceIdentification.Id.StartsWith("1020")))
            {
                return 100;
            }
            if (((connector.ModuleType == CanBusModuleType)
                && ((connector.ConnectorRole == ConnectorRole.Child))
                && (deviceObject.DeviceIdentification.Id.StartsWith("1020"))))
            {
                return 100;
            }
            if (connector.ModuleType == CanOpenSlaveModuleType && connector.ConnectorRole == ConnectorRole.Child)
            {
                return 100;
            }
            // -1 covers every combination for which Create returns null.
            return -1;
        }
        #endregion

    }
}
