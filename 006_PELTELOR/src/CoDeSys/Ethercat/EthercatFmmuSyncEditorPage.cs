/*
 * Shows the FMMU entries and sync manager entries of one connector in two list views and lets the
 * user add, edit and delete them through the FormFMMU and FormSyncman dialogs. Lists are filled by
 * reading the connector's host parameter set through the FMMU and SyncManager helpers. Each change
 * is written to the connector returned by GetConnector(ConnectorId, true) first, and the list row
 * at the same index is updated only when that write succeeds, so row index and device channel
 * order must stay equal. The frame's ParameterChanged event only sets a reload flag, and the lists
 * are rebuilt on the next VisibleChanged, so ConnectorEditorFrame and ConnectorId must be set
 * before the page is first shown.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;


namespace PELTELOR.ElreVia.Ethercat
{
	public class EthercatFmmuSyncEditorPage : System.Windows.Forms.UserControl, IEditorPage, IEditorPageAppearance
	{
		#region members
		/// <summary>
		/// Frame that supplies the connector and raises ParameterChanged; assigned through the
		/// ConnectorEditorFrame property.
		/// </summary>
		private IConnectorEditorFrame				_ParentFrame = null;
		/// <summary>
		/// Connector id passed to every GetConnector call; reads pass false as second argument,
		/// writes pass true.
		/// </summary>
		private int									_ConnectorId;

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button _btnDeleteFMMU;
		private System.Windows.Forms.Button _btnAddFMMU;
		private System.Windows.Forms.Button _btnEditFMMU;
		private System.Windows.Forms.Button _btnAddSync;
		private System.Windows.Forms.Button _btnDeleteSync;
		private System.Windows.Forms.Button _btnEditSync;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.ColumnHeader columnHeader7;
		private System.Windows.Forms.ColumnHeader columnHeader8;
		private System.Windows.Forms.ColumnHeader columnHeader9;
		private System.Windows.Forms.ColumnHeader columnHeader10;
		private System.Windows.Forms.ColumnHeader columnHeader12;
		private System.Windows.Forms.ColumnHeader columnHeader14;
		private System.Windows.Forms.ListView _listFMMU;
		private System.Windows.Forms.ColumnHeader columnHeader11;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.ListView _listSync;

		#endregion

		/// <summary>
		/// Starts true so the first time the page becomes visible both lists are filled; set again
		/// by _ehParameterChanged and cleared after Reload.
		/// </summary>
		private bool _bReload = true;
		public EthercatFmmuSyncEditorPage()
		{
			InitializeComponent();
		}

		#region IEditorPage Members

		public System.Windows.Forms.Control Control
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Double-click on either list is wired to the same handler as its Edit button, so
		/// double-click, Enter and the button share one path. The seven FMMU and four sync columns
		/// must match the array lengths from BuildFMMUString and BuildSyncString.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EthercatFmmuSyncEditorPage));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._btnDeleteFMMU = new System.Windows.Forms.Button();
            this._listFMMU = new System.Windows.Forms.ListView();
            this.columnHeader6 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader7 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader8 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader9 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader10 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader12 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader14 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this._btnAddFMMU = new System.Windows.Forms.Button();
            this._btnEditFMMU = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this._btnDeleteSync = new System.Windows.Forms.Button();
            this._btnAddSync = new System.Windows.Forms.Button();
            this._listSync = new System.Windows.Forms.ListView();
            this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader2 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader3 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader11 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this._btnEditSync = new System.Windows.Forms.Button();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.groupBox1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.groupBox2);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this._btnDeleteFMMU);
            this.groupBox1.Controls.Add(this._listFMMU);
            this.groupBox1.Controls.Add(this._btnAddFMMU);
            this.groupBox1.Controls.Add(this._btnEditFMMU);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // _btnDeleteFMMU
            // 
            resources.ApplyResources(this._btnDeleteFMMU, "_btnDeleteFMMU");
            this._btnDeleteFMMU.Name = "_btnDeleteFMMU";
            this._btnDeleteFMMU.Click += new System.EventHandler(this._btnDeleteFMMU_Click);
            // 
            // _listFMMU
            // 
            resources.ApplyResources(this._listFMMU, "_listFMMU");
            this._listFMMU.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader6,
            this.columnHeader7,
            this.columnHeader8,
            this.columnHeader9,
            this.columnHeader10,
            this.columnHeader12,
            this.columnHeader14});
            this._listFMMU.FullRowSelect = true;
            this._listFMMU.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this._listFMMU.MultiSelect = false;
            this._listFMMU.Name = "_listFMMU";
            this._listFMMU.UseCompatibleStateImageBehavior = false;
            this._listFMMU.View = System.Windows.Forms.View.Details;
            this._listFMMU.DoubleClick += new System.EventHandler(this._btnEditFMMU_Click);
            this._listFMMU.SelectedIndexChanged += new System.EventHandler(this._listFMMU_SelectedIndexChanged);
            this._listFMMU.KeyDown += new System.Windows.Forms.KeyEventHandler(this._listFMMU_KeyDown);
            // 
            // columnHeader6
            // 
            resources.ApplyResources(this.columnHeader6, "columnHeader6");
            // 
            // columnHeader7
            // 
            resources.ApplyResources(this.columnHeader7, "columnHeader7");
            // 
            // columnHeader8
            // 
            resources.ApplyResources(this.columnHeader8, "columnHeader8");
            // 
            // columnHeader9
            // 
            resources.ApplyResources(this.columnHeader9, "columnHeader9");
            // 
            // columnHeader10
            // 
            resources.ApplyResources(this.columnHeader10, "columnHeader10");
            // 
            // columnHeader12
            // 
            resources.ApplyResources(this.columnHeader12, "columnHeader12");
            // 
            // columnHeader14
            // 
            resources.ApplyResources(this.columnHeader14, "columnHeader14");
            // 
            // _btnAddFMMU
            // 
            resources.ApplyResources(this._btnAddFMMU, "_btnAddFMMU");
            this._btnAddFMMU.Name = "_btnAddFMMU";
            this._btnAddFMMU.Click += new System.EventHandler(this._btnAddFMMU_Click);
            // 
            // _btnEditFMMU
            // 
            resources.ApplyResources(this._btnEditFMMU, "_btnEditFMMU");
            this._btnEditFMMU.Name = "_btnEditFMMU";
            this._btnEditFMMU.Click += new System.EventHandler(this._btnEditFMMU_Click);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this._btnDeleteSync);
            this.groupBox2.Controls.Add(this._btnAddSync);
            this.groupBox2.Controls.Add(this._listSync);
            this.groupBox2.Controls.Add(this._btnEditSync);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // _btnDeleteSync
            // 
            resources.ApplyResources(this._btnDeleteSync, "_btnDeleteSync");
            this._btnDeleteSync.Name = "_btnDeleteSync";
            this._btnDeleteSync.Click += new System.EventHandler(this._btnDeleteSync_Click);
            // 
            // _btnAddSync
            // 
            resources.ApplyResources(this._btnAddSync, "_btnAddSync");
            this._btnAddSync.Name = "_btnAddSync";
            this._btnAddSync.Click += new System.EventHandler(this._btnAddSync_Click);
            // 
            // _listSync
            // 
            resources.ApplyResources(this._listSync, "_listSync");
            this._listSync.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader11});
            this._listSync.FullRowSelect = true;
            this._listSync.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this._listSync.MultiSelect = false;
            this._listSync.Name = "_listSync";
            this._listSync.UseCompatibleStateImageBehavior = false;
            this._listSync.View = System.Windows.Forms.View.Details;
            this._listSync.DoubleClick += new System.EventHandler(this._btnEditSync_Click);
            this._listSync.SelectedIndexChanged += new System.EventHandler(this._listSync_SelectedIndexChanged);
            this._listSync.KeyDown += new System.Windows.Forms.KeyEventHandler(this._listSync_KeyDown);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // columnHeader11
            // 
            resources.ApplyResources(this.columnHeader11, "columnHeader11");
            // 
            // _btnEditSync
            // 
            resources.ApplyResources(this._btnEditSync, "_btnEditSync");
            this._btnEditSync.Name = "_btnEditSync";
            this._btnEditSync.Click += new System.EventHandler(this._btnEditSync_Click);
            // 
            // EthercatFmmuSyncEditorPage
            // 
            this.Controls.Add(this.splitContainer1);
            this.Name = "EthercatFmmuSyncEditorPage";
            resources.ApplyResources(this, "$this");
            this.VisibleChanged += new System.EventHandler(this.EthercatFmmuSyncEditorPage_VisibleChanged);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        public Icon Icon
		{
			get
			{
				return null;
			}
		}
		public string PageName
		{
			get
			{
                return Strings.EtherCATFMMUSyncPageName;
			}
		}


		/// <summary>
		/// Clears both lists and refills them in device order, so list index i is device channel i;
		/// the edit and delete handlers rely on this.
		/// </summary>
		public void Reload()
		{
			_listSync.Items.Clear();
			_listFMMU.Items.Clear();
			ETCStructSyncChannel[] synchan = SyncManager.GetSyncManagersFromDevice(ConnectorEditorFrame.GetConnector(ConnectorId, false));

			for(int i=0;i<synchan.Length;i++)
			{
				AddSynctoList(synchan[i]);
			}
			ETCStructMMUChannel[] fmmuchan=FMMU.GetFMMUsFromDevice(ConnectorEditorFrame.GetConnector(ConnectorId, false));
			for(int i=0; i<fmmuchan.Length;i++)
			{
				AddFMMUtoList(fmmuchan[i]);
			}

		}

	
		#endregion
		#region eventhandler
		/// <summary>
		/// Uses the selected row index as the device position; the row is removed once the
		/// connector is non-null, whatever DeleteFMMUFromDevice does.
		/// </summary>
		private void _btnDeleteFMMU_Click(object sender, System.EventArgs e)
		{
			if(_listFMMU.SelectedItems.Count==1)
			{
				int nIndex=_listFMMU.SelectedItems[0].Index;
				IConnector ctor=ConnectorEditorFrame.GetConnector(ConnectorId, true);
				if(ctor!=null)
				{
					FMMU.DeleteFMMUFromDevice(nIndex, ctor);
					_listFMMU.Items.Remove(_listFMMU.SelectedItems[0]);
				}
			}
		}


		/// <summary>
		/// Same flow as the FMMU delete; the result of DeleteSyncManagerFromDevice is not checked
		/// before the row is removed.
		/// </summary>
		private void _btnDeleteSync_Click(object sender, System.EventArgs e)
		{
			if(_listSync.SelectedItems.Count==1)
			{
				int nIndex=_listSync.SelectedItems[0].Index;
				IConnector ctor=ConnectorEditorFrame.GetConnector(ConnectorId, true);
				if(ctor!=null)
				{
					DeleteSyncManagerFromDevice(nIndex, ctor);
					_listSync.Items.Remove(_listSync.SelectedItems[0]);
				}
			}
		}
		#endregion

		private void _listFMMU_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}

		private void _listSync_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}

		#region IEditorPage Members

		/// <summary>
		/// A non-null value is stored and subscribed to ParameterChanged, one subscription per
		/// assignment; null only unsubscribes the current frame.
		/// </summary>
		public IConnectorEditorFrame ConnectorEditorFrame
		{
			get
			{
				return _ParentFrame;
			}
			set
			{
				if(value == null)
				{
					if(_ParentFrame != null)
					{
						_ParentFrame.ParameterChanged -= new ParameterChangedEventHandler(this._ehParameterChanged);
					}
				}
				else
				{
					_ParentFrame = value;
					_ParentFrame.ParameterChanged += new ParameterChangedEventHandler(this._ehParameterChanged);
				}
			}
		}

		/// <summary>
		/// Does not refresh at once; the lists are rebuilt on the next VisibleChanged.
		/// </summary>
		private void _ehParameterChanged(object sender, _3S.CoDeSys.DeviceEditor.ParameterChangedEventArgs e)
		{
            _bReload = true;
        }

        #endregion

		#region IEditorPage Members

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

		#endregion
								

		/// <summary>
		/// Returns the seven FMMU column texts; addresses are hexadecimal, lengths and bit numbers
		/// decimal.
		/// </summary>
		private string[] BuildFMMUString(ETCStructMMUChannel mmu)
		{
			IConverterToIEC conv4 = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
			IConverterToIEC conv4dec = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Decimal);
			string sFrom ="";
			// Access letters: bit 0 adds R, bit 1 adds W, and any non-zero dwFlags adds E, so
			// byAccess 3 with dwFlags 1 shows "RWE".
			if ((mmu.byAccess & 1) != 0)
				sFrom += "R";
			if ((mmu.byAccess & 2) != 0)
				sFrom += "W";
			if (mmu.dwFlags != 0)
				sFrom += "E";
			string []retString=new string[7]{conv4.GetInteger(mmu.dwGlobStartAdr, TypeClass.DWord),//logische Start Adresse
												conv4dec.GetInteger(mmu.uiLength, TypeClass.UInt),//Länge
												conv4dec.GetInteger(mmu.byStartBit, TypeClass.Byte), //log. Startbit
												conv4dec.GetInteger(mmu.byEndBit, TypeClass.Byte),//log. Endbit
												conv4.GetInteger(mmu.uiPhysStartAdr, TypeClass.UInt),//physische start adr.
												conv4dec.GetInteger(mmu.byLogicalStartBit, TypeClass.Byte), //phys.Startbit
												sFrom};
			return retString;			
		}
		private void AddFMMUtoList(ETCStructMMUChannel mmu)
		{
			_listFMMU.Items.Add(new ListViewItem(BuildFMMUString(mmu)));
		}


		/// <summary>
		/// Replaces the row at pos in place so the order still matches the device.
		/// </summary>
		private void EditFMMUinList(ETCStructMMUChannel mmu, int pos)
		{
			_listFMMU.Items[pos].Remove();
			_listFMMU.Items.Insert(pos, new ListViewItem(BuildFMMUString(mmu)));
		}

		/// <summary>
		/// Rereads all FMMUs from the device and picks the one at pos, so the dialog starts from
		/// the stored values rather than the list text.
		/// </summary>
		private ETCStructMMUChannel GetFMMU(int pos)
		{
			if(_listFMMU.Items.Count>=pos)
			{
				ETCStructMMUChannel[] fmmuchan=FMMU.GetFMMUsFromDevice(ConnectorEditorFrame.GetConnector(ConnectorId, false));
				return fmmuchan[pos];
			}
			else
			{
				ETCStructMMUChannel fmmu=new ETCStructMMUChannel();
				return fmmu;
			}
		}


		/// <summary>
		/// The dialog starts from a default struct; the new row is appended only when
		/// AddFMMUToDevice reports success.
		/// </summary>
		private void _btnAddFMMU_Click(object sender, System.EventArgs e)
		{

			
			ETCStructMMUChannel mmu=new ETCStructMMUChannel();
			FormFMMU fmmudialog=new FormFMMU();
			fmmudialog.SetFMMU(mmu);
			if(fmmudialog.ShowDialog(this)==DialogResult.OK)
			{
				mmu=fmmudialog.GetFMMU();
				IConnector con= ConnectorEditorFrame.GetConnector(ConnectorId, true);
				if(con!=null &&FMMU.AddFMMUToDevice(mmu, con))
				{
					AddFMMUtoList(mmu);
				}
			}			
		}

		/// <summary>
		/// The position is read again after the dialog closes and passed both to the device edit
		/// and to the list update.
		/// </summary>
		private void _btnEditFMMU_Click(object sender, System.EventArgs e)
		{
			if(_listFMMU.SelectedItems.Count==1)
			{
	
				ETCStructMMUChannel mmu=GetFMMU(_listFMMU.SelectedItems[0].Index);
				FormFMMU fmmudialog=new FormFMMU();
				fmmudialog.SetFMMU(mmu);
				if(fmmudialog.ShowDialog(this)==DialogResult.OK)
				{
					mmu=fmmudialog.GetFMMU();
					int nPos=_listFMMU.SelectedItems[0].Index;
					IConnector con=ConnectorEditorFrame.GetConnector(ConnectorId, true);
				if(con!=null &&FMMU.EditFMMUInDevice(mmu, nPos, con))
					{
						EditFMMUinList(mmu, nPos);
					}
				}

			}			
		
		}

		/// <summary>
		/// Enter and Delete act only with exactly one row selected and reuse the button handlers.
		/// </summary>
		private void _listFMMU_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Enter:
				{
					if(_listFMMU.SelectedItems.Count==1)
						_btnEditFMMU_Click(sender, e);
					break;
				}
				case Keys.Delete:
				{
					if(_listFMMU.SelectedItems.Count==1)
						_btnDeleteFMMU_Click(sender, e);
					break;
				}
			}

		}

		/// <summary>
		/// Returns false only for a null connector or when 16 sync managers already exist. Channel
		/// n is stored at ETC_SYNCMANPARAADR + n + 1, and the parameter at ETC_SYNCMANPARAADR holds
		/// the count as decimal text: with n = 2 the new entry goes to base + 3 and the count
		/// becomes "3".
		/// </summary>
		private bool AddSyncManagerToDevice(ETCStructSyncChannel sync, IConnector con)
		{
			if(con==null)
				return false;

			int n=SyncManager.GetNumberofSyncManagers(con);
			if(n>=16)
				return false;
			IConverterToIEC conv4 = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
			IConverterToIEC conv4dec = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Decimal);
			IParameterSection2   itemSync=null;
			IParameterSet2 ptype2 = null;
			IStringTable stb=null;
			// If the cast fails, ptype2 and stb stay null.
			try
			{
				ptype2 = (IParameterSet2)con.HostParameterSet;
				stb = ptype2.StringTable;
			}
			catch
			{
			}
           
			// Reuses the "SyncManager" section when present, otherwise creates it.
			itemSync = SectionHelper.GetOrCreateSection(ptype2, null, "SyncManager");
			if(itemSync!=null)
			{
             
                IStringRef strExt = stb.CreateStringRef("", "", "");
                IStringRef strPar = stb.CreateStringRef("", "", "Sync");
				//Parameteradressen beginnen bei 1
                UInt32 paramPos = ETCConstants.ETC_SYNCMANPARAADR +(uint) n + 1;
				// Adds a read-only parameter named "Sync" of type localTypes:TSyncMgr inside that
				// section.
				IParameter par = ptype2.AddParameter(paramPos, strPar, strExt, AccessRight.Read, AccessRight.Read, 
					0, "localTypes:TSyncMgr", itemSync);

				if(par!=null)
				{
					// Physical address and type/direction flags are written in hexadecimal, the
					// rest in decimal, matching EditSyncManagerInDevice.
					par.SubElements[ETCConstants.ETC_PARAMETER_SYNC_PHYSADDR].Value = conv4.GetInteger(sync.uiPhysStartAdr, TypeClass.UInt);
					par.SubElements[ETCConstants.ETC_PARAMETER_SYNC_LENGTH].Value = conv4dec.GetInteger(sync.uiLength, TypeClass.UInt);
					par.SubElements[ETCConstants.ETC_PARAMETER_SYNC_FLAGTYPE].Value = conv4.GetInteger(sync.byFlagTypeDir, TypeClass.Byte);
					par.SubElements[ETCConstants.ETC_PARAMETER_SYNC_FLAGEVENT].Value = conv4dec.GetInteger(sync.byFlagEvent, TypeClass.Byte);
					par.SubElements[ETCConstants.ETC_PARAMETER_SYNC_FLAGCTRL].Value = conv4dec.GetInteger(sync.byFlagCtrl, TypeClass.Byte);
					par.SubElements[ETCConstants.ETC_PARAMETER_SYNC_TYPE].Value = conv4dec.GetInteger(sync.byType, TypeClass.Byte);
				}
			}
			// The count is raised after the entry is written, so the next call gets the following
			// address.
			con.HostParameterSet.GetParameter(ETCConstants.ETC_SYNCMANPARAADR).Value=(n+1).ToString();
			
			return true;
		}

		/// <summary>
		/// Overwrites the six sub-elements of the existing parameter at ETC_SYNCMANPARAADR + nPos +
		/// 1 (nPos 0 gives base + 1); the count is left unchanged. Debug.Assert stops only debug
		/// builds, and release builds just return false.
		/// </summary>
		private bool EditSyncManagerInDevice(ETCStructSyncChannel sync, int nPos, IConnector  con)
		{
			if(con==null)
				return false;

			int nNumberOfChannels=SyncManager.GetNumberofSyncManagers(con);
			if(nNumberOfChannels<nPos)
			{
				Debug.Assert(false);
				return false;
			}
			if(!con.HostParameterSet.Contains((uint)(ETCConstants.ETC_SYNCMANPARAADR+nPos+1)))
			{
				Debug.Assert(false);
				return false;
			}
			IConverterToIEC conv4 = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
			IConverterToIEC conv4dec = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Decimal);
			IParameter par=con.HostParameterSet.GetParameter((uint)(ETCConstants.ETC_SYNCMANPARAADR+nPos+1));
			par.SubElements[ETCConstants.ETC_PARAMETER_SYNC_PHYSADDR].Value = conv4.GetInteger(sync.uiPhysStartAdr, TypeClass.UInt);
			par.SubElements[ETCConstants.ETC_PARAMETER_SYNC_LENGTH].Value = conv4dec.GetInteger(sync.uiLength, TypeClass.UInt);
			par.SubElements[ETCConstants.ETC_PARAMETER_SYNC_FLAGTYPE].Value = conv4.GetInteger(sync.byFlagTypeDir, TypeClass.Byte);
			par.SubElements[ETCConstants.ETC_PARAMETER_SYNC_FLAGEVENT].Value = conv4dec.GetInteger(sync.byFlagEvent, TypeClass.Byte);
			par.SubElements[ETCConstants.ETC_PARAMETER_SYNC_FLAGCTRL].Value = conv4dec.GetInteger(sync.byFlagCtrl, TypeClass.Byte);
			par.SubElements[ETCConstants.ETC_PARAMETER_SYNC_TYPE].Value = conv4dec.GetInteger(sync.byType, TypeClass.Byte);
			return true;
		}

		/// <summary>
		/// Deleting the last channel removes its parameter and lowers the count, e.g. count 3 with
		/// nPos 2 removes base + 3 and stores "2". Any other position rebuilds the whole block so
		/// addresses stay contiguous.
		/// </summary>
		private bool DeleteSyncManagerFromDevice(int nPos, IConnector con)
		{
			if(con==null)
				return false;
			int nNumberOfChannels=SyncManager.GetNumberofSyncManagers(con);
			int channels=0;
			if( nNumberOfChannels == nPos + 1)
			{
				//es ist der letzte Channel->nur Parameter löschen
				con.HostParameterSet.RemoveParameter((uint)(ETCConstants.ETC_SYNCMANPARAADR+nPos+1));
				int.TryParse(con.HostParameterSet.GetParameter(ETCConstants.ETC_SYNCMANPARAADR).Value, out channels);
				con.HostParameterSet.GetParameter(ETCConstants.ETC_SYNCMANPARAADR).Value = (channels - 1).ToString();
			}
			else
			{
				// The snapshot must be taken before the parameters are removed below.
				ETCStructSyncChannel[] synchan = SyncManager.GetSyncManagersFromDevice(con);
		

				for(UInt32 i = 0; i < nNumberOfChannels; i++)
				{
					con.HostParameterSet.RemoveParameter((ETCConstants.ETC_SYNCMANPARAADR+i+1));
				}
				//einmal ganz löschen, dann neu mit gut sind wir
				con.HostParameterSet.GetParameter(ETCConstants.ETC_SYNCMANPARAADR).Value= 0.ToString();

				// Re-adding through AddSyncManagerToDevice renumbers from base + 1: with count 3
				// and nPos 0, old channels 1 and 2 land at base + 1 and base + 2 and the count
				// ends at "2".
				for(int i=0;i<nNumberOfChannels;i++)
				{
					if(i!=nPos)
						AddSyncManagerToDevice(synchan[i], con);	
				}
			}
			
			return true;
		}


		/// <summary>
		/// Returns address, length, flags and type texts; byType 0 to 3 pick a fixed name, and any
		/// other value gives the unknown name.
		/// </summary>
		private string[] BuildSyncString(ETCStructSyncChannel sync)
		{
			IConverterToIEC conv4 = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
			IConverterToIEC conv4dec = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Decimal);
			string sFlags="";
		
			string sType="";
			switch (sync.byType)
			{
				case 3:
					sType = Strings.MbxOut_Name;
					break;
				case 2:
					sType = Strings.MbxIn_Name;
					break;
				case 1:
					sType = Strings.Output_Name;
					break;
				case 0:
					sType = Strings.Input_Name;
					break;
				default:
					sType = Strings.Unknown_Name;
					break;
			}

			// A non-zero byFlagCtrl sets bit 16 of the shown number: byFlagTypeDir 0x26 with
			// byFlagCtrl 1 gives 0x10026.
			UInt64 longFlags=sync.byFlagTypeDir;
			if(sync.byFlagCtrl!=0)
			{
				longFlags|=((UInt64)1)*65536;
			}
			sFlags = conv4.GetInteger(longFlags, TypeClass.UDInt);

			sFlags += " (";
			// Letters follow the number in parentheses: bit 1 gives "1" else "3", bit 2 gives "W"
			// else "R", bit 4 adds "F", bit 5 adds "P", and non-zero byFlagCtrl adds "E"; 0x26
			// with control set gives "(1WPE)".
			if ((sync.byFlagTypeDir & 2) != 0)
				sFlags += "1";
			else 
				sFlags += "3";

			if ((sync.byFlagTypeDir & 4) != 0)
				sFlags += "W";
			else 
				sFlags += "R";

			if( (sync.byFlagTypeDir & 16) != 0)
				sFlags += "F";

			if( (sync.byFlagTypeDir & 32) != 0)
				sFlags += "P";

			if( sync.byFlagCtrl !=0)
				sFlags += "E";
			
			sFlags += ")";
			string []res=new string[4]{conv4.GetInteger(sync.uiPhysStartAdr, TypeClass.UInt),
										conv4dec.GetInteger(sync.uiLength, TypeClass.UInt),
										sFlags,
										sType
									  };

			return res;
		}
		private void AddSynctoList(ETCStructSyncChannel sync)
		{
			_listSync.Items.Add(new ListViewItem(BuildSyncString(sync)));
		}


		/// <summary>
		/// Replaces the row at pos in place, keeping device order.
		/// </summary>
		private void EditSyncinList(ETCStructSyncChannel sync, int pos)
		{
			_listSync.Items[pos].Remove();
			_listSync.Items.Insert(pos, new ListViewItem(BuildSyncString(sync)));

		}




		/// <summary>
		/// Rereads all sync managers and returns the one at pos, so the dialog shows stored values.
		/// </summary>
		private ETCStructSyncChannel GetSync(int pos)
		{
			if(_listSync.Items.Count>=pos)
			{
				IConnector con=ConnectorEditorFrame.GetConnector(ConnectorId, false);
				ETCStructSyncChannel[] synchan = SyncManager.GetSyncManagersFromDevice(con);
				return synchan[pos];
			}
			else
			{
				ETCStructSyncChannel sync=new ETCStructSyncChannel();
				return sync;
			}

		}


		/// <summary>
		/// The row is appended only when AddSyncManagerToDevice succeeds, so nothing is added once
		/// 16 entries exist.
		/// </summary>
		private void _btnAddSync_Click(object sender, System.EventArgs e)
		{

			ETCStructSyncChannel sync=new ETCStructSyncChannel();
			FormSyncman syndialog=new FormSyncman();
			syndialog.SetSync(sync);
			if(syndialog.ShowDialog(this)==DialogResult.OK)
			{
				sync=syndialog.GetSync();
				IConnector con= ConnectorEditorFrame.GetConnector(ConnectorId, true);
				if(con!=null &&AddSyncManagerToDevice(sync, con))
				{
					AddSynctoList(sync);
				}
			}			

		}

		/// <summary>
		/// Position is read again after the dialog and used for both the device write and the row
		/// update.
		/// </summary>
		private void _btnEditSync_Click(object sender, System.EventArgs e)
		{
			if(_listSync.SelectedItems.Count==1)
			{
	
				ETCStructSyncChannel sync=GetSync(_listSync.SelectedItems[0].Index);
				FormSyncman syndialog=new FormSyncman();
				syndialog.SetSync(sync);
				if(syndialog.ShowDialog(this)==DialogResult.OK)
				{
					sync=syndialog.GetSync();
					int nPos=_listSync.SelectedItems[0].Index;
					IConnector con=ConnectorEditorFrame.GetConnector(ConnectorId, true);
					if(con!=null &&EditSyncManagerInDevice(sync, nPos, con))
					{
						EditSyncinList(sync, nPos);
					}
				}
			}			
		}

		/// <summary>
		/// Same single-selection shortcuts as the FMMU list.
		/// </summary>
		private void _listSync_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Enter:
				{
					if(_listSync.SelectedItems.Count==1)
						_btnEditSync_Click(sender, e);
					break;
				}
				case Keys.Delete:
				{
					if(_listSync.SelectedItems.Count==1)
						_btnDeleteSync_Click(sender, e);
					break;
				}
			}
		}

		/// <summary>
		/// VisibleChanged also fires when the page is hidden; the reload runs only while the flag
		/// is set, so showing the page again without a parameter change keeps the current lists.
		/// </summary>
		private void EthercatFmmuSyncEditorPage_VisibleChanged(object sender, System.EventArgs e)
		{
			if(_bReload)
			{
				Reload();
				_bReload = false;
			}
		}
				
		#region IEditorPage Members


		/// <summary>
		/// Fixed identifier string returned unchanged for every instance.
		/// </summary>
		public string PageIdentifier
		{
			get { return "EthercatFMMMUSyncEditorPage"; }
		}

		#endregion


	}
}
