/*
 * Modal dialog that asks for a file name and a 32-bit password shown in hexadecimal; OK and Cancel
 * close it with the matching DialogResult, and the caller then reads FileName and Password.
 */
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Ethercat
{
    public class FileUpDownloadForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Button _btOk;
        private Button _btCancel;
        private Label label1;
        private Label label2;
        private NumericUpDown _numPassword;
        private TextBox _tbString;

        // Constructor
        public FileUpDownloadForm()
        {
            // Runs first, so the range and value set below replace the designer's start value of
            // 10.
            InitializeComponent();
            _numPassword.Minimum = 0;
            _numPassword.Maximum = 0xFFFFFFFF;
            // The arrow keys step by 0x100, e.g. from 0x0 to 0x100.
            _numPassword.Increment = 0x00000100;
            _numPassword.Value = 0;
        }

        // propeties
        internal string FileName
        {
            get { return _tbString.Text;  }
            set { _tbString.Text = value; }
        }

        internal uint Password
        {
            // Maximum keeps Value within the uint range, so the cast fits; if the conversion
            // fails, 0 is returned.
            get { try { return (uint)_numPassword.Value;}
                catch{}
                return 0; ; }
            set { try { _numPassword.Value = (decimal)value; }
                catch { } }
        }

        #region Methods
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileUpDownloadForm));
            _btOk = new Button();
            _btCancel = new Button();
            label1 = new Label();
            label2 = new Label();
            _numPassword = new NumericUpDown();
            _tbString = new TextBox();
            ((System.ComponentModel.ISupportInitialize)(_numPassword)).BeginInit();
            SuspendLayout();
            //
            // _btOk
            //
            resources.ApplyResources(_btOk, "_btOk");
            _btOk.DialogResult = DialogResult.OK;
            _btOk.Name = "_btOk";
            _btOk.UseVisualStyleBackColor = true;
            //
            // _btCancel
            //
            resources.ApplyResources(_btCancel, "_btCancel");
            _btCancel.DialogResult = DialogResult.Cancel;
            _btCancel.Name = "_btCancel";
            _btCancel.UseVisualStyleBackColor = true;
            //
            // label1
            //
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            //
            // label2
            //
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            //
            // _numPassword
            //
            _numPassword.Hexadecimal = true;
            resources.ApplyResources(_numPassword, "_numPassword");
            _numPassword.Name = "_numPassword";
            _numPassword.Value = new decimal(new int[] { 10, 0, 0, 0 });
            //
            // _tbString
            //
            resources.ApplyResources(_tbString, "_tbString");
            _tbString.Name = "_tbString";
            //
            // FileUpDownloadForm
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(_tbString);
            Controls.Add(_numPassword);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(_btCancel);
            Controls.Add(_btOk);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FileUpDownloadForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(_numPassword)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion // Methods
    }
}
