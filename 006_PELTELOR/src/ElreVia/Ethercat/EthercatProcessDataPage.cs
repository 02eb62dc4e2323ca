/*
 * Edits the EtherCAT process data of one connector inside a device editor. It shows the
 * connector's sync managers, the PDOs that can be assigned to the selected sync, the full PDO list
 * and the entries of the selected PDO, and writes changes back to the connector through
 * LoadSavePDOData. Reload fills the shared state (_syncs, _PDOItems and the output and input sync
 * position lists) and runs from Paint whenever _bReload is set. That flag is set at the start and
 * on each ParameterChanged event from the frame. User actions change _PDOItems in memory, save the
 * affected PDO to the connector fetched for writing, clear _bReload and redraw the views, calling
 * ShowPDOList before ShowPDOContent because the latter reads the row the former selected. The
 * flags _bReloadActive and _bRedraw stop event handlers from acting on changes the page makes
 * itself while it fills its controls.
 */
using System;
using System.Collections;

using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using _3S.CoDeSys;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.LanguageModel;

namespace PELTELOR.ElreVia.Ethercat
{
/// <summary>
/// Editor page control that hosts the process data views. Its state is valid only after Reload has
/// run, which needs ConnectorEditorFrame and ConnectorId to be set.
/// </summary>
public class EthercatProcessDataPage : UserControl, IEditorPage, IEditorPageAppearance
{
    #region Constructor/Dispose
    //**************************************

    public EthercatProcessDataPage()
    {
        // Only the controls are built here; data is loaded later, when the first Paint calls
        // Reload.
        InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        // The designer code leaves components null, so in practice only the base disposal runs.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #endregion

    #region Component Designer generated code

    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.ColumnHeader PDOListheader1;
    private System.Windows.Forms.ColumnHeader PDOListheader2;
    private System.Windows.Forms.ColumnHeader PDOListheader3;
    private System.Windows.Forms.ColumnHeader PDIcontentHeader1;
    private System.Windows.Forms.ColumnHeader PDIcontentHeader2;
    private System.Windows.Forms.ColumnHeader PDIcontentHeader3;
    private System.Windows.Forms.ColumnHeader PDIcontentHeader4;
    private System.Windows.Forms.ColumnHeader PDIcontentHeader5;
    private System.Windows.Forms.ColumnHeader SyncHeader1;
    private System.Windows.Forms.ColumnHeader SyncHeader2;
    private System.Windows.Forms.ColumnHeader SyncHeader3;
    private System.Windows.Forms.ColumnHeader PDOcontentHeader1;
    private System.Windows.Forms.ColumnHeader PDOcontentHeader2;
    private System.Windows.Forms.ColumnHeader PDOcontentHeader3;
    private System.Windows.Forms.ColumnHeader PDOcontentHeader4;
    private System.Windows.Forms.ColumnHeader PDOcontentHeader5;
    private System.Windows.Forms.ColumnHeader PDOListheader4;
    private System.Windows.Forms.ColumnHeader PDOListheader5;
    private System.Windows.Forms.ContextMenu contextMenu1;
    private System.Windows.Forms.MenuItem menuItem3;
    private System.Windows.Forms.MenuItem menuItemInsert;
    private System.Windows.Forms.MenuItem menuItemDelete;
    private System.Windows.Forms.MenuItem menuItemEdit;
    private System.Windows.Forms.ContextMenu contextMenu2;
    private System.Windows.Forms.MenuItem menuItem4;
    private System.Windows.Forms.MenuItem menuItemInsertPDO;
    private System.Windows.Forms.MenuItem menuItemDeletePDO;
    private System.Windows.Forms.MenuItem menuItemEditPDO;
    /// <summary>
    /// Lists the PDOs that can be assigned to the selected sync manager. Its row positions follow
    /// the order in which ShowPDOAssignment and ActualizePDOAssignment walk _PDOItems, not the PDO
    /// index.
    /// </summary>
    private EnabledCheckedListBox _clbPDO;
    /// <summary>
    /// Sorts its rows by the text of the first column, so a row's position differs from the PDO's
    /// position in _PDOItems; the sixth sub-item carries that position.
    /// </summary>
    private System.Windows.Forms.ListView _lvPDOList;
    private System.Windows.Forms.ListView _lvPDOContent;
    private System.Windows.Forms.ListView _lvSync;
    private System.Windows.Forms.SplitContainer splitContainer1;
    private System.Windows.Forms.SplitContainer splitContainer2;
    private System.Windows.Forms.SplitContainer splitContainer3;
    private System.Windows.Forms.GroupBox Download;
    private System.Windows.Forms.CheckBox _ckbPDOAssign;
    private System.Windows.Forms.CheckBox _ckbPDOConfig;
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Designer layout: splitContainer1 holds the sync and PDO lists in its first panel and the
    /// assignment checklist and PDO content in its second. The Download group holds the two
    /// checkboxes that mirror the connector's PDO assign and PDO config parameters. Each list view
    /// gets its context menu and event handlers here.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EthercatProcessDataPage));
        this.splitContainer1 = new System.Windows.Forms.SplitContainer();
        this.splitContainer2 = new System.Windows.Forms.SplitContainer();
        this.label4 = new System.Windows.Forms.Label();
        this._lvSync = new System.Windows.Forms.ListView();
        this.SyncHeader1 = new System.Windows.Forms.ColumnHeader();
        this.SyncHeader2 = new System.Windows.Forms.ColumnHeader();
        this.SyncHeader3 = new System.Windows.Forms.ColumnHeader();
        this.label2 = new System.Windows.Forms.Label();
        this._lvPDOList = new System.Windows.Forms.ListView();
        this.PDOListheader1 = new System.Windows.Forms.ColumnHeader();
        this.PDOListheader2 = new System.Windows.Forms.ColumnHeader();
        this.PDOListheader3 = new System.Windows.Forms.ColumnHeader();
        this.PDOListheader4 = new System.Windows.Forms.ColumnHeader();
        this.PDOListheader5 = new System.Windows.Forms.ColumnHeader();
        this.contextMenu1 = new System.Windows.Forms.ContextMenu();
        this.menuItemInsert = new System.Windows.Forms.MenuItem();
        this.menuItemDelete = new System.Windows.Forms.MenuItem();
        this.menuItem3 = new System.Windows.Forms.MenuItem();
        this.menuItemEdit = new System.Windows.Forms.MenuItem();
        this.splitContainer3 = new System.Windows.Forms.SplitContainer();
        this.label1 = new System.Windows.Forms.Label();
        this._clbPDO = new EnabledCheckedListBox();
        this.label3 = new System.Windows.Forms.Label();
        this._lvPDOContent = new System.Windows.Forms.ListView();
        this.PDOcontentHeader1 = new System.Windows.Forms.ColumnHeader();
        this.PDOcontentHeader2 = new System.Windows.Forms.ColumnHeader();
        this.PDOcontentHeader3 = new System.Windows.Forms.ColumnHeader();
        this.PDOcontentHeader4 = new System.Windows.Forms.ColumnHeader();
        this.PDOcontentHeader5 = new System.Windows.Forms.ColumnHeader();
        this.contextMenu2 = new System.Windows.Forms.ContextMenu();
        this.menuItemInsertPDO = new System.Windows.Forms.MenuItem();
        this.menuItemDeletePDO = new System.Windows.Forms.MenuItem();
        this.menuItem4 = new System.Windows.Forms.MenuItem();
        this.menuItemEditPDO = new System.Windows.Forms.MenuItem();
        this.PDIcontentHeader1 = new System.Windows.Forms.ColumnHeader();
        this.PDIcontentHeader2 = new System.Windows.Forms.ColumnHeader();
        this.PDIcontentHeader3 = new System.Windows.Forms.ColumnHeader();
        this.PDIcontentHeader4 = new System.Windows.Forms.ColumnHeader();
        this.PDIcontentHeader5 = new System.Windows.Forms.ColumnHeader();
        this.Download = new System.Windows.Forms.GroupBox();
        this._ckbPDOConfig = new System.Windows.Forms.CheckBox();
        this._ckbPDOAssign = new System.Windows.Forms.CheckBox();
        this.splitContainer1.Panel1.SuspendLayout();
        this.splitContainer1.Panel2.SuspendLayout();
        this.splitContainer1.SuspendLayout();
        this.splitContainer2.Panel1.SuspendLayout();
        this.splitContainer2.Panel2.SuspendLayout();
        this.splitContainer2.SuspendLayout();
        this.splitContainer3.Panel1.SuspendLayout();
        this.splitContainer3.Panel2.SuspendLayout();
        this.splitContainer3.SuspendLayout();
        this.Download.SuspendLayout();
        this.SuspendLayout();
        // 
        // splitContainer1
        // 
        resources.ApplyResources(this.splitContainer1, "splitContainer1");
        this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        this.splitContainer1.Name = "splitContainer1";
        this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
        this.splitContainer1.Panel2.Controls.Add(this.splitContainer3);
        // 
        // splitContainer2
        // 
        this.splitContainer2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        resources.ApplyResources(this.splitContainer2, "splitContainer2");
        this.splitContainer2.Name = "splitContainer2";
        this.splitContainer2.Panel1.Controls.Add(this.label4);
        this.splitContainer2.Panel1.Controls.Add(this._lvSync);
        this.splitContainer2.Panel2.Controls.Add(this.label2);
        this.splitContainer2.Panel2.Controls.Add(this._lvPDOList);
        // 
        // label4
        // 
        resources.ApplyResources(this.label4, "label4");
        this.label4.Name = "label4";
        // 
        // _lvSync
        // 
        resources.ApplyResources(this._lvSync, "_lvSync");
        this._lvSync.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.SyncHeader1,
            this.SyncHeader2,
            this.SyncHeader3});
        this._lvSync.FullRowSelect = true;
        this._lvSync.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
        this._lvSync.HideSelection = false;
        this._lvSync.Name = "_lvSync";
        this._lvSync.UseCompatibleStateImageBehavior = false;
        this._lvSync.View = System.Windows.Forms.View.Details;
        this._lvSync.SelectedIndexChanged += new System.EventHandler(this._lvSync_SelectedIndexChanged);
        // 
        // SyncHeader1
        // 
        resources.ApplyResources(this.SyncHeader1, "SyncHeader1");
        // 
        // SyncHeader2
        // 
        resources.ApplyResources(this.SyncHeader2, "SyncHeader2");
        // 
        // SyncHeader3
        // 
        resources.ApplyResources(this.SyncHeader3, "SyncHeader3");
        // 
        // label2
        // 
        resources.ApplyResources(this.label2, "label2");
        this.label2.Name = "label2";
        // 
        // _lvPDOList
        // 
        resources.ApplyResources(this._lvPDOList, "_lvPDOList");
        this._lvPDOList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.PDOListheader1,
            this.PDOListheader2,
            this.PDOListheader3,
            this.PDOListheader4,
            this.PDOListheader5});
        this._lvPDOList.ContextMenu = this.contextMenu1;
        this._lvPDOList.FullRowSelect = true;
        this._lvPDOList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
        this._lvPDOList.HideSelection = false;
        this._lvPDOList.Name = "_lvPDOList";
        this._lvPDOList.Sorting = System.Windows.Forms.SortOrder.Ascending;
        this._lvPDOList.UseCompatibleStateImageBehavior = false;
        this._lvPDOList.View = System.Windows.Forms.View.Details;
        this._lvPDOList.DoubleClick += new System.EventHandler(this._lvPDOList_DoubleClick);
        this._lvPDOList.SelectedIndexChanged += new System.EventHandler(this._lvPDOList_SelectedIndexChanged);
        // 
        // PDOListheader1
        // 
        resources.ApplyResources(this.PDOListheader1, "PDOListheader1");
        // 
        // PDOListheader2
        // 
        resources.ApplyResources(this.PDOListheader2, "PDOListheader2");
        // 
        // PDOListheader3
        // 
        resources.ApplyResources(this.PDOListheader3, "PDOListheader3");
        // 
        // PDOListheader4
        // 
        resources.ApplyResources(this.PDOListheader4, "PDOListheader4");
        // 
        // PDOListheader5
        // 
        resources.ApplyResources(this.PDOListheader5, "PDOListheader5");
        // 
        // contextMenu1
        // 
        this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemInsert,
            this.menuItemDelete,
            this.menuItem3,
            this.menuItemEdit});
        // 
        // menuItemInsert
        // 
        this.menuItemInsert.Index = 0;
        resources.ApplyResources(this.menuItemInsert, "menuItemInsert");
        this.menuItemInsert.Click += new System.EventHandler(this.menuItemInsert_Click);
        // 
        // menuItemDelete
        // 
        this.menuItemDelete.Index = 1;
        resources.ApplyResources(this.menuItemDelete, "menuItemDelete");
        this.menuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
        // 
        // menuItem3
        // 
        this.menuItem3.Index = 2;
        resources.ApplyResources(this.menuItem3, "menuItem3");
        // 
        // menuItemEdit
        // 
        this.menuItemEdit.Index = 3;
        resources.ApplyResources(this.menuItemEdit, "menuItemEdit");
        this.menuItemEdit.Click += new System.EventHandler(this.menuItemEdit_Click);
        // 
        // splitContainer3
        // 
        this.splitContainer3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        resources.ApplyResources(this.splitContainer3, "splitContainer3");
        this.splitContainer3.Name = "splitContainer3";
        this.splitContainer3.Panel1.Controls.Add(this.label1);
        this.splitContainer3.Panel1.Controls.Add(this._clbPDO);
        this.splitContainer3.Panel2.Controls.Add(this.label3);
        this.splitContainer3.Panel2.Controls.Add(this._lvPDOContent);
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        // 
        // _clbPDO
        // 
        resources.ApplyResources(this._clbPDO, "_clbPDO");
        this._clbPDO.CheckOnClick = true;
        this._clbPDO.Name = "_clbPDO";
        this._clbPDO.SelectedIndexChanged += new System.EventHandler(this._clbPDO_SelectedIndexChanged);
        this._clbPDO.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this._clbPDO_ItemCheck);
        // 
        // label3
        // 
        resources.ApplyResources(this.label3, "label3");
        this.label3.Name = "label3";
        // 
        // _lvPDOContent
        // 
        resources.ApplyResources(this._lvPDOContent, "_lvPDOContent");
        this._lvPDOContent.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.PDOcontentHeader1,
            this.PDOcontentHeader2,
            this.PDOcontentHeader3,
            this.PDOcontentHeader4,
            this.PDOcontentHeader5});
        this._lvPDOContent.ContextMenu = this.contextMenu2;
        this._lvPDOContent.FullRowSelect = true;
        this._lvPDOContent.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
        this._lvPDOContent.Name = "_lvPDOContent";
        this._lvPDOContent.UseCompatibleStateImageBehavior = false;
        this._lvPDOContent.View = System.Windows.Forms.View.Details;
        this._lvPDOContent.DoubleClick += new System.EventHandler(this._lvPDOContent_DoubleClick);
        this._lvPDOContent.SelectedIndexChanged += new System.EventHandler(this._lvPDOContent_SelectedIndexChanged);
        // 
        // PDOcontentHeader1
        // 
        resources.ApplyResources(this.PDOcontentHeader1, "PDOcontentHeader1");
        // 
        // PDOcontentHeader2
        // 
        resources.ApplyResources(this.PDOcontentHeader2, "PDOcontentHeader2");
        // 
        // PDOcontentHeader3
        // 
        resources.ApplyResources(this.PDOcontentHeader3, "PDOcontentHeader3");
        // 
        // PDOcontentHeader4
        // 
        resources.ApplyResources(this.PDOcontentHeader4, "PDOcontentHeader4");
        // 
        // PDOcontentHeader5
        // 
        resources.ApplyResources(this.PDOcontentHeader5, "PDOcontentHeader5");
        // 
        // contextMenu2
        // 
        this.contextMenu2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemInsertPDO,
            this.menuItemDeletePDO,
            this.menuItem4,
            this.menuItemEditPDO});
        // 
        // menuItemInsertPDO
        // 
        this.menuItemInsertPDO.Index = 0;
        resources.ApplyResources(this.menuItemInsertPDO, "menuItemInsertPDO");
        this.menuItemInsertPDO.Click += new System.EventHandler(this.menuItemInsertPDO_Click);
        // 
        // menuItemDeletePDO
        // 
        this.menuItemDeletePDO.Index = 1;
        resources.ApplyResources(this.menuItemDeletePDO, "menuItemDeletePDO");
        this.menuItemDeletePDO.Click += new System.EventHandler(this.menuItemDeletePDO_Click);
        // 
        // menuItem4
        // 
        this.menuItem4.Index = 2;
        resources.ApplyResources(this.menuItem4, "menuItem4");
        // 
        // menuItemEditPDO
        // 
        this.menuItemEditPDO.Index = 3;
        resources.ApplyResources(this.menuItemEditPDO, "menuItemEditPDO");
        this.menuItemEditPDO.Click += new System.EventHandler(this.menuItemEditPDO_Click);
        // 
        // PDIcontentHeader1
        // 
        resources.ApplyResources(this.PDIcontentHeader1, "PDIcontentHeader1");
        // 
        // PDIcontentHeader2
        // 
        resources.ApplyResources(this.PDIcontentHeader2, "PDIcontentHeader2");
        // 
        // PDIcontentHeader3
        // 
        resources.ApplyResources(this.PDIcontentHeader3, "PDIcontentHeader3");
        // 
        // PDIcontentHeader4
        // 
        resources.ApplyResources(this.PDIcontentHeader4, "PDIcontentHeader4");
        // 
        // PDIcontentHeader5
        // 
        resources.ApplyResources(this.PDIcontentHeader5, "PDIcontentHeader5");
        // 
        // Download
        // 
        resources.ApplyResources(this.Download, "Download");
        this.Download.Controls.Add(this._ckbPDOConfig);
        this.Download.Controls.Add(this._ckbPDOAssign);
        this.Download.Name = "Download";
        this.Download.TabStop = false;
        // 
        // _ckbPDOConfig
        // 
        resources.ApplyResources(this._ckbPDOConfig, "_ckbPDOConfig");
        this._ckbPDOConfig.Name = "_ckbPDOConfig";
        this._ckbPDOConfig.UseVisualStyleBackColor = true;
        this._ckbPDOConfig.CheckedChanged += new System.EventHandler(this._ckbPDOConfig_CheckedChanged);
        // 
        // _ckbPDOAssign
        // 
        resources.ApplyResources(this._ckbPDOAssign, "_ckbPDOAssign");
        this._ckbPDOAssign.Name = "_ckbPDOAssign";
        this._ckbPDOAssign.UseVisualStyleBackColor = true;
        this._ckbPDOAssign.CheckedChanged += new System.EventHandler(this._ckbPDOAssign_CheckedChanged);
        // 
        // EthercatProcessDataPage
        // 
        this.Controls.Add(this.Download);
        this.Controls.Add(this.splitContainer1);
        this.Name = "EthercatProcessDataPage";
        resources.ApplyResources(this, "$this");
        this.Paint += new System.Windows.Forms.PaintEventHandler(this.EthercatProcessDataPage_Paint);
        this.splitContainer1.Panel1.ResumeLayout(false);
        this.splitContainer1.Panel2.ResumeLayout(false);
        this.splitContainer1.ResumeLayout(false);
        this.splitContainer2.Panel1.ResumeLayout(false);
        this.splitContainer2.Panel2.ResumeLayout(false);
        this.splitContainer2.ResumeLayout(false);
        this.splitContainer3.Panel1.ResumeLayout(false);
        this.splitContainer3.Panel2.ResumeLayout(false);
        this.splitContainer3.ResumeLayout(false);
        this.Download.ResumeLayout(false);
        this.Download.PerformLayout();
        this.ResumeLayout(false);
    }

    #endregion


    #region IEditorPage Interface Members
    //**************************************
    public Control Control { get { return this; } }

    public System.Drawing.Icon Icon
    {
        // The page supplies no icon.
        get { return null; }
    }

    public string PageName
    {
        // The display name comes from the localized resource strings.
        get { return Strings.EtherCATExpertProcessDataPageName; }
    }

    /// <summary>
    /// Frame that supplies the connector and raises ParameterChanged; the page subscribes when a
    /// frame is assigned.
    /// </summary>
    private IConnectorEditorFrame _ParentFrame;
    public IConnectorEditorFrame ConnectorEditorFrame
    {
        get { return _ParentFrame; }
        set
        {
            // Clearing the frame only unsubscribes and keeps the old reference in _ParentFrame. A
            // new delegate instance can be used for removal because delegates with the same target
            // and method compare equal.
            if (value == null && _ParentFrame != null)
            {
                _ParentFrame.ParameterChanged -= new ParameterChangedEventHandler(_ehParameterChanged);
            }
            else
            {
                _ParentFrame = value;
                // Every ParameterChanged from this frame marks the page for a reload on the next
                // paint.
                _ParentFrame.ParameterChanged += new ParameterChangedEventHandler(_ehParameterChanged);
            }
        }
    }

    /// <summary>
    /// Selects which connector of the associated device this page edits; it is passed to every
    /// GetConnector call.
    /// </summary>
    private int _ConnectorId;
    public int ConnectorId
    {
        get { return _ConnectorId; }
        set { _ConnectorId = value; }
    }

    #endregion
    #region IEditorPageAppearance Members




    #endregion
    #region Local Properties


    /// <summary>
    /// Owning editor. Its XmlHelper tells whether the device uses Sercos and feeds the entry
    /// selection dialogs, so it must be set before those dialogs open.
    /// </summary>
    private EthercatSlaveConnectorEditor _editor;
    internal EthercatSlaveConnectorEditor Editor
    {
        get { return _editor; }
        set { _editor = value; }
    }


    #endregion
    #region Local Fields

    /// <summary>
    /// Sync managers of the connector in device order. A sync's position here equals its row in
    /// _lvSync, and that position is the value stored in a PDO's iSu and iSm.
    /// </summary>
    private ETCStructSyncChannel[] _syncs;
    /// <summary>
    /// All PDOs of the connector as PDOITEM objects, filled by LoadDataFromConfig; positions in
    /// this list are the values kept in the sixth sub-item of _lvPDOList rows.
    /// </summary>
    private ArrayList _PDOItems;
    /// <summary>
    /// Positions of output sync managers (byType 1); RX PDOs belong to these.
    /// </summary>
    private ArrayList _iOutputSync = new ArrayList();
    /// <summary>
    /// Positions of input sync managers (byType 0); TX PDOs belong to these. A PDO counts as
    /// assigned when its iSm appears in either list, so iSm -1 means unassigned.
    /// </summary>
    private ArrayList _iInputSync = new ArrayList();
    /// <summary>
    /// Row of the selected sync manager in _lvSync, or -1 when none has been selected.
    /// </summary>
    private int _iSelectedSync = -1;
    /// <summary>
    /// Row of the selected PDO in the sorted _lvPDOList, not its position in _PDOItems.
    /// </summary>
    private int _iSelectedPDO = -1;
    /// <summary>
    /// Set while ShowPDOAssignment rebuilds _clbPDO, so the ItemCheck handler ignores check states
    /// set by the code.
    /// </summary>
    bool _bRedraw = false;
    /// <summary>
    /// Connector persistence helper. It is created in Reload only when a connector is found, so the
    /// edit handlers depend on an earlier Reload that found one.
    /// </summary>
    private LoadSavePDOData _loadsave;
    /// <summary>
    /// Starts true so the first Paint loads data. ParameterChanged sets it again, and handlers
    /// clear it after the page writes to the connector.
    /// </summary>
    private bool _bReload = true;
    /// <summary>
    /// True during Reload. Checkbox and list handlers return early, so filling the controls does
    /// not write back to the connector.
    /// </summary>
    private bool _bReloadActive = false;
    #endregion

    #region Reload
    //**************************************
    public void Reload()
    {
        ConnectorEditorFrame.GetAssociatedDeviceObject(false);
        _bReloadActive = true;
        _PDOItems = new ArrayList();
        // Points at the first PDO row; ShowPDOList clamps the value if the list is shorter.
        _iSelectedPDO = 0;
        _syncs = SyncManager.GetSyncManagersFromDevice(ConnectorEditorFrame.GetConnector(ConnectorId, false));
        _lvSync.Items.Clear();
        _iOutputSync.Clear();
        _iInputSync.Clear();
        if (_editor != null)
            _bIsSercos = _editor.XmlHelper.HasSercos();
        // PDO assignment download cannot be toggled for Sercos devices.
        _ckbPDOAssign.Enabled = !_bIsSercos;
        // Rows of _lvSync are appended in the same order as _syncs, so _lvSync.Items.Count before
        // AddSynctoList is the sync's position. With several output syncs, the last one ends up
        // selected.
        foreach (ETCStructSyncChannel sync in _syncs)
        {
            if (sync.byType == 1)
            {
                _iOutputSync.Add(_lvSync.Items.Count);
                _iSelectedSync = _lvSync.Items.Count;
            }
            if (sync.byType == 0)
            {
                _iInputSync.Add(_lvSync.Items.Count);
            }
            AddSynctoList(sync);
        }
        // When no output sync set the selection and it is still -1, the first input sync is used.
        // For example, syncs of types 3, 2 and 0 give _iInputSync [2] and select row 2.
        if (_iSelectedSync == -1 && _iInputSync.Count > 0)
            _iSelectedSync = (int)_iInputSync[0];
        if (_iSelectedSync >= 0)
            _lvSync.Items[_iSelectedSync].Selected = true;
        IConnector connector = ConnectorEditorFrame.GetConnector(ConnectorId, false);
        if (connector != null)
        {
            // Loading needs the connector; without one, _PDOItems stays empty and _loadsave is not
            // created.
            _loadsave = new LoadSavePDOData();
            _loadsave.LoadDataFromConfig(_PDOItems, connector);
            // Any exception while the flags are read is swallowed and leaves the checkboxes as
            // they were.
            try
            {
                // Host parameters hold the flags as text. Boolean.TryParse ignores case, so the
                // upper-case TRUE and FALSE written by the checkbox handlers read back; unparsable
                // text yields false.
                if (connector.HostParameterSet.Contains(ETCConstants.ETC_PDOASSIGN))
                {
                    String value = connector.HostParameterSet.GetParameter(ETCConstants.ETC_PDOASSIGN).Value;
                    Boolean checkvalue;
                    Boolean.TryParse(value, out checkvalue);
                    // Setting Checked raises CheckedChanged, which does nothing here because
                    // _bReloadActive is set.
                    _ckbPDOAssign.Checked = checkvalue;
                }
                if (connector.HostParameterSet.Contains(ETCConstants.ETC_PDOCONFIG))
                {
                    String value = connector.HostParameterSet.GetParameter(ETCConstants.ETC_PDOCONFIG).Value;
                    Boolean checkvalue;
                    Boolean.TryParse(value, out checkvalue);
                    _ckbPDOConfig.Checked = checkvalue;
                }
            }
            catch
            { }
        }
        // With exactly one output sync, every RX PDO is bound to it through iSu, and TX PDOs are
        // likewise bound to a single input sync. With several syncs of a direction, iSu is left as
        // it is.
        if (_iOutputSync.Count == 1)
            foreach (PDOITEM pdo in _PDOItems)
                if (pdo.Type == PDOTYPE.RX)
                    pdo.iSu = (int)_iOutputSync[0];
        if (_iInputSync.Count == 1)
            foreach (PDOITEM pdo in _PDOItems)
                if (pdo.Type == PDOTYPE.TX)
                    pdo.iSu = (int)_iInputSync[0];
        // Views are built in this order because ShowPDOContent reads the _lvPDOList row that
        // ShowPDOList selected, and UpdateSize rewrites sync rows that must already exist.
        ShowPDOAssignment();
        ShowPDOList();
        ShowPDOContent();
        UpdateSize();
        _bReloadActive = false;
    }
    #endregion

    #region
    //**************************************
    private void UpdateSize()
    {
        // Recomputes each sync manager's length in bytes from the bit sizes of the PDOs assigned
        // to it (iSm == k) and rewrites its row. Lengths round up: 20 bits give (20 + 7) / 8 = 3
        // bytes, and a sync with no assigned PDO shows 0.
        for (int k = 0; k < _syncs.Length; k++)
        {
            ETCStructSyncChannel sync = _syncs[k];
            UInt32 dwLength = 0;
            for (int i = 0; i < _PDOItems.Count; i++)
            {
                PDOITEM pdo = (PDOITEM)_PDOItems[i];
                if (pdo.iSm == k)
                    dwLength += PDOSize(i);
            }
            sync.uiLength = (dwLength + 7) / 8;
            ChangeSynctoList(sync, k);
        }
    }
    /// <summary>
    /// Maps the sync type code to the resource strings Input_Name (0), Output_Name (1), MbxIn_Name
    /// (2), MbxOut_Name (3) and Unknown_Name (4); any other code gives an empty string.
    /// </summary>
    private String SyncListName(ETCStructSyncChannel sync)
    {
        String sN = "";
        switch (sync.byType)
        {
            case 4:
                sN = Strings.Unknown_Name;
                break;
            case 3:
                sN = Strings.MbxOut_Name;
                break;
            case 2:
                sN = Strings.MbxIn_Name;
                break;
            case 1:
                sN = Strings.Output_Name;
                break;
            case 0:
                sN = Strings.Input_Name;
                break;
        }
        return sN;
    }
    /// <summary>
    /// Appends a row with its own position as the number, the length in bytes and the type name.
    /// </summary>
    private void AddSynctoList(ETCStructSyncChannel sync)
    {
        String[] rgsBuffer = new String[3];

        // Fill ListView
        rgsBuffer[0] = _lvSync.Items.Count.ToString();
        rgsBuffer[1] = sync.uiLength.ToString();
        rgsBuffer[2] = SyncListName(sync);
        _lvSync.Items.Add(new ListViewItem(rgsBuffer));
    }
    /// <summary>
    /// Replaces the row at iIndex instead of editing its sub-items. The removal drops the
    /// selection, so the selected sync row is selected again afterwards.
    /// </summary>
    private void ChangeSynctoList(ETCStructSyncChannel sync, int iIndex)
    {
        String[] rgsBuffer = new String[3];

        // Fill ListView
        rgsBuffer[0] = iIndex.ToString();
        rgsBuffer[1] = sync.uiLength.ToString();
        rgsBuffer[2] = SyncListName(sync);
        _lvSync.Items.RemoveAt(iIndex);
        _lvSync.Items.Insert(iIndex, new ListViewItem(rgsBuffer));
        if (_iSelectedSync >= 0)
            _lvSync.Items[_iSelectedSync].Selected = true;
    }
    /// <summary>
    /// Refreshes the assignment list only when the selection moved to another row; with several
    /// rows selected, the last in index order wins. Deselecting everything leaves _iSelectedSync
    /// unchanged.
    /// </summary>
    private void _lvSync_SelectedIndexChanged(object sender, EventArgs e)
    {
        Boolean bChanged = false;
        foreach (ListViewItem l in _lvSync.SelectedItems)
        {
            if (_iSelectedSync != l.Index)
            {
                bChanged = true;
                _iSelectedSync = l.Index;
            }
        }
        if (bChanged)
            ShowPDOAssignment();
    }
    /// <summary>
    /// Rebuilds _clbPDO for the selected sync. Its rows are the PDOs whose direction fits the sync
    /// type (RX for output, TX for input) and whose iSu is that sync, each checked when the PDO is
    /// assigned. The header shows the SM number for Sercos and otherwise the text 16#1C1 followed
    /// by the sync number, for example 16#1C12 for sync 2.
    /// </summary>
    private void ShowPDOAssignment()
    {
        int index = 0;
        _bRedraw = true;
        if (_iSelectedSync >= 0)
            if (_bIsSercos)
                label1.Text = "PDO Assignment (SM " + _iSelectedSync.ToString() + "):";
            else
                label1.Text = "PDO Assignment (16#1C1" + _iSelectedSync.ToString() + "):";
        // Items.Clear leaves the disabled positions of EnabledCheckedListBox in place, so each
        // added row is enabled again below before ActualizePDOAssignment disables the ones it
        // must.
        _clbPDO.Items.Clear();
        foreach (PDOITEM pdo in _PDOItems)
        {
            if (_iSelectedSync >= 0)
            {
                if ((_syncs[_iSelectedSync].byType == 1 && pdo.Type == PDOTYPE.RX) ||
                    (_syncs[_iSelectedSync].byType == 0 && pdo.Type == PDOTYPE.TX))
                {

                    if (_iSelectedSync == pdo.iSu)
                    {
                        String sText;
                        if (_bIsSercos)
                        {
                            // Sercos PDOs are shown as an IDN built from the low 16 bits of
                            // uiIndex; other PDOs as an IEC integer literal.
                            IDN idn = new IDN();
                            idn.Bin = (UInt16)pdo.uiIndex;
                            sText = idn.ToString();
                        }
                        else
                        {
                            IConverterToIEC conv = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, _3S.CoDeSys.Core.LanguageModel.DisplayMode.LegacySyntax);
                            sText = conv.GetInteger(pdo.uiIndex, _3S.CoDeSys.Core.LanguageModel.TypeClass.Int);
                        }
                        _clbPDO.Items.Add(sText);
                        _clbPDO.SetIndexDisabledState(index, false);
                        // Checked when the PDO is assigned to any process-data sync, input or
                        // output.
                        if ((_iOutputSync.Contains(pdo.iSm) || _iInputSync.Contains(pdo.iSm)))
                            _clbPDO.SetItemCheckState(index, CheckState.Checked);
                        else
                            _clbPDO.SetItemCheckState(index, CheckState.Unchecked);
                        index++;
                    }
                }
            }
        }
        // Adds exclusion notes and disabled states to the rows just added. It walks _PDOItems with
        // the same filter, so its row counter matches these rows.
        ActualizePDOAssignment();
        _bRedraw = false;
    }
    Boolean _bIsSercos = false;
    /// <summary>
    /// Reports whether an assigned PDO lists ActPdo's index in its Exclude set, returning the first
    /// such PDO's index through uiExcluded, or 0 and false when none does. Unassigned PDOs exclude
    /// nothing.
    /// </summary>
    private Boolean PDODisableState(PDOITEM ActPdo, out UInt32 uiExcluded)
    {
        foreach (PDOITEM pdo in _PDOItems)
        {
            if (_iOutputSync.Contains(pdo.iSm) || _iInputSync.Contains(pdo.iSm))
            {
                foreach (UInt32 diasbleIndex in pdo.Exclude)
                {
                    if (ActPdo.uiIndex == diasbleIndex)
                    {
                        uiExcluded = pdo.uiIndex;
                        return true;
                    }
                }
            }
        }
        uiExcluded = 0;
        return false;
    }
    /// <summary>
    /// Second pass over the same rows as ShowPDOAssignment. Each unassigned row gets either its
    /// plain text or that text plus "excluded by" and the excluding PDO's index, and is disabled
    /// when excluded. Mandatory PDOs are disabled whether assigned or not. The pass ends by
    /// recomputing sync lengths.
    /// </summary>
    private void ActualizePDOAssignment()
    {
        int index = 0;
        foreach (PDOITEM pdo in _PDOItems)
        {
            if (_iSelectedSync >= 0)
            {
                if ((_syncs[_iSelectedSync].byType == 1 && pdo.Type == PDOTYPE.RX) ||
                    (_syncs[_iSelectedSync].byType == 0 && pdo.Type == PDOTYPE.TX))
                {
                    if (_iSelectedSync == pdo.iSu)
                    {
                        if (!_iOutputSync.Contains(pdo.iSm) && !_iInputSync.Contains(pdo.iSm))
                        {
                            IConverterToIEC conv = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, _3S.CoDeSys.Core.LanguageModel.DisplayMode.LegacySyntax);
                            String sText = conv.GetInteger(pdo.uiIndex, _3S.CoDeSys.Core.LanguageModel.TypeClass.Int);
                            UInt32 uiExcluded;
                            Boolean haveExclude = PDODisableState(pdo, out uiExcluded);
                            // The row is removed and inserted again to change its text; the new
                            // row starts unchecked, which matches an unassigned PDO.
                            _clbPDO.Items.RemoveAt(index);
                            if (haveExclude)
                            {
                                String sExclude = conv.GetInteger(uiExcluded, _3S.CoDeSys.Core.LanguageModel.TypeClass.Int);
                                _clbPDO.Items.Insert(index, sText + " (excluded by " + sExclude + ")");
                            }
                            else
                                _clbPDO.Items.Insert(index, sText);
                            // Rows that are not excluded are enabled again, so an exclusion
                            // disappears on the next pass after the excluding PDO is unassigned.
                            _clbPDO.SetIndexDisabledState(index, haveExclude);
                        }
                        if (pdo.bMandatory)
                        {
                            _clbPDO.SetIndexDisabledState(index, true);
                        }
                        index++;
                    }
                }
            }
        }
        UpdateSize();
    }

    /// <summary>
    ///	Assigns a PDO to the selected SM.
    /// </summary>
    /// <param name="sender">_clbPDO</param>
    /// <param name="e">index, new check state</param>
    private void _clbPDO_ItemCheck(object sender, ItemCheckEventArgs e)
    {
        // Check changes made while Reload runs or while the list is rebuilt must not move PDOs or
        // write to the connector.
        if (_bReloadActive)
        {
            return;
        }
        if (_bRedraw)
        {
            return;
        }
        // ItemCheck fires before the state changes. The PDO behind row e.Index is found by
        // repeating the filter and counting used to build the list. Checking sets iSm to iSu,
        // which assigns the PDO to the selected sync; unchecking sets iSm to -1. Disabled rows
        // never reach this handler.
        if (e.NewValue != e.CurrentValue)
        {
            int index = 0;
            foreach (PDOITEM pdo in _PDOItems)
            {
                if (_iSelectedSync >= 0)
                {
                    if ((_syncs[_iSelectedSync].byType == 1 && pdo.Type == PDOTYPE.RX) ||
                        (_syncs[_iSelectedSync].byType == 0 && pdo.Type == PDOTYPE.TX))
                    {
                        if (_iSelectedSync == pdo.iSu)
                        {
                            if (e.Index == index)
                            {
                                if (e.NewValue == CheckState.Checked)
                                {
                                    if (pdo.Type == PDOTYPE.RX)
                                        pdo.iSm = pdo.iSu;
                                    else
                                        pdo.iSm = pdo.iSu;
                                }
                                else
                                    pdo.iSm = -1;
                                // The connector is fetched for writing, and only the toggled PDO's
                                // mapping is saved.
                                IConnector connector = ConnectorEditorFrame.GetConnector(ConnectorId, true);
                                if (connector != null)
                                {
                                    _loadsave.SaveMappingToConfig(_PDOItems, pdo, connector);
                                    _bReload = false;
                                }
                            }
                            index++;
                        }
                    }
                }
            }
            // Refreshes the exclusion states, which depend on the new assignment, and the Assigned
            // column of the PDO list.
            ActualizePDOAssignment();
            ShowPDOList();
        }
    }
    private void _clbPDO_SelectedIndexChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Tracks the selected row of the sorted list and shows its entries; with several rows
    /// selected, the last in index order wins.
    /// </summary>
    private void _lvPDOList_SelectedIndexChanged(object sender, EventArgs e)
    {
        Boolean bChanged = false;
        foreach (ListViewItem l in _lvPDOList.SelectedItems)
        {
            if (_iSelectedPDO != l.Index)
            {
                bChanged = true;
                _iSelectedPDO = l.Index;
            }
        }
        if (bChanged)
            ShowPDOContent();
    }

    /// <summary>
    /// Sums the bit sizes of the first iPdoEntryCount entries of the PDO at position iIndex in
    /// _PDOItems. Entries past Entry.Count are skipped, so a count larger than the list never
    /// indexes past its end.
    /// </summary>
    private UInt32 PDOSize(int iIndex)
    {
        UInt32 dwLength = 0;
        PDOITEM pdo = (PDOITEM)_PDOItems[iIndex];
        for (int k = 0; k < pdo.iPdoEntryCount; k++)
        {
            if (k < pdo.Entry.Count)
            {
                PDOITEMENTRY entry = (PDOITEMENTRY)pdo.Entry[k];
                dwLength += entry.uiSize;
            }
        }
        return dwLength;
    }
    /// <summary>
    /// Rebuilds the PDO list from _PDOItems with these columns: index (an IDN for Sercos, an IEC
    /// integer otherwise), size as bytes.bits, name, flags and assigned sync. A sixth sub-item
    /// without a header stores the PDO's position in _PDOItems, which handlers read back because
    /// the list view sorts its rows.
    /// </summary>
    private void ShowPDOList()
    {
        _lvPDOList.Items.Clear();
        int index = 0;
        foreach (PDOITEM pdo in _PDOItems)
        {
            UInt32 iByteOffset;
            UInt32 iBitOffset;
            string sBuffer;

            // ByteOffset
            iByteOffset = (UInt32)(PDOSize(index) / 8);
            // Worked example: a PDO of 20 bits shows as 2.4, since 20 / 8 = 2 bytes and 20 % 8 = 4
            // bits.
            iBitOffset = (UInt32)(PDOSize(index) % 8);
            sBuffer = iByteOffset.ToString() + "." + iBitOffset.ToString();

            IConverterToIEC conv = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, _3S.CoDeSys.Core.LanguageModel.DisplayMode.LegacySyntax);
            String sIndex;
            if (_bIsSercos)
            {
                IDN idn = new IDN();
                idn.Bin = (UInt16)pdo.uiIndex;
                sIndex = idn.ToString();
            }
            else
            {
                sIndex = conv.GetInteger(pdo.uiIndex, _3S.CoDeSys.Core.LanguageModel.TypeClass.Int);
            }
            // Flags join F (bFixed), M (bMandatory) and V (bVirtual) in that order; a fixed
            // mandatory PDO shows FM.
            String sFlags = "";
            if (pdo.bFixed)
                sFlags = "F";
            if (pdo.bMandatory)
                sFlags += "M";
            if (pdo.bVirtual)
                sFlags += "V";
            String sAssigned = "";
            // The column is filled only when iSm names a process-data sync, so an unassigned PDO
            // with iSm -1 shows blank.
            if (_iOutputSync.Contains(pdo.iSm) || _iInputSync.Contains(pdo.iSm))
                sAssigned = pdo.iSm.ToString();
            String[] rgsData = new String[6] { sIndex, sBuffer, pdo.sName, sFlags, sAssigned, index.ToString() };
            _lvPDOList.Items.Add(new ListViewItem(rgsData));
            index++;
        }
        // Keeps the selection inside the list after deletions; an empty list leaves 0 and selects
        // no row.
        if (_iSelectedPDO > _PDOItems.Count - 1)
        {
            _iSelectedPDO = _PDOItems.Count - 1;
            if (_iSelectedPDO < 0)
                _iSelectedPDO = 0;
        }
        if (_PDOItems.Count > 0)
            _lvPDOList.Items[_iSelectedPDO].Selected = true;
    }
    /// <summary>
    /// Edits the selected PDO's properties in FormPDOList. The type, config index, sync fields and
    /// entry count are copied before the list item is replaced with the form's result, because the
    /// connector updates below need the old values.
    /// </summary>
    private void _lvPDOList_DoubleClick(object sender, EventArgs e)
    {
        if (_bReloadActive)
        {
            return;
        }
        foreach (ListViewItem l in _lvPDOList.SelectedItems)
        {
            _iSelectedPDO = l.Index;
            FormPDOList formPDOList = new FormPDOList();
            int index;

            // The sixth sub-item maps the sorted row back to the position in _PDOItems.
            int.TryParse(_lvPDOList.Items[_iSelectedPDO].SubItems[5].Text, out index);
            formPDOList.SetPDOForm(index, _PDOItems, _bIsSercos);
            if (formPDOList.ShowDialog(this) == DialogResult.OK)
            {
                PDOITEM beforeEditPDO = new PDOITEM();
                beforeEditPDO.Type = ((PDOITEM)_PDOItems[index]).Type;
                beforeEditPDO.iConfigIndex = ((PDOITEM)_PDOItems[index]).iConfigIndex;
                beforeEditPDO.iSu = ((PDOITEM)_PDOItems[index]).iSu;
                beforeEditPDO.iSm = ((PDOITEM)_PDOItems[index]).iSm;
                beforeEditPDO.iPdoEntryCount = ((PDOITEM)_PDOItems[index]).iPdoEntryCount; // so that deleting it removes its entries
                PDOITEM afterEditPDO = new PDOITEM();
                afterEditPDO = formPDOList.getPDOForm();
                _PDOItems[index] = afterEditPDO;
                // A mandatory PDO is forced onto its sync. If the PDO was assigned and its sync
                // changed, the assignment moves with it: iSu 2 changed to 3 with iSm 2 gives iSm
                // 3.
                if (afterEditPDO.bMandatory)
                    afterEditPDO.iSm = afterEditPDO.iSu;
                if (afterEditPDO.iSu != beforeEditPDO.iSu && beforeEditPDO.iSm >= 0)
                    afterEditPDO.iSm = afterEditPDO.iSu;
                // A change of direction (RX to TX or back) is written as a delete of the old
                // definition followed by an add of the new one; otherwise the PDO is edited in
                // place.
                if (afterEditPDO.Type != beforeEditPDO.Type)
                {
                    IConnector connector1 = ConnectorEditorFrame.GetConnector(ConnectorId, true);
                    if (connector1 != null)
                    {
                        _loadsave.DeletePDOItem(_PDOItems, beforeEditPDO, connector1);
                        _loadsave.AddPDOItem(_PDOItems, afterEditPDO, connector1);
                        _bReload = false;
                    }
                }
                else
                {
                    IConnector connector2 = ConnectorEditorFrame.GetConnector(ConnectorId, true);
                    if (connector2 != null)
                    {
                        _loadsave.EditPDOItem(_PDOItems, afterEditPDO, connector2);
                        _bReload = false;
                    }
                }
                ShowPDOList();
                ShowPDOAssignment();
            }
        }
    }
    /// <summary>
    /// Adds a PDO. An empty item is appended first so FormPDOList can edit it at the last index,
    /// and it is removed again if the dialog is cancelled.
    /// </summary>
    private void menuItemInsert_Click(object sender, System.EventArgs e)
    {
        if (_bReloadActive)
        {
            return;
        }
        // Create new PDO
        //
        PDOITEM newPDOItem = new PDOITEM();
        _PDOItems.Add(newPDOItem);
        FormPDOList formPDOList = new FormPDOList();
        int index = _PDOItems.Count - 1;
        formPDOList.SetPDOForm(index, _PDOItems, _bIsSercos);
        if (formPDOList.ShowDialog(this) == DialogResult.OK)
        {
            // The return value is not used; newPDOItem, the object already in _PDOItems at the
            // index given to the form, is what gets shown and saved.
            formPDOList.getPDOForm();
            if (newPDOItem.bMandatory)
                if (newPDOItem.Type == PDOTYPE.RX)
                    newPDOItem.iSm = newPDOItem.iSu;
                else
                    newPDOItem.iSm = newPDOItem.iSu;
            ShowPDOList();
            ShowPDOAssignment();
            // The connector is written after the views are redrawn; _bReload is cleared even when
            // no connector is found.
            IConnector connector = ConnectorEditorFrame.GetConnector(ConnectorId, true);
            if (connector != null)
            {
                _loadsave.AddPDOItem(_PDOItems, newPDOItem, connector);
            }
            _bReload = false;
        }
        else
            _PDOItems.Remove(newPDOItem);
    }

    /// <summary>
    /// Deletes all selected PDOs after a confirmation prompt. An exception stops the remaining
    /// deletions without a message, and the views are rebuilt in either case.
    /// </summary>
    private void menuItemDelete_Click(object sender, System.EventArgs e)
    {
        if (_bReloadActive)
        {
            return;
        }
        // Delete PDO
        //
        if (_lvPDOList.SelectedItems.Count > 0)
        {
            if (PromptResult.Yes == SystemInstances.Engine.MessageService.Prompt(Strings.Delete_Query, PromptChoice.YesNo, PromptResult.Yes))
            {
                try
                {
                    IConnector connector = ConnectorEditorFrame.GetConnector(ConnectorId, true);
                    int rowCounter = 0;
                    int index;
                    List<PDOITEM> selectedPDOs = new List<PDOITEM>();
                    foreach (ListViewItem l in _lvPDOList.SelectedItems)
                    {
                        // The selected PDOs are collected first, because positions in _PDOItems
                        // shift once PDOs are removed.
                        int.TryParse(_lvPDOList.Items[l.Index].SubItems[5].Text, out index);
                        selectedPDOs.Add((PDOITEM)_PDOItems[index]);
                    }
                    foreach (PDOITEM selectedPDO in selectedPDOs)
                    {
                        if (connector != null)
                        {
                            _loadsave.DeletePDOItem(_PDOItems, selectedPDO, connector);
                        }
                        _bReload = false;
                        // The connector is updated before the item is removed, while the PDO is
                        // still in the list.
                        _PDOItems.Remove(selectedPDO);
                        rowCounter++;
                    }
                }
                catch
                { }
                ShowPDOList();
                ShowPDOAssignment();
                ShowPDOContent();
            }
        }
    }

    /// <summary>
    /// Behaves exactly like double-clicking the PDO list.
    /// </summary>
    private void menuItemEdit_Click(object sender, System.EventArgs e)
    {
        _lvPDOList_DoubleClick(sender, e);
    }

    #endregion

    #region ListView - PDO - Content
    //**************************************
    private void ShowPDOContent()
    {
        // Lists the entries of the PDO selected in _lvPDOList: index, size and offset as
        // bytes.bits, name and data type. A closing row holds only the total length. For example,
        // entries of 16 and 8 bits give offsets 0.0 and 2.0 and a total row of 3.0.
        _lvPDOContent.Items.Clear();
        if (_PDOItems.Count > 0)
        {
            int index;
            // Requires _iSelectedPDO to be a valid row of _lvPDOList, which ShowPDOList ensures
            // whenever _PDOItems is not empty.
            int.TryParse(_lvPDOList.Items[_iSelectedPDO].SubItems[5].Text, out index);
            IConverterToIEC conv = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, _3S.CoDeSys.Core.LanguageModel.DisplayMode.LegacySyntax);
            PDOITEM pdo = (PDOITEM)_PDOItems[index];
            String sText;
            if (_bIsSercos)
            {
                IDN idn = new IDN();
                idn.Bin = (UInt16)pdo.uiIndex;
                label3.Text = "PDO Content (" + idn.ToString() + "):";
            }
            else
            {
                sText = conv.GetInteger(pdo.uiIndex, _3S.CoDeSys.Core.LanguageModel.TypeClass.Int);
                label3.Text = "PDO Content (" + sText + "):";
            }
            UInt32 dwLength = 0;
            for (int k = 0; k < pdo.iPdoEntryCount; k++)
            {
                if (k < pdo.Entry.Count)
                {
                    UInt32 uiIndex;
                    String[] rgsData;

                    PDOITEMENTRY entry = (PDOITEMENTRY)pdo.Entry[k];

                    // Index
                    uiIndex = entry.uiIndex;

                    // Index
                    sText = conv.GetInteger(uiIndex, _3S.CoDeSys.Core.LanguageModel.TypeClass.Int);
                    // Index 0 marks a gap entry. It is shown as ---, and the entry's own name and
                    // data type are overwritten, not only the view.
                    if (uiIndex == 0)
                    {
                        sText = "---";
                        entry.sName = "---";
                        entry.sDataType = "";
                    }
                    else
                        if (_bIsSercos)
                    {
                        IDN idn = new IDN();
                        idn.Bin = (UInt16)entry.uiIndex;
                        sText = idn.ToString();
                    }
                    else
                    {
                        // Entries that are not Sercos show index:subindex with the subindex padded
                        // to two digits, so subindex 3 appears as :03.
                        String subIndex = entry.usSubIndex.ToString();
                        subIndex = subIndex.PadLeft(2, '0');
                        sText = sText + ":" + subIndex;
                    }
                    String sBuffer;
                    String sOffset;
                    // PDO size
                    UInt32 uiByteSize;
                    UInt32 uiBitSize;
                    // Size and offset use the same bytes.bits format. dwLength adds up bits, so
                    // each row's offset is the sum of the sizes above it.
                    UInt32 uiSize = entry.uiSize;
                    uiByteSize = (UInt32)(uiSize / 8);
                    uiBitSize = (UInt32)(uiSize % 8);
                    sBuffer = uiByteSize.ToString() + "." + uiBitSize.ToString();
                    uiByteSize = (UInt32)(dwLength / 8);
                    uiBitSize = (UInt32)(dwLength % 8);
                    sOffset = uiByteSize.ToString() + "." + uiBitSize.ToString();
                    rgsData = new String[5] { sText, sBuffer, sOffset, entry.sName, entry.sDataType };
                    _lvPDOContent.Items.Add(new ListViewItem(rgsData));
                    dwLength += uiSize;
                }
            }
            // Append View of PDO length at the end of list
            UInt32 iByteOffset;
            UInt32 iBitOffset;
            iByteOffset = (UInt32)(dwLength / 8);
            iBitOffset = (UInt32)(dwLength % 8);
            String sBuffer1 = iByteOffset.ToString() + "." + iBitOffset.ToString();
            // The total row has text only in the third column, the offset column; the edit and
            // delete handlers recognise it as the last row and skip it.
            String[] rgsData1 = new String[3] { "", "", sBuffer1 };
            _lvPDOContent.Items.Add(new ListViewItem(rgsData1));
        }
    }
    private void _lvPDOContent_SelectedIndexChanged(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Replaces one entry of the selected PDO through a selection dialog, the IDN dialog for Sercos
    /// devices and the SDO dialog otherwise. Fixed PDOs are refused with an error. When several
    /// content rows are selected, the last one is edited; the total row is excluded because it
    /// holds no entry.
    /// </summary>
    private void _lvPDOContent_DoubleClick(object sender, EventArgs e)
    {
        if (_bReloadActive)
        {
            return;
        }
        foreach (ListViewItem item in _lvPDOList.SelectedItems)
        {
            _iSelectedPDO = item.Index;
            int index;
            int.TryParse(_lvPDOList.Items[item.Index].SubItems[5].Text, out index);
            PDOITEM pdo = (PDOITEM)_PDOItems[index];

            if (pdo.bFixed)
            {
                SystemInstances.Engine.MessageService.Error(Strings.PDO_Fixed);
                return;
            }
            int index1 = 0;
            Boolean SelectedItemExist = false;
            foreach (ListViewItem selectedItem in _lvPDOContent.SelectedItems)
            {
                index1 = selectedItem.Index;
                SelectedItemExist = true;
            }
            if (SelectedItemExist && index1 != _lvPDOContent.Items.Count - 1)
            {
                Boolean success = false;
                if (_bIsSercos)
                {
                    EthercatIDNSelect formEthercatIDNSelect = new EthercatIDNSelect();
                    PDOITEMENTRY entry = (PDOITEMENTRY)pdo.Entry[index1];
                    formEthercatIDNSelect.SetFormData(entry, pdo.Type == PDOTYPE.RX);
                    // The dialog reads the device description through XmlHelper when one exists.
                    if (_editor.XmlHelper != null)
                        formEthercatIDNSelect.LoadXMLFile(_editor.XmlHelper, true);
                    if (formEthercatIDNSelect.ShowDialog(this) == DialogResult.OK)
                    {
                        formEthercatIDNSelect.GetFormData((PDOITEMENTRY)pdo.Entry[index1]);
                        success = true;
                    }
                }
                else
                {
                    EthercatSDOSelect formEthercatSDOSelect = new EthercatSDOSelect();
                    PDOITEMENTRY entry = (PDOITEMENTRY)pdo.Entry[index1];
                    formEthercatSDOSelect.SetFormData(entry, pdo.Type == PDOTYPE.RX);
                    if (_editor.XmlHelper != null)
                        formEthercatSDOSelect.LoadXMLFile(_editor.XmlHelper, true);
                    if (formEthercatSDOSelect.ShowDialog(this) == DialogResult.OK)
                    {
                        formEthercatSDOSelect.GetFormData((PDOITEMENTRY)pdo.Entry[index1]);
                        success = true;
                    }
                }
                if (success)
                {
                    IConnector connector = ConnectorEditorFrame.GetConnector(ConnectorId, true);
                    if (connector != null)
                    {
                        // The whole PDO is passed so the connector receives its changed entries;
                        // the views are then redrawn so sizes and offsets reflect the new entry.
                        _loadsave.AddAndUpdateEntries(_PDOItems, pdo, connector);
                    }
                    _bReload = false;
                    ShowPDOList();
                    ShowPDOAssignment();
                    ShowPDOContent();
                }
            }
        }
    }
    /// <summary>
    /// Behaves exactly like double-clicking the content list.
    /// </summary>
    private void menuItemEditPDO_Click(object sender, EventArgs e)
    {
        _lvPDOContent_DoubleClick(sender, e);
    }

    /// <summary>
    /// Inserts one or more new entries in front of the selected content row, or at position 0 when
    /// no row is selected. Selecting the total row appends when every entry is shown: with three
    /// entries the total row is row 3, and Insert(3, …) adds at the end.
    /// </summary>
    private void menuItemInsertPDO_Click(object sender, EventArgs e)
    {
        if (_bReloadActive)
        {
            return;
        }
        foreach (ListViewItem item in _lvPDOList.SelectedItems)
        {
            _iSelectedPDO = item.Index;
            int index;
            int.TryParse(_lvPDOList.Items[item.Index].SubItems[5].Text, out index);
            PDOITEM pdo = (PDOITEM)_PDOItems[index];
            if (pdo.bFixed)
            {
                SystemInstances.Engine.MessageService.Error(Strings.PDO_Fixed);
                return;
            }
            int index1 = 0;
            Boolean SelectedItemExist = false;
            foreach (ListViewItem selectedItem in _lvPDOContent.SelectedItems)
            {
                index1 = selectedItem.Index;
                SelectedItemExist = true;
            }
            // A missing content selection is not an error; index1 stays 0.
            if (!SelectedItemExist)
            {
                SelectedItemExist = true;
            }
            if (SelectedItemExist)
            {
                PDOITEMENTRY[] formPDOEntries = null;
                if (_bIsSercos)
                {
                    EthercatIDNSelect formEthercatIDNSelect = new EthercatIDNSelect();
                    PDOITEMENTRY entry = new PDOITEMENTRY();
                    formEthercatIDNSelect.SetFormData(entry, pdo.Type == PDOTYPE.RX);
                    if (_editor.XmlHelper != null)
                        formEthercatIDNSelect.LoadXMLFile(_editor.XmlHelper, true);
                    if (formEthercatIDNSelect.ShowDialog(this) == DialogResult.OK)
                    {
                        int selectcnt = formEthercatIDNSelect.GetNumberSelected();
                        // With several selections the dialog fills an array of that size;
                        // otherwise it fills a single new entry.
                        if (selectcnt > 1)
                        {
                            formPDOEntries = new PDOITEMENTRY[selectcnt];
                            formEthercatIDNSelect.GetFormData(formPDOEntries);
                        }
                        else
                        {
                            formPDOEntries = new PDOITEMENTRY[1];
                            formPDOEntries[0] = new PDOITEMENTRY();
                            formEthercatIDNSelect.GetFormData(formPDOEntries[0]);
                        }
                    }
                }
                else
                {
                    EthercatSDOSelect formEthercatSDOSelect = new EthercatSDOSelect();
                    PDOITEMENTRY entry = new PDOITEMENTRY();
                    formEthercatSDOSelect.SetFormData(entry, pdo.Type == PDOTYPE.RX);
                    if (_editor.XmlHelper != null)
                        formEthercatSDOSelect.LoadXMLFile(_editor.XmlHelper, true);
                    if (formEthercatSDOSelect.ShowDialog(this) == DialogResult.OK)
                    {
                        int selectcnt = formEthercatSDOSelect.GetNumberSelected();
                        if (selectcnt > 1)
                        {
                            formPDOEntries = new PDOITEMENTRY[selectcnt];
                            formEthercatSDOSelect.GetFormData(formPDOEntries);
                        }
                        else
                        {
                            formPDOEntries = new PDOITEMENTRY[1];
                            formPDOEntries[0] = new PDOITEMENTRY();
                            formEthercatSDOSelect.GetFormData(formPDOEntries[0]);
                        }
                    }
                }
                if (formPDOEntries != null)
                {
                    // Each inserted entry raises iPdoEntryCount by one and keeps the dialog's
                    // order, placed at index1, index1 + 1 and so on.
                    if (formPDOEntries.Length > 1)
                    {
                        for (int i = 0; i < formPDOEntries.Length; i++)
                        {
                            pdo.iPdoEntryCount++;
                            pdo.Entry.Insert(index1 + i, formPDOEntries[i]);
                        }
                        IConnector connector = ConnectorEditorFrame.GetConnector(ConnectorId, true);
                        if (connector != null)
                        {
                            _loadsave.EditPDOItem(_PDOItems, pdo, connector);
                        }
                    }
                    else
                    {
                        pdo.iPdoEntryCount++;
                        pdo.Entry.Insert(index1, formPDOEntries[0]);
                        IConnector connector = ConnectorEditorFrame.GetConnector(ConnectorId, true);
                        if (connector != null)
                        {
                            _loadsave.EditPDOItem(_PDOItems, pdo, connector);
                        }
                    }
                    _bReload = false;
                    ShowPDOList();
                    ShowPDOAssignment();
                    ShowPDOContent();
                }
            }
        }


    }

    /// <summary>
    /// Deletes the selected entries of the selected PDO after confirmation. SelectedItems come in
    /// ascending row order, so j, the number already removed, shifts later rows back: selecting
    /// rows 1 and 3 removes Entry[1] and then Entry[2]. The total row is skipped, and the connector
    /// is updated after each removal.
    /// </summary>
    private void menuItemDeletePDO_Click(object sender, EventArgs e)
    {
        if (_bReloadActive)
        {
            return;
        }
        foreach (ListViewItem item in _lvPDOList.SelectedItems)
        {
            _iSelectedPDO = item.Index;
            int index;
            int.TryParse(_lvPDOList.Items[item.Index].SubItems[5].Text, out index);
            PDOITEM pdo = (PDOITEM)_PDOItems[index];
            if (pdo.bFixed)
            { 
                SystemInstances.Engine.MessageService.Error(Strings.PDO_Fixed);
                return;
            }
            int index1 = 0;
            if (_lvPDOContent.SelectedItems.Count == 0)
            {
                return;
            }
            // Only an explicit No cancels; the prompt's default answer is Yes.
            PromptResult delResult = SystemInstances.Engine.MessageService.Prompt(Strings.Delete_Query, PromptChoice.YesNo, PromptResult.Yes);
            if (delResult == PromptResult.No)
            {
                return;
            }
            int j = 0;
            foreach (ListViewItem selectedItem in _lvPDOContent.SelectedItems)
            {                
                index1 = selectedItem.Index - j;
                if (selectedItem.Index != _lvPDOContent.Items.Count - 1)
                {
                    pdo.Entry.RemoveAt(index1);
                    pdo.iPdoEntryCount--;
                    IConnector connector = ConnectorEditorFrame.GetConnector(ConnectorId, true);
                    if (connector != null)
                    {
                        _loadsave.EditPDOItem(_PDOItems, pdo, connector);
                    }
                    _bReload = false;
                    j++;
                }
            }
            ShowPDOList();
            ShowPDOAssignment();
            ShowPDOContent();
        }
    }

    /// <summary>
    /// Reload runs from painting, so it happens once the page is shown and again after any
    /// ParameterChanged. The flag is cleared only after Reload returns.
    /// </summary>
    private void EthercatProcessDataPage_Paint(object sender, PaintEventArgs e)
    {
        if (_bReload)
        {
            Reload();
            _bReload = false;
        }

    }

    /// <summary>
    /// Writes the checkbox to the connector's PDO assign parameter as TRUE or FALSE (bool.ToString
    /// in upper case), only if the parameter already exists. Nothing is written during Reload,
    /// which sets Checked from that same parameter.
    /// </summary>
    private void _ckbPDOAssign_CheckedChanged(object sender, EventArgs e)
    {
        if (!_bReloadActive)
        {
            IConnector connector = ConnectorEditorFrame.GetConnector(ConnectorId, true);
            if (connector != null)
            {
                if (connector.HostParameterSet.Contains(ETCConstants.ETC_PDOASSIGN))
                {
                    connector.HostParameterSet.GetParameter(ETCConstants.ETC_PDOASSIGN).Value = _ckbPDOAssign.Checked.ToString().ToUpperInvariant();                
                }
            }
        }
    }

    /// <summary>
    /// Same as the assign checkbox, for the PDO config parameter.
    /// </summary>
    private void _ckbPDOConfig_CheckedChanged(object sender, EventArgs e)
    {
        if (!_bReloadActive)
        {
            IConnector connector = ConnectorEditorFrame.GetConnector(ConnectorId, true);
            if (connector != null)
            {
                if (connector.HostParameterSet.Contains(ETCConstants.ETC_PDOCONFIG))
                {
                    connector.HostParameterSet.GetParameter(ETCConstants.ETC_PDOCONFIG).Value = _ckbPDOConfig.Checked.ToString().ToUpperInvariant();                
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Any parameter change reported by the frame schedules a reload on the next paint.
    /// </summary>
    private void _ehParameterChanged(object sender, ParameterChangedEventArgs e)
    {
        _bReload = true;
    }
    #region IEditorPage Members
    //**************************************

    public string PageIdentifier
    {
        // Fixed identifier string for this page.
        get
        {
            return "EthercatProcessDataEditorPage";
        }
    }

    #endregion

    /// <summary>
    /// CheckedListBox that can lock single rows: a locked row keeps its check state and is drawn
    /// dimmed. Locks are stored by row position, so they stay with the position, not the item, when
    /// rows change.
    /// </summary>
    public class EnabledCheckedListBox : CheckedListBox
    {
        private ArrayList _disabledIndices = new ArrayList();
        public int[] GetDisabledIndices()
        {
            // Returns the locked positions as a new int array.
            return (int[])_disabledIndices.ToArray(typeof(int));
        }

        public bool GetIndexDisabledState(int index)
        {
            return _disabledIndices.Contains(index);
        }

        /// <summary>
        /// Locking an already locked row adds nothing. The whole client area is invalidated so the
        /// dimming is redrawn.
        /// </summary>
        public void SetIndexDisabledState(int index, bool isDisabled)
        {
            if (isDisabled)
            {
                if (!_disabledIndices.Contains(index))
                {
                    _disabledIndices.Add(index);
                }
            }
            else
            {
                _disabledIndices.Remove(index);
            }
            this.Invalidate(ClientRectangle);
        }

        protected override void OnItemCheck(ItemCheckEventArgs ice)
        {
            // For a locked row the new value is reset to the current one and base.OnItemCheck is
            // skipped. The ItemCheck event is therefore not raised, and _clbPDO_ItemCheck never
            // sees clicks on locked rows.
            if (_disabledIndices.Contains(ice.Index))
            {
                ice.NewValue = ice.CurrentValue;
            }
            else
            {
                base.OnItemCheck(ice);
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            if (_disabledIndices.Contains(e.Index))
            {
                // Paints over the drawn row with the background colour at alpha 160 of 255, which
                // fades it.
                using (Brush brush = new SolidBrush(System.Drawing.Color.FromArgb(160, BackColor)))
                {
                    e.Graphics.FillRectangle(brush, e.Bounds);
                }
            }
        }
    }
}
}
