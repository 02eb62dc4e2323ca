/*
 * Keeps one shared PlcOnlineConnection in a static field and exposes static commands that forward
 * to it. Login or SetConfiguration must succeed before the reset, LED, name, address, scan,
 * PROFINET start/stop or download commands are used. Each of those commands dereferences
 * connection, which is null before login and after a failed configuration or a logout. The
 * singleton instance separately tracks a list of connections that the instance Logout and
 * LogoutAll log out and remove. The static Logout ends the shared connection and clears it.
 */
using static _3S.CoDeSys.Core.SystemInstances;
using _3S.CoDeSys.Core.Objects;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.Core;
using PELTELOR.ElreVia.GarnoRen;
using ErrorLogging;

namespace GarteDor
{
    /// <summary>
    /// Utility class for retrieving PLC memory related items.
    /// </summary>
    class OnlineHandler
    {
        static private OnlineHandler instance;
        public static PlcOnlineConnection connection;
        /// <summary>
        /// Creates the instance on the first call and returns that same instance afterwards.
        /// </summary>
        public static OnlineHandler GetInstance()
        {
            if (instance == null)
            {
                instance = new OnlineHandler();
            }
            return instance;
        }

        IList<PlcOnlineConnection> onlineObjects = new List<PlcOnlineConnection>();
        Dictionary<Guid, PlcOnlineConnection> configuredDevices = new Dictionary<Guid, PlcOnlineConnection>();
      
        private OnlineHandler()
        {

        }

        public bool IsOnline(Guid deviceGuid)
        {
            return false;
        }

        public static bool SetConfiguration(Guid connectedGuid)
        {
            // Replaces any earlier shared connection; the new one is kept only if
            // SetConfigurationSettings succeeds, otherwise connection is reset to null and false
            // is returned.
            connection = new PlcOnlineConnection(connectedGuid);
            if ( connection.LoadGatewaySettingsFromDeviceObject())
            {
                
                }
            if (connection.SetConfigurationSettings())
            {
                return true;
            }
            else
            {
                connection = null;
                return false;
            }
        }
        public static bool FactoryReset(ProfinetScanControl ScanCtrl)
        {
            return connection.FactoryReset(ScanCtrl);
        }

        public static bool ResetLED(ProfinetScanControl ScanCtrl)
        {
            return connection.ResetLED(ScanCtrl);
        }

        public static bool SetLED(ProfinetScanControl ScanCtrl)
        {
            return connection.SetLED(ScanCtrl);
        }

        public static bool SetDCPName(ProfinetScanControl ScanCtrl)
        {
            return connection.SetDCPName(ScanCtrl);
        }

        public static bool SetIPAddr(ProfinetScanControl ScanCtrl, bool bwasZero)
        {
            return connection.SetIPAddr(ScanCtrl, bwasZero);
        }


        /// <summary>
        /// couplerIndex is passed by ref so the connection can write a value back into the caller's
        /// variable.
        /// </summary>
        public static bool LogintoScanForSlaves(ref ushort couplerIndex)
        {
            return connection.LogintoScanForSlaves( ref couplerIndex);
        }

        public static bool ScanForSlaves()
        {
            return connection.ScanForSlaves();
        }

        public static bool StartPNETComm()
        {
            return connection.StartPNETComm();
        }

        public static bool StopPNETComm()
        {
            return connection.StopPNETComm();
        }

        public static bool DownloadMinimumConfig()
        {
            return connection.DownloadMinimumConfig();
        }

        public static bool DownloadMinimumConfigEnd()
        {
            return connection.DownloadMinimumConfigEnd();
        }
        
        public static bool InitScanSlaves( ushort couplerIndex)
        {
            return connection.InitScanForSlaves( couplerIndex);
        }
        
        public static bool Login(Guid connectedGuid)
        {
            bool retValue = false;

            try
            {
                // The wait cursor shows during login, and the finally block sets Cursor.Current to
                // null, which restores the default cursor even after an exception.
                Cursor.Current = Cursors.WaitCursor;

                connection = new PlcOnlineConnection(connectedGuid);
                if (connection.LoadGatewaySettingsFromDeviceObject())
                {

                }
                else
                {
                    connection = new PlcOnlineConnection(connectedGuid);
                }

                if (connection == null)
                    retValue = false;
                else
                {
                    // SetConfiguration builds its own connection for the same Guid and assigns it
                    // to the static field, so that instance, not the one created above, is what
                    // later commands use.
                    retValue = OnlineHandler.SetConfiguration(connectedGuid);
                    if (retValue == true)
                    {
                        connection.connectedGuid = connectedGuid;

                        retValue = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported but not rethrown, so the caller only sees the returned
                // flag, which stays false unless SetConfiguration had already succeeded.
                ReportExcept.ReportException(ex, "Fatal Error during Login occured", false);
            }
            finally
            {
                Cursor.Current = null;
            }
            return retValue;
        }

        /// <summary>
        /// Only affects connections held in onlineObjects; the shared static connection is left as
        /// it is.
        /// </summary>
        public void Logout(PlcOnlineConnection con)
        {
            PlcOnlineConnection conToRemove = con;
            if (conToRemove == null)
                return;

            conToRemove.LogoutFromDevice();
            onlineObjects.Remove(conToRemove);
            conToRemove = null;
        }


        /// <summary>
        /// Ends the shared connection and clears the field; with no connection set it does nothing.
        /// </summary>
        public static void  Logout()
        {
            if (connection == null)
                return;

            connection.LogoutFromDevice();            
            connection = null;
            
        }

        public void LogoutAll()
        {
            
            // Iterates over a copy of the list because Remove is called on onlineObjects inside
            // the loop, which would otherwise invalidate the enumerator.
            foreach (PlcOnlineConnection con in new List<PlcOnlineConnection>(onlineObjects))
            {
                PlcOnlineConnection conToRemove = con;
                if (conToRemove == null)
                    return;

                conToRemove.LogoutFromDevice();
                onlineObjects.Remove(conToRemove);
                conToRemove = null;
            }
        }

    }

}
