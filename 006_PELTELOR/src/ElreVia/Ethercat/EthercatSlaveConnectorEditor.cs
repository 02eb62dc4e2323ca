/*
 * Builds and orders the editor pages of an EtherCAT slave connector. It picks which of six pages
 * to show from the master's auto-config parameter, the slave's own host parameters, the device
 * description helper and whether an application on the device is logged in. Reload must run before
 * Pages or Save, because Reload creates the XML helper and the pages and wires each page to this
 * editor, the frame and the connector id. Login and logout events subscribed by the base class ask
 * the frame to refresh, so the online page follows the login state. The editor also registers with
 * ModularDeviceManager by device guid and runs that manager's pending updates at once, or when it
 * becomes visible again if it is hidden.
 */
using System;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.Core.Messages;
using _3S.CoDeSys.Core;


using PELTELOR.ElreVia.Ethercat.ModularDevice;
using System.Diagnostics;


namespace PELTELOR.ElreVia.Ethercat
{
	partial class EthercatSlaveConnectorEditor : EthercatBaseEditor, IDisposable, IVisibleEditor
    {
        /// <summary>
        /// These page instances are replaced on each Reload, and Pages returns these same
        /// references.
        /// </summary>
        private EthercatSlaveEditorPage _slavePage;
        private EthercatFmmuSyncEditorPage _mmusyncPage;
        private EthercatProcessDataPage _pdslavePage;
        private EthercatProcessDataSimplePage _pdslavesimplePage;
        private EtherCATSDOPage _sdoPage;
        private EtherCATOnlinePage _onlinePage;

        /// <summary>
        /// Set from the associated device object on the first Reload and kept across later reloads;
        /// Pages calls it, so it must be non-null by then.
        /// </summary>
        private XMLFileHelper _helper;

        private Guid _deviceGuid;
        internal EthercatSlaveConnectorEditor(Guid deviceGuid)
        {
            _deviceGuid = deviceGuid;
            // Registers at construction time; Dispose removes the entry under the same guid kept
            // in _deviceGuid.
            ModularDeviceManager.AddEditor(deviceGuid, this);
        }

        public void Dispose()
        {
            ModularDeviceManager.RemoveEditor(_deviceGuid);
        }

        /// <summary>
        /// This helper was created to avoid recreating the xml document each time.
        /// </summary>
        public XMLFileHelper XmlHelper
        {
            get 
            {
                return _helper;
            }
        }

        /// <summary>
        /// Get the page collection for this connector editor
        /// </summary>
        public override IEditorPage[] Pages
        {
            get
            {
                // check if we should display the fixed PDO configuration for the Slave
                // don't show the Process Data (Scanned) page
                // ---------------------------------------
                // root folder 'Expert Settings' = 0 --> display the fixed mapping according to Device Description
                bool bExpertMode = false;
                IConnector topconn = this.GetConnectorMaster();

                if (topconn != null)
                {
                    IParameter autoconfigParam = topconn.HostParameterSet.GetParameter(ETCConstants.ETC_AUTOCONFIG);
                    if (autoconfigParam != null)
                    {
                        int iAutoConfigOptions;
                        int.TryParse(autoconfigParam.Value, out iAutoConfigOptions);
                        // Only bit 0 of the master's auto-config value counts. "1" or "3" turn
                        // expert mode on and hide the FMMU/Sync page, while "2", an empty value or
                        // a non-numeric value leave it off.
                        bExpertMode = (iAutoConfigOptions & 1) != 0;
                    }
                }

                // wenn Parameter nicht gesetzt ist, wird die Editorseite normal angezeigt

                // check the Expert Settings option
                // if enabled, show the additional pages
                bool bInputPage = false;
                bool bProfileSelection = false;

                IConnector cn = ConnectorEditorFrame.GetConnector(this.ConnectorId, false);
                if (cn != null)
                {
                    if (cn.HostParameterSet.Contains(ETCConstants.ETC_EXPERTSETTINGS))
                    {
                        string stValue = cn.HostParameterSet.GetParameter(ETCConstants.ETC_EXPERTSETTINGS).Value;
                        if (stValue != null && stValue.Length > 0)
                        {
                            // Any value other than a case-insensitive "TRUE", such as "1", leaves
                            // the process data page and the online page hidden.
                            bInputPage = (string.Compare(stValue, "TRUE", StringComparison.OrdinalIgnoreCase) == 0);
                        }
                    }

                    if (cn.HostParameterSet.Contains(ETCConstants.ETC_PRODUCTCODESLAVE))
                    {
                        string stValue = cn.HostParameterSet.GetParameter(ETCConstants.ETC_PRODUCTCODESLAVE).Value;
                        // Only the exact string "0" for the slave product code hides the main
                        // slave page; "00" or an empty value do not.
                        if (stValue == "0")
                        {
                            bProfileSelection = true;
                        }
                    }
                }
                // The non-short-circuit | runs all three checks, including the modular device
                // check, every time Pages is read.
                bool bHasSDOPages = _helper.HasCanOpen() | _helper.HasSercos() | ModularDeviceManager.Instance.CheckModularDevice(cn.GetDeviceObject());

                int noTxPdo = 0, noRxPdo = 0;
                try
                {
                    // If reading either parameter throws, the exception is swallowed. That count
                    // then keeps 0, or the value already parsed for the first count. A non-numeric
                    // value also gives 0.
                    int.TryParse(cn.HostParameterSet.GetParameter(ETCConstants.ETC_NOTXPDO).Value, out noTxPdo);
                    int.TryParse(cn.HostParameterSet.GetParameter(ETCConstants.ETC_NORXPDO).Value, out noRxPdo);
                }
                catch { }

                OnlineState onlineState = this.OnlineState;
                // totalCount starts at six possible pages and loses one for each page the
                // conditions below leave out. Each decrement mirrors one of the fill conditions
                // further down, so the two blocks must change together. Example: expert mode off,
                // input page off, SDO pages on, two TxPDOs, no profile selection and offline give
                // 6 - 1 - 1 = 4 pages: slave, FMMU/Sync, simple process data and SDO.
                int totalCount = 6;
                if (bExpertMode)
                    totalCount--;
                if (!bInputPage)
                    totalCount--;
                if (!bHasSDOPages)
                    totalCount--;
                if (noTxPdo == 0 && noRxPdo == 0)
                    totalCount--;
                if (bProfileSelection)
                    totalCount--;
                // The online page needs both the Expert Settings flag and a logged-in application
                // found by OnlineState.
                if (!bInputPage || onlineState.OnlineApplication == Guid.Empty)
                    totalCount--;

                IEditorPage[] pages = new IEditorPage[totalCount];
                int iCounter = 0;

                // The fill order sets the tab order: slave, FMMU/Sync, process data, simple
                // process data, SDO, online.
                if (!bProfileSelection)
                    pages[iCounter++] = _slavePage;

                if (!bExpertMode)
                    pages[iCounter++] = _mmusyncPage;
                if (bInputPage)
                    pages[iCounter++] = _pdslavePage;

                if (noTxPdo != 0 || noRxPdo != 0)
                    pages[iCounter++] = _pdslavesimplePage;

                if (bHasSDOPages)
                    pages[iCounter++] = _sdoPage;

                if (bInputPage && onlineState.OnlineApplication != Guid.Empty)
                    pages[iCounter++] = _onlinePage;

                return pages;
            }
        }

        /// <summary>
        /// Reload the connector editor pages
        /// </summary>
        public override void Reload()
        {
            try
            {
                //read the xmldoc for later use
                if(_helper == null)
                _helper = new XMLFileHelper(this.ConnectorEditorFrame.GetAssociatedDeviceObject(false));


                // Every Reload replaces the pages with new instances.
                _slavePage = new EthercatSlaveEditorPage();
                _mmusyncPage = new EthercatFmmuSyncEditorPage();
                _pdslavePage = new EthercatProcessDataPage();
                _pdslavesimplePage = new EthercatProcessDataSimplePage();
                _sdoPage = new EtherCATSDOPage();

                _slavePage.Editor = this;
                _sdoPage.Editor = this;
                _pdslavePage.Editor = this;
                _pdslavesimplePage.Editor = this;

                _mmusyncPage.ConnectorEditorFrame = base.ConnectorEditorFrame;
                _slavePage.ConnectorEditorFrame = base.ConnectorEditorFrame;
                _pdslavePage.ConnectorEditorFrame = base.ConnectorEditorFrame;
                _pdslavesimplePage.ConnectorEditorFrame = base.ConnectorEditorFrame;
                _sdoPage.ConnectorEditorFrame = base.ConnectorEditorFrame;

                _mmusyncPage.ConnectorId = base.ConnectorId;
                _slavePage.ConnectorId = base.ConnectorId;
                _pdslavePage.ConnectorId = base.ConnectorId;
                _pdslavesimplePage.ConnectorId = base.ConnectorId;
                _sdoPage.ConnectorId = base.ConnectorId;

                // The pages are reloaded only after all of them have been given the frame and the
                // connector id.
                _mmusyncPage.Reload();
                _slavePage.Reload();
                _pdslavePage.Reload();
                _pdslavesimplePage.Reload();
                _sdoPage.Reload();

                // The online page is created and reloaded every time, even though Pages shows it
                // only while an application is logged in.
                _onlinePage = new EtherCATOnlinePage();
                _onlinePage.ConnectorEditorFrame = base.ConnectorEditorFrame;
                _onlinePage.ConnectorId = base.ConnectorId;
                _onlinePage.Editor = this;
                _onlinePage.Reload();

                return;
            }
            catch (Exception ex)
            {
                // Errors go to the message service and do not propagate. Pages created before the
                // failure stay assigned; the rest keep their earlier instances, or stay null on
                // the first load.
                SystemInstances.Engine.MessageService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Save all changes from the connector editor's pages
        /// </summary>
        /// <param name="bCommit"></param>
        public override void Save(bool bCommit)
        {
            // Only the slave page and the SDO page are saved; this editor does not call Save on
            // the other pages.
            _slavePage.Save(bCommit);
            _sdoPage.Save(bCommit);
            return;
        }

        internal override void OnlineMgr_AfterApplicationLogin(object sender, OnlineEventArgs e)
        {
            // Only a frame that implements IParameterSetEditorFrame2 is asked to refresh. Pages
            // then reflects the new login state, which decides whether the online page is
            // included.
            if (this.ConnectorEditorFrame is IParameterSetEditorFrame2)
            {
                IParameterSetEditorFrame2 frame = (IParameterSetEditorFrame2)this.ConnectorEditorFrame;
                frame.UpdatePages(this);
            }
        }

        internal override void OnlineMgr_AfterApplicationLogout(object sender, OnlineEventArgs e)
        {
            // Same refresh as on login, so the online page drops out once no application is logged
            // in.
            if (this.ConnectorEditorFrame is IParameterSetEditorFrame2)
            {
                IParameterSetEditorFrame2 frame = (IParameterSetEditorFrame2)this.ConnectorEditorFrame;
                frame.UpdatePages(this);
            }
        }


        private bool isHidden;
        public bool IsHidden
        {
            get
            {
                return isHidden;
            }
            set
            {
                // Becoming visible runs an update that ModularDeviceManager queued while the
                // editor was hidden.
                isHidden = value;

                //update only if we have a pending update. such an update is enscheduled by the ModularDeviceManager if this page was not available
                if (!IsHidden && this.NeedMDPUpdate)
                    ExecuteDeferredMDPUpdate();
            }
        }

        /// <summary>
        /// Set by PerformPendingUpdate and cleared only by ExecuteDeferredMDPUpdate, so a requested
        /// update survives while the editor is hidden.
        /// </summary>
        private bool _bNeedMDPUpdate = false;
        internal bool NeedMDPUpdate
        {
            get
            {
                return _bNeedMDPUpdate;
            }
            private set
            {
                _bNeedMDPUpdate = value;
            }
        }

        internal void PerformPendingUpdate()
        {
            // The flag is set first. While the editor is hidden, the request waits until IsHidden
            // turns false; when it is visible, the update runs at once.
            NeedMDPUpdate = true;
            if (!IsHidden && this.NeedMDPUpdate)
                ExecuteDeferredMDPUpdate();
        }

        internal void ExecuteDeferredMDPUpdate()
        {
            // The flag is cleared before the manager call, so the request counts as handled even
            // if that call throws.
            NeedMDPUpdate = false;
            IDeviceObject deviceObject = this.ConnectorEditorFrame.GetAssociatedDeviceObject(true);
            ModularDeviceManager.Instance.PerformPendingUpdate(deviceObject);
        }

        /// <summary>
        /// The master connector above this slave, or null when the editor has no frame yet.
        /// </summary>
        internal IConnector GetConnectorMaster()
        {
            IDeviceObject slave = ConnectorEditorFrame == null ? null : ConnectorEditorFrame.GetAssociatedDeviceObject(false);
            // A missing device object or meta object also gives null. Otherwise ETCHelper looks up
            // the master from the slave's guid and project handle.
            return slave == null || slave.MetaObject == null ? null : ETCHelper.GetConnectorMaster(slave.MetaObject.ObjectGuid, slave.MetaObject.ProjectHandle);
        }
    }
}
