namespace DRAVEVIO.AC500.DeviceEditor_Couplers
{
    partial class CANSlave_Control
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CANSlave_Control));
            this.lblNodeReset = new System.Windows.Forms.Label();
            this.chkNodeReset = new System.Windows.Forms.CheckBox();
            this.chkCheckNode = new System.Windows.Forms.CheckBox();
            this.lblCheckNode = new System.Windows.Forms.Label();
            this.chkConfigSyncCobID = new System.Windows.Forms.CheckBox();
            this.lblConfigSyncCobID = new System.Windows.Forms.Label();
            this.chkConfigGuard = new System.Windows.Forms.CheckBox();
            this.lblConfigGuard = new System.Windows.Forms.Label();
            this.chkInitiatePDO = new System.Windows.Forms.CheckBox();
            this.lblInitiatePDO = new System.Windows.Forms.Label();
            this.chkStartNode = new System.Windows.Forms.CheckBox();
            this.lblStartNode = new System.Windows.Forms.Label();
            this.chkConfigDownload = new System.Windows.Forms.CheckBox();
            this.lblConfigDownload = new System.Windows.Forms.Label();
            this.chkConfigEmcyCobID = new System.Windows.Forms.CheckBox();
            this.lblConfigEmcyCobID = new System.Windows.Forms.Label();
            this.lblPowerOn = new System.Windows.Forms.Label();
            this.lblPdoTransfer = new System.Windows.Forms.Label();
            this.chkNodeActive = new System.Windows.Forms.CheckBox();
            this.lblNodeResetColor = new System.Windows.Forms.Label();
            this.lblCheckNodeColor = new System.Windows.Forms.Label();
            this.lblConfigGuardColor = new System.Windows.Forms.Label();
            this.lblConfigEmcyCobIDColor = new System.Windows.Forms.Label();
            this.lblConfigSyncCobIDColor = new System.Windows.Forms.Label();
            this.lblInitiatePDOColor = new System.Windows.Forms.Label();
            this.lblStartNodeColor = new System.Windows.Forms.Label();
            this.lblConfigDownloadColor = new System.Windows.Forms.Label();
            this.lblProfile = new System.Windows.Forms.Label();
            this.txtProfile = new NumericTextBox();
            this.txtType = new NumericTextBox();
            this.lblType = new System.Windows.Forms.Label();
            this.gbxNodeBootUp = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.excludeNodeReset = new ExcludeBootUpNode();
            this.excludeCheckNode = new ExcludeBootUpNode();
            this.excludeConfigGuard = new ExcludeBootUpNode();
            this.excludeConfigSyncCobID = new ExcludeBootUpNode();
            this.excludeConfigEmcyCobID = new ExcludeBootUpNode();
            this.excludeConfigDownload = new ExcludeBootUpNode();
            this.excludeStartNode = new ExcludeBootUpNode();
            this.excludeInitiatePDO = new ExcludeBootUpNode();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.gbxNodeBootUp.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblNodeReset
            // 
            resources.ApplyResources(this.lblNodeReset, "lblNodeReset");
            this.lblNodeReset.Name = "lblNodeReset";
            this.lblNodeReset.Click += new System.EventHandler(this.lblNodeReset_Click);
            // 
            // chkNodeReset
            // 
            resources.ApplyResources(this.chkNodeReset, "chkNodeReset");
            this.chkNodeReset.Name = "chkNodeReset";
            this.chkNodeReset.UseVisualStyleBackColor = true;
            this.chkNodeReset.CheckedChanged += new System.EventHandler(this.chkNodeReset_CheckedChanged);
            // 
            // chkCheckNode
            // 
            resources.ApplyResources(this.chkCheckNode, "chkCheckNode");
            this.chkCheckNode.Name = "chkCheckNode";
            this.chkCheckNode.UseVisualStyleBackColor = true;
            this.chkCheckNode.CheckedChanged += new System.EventHandler(this.chkCheckNode_CheckedChanged);
            // 
            // lblCheckNode
            // 
            resources.ApplyResources(this.lblCheckNode, "lblCheckNode");
            this.lblCheckNode.Name = "lblCheckNode";
            this.lblCheckNode.Click += new System.EventHandler(this.lblCheckNode_Click);
            // 
            // chkConfigSyncCobID
            // 
            resources.ApplyResources(this.chkConfigSyncCobID, "chkConfigSyncCobID");
            this.chkConfigSyncCobID.Name = "chkConfigSyncCobID";
            this.chkConfigSyncCobID.UseVisualStyleBackColor = true;
            this.chkConfigSyncCobID.CheckedChanged += new System.EventHandler(this.chkConfigSyncCobID_CheckedChanged);
            // 
            // lblConfigSyncCobID
            // 
            resources.ApplyResources(this.lblConfigSyncCobID, "lblConfigSyncCobID");
            this.lblConfigSyncCobID.Name = "lblConfigSyncCobID";
            this.lblConfigSyncCobID.Click += new System.EventHandler(this.lblConfigSyncCobID_Click);
            // 
            // chkConfigGuard
            // 
            resources.ApplyResources(this.chkConfigGuard, "chkConfigGuard");
            this.chkConfigGuard.Name = "chkConfigGuard";
            this.chkConfigGuard.UseVisualStyleBackColor = true;
            this.chkConfigGuard.CheckedChanged += new System.EventHandler(this.chkConfigGuard_CheckedChanged);
            // 
            // lblConfigGuard
            // 
            resources.ApplyResources(this.lblConfigGuard, "lblConfigGuard");
            this.lblConfigGuard.Name = "lblConfigGuard";
            this.lblConfigGuard.Click += new System.EventHandler(this.lblConfigGuard_Click);
            // 
            // chkInitiatePDO
            // 
            resources.ApplyResources(this.chkInitiatePDO, "chkInitiatePDO");
            this.chkInitiatePDO.Name = "chkInitiatePDO";
            this.chkInitiatePDO.UseVisualStyleBackColor = true;
            this.chkInitiatePDO.CheckedChanged += new System.EventHandler(this.chkInitiatePDO_CheckedChanged);
            // 
            // lblInitiatePDO
            // 
            resources.ApplyResources(this.lblInitiatePDO, "lblInitiatePDO");
            this.lblInitiatePDO.Name = "lblInitiatePDO";
            this.lblInitiatePDO.Click += new System.EventHandler(this.lblInitiatePDO_Click);
            // 
            // chkStartNode
            // 
            resources.ApplyResources(this.chkStartNode, "chkStartNode");
            this.chkStartNode.Name = "chkStartNode";
            this.chkStartNode.UseVisualStyleBackColor = true;
            this.chkStartNode.CheckedChanged += new System.EventHandler(this.chkStartNode_CheckedChanged);
            // 
            // lblStartNode
            // 
            resources.ApplyResources(this.lblStartNode, "lblStartNode");
            this.lblStartNode.Name = "lblStartNode";
            this.lblStartNode.Click += new System.EventHandler(this.lblStartNode_Click);
            // 
            // chkConfigDownload
            // 
            resources.ApplyResources(this.chkConfigDownload, "chkConfigDownload");
            this.chkConfigDownload.Name = "chkConfigDownload";
            this.chkConfigDownload.UseVisualStyleBackColor = true;
            this.chkConfigDownload.CheckedChanged += new System.EventHandler(this.chkConfigDownload_CheckedChanged);
            // 
            // lblConfigDownload
            // 
            resources.ApplyResources(this.lblConfigDownload, "lblConfigDownload");
            this.lblConfigDownload.Name = "lblConfigDownload";
            this.lblConfigDownload.Click += new System.EventHandler(this.lblConfigDownload_Click);
            // 
            // chkConfigEmcyCobID
            // 
            resources.ApplyResources(this.chkConfigEmcyCobID, "chkConfigEmcyCobID");
            this.chkConfigEmcyCobID.Name = "chkConfigEmcyCobID";
            this.chkConfigEmcyCobID.UseVisualStyleBackColor = true;
            this.chkConfigEmcyCobID.CheckedChanged += new System.EventHandler(this.chkConfigEmcyCobID_CheckedChanged);
            // 
            // lblConfigEmcyCobID
            // 
            resources.ApplyResources(this.lblConfigEmcyCobID, "lblConfigEmcyCobID");
            this.lblConfigEmcyCobID.Name = "lblConfigEmcyCobID";
            this.lblConfigEmcyCobID.Click += new System.EventHandler(this.lblConfigEmcyCobID_Click);
            // 
            // lblPowerOn
            // 
            resources.ApplyResources(this.lblPowerOn, "lblPowerOn");
            this.lblPowerOn.Name = "lblPowerOn";
            // 
            // lblPdoTransfer
            // 
            resources.ApplyResources(this.lblPdoTransfer, "lblPdoTransfer");
            this.lblPdoTransfer.Name = "lblPdoTransfer";
            // 
            // chkNodeActive
            // 
            resources.ApplyResources(this.chkNodeActive, "chkNodeActive");
            this.chkNodeActive.Name = "chkNodeActive";
            this.chkNodeActive.UseVisualStyleBackColor = true;
            this.chkNodeActive.CheckedChanged += new System.EventHandler(this.chkNodeActive_CheckedChanged);
            // 
            // lblNodeResetColor
            // 
            this.lblNodeResetColor.BackColor = System.Drawing.SystemColors.InactiveCaption;
            resources.ApplyResources(this.lblNodeResetColor, "lblNodeResetColor");
            this.lblNodeResetColor.Name = "lblNodeResetColor";
            // 
            // lblCheckNodeColor
            // 
            this.lblCheckNodeColor.BackColor = System.Drawing.SystemColors.InactiveCaption;
            resources.ApplyResources(this.lblCheckNodeColor, "lblCheckNodeColor");
            this.lblCheckNodeColor.Name = "lblCheckNodeColor";
            // 
            // lblConfigGuardColor
            // 
            this.lblConfigGuardColor.BackColor = System.Drawing.SystemColors.InactiveCaption;
            resources.ApplyResources(this.lblConfigGuardColor, "lblConfigGuardColor");
            this.lblConfigGuardColor.Name = "lblConfigGuardColor";
            // 
            // lblConfigEmcyCobIDColor
            // 
            this.lblConfigEmcyCobIDColor.BackColor = System.Drawing.SystemColors.InactiveCaption;
            resources.ApplyResources(this.lblConfigEmcyCobIDColor, "lblConfigEmcyCobIDColor");
            this.lblConfigEmcyCobIDColor.Name = "lblConfigEmcyCobIDColor";
            // 
            // lblConfigSyncCobIDColor
            // 
            this.lblConfigSyncCobIDColor.BackColor = System.Drawing.SystemColors.InactiveCaption;
            resources.ApplyResources(this.lblConfigSyncCobIDColor, "lblConfigSyncCobIDColor");
            this.lblConfigSyncCobIDColor.Name = "lblConfigSyncCobIDColor";
            // 
            // lblInitiatePDOColor
            // 
            this.lblInitiatePDOColor.BackColor = System.Drawing.SystemColors.InactiveCaption;
            resources.ApplyResources(this.lblInitiatePDOColor, "lblInitiatePDOColor");
            this.lblInitiatePDOColor.Name = "lblInitiatePDOColor";
            // 
            // lblStartNodeColor
            // 
            this.lblStartNodeColor.BackColor = System.Drawing.SystemColors.InactiveCaption;
            resources.ApplyResources(this.lblStartNodeColor, "lblStartNodeColor");
            this.lblStartNodeColor.Name = "lblStartNodeColor";
            // 
            // lblConfigDownloadColor
            // 
            this.lblConfigDownloadColor.BackColor = System.Drawing.SystemColors.InactiveCaption;
            resources.ApplyResources(this.lblConfigDownloadColor, "lblConfigDownloadColor");
            this.lblConfigDownloadColor.Name = "lblConfigDownloadColor";
            // 
            // lblProfile
            // 
            resources.ApplyResources(this.lblProfile, "lblProfile");
            this.lblProfile.Name = "lblProfile";
            // 
            // txtProfile
            // 
            resources.ApplyResources(this.txtProfile, "txtProfile");
            this.txtProfile.Name = "txtProfile";
            this.txtProfile.Leave += new System.EventHandler(this.txtProfile_Leave);
            // 
            // txtType
            // 
            resources.ApplyResources(this.txtType, "txtType");
            this.txtType.Name = "txtType";
            this.txtType.Leave += new System.EventHandler(this.txtType_Leave);
            // 
            // lblType
            // 
            resources.ApplyResources(this.lblType, "lblType");
            this.lblType.Name = "lblType";
            // 
            // gbxNodeBootUp
            // 
            this.gbxNodeBootUp.Controls.Add(this.label5);
            this.gbxNodeBootUp.Controls.Add(this.label4);
            this.gbxNodeBootUp.Controls.Add(this.label3);
            this.gbxNodeBootUp.Controls.Add(this.lblPowerOn);
            this.gbxNodeBootUp.Controls.Add(this.txtType);
            this.gbxNodeBootUp.Controls.Add(this.chkNodeReset);
            this.gbxNodeBootUp.Controls.Add(this.lblType);
            this.gbxNodeBootUp.Controls.Add(this.chkCheckNode);
            this.gbxNodeBootUp.Controls.Add(this.txtProfile);
            this.gbxNodeBootUp.Controls.Add(this.chkConfigGuard);
            this.gbxNodeBootUp.Controls.Add(this.lblProfile);
            this.gbxNodeBootUp.Controls.Add(this.chkConfigSyncCobID);
            this.gbxNodeBootUp.Controls.Add(this.lblInitiatePDO);
            this.gbxNodeBootUp.Controls.Add(this.chkConfigEmcyCobID);
            this.gbxNodeBootUp.Controls.Add(this.lblStartNode);
            this.gbxNodeBootUp.Controls.Add(this.chkConfigDownload);
            this.gbxNodeBootUp.Controls.Add(this.lblConfigDownload);
            this.gbxNodeBootUp.Controls.Add(this.chkStartNode);
            this.gbxNodeBootUp.Controls.Add(this.lblConfigEmcyCobID);
            this.gbxNodeBootUp.Controls.Add(this.chkInitiatePDO);
            this.gbxNodeBootUp.Controls.Add(this.lblConfigSyncCobID);
            this.gbxNodeBootUp.Controls.Add(this.lblPdoTransfer);
            this.gbxNodeBootUp.Controls.Add(this.lblConfigGuard);
            this.gbxNodeBootUp.Controls.Add(this.lblCheckNode);
            this.gbxNodeBootUp.Controls.Add(this.lblNodeReset);
            this.gbxNodeBootUp.Controls.Add(this.lblInitiatePDOColor);
            this.gbxNodeBootUp.Controls.Add(this.lblCheckNodeColor);
            this.gbxNodeBootUp.Controls.Add(this.lblStartNodeColor);
            this.gbxNodeBootUp.Controls.Add(this.lblConfigGuardColor);
            this.gbxNodeBootUp.Controls.Add(this.lblConfigDownloadColor);
            this.gbxNodeBootUp.Controls.Add(this.lblConfigSyncCobIDColor);
            this.gbxNodeBootUp.Controls.Add(this.lblConfigEmcyCobIDColor);
            this.gbxNodeBootUp.Controls.Add(this.lblNodeResetColor);
            this.gbxNodeBootUp.Controls.Add(this.excludeNodeReset);
            this.gbxNodeBootUp.Controls.Add(this.excludeCheckNode);
            this.gbxNodeBootUp.Controls.Add(this.excludeConfigGuard);
            this.gbxNodeBootUp.Controls.Add(this.excludeConfigSyncCobID);
            this.gbxNodeBootUp.Controls.Add(this.excludeConfigEmcyCobID);
            this.gbxNodeBootUp.Controls.Add(this.excludeConfigDownload);
            this.gbxNodeBootUp.Controls.Add(this.excludeStartNode);
            this.gbxNodeBootUp.Controls.Add(this.excludeInitiatePDO);
            this.gbxNodeBootUp.Controls.Add(this.label1);
            this.gbxNodeBootUp.Controls.Add(this.label2);
            resources.ApplyResources(this.gbxNodeBootUp, "gbxNodeBootUp");
            this.gbxNodeBootUp.Name = "gbxNodeBootUp";
            this.gbxNodeBootUp.TabStop = false;
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // excludeNodeReset
            // 
            this.excludeNodeReset.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.excludeNodeReset, "excludeNodeReset");
            this.excludeNodeReset.MaximumSize = new System.Drawing.Size(85, 76);
            this.excludeNodeReset.MinimumSize = new System.Drawing.Size(85, 76);
            this.excludeNodeReset.Name = "excludeNodeReset";
            // 
            // excludeCheckNode
            // 
            this.excludeCheckNode.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.excludeCheckNode, "excludeCheckNode");
            this.excludeCheckNode.MaximumSize = new System.Drawing.Size(85, 76);
            this.excludeCheckNode.MinimumSize = new System.Drawing.Size(85, 76);
            this.excludeCheckNode.Name = "excludeCheckNode";
            // 
            // excludeConfigGuard
            // 
            this.excludeConfigGuard.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.excludeConfigGuard, "excludeConfigGuard");
            this.excludeConfigGuard.MaximumSize = new System.Drawing.Size(85, 76);
            this.excludeConfigGuard.MinimumSize = new System.Drawing.Size(85, 76);
            this.excludeConfigGuard.Name = "excludeConfigGuard";
            // 
            // excludeConfigSyncCobID
            // 
            this.excludeConfigSyncCobID.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.excludeConfigSyncCobID, "excludeConfigSyncCobID");
            this.excludeConfigSyncCobID.MaximumSize = new System.Drawing.Size(85, 76);
            this.excludeConfigSyncCobID.MinimumSize = new System.Drawing.Size(85, 76);
            this.excludeConfigSyncCobID.Name = "excludeConfigSyncCobID";
            // 
            // excludeConfigEmcyCobID
            // 
            this.excludeConfigEmcyCobID.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.excludeConfigEmcyCobID, "excludeConfigEmcyCobID");
            this.excludeConfigEmcyCobID.MaximumSize = new System.Drawing.Size(85, 76);
            this.excludeConfigEmcyCobID.MinimumSize = new System.Drawing.Size(85, 76);
            this.excludeConfigEmcyCobID.Name = "excludeConfigEmcyCobID";
            // 
            // excludeConfigDownload
            // 
            this.excludeConfigDownload.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.excludeConfigDownload, "excludeConfigDownload");
            this.excludeConfigDownload.MaximumSize = new System.Drawing.Size(85, 76);
            this.excludeConfigDownload.MinimumSize = new System.Drawing.Size(85, 76);
            this.excludeConfigDownload.Name = "excludeConfigDownload";
            // 
            // excludeStartNode
            // 
            this.excludeStartNode.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.excludeStartNode, "excludeStartNode");
            this.excludeStartNode.MaximumSize = new System.Drawing.Size(85, 76);
            this.excludeStartNode.MinimumSize = new System.Drawing.Size(85, 76);
            this.excludeStartNode.Name = "excludeStartNode";
            // 
            // excludeInitiatePDO
            // 
            this.excludeInitiatePDO.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.excludeInitiatePDO, "excludeInitiatePDO");
            this.excludeInitiatePDO.MaximumSize = new System.Drawing.Size(85, 76);
            this.excludeInitiatePDO.MinimumSize = new System.Drawing.Size(85, 76);
            this.excludeInitiatePDO.Name = "excludeInitiatePDO";
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // CANSlave_Control
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbxNodeBootUp);
            this.Controls.Add(this.chkNodeActive);
            this.Name = "CANSlave_Control";
            this.gbxNodeBootUp.ResumeLayout(false);
            this.gbxNodeBootUp.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblNodeReset;
        private System.Windows.Forms.CheckBox chkNodeReset;
        private System.Windows.Forms.CheckBox chkCheckNode;
        private System.Windows.Forms.Label lblCheckNode;
        private System.Windows.Forms.CheckBox chkConfigSyncCobID;
        private System.Windows.Forms.Label lblConfigSyncCobID;
        private System.Windows.Forms.CheckBox chkConfigGuard;
        private System.Windows.Forms.Label lblConfigGuard;
        private System.Windows.Forms.CheckBox chkInitiatePDO;
        private System.Windows.Forms.Label lblInitiatePDO;
        private System.Windows.Forms.CheckBox chkStartNode;
        private System.Windows.Forms.Label lblStartNode;
        private System.Windows.Forms.CheckBox chkConfigDownload;
        private System.Windows.Forms.Label lblConfigDownload;
        private System.Windows.Forms.CheckBox chkConfigEmcyCobID;
        private System.Windows.Forms.Label lblConfigEmcyCobID;
        private System.Windows.Forms.Label lblPowerOn;
        private System.Windows.Forms.Label lblPdoTransfer;
        private System.Windows.Forms.CheckBox chkNodeActive;
        private System.Windows.Forms.Label lblNodeResetColor;
        private System.Windows.Forms.Label lblCheckNodeColor;
        private System.Windows.Forms.Label lblConfigGuardColor;
        private System.Windows.Forms.Label lblConfigEmcyCobIDColor;
        private System.Windows.Forms.Label lblConfigSyncCobIDColor;
        private System.Windows.Forms.Label lblInitiatePDOColor;
        private System.Windows.Forms.Label lblStartNodeColor;
        private System.Windows.Forms.Label lblConfigDownloadColor;
        private System.Windows.Forms.Label lblProfile;
        private NumericTextBox txtProfile;
        private NumericTextBox txtType;
        private System.Windows.Forms.Label lblType;
        private System.Windows.Forms.GroupBox gbxNodeBootUp;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private ExcludeBootUpNode excludeNodeReset;
        private ExcludeBootUpNode excludeCheckNode;
        private ExcludeBootUpNode excludeConfigGuard;
        private ExcludeBootUpNode excludeConfigSyncCobID;
        private ExcludeBootUpNode excludeConfigEmcyCobID;
        private ExcludeBootUpNode excludeConfigDownload;
        private ExcludeBootUpNode excludeStartNode;
        private ExcludeBootUpNode excludeInitiatePDO;
        private System.Windows.Forms.ToolTip toolTips;
    }
}
