/*
 * A small fixed-size window of eight check boxes that edits an 8-bit group mask. SetGroups spreads
 * bits 0 to 7 of an integer over boxes 1 to 8, and GetGroups packs the box states back into a
 * value from 0 to 255. The bOK_Done flag records whether the OK button closed the window, so a
 * caller can tell a confirmed edit from a cancelled one before reading GetGroups.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace DRAVEVIO.AC500.DeviceEditor_Couplers
{
    public class PB_Groups_Dlg : System.Windows.Forms.Form
    {
        private System.Windows.Forms.CheckBox chkGroup1;
        private System.Windows.Forms.CheckBox chkGroup2;
        private System.Windows.Forms.CheckBox chkGroup4;
        private System.Windows.Forms.CheckBox chkGroup3;
        private System.Windows.Forms.CheckBox chkGroup8;
        private System.Windows.Forms.CheckBox chkGroup7;
        private System.Windows.Forms.CheckBox chkGroup6;
        private System.Windows.Forms.CheckBox chkGroup5;
        private System.Windows.Forms.Button btnOK;

        /// <summary>
        /// Only btnOK_Click sets this, so it stays false when the window is closed any other way.
        /// </summary>
        public bool bOK_Done = false;
        private System.ComponentModel.IContainer components = null;

        public PB_Groups_Dlg()
        {
            InitializeComponent();
        }

        #region GUI handlers

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Mark the dialog as confirmed and close it.
            this.bOK_Done = true;
            // The flag is set before Close so it is already true while any closing handlers run.
            this.Close();
        }

        #endregion

        #region public methods

        /// <summary>
        /// Bits above 0x80 are ignored; for example 0x105 checks only groups 1 and 3.
        /// </summary>
        public void SetGroups(int iValue)
        {
            this.chkGroup1.Checked = Convert.ToBoolean(iValue & 0x1);
            this.chkGroup2.Checked = Convert.ToBoolean(iValue & 0x2);
            this.chkGroup3.Checked = Convert.ToBoolean(iValue & 0x4);
            this.chkGroup4.Checked = Convert.ToBoolean(iValue & 0x8);
            this.chkGroup5.Checked = Convert.ToBoolean(iValue & 0x10);
            this.chkGroup6.Checked = Convert.ToBoolean(iValue & 0x20);
            this.chkGroup7.Checked = Convert.ToBoolean(iValue & 0x40);
            this.chkGroup8.Checked = Convert.ToBoolean(iValue & 0x80);
        }

        public int GetGroups()
        {
            // Each box lands on its own bit, so the sum equals a bitwise OR; groups 2 and 8
            // checked give 0x2 + 0x80 = 0x82 (130).
            Int32 iTmp = ((Convert.ToInt32(this.chkGroup1.Checked) << 0) & 0x1)
                       + ((Convert.ToInt32(this.chkGroup2.Checked) << 1) & 0x2)
                       + ((Convert.ToInt32(this.chkGroup3.Checked) << 2) & 0x4)
                       + ((Convert.ToInt32(this.chkGroup4.Checked) << 3) & 0x8)
                       + ((Convert.ToInt32(this.chkGroup5.Checked) << 4) & 0x10)
                       + ((Convert.ToInt32(this.chkGroup6.Checked) << 5) & 0x20)
                       + ((Convert.ToInt32(this.chkGroup7.Checked) << 6) & 0x40)
                       + ((Convert.ToInt32(this.chkGroup8.Checked) << 7) & 0x80)
                       ;
            return iTmp;
        }
        #endregion
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Text, position and size of each control come from the form's resources, not from this
        /// method.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PB_Groups_Dlg));
            this.chkGroup1 = new System.Windows.Forms.CheckBox();
            this.chkGroup2 = new System.Windows.Forms.CheckBox();
            this.chkGroup4 = new System.Windows.Forms.CheckBox();
            this.chkGroup3 = new System.Windows.Forms.CheckBox();
            this.chkGroup8 = new System.Windows.Forms.CheckBox();
            this.chkGroup7 = new System.Windows.Forms.CheckBox();
            this.chkGroup6 = new System.Windows.Forms.CheckBox();
            this.chkGroup5 = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // chkGroup1
            // 
            resources.ApplyResources(this.chkGroup1, "chkGroup1");
            this.chkGroup1.Name = "chkGroup1";
            this.chkGroup1.UseVisualStyleBackColor = true;
            // 
            // chkGroup2
            // 
            resources.ApplyResources(this.chkGroup2, "chkGroup2");
            this.chkGroup2.Name = "chkGroup2";
            this.chkGroup2.UseVisualStyleBackColor = true;
            // 
            // chkGroup4
            // 
            resources.ApplyResources(this.chkGroup4, "chkGroup4");
            this.chkGroup4.Name = "chkGroup4";
            this.chkGroup4.UseVisualStyleBackColor = true;
            // 
            // chkGroup3
            // 
            resources.ApplyResources(this.chkGroup3, "chkGroup3");
            this.chkGroup3.Name = "chkGroup3";
            this.chkGroup3.UseVisualStyleBackColor = true;
            // 
            // chkGroup8
            // 
            resources.ApplyResources(this.chkGroup8, "chkGroup8");
            this.chkGroup8.Name = "chkGroup8";
            this.chkGroup8.UseVisualStyleBackColor = true;
            // 
            // chkGroup7
            // 
            resources.ApplyResources(this.chkGroup7, "chkGroup7");
            this.chkGroup7.Name = "chkGroup7";
            this.chkGroup7.UseVisualStyleBackColor = true;
            // 
            // chkGroup6
            // 
            resources.ApplyResources(this.chkGroup6, "chkGroup6");
            this.chkGroup6.Name = "chkGroup6";
            this.chkGroup6.UseVisualStyleBackColor = true;
            // 
            // chkGroup5
            // 
            resources.ApplyResources(this.chkGroup5, "chkGroup5");
            this.chkGroup5.Name = "chkGroup5";
            this.chkGroup5.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // PB_Groups_Dlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.chkGroup8);
            this.Controls.Add(this.chkGroup7);
            this.Controls.Add(this.chkGroup6);
            this.Controls.Add(this.chkGroup5);
            this.Controls.Add(this.chkGroup4);
            this.Controls.Add(this.chkGroup3);
            this.Controls.Add(this.chkGroup2);
            this.Controls.Add(this.chkGroup1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PB_Groups_Dlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
