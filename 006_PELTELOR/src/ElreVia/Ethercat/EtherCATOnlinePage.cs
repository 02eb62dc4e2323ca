/*
 * Provides an online tab for an EtherCAT slave in the device editor: buttons request state-machine
 * transitions, move firmware files over FoE and read or write the slave EEPROM, while two watched
 * FB variables show the current and requested state. Each action builds an ETCOnlineService in
 * SendETCService, which addresses the slave and opens the online connection before sending a
 * tagged service. Responses come back through EtcCallback, which hands matching data to the
 * service's reader callback. File transfers resend themselves packet by packet until the reader
 * reports completion; a finish handler then writes the file or reports an error and re-enables the
 * buttons. Group enabling follows the login state of the editor's online application and is
 * refreshed by online-manager events that are hooked while the control's handle exists.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text;

using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceEditor;
using PELTELOR.ElreVia.Ethercat;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Online;

namespace PELTELOR.ElreVia.Ethercat
{
	public class EtherCATOnlinePage : System.Windows.Forms.UserControl, IEditorPage, IEditorPageAppearance
	{
		#region Member
	
		private IConnectorEditorFrame _ParentFrame = null;
		private int _ConnectorId = 0 ;
		private EthercatSlaveConnectorEditor _editor = null;
		/// <summary>
		/// Set by the frame's ParameterChanged event and consumed on the next Paint, so several
		/// parameter changes cause only one Reload.
		/// </summary>
		private bool _bReload = false;
		/// <summary>
		/// Created lazily by GetOnlineService and reused for every later service and by
		/// CloseService.
		/// </summary>
		private IOnlineDevice _onlineDevice;
		/// <summary>
		/// True once SharedConnect was used, so CloseService must release the connection with
		/// SharedDisconnect and the same _ConnectObject token instead of Disconnect.
		/// </summary>
		private bool _bSharedConnect = false;

		// Watch-Referenzen
		private IOnlineVarRef[] _ovr = null;  // Online-Referenz-Pointer-Array
		private int       _numVars;      // Anzahl Watch-Variablen	
	
		/// <summary>
		/// Index 0 is an empty placeholder; only indices 1 and 2 are ever watched, and OnOvrChanged
		/// maps index 1 to the current-state box and index 2 to the requested-state box.
		/// </summary>
		private String[] _varname = {"", "m_wSlaveStateAct", "m_wSlaveStateRequest"};  // Namen der watchbaren Membervariablen aus der FB-Klasse

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox _grpStateMachine;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox _tbRequestedState;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox _tbCurrentState;
		private System.Windows.Forms.Button _btSaveOp;
		private System.Windows.Forms.Button _btBootstrap;
		private System.Windows.Forms.Button _btOp;
		private System.Windows.Forms.Button _btPreOp;
		private System.Windows.Forms.Button _btInit;
		private System.Windows.Forms.GroupBox _grpFoE;
		private System.Windows.Forms.Button _btUpload;
		private System.Windows.Forms.Button _btDownload;
		private System.Windows.Forms.GroupBox _grpEeprom;
		private System.Windows.Forms.Button _btReadEeprom;
		private System.Windows.Forms.Button _btWriteEeprom;
		/// <summary>
		/// Token passed to both SharedConnect and SharedDisconnect, so the same instance must be
		/// used for both calls.
		/// </summary>
		private object _ConnectObject = new object();	// for receive state events
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.ProgressBar _progress;

		#endregion

		#region Constructor
		/// <summary>
		/// Only builds the controls; editor, frame and connector id are assigned afterwards through
		/// the properties.
		/// </summary>
		public EtherCATOnlinePage()
		{
			// Dieser Aufruf ist für den Windows Form-Designer erforderlich.
			InitializeComponent();
		}
		#endregion		


		#region IEditorPage Members
		public System.Windows.Forms.Control Control
		{
			get 
			{
				return this;
			}
		}

		public System.Drawing.Icon Icon
		{
			get 
			{
				// No icon is supplied for this page.
				return null;
			}
		}

		public string PageName
		{
			get 
			{
				return Strings.EtherCATOnlinePageName;
			}
		}

		public string PageIdentifier
		{
			get 
			{
				// Constant identifier, independent of the localized PageName.
				return "EthercatOnlinePage";
			}
		}

		internal EthercatSlaveConnectorEditor Editor
		{
			get { return _editor; }
			set { _editor = value; }
		}
		#endregion


		public IConnectorEditorFrame ConnectorEditorFrame
		{
			get 
			{
				return _ParentFrame;
			}
			// Assigning a frame subscribes to its ParameterChanged event; assigning null only
			// unhooks the handler from the current frame and returns, so _ParentFrame keeps its
			// old reference.
			set 
			{
				if(value == null && _ParentFrame != null)
				{
					_ParentFrame.ParameterChanged -= new ParameterChangedEventHandler(_ehParameterChanged);
					return;
				}
				_ParentFrame = value;
				_ParentFrame.ParameterChanged += new ParameterChangedEventHandler(_ehParameterChanged);
			}
		}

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

		private void _ehParameterChanged(object sender, ParameterChangedEventArgs e)
		{
			_bReload = true;
		}

		/// <summary>
		/// Rebuilds the watches first and then re-evaluates which groups are enabled; any failure
		/// while creating watches is ignored so that the enabling step still runs.
		/// </summary>
		public void Reload()
		{
			try
			{
				PrepareWatchParameter(); //-- to update the parameters for the FB uType, if necessary
			}
			catch
			{}

			EnableGroups();
		}

		/// <summary>
		/// Nothing to commit: the page only issues online commands and keeps no editable
		/// parameters.
		/// </summary>
		public void Save(bool bCommit)
		{
		}


		/// <summary>
		/// Treats the page as logged in only when the editor reports a non-empty online application
		/// whose state is LoggedIn; any exception on the way counts as logged out. The EEPROM and
		/// state-machine groups follow that flag directly, while the FoE group additionally needs
		/// the device description to offer FoE and keeps its previous state when no editor or
		/// XmlHelper is present.
		/// </summary>
		private void EnableGroups()
		{
			bool bLoggedIn = false;
			Guid guidApplication = Guid.Empty;
			try
			{
				if (_editor != null)
					guidApplication = _editor.OnlineState.OnlineApplication;
			
				if (guidApplication != Guid.Empty)
				{
					IOnlineApplication oa = SystemInstances.OnlineMgr.GetApplication(guidApplication);
					if (oa.ApplicationState == ApplicationState.LoggedIn)
						bLoggedIn = true;
				}
			}
			catch
			{}
			
			this._grpEeprom.Enabled = bLoggedIn;
			// check if FoE available
			if (_editor != null && _editor.XmlHelper != null)
				_grpFoE.Enabled = _editor.XmlHelper.HasFoE() && bLoggedIn;
			_grpStateMachine.Enabled = bLoggedIn;
		}

		#region Online-Interface Kommunikation

		/// <summary>
		/// Does nothing once a device exists. Otherwise it takes the guid of the editor's host
		/// object, tries CreateOnlineDevice first and falls back to GetOnlineDevice, swallowing
		/// exceptions from both; without a host guid it only reports the missing gateway, leaving
		/// _onlineDevice null.
		/// </summary>
		private void GetOnlineService()
		{
			if(_onlineDevice == null)
			{
				Guid guidDev = Guid.Empty;
				if (_editor != null)
				{
					IMetaObject obj = _editor.GetHost();
					if(obj != null)
						guidDev = obj.ObjectGuid;
				}
	
				if (guidDev != Guid.Empty)
				{
					try { _onlineDevice = SystemInstances.OnlineMgr.CreateOnlineDevice(guidDev); }
					catch {}

					if(_onlineDevice == null)
					{
						try { _onlineDevice = SystemInstances.OnlineMgr.GetOnlineDevice(guidDev); }
						catch {}
					}					
				}
				else
					SystemInstances.Engine.MessageService.Error(Strings.No_Gateway);

			}
		}

		/// <summary>
		/// Errors, including a missing device, are swallowed because this runs while the handle is
		/// being destroyed.
		/// </summary>
		public void CloseService()
		{
			try
			{
				if (_bSharedConnect)
				{
					IOnlineDevice3 od2 = _onlineDevice as IOnlineDevice3;
					if(od2 != null)
						od2.SharedDisconnect(_ConnectObject);
				}
				else
					_onlineDevice.Disconnect(); 
			}
			catch
			{}
		}

		/// <summary>
		/// Adopts the passed device, connects if needed and sends one request; the result arrives
		/// in EtcCallback. A shared connection is preferred when the device supports
		/// IOnlineDevice3, with a plain Connect as fallback. Returns true only when the request was
		/// dispatched; connection errors are shown as messages, not thrown.
		/// </summary>
		bool SendAsyncService(IOnlineDevice onlineDevice, ETCOnlineService etcservice)
		{
			if (onlineDevice != null)
			{
				_onlineDevice = onlineDevice;
				try{
					if(!_onlineDevice.IsConnected)
					{
						IOnlineDevice3 od2 = _onlineDevice as IOnlineDevice3;
						if(od2 != null)
						{
							od2.SharedConnect(_ConnectObject);
							_bSharedConnect = true;
						}
					}
					if(!_onlineDevice.IsConnected)
						_onlineDevice.Connect();}
				catch(Exception e){ SystemInstances.Engine.MessageService.Error(e.Message);}
				
				if(_onlineDevice.IsConnected)
				{
					ITaggedServiceWriter writer;
					IComplexNodeWriter cnw;
					IDataNodeWriter dnw;
					// The request holds one complex tag 129; its data tag 1 carries the addressing
					// header in this order: module instance (uint), slave address (ushort), the 16
					// bytes of ReferenceNumber and the service type (byte).
					writer = _onlineDevice.CreateService(17L, 1);

					cnw = writer.AddComplexTag(129);

					dnw = cnw.AddDataTag(1, _3S.CoDeSys.Core.Online.ContentAlignment.Align40);
					dnw.Write((uint)etcservice.ModuleInstance);

					dnw.Write((ushort)etcservice.SlaveAddress);
					dnw.Write(etcservice.ReferenceNumber.ToByteArray());
					dnw.Write((byte)etcservice.serviceType);
					dnw.AlignWithFillByte(0);

					// Data tag 3 is optional and filled by the service-specific writer, such as
					// OpModeWriter or FileWriter.
					if(etcservice.WriterCallback!= null)
					{
						dnw = cnw.AddDataTag(3, _3S.CoDeSys.Core.Online.ContentAlignment.Align40);
						etcservice.WriterCallback(dnw, etcservice);
						dnw.AlignWithFillByte(0);
					}

					// The service object travels as the async state so EtcCallback can find its
					// callbacks; if the call finished synchronously the callback is run here
					// directly.
					IAsyncResult result = _onlineDevice.BeginExecuteService(writer, new AsyncCallback(EtcCallback), etcservice);
					if(result.CompletedSynchronously) //if the executing of the service completed synchronously
						EtcCallback(result);	
					return true;
				}
			}
			// A transfer whose service could not be sent gets its buttons back.
			if (etcservice.ServiceEndCallback != null)
				OnOffButtons(true);
			return false;
		}

		/// <summary>
		/// Switches between idle and transfer mode: with false the progress bar is reset to 0 and
		/// shown and the transfer buttons are disabled; with true the bar is hidden and the buttons
		/// enabled. The state-machine buttons are not affected.
		/// </summary>
		void OnOffButtons(bool bOn)
		{
			// if off save the progressbar -visible marker 
			if(!bOn)
				_progress.Value = 0;
			// invert the progress bar, buttons works in other way here
			_progress.Visible = !bOn;
			
			this._btDownload.Enabled = bOn;
			this._btUpload.Enabled = bOn;
			this._btWriteEeprom.Enabled = bOn;
			this._btReadEeprom.Enabled = bOn;
		}

		/// <summary>
		/// Ends the async call and walks the response tags. A data tag 65407 whose ushort is 770 or
		/// 769 reports an unknown service and restores the buttons; value 10 steps the progress bar
		/// and schedules a resend of the same service instead of processing the reply. Inside
		/// complex tag 129, data tag 2 supplies the response guid and data tag 4 is passed to the
		/// reader callback only when that guid equals the request's ReferenceNumber, so tag 2 must
		/// precede tag 4.
		/// </summary>
		void EtcCallback(IAsyncResult result)
		{
			IServiceReader reader = null;
			ETCOnlineService etcservice = result.AsyncState as ETCOnlineService;

			try 
			{
				reader = _onlineDevice.EndExecuteService(result);
			}
			catch(Exception ex)
			{
				SystemInstances.Engine.MessageService.Error(ex.Message);
				if (etcservice != null && etcservice.ServiceEndCallback != null)
					OnOffButtons(true);
			}

			bool bServiceRequestCompleate = false;
			if (reader != null)
			{
				Guid responseGuid = Guid.Empty;
				foreach (IServiceTagReader tagReader in reader)
				{
					if (tagReader.IsDataTag && tagReader.TagId == 65407)
					{
						ushort version = tagReader.ReadUShort();
						if (version == 770 || version == 769)
						{
							SystemInstances.Engine.MessageService.Error(Strings.ErrorServiceUnknown);
							OnOffButtons(true);
						}
						if (version == 10)
						{
							// Progress wraps back to Minimum at Maximum, so while resends repeat
							// the bar cycles instead of stopping full.
							if (_progress.Value < _progress.Maximum)
								_progress.Value += 1;
							else
								_progress.Value = _progress.Minimum;

							// A 10 ms WinForms timer runs the resend on the UI thread; the Tag
							// carries the service and the tick handler stops the timer, so it
							// fires once.
							System.Windows.Forms.Timer rescheduleTimer = new System.Windows.Forms.Timer();
							rescheduleTimer.Interval = 10;
							rescheduleTimer.Tick += new EventHandler(resentTimer_Tick);
							rescheduleTimer.Tag = etcservice;
							rescheduleTimer.Start();
							return;
						}
					}
					if(!tagReader.IsDataTag && tagReader.TagId == 129)
					{
						foreach(IServiceTagReader responseTagReader in tagReader)
						{
							if (responseTagReader.IsDataTag)
							{
								switch (responseTagReader.TagId)
								{
									case 2:
									{
										byte[] data = responseTagReader.ReadBytes();
										try
										{
											responseGuid = new Guid(data);
										}    
										catch
										{}    
										break;
									}
									case 4:
										if(etcservice.ReaderCallback != null)
											if(etcservice.ReferenceNumber == responseGuid)
												bServiceRequestCompleate = etcservice.ReaderCallback(responseTagReader, etcservice);
										break;
								}
							}
						}
					}
				}
			}
			// The end callback runs only after a reader callback reported completion; intermediate
			// packets return false and trigger their own resend.
			if(bServiceRequestCompleate)
				if(etcservice.ServiceEndCallback!= null)
					etcservice.ServiceEndCallback(result);
		}

		/// <summary>
		/// Resends the service stored in the timer's Tag through the current device.
		/// </summary>
		void resentTimer_Tick(object sender, EventArgs e)
		{
			System.Windows.Forms.Timer timer = sender as System.Windows.Forms.Timer;
			if (timer != null) 
			{
				timer.Stop();
				ETCOnlineService service = timer.Tag as ETCOnlineService;
				if (service != null) 
					SendAsyncService(_onlineDevice, service);
			}
		}

		/// <summary>
		/// Walks the device tree from the host up to the master, counting devices per TypeId, then
		/// returns the number of devices of the master's type seen before it. Example: the walk
		/// visits host A (A:0), child B (B:0), child B (B:1) and then the master of type B; the
		/// lookup finds 1 and returns 2. If no device of the master's type was counted the result
		/// is 0.
		/// </summary>
		private uint CalcInstance(IDeviceObject host, IDeviceObject masterDevice) 
		{
			Hashtable htInstanceCounter = new Hashtable();
			CalcInstance(host as IIoProvider, (masterDevice as _3S.CoDeSys.Core.Objects.IObject).MetaObject.ObjectGuid, htInstanceCounter);
			
			uint uiInstance = 0;
			object objInstance = htInstanceCounter[(masterDevice as IIoProvider).TypeId];
			if(objInstance == null)
				uiInstance = 0;
			else
				uiInstance = (uint)objInstance + 1;
			return uiInstance;
		}

		/// <summary>
		/// Calc instance number for ETC Module Instance
		/// </summary>
		/// <param name="ioProvider">started Object</param>
		/// <param name="masterObjectGuid">Guid of the master device</param>
		/// <param name="htInstanceCounter">Hashtable of objTypeId to uiInstance</param>
		private bool CalcInstance(IIoProvider ioProvider, Guid masterObjectGuid, Hashtable htInstanceCounter)
		{
			// The master itself is not counted; finding it stops the whole walk.
			if (ioProvider.GetMetaObject().ObjectGuid == masterObjectGuid)
				return true;	//we found the master device

			// Childs are unknown
			object objTypeId = ioProvider.TypeId;
			// The first device of a TypeId gets 0, each later one the previous value plus 1, so
			// the table holds the last index per type.
			object objInstance = htInstanceCounter[objTypeId];
			uint uiInstance;
			if(objInstance == null)
				uiInstance = 0;
			else
				uiInstance = (uint)objInstance + 1;

			htInstanceCounter[objTypeId] = uiInstance;

			// find for all childs
			foreach (IIoProvider child in ioProvider.Children)
			{
				if (CalcInstance(child, masterObjectGuid, htInstanceCounter))
					return true;
			}
			return false;
		}

		/// <summary>
		/// State buttons send SET_OPMODE with OpModeWriter; OpModeReader completes on the first
		/// matching reply, and no end callback is given because these commands never disabled the
		/// buttons.
		/// </summary>
		private void SendOpModeService(ETCopModeCommand opmode)
		{
			SendETCService(ETCOnlineService.ServicType.SET_OPMODE, opmode, new EtcWriterCallback(OpModeWriter), new EtcReaderCallback(OpModeReader),null);
		}

		/// <summary>
		/// Builds and dispatches one service for this slave. Without a master connector nothing is
		/// sent and a transfer gets its buttons back. The slave address is set only when the master
		/// has the auto-config parameter: with bit 0 of its value set the address is the
		/// auto-calculated one plus 1001 (e.g. 4 gives 1005); otherwise the connector's
		/// physical-address parameter is parsed, where a non-numeric value yields 0.
		/// </summary>
		private void SendETCService(ETCOnlineService.ServicType serviceType, object service, EtcWriterCallback writercallback, EtcReaderCallback readercallback, AsyncCallback ServiceEndCallback)
		{
			IConnector objConnector = ConnectorEditorFrame.GetConnector(ConnectorId, false);
			IConnector m_Master = null;
			if (_editor != null)
				m_Master = _editor.GetConnectorMaster();
			if (m_Master != null)
			{
				ETCOnlineService etcservice = new ETCOnlineService();
				// module instance
				etcservice.ModuleInstance =  CalcInstance(_editor.GetHost().Object as IDeviceObject, m_Master.GetDeviceObject());

				// if there is PhysAddR get Parameter
				bool ac = false;
				// hack for auto config
				if(m_Master.HostParameterSet.Contains(ETCConstants.ETC_AUTOCONFIG))
				{
					IParameter autoconfparameter = m_Master.HostParameterSet.GetParameter(ETCConstants.ETC_AUTOCONFIG);
					if(!String.IsNullOrEmpty(autoconfparameter.Value))
					{
						int autoconf = 0;
						int.TryParse(autoconfparameter.Value, out autoconf);
						// Example: a value of 3 has bit 0 set and selects the automatic address; 2
						// or an unparseable value selects the physical-address parameter.
						ac = (autoconf&0x01)==0?false:true;
					}
                    if (ac)
                    {
						_3S.CoDeSys.Core.Objects.IMetaObject mydevice = ((_3S.CoDeSys.Core.Objects.IObject)ConnectorEditorFrame.GetAssociatedDeviceObject(false)).MetaObject;
						if (mydevice != null)
						{
                            etcservice.SlaveAddress = (ushort)(ETCHelper.CalculateAutoAddress(mydevice.ObjectGuid, mydevice.ProjectHandle) + 1001);
                        }
					}
					else 
					// hack for physical slave address
					if(objConnector.HostParameterSet.Contains(ETCConstants.ETC_PHYSADRPARAADR))
					{    
						String strValue = objConnector.HostParameterSet.GetParameter(ETCConstants.ETC_PHYSADRPARAADR).Value;
						if(!String.IsNullOrEmpty(strValue))
						{
							ushort ushort_1 = 0;
							ushort.TryParse(strValue, out ushort_1);
							etcservice.SlaveAddress = ushort_1;
						}
					}
				}

				// ServiceType
				etcservice.serviceType = serviceType;

				// service
				etcservice.service = service;

				// Write and read handler
				etcservice.WriterCallback = writercallback;
				etcservice.ReaderCallback = readercallback;

				// end async Service
				etcservice.ServiceEndCallback = ServiceEndCallback;

				// open Communication
				GetOnlineService();
				SendAsyncService(_onlineDevice, etcservice);
			}
			else if (ServiceEndCallback != null)
				OnOffButtons(true);
		}

		/// <summary>
		/// Writes the requested state as one byte into data tag 3; other service objects write
		/// nothing.
		/// </summary>
		private void OpModeWriter(IDataNodeWriter writer, ETCOnlineService etcService)
		{
			ETCopModeCommand opModeCommand = etcService.service as ETCopModeCommand;
			
			if (opModeCommand != null)
				writer.Write((byte)opModeCommand.opMode);	
		}
		/// <summary>
		/// Any matching reply completes an op-mode request; its content is not inspected.
		/// </summary>
		private bool OpModeReader(IServiceTagReader reader, ETCOnlineService etcService)
		{	
			return true;
		}
		#endregion


		#region Event-Handler

		/// <summary>
		/// The displayed state does not change here; it follows only the watched FB variables in
		/// OnOvrChanged.
		/// </summary>
		private void _btInit_Click(object sender, System.EventArgs e)
		{
			ETCopModeCommand opMode = new ETCopModeCommand(ETCopModeCommand.OpModes.Init);
			SendOpModeService(opMode);
		}

		private void _btBootstrap_Click(object sender, System.EventArgs e)
		{	
			// when switched over to bootstrap mode, eeprom read/write is disabled 
			// because the hitpoint of write or read is always empty 
			this._grpEeprom.Enabled = false;
			ETCopModeCommand opMode = new ETCopModeCommand(ETCopModeCommand.OpModes.Bootstrap);
			SendOpModeService(opMode);			
		}

		private void _btSaveOp_Click(object sender, System.EventArgs e)
		{
			ETCopModeCommand opMode = new ETCopModeCommand(ETCopModeCommand.OpModes.SafeOp);
			SendOpModeService(opMode);
		}

		private void _btPreOp_Click(object sender, System.EventArgs e)
		{
			ETCopModeCommand opMode = new ETCopModeCommand(ETCopModeCommand.OpModes.Preop);
			SendOpModeService(opMode);
		}

		private void _btOp_Click(object sender, System.EventArgs e)
		{
			ETCopModeCommand opMode = new ETCopModeCommand(ETCopModeCommand.OpModes.Operational);
			SendOpModeService(opMode);
		}

		/// <summary>
		/// Serializes the FoE/EEPROM request: the FoE name as 81 ASCII bytes, zero-padded and
		/// aligned, then password, response code, alignment, total size and current offset.
		/// Downloads append the packet size and that slice of byData starting at the offset;
		/// uploads append a single zero byte instead. The name must fit into 81 bytes for CopyTo to
		/// succeed.
		/// </summary>
		private void FileWriter(IDataNodeWriter writer, ETCOnlineService etcService)
		{
			ETCUpDownload fileService = etcService.service as ETCUpDownload;
			if(fileService != null)
			{
				byte[] aFileName = new byte[81];
				ASCIIEncoding coder = new ASCIIEncoding();
				coder.GetBytes(fileService.stFoeFileName).CopyTo(aFileName,0);
				writer.Write(aFileName, 0, 81);
				writer.AlignWithFillByte(0);

				writer.Write(fileService.uiPassword);
				writer.Write((byte)fileService.byResponse);
				writer.AlignWithFillByte(0);
				writer.Write(fileService.uiCompleteDataSize);
				writer.Write(fileService.uiPacketOffset);
				// senden ..
				if(etcService.serviceType == ETCOnlineService.ServicType.FILE_DOWNLOAD || etcService.serviceType == ETCOnlineService.ServicType.EEPROM_DOWNLOAD)
				{
					writer.Write(fileService.uiPacketSize);
					if(fileService.uiPacketSize > 0)
					{
						byte[] aData = new byte[fileService.uiPacketSize];
						Buffer.BlockCopy(fileService.byData, (int)fileService.uiPacketOffset, aData, 0, (int)fileService.uiPacketSize);
						writer.Write(aData);
					}
				}
				else
					writer.Write((byte)0);
			}
		}

		/// <summary>
		/// Runs after the last packet of a firmware or EEPROM download; an error response is
		/// reported, and the buttons are restored in every case.
		/// </summary>
		public void DownloadServiceFinished(IAsyncResult result)
		{
			ETCOnlineService etcservice = result.AsyncState as ETCOnlineService;
			if(etcservice != null)
			{
				ETCUpDownload updownbloadservice = etcservice.service as ETCUpDownload;
				if(updownbloadservice != null)
				{
					if(updownbloadservice.byResponse == ETCUpDownload.Response.ErrorResponse)
						ShowUpDownloadError(updownbloadservice);
				}
			}
			OnOffButtons(true);
		}

		/// <summary>
		/// Runs after the last packet of an upload; only a final ReadResponse writes
		/// uiCompleteDataSize bytes of byData to the file chosen in the save dialog. File errors
		/// are shown as messages, and the buttons are restored in every case.
		/// </summary>
		public void UploadServiceFinished(IAsyncResult result)
		{
			ETCOnlineService etcservice = result.AsyncState as ETCOnlineService;
			if(etcservice != null)
			{
				ETCUpDownload updownbloadservice = etcservice.service as ETCUpDownload;
				if(updownbloadservice != null)
				{
					if(updownbloadservice.byResponse == ETCUpDownload.Response.ReadResponse)
					{
						try
						{
							FileStream f = File.Create(updownbloadservice.stFilename);
							f.Write(updownbloadservice.byData, 0, (int)updownbloadservice.uiCompleteDataSize);
							f.Close();
						}
						catch(Exception ex)
						{
							SystemInstances.Engine.MessageService.Error(ex.Message);
						}
					}
					if(updownbloadservice.byResponse == ETCUpDownload.Response.ErrorResponse)
						ShowUpDownloadError(updownbloadservice);
				}
			}
			OnOffButtons(true);
		}

		internal void ShowUpDownloadError(ETCUpDownload fileservice)
		{
			/* For error message codes see 
						ETG1000.3 Soecification V1.0.6, 
						Draft 7 Chapter 5.9 FoE
			 */

			uint uiErrorCode = (uint)fileservice.byData[0] + (uint)fileservice.byData[1]*256 + (uint)fileservice.byData[2]*256*256 + (uint)fileservice.byData[3]*256*256*256;
			// The code is assembled little-endian from the first four data bytes, e.g. bytes 02 00
			// 00 00 give 2; the remaining bytes up to uiCompleteDataSize form the text, which only
			// the default message uses.
			string strErrorText = String.Empty;
			for(int i=4; i < fileservice.uiCompleteDataSize; i++)
				strErrorText += (char)fileservice.byData[i];

			// The Header message
			string strH = String.Empty;
			switch(uiErrorCode)
			{
				case 0:	{strH = Strings.ErrorECATFoE_0;break;}
				case 1:	{strH = Strings.ErrorECATFoE_1;break;}
				case 2:	{strH = Strings.ErrorECATFoE_2;break;}
				case 3:	{strH = Strings.ErrorECATFoE_3;break;}
				case 4:	{strH = Strings.ErrorECATFoE_4;break;}
				case 5:	{strH = Strings.ErrorECATFoE_5;break;}
				case 6:	{strH = Strings.ErrorECATFoE_6;break;}
				case 7:	{strH = Strings.ErrorECATFoE_7;break;}
				case 8:	{strH = Strings.ErrorECATFoE_8;break;}
				case 9:	{strH = Strings.ErrorECATFoE_9;break;}
				case 10:{strH = Strings.ErrorECATFoE_10;break;}
				case 200:{strH = Strings.ErrorECATFoE_200;break;}
				case 201:{strH = Strings.ErrorECATFoE_201;break;}
				case 202:{strH = Strings.ErrorECATFoE_202;break;}
				default:
					strH = string.Format(Strings.ErrorECATFoE_GeneralError, uiErrorCode, strErrorText);
					break;
			}
		
			// Errors go to the EtherCAT message category instead of a dialog.
			EtherCATMessage msg = new EtherCATMessage(strH, _3S.CoDeSys.Core.Messages.Severity.Error);
			SystemInstances.MessageStorage.AddMessage(EtherCATMessageCategory.Instance, msg);	
		}
		
		/// <summary>
		/// Parses the reply in the same layout FileWriter sends and advances the transfer.
		/// Returning false means another packet was already requested; true means the transfer is
		/// complete (or failed) and lets EtcCallback run the end callback. The finally block
		/// updates the progress bar after every packet, including those that return false.
		/// </summary>
		private bool FileReader(IServiceTagReader reader, ETCOnlineService etcService)
		{
			ETCUpDownload fileService = etcService.service as ETCUpDownload;
			try
			{
				if(fileService != null)
				{
					byte[] filename = reader.ReadBytes(84); // 81 + padding 3
					uint uiPassword = reader.ReadUInt();
					fileService.byResponse = (ETCUpDownload.Response)reader.ReadByte();
					byte[] bypadding = reader.ReadBytes(3);
					uint uiCompleteDataSize = reader.ReadUInt();
					uint uiFileOffset = reader.ReadUInt();
					ushort uiPacketSize = reader.ReadUShort();
					byte[] bydata = reader.ReadBytes();
					
					// Uploads allocate the buffer on the first packet (offset 0) and copy each
					// packet only if it fits; while the total size exceeds offset plus packet
					// size, the offset advances and the next request is sent.
					if(fileService.byResponse == ETCUpDownload.Response.ReadResponse)
					{
						if(uiFileOffset == 0)
							fileService.byData = new byte[uiCompleteDataSize];
						fileService.uiPacketSize = uiPacketSize;
						fileService.uiCompleteDataSize = uiCompleteDataSize;
							
						if(fileService.byData.Length >= uiFileOffset + uiPacketSize)
						Buffer.BlockCopy(bydata, 0, fileService.byData, (int)uiFileOffset, uiPacketSize); 
						
						// read rest of data
						if(uiCompleteDataSize > uiFileOffset + uiPacketSize)
						{
							fileService.uiPacketOffset += uiPacketSize;
							// async resciving
							SendAsyncService(_onlineDevice, etcService);
							// in resciving, progress bar, no completed 
							return false;
						}
					}
					// Downloads move the offset past the acknowledged packet and send the rest in
					// chunks of at most 1000 bytes. Example with 2300 bytes and a first packet of
					// 255: offsets 255, 1255 and 2255 with sizes 1000, 1000 and 45, after which
					// 2255 + 45 is no longer below 2300 and the transfer completes.
					if(fileService.byResponse == ETCUpDownload.Response.WriteResponse)
					{
						// sending rest of data
						if(fileService.uiPacketOffset + fileService.uiPacketSize < fileService.uiCompleteDataSize)
						{
							uint uiRest = 0;
							fileService.uiPacketOffset += fileService.uiPacketSize;
							uiRest = fileService.uiCompleteDataSize - fileService.uiPacketOffset;
							if(uiRest > 1000)
								uiRest = 1000;
								
							fileService.uiPacketSize = (ushort)uiRest;
							SendAsyncService(_onlineDevice, etcService);
							// in sending, progress bar, no completed 
							return false;
						}
					}
					// The error payload replaces byData so ShowUpDownloadError can read the code
					// and text from it.
					if(fileService.byResponse == ETCUpDownload.Response.ErrorResponse)
					{	
						fileService.byData = new byte[uiCompleteDataSize];
						if(fileService.byData.Length >= uiFileOffset + uiPacketSize)
							Buffer.BlockCopy(bydata, 0, fileService.byData, (int)uiFileOffset, uiPacketSize); 
					}
					fileService.uiCompleteDataSize = uiCompleteDataSize;
				}
			}
			catch
			{
				// A parse failure sets the size to 0, which skips the progress update below and
				// ends the transfer as complete.
				fileService.uiCompleteDataSize = 0;
			}
			finally
			{
				// switch on progress bar
				if (fileService != null && fileService.uiCompleteDataSize > 0)
				{
					// Example: Maximum 1024, offset 255, packet 1000, total 2300 gives 1255 * 1024
					// / 2300 = 558; the result is capped at Maximum.
					int nProgress = (int)(((fileService.uiPacketOffset + fileService.uiPacketSize) * _progress.Maximum) / fileService.uiCompleteDataSize);
					nProgress = Math.Min(nProgress, _progress.Maximum);
					_progress.Value = nProgress;
				}
			}
			//complete task
			return true;
		} 


		/// <summary>
		/// Reads the whole firmware file into memory, asks for the FoE name and password, and
		/// starts a FILE_DOWNLOAD whose first packet is at most 255 bytes (a 100-byte file goes in
		/// one packet). The buttons are disabled before sending and re-enabled by
		/// DownloadServiceFinished or on a send failure.
		/// </summary>
		private void _btDownload_Click(object sender, System.EventArgs e)
		{
			// to download a firmware file
			openFileDialog1.Filter = Strings.EtherCATFirmwareFiles_Filter;
			openFileDialog1.DefaultExt = "*.efw";
			// load firmware file
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				// ask user for password and filename
				FileUpDownloadForm fileUpDownloadForm = new FileUpDownloadForm();
				fileUpDownloadForm.FileName = Path.GetFileNameWithoutExtension(openFileDialog1.FileName);
				if (fileUpDownloadForm.ShowDialog() == DialogResult.OK)
				{
					Stream stream = null;
					if(File.Exists(openFileDialog1.FileName))
					{
						stream = File.OpenRead(openFileDialog1.FileName);
						if(stream != null)
						{
							ETCUpDownload fileService = new ETCUpDownload();
							fileService.uiPassword = fileUpDownloadForm.Password;
							fileService.stFoeFileName = fileUpDownloadForm.FileName;
							// fill data
							fileService.uiCompleteDataSize = (uint)stream.Length;
							fileService.uiPacketOffset = 0;
							fileService.byData = new byte[fileService.uiCompleteDataSize];
							fileService.uiPacketSize = (ushort)Math.Min(255u, fileService.uiCompleteDataSize);
							try
							{
								stream.Read(fileService.byData, 0, (int)fileService.uiCompleteDataSize);
							}
							finally
							{
								stream.Close();
							}

							OnOffButtons(false);
							_progress.Maximum = 1024;
							// send and use the sendservices in another private service function to avoid type cast mistakes
							SendETCService(ETCOnlineService.ServicType.FILE_DOWNLOAD, fileService, new EtcWriterCallback(FileWriter), new EtcReaderCallback(FileReader), new  AsyncCallback(DownloadServiceFinished));
						}
					}
				}
			}
		}

		/// <summary>
		/// Starts with an empty buffer and zero sizes; the device supplies the total size in its
		/// first ReadResponse, and UploadServiceFinished writes the result to the chosen file.
		/// </summary>
		private void _btUpload_Click(object sender, System.EventArgs e)
		{
			// to upload a firmware file
			saveFileDialog1.Filter = Strings.EtherCATFirmwareFiles_Filter;
			saveFileDialog1.DefaultExt = "*.efw";
			// save firmware file
			if (saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				// ask user for password and filename
				FileUpDownloadForm fileUpDownloadForm = new FileUpDownloadForm();
				fileUpDownloadForm.FileName = Path.GetFileNameWithoutExtension(saveFileDialog1.FileName);
				if (fileUpDownloadForm.ShowDialog() == DialogResult.OK)
				{
					ETCUpDownload fileService = new ETCUpDownload();
					// fill data
					fileService.stFilename = saveFileDialog1.FileName;
					fileService.uiPassword = fileUpDownloadForm.Password;
					fileService.stFoeFileName = fileUpDownloadForm.FileName;
					fileService.uiCompleteDataSize = 0;
					fileService.uiPacketOffset = 0;
					fileService.byData = new byte[0];
					fileService.uiPacketSize = 0;
					// send and use the sendservices in another private service function to avoid type cast mistakes
					OnOffButtons(false);
					_progress.Maximum = 1024;
					SendETCService(ETCOnlineService.ServicType.FILE_UPLOAD, fileService, new EtcWriterCallback(FileWriter), new EtcReaderCallback(FileReader), new  AsyncCallback(UploadServiceFinished));
				}
			}
		}

		/// <summary>
		/// Same chunked download path as firmware, but without FoE name or password and with a
		/// smaller progress range.
		/// </summary>
		private void _btWriteEeprom_Click(object sender, System.EventArgs e)
		{
			// to download an eeprom file
			openFileDialog1.Filter = Strings.EtherCATTerminalConfiguration_Filter;
			openFileDialog1.DefaultExt = "*.bin";
			// load eeprom file
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				Stream stream = null;
				if(File.Exists(openFileDialog1.FileName))
				{
					stream = File.OpenRead(openFileDialog1.FileName);
					if(stream != null)
					{
						ETCUpDownload fileService = new ETCUpDownload();
						// fill data
						fileService.uiCompleteDataSize = (uint)stream.Length;
						fileService.uiPacketOffset = 0;
						fileService.byData = new byte[fileService.uiCompleteDataSize];
						fileService.uiPacketSize = (ushort)Math.Min(255u, fileService.uiCompleteDataSize);
						stream.Read(fileService.byData, 0, (int)fileService.uiCompleteDataSize);
						stream.Close();

						OnOffButtons(false);
						_progress.Maximum = 512;
						// send and use the sendservices in another private service function to avoid type cast mistakes
						SendETCService(ETCOnlineService.ServicType.EEPROM_DOWNLOAD, fileService, new EtcWriterCallback(FileWriter), new EtcReaderCallback(FileReader), new  AsyncCallback(DownloadServiceFinished));
					}
				}
			}
		}

		/// <summary>
		/// Proposes the device name as file name only when none was chosen before. The expected
		/// size comes from the device description's EEPROM size, or 2048 when no editor is
		/// attached; the device's replies then overwrite it.
		/// </summary>
		private void _btReadEeprom_Click(object sender, System.EventArgs e)
		{
			IDeviceObject ioMyDevice = ConnectorEditorFrame.GetAssociatedDeviceObject(false);
			if(((_3S.CoDeSys.Core.Objects.IObject)ioMyDevice).MetaObject != null)
				if(saveFileDialog1.FileName == String.Empty)
					saveFileDialog1.FileName = ((_3S.CoDeSys.Core.Objects.IObject)ioMyDevice).MetaObject.Name;

			// to upload an eeprom file
			saveFileDialog1.Filter = Strings.EtherCATTerminalConfiguration_Filter;
			saveFileDialog1.DefaultExt = "*.bin";

			if (saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				ETCUpDownload fileService = new ETCUpDownload();
				// fill data
				fileService.stFilename = saveFileDialog1.FileName;
				if (_editor != null)
					fileService.uiCompleteDataSize = _editor.XmlHelper.EEpromSize;
				else
					fileService.uiCompleteDataSize = 2048;
				fileService.uiPacketOffset = 0;
				fileService.byData = new byte[0];
				fileService.uiPacketSize = 0;

				OnOffButtons(false);
				_progress.Maximum = 256;
				// send and use the sendservices in another private service function to avoid type cast mistakes
				SendETCService(ETCOnlineService.ServicType.EEPROM_UPLOAD, fileService, new EtcWriterCallback(FileWriter), new EtcReaderCallback(FileReader), new  AsyncCallback(UploadServiceFinished));
			}
		}

		#endregion

		/// <summary>
		/// Rebuilds the watches from scratch: the old ones are released, a fresh array sized like
		/// _varname is allocated, and watches for "&lt;device name&gt;.&lt;member&gt;" are created
		/// for indices 1 and 2. Without an associated device the array stays empty and the text
		/// boxes keep their last text.
		/// </summary>
		public void PrepareWatchParameter()
		{
			string stFBName = string.Empty;

			_numVars = _varname.Length;	
			ReleaseWatchParameter();
			_ovr = new IOnlineVarRef[_numVars];

			IDeviceObject ioMyDevice = ConnectorEditorFrame.GetAssociatedDeviceObject(false);
			if (ioMyDevice != null)
				stFBName = ((_3S.CoDeSys.Core.Objects.IObject)ioMyDevice).MetaObject.Name + ".";

			if (stFBName != string.Empty)
			{
				for (int i=1; i<_numVars; i++)	//-- ignore _varname[0]
					CreateWatchParameter(stFBName, i);
			}
		}

		/*
		 * Create a watch parameter after(!) Login
		 * */
		private void CreateWatchParameter(string stFBName, int nIndex)
		{
			// Watches are resolved in the primary project's active application; without a primary
			// project nothing is created.
			Guid activeAppGuid;			

			IProject prLogin = SystemInstances.Engine.Projects.PrimaryProject; 
			if (prLogin != null) 
			{
				activeAppGuid = prLogin.ActiveApplication;
			
				// An existing watch in this slot is unhooked and released first so a slot never
				// holds two subscriptions.
				if (_ovr[nIndex] != null)
				{
					_ovr[nIndex].Changed -= new OnlineVarRefEventHandler(OnOvrChanged);
					_ovr[nIndex].Release();
					_ovr[nIndex] = null;
				}
				IVarRef v_ref = null;
				try 
				{
					v_ref = SystemInstances.LanguageModelMgr.GetVarReference(activeAppGuid, stFBName + _varname[nIndex]);
					_ovr[nIndex] = SystemInstances.OnlineMgr.CreateWatch(v_ref);
					_ovr[nIndex].Changed += new OnlineVarRefEventHandler(OnOvrChanged);
					// Called once by hand so the box shows the current value immediately instead
					// of waiting for the first change.
					OnOvrChanged(_ovr[nIndex]);
				} 
				catch 
				{
					// A variable that cannot be resolved or watched leaves its slot null, and the
					// matching text box is no longer updated.
					if (_ovr[nIndex] != null)
					{
						_ovr[nIndex].Changed -= new OnlineVarRefEventHandler(OnOvrChanged);
						_ovr[nIndex].Release();
						_ovr[nIndex] = null;
					}
				}
			}
		}

		/// <summary>
		/// Maps a watch back to its slot by reference. A state other than Ok is shown as "&lt;
		/// State &gt;". Otherwise only UInt16 values are decoded (anything else counts as 0) and
		/// the EEPROM group is re-enabled. The low four bits select the text: 0x0012 gives 2,
		/// Preoperational; 0x0013 gives 3, Bootstrap, which disables the EEPROM group again;
		/// unmatched values give an empty text.
		/// </summary>
		private void OnOvrChanged(IOnlineVarRef varRef)
		{
			// Handler-Methode wird aufgerufen, wenn sich der Wert oder Status von
			// einer der Watch-Variablen ändert			
			for (int i=1; i<_numVars; i++)
			{
				if (varRef == _ovr[i])
				{
					string sText = "";
						
					if (varRef.State != VarRefState.Ok)
						sText = "< " + varRef.State.ToString() + " >";
					else 
					{
						int wState = 0;
						if (varRef.Value.GetType() == typeof(System.UInt16))
						{
							ushort varValue = (ushort)varRef.Value;
							wState = (int)varValue;
						}
						// if the Eeprom groubbox is NOT(!) enabled because of loss of login state this section enables the eeprom again
						this._grpEeprom.Enabled = true;

						// b0..7 = Application status
						// b8..15 = RESERVED
						wState = wState%0x10;
						switch (wState)
						{
							case 1:
								sText = Strings.OperationMode_Init;
								break;
							case 2:
								sText = Strings.OperationMode_Preoperational;
								break;
							case 3:
								sText = Strings.OperationMode_BootStrap;
								// when switched over to bootstrap mode, 
								// eeprom read/write should disabled 
								// because the hitpoint of write or read is always empty
								this._grpEeprom.Enabled = false;
								break;
							case 4:
								sText = Strings.OperationMode_SafeOperational;
								break;
							case 8:
								sText = Strings.OperationMode_Operational;
								break;
							default:
								sText = "";
								break;
						}
					}

					switch (i)
					{
						case 1:
							_tbCurrentState.Text = sText;
							break;
						case 2:
							_tbRequestedState.Text = sText;
							break;
					}
				}
			}
		}

		/// <summary>
		/// Subscribes to the global online-manager events while the handle exists;
		/// OnHandleDestroyed removes the same four handlers, so both lists must be kept in step.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			SystemInstances.OnlineMgr.ApplicationStateChanged += new ApplicationStateChangedEventHandler(OnApplicationStateChanged);
			SystemInstances.OnlineMgr.OperatingStateChanged += new OperatingStateChangedEventHandler(OnOperatingChange);
			SystemInstances.OnlineMgr.AfterApplicationLogin += new AfterApplicationLoginEventHandler(OnlineMgr_AfterApplicationLogin);
			SystemInstances.OnlineMgr.AfterApplicationLogout += new AfterApplicationLogoutEventHandler(OnlineMgr_AfterApplicationLogout);
			base.OnHandleCreated(e);
		}

		/// <summary>
		/// Tearing down also closes the online connection and releases all watches, so the online
		/// manager keeps no handlers pointing to this page.
		/// </summary>
		protected override void OnHandleDestroyed(EventArgs e)
		{
			base.OnHandleDestroyed(e);

			CloseService();

			SystemInstances.OnlineMgr.ApplicationStateChanged -= new ApplicationStateChangedEventHandler(OnApplicationStateChanged);
			SystemInstances.OnlineMgr.OperatingStateChanged -= new OperatingStateChangedEventHandler(OnOperatingChange);
			SystemInstances.OnlineMgr.AfterApplicationLogin -= new AfterApplicationLoginEventHandler(OnlineMgr_AfterApplicationLogin);
			SystemInstances.OnlineMgr.AfterApplicationLogout -= new AfterApplicationLogoutEventHandler(OnlineMgr_AfterApplicationLogout);

			ReleaseWatchParameter();
		}

		/// <summary>
		/// Releases the watches and unhooks their Changed handlers.
		/// </summary>
		private void ReleaseWatchParameter()
		{
			if (_ovr != null)
				for (int i=0; i<_ovr.Length; i++)
					if (_ovr[i] != null)
					{
						_ovr[i].Changed -= new OnlineVarRefEventHandler(OnOvrChanged);
						_ovr[i].Release();
						_ovr[i] = null;
					}
		}

		/// <summary>
		/// A change of operating state rebuilds the watches.
		/// </summary>
		private void OnOperatingChange(object sender, OnlineEventArgs e)
		{
			PrepareWatchParameter();
		}

		/// <summary>
		/// Ignores events for unknown applications; on logout the state boxes are cleared because
		/// the watches no longer deliver values.
		/// </summary>
		private void OnApplicationStateChanged(object sender, OnlineEventArgs e)
		{
			IOnlineApplication oa;

			oa = SystemInstances.OnlineMgr.GetApplication(e.GuidObject);
			if (oa == null)
				return;
			if (oa.ApplicationState == ApplicationState.LoggedOut)
			{
				_tbCurrentState.Text = string.Empty;
				_tbRequestedState.Text = string.Empty;
			}
			EnableGroups();
		}

		private void OnlineMgr_AfterApplicationLogin(object sender, OnlineEventArgs e)
		{
			EnableGroups();
		}

		private void OnlineMgr_AfterApplicationLogout(object sender, OnlineEventArgs e)
		{
			EnableGroups();
		}

		/// <summary>
		/// Reload is deferred to painting, so parameter changes are applied only when the page is
		/// shown.
		/// </summary>
		private void EtherCATOnlinePage_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (_bReload)
			{
				_bReload = false;
				Reload();
			}
		}

		#region Vom Windows Form-Designer generierter Code

		/// <summary> 
		/// Die verwendeten Ressourcen nach der Verwendung bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Layout and texts come from the resource file; besides the button clicks, the Paint
		/// handler hooked here drives the deferred reload.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EtherCATOnlinePage));
			this._grpStateMachine = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this._tbRequestedState = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this._tbCurrentState = new System.Windows.Forms.TextBox();
			this._btSaveOp = new System.Windows.Forms.Button();
			this._btBootstrap = new System.Windows.Forms.Button();
			this._btOp = new System.Windows.Forms.Button();
			this._btPreOp = new System.Windows.Forms.Button();
			this._btInit = new System.Windows.Forms.Button();
			this._grpFoE = new System.Windows.Forms.GroupBox();
			this._btUpload = new System.Windows.Forms.Button();
			this._btDownload = new System.Windows.Forms.Button();
			this._grpEeprom = new System.Windows.Forms.GroupBox();
			this._btReadEeprom = new System.Windows.Forms.Button();
			this._btWriteEeprom = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this._progress = new System.Windows.Forms.ProgressBar();
			this._grpStateMachine.SuspendLayout();
			this._grpFoE.SuspendLayout();
			this._grpEeprom.SuspendLayout();
			this.SuspendLayout();
			// 
			// _grpStateMachine
			// 
			resources.ApplyResources(this._grpStateMachine, "_grpStateMachine");
			this._grpStateMachine.Controls.Add(this.label2);
			this._grpStateMachine.Controls.Add(this._tbRequestedState);
			this._grpStateMachine.Controls.Add(this.label1);
			this._grpStateMachine.Controls.Add(this._tbCurrentState);
			this._grpStateMachine.Controls.Add(this._btSaveOp);
			this._grpStateMachine.Controls.Add(this._btBootstrap);
			this._grpStateMachine.Controls.Add(this._btOp);
			this._grpStateMachine.Controls.Add(this._btPreOp);
			this._grpStateMachine.Controls.Add(this._btInit);
			this._grpStateMachine.Name = "_grpStateMachine";
			this._grpStateMachine.TabStop = false;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// _tbRequestedState
			// 
			resources.ApplyResources(this._tbRequestedState, "_tbRequestedState");
			this._tbRequestedState.Name = "_tbRequestedState";
			this._tbRequestedState.ReadOnly = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// _tbCurrentState
			// 
			resources.ApplyResources(this._tbCurrentState, "_tbCurrentState");
			this._tbCurrentState.Name = "_tbCurrentState";
			this._tbCurrentState.ReadOnly = true;
			// 
			// _btSaveOp
			// 
			resources.ApplyResources(this._btSaveOp, "_btSaveOp");
			this._btSaveOp.Name = "_btSaveOp";
			this._btSaveOp.UseVisualStyleBackColor = true;
			this._btSaveOp.Click += new System.EventHandler(this._btSaveOp_Click);
			// 
			// _btBootstrap
			// 
			resources.ApplyResources(this._btBootstrap, "_btBootstrap");
			this._btBootstrap.Name = "_btBootstrap";
			this._btBootstrap.UseVisualStyleBackColor = true;
			this._btBootstrap.Click += new System.EventHandler(this._btBootstrap_Click);
			// 
			// _btOp
			// 
			resources.ApplyResources(this._btOp, "_btOp");
			this._btOp.Name = "_btOp";
			this._btOp.UseVisualStyleBackColor = true;
			this._btOp.Click += new System.EventHandler(this._btOp_Click);
			// 
			// _btPreOp
			// 
			resources.ApplyResources(this._btPreOp, "_btPreOp");
			this._btPreOp.Name = "_btPreOp";
			this._btPreOp.UseVisualStyleBackColor = true;
			this._btPreOp.Click += new System.EventHandler(this._btPreOp_Click);
			// 
			// _btInit
			// 
			resources.ApplyResources(this._btInit, "_btInit");
			this._btInit.Name = "_btInit";
			this._btInit.UseVisualStyleBackColor = true;
			this._btInit.Click += new System.EventHandler(this._btInit_Click);
			// 
			// _grpFoE
			// 
			resources.ApplyResources(this._grpFoE, "_grpFoE");
			this._grpFoE.Controls.Add(this._btUpload);
			this._grpFoE.Controls.Add(this._btDownload);
			this._grpFoE.Name = "_grpFoE";
			this._grpFoE.TabStop = false;
			// 
			// _btUpload
			// 
			resources.ApplyResources(this._btUpload, "_btUpload");
			this._btUpload.Name = "_btUpload";
			this._btUpload.UseVisualStyleBackColor = true;
			this._btUpload.Click += new System.EventHandler(this._btUpload_Click);
			// 
			// _btDownload
			// 
			resources.ApplyResources(this._btDownload, "_btDownload");
			this._btDownload.Name = "_btDownload";
			this._btDownload.UseVisualStyleBackColor = true;
			this._btDownload.Click += new System.EventHandler(this._btDownload_Click);
			// 
			// _grpEeprom
			// 
			resources.ApplyResources(this._grpEeprom, "_grpEeprom");
			this._grpEeprom.Controls.Add(this._btReadEeprom);
			this._grpEeprom.Controls.Add(this._btWriteEeprom);
			this._grpEeprom.Name = "_grpEeprom";
			this._grpEeprom.TabStop = false;
			// 
			// _btReadEeprom
			// 
			resources.ApplyResources(this._btReadEeprom, "_btReadEeprom");
			this._btReadEeprom.Name = "_btReadEeprom";
			this._btReadEeprom.UseVisualStyleBackColor = true;
			this._btReadEeprom.Click += new System.EventHandler(this._btReadEeprom_Click);
			// 
			// _btWriteEeprom
			// 
			resources.ApplyResources(this._btWriteEeprom, "_btWriteEeprom");
			this._btWriteEeprom.Name = "_btWriteEeprom";
			this._btWriteEeprom.UseVisualStyleBackColor = true;
			this._btWriteEeprom.Click += new System.EventHandler(this._btWriteEeprom_Click);
			// 
			// _progress
			// 
			resources.ApplyResources(this._progress, "_progress");
			this._progress.Name = "_progress";
			// 
			// EtherCATOnlinePage
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._progress);
			this.Controls.Add(this._grpEeprom);
			this.Controls.Add(this._grpFoE);
			this.Controls.Add(this._grpStateMachine);
			this.Name = "EtherCATOnlinePage";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.EtherCATOnlinePage_Paint);
			this._grpStateMachine.ResumeLayout(false);
			this._grpStateMachine.PerformLayout();
			this._grpFoE.ResumeLayout(false);
			this._grpEeprom.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
