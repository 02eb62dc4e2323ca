/*
 * Implements an editor page that logs in through a gateway, scans the network for slave stations
 * and lets the user rename, re-address, blink or factory-reset the station selected in the list.
 * The page has to be driven in order. SelectGateway logs in and stores the coupler index.
 * ScanSlaves fills the name and IP combo boxes from the project and starts a background worker
 * that runs the scan, and the completion handler copies the results from DiagObjectNetX into
 * listView1. Selecting a row copies its fields into the edit boxes and enables the action buttons,
 * each of which calls OnlineHandler and reports through the status strip. Shared state lives in
 * statics: the coupler index, the last error string and scan results on DiagObjectNetX, and the
 * LedStates table, which is persisted as XML next to the application.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using System.Collections.Generic;

namespace GarteDor
{
  /// <summary>
  /// Editor page for scanning slaves and assigning station names and IP settings.
  /// </summary>
  public class ProfinetScanControl : System.Windows.Forms.UserControl, IEditorPage, IConnectorEditor, IBaseDeviceEditor, IEditorPageAppearance
  {
      /// <summary>
      /// Upper bound for the LED table searches in SetLED_Click; it matches the length LedStates is
      /// created with.
      /// </summary>
      private const int MAX_PNET_SLAVES = 127;
      /// <summary>
      /// Filled by OnlineHandler.LogintoScanForSlaves in SelectGateway_Click and passed to
      /// InitScanSlaves at the start of each scan. Because it is static, it is shared by every
      /// instance of this page.
      /// </summary>
      static UInt16   couplerIndex = 0;
      /// <summary>
      /// Holds the LED state read from LedStates for the selected MAC in SetLED_Click. It is only
      /// consulted together with the local found flag, so a value left over from an earlier click
      /// has no effect when the MAC is not in the table.
      /// </summary>
      static bool     bLEDFlagisSet = false;
      static bool     bwasZero = false;

      /// <summary>
      /// XML file beside the application executable that keeps LedStates across sessions; it is
      /// written by SerializeObject and read back in the constructor.
      /// </summary>
      private string LEDSavefilename = Application.StartupPath + "\\ProfinetScanLed.xml";

      IDeviceObject deviceObject;
      IConnector    connector;
      IConnectorEditorFrame connectorEditorFrame;

      /// <summary>
      /// Stored for the connector editor interface; nothing else in this class reads it.
      /// </summary>
      int connectorId;

      private System.ComponentModel.IContainer components = null;

      private System.Windows.Forms.Button SelectGateway;
      private System.Windows.Forms.Button ScanSlaves;
      /// <summary>
      /// Added to the page by InitializeComponent but never filled; scan results go into listView1
      /// instead.
      /// </summary>
      private System.Windows.Forms.ListView PNetSlavesList;
      private System.Windows.Forms.Label label1;
      private System.Windows.Forms.Button SendConf;
      private System.Windows.Forms.Button Logout;
      private System.Windows.Forms.Label label2;
      public System.Windows.Forms.TextBox MACAddress;
      /// <summary>
      /// Holds one row per scanned station. Its column order (name, type, IP, MAC, vendor, device,
      /// role, mask, gateway) fixes the sub-item indices read back in
      /// listView1_SelectedIndexChanged_1.
      /// </summary>
      private System.Windows.Forms.ListView listView1;
      private System.Windows.Forms.ColumnHeader StationName;
      private System.Windows.Forms.ColumnHeader StationType;
      private System.Windows.Forms.ColumnHeader IPAddr;
      private System.Windows.Forms.ColumnHeader MAC_Address;
      private System.Windows.Forms.ColumnHeader VendorID;
      private System.Windows.Forms.ColumnHeader DeviceID;
      private System.Windows.Forms.ColumnHeader DeviceRole;
      private System.Windows.Forms.ColumnHeader NetworkMask;
      private System.Windows.Forms.ColumnHeader GWYAddr;
      /// <summary>
      /// Steps progressBar1 every 500 ms while the background scan runs; it is enabled in
      /// ScanSlaves_Click and disabled in the completion handler.
      /// </summary>
      private System.Windows.Forms.Timer timer_progress;
      private System.Windows.Forms.Label label3;
      public System.Windows.Forms.TextBox SelectedStationType;
      /// <summary>
      /// Runs the scan sequence in backgroundWorker1_DoWork off the UI thread; its
      /// RunWorkerCompleted handler then fills the list on the UI thread.
      /// </summary>
      private System.ComponentModel.BackgroundWorker backgroundWorker1;
      private System.Windows.Forms.ProgressBar progressBar1;
      private System.Windows.Forms.StatusStrip statusStrip1;
      private System.Windows.Forms.Label label4;
      private System.Windows.Forms.Button AssignIPAddress;
      private System.Windows.Forms.Button SetLED;
      private System.Windows.Forms.Button FactoryReset;
      public System.Windows.Forms.TextBox NetworkMaskOfSlave;
      private System.Windows.Forms.Label text55;
      public System.Windows.Forms.TextBox GatewayAddr;
      private System.Windows.Forms.Label label6;
      private System.Windows.Forms.ToolTip SelectGatewayTT;
      private System.Windows.Forms.ToolTip ScanSlavesTT;
      private System.Windows.Forms.ToolTip LogoutTT;
      private System.Windows.Forms.ToolTip AssignStationTT;
      private System.Windows.Forms.ToolTip AssignIPTT;
      private System.Windows.Forms.ToolTip SetLedTT;
      private System.Windows.Forms.ToolTip FactoryResetTT;
      public System.Windows.Forms.ComboBox ConfStationName;
      private System.Windows.Forms.ToolTip ConfStationNameTT;
      public System.Windows.Forms.ComboBox IPAddressCombo;

      /// <summary>
      /// Stores the device and connector, builds the controls, opens a trace file, puts the page
      /// into its logged-out state and loads or creates the LED state file. The control settings
      /// must come after InitializeComponent, because the control fields are null until it runs.
      /// </summary>
      public ProfinetScanControl(IDeviceObject devObject, IConnector connector)
      {
          // store device object and connector
          this.deviceObject = devObject;
          this.connector    = connector;

          //
          // The InitializeComponent() call is required for Windows Forms designer support.
          //
          InitializeComponent();

          // Trace 
          string tracefilename = Application.StartupPath + "\\ProfinetScan.trc";
          // File.CreateText replaces any earlier trace file, and each new page adds another
          // listener to the process-wide Trace.Listeners. An IOException while creating the file
          // just leaves file tracing off.
          try
          {
              TextWriterTraceListener myTraceTxtListener = new TextWriterTraceListener(File.CreateText(tracefilename));
              Trace.Listeners.Add(myTraceTxtListener);
              // AutoFlush makes every Trace.WriteLine reach the file at once instead of waiting
              // for a buffer to fill.
              Trace.AutoFlush = true;
          }
          catch (IOException)
          {
          };

          Trace.WriteLine("TaskStateListView-> Init called");

          // control init after InitializeComponent!
          // set controls
          ScanSlaves.Enabled = false;
          // Until a login succeeds only SelectGateway stays usable; ResetConfStation below also
          // disables the per-station controls.
          Logout.Enabled = false;
          SelectedStationType.Enabled = false;
          MACAddress.Enabled = false;

          timer_progress.Enabled = false;
          progressBar1.Visible = false;

          // The LED button starts in its "set" wording; row selection switches it per MAC later.
          SetLED.Text = GarteDor.Properties.Resources.SetLEDSignal;

          ResetConfStation();

          // deserialize LED state file
          try
          {
              // If the file exists it is loaded into the static table, and a null result from a
              // failed read keeps the current array. Otherwise the empty 127-entry table is
              // written, so the file exists from then on.
              if (File.Exists(LEDSavefilename))
              {
                  LedStates = DeSerializeObject() ?? LedStates;
              }
              else
              {
                  SerializeObject(LedStates);
              }
          }
          catch (Exception exc)
          {
          	ErrorLogging.ReportExcept.ReportException(exc, "Error in constructor of ProinetScanControl", false); 
          }

      }  // end constructor

      /// <summary>
      /// One persisted LED entry: a MAC string in the dash-separated hex form shown in the list,
      /// and whether blinking was last switched on for it. The fields are public so XmlSerializer
      /// writes both; an entry whose MacAddress is null counts as free in SetLED_Click.
      /// </summary>
      public struct LED_STATE
      {
          public string MacAddress;
          public bool   LedState;
      };

      /// <summary>
      /// Static table shared by all pages. It starts with 127 default entries, all free, and is
      /// replaced by the deserialized array when the file can be read.
      /// </summary>
      public static LED_STATE[] LedStates = new LED_STATE[127];

      // LED states are persistent through serialization
      public LED_STATE[] DeSerializeObject()
      {
          try
          {

              if (File.Exists(LEDSavefilename))
              {
                  XmlSerializer serializer
                      = new XmlSerializer(typeof(LED_STATE[]));

                  XmlReaderSettings settings = new XmlReaderSettings();
                  // DTDs are prohibited and no resolver is set, so the reader does not fetch any
                  // external content referenced by the file.
                  settings.DtdProcessing = DtdProcessing.Prohibit;
                  settings.XmlResolver = null;

                  StreamReader st = new StreamReader(LEDSavefilename);
                  XmlReader reader = XmlReader.Create(st, settings);
                  // A file whose root does not match LED_STATE[] throws here and ends up in the
                  // catch below, which leads to the null return.
                  LED_STATE[] el = (LED_STATE[])serializer.Deserialize(reader);
                  reader.Close();
                  st.Close();
                  return el;
              }
          }
          catch (Exception exc)
          {
          	ErrorLogging.ReportExcept.ReportException(exc, "Error in constructor of ProfinetScanControl", false); 
          }
 
          return null;
      }

      /// <summary>
      /// Writes the whole table to LEDSavefilename. FileMode.Create replaces any existing file.
      /// Errors are reported rather than thrown, so the in-memory table is kept even when the write
      /// fails.
      /// </summary>
      public void SerializeObject(LED_STATE[] ledstates)
      {

        try
        {
          XmlSerializer serializer = new XmlSerializer(typeof(LED_STATE[]));
          FileStream fs = new FileStream(LEDSavefilename, FileMode.Create);

          serializer.Serialize(fs, ledstates);
          fs.Close();
        }
        catch (Exception exc)
        {
          ErrorLogging.ReportExcept.ReportException(exc, "Error in constructor of ProfinetScanControl", false);
        }
      }

      public bool HideGenericEditor
      {
          get { return false; }
      }

      /// <summary>
      /// The page offers itself as its only editor page.
      /// </summary>
      public IEditorPage[] Pages
      {
          get { return new IEditorPage[] { this }; }
      }

      public void Reload()
      {
      }

      public void Save(bool bCommit)
      {
      }

      // IEditorPage
      public System.Windows.Forms.Control Control
      {
          get { return this; }
      }

      public System.Drawing.Icon Icon
      {
          get { return null; }
      }

      public string PageName
      {
          // Fixed title of this page; it does not depend on the device.
          get { return "Assign Station name"; }
      }

      // IConnectorEditor
      public IConnectorEditorFrame ConnectorEditorFrame
      {
          get { return connectorEditorFrame; }
          // Setting null unsubscribes from the current frame, and setting a frame subscribes to
          // it. The frame is cast to IParameterSetEditorFrame, so any frame assigned must
          // implement that interface or the cast throws.
          set
          {
              if (value == null && connectorEditorFrame != null) {
                  ((IParameterSetEditorFrame) connectorEditorFrame).ParameterChanged -= new ParameterChangedEventHandler(connectorEditorFrame_ParameterChanged);
              }
            connectorEditorFrame = value;
              if (value != null) {
                  ((IParameterSetEditorFrame)connectorEditorFrame).ParameterChanged += new ParameterChangedEventHandler(connectorEditorFrame_ParameterChanged);
              }
          }
      }

      /// <summary>
      /// Subscribed through ConnectorEditorFrame, but does nothing with the change.
      /// </summary>
      private void connectorEditorFrame_ParameterChanged(object sender, ParameterChangedEventArgs e)
      {
      }

      public int ConnectorId
      {
          get { return connectorId; }
          set { connectorId = value; }
      }

      public HideParameterDelegate GetParameterFilter()
      {
          return null;
      }

      // IEditorPageAppearance
      public string PageIdentifier
      {
          // Fixed identifier for this page type, the same for every instance.
          get { return "GarteDor_Page"; }
      }

      /// <summary>
      /// Turns one nibble (0 to 15) into its upper-case hex digit: 7 gives '0'+7 = '7', and 12
      /// gives 'A'+12-10 = 'C'. Callers split each MAC byte into its high and low nibble first.
      /// </summary>
      private char hex2ASCII(byte input)
      {
          byte output;
          if (input < 10) output = (byte)(input + (byte)'0');
          else output = (byte)(input + (byte)'A' - 10);

          return (char)(output);
      }

      // handler for 'SelectGateway' button
      private void SelectGateway_Click(object sender, EventArgs e)
      {
          // The device tied to the frame; the GUID of its parent object is what
          // OnlineHandler.Login logs in to.
          IDeviceObject gatewayDevice = this.ConnectorEditorFrame.GetAssociatedDeviceObject(false);
          Guid slaveObjectGuid = gatewayDevice.MetaObject.ParentObjectGuid;

          // try login first without scanning -> if active no need for scanning for gateways
          bool bLogin = OnlineHandler.Login(slaveObjectGuid);

          // The buttons change only when the login succeeds; a failed login leaves the page as it
          // was. The second call fills couplerIndex for later scans, and if it fails the buttons
          // go back to the logged-out state.
          if (bLogin == true)
          {
              ScanSlaves.Enabled = true;
              Logout.Enabled = true;
              SelectGateway.Enabled = false;
              if (OnlineHandler.LogintoScanForSlaves(ref couplerIndex) == false)
              {
                  // error in login to scanner device -> reset controls
                  ScanSlaves.Enabled = false;
                  Logout.Enabled = false;
                  SelectGateway.Enabled = true;
              }
          }
      } // End of 'SelectGateway_Click' function

      // handler for 'ScanSlaves' button
      private void ScanSlaves_Click(object sender, EventArgs e)
      {
          ResetConfStation();
          Cursor.Current = Cursors.WaitCursor;
          listView1.Items.Clear();
          // Clearing the counter before the worker starts means the completion handler only counts
          // indications from this scan.
          DiagObjectNetX.NumOfIndicationsReceived = 0;
          // Disabled so RunWorkerAsync cannot be called again while the worker is busy; the
          // completion handler enables it again.
          ScanSlaves.Enabled = false;
          timer_progress.Enabled = true;
          progressBar1.Visible = true;
          progressBar1.Value = 0;
          set_status(GarteDor.Properties.Resources.StartWithScan);


          // fill station name option:
          try
          {
              // Builds the station name and IP suggestions from the project's configured stations,
              // one entry per sub-object of the associated device. Any exception is reported, and
              // the scan still starts with whatever entries were added.
              IDeviceObject devobj = this.ConnectorEditorFrame.GetAssociatedDeviceObject(false);

              IProject project = SystemInstances.Engine.Projects.PrimaryProject;

              // Only the name list is cleared here, and IPAddressCombo keeps its entries from
              // earlier scans.
              ConfStationName.Items.Clear();

              // Sub-objects are read only when the device keeps them ordered; otherwise both combo
              // boxes get no new entries.
              if (devobj.MetaObject.OrderedSubObjects == true)
              {
                  Guid[] stations = devobj.MetaObject.SubObjectGuids;
                  foreach (Guid subObjectGuid in stations)
                  {
                      // get all subObjects as IDeviceObject
                      IDeviceObject station = SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, subObjectGuid).Object as IDeviceObject;
                      IConnector processingSlaveConnector = station.Connectors[0];
                      IParameterSet stationparam = processingSlaveConnector.HostParameterSet;
                      // Reads parameter 512 from the host parameter set of the first connector.
                      // Its sub-element 2 holds sub-element 4 with the quoted station name and
                      // sub-element 0 with the IP address as a hex array string.
                      IParameter nameparam = stationparam.GetParameter(512L);
                      string str = nameparam.SubElements[2].SubElements[4].Value;
                      // The parameter value carries single quotes, which are trimmed from both
                      // ends.
                      String name = str.Trim(new Char[] { '\'' });
                      ConfStationName.Items.Add(name);   // put stationname in combobox

                      // now also fill IP address option
                      string strAddr = nameparam.SubElements[2].SubElements[0].Value;    // get ip address as hex parameters string
                      String nameAddr = strAddr.Trim(new Char[] { '\'' });
                      String ipaddr = ConvertHexpAddrString(nameAddr);                 // convert to string in numbers
                      IPAddressCombo.Items.Add(ipaddr);   // put ip address in combobox
                  }
              }
          }
          catch (Exception exc)
          {
          	ErrorLogging.ReportExcept.ReportException(exc, "Error during filling Station name combo box", false);
          }
          // end of fill station name option

          backgroundWorker1.RunWorkerAsync();
      }  // End of 'ScanSlaves_Click' function

      /// <summary>
      /// Signature used to marshal set_status back onto the UI thread.
      /// </summary>
      private delegate void SetStatusCallback(String text);

      /// <summary>
      /// Shows one message in the status strip. Calls from other threads are marshalled to the UI
      /// thread with Invoke. Text starting with "error" or "Error" turns the strip red; anything
      /// else resets it to its own colour.
      /// </summary>
      private void set_status(String text)
      {
          if (this.statusStrip1.InvokeRequired)
          {
              SetStatusCallback d = new SetStatusCallback(set_status);
              // Invoke blocks the calling thread until the UI thread has shown the text.
              this.Invoke(d, new object[] { text });
          }
          else
          {
              try
              {
                  // The check is case-sensitive and looks only at the start, so "ERROR" or an
                  // error word later in the text keeps the default colour.
                  if (text.StartsWith("error") ||    // set red as message box text
                      (text.StartsWith("Error")))
                  {
                      statusStrip1.BackColor = Color.Red;
                  }
                  else
                  {
                      statusStrip1.ResetBackColor();
                  }
                  // Only one item is ever shown: the strip is cleared before the new text is
                  // added.
                  statusStrip1.Items.Clear();
                  statusStrip1.Items.Add(text);
              }
              catch (Exception exc)
              {
              	ErrorLogging.ReportExcept.ReportException(exc, "Error during writing of statusStrip1", false);
              }
          }
      }

      // handler for 'Send' button
      private void SendConf_Click(object sender, EventArgs e)
      {
          Cursor.Current = Cursors.WaitCursor;

          set_status(GarteDor.Properties.Resources.AssignStart);
         
          // Names longer than 240 characters are refused before any confirmation or online call.
          if (ConfStationName.Text.Length > 240)
          {
            MessageBox.Show(GarteDor.Properties.Resources.DcpNameTooLong);
            return;
          }

          // Cancel sets the status to a single space and sends nothing.
          DialogResult boxres = MessageBox.Show(GarteDor.Properties.Resources.WarningOnSetStationName, GarteDor.Properties.Resources.question, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
          if (boxres == DialogResult.Cancel)
          {
              set_status(" ");
              return;
          }

          // SetDCPName receives this control and reports failure details through
          // DiagObjectNetX.ErrorString, which selects the branches below.
          if (OnlineHandler.SetDCPName(this) == true)
          {
              set_status(GarteDor.Properties.Resources.AssignSuccess);
          }
          else
          {
              // A lost connection logs out and returns the page to its state before SelectGateway.
              if (DiagObjectNetX.ErrorString == "lostconnection")
              {
                  OnlineHandler.Logout();
                  listView1.Items.Clear();
                  ResetConfStation();
                  ScanSlaves.Enabled = false;
                  SendConf.Enabled = false;
                  SelectGateway.Enabled = true;
                  Logout.Enabled = false;
                  set_status(GarteDor.Properties.Resources.ConnectionLost);
              }
              else if ((DiagObjectNetX.ErrorString.IndexOf("C0120022") != -1) ||
                        (DiagObjectNetX.ErrorString.IndexOf("C0120024") != -1) )
              {
                 // Either of the two error codes checked just above leads to this message.
                 set_status(GarteDor.Properties.Resources.AssignFailedBecauseInCyclicComm);
              }
              else if (DiagObjectNetX.ErrorString.IndexOf("C0000180") != -1)
              {
                  // The code traces C0000180 as bus down. It starts communication, retries the
                  // name assignment once, and stops communication again whatever the retry
                  // returned. These steps, including two one-second sleeps, run on the UI thread.
                  Trace.WriteLine("SetNameCommand reports BUS DOWN -> now try first to start communication");
                  set_status(GarteDor.Properties.Resources.BusOffError);
                  System.Threading.Thread.Sleep(1000);
          
                  // Cleared so the next check sees only errors from the next call.
                  DiagObjectNetX.ErrorString = ""; // clear last error

                  bool success = OnlineHandler.StartPNETComm(); 
                  if (success != true) Trace.WriteLine("StartPNETCommunication failed with error " + DiagObjectNetX.ErrorString);

                 
                  DiagObjectNetX.ErrorString = ""; // clear last error
                  Trace.WriteLine("Now Issue SetNameCommand after start comm.");
                  set_status(GarteDor.Properties.Resources.StartAgain);
                  System.Threading.Thread.Sleep(1000);
                  if (OnlineHandler.SetDCPName(this) == true)
                  {
                      set_status(GarteDor.Properties.Resources.AssignSuccess);
                  }
                  else
                      set_status(GarteDor.Properties.Resources.AssignFailed + "  (internal Error " + DiagObjectNetX.ErrorString + " )");

                  // Stop is issued even after a successful retry, so communication runs only for
                  // the retry.
                  success = OnlineHandler.StopPNETComm();
                  if (success != true)
                  {
                      Trace.WriteLine("StopPNETCommunication  reports Error " + DiagObjectNetX.ErrorStringStopPNETCommunication); ;
                  }
              }
              else
                  set_status(GarteDor.Properties.Resources.AssignFailed + "  (internal Error " + DiagObjectNetX.ErrorString + " )");
          }
          Cursor.Current = null;
      }

      private void statusStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
      {

      }
      
      // handler for 'Logout' button
      private void Logout_Click(object sender, EventArgs e)
      {
          // Same reset as the lost-connection branches: only SelectGateway stays enabled, and the
          // list and edit fields are emptied.
          OnlineHandler.Logout();
          ScanSlaves.Enabled = false;
          SendConf.Enabled = false;
          SelectGateway.Enabled = true;
          Logout.Enabled = false;
          listView1.Items.Clear();
          ResetConfStation();
      }


      /// <summary>
      /// Empties the per-station edit fields and disables them along with the action buttons.
      /// listView1_SelectedIndexChanged_1 turns them back on for a selected row.
      /// </summary>
      private void ResetConfStation()
      {
          ConfStationName.Text = "";
          SelectedStationType.Text = "";
          MACAddress.Text = "";
          IPAddressCombo.Text = "";

          ConfStationName.Enabled = false;
          IPAddressCombo.Enabled = false;
          AssignIPAddress.Enabled = false;
          SetLED.Enabled = false;
          FactoryReset.Enabled = false;

          SendConf.Enabled = false;
          GatewayAddr.Text = "";
          NetworkMaskOfSlave.Text = "";
          GatewayAddr.Enabled = false;
          NetworkMaskOfSlave.Enabled = false;
      }

      // update names, etc
      private void listView1_SelectedIndexChanged_1(object sender, EventArgs e)
      {
          // showing the selected station name in edit box
          if (listView1.SelectedIndices.Count == 1)
          {
              // Only a single selected row is handled, and a deselect leaves the fields as they
              // were. Sub-item indices follow the column order filled in
              // backgroundWorker1_RunWorkerCompleted: 0 name, 1 type, 2 IP, 3 MAC, 7 mask, 8
              // gateway.
              String stationname = listView1.SelectedItems[0].SubItems[0].Text;
              String statiomtype = listView1.SelectedItems[0].SubItems[1].Text;
              String ipaddress = listView1.SelectedItems[0].SubItems[2].Text;
              String macaddr = listView1.SelectedItems[0].SubItems[3].Text;
              String netmask = listView1.SelectedItems[0].SubItems[7].Text;
              String gwyaddr = listView1.SelectedItems[0].SubItems[8].Text;

              SelectedStationType.Text = statiomtype;
              ConfStationName.Text = stationname;
              MACAddress.Text = macaddr;
              // Writing Text shows the scanned address even when it is not one of the project
              // addresses in the drop-down.
              IPAddressCombo.Text = ipaddress;
              GatewayAddr.Text = gwyaddr;
              NetworkMaskOfSlave.Text = netmask;

              ConfStationName.Enabled = true;
              IPAddressCombo.Enabled = true;
              SendConf.Enabled = true;
              AssignIPAddress.Enabled = true;
              SetLED.Enabled = true;
              FactoryReset.Enabled = true;
              GatewayAddr.Enabled = true;
              NetworkMaskOfSlave.Enabled = true;

              // remember zero in ip addr field->this means selct device and choose ip again
              if (ipaddress == "0.0.0.0") bwasZero = true;

              // reset status field
              set_status("");

              // LED state handling
              bool LED_state_available = false;

              // Looks up the LED table by the MAC text just set. The button reads Stop when
              // blinking was last switched on for that device, and Set otherwise, including when
              // the MAC is not in the table.
              for (int i = 0;i<127;i++)
              {
                  if (LedStates[i].MacAddress == MACAddress.Text)
                  {
                      if (LedStates[i].LedState == true)
                          SetLED.Text= GarteDor.Properties.Resources.StopLEDSignal;
                      else
                          SetLED.Text= GarteDor.Properties.Resources.SetLEDSignal;

                      LED_state_available = true;
                      break;
                  }
              }
              if (LED_state_available == false) SetLED.Text = GarteDor.Properties.Resources.SetLEDSignal;

          }

      }  // end of handler
      
      // handler for background thread
      private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
      {
          // Runs on the worker thread, and status updates go through set_status, which invokes
          // onto the UI thread. Clearing the error first means only failures from this scan are
          // seen.
          DiagObjectNetX.ErrorString = ""; // clear last error

          // First try scan without starting Comm.            
          OnlineHandler.InitScanSlaves(couplerIndex); 

          Trace.WriteLine("Now Issue ScanCommand the first time");
          // The first scan runs without touching communication; success or any error other than
          // bus down goes straight to the final status line.
          bool success = OnlineHandler.ScanForSlaves();      

          // only the BUS DOWN case is handled
          // First try StartPNETCommunication
          if (!success && DiagObjectNetX.ErrorString.IndexOf("C0000180") != -1)
          {
              // Bus down (C0000180) is handled in stages. First the user is asked before
              // communication is started and the scan is repeated. If the bus is still down, a
              // minimum configuration is downloaded, communication is restarted, and the scan runs
              // a last time.
              Trace.WriteLine("ScanCommand reports BUS DOWN -> now try first to start communication");
              set_status(GarteDor.Properties.Resources.BusOffError);
              System.Threading.Thread.Sleep(1000);

              // The message box is shown from the worker thread. Cancel returns at once and skips
              // the final found-slaves status; the completion handler still runs.
              DialogResult boxres = MessageBox.Show(GarteDor.Properties.Resources.WarningOnBusOn, GarteDor.Properties.Resources.question, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
              if (boxres == DialogResult.Cancel)
              {
                  set_status(" ");
                  Trace.WriteLine("User canceled the bus scan to avoid BUS_ON ");
                  return;           // user breaks scan procedure
              }


              DiagObjectNetX.ErrorString = ""; // clear last error

              success = OnlineHandler.StartPNETComm();
              if (success != true) Trace.WriteLine("StartPNETCommunication failed with error " + DiagObjectNetX.ErrorString);


              DiagObjectNetX.ErrorString = ""; // clear last error
          
              Trace.WriteLine("Now Issue ScanCommand after start comm.");
              set_status(GarteDor.Properties.Resources.StartAgain);
              System.Threading.Thread.Sleep(1000);
              success = OnlineHandler.ScanForSlaves();

              // A second bus-down result falls back to downloading the minimum configuration.
              if (!success && DiagObjectNetX.ErrorString.IndexOf("C0000180") != -1)
              {
                  // NOT EXPECTED: restart of comm didn't help -> download minimum config
                  Trace.WriteLine("ScanCommand reports BUS DOWN -> now try second to download minimum config");
                  set_status(GarteDor.Properties.Resources.NowDownloading);
                  System.Threading.Thread.Sleep(1000);
                  DiagObjectNetX.ErrorString = ""; // clear last error
                  success = OnlineHandler.DownloadMinimumConfig();
                  if (success != true)
                  {
                      // C0140017 is traced as a warning and the sequence continues; any other
                      // download error ends the scan here.
                      if (DiagObjectNetX.ErrorString.IndexOf("C0140017") != -1)
                      {
                          Trace.WriteLine("SendMinimumConfig  reports Warning (no prob.) " + DiagObjectNetX.ErrorString);
                          set_status(GarteDor.Properties.Resources.ConfigAlreadyLoaded);
                      }
                      else
                      {
                          Trace.WriteLine("SendMinimumConfig  reports Error " + DiagObjectNetX.ErrorString);
                          set_status(GarteDor.Properties.Resources.SendConfigError + DiagObjectNetX.ErrorString);
                          System.Threading.Thread.Sleep(1000);
                          return; // on error do not continue
                      }
                  }

                  // Reached after a successful download or the tolerated warning, before
                  // communication is started again.
                  OnlineHandler.DownloadMinimumConfigEnd(); // close and reopen because of new config                     
          
         
                  set_status(GarteDor.Properties.Resources.StartAgain);
                  System.Threading.Thread.Sleep(1000);
                  DiagObjectNetX.ErrorString = ""; // clear last error
                  success = OnlineHandler.StartPNETComm();
                  // If communication cannot be started, the scan ends without the last attempt and
                  // without the final status.
                  if (success != true)
                  {
                      Trace.WriteLine("StartPNETCommunication  reports Error " + DiagObjectNetX.ErrorString);
                      return; // on error do not continue
                  }

                  Trace.WriteLine("IssueScanCommand last time");
                  set_status(GarteDor.Properties.Resources.StartWithScan);
                  System.Threading.Thread.Sleep(1000);
                  DiagObjectNetX.ErrorString = ""; // clear last error

                  success = OnlineHandler.ScanForSlaves();
                  if (success != true)
                  {
                      Trace.WriteLine("IssueScanCommand last time  reports Error " + DiagObjectNetX.ErrorString);
                      // A bus-down result on this last scan gets its own message, and other errors
                      // append the error string to the status text.
                      if (DiagObjectNetX.ErrorString.IndexOf("C0000180") != -1)
                      {
                          // sometimes this happens in a hierarchical network!
                          // first scan has to be ignored
                          set_status(GarteDor.Properties.Resources.LastScanError);
                      }
                      else set_status(GarteDor.Properties.Resources.LastScanErrorState + DiagObjectNetX.ErrorString);
                  }
                  else
                  {
                      Trace.WriteLine("IssueScanCommand last time  successful");
                  }
                  System.Threading.Thread.Sleep(1000);

                  // Communication is stopped here and again by the outer stop below, so this path
                  // calls StopPNETComm twice.
                  success = OnlineHandler.StopPNETComm();
                  if (success != true)
                  {
                      Trace.WriteLine("StopPNETCommunication  reports Error " + DiagObjectNetX.ErrorStringStopPNETCommunication); ;
                  }
              }
              else
              {
                  Trace.WriteLine(" ScanCommand after start comm. was successful");
                  System.Threading.Thread.Sleep(1000);
              }

              // Reached after the retry scan, whether it succeeded or went through the
              // minimum-config path.
              success = OnlineHandler.StopPNETComm();
              if (success != true)
              {
                  Trace.WriteLine("StopPNETCommunication  reports Error " + DiagObjectNetX.ErrorStringStopPNETCommunication);
              }
          }
          System.Threading.Thread.Sleep(1000);

          // Reports how many indications arrived; a scan that never hit bus down ends here after a
          // single attempt.
          set_status(GarteDor.Properties.Resources.ActualFoundSlaves + DiagObjectNetX.NumOfIndicationsReceived);
      }

      // handler after background thread
      private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
      {

          // fill listview with corresponding slaves found
          if (DiagObjectNetX.NumOfIndicationsReceived > 0)
          {
              // Runs on the UI thread after DoWork returns, including after its early returns.
              // arres is used here only through IPAddrToString for the IP, mask and gateway
              // columns, and it is built once from the first indication's MAC.
              ArrayResolver arres = new ArrayResolver(DiagObjectNetX.ScanIndications[0].MACAddr);

              for (int i = 0; i < DiagObjectNetX.NumOfIndicationsReceived; i++)
              {
                  // Rows follow the order of ScanIndications, and sub-items must be added in
                  // column order, because selection reads them back by index.
                  listView1.Items.Insert(i, DiagObjectNetX.ScanIndications[i].NameofStation);
                  listView1.Items[i].SubItems.Add(DiagObjectNetX.ScanIndications[i].TypeofStation);
                  listView1.Items[i].SubItems.Add(arres.IPAddrToString(DiagObjectNetX.ScanIndications[i].IPAddress));

                  String mymacaddress = "";
                  // Builds the MAC as six upper-case hex pairs joined by dashes, high nibble
                  // first: bytes 0x00 and 0x1A start it as "00-1A-". SetLED_Click stores and
                  // compares this same form in LedStates.
                  mymacaddress = hex2ASCII((byte)(DiagObjectNetX.ScanIndications[i].MACAddr[0] >> 4)).ToString();
                  mymacaddress += hex2ASCII((byte)(DiagObjectNetX.ScanIndications[i].MACAddr[0] & 0xF)).ToString();
                  mymacaddress += '-';
                  mymacaddress += hex2ASCII((byte)(DiagObjectNetX.ScanIndications[i].MACAddr[1] >> 4)).ToString();
                  mymacaddress += hex2ASCII((byte)(DiagObjectNetX.ScanIndications[i].MACAddr[1] & 0xF)).ToString();
                  mymacaddress += '-';
                  mymacaddress += hex2ASCII((byte)(DiagObjectNetX.ScanIndications[i].MACAddr[2] >> 4)).ToString();
                  mymacaddress += hex2ASCII((byte)(DiagObjectNetX.ScanIndications[i].MACAddr[2] & 0xF)).ToString();
                  mymacaddress += '-';
                  mymacaddress += hex2ASCII((byte)(DiagObjectNetX.ScanIndications[i].MACAddr[3] >> 4)).ToString();
                  mymacaddress += hex2ASCII((byte)(DiagObjectNetX.ScanIndications[i].MACAddr[3] & 0xF)).ToString();
                  mymacaddress += '-';
                  mymacaddress += hex2ASCII((byte)(DiagObjectNetX.ScanIndications[i].MACAddr[4] >> 4)).ToString();
                  mymacaddress += hex2ASCII((byte)(DiagObjectNetX.ScanIndications[i].MACAddr[4] & 0xF)).ToString();
                  mymacaddress += '-';
                  mymacaddress += hex2ASCII((byte)(DiagObjectNetX.ScanIndications[i].MACAddr[5] >> 4)).ToString();
                  mymacaddress += hex2ASCII((byte)(DiagObjectNetX.ScanIndications[i].MACAddr[5] & 0xF)).ToString();

                  listView1.Items[i].SubItems.Add(mymacaddress);
                  listView1.Items[i].SubItems.Add(DiagObjectNetX.ScanIndications[i].VendorId.ToString());
                  listView1.Items[i].SubItems.Add(DiagObjectNetX.ScanIndications[i].DeviceId.ToString());
                  listView1.Items[i].SubItems.Add(DiagObjectNetX.ScanIndications[i].DeviceRole.ToString());
                  listView1.Items[i].SubItems.Add(arres.IPAddrToString(DiagObjectNetX.ScanIndications[i].NetMask));
                  listView1.Items[i].SubItems.Add(arres.IPAddrToString(DiagObjectNetX.ScanIndications[i].GwyAddr));
              }

              // Columns are sized to their header text, not to their values.
              listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
              listView1.Enabled = true;
              ScanSlaves.Enabled = true;
          }
          else
          {
              // With no indications the scan button is enabled again, and only a lost connection
              // changes anything else.
              ScanSlaves.Enabled = true;

              if (DiagObjectNetX.ErrorString != "")
              {
                  if (DiagObjectNetX.ErrorString == "lostconnection")
                  {
                      OnlineHandler.Logout();
                      ResetConfStation();
                      listView1.Items.Clear();
                      ScanSlaves.Enabled = false;
                      SendConf.Enabled = false;
                      SelectGateway.Enabled = true;
                      Logout.Enabled = false;
                      set_status(GarteDor.Properties.Resources.ConnectionLost);
                  }
              }
          }


          // Runs for both outcomes: it ends the wait cursor, stops the timer and hides the
          // progress bar.
          Cursor.Current = null;
          timer_progress.Enabled = false;
          progressBar1.Visible = false;
      }

      // just display moving progress bar due to scanning...
      private void timer_progress_Tick(object sender, EventArgs e)
      {
          // With Step 1, each 500 ms tick advances the bar by one unit.
          progressBar1.PerformStep();
      }


      // function for checking valid ip address syntax
      bool CheckIpAdrrString(String IPAddrToCheck)
      {
          string[] separators = { "." };
          byte[] bytebuffer = new byte[4];

          UInt16 i = 0;
          try
          {
              string[] words = IPAddrToCheck.Split(separators, StringSplitOptions.RemoveEmptyEntries);

              if (words.Length < 4)
                  return false;                 // invalid syntax not 4 bytes...

              // convert into bytes
              foreach (string str in words)
              {
                  bytebuffer[i] = System.Convert.ToByte(str, 10);
                  i++;
              }
          }
          catch (Exception)
          {
              return false;
          }
          return true;
      }
     

      String ConvertHexpAddrString(string IPAddrToCheck)
      {
          string retStr;
          // remove brackets and "16#" prefixes, then split at ','
          string IPAddrToCheck1 = IPAddrToCheck.Replace('[', ' ');
          string IPAddrToCheck2 = IPAddrToCheck1.Replace(']', ' ');
          string IPAddrToCheck3 = IPAddrToCheck2.Replace("16#", "");

          string[] separators = { "," };
          byte[] bytebuffer = new byte[4];
          UInt16 i=0;

          try
          {
              string[] words = IPAddrToCheck3.Split(separators, StringSplitOptions.RemoveEmptyEntries);

              if (words.Length < 4)
                  return "0.0.0.0";                 // invalid syntax not 4 bytes...

              retStr = "";
              // convert into bytes
              foreach (string str in words)
              {
                  int tmp = int.Parse(str, System.Globalization.NumberStyles.HexNumber);
                  i++;
                  retStr += tmp.ToString();
                  // A dot follows only the first three values.
                  if (i < 4) retStr += '.';
              }
          }
          catch (Exception)
          {
              return "0.0.0.0";
          }
          return retStr;
      }

      // handler for 'AssignIPAddress' button
      private void AssignIPAddress_Click(object sender, EventArgs e)
      {
          Cursor.Current = Cursors.WaitCursor;

          set_status(GarteDor.Properties.Resources.AssignIpStart);

          // All three fields must pass CheckIpAdrrString before anything is sent. The first
          // invalid one is reported in both the status strip and a message box.
          if (CheckIpAdrrString(IPAddressCombo.Text) == false)
          {
              set_status(GarteDor.Properties.Resources.InvalidIPAddrSyntax);
              MessageBox.Show(GarteDor.Properties.Resources.InvalidIPAddrSyntax);
              return;
          }
          if (CheckIpAdrrString(GatewayAddr.Text) == false)
          {
              set_status(GarteDor.Properties.Resources.InvalidGWYAddrSyntax);
              MessageBox.Show(GarteDor.Properties.Resources.InvalidGWYAddrSyntax);
              return;
          }
          if (CheckIpAdrrString(NetworkMaskOfSlave.Text) == false)
          {
              set_status(GarteDor.Properties.Resources.InvalidNetworkMaskSyntax);
              MessageBox.Show(GarteDor.Properties.Resources.InvalidNetworkMaskSyntax);
              return;
          }

          // bwasZero tells SetIPAddr whether a selected station showed 0.0.0.0. The error string
          // "dipswitch" gets its own message, and any other error is shown as it stands.
          if (OnlineHandler.SetIPAddr(this,bwasZero) == true)
          {
              set_status(GarteDor.Properties.Resources.AssignIPSuccess);
          }
          else
          {
              if (DiagObjectNetX.ErrorString == "dipswitch")
              {
                  set_status(GarteDor.Properties.Resources.DipSwitchZero);
              }
              else
                  set_status(DiagObjectNetX.ErrorString);
          }
          Cursor.Current = null;
      }

      // handler for 'SetLED' button
      private void SetLED_Click(object sender, EventArgs e)
      {
          // check if LED is actually set -> stop with reset LED 
          bool LEDflagisset=false;
          // Finds the selected MAC in the LED table; idx keeps the matching slot so the state can
          // be updated after the online call.
          int idx = 0;
          for (idx = 0; idx < MAX_PNET_SLAVES; idx++)
          {
              if (LedStates[idx].MacAddress == MACAddress.Text)
              {
                  LEDflagisset = true;
                  bLEDFlagisSet = LedStates[idx].LedState;
                  break;            // idx state is from here
              }
          }

          // start/stop action
          if (LEDflagisset && bLEDFlagisSet)
          {
              // do reset state here
              DiagObjectNetX.ErrorString = ""; // clear last error
              // The LED is on for this MAC, so it is reset. The table entry is cleared only when
              // the reset succeeds, but the button text goes back to Set either way.
              if (OnlineHandler.ResetLED(this) == true)
              {
                  set_status(GarteDor.Properties.Resources.ResetLEDSuccess);
                  
                  LedStates[idx].LedState = false;
              }
              else
              {
                  if (DiagObjectNetX.ErrorString == "lostconnection")
                  {
                      OnlineHandler.Logout();
                      listView1.Items.Clear();
                      ResetConfStation();
                      ScanSlaves.Enabled = false;
                      SendConf.Enabled = false;
                      SelectGateway.Enabled = true;
                      Logout.Enabled = false;
                      set_status(GarteDor.Properties.Resources.ConnectionLost);
                  }
                  else
                      set_status(DiagObjectNetX.ErrorString);
              }
              SetLED.Text = GarteDor.Properties.Resources.SetLEDSignal;
          }
          else
          {
              DiagObjectNetX.ErrorString = ""; // clear last error
              // The LED is off or unknown, so it is switched on. The table is marked on whether or
              // not the call succeeded.
              if (OnlineHandler.SetLED(this) == true)
              {
                  set_status(GarteDor.Properties.Resources.SetLEDSuccess);
              }
              else
              {
                  if (DiagObjectNetX.ErrorString == "lostconnection")
                  {
                      OnlineHandler.Logout();
                      listView1.Items.Clear();
                      ResetConfStation();
                      ScanSlaves.Enabled = false;
                      SendConf.Enabled = false;
                      SelectGateway.Enabled = true;
                      Logout.Enabled = false;
                      set_status(GarteDor.Properties.Resources.ConnectionLost);
                  }
                  else
                      set_status(DiagObjectNetX.ErrorString);
              }

              // store Macaddr -> set led true or store it into first free entry
              if (LEDflagisset)
              {
                  LedStates[idx].LedState = true;
              }
              else
              {
                  // A new MAC takes the first entry whose MacAddress is null; when all
                  // MAX_PNET_SLAVES entries are in use, the state is not stored.
                  for (idx = 0; idx < MAX_PNET_SLAVES; idx++) // find next free entry 
                  {
                      if (LedStates[idx].MacAddress == null)
                      {
                          LedStates[idx].LedState = true;
                          LedStates[idx].MacAddress = MACAddress.Text;
                          break;
                      }
                  }
              }
              SetLED.Text = GarteDor.Properties.Resources.StopLEDSignal;
          }

          // The whole table is written back after every click, so the state carries over to the
          // next session.
          SerializeObject(LedStates);
      }

      // handler for 'FactoryReset' button
      private void FactoryReset_Click(object sender, EventArgs e)
      {
          // Calls the reset directly. Failures are handled as in SetLED_Click: a lost connection
          // logs out and resets the page, and other errors are shown as they stand.
          if (OnlineHandler.FactoryReset(this) == true)
          {
              set_status(GarteDor.Properties.Resources.FactoryResetSuccess);
          }
          else
          {
              if (DiagObjectNetX.ErrorString == "lostconnection")
              {
                  OnlineHandler.Logout();
                  listView1.Items.Clear();
                  ResetConfStation();
                  ScanSlaves.Enabled = false;
                  SendConf.Enabled = false;
                  SelectGateway.Enabled = true;
                  Logout.Enabled = false;
                  set_status(GarteDor.Properties.Resources.ConnectionLost);
              }
              else
                  set_status(DiagObjectNetX.ErrorString);
          }
      }

      

      private void ProfinetScanControl_Load(object sender, EventArgs e)
      {

      }



      // Clean up any resources being used.
      protected override void Dispose(bool disposing)
      {
          // components owns the timer and the tooltips created in InitializeComponent; the base
          // class disposes the child controls.
          if (disposing)
          {
              if (components != null)
              {
                  components.Dispose();
              }
          }
          base.Dispose(disposing);
      }

      /// <summary>
      /// Creates the controls, applies their resources and wires the event handlers. The scan and
      /// selection handlers rely on three settings made here: the 500 ms timer interval, the
      /// progress step of 1, and the listView1 column order. The list allows only one selected row
      /// and selects whole rows.
      /// </summary>
      private void InitializeComponent()
      {
          this.components = new System.ComponentModel.Container();
          System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProfinetScanControl));
          this.SelectGateway = new System.Windows.Forms.Button();
          this.ScanSlaves = new System.Windows.Forms.Button();
          this.PNetSlavesList = new System.Windows.Forms.ListView();
          this.label1 = new System.Windows.Forms.Label();
          this.SendConf = new System.Windows.Forms.Button();
          this.Logout = new System.Windows.Forms.Button();
          this.label2 = new System.Windows.Forms.Label();
          this.MACAddress = new System.Windows.Forms.TextBox();
          this.listView1 = new System.Windows.Forms.ListView();
          this.StationName = new System.Windows.Forms.ColumnHeader();
          this.StationType = new System.Windows.Forms.ColumnHeader();
          this.IPAddr = new System.Windows.Forms.ColumnHeader();
          this.MAC_Address = new System.Windows.Forms.ColumnHeader();
          this.VendorID = new System.Windows.Forms.ColumnHeader();
          this.DeviceID = new System.Windows.Forms.ColumnHeader();
          this.DeviceRole = new System.Windows.Forms.ColumnHeader();
          this.NetworkMask = new System.Windows.Forms.ColumnHeader();
          this.GWYAddr = new System.Windows.Forms.ColumnHeader();
          this.timer_progress = new System.Windows.Forms.Timer(this.components);
          this.label3 = new System.Windows.Forms.Label();
          this.SelectedStationType = new System.Windows.Forms.TextBox();
          this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
          this.progressBar1 = new System.Windows.Forms.ProgressBar();
          this.statusStrip1 = new System.Windows.Forms.StatusStrip();
          this.label4 = new System.Windows.Forms.Label();
          this.AssignIPAddress = new System.Windows.Forms.Button();
          this.SetLED = new System.Windows.Forms.Button();
          this.FactoryReset = new System.Windows.Forms.Button();
          this.NetworkMaskOfSlave = new System.Windows.Forms.TextBox();
          this.text55 = new System.Windows.Forms.Label();
          this.GatewayAddr = new System.Windows.Forms.TextBox();
          this.label6 = new System.Windows.Forms.Label();
          this.SelectGatewayTT = new System.Windows.Forms.ToolTip(this.components);
          this.ScanSlavesTT = new System.Windows.Forms.ToolTip(this.components);
          this.ConfStationName = new System.Windows.Forms.ComboBox();
          this.LogoutTT = new System.Windows.Forms.ToolTip(this.components);
          this.AssignStationTT = new System.Windows.Forms.ToolTip(this.components);
          this.AssignIPTT = new System.Windows.Forms.ToolTip(this.components);
          this.SetLedTT = new System.Windows.Forms.ToolTip(this.components);
          this.FactoryResetTT = new System.Windows.Forms.ToolTip(this.components);
          this.ConfStationNameTT = new System.Windows.Forms.ToolTip(this.components);
          this.IPAddressCombo = new System.Windows.Forms.ComboBox();
          this.SuspendLayout();
          // 
          // SelectGateway
          // 
          resources.ApplyResources(this.SelectGateway, "SelectGateway");
          this.SelectGateway.Name = "SelectGateway";
          this.SelectGatewayTT.SetToolTip(this.SelectGateway, resources.GetString("SelectGateway.ToolTip"));
          this.SelectGateway.UseVisualStyleBackColor = true;
          this.SelectGateway.Click += new System.EventHandler(this.SelectGateway_Click);
          // 
          // ScanSlaves
          // 
          resources.ApplyResources(this.ScanSlaves, "ScanSlaves");
          this.ScanSlaves.Name = "ScanSlaves";
          this.ScanSlavesTT.SetToolTip(this.ScanSlaves, resources.GetString("ScanSlaves.ToolTip"));
          this.ScanSlaves.UseVisualStyleBackColor = true;
          this.ScanSlaves.Click += new System.EventHandler(this.ScanSlaves_Click);
          // 
          // PNetSlavesList
          // 
          resources.ApplyResources(this.PNetSlavesList, "PNetSlavesList");
          this.PNetSlavesList.Name = "PNetSlavesList";
          this.PNetSlavesList.UseCompatibleStateImageBehavior = false;
          // 
          // label1
          // 
          resources.ApplyResources(this.label1, "label1");
          this.label1.Name = "label1";
          // 
          // SendConf
          // 
          resources.ApplyResources(this.SendConf, "SendConf");
          this.SendConf.Name = "SendConf";
          this.AssignStationTT.SetToolTip(this.SendConf, resources.GetString("SendConf.ToolTip"));
          this.SendConf.UseVisualStyleBackColor = true;
          this.SendConf.Click += new System.EventHandler(this.SendConf_Click);
          // 
          // Logout
          // 
          resources.ApplyResources(this.Logout, "Logout");
          this.Logout.Name = "Logout";
          this.LogoutTT.SetToolTip(this.Logout, resources.GetString("Logout.ToolTip"));
          this.Logout.UseVisualStyleBackColor = true;
          this.Logout.Click += new System.EventHandler(this.Logout_Click);
          // 
          // label2
          // 
          resources.ApplyResources(this.label2, "label2");
          this.label2.Name = "label2";
          // 
          // MACAddress
          // 
          resources.ApplyResources(this.MACAddress, "MACAddress");
          this.MACAddress.Name = "MACAddress";
          // 
          // listView1
          // 
          this.listView1.Activation = System.Windows.Forms.ItemActivation.OneClick;
          this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.StationName,
            this.StationType,
            this.IPAddr,
            this.MAC_Address,
            this.VendorID,
            this.DeviceID,
            this.DeviceRole,
            this.NetworkMask,
            this.GWYAddr});
          this.listView1.FullRowSelect = true;
          this.listView1.GridLines = true;
          this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
          this.listView1.HideSelection = false;
          resources.ApplyResources(this.listView1, "listView1");
          this.listView1.MultiSelect = false;
          this.listView1.Name = "listView1";
          this.listView1.ShowGroups = false;
          this.listView1.ShowItemToolTips = true;
          this.listView1.UseCompatibleStateImageBehavior = false;
          this.listView1.View = System.Windows.Forms.View.Details;
          this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged_1);
          // 
          // column headers
          // 
          resources.ApplyResources(this.StationName, "StationName");
          resources.ApplyResources(this.StationType, "StationType");
          resources.ApplyResources(this.IPAddr, "IPAddr");
          resources.ApplyResources(this.MAC_Address, "MAC_Address");
          resources.ApplyResources(this.VendorID, "VendorID");
          resources.ApplyResources(this.DeviceID, "DeviceID");
          resources.ApplyResources(this.DeviceRole, "DeviceRole");
          resources.ApplyResources(this.NetworkMask, "NetworkMask");
          resources.ApplyResources(this.GWYAddr, "GWYAddr");
          // 
          // timer_progress
          // 
          this.timer_progress.Interval = 500;
          this.timer_progress.Tick += new System.EventHandler(this.timer_progress_Tick);
          // 
          // label3
          // 
          resources.ApplyResources(this.label3, "label3");
          this.label3.Name = "label3";
          // 
          // SelectedStationType
          // 
          resources.ApplyResources(this.SelectedStationType, "SelectedStationType");
          this.SelectedStationType.Name = "SelectedStationType";
          // 
          // backgroundWorker1
          // 
          this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
          this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
          // 
          // progressBar1
          // 
          resources.ApplyResources(this.progressBar1, "progressBar1");
          this.progressBar1.Name = "progressBar1";
          this.progressBar1.Step = 1;
          // 
          // statusStrip1
          // 
          resources.ApplyResources(this.statusStrip1, "statusStrip1");
          this.statusStrip1.Name = "statusStrip1";
          // 
          // label4
          // 
          resources.ApplyResources(this.label4, "label4");
          this.label4.Name = "label4";
          // 
          // AssignIPAddress
          // 
          resources.ApplyResources(this.AssignIPAddress, "AssignIPAddress");
          this.AssignIPAddress.Name = "AssignIPAddress";
          this.AssignIPTT.SetToolTip(this.AssignIPAddress, resources.GetString("AssignIPAddress.ToolTip"));
          this.AssignIPAddress.UseVisualStyleBackColor = true;
          this.AssignIPAddress.Click += new System.EventHandler(this.AssignIPAddress_Click);
          // 
          // SetLED
          // 
          resources.ApplyResources(this.SetLED, "SetLED");
          this.SetLED.Name = "SetLED";
          this.SetLedTT.SetToolTip(this.SetLED, resources.GetString("SetLED.ToolTip"));
          this.SetLED.UseVisualStyleBackColor = true;
          this.SetLED.Click += new System.EventHandler(this.SetLED_Click);
          // 
          // FactoryReset
          // 
          resources.ApplyResources(this.FactoryReset, "FactoryReset");
          this.FactoryReset.Name = "FactoryReset";
          this.FactoryResetTT.SetToolTip(this.FactoryReset, resources.GetString("FactoryReset.ToolTip"));
          this.FactoryReset.UseVisualStyleBackColor = true;
          this.FactoryReset.Click += new System.EventHandler(this.FactoryReset_Click);
          // 
          // NetworkMaskOfSlave
          // 
          resources.ApplyResources(this.NetworkMaskOfSlave, "NetworkMaskOfSlave");
          this.NetworkMaskOfSlave.Name = "NetworkMaskOfSlave";
          // 
          // text55
          // 
          resources.ApplyResources(this.text55, "text55");
          this.text55.Name = "text55";
          // 
          // GatewayAddr
          // 
          resources.ApplyResources(this.GatewayAddr, "GatewayAddr");
          this.GatewayAddr.Name = "GatewayAddr";
          // 
          // label6
          // 
          resources.ApplyResources(this.label6, "label6");
          this.label6.Name = "label6";
          // 
          // ConfStationName
          // 
          this.ConfStationName.FormattingEnabled = true;
          resources.ApplyResources(this.ConfStationName, "ConfStationName");
          this.ConfStationName.Name = "ConfStationName";
          this.ConfStationNameTT.SetToolTip(this.ConfStationName, resources.GetString("ConfStationName.ToolTip"));
          this.ScanSlavesTT.SetToolTip(this.ConfStationName, resources.GetString("ConfStationName.ToolTip1"));
          // 
          // IPAddressCombo
          // 
          this.IPAddressCombo.FormattingEnabled = true;
          resources.ApplyResources(this.IPAddressCombo, "IPAddressCombo");
          this.IPAddressCombo.Name = "IPAddressCombo";
          // 
          // ProfinetScanControl
          // 
          resources.ApplyResources(this, "$this");
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.Controls.Add(this.IPAddressCombo);
          this.Controls.Add(this.ConfStationName);
          this.Controls.Add(this.GatewayAddr);
          this.Controls.Add(this.label6);
          this.Controls.Add(this.NetworkMaskOfSlave);
          this.Controls.Add(this.text55);
          this.Controls.Add(this.FactoryReset);
          this.Controls.Add(this.SetLED);
          this.Controls.Add(this.AssignIPAddress);
          this.Controls.Add(this.label4);
          this.Controls.Add(this.statusStrip1);
          this.Controls.Add(this.progressBar1);
          this.Controls.Add(this.SelectedStationType);
          this.Controls.Add(this.label3);
          this.Controls.Add(this.listView1);
          this.Controls.Add(this.MACAddress);
          this.Controls.Add(this.label2);
          this.Controls.Add(this.Logout);
          this.Controls.Add(this.SendConf);
          this.Controls.Add(this.label1);
          this.Controls.Add(this.PNetSlavesList);
          this.Controls.Add(this.ScanSlaves);
          this.Controls.Add(this.SelectGateway);
          this.Name = "ProfinetScanControl";
          this.Load += new System.EventHandler(this.ProfinetScanControl_Load);
          this.ResumeLayout(false);
          this.PerformLayout();
      }
      
    }
}
