/*
 * Carries the device object that a safety-module event refers to, handed to handlers through the
 * delegate's args parameter.
 */
using System;
using _3S.CoDeSys.DeviceObject;

namespace PELTELOR.ElreVia.LegacyHelper
{
    public delegate void SafetyModuleEventHandler(object sender, SafetyModuleEventArgs args);
    
    public class SafetyModuleEventArgs:EventArgs
    {
        /// <summary>
        /// Set only by the constructor; the class exposes no setter.
        /// </summary>
        private IDeviceObject _deviceObject;
        
        public SafetyModuleEventArgs(IDeviceObject deviceObject)
        {
            _deviceObject = deviceObject;
        }

        public IDeviceObject DeviceObject
        { 
            get { return _deviceObject; } 
        }
    }
}
