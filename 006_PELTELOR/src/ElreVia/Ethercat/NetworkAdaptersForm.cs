/*
 * Shows a dialog listing NetworkAdapter objects by MAC address, with the selected adapter's name
 * and description in two labels. The caller fills it with AddAdapter, shows it, then reads
 * GetSelectedAdapter. The cancel button clears the selection before closing, so the result is then
 * null.
 */
using System;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Ethercat
{
    /// <summary>
	/// select from which network adapter the informations read from the config (SII) of the slave devices shall be read
	/// </summary>
    public class NetworkAdaptersForm : Form
    {
        private Label _lblName;
        private ListBox _list;

        private Label label1;
        private Label label2;
        private Button button1;
        private Button _okButton;
        private Label _lblDesc;

        public NetworkAdaptersForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NetworkAdaptersForm));
            this._list = new System.Windows.Forms.ListBox();
            this._lblName = new System.Windows.Forms.Label();
            this._lblDesc = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this._okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _list
            // 
            resources.ApplyResources(this._list, "_list");
            this._list.Name = "_list";
            this._list.SelectedIndexChanged += new System.EventHandler(this._list_SelectedIndexChanged);
            // 
            // _lblName
            // 
            resources.ApplyResources(this._lblName, "_lblName");
            this._lblName.Name = "_lblName";
            // 
            // _lblDesc
            // 
            resources.ApplyResources(this._lblDesc, "_lblDesc");
            this._lblDesc.Name = "_lblDesc";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.button1.Name = "button1";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Name = "_okButton";
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // NetworkAdaptersForm
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.button1;
            this.ControlBox = false;
            this.Controls.Add(this._okButton);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._list);
            this.Controls.Add(this._lblName);
            this.Controls.Add(this._lblDesc);
            this.Name = "NetworkAdaptersForm";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Adds a adapter to the list
        /// </summary>
        /// <param name="adapter">Adapter on the system</param>
        public void AddAdapter(NetworkAdapter adapter)
        {
            _list.Items.Add(adapter);
            // Each add selects the first adapter again, so after the list is filled the first one
            // is preselected.
            _list.SelectedIndex = 0;
        }

        private void _list_SelectedIndexChanged(object sender, EventArgs e)
        {
            // set the description for the adapter if one is available
            if (_list.SelectedIndex != -1)
            {
                _lblDesc.Text = ((NetworkAdapter)_list.SelectedItem).stDescription;
                _lblName.Text = ((NetworkAdapter)_list.SelectedItem).stName;
            }
            else
            {
                // else clear the text
                _lblDesc.Text = "";
                _lblName.Text = "";
            }
        }

        /// <summary>
        /// To get the adapter, which is selected in the list
        /// </summary>
        /// <returns>Selected adapter</returns>
        public NetworkAdapter GetSelectedAdapter()
        {
            return (NetworkAdapter)_list.SelectedItem;
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            Dispose();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Clearing the selection makes GetSelectedAdapter return null and, through the
            // selection handler, empties both labels.
            _list.ClearSelected();
            Dispose();
        }
    }

    /// <summary>
    /// class to combine the description name and the mac address
    /// </summary>
    public class NetworkAdapter
    {
        public string stName;
        public string stDescription;
        public string stMacAddress;

        public override string ToString()
        {
            // The ListBox shows each adapter by this string, so entries appear as their MAC
            // address.
            return stMacAddress;
        }
    }
}
