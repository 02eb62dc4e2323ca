/*
 * Reads and writes EtherCAT FMMU channel settings stored as parameters on a device connector, and
 * provides a dialog for editing one channel. The parameter at ETCConstants.ETC_FMMUPARAADR holds
 * the channel count as a decimal string, and channel n (counting from 1) lives at that id plus n,
 * with one sub-element per field. The static methods of FMMU keep the count and the consecutive
 * ids in step: adding appends at count + 1, and deleting anything but the last channel rebuilds
 * the whole list. FormFMMU moves an ETCStructMMUChannel into its controls with SetFMMU and back
 * out with GetFMMU, and its OK button closes it only when none of its six numeric controls carries
 * an error message.
 */
using System;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.LanguageModel;
using System.Windows.Forms;
using System.Diagnostics;

namespace PELTELOR.ElreVia.Ethercat
{
    /// <summary>
    /// Every member is static and works directly on the connector's HostParameterSet, so each
    /// change is visible to the next call at once.
    /// </summary>
    public abstract class FMMU
    {
        public static int GetNumberofFMMUs(IConnector con)
        {
            // Returns 0 for a null connector, a missing count parameter, an empty value, or text
            // that int.TryParse rejects, because a failed parse leaves result at 0; e.g. "3" gives
            // 3.
            if (con == null) return 0;
            if (!con.HostParameterSet.Contains(ETCConstants.ETC_FMMUPARAADR)) return 0;

            string szChannels = con.HostParameterSet.GetParameter(ETCConstants.ETC_FMMUPARAADR).Value;
            if (szChannels.Length == 0) return 0;
            int result;
            int.TryParse(szChannels, out result);
            return result;
        }
        /// <summary>
        /// Builds an array in which element k comes from parameter id base + k + 1, parsing each
        /// sub-element with the IEC converter. Returns null for a null connector and an empty array
        /// when the count is 0; a missing channel parameter leaves its slot at the default value.
        /// </summary>
        public static ETCStructMMUChannel[] GetFMMUsFromDevice(IConnector con)
        {
            if (con == null) return null;

            int nNumberOfFMMUs = GetNumberofFMMUs(con);
            IConverterFromIEC converterStd = SystemInstances.LanguageModelMgr.GetConverterFromIEC();

            if (nNumberOfFMMUs == 0)
                return new ETCStructMMUChannel[0];

            ETCStructMMUChannel[] FMMU = new ETCStructMMUChannel[nNumberOfFMMUs];
            for (uint i = 1; i <= nNumberOfFMMUs; i++)
            {
                IParameter param = con.HostParameterSet.GetParameter(ETCConstants.ETC_FMMUPARAADR + i);
                if (param != null)
                {
                    ETCStructMMUChannel mmu = new ETCStructMMUChannel();
                    string szValue; 
                    // The global start address is read only when its sub-element is present; every
                    // other sub-element below is indexed without that check.
                    if (param.SubElements.Contains(ETCConstants.ETC_PARAMETER_MMU_GLOBSTARTADR))
                    {
                        szValue = param.SubElements[ETCConstants.ETC_PARAMETER_MMU_GLOBSTARTADR].Value;
			            ConvertHelper.ConvertToUInt32(converterStd, szValue, out mmu.dwGlobStartAdr );
                    }


                    szValue = param.SubElements[ETCConstants.ETC_PARAMETER_MMU_LENGTH].Value;
                    ushort ui;
                    // The ushort local ui receives each 16-bit parse before the value is assigned
                    // to its field.
                    ConvertHelper.ConvertToUInt16(converterStd, szValue, out ui);
                    mmu.uiLength = ui;
                    szValue = param.SubElements[ETCConstants.ETC_PARAMETER_MMU_STARTBIT].Value;
                    ConvertHelper.ConvertToByte(converterStd, szValue, out mmu.byStartBit);
                    szValue = param.SubElements[ETCConstants.ETC_PARAMETER_MMU_ENDBIT].Value;
                    ConvertHelper.ConvertToByte(converterStd, szValue, out mmu.byEndBit);
                    szValue = param.SubElements[ETCConstants.ETC_PARAMETER_MMU_PHYSSTARTADR].Value;
                    ConvertHelper.ConvertToUInt16(converterStd, szValue, out ui);
                    mmu.uiPhysStartAdr = ui;
                    szValue = param.SubElements[ETCConstants.ETC_PARAMETER_MMU_LOGICALSTARTBIT].Value;
                    ConvertHelper.ConvertToByte(converterStd, szValue, out mmu.byLogicalStartBit);
                    szValue = param.SubElements[ETCConstants.ETC_PARAMETER_MMU_ACCESS].Value;
                    ConvertHelper.ConvertToByte(converterStd, szValue, out mmu.byAccess);
                    szValue = param.SubElements[ETCConstants.ETC_PARAMETER_MMU_FLAGS].Value;
                    ConvertHelper.ConvertToUInt16(converterStd, szValue, out ui);
                    mmu.dwFlags = ui;
                    
                    FMMU[i - 1] = mmu;
                }

            }
            return FMMU;
        }
        /// <summary>
        /// Appends a channel after the current last one and raises the count by one; returns false
        /// for a null connector or when 16 channels already exist.
        /// </summary>
        public static bool AddFMMUToDevice(ETCStructMMUChannel mmu, IConnector con)
        {
            if (con == null) return false;
            int nNumberOfFMMUs = GetNumberofFMMUs(con);
            if (nNumberOfFMMUs >= 16) return false;

            IConverterToIEC converterHex = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
            IConverterToIEC converterDez = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Decimal);

            // create new device parameter for FMMU
            IParameterSection2 paramSec = null;
            IParameterSet2 param2 = null;
            IStringTable strTable = null;
            // A failed cast to IParameterSet2 is swallowed, leaving param2 and strTable null.
            try
            {
                param2 = (IParameterSet2)con.HostParameterSet;
                strTable = param2.StringTable;
            }
            catch
            {
            }
            paramSec = SectionHelper.GetOrCreateSection(param2, null, "FMMUs");
            if (paramSec != null)
            {
                IStringRef dummy = strTable.CreateStringRef("", "", "");
                IStringRef kennzText = strTable.CreateStringRef("", "", "FMMU");
                // Next free id: with two channels stored, the new one goes to base + 3, which
                // keeps ids consecutive as GetFMMUsFromDevice expects.
                uint i = ETCConstants.ETC_FMMUPARAADR + (uint)nNumberOfFMMUs + 1;
                IParameter param = param2.AddParameter(i, kennzText, dummy, AccessRight.Read, AccessRight.Read, ChannelType.None, "localTypes:TFMMU", paramSec );
                // format: "GlobStartAdr|Length|StartBit|EndBit|PhysStartAdr|LogicalStartBit|Access|Flags"
                if (param != null)
                {
                    // Both addresses go through the hexadecimal converter and the remaining fields
                    // through the decimal one; GetFMMUsFromDevice parses either form back with its
                    // IEC converter.
                    param.SubElements[ETCConstants.ETC_PARAMETER_MMU_GLOBSTARTADR].Value = converterHex.GetInteger(mmu.dwGlobStartAdr, TypeClass.DWord);
                    param.SubElements[ETCConstants.ETC_PARAMETER_MMU_LENGTH].Value = converterDez.GetInteger(mmu.uiLength, TypeClass.UInt);
                    param.SubElements[ETCConstants.ETC_PARAMETER_MMU_STARTBIT].Value = converterDez.GetInteger(mmu.byStartBit, TypeClass.Byte);
                    param.SubElements[ETCConstants.ETC_PARAMETER_MMU_ENDBIT].Value = converterDez.GetInteger(mmu.byEndBit, TypeClass.Byte);
                    param.SubElements[ETCConstants.ETC_PARAMETER_MMU_PHYSSTARTADR].Value = converterHex.GetInteger(mmu.uiPhysStartAdr, TypeClass.DWord);
                    param.SubElements[ETCConstants.ETC_PARAMETER_MMU_LOGICALSTARTBIT].Value = converterDez.GetInteger(mmu.byLogicalStartBit, TypeClass.Byte);
                    param.SubElements[ETCConstants.ETC_PARAMETER_MMU_ACCESS].Value = converterDez.GetInteger(mmu.byAccess, TypeClass.Byte);
                    param.SubElements[ETCConstants.ETC_PARAMETER_MMU_FLAGS].Value = converterDez.GetInteger(mmu.dwFlags, TypeClass.DWord);
                }
            }


            // update number of FMMUs 
           con.HostParameterSet.GetParameter(ETCConstants.ETC_FMMUPARAADR).Value = (nNumberOfFMMUs + 1).ToString();
            return true;
        }
        /// <summary>
        /// Overwrites the sub-elements of the channel at zero-based position nPos, stored at id
        /// base + nPos + 1; e.g. nPos 0 edits base + 1. The count is left unchanged.
        /// </summary>
        public static bool EditFMMUInDevice(ETCStructMMUChannel mmu, int nPos, IConnector con)
        {
            if (con == null) return false;
            int nNumberOfFMMUs = GetNumberofFMMUs(con);
            // A position past the count, or one with no stored parameter, trips Debug.Assert in
            // debug builds and returns false without writing anything.
            if (nNumberOfFMMUs < nPos)
            {
                Debug.Assert(false); return false;
            }
            if (!con.HostParameterSet.Contains((uint)((int)ETCConstants.ETC_FMMUPARAADR + nPos + 1)))
            {
                Debug.Assert(false); return false;
            }

            IConverterToIEC converterHex = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
            IConverterToIEC converterDez = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Decimal);

            // edit existing device parameter 
            IParameter param = con.HostParameterSet.GetParameter( (uint)((int)ETCConstants.ETC_FMMUPARAADR + nPos + 1) );

            // format: "GlobStartAdr|Length|StartBit|EndBit|PhysStartAdr|LogicalStartBit|Access|Flags"
            param.SubElements[ETCConstants.ETC_PARAMETER_MMU_GLOBSTARTADR].Value = converterHex.GetInteger(mmu.dwGlobStartAdr, TypeClass.DWord);
            param.SubElements[ETCConstants.ETC_PARAMETER_MMU_LENGTH].Value = converterDez.GetInteger(mmu.uiLength, TypeClass.UInt);
            param.SubElements[ETCConstants.ETC_PARAMETER_MMU_STARTBIT].Value = converterDez.GetInteger(mmu.byStartBit, TypeClass.Byte);
            param.SubElements[ETCConstants.ETC_PARAMETER_MMU_ENDBIT].Value = converterDez.GetInteger(mmu.byEndBit, TypeClass.Byte);
            param.SubElements[ETCConstants.ETC_PARAMETER_MMU_PHYSSTARTADR].Value = converterHex.GetInteger(mmu.uiPhysStartAdr, TypeClass.UInt);
            param.SubElements[ETCConstants.ETC_PARAMETER_MMU_LOGICALSTARTBIT].Value = converterDez.GetInteger(mmu.byLogicalStartBit, TypeClass.Byte);
            param.SubElements[ETCConstants.ETC_PARAMETER_MMU_ACCESS].Value = converterHex.GetInteger(mmu.byAccess, TypeClass.Byte);
            param.SubElements[ETCConstants.ETC_PARAMETER_MMU_FLAGS].Value = converterDez.GetInteger(mmu.dwFlags, TypeClass.DWord);

            return true;
        }
        /// <summary>
        /// Removes the channel at zero-based position nPos and keeps the remaining ids consecutive.
        /// </summary>
        public static bool DeleteFMMUFromDevice(int nPos, IConnector con)
        {
            if (con == null) return false;

            // remove MMU parameter
            int nNumberOfFMMUs = GetNumberofFMMUs( con );
            // Fast path for the last channel: only its parameter is dropped, and the stored count
            // is re-read and lowered by one.
            if (nNumberOfFMMUs == nPos + 1)
            {
                con.HostParameterSet.RemoveParameter(ETCConstants.ETC_FMMUPARAADR + (uint)nPos + 1);

                int nChannels = 0;
                int.TryParse(con.HostParameterSet.GetParameter(ETCConstants.ETC_FMMUPARAADR).Value, out nChannels);
                con.HostParameterSet.GetParameter(ETCConstants.ETC_FMMUPARAADR).Value = (nChannels - 1).ToString();

            }
            else
            {
                // Every channel is captured before removal, because the re-adds below read from
                // this array and not from the connector.
                ETCStructMMUChannel[] mmus = GetFMMUsFromDevice(con);

                for (uint i = 0; i < nNumberOfFMMUs; i++)
                {
                    con.HostParameterSet.RemoveParameter(ETCConstants.ETC_FMMUPARAADR + i+ 1);
                }

                // Resetting the count to 0 makes each AddFMMUToDevice call append at the next id
                // again. E.g. with three channels and nPos 0, the second and third come back at
                // base + 1 and base + 2, and the count ends at 2.
                con.HostParameterSet.GetParameter(ETCConstants.ETC_FMMUPARAADR).Value = 0.ToString();

                for (int j = 0; j < nNumberOfFMMUs; j++)
                {
                    if (j != nPos)
                        AddFMMUToDevice(mmus[j], con);
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Dialog for one FMMU channel: SetFMMU loads a channel into the controls, and GetFMMU builds a
    /// channel from them.
    /// </summary>
    public class FormFMMU : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        /// <summary>
        /// Both address controls have Hexadecimal switched on in InitializeComponent.
        /// </summary>
        private PELTELOR.ElreVia.Ethercat.Controls.NumericalHexControl _tbGlobStartAddr;
        private System.Windows.Forms.NumericUpDown _tbLength;
        private System.Windows.Forms.NumericUpDown _tbStartBit;
        private System.Windows.Forms.NumericUpDown _tbEndBit;
        private PELTELOR.ElreVia.Ethercat.Controls.NumericalHexControl _tbPhysStartAddr;
        private System.Windows.Forms.NumericUpDown _tbLogStartBit;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.Label label8;
        /// <summary>
        /// The three check boxes map to bits of byAccess and to dwFlags, as SetFMMU and GetFMMU
        /// show.
        /// </summary>
        private System.Windows.Forms.CheckBox _ckbEnable;
        private System.Windows.Forms.CheckBox _ckbRead;
        private System.Windows.Forms.CheckBox _ckbWrite;
        private System.ComponentModel.IContainer components;
        
        public FormFMMU()
        {
            // The ranges below are set after InitializeComponent, so they replace any limits the
            // designer resources applied.
            InitializeComponent();
            _tbGlobStartAddr.Minimum = new decimal(new int[] {
																 0,
																 0,
																 0,
																 0});
            // The decimal(int[]) layout is low, mid, high, flags; a low word of -1 is 0xFFFFFFFF,
            // so the global address spans the full uint range 0 to 4294967295.
            _tbGlobStartAddr.Maximum = new decimal(new int[] {
																 -1,
																 0,
																 0,
																 0});
            _tbPhysStartAddr.Minimum = new decimal(new int[] {
																 0,
																 0,
																 0,
																 0});
            // The physical address is limited to 0 to 8192, and the length below to 0 to 4096.
            _tbPhysStartAddr.Maximum = new decimal(new int[] {
																 8192,
																 0,
																 0,
																 0});

            _tbLength.Minimum = new decimal(new int[] {
															   0,
															   0,
															   0,
															   0});
            _tbLength.Maximum = new decimal(new int[] {
															   4096,
															   0,
															   0,
															   0});

            
            _tbLogStartBit.Minimum = new decimal(new int[] {
															   0,
															   0,
															   0,
															   0});
            // All three bit-position controls accept only 0 to 7.
            _tbLogStartBit.Maximum = new decimal(new int[] {
															   7,
															   0,
															   0,
															   0});

            _tbStartBit.Minimum = new decimal(new int[] {
															0,
															0,
															0,
															0});
            _tbStartBit.Maximum = new decimal(new int[] {
															7,
															0,
															0,
															0});

            _tbEndBit.Minimum = new decimal(new int[] {
															  0,
															  0,
															  0,
															  0});
            _tbEndBit.Maximum = new decimal(new int[] {
															  7,
															  0,
															  0,
															  0});

        }

        /// <summary>
        /// Disposes the designer container, which owns the ErrorProvider, before the base form
        /// disposes its controls.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {				
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Builds the controls and reads their text and placement from the form's resources. It
        /// makes button1 the accept button, with a Click handler that checks errors, and button2
        /// the cancel button, returning DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormFMMU));
            this._tbGlobStartAddr = new PELTELOR.ElreVia.Ethercat.Controls.NumericalHexControl();
            this._tbLength = new System.Windows.Forms.NumericUpDown();
            this._tbStartBit = new System.Windows.Forms.NumericUpDown();
            this._tbEndBit = new System.Windows.Forms.NumericUpDown();
            this._tbPhysStartAddr = new PELTELOR.ElreVia.Ethercat.Controls.NumericalHexControl();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this._tbLogStartBit = new System.Windows.Forms.NumericUpDown();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this._ckbEnable = new System.Windows.Forms.CheckBox();
            this._ckbRead = new System.Windows.Forms.CheckBox();
            this._ckbWrite = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this._tbGlobStartAddr)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._tbLength)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._tbStartBit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._tbEndBit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._tbPhysStartAddr)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._tbLogStartBit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // _tbGlobStartAddr
            // 
            resources.ApplyResources(this._tbGlobStartAddr, "_tbGlobStartAddr");
            this._tbGlobStartAddr.Hexadecimal = true;
            this.errorProvider.SetIconAlignment(this._tbGlobStartAddr, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_tbGlobStartAddr.IconAlignment"))));
            this._tbGlobStartAddr.Name = "_tbGlobStartAddr";
            // 
            // _tbLength
            // 
            resources.ApplyResources(this._tbLength, "_tbLength");
            this.errorProvider.SetIconAlignment(this._tbLength, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_tbLength.IconAlignment"))));
            this._tbLength.Name = "_tbLength";
            // 
            // _tbStartBit
            // 
            resources.ApplyResources(this._tbStartBit, "_tbStartBit");
            this.errorProvider.SetIconAlignment(this._tbStartBit, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_tbStartBit.IconAlignment"))));
            this._tbStartBit.Name = "_tbStartBit";
            // 
            // _tbEndBit
            // 
            resources.ApplyResources(this._tbEndBit, "_tbEndBit");
            this.errorProvider.SetIconAlignment(this._tbEndBit, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_tbEndBit.IconAlignment"))));
            this._tbEndBit.Name = "_tbEndBit";
            // 
            // _tbPhysStartAddr
            // 
            resources.ApplyResources(this._tbPhysStartAddr, "_tbPhysStartAddr");
            this._tbPhysStartAddr.Hexadecimal = true;
            this.errorProvider.SetIconAlignment(this._tbPhysStartAddr, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_tbPhysStartAddr.IconAlignment"))));
            this._tbPhysStartAddr.Name = "_tbPhysStartAddr";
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
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // _tbLogStartBit
            // 
            resources.ApplyResources(this._tbLogStartBit, "_tbLogStartBit");
            this.errorProvider.SetIconAlignment(this._tbLogStartBit, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("_tbLogStartBit.IconAlignment"))));
            this._tbLogStartBit.Name = "_tbLogStartBit";
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Name = "button2";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            resources.ApplyResources(this.errorProvider, "errorProvider");
            // 
            // _ckbEnable
            // 
            resources.ApplyResources(this._ckbEnable, "_ckbEnable");
            this._ckbEnable.Name = "_ckbEnable";
            // 
            // _ckbRead
            // 
            resources.ApplyResources(this._ckbRead, "_ckbRead");
            this._ckbRead.Name = "_ckbRead";
            // 
            // _ckbWrite
            // 
            resources.ApplyResources(this._ckbWrite, "_ckbWrite");
            this._ckbWrite.Name = "_ckbWrite";
            // 
            // FormFMMU
            // 
            this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.button2;
            this.Controls.Add(this._ckbWrite);
            this.Controls.Add(this._ckbRead);
            this.Controls.Add(this._ckbEnable);
            this.Controls.Add(this._tbGlobStartAddr);
            this.Controls.Add(this._tbLength);
            this.Controls.Add(this._tbStartBit);
            this.Controls.Add(this._tbEndBit);
            this.Controls.Add(this._tbPhysStartAddr);
            this.Controls.Add(this._tbLogStartBit);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label8);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormFMMU";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this._tbGlobStartAddr)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._tbLength)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._tbStartBit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._tbEndBit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._tbPhysStartAddr)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._tbLogStartBit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Assigning a Value outside a control's Minimum to Maximum throws, and the catch swallows
        /// it, so the fields after it in the block are skipped. E.g. a physical address of 0x3000
        /// (12288, above 8192) leaves the length and all three bit controls unchanged.
        /// </summary>
        public void SetFMMU(ETCStructMMUChannel mmu)
        {
            try 
            {
                _tbGlobStartAddr.Value = (decimal)mmu.dwGlobStartAdr;
                _tbPhysStartAddr.Value = (decimal)mmu.uiPhysStartAdr;
                _tbLength.Value = (decimal)mmu.uiLength;
                _tbStartBit.Value = (decimal)mmu.byStartBit;
                _tbEndBit.Value = (decimal)mmu.byEndBit;
                _tbLogStartBit.Value = (decimal)mmu.byLogicalStartBit;
            }
            catch
            {}

            // Bit 0 of byAccess means read and bit 1 means write, so 3 checks both. The boxes are
            // only ever checked here, never cleared, and Enable is checked only when dwFlags is
            // exactly 1.
            if ((mmu.byAccess & 0x01) != 0) _ckbRead.Checked = true;
            if ((mmu.byAccess & 0x02) != 0) _ckbWrite.Checked = true;
            if (mmu.dwFlags == 1) _ckbEnable.Checked = true;

        }
        /// <summary>
        /// Reverses SetFMMU: the two address controls are read through Value and the others through
        /// FormSyncman.Shown. Access starts at 0 and gains bit 0 for read and bit 1 for write, so
        /// both boxes give 3; flags become 1 when enabled and 0 otherwise. An exception inside the
        /// block is swallowed, and the partly filled value is returned.
        /// </summary>
        public ETCStructMMUChannel GetFMMU()
        {
            ETCStructMMUChannel mmu = new ETCStructMMUChannel();
            try
            {
                mmu.dwGlobStartAdr = (uint)_tbGlobStartAddr.Value;
                mmu.uiLength = (uint)FormSyncman.Shown(_tbLength);
                mmu.byStartBit = (byte)FormSyncman.Shown(_tbStartBit);
                mmu.byEndBit = (byte)FormSyncman.Shown(_tbEndBit);
                mmu.uiPhysStartAdr = (uint)_tbPhysStartAddr.Value;
                mmu.byLogicalStartBit = (byte)FormSyncman.Shown(_tbLogStartBit);
                mmu.byAccess = 0;
                mmu.dwFlags = 0;
                if (_ckbRead.Checked) mmu.byAccess |= 0x01;
                if (_ckbWrite.Checked) mmu.byAccess |= 0x02;
                if (_ckbEnable.Checked) mmu.dwFlags = 1;
            }
            catch
            {}
            return mmu;
        }

        /// <summary>
        /// Closes with OK only when none of the six numeric controls has an error message;
        /// otherwise the dialog stays open with the errors shown.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            Control[] echecked = new Control[]
				{
					_tbGlobStartAddr, _tbLength, _tbStartBit, _tbEndBit, _tbPhysStartAddr, _tbLogStartBit
				};
            bool bError = false;
            for (int i = 0; i < echecked.Length; i++)
            {
                string szError = errorProvider.GetError(echecked[i]);
                if (szError != "")
                {
                    bError = true;
                    // HACK: Bug im ErrorProvider, löschen/wieder einfügen behebt dies
                    errorProvider.SetError(echecked[i], null);
                    errorProvider.SetError(echecked[i], szError);
                }
            }

            if (!bError)
            {
                this.Close();
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            }
        }

        
    }
}
