using System;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.ApplicationObject;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.Core.Messages;
using _3S.CoDeSys.DeviceEditor;


using System.Reflection;
using System.Resources;

namespace PELTELOR.ElreVia.Ethercat
{
	/// <summary>
	/// Common base for the master and slave connector editors. It has no pages and no generic
	/// editor, and it forwards controller login and logout events to virtual handlers.
	/// </summary>
	class EthercatBaseEditor : IConnectorEditor, IBaseDeviceEditor
    {
        #region IConnectorEditor IBaseDeviceEditor Members
        private IConnectorEditorFrame _ParentFrame = null;
		private int _ConnectorId;

		/// <summary>
		/// Each <see cref="IConnectorEditor"/> has an <see cref="IConnectorEditorFrame"/> 
		/// which hosts this <see cref="IConnectorEditor"/>.
		/// </summary>		
		public IConnectorEditorFrame ConnectorEditorFrame
        {
            get { return _ParentFrame; }
            // Setting a frame subscribes to login and logout, and setting null unsubscribes.
            // Setting a non-null frame twice subscribes twice, so each event then calls the
            // handler twice.
            set 
            { 
                // The old frame reference is kept on null. GetHost therefore still resolves the
                // host after the editor has been detached.
                if ( value == null )
                {
                    SystemInstances.OnlineMgr.AfterApplicationLogin -= new AfterApplicationLoginEventHandler(OnlineMgr_AfterApplicationLogin);
                    SystemInstances.OnlineMgr.AfterApplicationLogout -= new AfterApplicationLogoutEventHandler(OnlineMgr_AfterApplicationLogout);
                }
                else
                {
                    _ParentFrame = value;
                    
                    SystemInstances.OnlineMgr.AfterApplicationLogin += new AfterApplicationLoginEventHandler(OnlineMgr_AfterApplicationLogin);
                    SystemInstances.OnlineMgr.AfterApplicationLogout += new AfterApplicationLogoutEventHandler(OnlineMgr_AfterApplicationLogout);
                }
            }
        }

		/// <summary>
		/// Each <see cref="IConnectorEditor"/> has a connector id which associates it with a <see cref="IConnector"/>.
		/// Using the get_Connector function of the ConnectorEditorFrame you can get back your connector.
		/// </summary>		
		public int ConnectorId
        {
            get 
            { 
            	return _ConnectorId;
        	}
        	set
        	{
            	_ConnectorId = value;
            }
        }

		/// <summary>
		/// The <see cref="IConnectorEditorFrame"/> class calls this method to find out 
		/// which parameters should be hidden.
		/// </summary>
		/// <returns>
		/// A filter function determining for each paramater if it should be visible. 
		/// This function can return null if it wants to hide no parameter or all parameters.
		/// In the last case the <see cref="IConnectorEditorFrame"/> shows no tabpage at all.
		/// </returns>
		public HideParameterDelegate GetParameterFilter()
        {
			// Null here means no parameter is hidden by this editor.
			return null;
        }

		/// <summary>
		/// Returns true if the generic editor page should not be shown.
		/// </summary>
		public bool HideGenericEditor
        {
        	// Always true, so the frame shows only the pages this editor supplies.
        	get { return true; }
        }

		/// <summary>
		/// Collection of <see cref="IEditorPage"/>s. Get this property after the editor has been initialized.
		/// </summary>
		virtual public IEditorPage[] Pages
        {
            get { return new IEditorPage[] { }; }
        }

		/// <summary>
		/// Called after the navigator has created an editor and connected it to
		/// a connector. Use this function for initialization.
		/// </summary>
		virtual public void Reload()
        {
        }

		/// <summary>
		/// Save user settings.
		/// </summary>
		virtual public void Save(bool bCommit)
        {
        }
		#endregion

        /// <summary>
        /// True when any application below the host device is logged in.
        /// </summary>
        internal bool IsOnline
        {
            get
            {
                return OnlineState.OnlineApplication != Guid.Empty;
            }
        }

        /// <summary>
        /// Searches two levels below the device object: each sub-object, then its children. It
        /// returns the first application object that is logged in.
        /// </summary>
        internal OnlineState OnlineState
        {
            get
            {
                // Any failure during the search is swallowed. The result is then an empty
                // OnlineState, which callers treat as offline.
                try
                {
                    IMetaObject host = GetHost();
                    if (host != null)
                    {
                        IDeviceObject deviceObject = host.Object as IDeviceObject;
                        if (deviceObject != null && deviceObject.MetaObject != null)
                        {
                            foreach (Guid onlineFolderGuid in deviceObject.MetaObject.SubObjectGuids)
                            {
                                IMetaObjectStub onlineFolder = SystemInstances.ObjectMgr.GetMetaObjectStub(deviceObject.MetaObject.ProjectHandle, onlineFolderGuid);
                                if (onlineFolder != null)
                                {
                                    foreach (Guid onlineAppGuid in onlineFolder.SubObjectGuids)
                                    {
                                        IMetaObjectStub onlineApp = SystemInstances.ObjectMgr.GetMetaObjectStub(deviceObject.MetaObject.ProjectHandle, onlineAppGuid);
                                        if (onlineApp != null && typeof(IApplicationObject).IsAssignableFrom(onlineApp.ObjectType))
                                        {
                                            IOnlineApplication application = SystemInstances.OnlineMgr.GetApplication(onlineAppGuid);
                                            if (application != null && application.IsLoggedIn)
                                            {
                                                return new OnlineState()
                                                {
                                                    OnlineApplication = onlineAppGuid
                                                };
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }  
                // The default OnlineState has Guid.Empty as its application, meaning not online.
                return new OnlineState();              
            }
        }

        /// <summary>
        /// Returns null when there is no frame, no IConnector3 for this id, or no host device,
        /// instead of throwing.
        /// </summary>
        internal IMetaObject GetHost()
        {
            if (ConnectorEditorFrame == null)
            {
                return null;
            }
            IConnector3 connector = ConnectorEditorFrame.GetConnector(ConnectorId, false) as IConnector3;
            if (connector == null)
            {
                return null;
            }
            IDeviceObject deviceObject = connector.GetHost();
            if (deviceObject == null || deviceObject.MetaObject == null)
            {
                return null;
            }
            return deviceObject.MetaObject;
        }

        internal virtual void OnlineMgr_AfterApplicationLogin(object sender, OnlineEventArgs e)
        {
        }

        internal virtual void OnlineMgr_AfterApplicationLogout(object sender, OnlineEventArgs e)
        {
        }


    }
}
