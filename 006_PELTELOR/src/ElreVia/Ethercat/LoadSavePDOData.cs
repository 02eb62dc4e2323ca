/*
 * Moves EtherCAT PDO descriptions between a connector's host parameter set and an ArrayList of
 * PDOITEM objects. LoadDataFromConfig walks the RX slots and then the TX slots, and AddData turns
 * each slot, its exclude parameter and its entry and info parameters into one item. Saving runs
 * from AddPDOItem or EditPDOItem into AddConfigData, which writes the slot header and then calls
 * UpdateExcludes or DeleteExcludes and then AddAndUpdateEntries. Slot, exclude and entry ids are
 * all derived from a direction base plus the slot index times ETX_RXPDO_INCREMENT plus a small
 * offset. The slot counts live in the ETC_NORXPDO and ETC_NOTXPDO parameters, which adding and
 * deleting keep in step with the slots.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.LanguageModel;
using System.Collections;
using PELTELOR.ElreVia.Ethercat;
using _3S.CoDeSys.EthercatModularDevice;

namespace PELTELOR.ElreVia.Ethercat
{
	#region LoadSavePDOData

	public partial class LoadSavePDOData
	{
		#region PUBLIC Methods 

		/// <summary>
		/// Returns the named sub-element of father, or null when father has no sub-elements or when
		/// the indexer throws for any reason, such as an unknown identifier; only a null father
		/// raises an exception.
		/// </summary>
		public IDataElement GetComponent(IDataElement father,  string identifier) {
            if (father == null) throw new ArgumentNullException("father");

			if (father.HasSubElements)
			{
				try
				{ 
					return father.SubElements[identifier];
				} 
				catch {} 
			}
			return null;
		}
		/// <summary>
		/// Builds one PDOITEM from the slot parameter PDOParams and appends it to PDOItems. lId is
		/// the slot's own id: lId + 1 holds the excludes and lId + 2 onward holds the entry data.
		/// lInfoID is the matching info base, and lInfoID + 2 onward holds entry names and data
		/// types. Any failure inside, such as a missing sub-element or an index above 65535, is
		/// swallowed, and the item is then not added.
		/// </summary>
		private void AddData( System.Collections.ArrayList PDOItems, IParameter PDOParams, PDOTYPE type, IConnector con,int iIndex, long lId, long lInfoID)
		{
			if (con == null) return;
			try 
			{
				PDOITEM item = new PDOITEM();

				uint uiExcludeCount;
				uint uiEntryCount;
				// A failed parse leaves a count at 0. Zero excludes gives no exclude values below,
				// and zero entries gives an item with no entries.
				UInt32.TryParse(PDOParams.SubElements[ETCConstants.ETC_PARAMETER_PDO_NUMBEROFEXCLUDES].Value, out uiExcludeCount);
				UInt32.TryParse(PDOParams.SubElements[ETCConstants.ETC_PARAMETER_PDO_NUMBEROFENTRIES].Value, out uiEntryCount);
				IConverterFromIEC conv = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
	
				item.iPdoEntryCount = (int)uiEntryCount;
				item.Type = type;
				item.iConfigIndex = iIndex;
				object ov = null;
				TypeClass tc = TypeClass.Any;
				string st = PDOParams.SubElements[ETCConstants.ETC_PARAMETER_PDO_INDEX].Value;
				conv.GetInteger(st, ref ov, ref tc);
				// Unless the boxed value is exactly a ulong, the unboxing throws
				// InvalidCastException, and the catch at the end drops the item.
				ulong uiTemp = (ulong)ov;
				// A value above 65535 aborts the whole item, so every index kept in a PDOITEM fits
				// in 16 bits.
				if (uiTemp < 0 || uiTemp > 65535) throw new System.FormatException();
				item.uiIndex = (uint)uiTemp;
				item.sName = PDOParams.SubElements[ETCConstants.ETC_PARAMETER_PDO_NAME].Value;
				// AddConfigData stores names as single-quoted literals. Removing every quote gives
				// the plain name back.
				item.sName = item.sName.Replace("'", "");
				st = PDOParams.SubElements[ETCConstants.ETC_PARAMETER_PDO_FIXED].Value;
				// Unparsable flags and numbers fall back to false and 0 instead of aborting the
				// item.
				Boolean.TryParse(st,out item.bFixed);
				st = PDOParams.SubElements[ETCConstants.ETC_PARAMETER_PDO_MANDATORY].Value;
				Boolean.TryParse(st,out item.bMandatory);
				st = PDOParams.SubElements[ETCConstants.ETC_PARAMETER_PDO_VIRTUAL].Value;
				Boolean.TryParse(st,out item.bVirtual);
				st = PDOParams.SubElements[ETCConstants.ETC_PARAMETER_PDO_SM].Value;
				Int32.TryParse(st,out item.iSm);
				st = PDOParams.SubElements[ETCConstants.ETC_PARAMETER_PDO_SU].Value;
				Int32.TryParse(st,out item.iSu);

				// The exclude list is optional. It exists only at lId + 1, where UpdateExcludes
				// writes either a single value or a bracketed array.
				if (con.HostParameterSet.Contains(lId + 1))
				{
					IParameter paramExclude = con.HostParameterSet.GetParameter(lId + 1);
					string stValueExclude = paramExclude.Value;
					string stSeperator = " ,";
					char[] chars = stSeperator.ToCharArray();
					string[] values = null;
					stValueExclude = stValueExclude.Replace("[", "");
					stValueExclude = stValueExclude.Replace("]", "");
					// The brackets are removed and the text is split on spaces and commas into at
					// most uiExcludeCount pieces. For example, "[5,7]" with a count of 2 becomes
					// "5" and "7". A count of 0 yields no pieces at all.
					values  = stValueExclude.Split(chars, (int)uiExcludeCount);
					foreach (string stValue in values)
					{
						conv.GetInteger(stValue, ref ov, ref tc);
						uiTemp = (ulong)ov;
						if (uiTemp < 0 || uiTemp > 65535) throw new System.FormatException();
						item.Exclude.Add((uint)uiTemp);
					}
				}

				//Collect data of entries
				for (int j = 0, k = 0; k < (int)uiEntryCount; k++)
				{
					// j is the id offset and k counts entries. They differ once j skips a block,
					// so k bounds the loop while j builds the ids. An offset whose low 16 bits
					// reach 254 jumps to the start of the next 0x10000 block, matching
					// AddAndUpdateEntries. For example, for the 255th entry j = 254 becomes 65536,
					// so that entry is read from lId + 2 + 65536.
					if ((j & 0xffff) == 254)
						j = (j & 0xffff00) + 0x10000;
					PDOITEMENTRY entry = new PDOITEMENTRY();
					// Name and data type come from the info parameter. If that parameter is
					// missing, they stay unset, but the entry is still added as long as its data
					// parameter exists.
					IParameter param = con.HostParameterSet.GetParameter(lInfoID + 2 + j);
					if (param != null)
					{
						entry.sName = param.SubElements[ETCConstants.ETC_PARAMETER_ENTRY_NAME].Value;
						entry.sName = entry.sName.Replace("'", "");
						entry.sDataType = param.SubElements[ETCConstants.ETC_PARAMETER_ENTRY_DATATYPE].Value;
						entry.sDataType = entry.sDataType.Replace("'", "");
					}
					// Without a data parameter the entry is dropped completely. j still advances,
					// so later entries keep their ids, and Entry.Count can end up below
					// iPdoEntryCount.
					param = con.HostParameterSet.GetParameter(lId + 2 + j);
					if (param != null)
					{
						if (param.SubElements.Contains(ETCConstants.ETC_PARAMETER_ENTRY_INDEX))
						{ 
							st = param.SubElements[ETCConstants.ETC_PARAMETER_ENTRY_INDEX].Value;
							conv.GetInteger(st, ref ov, ref tc);
							uiTemp = (ulong)ov;
							if (uiTemp < 0 || uiTemp > 65535) throw new System.FormatException();
							entry.uiIndex = (uint)uiTemp;
						}
						if (param.SubElements.Contains(ETCConstants.ETC_PARAMETER_ENTRY_SUBINDEX))
						{ 
							st = param.SubElements[ETCConstants.ETC_PARAMETER_ENTRY_SUBINDEX].Value;
							// An empty subindex leaves usSubIndex as the new entry has it instead
							// of failing the item.
							if (!string.IsNullOrEmpty(st))
							{
								conv.GetInteger(st, ref ov, ref tc);
								uiTemp = (ulong)ov;
								if (uiTemp < 0 || uiTemp > 65535) throw new System.FormatException();
								entry.usSubIndex = (ushort)uiTemp;
							}
						}
						if (param.SubElements.Contains(ETCConstants.ETC_PARAMETER_ENTRY_SIZE))
						{
							st = param.SubElements[ETCConstants.ETC_PARAMETER_ENTRY_SIZE].Value;
							conv.GetInteger(st, ref ov, ref tc);
							uiTemp = (ulong)ov;
							if (uiTemp < 0 || uiTemp > 65535) throw new System.FormatException();
							entry.uiSize = (uint)uiTemp;
						}

						// For an RX item on a sync manager that has channels, the entry's position
						// is counted first. It is the channel count of all RX items already in
						// PDOItems plus the entries already read into this item. The output
						// parameter at ETC_OUT + count + 1 then supplies the mapped variable. For
						// example, earlier RX entries of sizes 8 and 16 plus one entry of size 4
						// in this item give 1 + 1 + 4 = 6, so id ETC_OUT + 7 is checked.
						if (item.Type == PDOTYPE.RX && item.iSm >= 0 && !item.bNoChannels)
						{// how many params should have outputs
							int iCount = 0;
							foreach (PDOITEM oritem in PDOItems)
							{
								if (oritem.iSm >= 0 && oritem.Type == item.Type && !oritem.bNoChannels)
								{
									CalcInOutParamCount(oritem, ref iCount);
								}
							}
							CalcInOutParamCount(item, ref iCount);
							long id = ETCConstants.ETC_OUT+iCount+1;
							IParameter p = null;
							if (con.HostParameterSet.Contains(id))
							{
								p = con.HostParameterSet.GetParameter(id);
								// Only the first variable mapping of that parameter is taken.
								if (p.IoMapping != null && p.IoMapping.VariableMappings != null && p.IoMapping.VariableMappings.Count > 0)
									entry.stMappingVariable = p.IoMapping.VariableMappings[0].Variable;
							}
						}
						else
						if (item.Type == PDOTYPE.TX && item.iSm >= 0 && !item.bNoChannels)
						{// how many params should have inputs
							int iCount = 0;
							foreach (PDOITEM oritem in PDOItems)
							{
								if (oritem.iSm >= 0 && oritem.Type == item.Type && !oritem.bNoChannels)
								{
									CalcInOutParamCount(oritem, ref iCount);
								}
							}
							CalcInOutParamCount(item, ref iCount);
							// TX entries use the same count over earlier TX items, but they look
							// up the input parameter at ETC_INP + count + 1.
							long id = ETCConstants.ETC_INP + iCount + 1;
							IParameter p = null;
							if (con.HostParameterSet.Contains(id))
							{
								p = con.HostParameterSet.GetParameter(id);
								if (p.IoMapping != null && p.IoMapping.VariableMappings != null && p.IoMapping.VariableMappings.Count > 0)
									entry.stMappingVariable = p.IoMapping.VariableMappings[0].Variable;
							}
						}

						item.Entry.Add(entry);
					}

					j++;
				}

				// The item is appended only when every step above succeeded. All RX items precede
				// all TX items in the list because LoadDataFromConfig reads the RX slots first.
				PDOItems.Add(item);	

			}
			catch {}
		}

		/// <summary>
		/// Adds to iCount the number of channels the item's entries occupy. Sizes 1, 8, 16 and 32
		/// count as one channel each, any other size counts one channel per unit of size, and size
		/// 0 adds nothing. For example, sizes 16, 3 and 32 add 1 + 3 + 1 = 5.
		/// </summary>
		private void CalcInOutParamCount(PDOITEM item, ref int iCount)
		{
			foreach (PDOITEMENTRY oritementry in item.Entry)
			{
				switch (oritementry.uiSize)
				{
					case 1:
					case 8:
					case 16:
					case 32:
						iCount++;
						break;
					default:
						iCount += (int)oritementry.uiSize;
						break;
				}
			}
		}

		/// <summary>
		/// Loads the element data into the list. 
		/// </summary>
		public void LoadDataFromConfig(System.Collections.ArrayList PDOItems, IConnector con)
		{
			if (con == null) return;
			
			// Each item gets its slot position as iConfigIndex, and later saves turn that position
			// back into ids. The position advances even when AddData drops a slot, so positions
			// stay tied to slots.
			int iRXIndex = 0;
			int iTXIndex = 0;
			int iInd = 0;
			// Reading stops at the first missing slot id, so any slot after a gap is not loaded.
			while (con.HostParameterSet.Contains(ETCConstants.ETC_RXPDO_ENTRIES + iInd))
			{
				IParameter paramRX = con.HostParameterSet.GetParameter(ETCConstants.ETC_RXPDO_ENTRIES + iInd);
				AddData(PDOItems, paramRX, PDOTYPE.RX, con,iRXIndex,ETCConstants.ETC_RXPDO_ENTRIES + iInd,ETCConstants.ETC_RXPDO_INFOENTRIES + iInd);
				iInd += (int)ETCConstants.ETX_RXPDO_INCREMENT;
				iRXIndex++;
			}
			
			// TX slots are read the same way, after all RX items, and use the same increment.
			int iTXInd = 0;
			iInd = 0;
			while (con.HostParameterSet.Contains(ETCConstants.ETC_TXPDO_ENTRIES + iTXInd))
			{
				IParameter paramTX = con.HostParameterSet.GetParameter(ETCConstants.ETC_TXPDO_ENTRIES + iTXInd);
				AddData(PDOItems, paramTX, PDOTYPE.TX, con, iInd,ETCConstants.ETC_TXPDO_ENTRIES + iTXInd, ETCConstants.ETC_TXPDO_INFOENTRIES + iTXInd);
				iTXInd += (int)ETCConstants.ETX_RXPDO_INCREMENT;
				iInd++;
			}
		}
		/// <summary>
		/// retirns the size of an pdo item
		/// </summary>
		private uint PDOSize(System.Collections.ArrayList PDOItems, int iIndex)
		{
			uint uiSize = 0;
			PDOITEM item = (PDOITEM)PDOItems[iIndex];
			// Positions beyond Entry.Count are skipped, so for a PDO loaded with missing entries
			// only the sizes of the entries present are summed.
			for (int i= 0; i < item.iPdoEntryCount; i++)
			{
				if (i < item.Entry.Count)
				{
					PDOITEMENTRY itemEntry = (PDOITEMENTRY)item.Entry[i];
					uiSize = uiSize + itemEntry.uiSize;
				}
			}
			return uiSize;
		}
		/// <summary>
		/// sets the SM config struc
		/// </summary>
		public void SaveSMToConfig(PDOITEM item, IConnector con)
		{
			if (con != null)
			{
				// The slot id is base + iConfigIndex * ETX_RXPDO_INCREMENT, the same id
				// LoadDataFromConfig read the item from. Only the SM value is written, and a
				// missing slot is left untouched.
				if (item.Type == PDOTYPE.RX)
				{
					if (con.HostParameterSet.Contains(ETCConstants.ETC_RXPDO_ENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT))
					{
						IParameter paramPDO = con.HostParameterSet.GetParameter(ETCConstants.ETC_RXPDO_ENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT);
						paramPDO.SubElements[ETCConstants.ETC_PARAMETER_PDO_SM].Value = item.iSm.ToString();
					}
				}
				if (item.Type == PDOTYPE.TX)
				{
					if (con.HostParameterSet.Contains(ETCConstants.ETC_TXPDO_ENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT))
					{
						IParameter paramPDO = con.HostParameterSet.GetParameter(ETCConstants.ETC_TXPDO_ENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT);
						paramPDO.SubElements[ETCConstants.ETC_PARAMETER_PDO_SM].Value = item.iSm.ToString();
					}
				}
			}	
		}
		/// <summary>
		/// Replaces the exclude parameter at slot id + 1 with the item's Exclude list. It lives
		/// inside the section RxPDO or TxPDO, then RxPDO{n} or TxPDO{n} with n = iConfigIndex + 1.
		/// The method expects at least one exclude, which AddConfigData checks before calling it.
		/// </summary>
		public void UpdateExcludes(PDOITEM item, IConnector con)
		{
			if (con == null) return;

			IConverterToIEC convToIEC = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Iec);
			IParameter paramExclude = null;

			//First, remove existing excludes
			DeleteExcludes(item.Type,item.iConfigIndex,con);

			// The old parameter is removed first so that AddParameter can create the id again with
			// a type that matches the new exclude count.
			int iBaseID;
			iBaseID = ((item.Type == PDOTYPE.RX) ? (int)ETCConstants.ETC_RXPDO_ENTRIES : (int)ETCConstants.ETC_TXPDO_ENTRIES);

			// ################### new PARAM ##################
			IParameterSection2 rootSection = null;
			IParameterSet2 pset = null;
			IStringTable str = null;
			// If the host parameter set is not an IParameterSet2, the cast exception is swallowed
			// and pset and str stay null.
			try
			{
				pset = (IParameterSet2)con.HostParameterSet;
				str = pset.StringTable;
			}
			catch {}

			string stText;
			if (item.Type == PDOTYPE.RX)
				stText = "RxPDO";
			else
				stText = "TxPDO";
			rootSection = SectionHelper.GetOrCreateSection(pset, null, stText);
			if (rootSection != null)
			{
				IStringRef strGroup = str.CreateStringRef("", "", "");
				IStringRef strName = str.CreateStringRef("", "", ETCConstants.ETC_PARAMETER_PDO_EXCLUDE);
				// For example, iConfigIndex 0 lands in section RxPDO1 under RxPDO.
				IParameterSection2 section = SectionHelper.GetOrCreateSection(pset, rootSection, stText + (item.iConfigIndex + 1).ToString());
				if (section != null)
				{
					// More than one exclude is stored as a UINT array: three values give type
					// std:ARRAY[0..2] OF UINT and a bracketed, comma-separated value. A single
					// exclude is stored as a plain std:UINT, which AddData still reads because it
					// only strips brackets.
					if (item.Exclude.Count > 1)
					{
						string iecType = null;
						iecType = StdTypes.BuildArrayType(BaseTypes.UInt,item.Exclude.Count);
						paramExclude = pset.AddParameter((int)(iBaseID + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT + 1), strName, strGroup, AccessRight.ReadWrite, AccessRight.ReadWrite, ChannelType.None, iecType, section);
						if (paramExclude != null)
						{
							string pdovalue = "[";
							for (int i=0; i < item.Exclude.Count; i++)
							{
								string st = convToIEC.GetInteger(item.Exclude[i], TypeClass.UInt);
								pdovalue = pdovalue + st;
								if (item.Exclude.Count > (i+1)) pdovalue = pdovalue + ",";
							}
							pdovalue = pdovalue + "]";
							paramExclude.Value = pdovalue;
						}
					}
					else
					{
						paramExclude = pset.AddParameter((int)(iBaseID + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT + 1), strName, strGroup, AccessRight.ReadWrite, AccessRight.ReadWrite, ChannelType.None, StdTypes.UInt, section);
						if (paramExclude != null)
						{
							string st = convToIEC.GetInteger(item.Exclude[0], TypeClass.UInt);
							paramExclude.Value = st;
						}
					}
				}
			}
		}

		/// <summary>
		/// Removes the exclude parameter at slot id + 1 for the given direction, if it exists.
		/// iIndex is a slot position, not a parameter id.
		/// </summary>
		public void DeleteExcludes(PDOTYPE type, int iIndex, IConnector con)
		{
			if (con == null) return;
		
			if (type == PDOTYPE.RX && con.HostParameterSet.Contains((int)(ETCConstants.ETC_RXPDO_ENTRIES + iIndex * ETCConstants.ETX_RXPDO_INCREMENT + 1)))
			{
				con.HostParameterSet.RemoveParameter((int)(ETCConstants.ETC_RXPDO_ENTRIES + iIndex * ETCConstants.ETX_RXPDO_INCREMENT + 1));
			}
			if (type == PDOTYPE.TX && con.HostParameterSet.Contains((int)(ETCConstants.ETC_TXPDO_ENTRIES + iIndex * ETCConstants.ETX_RXPDO_INCREMENT + 1)))
			{
				con.HostParameterSet.RemoveParameter((int)(ETCConstants.ETC_TXPDO_ENTRIES + iIndex * ETCConstants.ETX_RXPDO_INCREMENT + 1));
			}
		}
		/// <summary>
		/// Writes each entry of the item into a data parameter and an info parameter, placed in a
		/// per-entry section under RxPDO{n} or TxPDO{n}. It then removes parameters left over from
		/// a longer entry list. Finally, for an item on a sync manager, it calls
		/// SaveMappingToConfig.
		/// </summary>
		public void AddAndUpdateEntries(System.Collections.ArrayList PDOItems, PDOITEM item, IConnector con)
		{
			if (con == null) return;

			IConverterToIEC convToIEC = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Iec);
			IParameter param =null;
			IParameter paramInfo =null;

			// ################### new PARAM ##################
			IParameterSection2 rootSection = null;
			IParameterSet2 pset = null;
			IStringTable str = null;
			try
			{
				pset = (IParameterSet2)con.HostParameterSet;
				str = pset.StringTable;
			}
			catch {}

			string stText;
			if (item.Type == PDOTYPE.RX)
				stText = "RxPDO";
			else
				stText = "TxPDO";
			rootSection = SectionHelper.GetOrCreateSection(pset, null, stText);
			if (rootSection != null)
			{
				IParameterSection2 section = SectionHelper.GetOrCreateSection(pset, rootSection, stText + (item.iConfigIndex + 1).ToString());
				if (section != null)
				{
					Int32 iGIdx = 0;
					for (int i = 0; i < item.iPdoEntryCount; i++)
					{
						if (i < item.Entry.Count)
						{ 
							PDOITEMENTRY entry = (PDOITEMENTRY)item.Entry[i];

							string stName = entry.sName;
							// An unnamed entry uses ETC_PARAMETER_PDO_ENTRY as both its section
							// name and its visible name.
							if (stName == null || stName == "") stName = ETCConstants.ETC_PARAMETER_PDO_ENTRY;

							IParameterSection2 section2 = SectionHelper.GetOrCreateSection(pset, section, stName);
							if (section2 != null)
							{
								IStringRef strGroup = str.CreateStringRef("", "", "");
								IStringRef strName = str.CreateStringRef("", "", stName);
								// entry data
								long iID = 0;
								long iInfoID = 0;
								// This is the same block skip as in AddData, so the ids written
								// here are the ones AddData reads back.
								if ((iGIdx & 0xffff) == 254)
									iGIdx = (iGIdx & 0xffff00) + 0x10000;
								if (item.Type == PDOTYPE.RX)
								{
									// For example, slot index 1 and the third entry give id
									// ETC_RXPDO_ENTRIES + ETX_RXPDO_INCREMENT + 2 + 2.
									iID = ETCConstants.ETC_RXPDO_ENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT + 2 + iGIdx;
									iInfoID = ETCConstants.ETC_RXPDO_INFOENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT + 2 + iGIdx;
								}
								else
								{
									iID =  ETCConstants.ETC_TXPDO_ENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT + 2 + iGIdx;
									iInfoID = ETCConstants.ETC_TXPDO_INFOENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT + 2 + iGIdx;
								}
								param = null;
								// An existing parameter whose visible name differs from the entry
								// name is removed and recreated, so name and section follow the
								// entry. A parameter with the same name is reused, and only its
								// values are rewritten.
								if (con.HostParameterSet.Contains(iID))
								{
									param = con.HostParameterSet.GetParameter(iID);
									if (param.VisibleName!=stName)
									{
										con.HostParameterSet.RemoveParameter(iID);
										param = null;
									}
								}
								if (param == null)
								{
									param = pset.AddParameter(iID,
										strName,
										strGroup,
										AccessRight.ReadWrite,
										AccessRight.ReadWrite,
										ChannelType.None, "localTypes:" + ETCConstants.ETC_PARAMETER_PDO_ENTRY, section2);
								}
								paramInfo = null;
								if (con.HostParameterSet.Contains(iInfoID))
								{
									paramInfo = con.HostParameterSet.GetParameter(iInfoID);
									if (paramInfo.VisibleName!=stName)
									{
										con.HostParameterSet.RemoveParameter(iInfoID);
										paramInfo = null;
									}
								}
								if (paramInfo == null)
								{
									paramInfo = pset.AddParameter(iInfoID,
										strName,
										strGroup,
										AccessRight.None,
										AccessRight.ReadWrite,
										ChannelType.None, "localTypes:" + ETCConstants.ETC_PARAMETER_PDO_INFO, section2);
								}
									
								if (param != null)
								{ 
									// The index is written through the IEC converter, and
									// subindex, size and offset as plain decimal text. AddData
									// reads index, subindex and size back with the IEC converter.
									string st = convToIEC.GetInteger(entry.uiIndex, TypeClass.UInt);
									param.SubElements[ETCConstants.ETC_PARAMETER_ENTRY_INDEX].Value = st;
									param.SubElements[ETCConstants.ETC_PARAMETER_ENTRY_SUBINDEX].Value = entry.usSubIndex.ToString();
									param.SubElements[ETCConstants.ETC_PARAMETER_ENTRY_SIZE].Value = entry.uiSize.ToString();
									param.SubElements[ETCConstants.ETC_PARAMETER_ENTRY_OFFSET].Value = entry.uiOffs.ToString();;								
								}
								if (paramInfo != null)
								{ 
									// Name and data type are saved as single-quoted literals, and
									// AddData strips the quotes again.
									paramInfo.SubElements[ETCConstants.ETC_PARAMETER_ENTRY_NAME].Value = "'" + entry.sName + "'";
									paramInfo.SubElements[ETCConstants.ETC_PARAMETER_ENTRY_DATATYPE].Value = "'" + entry.sDataType + "'";
									paramInfo.SubElements[ETCConstants.ETC_PARAMETER_ENTRY_DEFAULT].Value = "''";
									paramInfo.SubElements[ETCConstants.ETC_PARAMETER_ENTRY_COMMENT].Value = "''";
								}
							}
							iGIdx++;
						}
					}
				}
			}

			//remove unused params
			int iCount = 0;
			// Parameters from position iPdoEntryCount upward are removed until the first missing
			// id. For example, a list that shrank from five entries to three loses offsets 2 + 3
			// and 2 + 4 and stops at 2 + 5.
			if (item.Type == PDOTYPE.RX)
			{
				iCount = item.iPdoEntryCount;
				while (con.HostParameterSet.Contains((int)(ETCConstants.ETC_RXPDO_ENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT + 2 + iCount)))
				{
					con.HostParameterSet.RemoveParameter((int)(ETCConstants.ETC_RXPDO_ENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT + 2 + iCount));
					iCount++;
				}
				iCount = item.iPdoEntryCount;
				while (con.HostParameterSet.Contains((int)(ETCConstants.ETC_RXPDO_INFOENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT + 2 + iCount)))
				{
					con.HostParameterSet.RemoveParameter((int)(ETCConstants.ETC_RXPDO_INFOENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT + 2 + iCount));
					iCount++;
				}
			}
			if (item.Type == PDOTYPE.TX)
			{
				iCount = item.iPdoEntryCount;
				while (con.HostParameterSet.Contains((int)(ETCConstants.ETC_TXPDO_ENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT + 2 + iCount)))
				{
					con.HostParameterSet.RemoveParameter((int)(ETCConstants.ETC_TXPDO_ENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT + 2 + iCount));
					iCount++;
				}
				iCount = item.iPdoEntryCount;
				while (con.HostParameterSet.Contains((int)(ETCConstants.ETC_TXPDO_INFOENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT + 2 + iCount)))
				{
					con.HostParameterSet.RemoveParameter((int)(ETCConstants.ETC_TXPDO_INFOENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT + 2 + iCount));
					iCount++;
				}
			}

			// Mapping
			if (item.iSm > -1)
			{
				// Only items assigned to a sync manager, meaning iSm is 0 or more, take part in
				// the mapping save.
				SaveMappingToConfig(PDOItems, item, con);
			}
		}
		/// <summary>
		/// Removes all config parameters of the specified item. 
		/// </summary>
		public void DeleteAllEntries(System.Collections.ArrayList PDOItems, PDOITEM item, IConnector con)
		{
			if (con == null) return;

			if (item.Type == PDOTYPE.RX)
			{// RxPDO
				// Removes the data and info parameters at offsets 2 through iPdoEntryCount + 1 of
				// the item's slot. Missing ids are skipped, so a second call only removes what is
				// still there.
				for (int i = 0; i < item.iPdoEntryCount; i++)
				{
					if (con.HostParameterSet.Contains((int)(ETCConstants.ETC_RXPDO_ENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT + 2 + i)))
					{
						con.HostParameterSet.RemoveParameter((int)(ETCConstants.ETC_RXPDO_ENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT + 2 + i));
					}
				}
				for (int i = 0; i < item.iPdoEntryCount; i++)
				{
					if (con.HostParameterSet.Contains((int)(ETCConstants.ETC_RXPDO_INFOENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT + 2 + i)))
					{
						con.HostParameterSet.RemoveParameter((int)(ETCConstants.ETC_RXPDO_INFOENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT + 2 + i));
					}
				}
			}
			// TxPDO
			if (item.Type == PDOTYPE.TX)
			{
				for (int i = 0; i < item.iPdoEntryCount; i++)
				{
					if (con.HostParameterSet.Contains((int)(ETCConstants.ETC_TXPDO_ENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT + 2 + i)))
					{
						con.HostParameterSet.RemoveParameter((int)(ETCConstants.ETC_TXPDO_ENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT + 2 + i));
					}
				}
				for (int i = 0; i < item.iPdoEntryCount; i++)
				{
					if (con.HostParameterSet.Contains((int)(ETCConstants.ETC_TXPDO_INFOENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT + 2 + i)))
					{
						con.HostParameterSet.RemoveParameter((int)(ETCConstants.ETC_TXPDO_INFOENTRIES + item.iConfigIndex * ETCConstants.ETX_RXPDO_INCREMENT + 2 + i));
					}
				}
			}
			// Mapping
			if (item.iSm > -1)
			{
				SaveMappingToConfig(PDOItems, item, con);
			}
		}
		/// <summary>
		/// Adds an configuration parameter set based on the specified item. 
		/// </summary>
		/// <param name="rxtxpdo">Configuration root parameter for RxTxPDO</param>
		/// <param name="item">Item input</param>
		public void AddConfigData(IParameter rxtxpdo, System.Collections.ArrayList PDOItems, PDOITEM item, IConnector con)
		{
			if (con == null) return;

			// ################### ADD PDO CONFIG ##################
			IConverterToIEC convToIEC = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Iec);

			// The header values are written in the text forms AddData parses back. Counts are
			// decimal, the index goes through the IEC converter, the name is in single quotes, and
			// the flags are True or False.
			rxtxpdo.SubElements[ETCConstants.ETC_PARAMETER_PDO_NUMBEROFEXCLUDES].Value = item.Exclude.Count.ToString();
			rxtxpdo.SubElements[ETCConstants.ETC_PARAMETER_PDO_NUMBEROFENTRIES].Value = item.iPdoEntryCount.ToString();
			string st = convToIEC.GetInteger(item.uiIndex, TypeClass.UInt);
			rxtxpdo.SubElements[ETCConstants.ETC_PARAMETER_PDO_INDEX].Value = st;
			rxtxpdo.SubElements[ETCConstants.ETC_PARAMETER_PDO_NAME].Value = "'" + item.sName + "'";
			rxtxpdo.SubElements[ETCConstants.ETC_PARAMETER_PDO_FIXED].Value = item.bFixed.ToString();
			rxtxpdo.SubElements[ETCConstants.ETC_PARAMETER_PDO_MANDATORY].Value = item.bMandatory.ToString();
			rxtxpdo.SubElements[ETCConstants.ETC_PARAMETER_PDO_VIRTUAL].Value = item.bVirtual.ToString();
			rxtxpdo.SubElements[ETCConstants.ETC_PARAMETER_PDO_SM].Value = item.iSm.ToString();
			rxtxpdo.SubElements[ETCConstants.ETC_PARAMETER_PDO_SU].Value = item.iSu.ToString();
				// Excludes are handled before the entries. An empty exclude list removes any
				// stored exclude parameter, so AddData later finds none.
				if (item.Exclude.Count > 0)
				{
					UpdateExcludes(item, con);
				}
				else
				{
					DeleteExcludes(item.Type, item.iConfigIndex, con);
				}
				AddAndUpdateEntries(PDOItems, item, con);
		}
		/// <summary>
		/// Creates a configuration parameter set based on the specified item. 
		/// </summary>
		/// <param name="item">Item input</param>
		public void AddPDOItem(System.Collections.ArrayList PDOItems, PDOITEM item, IConnector con)
		{
			if (con == null) return;

			// ################### new PARAM ##################
			IParameter rxtxpdo = null;
			IParameterSection2 rootSection = null;
			IParameterSet2 pset = null;
			IStringTable str = null;
			try
			{
				pset = (IParameterSet2)con.HostParameterSet;
				str = pset.StringTable;
			}
			catch {}

			string stText;
			// The current slot count becomes the index of the new slot, and an unparsable count
			// gives 0. For example, a count of 2 puts the item at slot 2 in section RxPDO3 and
			// raises the count to 3.
			int iPDOCount = 0;
			int iTXPDOCount = 0;
			if (item.Type == PDOTYPE.RX)
			{
				stText = "RxPDO";
				Int32.TryParse(con.HostParameterSet.GetParameter(ETCConstants.ETC_NORXPDO).Value, out iPDOCount);
				item.iConfigIndex = iPDOCount;
			}
			else
			{
				stText = "TxPDO";
				Int32.TryParse(con.HostParameterSet.GetParameter(ETCConstants.ETC_NOTXPDO).Value, out iTXPDOCount);
				item.iConfigIndex = iTXPDOCount;
			}
			rootSection = SectionHelper.GetOrCreateSection(pset, null, stText);
			if (rootSection != null)
			{
				IParameterSection2 section = SectionHelper.GetOrCreateSection(pset, rootSection, stText + (item.iConfigIndex + 1).ToString());
				if (section != null)
				{
					IStringRef strGroup = str.CreateStringRef("", "", "");
					IStringRef strName = str.CreateStringRef("", "", ETCConstants.ETC_PARAMETER_PDO_TYPE_RXTX);

					if (item.Type == PDOTYPE.RX)
					{
						// A parameter that already exists at that id is reused instead of being
						// added again.
						if (!con.HostParameterSet.Contains((int)(ETCConstants.ETC_RXPDO_ENTRIES + iPDOCount*ETCConstants.ETX_RXPDO_INCREMENT)))
						{
							rxtxpdo = pset.AddParameter(
								(int)(ETCConstants.ETC_RXPDO_ENTRIES + iPDOCount*ETCConstants.ETX_RXPDO_INCREMENT),
								strName,
								strGroup,
								AccessRight.ReadWrite,
								AccessRight.ReadWrite,
								ChannelType.None, "localTypes:" + ETCConstants.ETC_PARAMETER_PDO_TYPE_RXTX, section);
						}
						else
						{
							rxtxpdo = con.HostParameterSet.GetParameter(
								(int)(ETCConstants.ETC_RXPDO_ENTRIES + iPDOCount*ETCConstants.ETX_RXPDO_INCREMENT));
						}
						item.iConfigIndex = iPDOCount;
						iPDOCount++;
						// The counter is raised only after the slot parameter was created or
						// found. If a section cannot be created, nothing is written and the count
						// stays the same.
						con.HostParameterSet.GetParameter(ETCConstants.ETC_NORXPDO).Value = iPDOCount.ToString();
					}
					if (item.Type == PDOTYPE.TX)
					{
						if (!con.HostParameterSet.Contains((int)(ETCConstants.ETC_TXPDO_ENTRIES + iTXPDOCount*ETCConstants.ETX_RXPDO_INCREMENT)))
						{
							rxtxpdo = pset.AddParameter(
								(int)(ETCConstants.ETC_TXPDO_ENTRIES + iTXPDOCount*ETCConstants.ETX_RXPDO_INCREMENT),
								strName,
								strGroup,
								AccessRight.ReadWrite,
								AccessRight.ReadWrite,
								ChannelType.None, "localTypes:" + ETCConstants.ETC_PARAMETER_PDO_TYPE_RXTX, section);
						}
						else
						{
							rxtxpdo = con.HostParameterSet.GetParameter(
								(int)(ETCConstants.ETC_TXPDO_ENTRIES + iTXPDOCount*ETCConstants.ETX_RXPDO_INCREMENT));
						}
						item.iConfigIndex = iTXPDOCount;
						iTXPDOCount++;
						con.HostParameterSet.GetParameter(ETCConstants.ETC_NOTXPDO).Value = iTXPDOCount.ToString();
					}
				}
			}

			// ################### ADD PDO CONFIG ##################
			if (rxtxpdo != null)
			{
				AddConfigData(rxtxpdo, PDOItems, item, con);
			}
		}
		/// <summary>
		/// Updates an existing configuration parameter set based on the specified item. 
		/// </summary>
		public void EditPDOItem(System.Collections.ArrayList PDOItems, PDOITEM item, IConnector con)
		{
			if (con == null) return;

			IParameter rxtxpdo = null;
			// The slot is found from iConfigIndex, so the item must still carry the position it
			// was loaded or added with. Counts and ids are not changed here.
			if (item.Type == PDOTYPE.RX)
			{
				rxtxpdo = con.HostParameterSet.GetParameter(ETCConstants.ETC_RXPDO_ENTRIES + item.iConfigIndex*ETCConstants.ETX_RXPDO_INCREMENT);
			}
			if (item.Type == PDOTYPE.TX)
			{
				rxtxpdo = con.HostParameterSet.GetParameter(ETCConstants.ETC_TXPDO_ENTRIES + item.iConfigIndex*ETCConstants.ETX_RXPDO_INCREMENT);
			}
			if (rxtxpdo != null)
			{
				AddConfigData(rxtxpdo, PDOItems, item, con);
			}
		}
		/// <summary>
		/// Removes all parameter sets from the setup based on the specified item. 
		/// </summary>
		public void DeleteAllPdos(IConnector con, System.Collections.ArrayList PDOItems)
		{
			if (con == null) return;

			foreach (PDOITEM item in PDOItems)
			{
				if (item.Type == PDOTYPE.RX)
				{
					int iCount;
					Int32.TryParse(con.HostParameterSet.GetParameter(ETCConstants.ETC_NORXPDO).Value, out iCount);
					// All stored slots are cleared once for each item of that direction, and the
					// counter is then reset to 0; each item's entries are removed at its own slot.
					for (int i = 0; i < iCount; i++)
					{
						con.HostParameterSet.RemoveParameter((int)(ETCConstants.ETC_RXPDO_ENTRIES + i*ETCConstants.ETX_RXPDO_INCREMENT));
						DeleteExcludes(item.Type, i, con);
					}
					// Entries are removed using the item's own iConfigIndex, which still points at
					// its former slot.
					if (item.iPdoEntryCount > 0)
					{
						DeleteAllEntries(PDOItems, item, con);
					}
					con.HostParameterSet.GetParameter(ETCConstants.ETC_NORXPDO).Value = "0";
				}
				if (item.Type == PDOTYPE.TX)
				{
					int iCount;
					Int32.TryParse(con.HostParameterSet.GetParameter(ETCConstants.ETC_NOTXPDO).Value, out iCount);
					for (int i = 0; i < iCount; i++)
					{
						con.HostParameterSet.RemoveParameter((int)(ETCConstants.ETC_TXPDO_ENTRIES + i*ETCConstants.ETX_RXPDO_INCREMENT));
						DeleteExcludes(item.Type, i, con);
					}
					if (item.iPdoEntryCount > 0)
					{
						DeleteAllEntries(PDOItems, item, con);
					}
					con.HostParameterSet.GetParameter(ETCConstants.ETC_NOTXPDO).Value = "0";
				}
			}
		}
		/// <summary>
		/// Removes a parameter sets from the setup based on the specified item. 
		/// </summary>
		public void DeletePDOItem(System.Collections.ArrayList PDOItems, PDOITEM item, IConnector con)
		{
			if (con == null) return;

			// remove entry configs
			if (item.Type == PDOTYPE.RX)
			{
				int iCount;
				Int32.TryParse(con.HostParameterSet.GetParameter(ETCConstants.ETC_NORXPDO).Value, out iCount);

				// Deleting the last slot only removes it and lowers the count. Any other slot
				// forces a full rebuild so the remaining slots stay contiguous from 0, because
				// LoadDataFromConfig stops at the first gap.
				int iIndex = item.iConfigIndex;
				if (iIndex+1 == iCount)
				{
					// remove last stored PDO (fast)
					con.HostParameterSet.RemoveParameter((int)(ETCConstants.ETC_RXPDO_ENTRIES + iIndex*ETCConstants.ETX_RXPDO_INCREMENT));
					DeleteExcludes(item.Type, iIndex, con);
					if (item.iPdoEntryCount > 0)
					{
						DeleteAllEntries(PDOItems, item, con);
					}
					iCount--;
					con.HostParameterSet.GetParameter(ETCConstants.ETC_NORXPDO).Value = iCount.ToString();
				}
				else
				{
					int i = 0;
					int k = 0;
					// Every slot and exclude parameter of the direction is removed. The entries of
					// RX items are deleted in list order, one RX item per slot.
					for (i = 0; i < iCount; i++)
					{
						con.HostParameterSet.RemoveParameter((int)(ETCConstants.ETC_RXPDO_ENTRIES + i * ETCConstants.ETX_RXPDO_INCREMENT));
						DeleteExcludes(item.Type, i, con);
						if (k >= PDOItems.Count) continue;
						PDOITEM itemRX = (PDOITEM)PDOItems[k];
						// Scans forward to the next RX item; k stays within the list (the edited PDO
						// may already stand in it as a TX item, so there is one RX item less).
						while (itemRX.Type != PDOTYPE.RX && k < PDOItems.Count - 1)
						{
							k++;
							itemRX = (PDOITEM)PDOItems[k];
						}
						if (itemRX.iPdoEntryCount > 0 && itemRX.Type == PDOTYPE.RX)
						{
							DeleteAllEntries(PDOItems, itemRX, con);
							k++;
						}
					}

					// set index to 0
					i = 0;
					// With the count at 0, AddPDOItem appends each remaining RX item again in list
					// order and renumbers it. For example, with slots 0, 1 and 2 and slot 1
					// deleted, the items from slots 0 and 2 come back as slots 0 and 1. Each later
					// item is compared by its old index before AddPDOItem renumbers it.
					con.HostParameterSet.GetParameter(ETCConstants.ETC_NORXPDO).Value = i.ToString();
					// recreate pdos
					foreach (PDOITEM itemRX in PDOItems)
					{
						if (itemRX.Type == PDOTYPE.RX && itemRX.iConfigIndex != iIndex)
						{
							AddPDOItem(PDOItems, itemRX, con);
						}
					}
				}
			}
			// remove entry configs
			if (item.Type == PDOTYPE.TX)
			{
				int iCount;
				Int32.TryParse(con.HostParameterSet.GetParameter(ETCConstants.ETC_NOTXPDO).Value, out iCount);
				int iIndex = item.iConfigIndex;
				// The TX branch works like the RX branch, with the TX counter and TX ids.
				if (iIndex+1 == iCount)
				{
					// remove last stored PDO (fast)
					con.HostParameterSet.RemoveParameter((int)(ETCConstants.ETC_TXPDO_ENTRIES + iIndex*ETCConstants.ETX_RXPDO_INCREMENT));
					DeleteExcludes(item.Type, iIndex, con);
					if (item.iPdoEntryCount > 0)
					{
						DeleteAllEntries(PDOItems, item, con);
					}
					iCount--;
					con.HostParameterSet.GetParameter(ETCConstants.ETC_NOTXPDO).Value = iCount.ToString();
				}
				else
				{
					int i = 0;
					int k = 0;
					for (i = 0; i < iCount; i++)
					{
						con.HostParameterSet.RemoveParameter((int)(ETCConstants.ETC_TXPDO_ENTRIES + i*ETCConstants.ETX_RXPDO_INCREMENT));
						DeleteExcludes(item.Type, i, con);
						if (k < PDOItems.Count)
						{
							PDOITEM itemTX = (PDOITEM)PDOItems[k];
							// k may reach the end of the list. itemTX then keeps the last item
							// looked at, and the type test below keeps a non-TX item from having
							// its entries deleted.
							while (itemTX.Type != PDOTYPE.TX && k < PDOItems.Count)
							{
								k++;
								if (k < PDOItems.Count) itemTX = (PDOITEM)PDOItems[k];
							}
							if (itemTX.iPdoEntryCount > 0 && itemTX.Type == PDOTYPE.TX)
							{
								DeleteAllEntries(PDOItems, itemTX, con);
								k++;
							}
						}
					}
					// set index to 0
					i = 0;
					con.HostParameterSet.GetParameter(ETCConstants.ETC_NOTXPDO).Value = i.ToString();
					// recreate pdos
					foreach (PDOITEM itemTX in PDOItems)
					{
						if (itemTX.Type == PDOTYPE.TX && itemTX.iConfigIndex != iIndex)
						{
							AddPDOItem(PDOItems, itemTX, con);
						}
					}
				}
			}
			// The mapping and sync manager lengths were saved while the deleted PDO still stood in the list:
			// they are saved again without it (for its direction only; a new item has no slot to write its Sm into).
			System.Collections.ArrayList rest = new System.Collections.ArrayList(PDOItems);
			rest.Remove(item);
			PDOITEM direction = new PDOITEM();
			direction.Type = item.Type;
			SaveMappingToConfig(rest, direction, con);
		}
		#endregion

		#region private classes
		/// <summary>
		/// String constants for the IEC base type names used when declaring parameter types.
		/// </summary>
		internal abstract class BaseTypes
		{
			protected BaseTypes(){}

			public static readonly string UInt = "UINT";

			public static readonly string Array = "ARRAY";
		}

		/// <summary>
		/// Prefixes those names with std:, the form passed to AddParameter as a parameter type.
		/// </summary>
		internal abstract class StdTypes
		{
			private static readonly string PREFIX_STD = "std:";

			public static readonly string UInt = PREFIX_STD + BaseTypes.UInt;
			public static readonly string Array = PREFIX_STD + BaseTypes.Array;

			/// <summary>
			/// Builds a zero-based array type. For example, BuildArrayType("UINT", 3) gives
			/// std:ARRAY[0..2] OF UINT. A negative length throws ArgumentOutOfRangeException.
			/// </summary>
			public static string BuildArrayType(string stBaseType, int nLength)
			{
				if (nLength < 0)
					throw new System.ArgumentOutOfRangeException("nLength", nLength,"Length has to be >= 0");
				
				return string.Format("{0}[0..{1}] OF {2}",Array, nLength-1, stBaseType);
			}

			protected StdTypes(){}
		}
		#endregion

	}
	#endregion

}
