/*
 * Shows a connector's EtherCAT process data objects in two check lists, RX PDOs in the outputs
 * list and TX PDOs in the inputs list, and lets the user assign each PDO to a sync manager by
 * checking its header row. Reload reads the sync managers and the PDO list from the connector
 * through SyncManager and LoadSavePDOData. ShowOutputs and ShowInputs then build the rows, and
 * ActualizeOutputs and ActualizeInputs grey out PDOs that are mandatory or excluded by an assigned
 * PDO. A check change writes the assignment and mapping back to the connector and refreshes the
 * greying. Reloading waits for the next Paint after a parameter change, and the nested list
 * controls draw their own rows so that single rows can be disabled.
 */
using System;
using _3S.CoDeSys.DeviceEditor;
using System.Windows.Forms;
using _3S.CoDeSys.DeviceObject;
using System.Collections;
using _3S.CoDeSys.Utilities;
using System.Drawing;
using System.ComponentModel;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.LanguageModel;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Ethercat
{
	public class EthercatProcessDataSimplePage : System.Windows.Forms.UserControl, IEditorPage,IEditorPageAppearance
	{
		#region Filds
		/// <summary>
		/// Frame that supplies the connector; the page subscribes to its ParameterChanged event
		/// while the frame is assigned.
		/// </summary>
		private IConnectorEditorFrame _ParentFrame=null;
		private int _ConnectorId=0;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private EthercatProcessDataSimplePage.MultiCheckedListView _lvOutputs;
		/// <summary>
		/// Positions in _syncs of the sync managers whose byType is 1; an RX PDO counts as assigned
		/// when its iSm is in this list.
		/// </summary>
		private System.Collections.ArrayList _iOutputSync=new System.Collections.ArrayList();
		/// <summary>
		/// Positions in _syncs of the sync managers whose byType is 0, used the same way for TX
		/// PDOs in the inputs list.
		/// </summary>
		private System.Collections.ArrayList _iInputSync=new System.Collections.ArrayList();

		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private EthercatProcessDataSimplePage.MultiCheckedListView _lvInputs;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private Container components = null;
		private EthercatSlaveConnectorEditor _editor=null;
		/// <summary>
		/// Sync managers of the connector as read by the last Reload; iSm and iSu hold indexes into
		/// this array.
		/// </summary>
		private ETCStructSyncChannel[] _syncs;
		private LoadSavePDOData _loadsave=new LoadSavePDOData();
		/// <summary>
		/// All PDOs of the connector, RX and TX mixed, in the order LoadDataFromConfig returns
		/// them; both lists derive their row positions by walking this list.
		/// </summary>
		private ArrayList _PDOItems;
		/// <summary>
		/// True while Reload runs, so the ItemCheck handlers ignore check changes made while the
		/// lists are rebuilt.
		/// </summary>
		private bool _bReloadActive=false;
		/// <summary>
		/// Starts true so the first Paint loads the data; every ParameterChanged of the frame sets
		/// it again.
		/// </summary>
		private bool _bReload = true;
		#endregion Fields


		#region Constructor

		public EthercatProcessDataSimplePage()
		{
			InitializeComponent();
		}

		#endregion Constructor

		#region Properties

		public System.Windows.Forms.Control Control
		{
			get{return this;}
		}

		public System.Drawing.Icon Icon
		{
			get {return null;}
		}

		public string PageName
		{
			get {return Strings.EtherCATProcessDataPageName;}
		}

		public IConnectorEditorFrame ConnectorEditorFrame
		{
			get{
				return _ParentFrame;
			}
			// Assigning null only unsubscribes from the current frame and leaves the field
			// unchanged; a non-null frame is stored and subscribed.
			set{
				if(value==null && _ParentFrame!=null)
				{
					_ParentFrame.ParameterChanged-=new ParameterChangedEventHandler(_ehParameterChanged);
					return;
				}
				_ParentFrame = value;
				_ParentFrame.ParameterChanged+=new ParameterChangedEventHandler(_ehParameterChanged);				
			}
		}

		/// <summary>
		/// Selects which connector of the frame the page reads and writes; it must be set before
		/// the first paint, because Reload uses it.
		/// </summary>
		public int ConnectorId
		{
			get{
				return _ConnectorId;
			}
			set{
				_ConnectorId= value;
			}
		}

		#endregion Properties

		#region VC generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ){
			if( disposing ){
				if(components != null){
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EthercatProcessDataSimplePage));
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this._lvOutputs = new PELTELOR.ElreVia.Ethercat.EthercatProcessDataSimplePage.MultiCheckedListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this._lvInputs = new PELTELOR.ElreVia.Ethercat.EthercatProcessDataSimplePage.MultiCheckedListView();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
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
			this.splitContainer1.Panel1.Controls.Add(this._lvOutputs);
			this.splitContainer1.Panel1.Controls.Add(this.label2);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.label1);
			this.splitContainer1.Panel2.Controls.Add(this._lvInputs);
			// 
			// _lvOutputs
			// 
			resources.ApplyResources(this._lvOutputs, "_lvOutputs");
			this._lvOutputs.CheckOnClick = true;
			this._lvOutputs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
			this._lvOutputs.ForeColor = System.Drawing.SystemColors.WindowText;
			this._lvOutputs.FullRowSelect = true;
			this._lvOutputs.GridLines = true;
			this._lvOutputs.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this._lvOutputs.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("_lvOutputs.Items"))),
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("_lvOutputs.Items1"))),
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("_lvOutputs.Items2"))),
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("_lvOutputs.Items3")))});
			this._lvOutputs.Name = "_lvOutputs";
			this._lvOutputs.OwnerDraw = true;
			this._lvOutputs.UseCompatibleStateImageBehavior = false;
			this._lvOutputs.View = System.Windows.Forms.View.Details;
			this._lvOutputs.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this._lvOutputs_ItemCheck);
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
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// _lvInputs
			// 
			resources.ApplyResources(this._lvInputs, "_lvInputs");
			this._lvInputs.CheckOnClick = true;
			this._lvInputs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader4,
            this.columnHeader5,
            this.columnHeader6});
			this._lvInputs.FullRowSelect = true;
			this._lvInputs.GridLines = true;
			this._lvInputs.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this._lvInputs.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("_lvInputs.Items"))),
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("_lvInputs.Items1"))),
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("_lvInputs.Items2"))),
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("_lvInputs.Items3")))});
			this._lvInputs.Name = "_lvInputs";
			this._lvInputs.OwnerDraw = true;
			this._lvInputs.UseCompatibleStateImageBehavior = false;
			this._lvInputs.View = System.Windows.Forms.View.Details;
			this._lvInputs.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this._lvInputs_ItemCheck);
			// 
			// columnHeader4
			// 
			resources.ApplyResources(this.columnHeader4, "columnHeader4");
			// 
			// columnHeader5
			// 
			resources.ApplyResources(this.columnHeader5, "columnHeader5");
			// 
			// columnHeader6
			// 
			resources.ApplyResources(this.columnHeader6, "columnHeader6");
			// 
			// EthercatProcessDataSimplePage
			// 
			this.Controls.Add(this.splitContainer1);
			this.Name = "EthercatProcessDataSimplePage";
			resources.ApplyResources(this, "$this");
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.EthercatProcessDataSimplePage_Paint);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion Designer generated code
		#endregion VC generated code

		
		/// <summary>
		/// Only flags the page; the reload happens on the next Paint, so several parameter changes
		/// in a row cost one reload.
		/// </summary>
		private void _ehParameterChanged(object sender, ParameterChangedEventArgs e)
		{
			_bReload=true;
		}

		/// <summary>
		/// Used only to ask whether the device has Sercos, which switches index display to IDN
		/// form; while null, indexes are shown in hexadecimal.
		/// </summary>
		internal EthercatSlaveConnectorEditor Editor
		{
			get{return _editor;}
			set{ _editor = value;}
		}

		/// <summary>
		/// Rebuilds everything from the connector: sync managers, the PDO list and both list views.
		/// It must run before any ItemCheck handler, because those handlers walk _PDOItems.
		/// </summary>
		public void Reload()
		{
			_bReloadActive=true;
			
			_PDOItems= new ArrayList();
			_syncs=SyncManager.GetSyncManagersFromDevice(ConnectorEditorFrame.GetConnector(ConnectorId, false));

			// i is the position in _syncs, so the lists hold sync manager indexes; for example,
			// types {1,0,1} give outputs {0,2} and inputs {1}.
			int i=0;
			_iOutputSync.Clear();
			_iInputSync.Clear();
			foreach (ETCStructSyncChannel s in _syncs)
			{
				if(s.byType==1)
					_iOutputSync.Add(i);
				if(s.byType==0)
					_iInputSync.Add(i);
				i++;
			}

			_loadsave.LoadDataFromConfig(_PDOItems, ConnectorEditorFrame.GetConnector(ConnectorId, false));

			//set syncmanager if there is only one syncmanager for outputs
			if(_iOutputSync.Count==1)
			{
				// With exactly one output sync manager, every RX PDO gets it as its target iSu,
				// which a check later copies to iSm; with several, iSu stays as LoadDataFromConfig
				// left it.
				foreach (PDOITEM p in _PDOItems)
				{
					if(p.Type==PDOTYPE.RX)
						p.iSu=(int)_iOutputSync[0];
				}
			}

			//set syncmanager if there is only one syncmanager for inputs
			if(_iInputSync.Count==1)
			{
				foreach (PDOITEM p in _PDOItems)
				{
					if(p.Type==PDOTYPE.TX)
						p.iSu=(int)_iInputSync[0];
				}
			}

			// Both Show methods must run after the iSu updates above; _bReloadActive is still true
			// here, so the Checked values they set are not saved back.
			ShowInputs();
			ShowOutputs();
			_bReloadActive=false;
		}

		/// <summary>
		/// Reports whether ActPdo is excluded by a PDO that is currently assigned (RX with iSm in
		/// the output list, or TX with iSm in the input list) and that lists ActPdo's uiIndex in
		/// its Exclude. The first match wins and its uiIndex is returned in uiExcluded; otherwise
		/// uiExcluded is 0. Example: if assigned PDO 0x1A00 has Exclude {0x1A01}, a call for 0x1A01
		/// returns true with 0x1A00.
		/// </summary>
		private bool PDODisableState(PDOITEM ActPdo, out uint uiExcluded)
		{
			PDOITEM ActPdo2;
			foreach (PDOITEM p in _PDOItems)
			{
				ActPdo2=p;
				if((_iOutputSync.Contains(ActPdo2.iSm)&& ActPdo2.Type==PDOTYPE.RX)
					|| (_iInputSync.Contains(ActPdo2.iSm) && ActPdo2.Type==PDOTYPE.TX))
				{
					foreach (uint useIndex in ActPdo2.Exclude)
					{
						if( ActPdo.uiIndex == useIndex)
						{
							uiExcluded =ActPdo2.uiIndex;
							return true;
						}
					}
				}
			}

			uiExcluded=0;
			return false;
		}

		/// <summary>
		/// Refills the outputs list: for each RX PDO, one header row with index and name (the only
		/// row with a check box), followed by one row per mapped entry with name, data type and
		/// index.
		/// </summary>
		private void ShowOutputs()
		{
			int i=0;
			bool bHasSercos = false;
			if(_editor!=null)
				bHasSercos=_editor.XmlHelper.HasSercos();

			
			this.SuspendLayout();
			_lvOutputs.Items.Clear();
			
			foreach (PDOITEM p in _PDOItems)
			{
				if (p.Type == PDOTYPE.RX)
				{
					IConverterToIEC converter=SystemInstances.LanguageModelMgr.GetConverterToIEC(true,true,DisplayMode.Hexadecimal);
					string StrPdo=string.Empty;
					// With Sercos the index is shown as an IDN built from the low 16 bits of
					// uiIndex; otherwise it is shown in hexadecimal by the IEC converter.
					if(bHasSercos)
					{
						IDN idn = new IDN();
						idn.Bin =(ushort)p.uiIndex;
						StrPdo=idn.ToString();
					}	
					else
					{
						StrPdo= converter.GetInteger(p.uiIndex,TypeClass.Int);
					}
					
					StrPdo+=" "+p.sName;
					_lvOutputs.Items.Add(new ListViewItem(StrPdo));

					// Entry rows are added only for j below Entry.Count, so the row offsets used
					// below assume Entry holds at least iPdoEntryCount items.
					for(int j=0;j<p.iPdoEntryCount;j++)
					{
						string[] aEntry = null;
						
						if (j < p.Entry.Count)
						{
							PDOITEMENTRY pie = ((PDOITEMENTRY)p.Entry[j]);

							if (pie.uiIndex != 0)
							{
								if(bHasSercos)
								{
									IDN idn = new IDN();
									idn.Bin =(ushort)pie.uiIndex;
									aEntry= new string[3]{pie.sName, pie.sDataType,idn.ToString()};
								}
								else
								{
									string index = converter.GetInteger(pie.uiIndex, TypeClass.Int);
							
									// Entries read index:subindex with the subindex padded to two
									// digits; for example, subindex 5 gives the suffix ":05".
									string subIndex = pie.usSubIndex.ToString();
									subIndex = subIndex.PadLeft(2, '0');
							
									index += ":" + subIndex;
									aEntry= new string[3]{pie.sName, pie.sDataType,index};
								}
							}
							else
							{
								// An entry with index 0 still gets a placeholder row, so the
								// number of rows per PDO stays the same.
								aEntry =new string[3]{"---", "", ""};
							}
						}

						if (aEntry != null)
						{
							_lvOutputs.Items.Add(new ListViewItem(aEntry));
							// Entry j of the PDO whose header is at row i sits at row i+j+1;
							// enabling it here clears any disabled state left over from the
							// previous contents.
							_lvOutputs.SetIndexDisabledState(i+j+1, false);
						}						
					}
					_lvOutputs.SetIndexDisabledState(i, false);
					
					// A header is checked when the PDO's current sync manager is one of the output
					// sync managers; iSm -1 means unassigned.
					if(_iOutputSync.Contains(p.iSm))
						_lvOutputs.Items[i].Checked=true;
					else
						_lvOutputs.Items[i].Checked=false;
						

					// Each PDO takes iPdoEntryCount+1 rows; for example, PDOs with 2 and 3 entries
					// put their headers at rows 0 and 3.
					i+=p.iPdoEntryCount+1;
				}
			}
			
			
			ActualizeOutputs();
			this.ResumeLayout();
		}

		/// <summary>
		/// Refreshes the greying of the outputs list from the current assignments without
		/// rebuilding it; called after ShowOutputs and after every check change.
		/// </summary>
		private void ActualizeOutputs()
		{
			this.SuspendLayout();
			int i=0;
			
			foreach (PDOITEM p in _PDOItems)
			{
				if (p.Type == PDOTYPE.RX)
				{
					// Only unassigned PDOs are tested for exclusion, so assigned ones keep their
					// row and their enabled state.
					if(!_iOutputSync.Contains(p.iSm))
					{
						IConverterToIEC converter=SystemInstances.LanguageModelMgr.GetConverterToIEC(true,true,DisplayMode.Hexadecimal);
					
						uint ui;
						bool bExcluded=PDODisableState(p, out ui);

						// Any exception while formatting or replacing the row is swallowed, and
						// that PDO's rows stay as they were.
						try
						{
							string str= converter.GetInteger(p.uiIndex,TypeClass.Int);
							str+=" "+p.sName;
							if (bExcluded)
							{
								string exStr=converter.GetInteger(ui,TypeClass.Int);
								str+=" (excluded by " + exStr +")";
							}
							// Replaces the whole header item; the new item is unchecked, which
							// matches the unassigned state tested above.
							_lvOutputs.Items[i]=(new ListViewItem(str));
						
							// The loop runs up to iPdoEntryCount inclusive, so the header and all
							// its entry rows share the excluded state.
							for(int j=0;j<=p.iPdoEntryCount;j++)
							{
								_lvOutputs.SetIndexDisabledState(i+j, bExcluded);
							}
						}
						catch
						{
						}
					}

					// Mandatory PDOs are disabled after the exclusion step, whatever its result,
					// so the user cannot toggle their rows.
					if(p.bMandatory)
					{
						for(int j=0;j<=p.iPdoEntryCount;j++)
						{
							_lvOutputs.SetIndexDisabledState(i+j, true);
						}
					}
								
					i+=p.iPdoEntryCount+1;
				}
			}
			
			this.ResumeLayout();
		}
		
		/// <summary>
		/// Turns a check change on a header row into a sync manager assignment, saves it to the
		/// connector and refreshes the greying. It finds the PDO by walking RX PDOs with the same
		/// row arithmetic as ShowOutputs; a change on any other row matches no PDO.
		/// </summary>
		private void _lvOutputs_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			if(_bReloadActive)
				return;

			if(e.NewValue!=e.CurrentValue)
			{	
				int i=0;
				foreach (PDOITEM p in _PDOItems)
				{
					if(p.Type==PDOTYPE.RX)
					{
						if(e.Index==i)
						{
							// Checking assigns the PDO to its target iSu; unchecking sets iSm to
							// -1, which no sync manager list contains.
							if(e.NewValue==CheckState.Checked)
								p.iSm=p.iSu;
							else
								p.iSm=-1;

							// If no connector comes back, nothing is saved, but the change in
							// memory and the greying refresh still happen.
							IConnector conn = ConnectorEditorFrame.GetConnector(ConnectorId, true);
							if (conn != null)
							{
								_loadsave.SaveSMToConfig(p,conn);
								_loadsave.SaveMappingToConfig(_PDOItems, p ,conn);
								// Reset after the save, so a reload request raised while writing
								// does not rebuild the lists on the next Paint.
								_bReload = false;
							}
						}
						i+=p.iPdoEntryCount+1;
					}
				}

				// Runs after every real change, so PDOs excluded by the newly assigned one turn
				// grey, or back, at once.
				ActualizeOutputs();
			}
		}

		/// <summary>
		/// Mirror of ShowOutputs for TX PDOs, using the input sync managers and _lvInputs.
		/// </summary>
		private void ShowInputs()
		{
			int i=0;
			bool bHasSercos = false;
			if(_editor!=null)
				bHasSercos=_editor.XmlHelper.HasSercos();

			
			this.SuspendLayout();
			_lvInputs.Items.Clear();

			foreach (PDOITEM p in _PDOItems)
			{
				if (p.Type == PDOTYPE.TX)
				{
					IConverterToIEC converter=SystemInstances.LanguageModelMgr.GetConverterToIEC(true,true,DisplayMode.Hexadecimal);
					
					string StrPdo=string.Empty;
					if(bHasSercos)
					{
						IDN idn = new IDN();
						idn.Bin =(ushort)p.uiIndex;
						StrPdo=idn.ToString();
					}	
					else
					{
						StrPdo= converter.GetInteger(p.uiIndex,TypeClass.Int);
					}
					
					StrPdo+=" "+p.sName;
					_lvInputs.Items.Add(new ListViewItem(StrPdo));

					for(int j=0;j<p.iPdoEntryCount;j++)
					{
						string[] aEntry = null;
						
						if (j < p.Entry.Count)
						{
							PDOITEMENTRY pie = ((PDOITEMENTRY)p.Entry[j]);

							if (pie.uiIndex != 0)
							{
								if(bHasSercos)
								{
									IDN idn = new IDN();
									idn.Bin =(ushort)pie.uiIndex;
									aEntry= new string[3]{pie.sName, pie.sDataType,idn.ToString()};
								}
								else
								{
									string index = converter.GetInteger(pie.uiIndex, TypeClass.Int);
							
									string subIndex = pie.usSubIndex.ToString();
									subIndex = subIndex.PadLeft(2, '0');
							
									index += ":" + subIndex;
									aEntry= new string[3]{pie.sName, pie.sDataType,index};
								}
							}
							else
							{
								aEntry =new string[3]{"---", "", ""};
							}
						}

						if (aEntry != null)
						{
							_lvInputs.Items.Add(new ListViewItem(aEntry));
							_lvInputs.SetIndexDisabledState(i+j+1, false);
						}						
					}
					_lvInputs.SetIndexDisabledState(i, false);
					
					if(_iInputSync.Contains(p.iSm))
						_lvInputs.Items[i].Checked=true;
					else
						_lvInputs.Items[i].Checked=false;
						

					i+=p.iPdoEntryCount+1;
				}
			}
			
			
			ActualizeInputs();
			this.ResumeLayout();
		}

		/// <summary>
		/// Mirror of ActualizeOutputs for TX PDOs and _lvInputs.
		/// </summary>
		private void ActualizeInputs()
		{
			this.SuspendLayout();
			int i=0;
			
			foreach (PDOITEM p in _PDOItems)
			{
				if (p.Type == PDOTYPE.TX)
				{
					if(!_iInputSync.Contains(p.iSm))
					{
						IConverterToIEC converter=SystemInstances.LanguageModelMgr.GetConverterToIEC(true,true,DisplayMode.Hexadecimal);
					
						uint ui;
						bool bExcluded=PDODisableState(p, out ui);

						try
						{
							string str= converter.GetInteger(p.uiIndex,TypeClass.Int);
							str+=" "+p.sName;
							if (bExcluded)
							{
								string exStr=converter.GetInteger(ui,TypeClass.Int);
								str+=" (excluded by " + exStr +")";
							}
							_lvInputs.Items[i]=(new ListViewItem(str));
						
							for(int j=0;j<=p.iPdoEntryCount;j++)
							{
								_lvInputs.SetIndexDisabledState(i+j, bExcluded);
							}
						}
						catch
						{
						}
					}
					if(p.bMandatory)
					{
						for(int j=0;j<=p.iPdoEntryCount;j++)
						{
							_lvInputs.SetIndexDisabledState(i+j, true);
						}
					}
								
					i+=p.iPdoEntryCount+1;
				}
			}
			
			this.ResumeLayout();
		}
		
		/// <summary>
		/// Mirror of _lvOutputs_ItemCheck for TX PDOs, walking them with the row arithmetic of
		/// ShowInputs.
		/// </summary>
		private void _lvInputs_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			if(_bReloadActive)
				return;

			if(e.NewValue!=e.CurrentValue)
			{	
				int i=0;
				foreach (PDOITEM p in _PDOItems)
				{
					if(p.Type==PDOTYPE.TX)
					{
						if(e.Index==i)
						{
							if(e.NewValue==CheckState.Checked)
								p.iSm=p.iSu;
							else
								p.iSm=-1;

							IConnector conn=ConnectorEditorFrame.GetConnector(ConnectorId, true);
							if(conn!=null)
							{
								_loadsave.SaveSMToConfig(p,conn);
								_loadsave.SaveMappingToConfig(_PDOItems, p, conn);
								_bReload = false;
							}
						}
						i+=p.iPdoEntryCount+1;
					}
				}

				ActualizeInputs();
			}
		}

		/// <summary>
		/// Performs the deferred reload on the first paint, and again on the first paint after each
		/// ParameterChanged.
		/// </summary>
		private void EthercatProcessDataSimplePage_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if(_bReload)
			{
				Reload();
				_bReload=false;
			}
		}

		public string PageIdentifier
		{
			get {return "EthercatProcessDataSimpleEditorPage";}
		}

		#region Multi - Check - List - View - Control

		/// <summary>
		/// ListView that paints every row itself, so single rows can be shown disabled and have
		/// their check changes refused; only rows with one subitem (PDO headers) get a check box.
		/// Disabled rows are kept as a list of row indexes, so that list must be updated whenever
		/// rows move.
		/// </summary>
		public class MultiCheckedListView : System.Windows.Forms.ListView
		{
			private bool _checkOnClick;
			private System.Collections.ArrayList _disabledIndices = new System.Collections.ArrayList();
			private int _prevSelectedIndex = -1;

			public MultiCheckedListView()
			{
				// InitializeComponent sets OwnerDraw to true after construction; UserPaint makes
				// the control call OnPaint, which draws the rows through RedrawItem.
				this.OwnerDraw = false;
				this.DrawColumnHeader += new DrawListViewColumnHeaderEventHandler(this_DrawColumnHeader);
				// Where the list draws its owner-drawn rows through DrawItem (and not through OnPaint), they are drawn the same way.
				this.DrawItem += new DrawListViewItemEventHandler(RedrawItem);
				this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint | System.Windows.Forms.ControlStyles.DoubleBuffer | ControlStyles.UserPaint, true);
			}

			void this_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
			{
				e.DrawDefault = true;
			}


			protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
			{
				//Enter detektieren und auf Klick Ereignis umleiten
				//Bei cursor up muss gezeichnet werden (bzw auf den gesamtem Pfad des einen)
				if (e.KeyValue == 13)
				{
					// The made-up click carries no position; OnMouseClick uses only the selected
					// row, so Enter toggles the selected header.
					MouseEventArgs mea = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);				
					OnMouseClick(mea);
				}

				if(e.KeyValue==38)
				{
					this.Invalidate(this.ClientRectangle);
				}
				base.OnKeyDown (e);
			}

			
			public int[] GetDisabledIndices()
			{
				return (int[])_disabledIndices.ToArray(typeof(int));
			}

			public bool GetIndexDisabledState(int index)
			{
				return _disabledIndices.Contains(index);
			}

			/// <summary>
			/// Adding an index that is already present does nothing, and removing an absent one
			/// does nothing either; the whole client area is repainted in both cases.
			/// </summary>
			public void SetIndexDisabledState(int index, bool isDisabled)
			{
				if (isDisabled)
				{
					if (!_disabledIndices.Contains(index))
						_disabledIndices.Add(index);
				}
				else
				{
					_disabledIndices.Remove(index);
				}
				this.Invalidate(this.ClientRectangle);
			}

			/// <summary>
			/// Draws only the rows that meet the clip rectangle, then lets the base paint, then
			/// adds vertical grid lines at the column boundaries.
			/// </summary>
			protected override void OnPaint(PaintEventArgs e)
			{
				#region new paint to allow disabling items
				int iCount = 0;
				if(this.TopItem != null)
				{
					e.Graphics.FillRectangle(System.Drawing.SystemBrushes.Window, e.ClipRectangle);
					// Row height is taken from TopItem, so all rows are treated as equally tall;
					// for example, height 17, clip Y 34 and TopItem index 0 give i = 2, which the
					// next lines lower to 0.
					int		i = (e.ClipRectangle.Y / this.TopItem.Bounds.Height) + this.TopItem.Index;
					i -= 2; //1 oben zum "reinragen" 1 unten wegen alter ungenauigkeit (index offset)
					if (i < 0) i = 0;
					// One more row than fits in the clip, and the loop runs to iCount inclusive;
					// for example, clip height 51 with 17-pixel rows gives iCount 4 and draws 5
					// rows from i.
					iCount = (e.ClipRectangle.Height / this.TopItem.Bounds.Height) + 1;
					for(int j = 0; j <= iCount; j++)
					{
						if(i + j < this.Items.Count)
						{
							ListViewItem item = this.Items[i + j];
							ListViewItemStates stateCurrent = new ListViewItemStates();
							if(item.Selected)
							{
								stateCurrent |= ListViewItemStates.Selected;
							}
							if(item.Checked)
							{
								stateCurrent |= ListViewItemStates.Checked;
							}
							DrawListViewItemEventArgs lviea = new DrawListViewItemEventArgs(e.Graphics, item, item.Bounds, item.Index, stateCurrent);
							this.RedrawItem(item, lviea);
						}
					}
				}
				
				base.OnPaint (e);
				if (GridLines)
					if (this.Columns.Count > 0)
				{
					// Lines start at the clip's X and step by column width, each drawn 2 pixels
					// left of its column's right edge.
					int offset = e.ClipRectangle.X;
					for (int i = 0; i < this.Columns.Count; i++)
					{
						int columnWidth = this.Columns[i].Width;
						Rectangle r = new Rectangle(offset, e.ClipRectangle.Y, columnWidth - 2, e.ClipRectangle.Height);
						Pen pen = new Pen(System.Drawing.SystemBrushes.Control);
						e.Graphics.DrawLine(pen, r.Right, r.Top, r.Right, r.Bottom);
						offset += columnWidth;
					}
				}
				#endregion

				return;
			}

			/// <summary>
			/// Draws one row: group background, text per column, check box for header rows,
			/// selection frame and focus rectangle; disabled rows use a darker text brush.
			/// </summary>
			private void RedrawItem(object sender, DrawListViewItemEventArgs e)
			{
				ListViewItem item = e.Item;
				
				#region odd Items have the special background color created from the back ground color of the odd item
				// bOdd flips at every header row up to and including this one, so a header and its
				// entries share a colour and the groups alternate; for example, rows H,E,E,H give
				// Window for rows 0 to 2 and Control for row 3.
				bool bOdd = false;
				for(int j =0;j<=item.Index;j++)
				{
					if(Items[j].SubItems.Count==1)
						bOdd = bOdd?false:true;
				}

				if (bOdd)
					e.Graphics.FillRectangle(System.Drawing.SystemBrushes.Window, new System.Drawing.Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height));
				else
					e.Graphics.FillRectangle(System.Drawing.SystemBrushes.Control, new System.Drawing.Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height));
				#endregion

				#region new draw for e.g. behaviour around disabled list items
				// The check box fills a 13x13 square at the row's top left, and the text area
				// starts to its right.
				Rectangle rcCheck = new Rectangle(e.Bounds.Left, e.Bounds.Top, 15, 15);
				rcCheck.Inflate(-1, -1);
				Rectangle rcText = new Rectangle(rcCheck.Right, e.Bounds.Top, e.Bounds.Width - rcCheck.Width- 1, e.Bounds.Height);


				// draw focus rectangle
				System.Drawing.Brush b = System.Drawing.SystemBrushes.ControlText;
				if( (e.State & ListViewItemStates.Selected) != 0)
				{
					e.Graphics.FillRectangle(System.Drawing.SystemBrushes.Control, rcText);
					System.Drawing.Pen p = new System.Drawing.Pen(System.Drawing.SystemBrushes.ControlDark);
					e.Graphics.DrawRectangle(p, rcText.X, rcText.Y, rcText.Width -1, rcText.Height - 1);
				}

				if(_disabledIndices.Contains(e.Item.Index))
				{
					b = new SolidBrush(System.Drawing.SystemColors.ControlDarkDark);
				}

				int xCoord = rcText.X;
				int yCoord = rcText.Y;
				for(int j = 0; j < item.SubItems.Count; j++)
				{
					System.Drawing.Font f;
					if (item.SubItems.Count == 1)
						f = new Font(this.Font.FontFamily, this.Font.Size, FontStyle.Bold);
					else
						f= this.Font;
					
					int columnWidth;
					try
					{
						ColumnHeader ch =	Columns[j];
						columnWidth = ch.Width;
						// Column 0 is narrowed by 16 pixels to allow for the check box area; a
						// subitem with no matching column falls back to 100 pixels.
						if(j==0)
							columnWidth-=16;
					}
					catch
					{
						columnWidth=100;
					}

					Rectangle r = new Rectangle(xCoord+1, yCoord, columnWidth-1, this.Font.Height);
					string s =item.SubItems[j].Text;
					e.Graphics.DrawString(s, f, b, r);

					xCoord += columnWidth;
				}

				ButtonState state = ButtonState.Flat;
				if(item.Checked)
					state |= ButtonState.Checked;

				if(e.Item.SubItems.Count==1)
					ControlPaint.DrawCheckBox(e.Graphics, rcCheck, state);
				
				// 0x10 is the Focused flag of ListViewItemStates.
				if( (0x10 & (int)e.State) != 0)
					ControlPaint.DrawFocusRectangle(e.Graphics, rcText);
				#endregion
				return;
			}
			
			public bool CheckOnClick
			{
				get
				{
					return _checkOnClick;
				}
				set
				{
					_checkOnClick = value;
				}
			}
			
			/// <summary>
			/// Refuses changes on disabled rows by restoring the current value; other rows go
			/// through the base, which raises ItemCheck to the page handlers.
			/// </summary>
			protected override void OnItemCheck(ItemCheckEventArgs ice)
			{
				if (_disabledIndices.Contains(ice.Index))
				{
					ice.NewValue = ice.CurrentValue;
				}
				else
				{
					base.OnItemCheck(ice);
				}
				this.Invalidate(this.ClientRectangle);
			}

			/// <summary>
			/// Toggles the selected header row when CheckOnClick is set or the row was already
			/// selected. The new value passes through OnItemCheck first, so a disabled row keeps
			/// its state; rows with several subitems are never toggled.
			/// </summary>
			protected override void OnMouseClick(MouseEventArgs e)
			{
				if (e.Button == System.Windows.Forms.MouseButtons.Left && this.SelectedIndices.Count > 0)
				{
					int index = this.SelectedIndices[0];
					if (_checkOnClick || _prevSelectedIndex == index)
					{
						if(Items[index].SubItems.Count<=1)
						{
							CheckState newValue;
							CheckState currentValue = Items[index].Checked ? CheckState.Checked : CheckState.Unchecked;
							newValue = currentValue == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked;
							ItemCheckEventArgs ice = new ItemCheckEventArgs(index, newValue, currentValue);
							OnItemCheck(ice);
							Items[index].Checked = ice.NewValue == CheckState.Checked ? true : false;
						}
					}
					_prevSelectedIndex = index;
				}
			}

		}

		#endregion Multi - Check - List - View - Control


		#region Multi - Check - List - Box Control
		/// <summary>
		/// ListBox variant that keeps checked and disabled rows as index lists and draws items that
		/// are strings, string arrays or nested ArrayLists, each possibly over several text lines.
		/// </summary>
		public class MultiCheckedListBox : ListBox
		{
			private bool _checkOnClick;
			private bool _threeDCheckBoxes;
			private ArrayList _CheckItems = new ArrayList();
			private int _prevSelectedIndex = -1;
			private System.Collections.ArrayList _Columns = new System.Collections.ArrayList();
			private System.Collections.ArrayList _disabledIndices = new System.Collections.ArrayList();

			public MultiCheckedListBox()
			{
			}

			public event ItemCheckEventHandler ItemCheck;

			public System.Collections.ArrayList Columns
			{
				get{return _Columns;}
			}

			/// <summary>
			/// Sets the horizontal scroll extent to the sum of the Columns widths; for example,
			/// widths 120, 80 and 60 give 260.
			/// </summary>
			public void CalcHorizontalExtent()
			{
				int i;
				int iMaxWidth=0;
				for(i=0;i<this._Columns.Count;i++)
				{
					ColumnHeader header = (ColumnHeader)_Columns[i];
					iMaxWidth += header.Width;
				}
				this.HorizontalExtent = iMaxWidth;
				this.Invalidate();
			}
			public int[] GetDisabledIndices()
			{
				return (int[])_disabledIndices.ToArray(typeof(int));
			}

			public bool GetIndexDisabledState(int index)
			{
				return _disabledIndices.Contains(index);
			}

			public void SetIndexDisabledState(int index, bool isDisabled)
			{
				if (isDisabled)
				{
					if (!_disabledIndices.Contains(index))
						_disabledIndices.Add(index);
				}
				else
				{
					_disabledIndices.Remove(index);
				}
				this.Invalidate(this.ClientRectangle);
			}

			/// <summary>
			/// Only One and None are accepted; any other mode throws ArgumentException.
			/// </summary>
			public override SelectionMode SelectionMode
			{
				set
				{
					if (value != SelectionMode.One && value != SelectionMode.None)
					{
						throw new ArgumentException();
					}
					base.SelectionMode = value;
				}
			}

			public bool CheckOnClick
			{
				get
				{
					return _checkOnClick;
				}
				set
				{
					_checkOnClick = value;
				}
			}

			public bool ThreeDCheckBoxes
			{
				get
				{
					return _threeDCheckBoxes;
				}
				set
				{
					if (_threeDCheckBoxes != value)
					{
						_threeDCheckBoxes = value;
						Invalidate();
					}
				}
			}

			public void SetItemChecked(int index, bool value)
			{
				SetItemCheckState(index, value ? CheckState.Checked : CheckState.Unchecked);
			}

			/// <summary>
			/// Disabled indexes are ignored silently. ItemCheck is raised before the update, but
			/// the stored state follows value, not anything a handler writes to NewValue.
			/// </summary>
			public void SetItemCheckState(int index, CheckState value)
			{
				if ((index < 0) || (index > Items.Count))
				{
					throw new ArgumentException();
				}

				if (_disabledIndices.Contains(index))
				{
					return;
				}
				
				CheckState currentValue = GetItemCheckState(index);
			
				ItemCheckEventArgs ice = new ItemCheckEventArgs(index, value, currentValue);
				if (ItemCheck != null)
					ItemCheck(this, ice);

				if (value == CheckState.Checked)
				{
					if (!_CheckItems.Contains(index))
						_CheckItems.Add(index);
				}
				else
				{
					_CheckItems.Remove(index);
				}

				Invalidate(this.ClientRectangle);
			}

			public bool GetItemChecked(int index)
			{
				return _CheckItems.Contains(index);
			}

			public CheckState GetItemCheckState(int index)
			{
				return _CheckItems.Contains(index) ? CheckState.Checked : CheckState.Unchecked;
			}


			/// <summary>
			/// A string draws one line, and a string array draws one line per element with the
			/// first in bold. An ArrayList draws its string elements as lines (the first in bold)
			/// and each nested ArrayList as one line of cells laid out over Columns, using 50
			/// pixels where a column is missing.
			/// </summary>
			protected override void OnDrawItem(DrawItemEventArgs e)
			{
				bool bBold = true;
				e.Graphics.FillRectangle(System.Drawing.SystemBrushes.Window, e.Bounds);


				#region draw item with text in first and properties in following columns
				Rectangle rcCheck = new Rectangle(e.Bounds.Left, e.Bounds.Top, 15, 15);
				rcCheck.Inflate(-1, -1);
				Rectangle rcText = new Rectangle(rcCheck.Right, e.Bounds.Top, e.Bounds.Width - rcCheck.Width- 1, e.Bounds.Height);

				// draw focus rectangle
				System.Drawing.Brush b = System.Drawing.SystemBrushes.HighlightText;
				if( (e.State & DrawItemState.Selected) != 0)
				{
					e.Graphics.FillRectangle(System.Drawing.SystemBrushes.Highlight, rcText);
				}
				else
				{
					b = System.Drawing.SystemBrushes.ControlText;
				}
				int yCoord = rcText.Y;
				if (Items[e.Index].GetType() == typeof(System.Collections.ArrayList))
				{
					System.Collections.ArrayList al = (System.Collections.ArrayList)Items[e.Index];
					for (int i=0;i<al.Count;i++)
					{
						if(al[i].GetType()==typeof(System.Collections.ArrayList))
						{
							System.Collections.ArrayList abc = (System.Collections.ArrayList)al[i];
							int xCoord = rcText.X;
							for(int j = 0; j < abc.Count; j++)
							{
								int columnWidth;
								try
								{
									ColumnHeader ch =	(ColumnHeader)_Columns[j];
									columnWidth = ch.Width;
								}
								catch
								{
									columnWidth=50;
								}

								Rectangle r = new Rectangle(xCoord, yCoord, columnWidth, this.Font.Height);
								string s =(string)abc[j];
								e.Graphics.DrawString(s, this.Font, b, r);
								xCoord += columnWidth;
							}
							yCoord += this.Font.Height;
						}

						if (al[i].GetType() == typeof(string))
						{
							System.Drawing.Font f;
							if(bBold)
							{
								f = new Font(this.Font.FontFamily, this.Font.Size, FontStyle.Bold);
								bBold = false;
							}
							else
							{
								f = this.Font;
							}
								
							string xyz = (string)al[i];
							e.Graphics.DrawString(xyz, f, b, rcText.X, yCoord);
							yCoord+=this.Font.Height;
						}
					}
					
				}

				if (Items[e.Index].GetType() == typeof(string))
				{
					string abc = (string)Items[e.Index];
					e.Graphics.DrawString(abc, this.Font, b, rcText.X, yCoord);
					yCoord+=this.Font.Height;
				}
				
				if (Items[e.Index].GetType() == typeof(String[]))
				{
					String[] abc = (String[])Items[e.Index];
					foreach (String s in abc)
					{
						System.Drawing.Font f;
						if(bBold)
						{
							f = new Font(this.Font.FontFamily, this.Font.Size, FontStyle.Bold);
							bBold = false;
						}
						else
						{
							f = this.Font;
						}
						e.Graphics.DrawString(s, f, b, rcText.X, yCoord);
						yCoord+=this.Font.Height;
					}
				}

				// draw check box
				{
					ButtonState state = ButtonState.Normal;
					if (!_threeDCheckBoxes)
						state |= ButtonState.Flat;

					if (_CheckItems.Contains(e.Index))
						state |= ButtonState.Checked;

					ControlPaint.DrawCheckBox(e.Graphics, rcCheck, state);
				
					// 0x10 is the Focus flag of DrawItemState.
					if( (0x10 & (int)e.State) != 0)
						ControlPaint.DrawFocusRectangle(e.Graphics, rcText);
	
				}
				#endregion

				#region mark areas with a shaded brush that must not be used
				{
					// Disabled rows are drawn normally first, then covered with the back colour at
					// alpha 160, which fades them.
					if(this._disabledIndices.Contains(e.Index))
					{
						System.Drawing.SolidBrush bg = new SolidBrush(Color.FromArgb(160, this.BackColor));
						try
						{
							e.Graphics.FillRectangle(bg, e.Bounds);
						}
						finally
						{
							if (bg != null) ((System.IDisposable)(bg)).Dispose();
						}
					}
				}
				#endregion
			}

			/// <summary>
			/// Heights are one font line per element, matching OnDrawItem; the ListBox asks for
			/// them only in variable-height owner-draw mode.
			/// </summary>
			protected override void OnMeasureItem(MeasureItemEventArgs e)
			{
				
				base.OnMeasureItem (e);
				if (Items[e.Index].GetType() == typeof(System.Collections.ArrayList))
				{
					System.Collections.ArrayList abc = (System.Collections.ArrayList)Items[e.Index];
					e.ItemHeight = this.Font.Height *abc.Count;
				}
				if (Items[e.Index].GetType() == typeof(string))
				{
					e.ItemHeight = this.Font.Height;
				}
				if (Items[e.Index].GetType() == typeof(String[]))
				{
					String[] abc = (String[])Items[e.Index];
					e.ItemHeight = this.Font.Height *abc.Length;
				}
			}

			/// <summary>
			/// Toggles the selected row when CheckOnClick is set or on a second click of the same
			/// row. It calls the OnItemCheck hook and then SetItemChecked, which skips disabled
			/// rows and raises ItemCheck.
			/// </summary>
			protected override void OnClick(EventArgs e)
			{
				if (this.SelectedIndices.Count > 0)
				{
					int index = this.SelectedIndices[0];
					if (_checkOnClick || _prevSelectedIndex == index)
					{
						CheckState newValue;
						CheckState currentValue = GetItemCheckState(index);
						newValue = currentValue == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked;
						ItemCheckEventArgs ice = new ItemCheckEventArgs(index, currentValue, newValue);
						OnItemCheck(ice);
						SetItemChecked(index, !_CheckItems.Contains(index));
					}
					_prevSelectedIndex = index;
				}
			}

			/// <summary>
			/// Empty hook for derived classes; the public ItemCheck event is raised by
			/// SetItemCheckState instead.
			/// </summary>
			protected virtual void OnItemCheck(ItemCheckEventArgs ice)
			{
			}
		}
		#endregion


	}
}
