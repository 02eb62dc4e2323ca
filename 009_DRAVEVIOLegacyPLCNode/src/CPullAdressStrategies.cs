using System;
using System.Collections;
using System.Diagnostics;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;


namespace DRAVEVIO.LegacyPLCNode
{
	[TypeGuid("{0A570C4D-CBDB-490e-A743-9AD9B303552B}")]
		public class HierarchicAdressAssignmentStrategy : IAddressAssignmentStrategy
		
	{
		#region IAddressAssignmentStrategy Members

        /// <summary>
        /// Diese Methode ist eine Default-Implementierung von der Interface-Methode IAddressAssignmentStrategy.ResolveBaseAddress(DirectVariableLocation, IIoProvider) 
        /// </summary>
        /// <param name="location">
        /// Gibt den Adressbereich an, d.h. nach dem primären Prefix I, Q, M bzw. ! ,? für indirekte Adressen.</param>
        /// <param name="ioProvider">
        /// IIoProvider Interface der Connector, Device oder IModule-Instanz zu der die Methode aufgerufen wird.</param>
        /// <returns>
        /// Managed IDirectVariable Adressen-Objekt.
        /// </returns>
        public IDirectVariable ResolveBaseAddress(DirectVariableLocation location
            , IIoProvider ioProvider)
		{
			// The AdditionalBytes value is passed to the hierarchic helper so that it overrides
			// the computed byte component.
			int nByteOffset = 0;
			if( HasAdditionalByteOffset(ioProvider) )
				nByteOffset = GetAdditionalByteOffset(ioProvider);

			AbstractStrategyHelper sh;
			int nOffsetDimension = GetOffsetDimension(ioProvider);
			// A dimension of 3 selects slot/byte/bit addressing; -1 means no ancestor defines a
			// dimension, and every other value falls back to flat byte/bit.
			if(nOffsetDimension == 3)
			{
				sh = new HierarchicStrategyHelper(nByteOffset);
			}
			else if(nOffsetDimension == -1)
			{
				return null;
			}
			else
			{
				sh = new FlatStrategyHelper();
			}
            
			// A base address entered by the user takes precedence over any computed one.
			IDirectVariable addr = sh.ParseIecAddress(ioProvider.GetUserBaseAddress(location));
			if(addr != null)
				return addr;

			IIoProvider provPredecessor = sh.GetPredecessor(ioProvider);

			addr = ioProvider.GetNextUnusedAddress(location);

			// Without a Hierachy item the address continues after the predecessor's last used
			// address, so modules are packed one after another.
			if (!Hierarchy(ioProvider))
			{
				if(provPredecessor != null)
					addr = this.ResolveAddress(provPredecessor.GetNextUnusedAddress(location), provPredecessor);
			}
			else if (HasByteOffset(ioProvider))
			{
				// The byte component is component 1 of a three-part address and component 0 of a
				// flat byte/bit address.
				addr.Components[sh is FlatStrategyHelper ? 0 : 1] = (GetByteOffset(ioProvider));
			}
			else
			{
				// With Hierachy and no ByteOffset the module starts at byte 0 of its slot, for
				// example slot 2 gives components {2, 0, 0}.
				int nHierachy = sh.GetHierarchy(ioProvider, location);

				int[] values;
				int nComponents;
				if(sh is FlatStrategyHelper)
				{
					 values = new int[]{0, 0};
					 nComponents = 2;
				}
				else
				{
				   values = new int[]{nHierachy, 0, 0};
				   nComponents = 3;
				}
				
				HierarchicFixedIecAddress res = new HierarchicFixedIecAddress(nComponents);
				res.Location = location;
				res.Size = DirectVariableSize.DVSIZE_BYTE;
				res.Components = sh.GetComponentsNative(res.Size, values);
				addr = res;
			}

			return addr;

		}

		/// <summary>
		/// Diese Methode überprüft ob die übergebene Modul(Connector) ein Hierarchisches Adressierungssystem besitzt.
		/// </summary>
		/// <param name="ioProvider">
		/// IIoProvider Interface der Connector, Device oder IModule-Instanz.</param>
		/// <returns>
		/// Bool Wert, der die Funktion von Connector, Device, IModule zurückgibt, mit der diese gibt an ob Sie zwischen einer flachen und einer hierarchischen Adressierung unterscheiden.
		/// <para>-true: Hierarchische Adressierung</para>
		/// <para>-false: Flache Adressierung</para>
		/// </returns>
		private bool Hierarchy(IIoProvider ioProvider)
		{
			// Only connectors can declare Hierachy; devices and modules always report flat
			// addressing here.
			bool localHierarchy = false;
			if (ioProvider is IConnector)
			{
				IConnector ioProvConnector = ioProvider as IConnector;
				if(ioProvConnector.CustomItems != null)
				{
					foreach(ICustomItem customItem in ioProvConnector.CustomItems)
					{
						// A name such as "ns:Hierachy" is matched by its local part; a name with
						// more than one colon is compared whole.
						string[] namespaceList = customItem.Name.Split(':');
						string itemName = string.Empty;
						if (namespaceList.Length == 2)
							itemName = namespaceList[1];
						else
							itemName = customItem.Name;

						if(itemName == "Hierachy")
						{
							localHierarchy = true;
						}
					}
				}
			}
			return localHierarchy;
		}


		/// <summary>
		/// Diese Methode überprüft ob der übergebene Connector eine zusätzliche Byteverschiebung (AdditionalBytes) besitzt.
		/// </summary>
		/// <param name="ioProvider">
		/// IIoProvider Interface der Connector, Device oder IModule-Instanz.</param>
		/// <returns>
		/// <para>-true: Zusätzliche Byteverschiebung vorhanden</para>
		/// <para>-false: Keine zusätzliche Byteverschiebung</para>
		/// </returns>
		private bool HasAdditionalByteOffset(IIoProvider ioProvider)
		{
			bool localHasAdditionalByteOffset = false;
			if (ioProvider is IConnector)
			{
				IConnector ioProvConnector = ioProvider as IConnector;
				if(ioProvConnector.CustomItems != null)
				{
					foreach(ICustomItem customItem in ioProvConnector.CustomItems)
					{
						string[] namespaceList = customItem.Name.Split(':');
						string itemName = string.Empty;
						if (namespaceList.Length == 2)
							itemName = namespaceList[1];
						else
							itemName = customItem.Name;

						if(itemName == "AdditionalBytes")
						{
							try
							{
								localHasAdditionalByteOffset = true;
							}
							catch
							{

							}
						}
					}
				}
			}
			return localHasAdditionalByteOffset;
		}

		/// <summary>
		/// Diese Methode liest aus welcher Wert in den IOProvider gespeichert worden ist für die ByteAdressenVerschiebekonstante
		/// </summary>
		/// <param name="ioProvider">
		/// IIoProvider Interface der Connector, Device oder IModule-Instanz.</param>
		/// <returns>
		/// Int Wert, der die Differenz zwischen einer Byteadresse und der nächsten in die Map geschriebenen Datum wiedergibt, falls der IOProvider eine hierarchischen Datum hat..
		/// </returns>
		private int GetAdditionalByteOffset(IIoProvider ioProvider)
		{
			// The first AdditionalBytes value that parses is returned; if none parse, the search
			// continues with ByteOffset on the parent.
			int localByteOffset = 0;
			if (ioProvider is IConnector)
			{
				IConnector ioProvConnector = ioProvider as IConnector;
				if(ioProvConnector.CustomItems != null)
				{
					foreach(ICustomItem customItem in ioProvConnector.CustomItems)
					{
						string[] namespaceList = customItem.Name.Split(':');
						string itemName = string.Empty;
						if (namespaceList.Length == 2)
							itemName = namespaceList[1];
						else
							itemName = customItem.Name;

						if(itemName == "AdditionalBytes")
						{
							try
							{
								System.IO.StringReader stread = new System.IO.StringReader( customItem.Data );
								System.Xml.XmlTextReader xmlreader = new System.Xml.XmlTextReader( stread );
								xmlreader.XmlResolver = null;
								string elementText = xmlreader.ReadElementString(customItem.Name);
								// Data must be a single element named exactly like the custom
								// item, e.g. <AdditionalBytes>4</AdditionalBytes> gives 4.
								return localByteOffset = int.Parse(elementText);
							}
							catch
							{

							}
						}
					}
				}
				// Parent must be non-null here, because GetByteOffset reads from it.
				return GetByteOffset(ioProvider.Parent);
			}
			return localByteOffset;
		}


		/// <summary>
		/// Diese Methode sagt aus, ob Hierarchic PLCs die Möglichkeit besitzen, hierarchische Slots zu verschieben, 
		/// </summary>
		/// <param name="ioProvider">
		/// IIoProvider Interface der Connector, Device oder IModule-Instanz, für die geprüft werden soll, ob Hierarchic PLCs die Möglichkeit besitzen, hierarchische Slots zu verschieben.</param>
		/// <returns>
		/// Bool Wert, der die Funktion von Connector, Device, IModule zurückgibt, mit der diese gibt an ob Hierarchic PLCs die Möglichkeit besitzen, hierarchische Slots zu verschieben.
		/// <para>-true: Hierarchische Slots können verschoben werden</para>
		/// <para>-false: Hierarchische Slots können nicht verschoben werden</para>
		/// </returns>
		private bool HasByteOffset(IIoProvider ioProvider)
		{
			bool localByteOffset = false;
			if (ioProvider is IConnector)
			{
				IConnector ioProvConnector = ioProvider as IConnector;
				if(ioProvConnector.CustomItems != null)
				{
					foreach(ICustomItem customItem in ioProvConnector.CustomItems)
					{
						string[] namespaceList = customItem.Name.Split(':');
						string itemName = string.Empty;
						if (namespaceList.Length == 2)
							itemName = namespaceList[1];
						else
							itemName = customItem.Name;

						if(itemName == "ByteOffset")
						{
							try
							{
								localByteOffset = true;
							}
							catch
							{

							}
						}
					}
				}
			}
			return localByteOffset;
		}

		/// <summary>
		/// Diese Methode sagt aus, um wieviele Byte Hierarchic PLCs die hierarchische Slots verschoben werden können, falls diese die Möglichkeit unterstützen.
		/// </summary>
		/// <param name="ioProvider">
		/// IIoProvider Interface der Connector, Device oder IModule-Instanz, für die geprüft werden soll, um wieviele Byte Hierarchic PLCs die hierarchische Slots verschoben werden können.</param>
		/// <returns>
		/// Int Wert, der die Funktion von Connector, Device, IModule zurückgibt, mit der diese gibt, um wieviele Byte Hierarchic PLCs die hierarchische Slots verschoben werden können.
		/// </returns>
		private int GetByteOffset(IIoProvider ioProvider)
		{
			// Returns the first ByteOffset value that parses; otherwise the parent chain is
			// searched, and the result is 0 once a non-connector is reached.
			int localByteOffset = 0;
			if (ioProvider is IConnector)
			{
				IConnector ioProvConnector = ioProvider as IConnector;
				if(ioProvConnector.CustomItems != null)
				{
					foreach(ICustomItem customItem in ioProvConnector.CustomItems)
					{
						string[] namespaceList = customItem.Name.Split(':');
						string itemName = string.Empty;
						if (namespaceList.Length == 2)
							itemName = namespaceList[1];
						else
							itemName = customItem.Name;

						if(itemName == "ByteOffset")
						{
							try
							{
								System.IO.StringReader stread = new System.IO.StringReader( customItem.Data );
								System.Xml.XmlTextReader xmlreader = new System.Xml.XmlTextReader( stread );
								xmlreader.XmlResolver = null;
								string elementText = xmlreader.ReadElementString(customItem.Name);
								return localByteOffset = int.Parse(elementText);
							}
							catch
							{

							}
						}
					}
				}
				return GetByteOffset(ioProvider.Parent);
			}
			return localByteOffset;
		}

		/// <summary>
		/// Default-Implementierung von der Interface-Methode IAddressAssignmentStrategy.ResolveAddress(IDirectVariable, IIoProvider)  
		/// </summary>
		/// <param name="addr">
		/// Managed IDirectVariable Adressenobjekt, bei dem die noch fehlenden hierarchischen Ebenen der Adresse aufgelöst werden.</param>
		/// <param name="ioProvider">
		/// IIoProvider Interface der Connector, Device oder IModule-Instanz zu der die Methode aufgerufen wird.</param>
		/// <returns>
		/// Unmanaged IDirectVariable Adressen-Objekt.
		/// </returns>
		/// <remarks>
		/// Löst die level und channel Komponenten einer Adresse auf.
		/// </remarks>	
		public IDirectVariable ResolveAddress(IDirectVariable addr, IIoProvider ioProvider)
		{
			// Fixed addresses are already complete and are returned as they are.
			if (addr is HierarchicFixedIecAddress)
				return addr;

			int nByteOffset = 0;
			if( HasAdditionalByteOffset(ioProvider) )
				nByteOffset = GetAdditionalByteOffset(ioProvider);

			AbstractStrategyHelper sh;
			int nOffsetDimension = GetOffsetDimension(ioProvider);
			if(nOffsetDimension == -1)
				return null;

			if(nOffsetDimension == 3)
				sh = new HierarchicStrategyHelper(nByteOffset);
			else
				sh = new FlatStrategyHelper();

			// The base address is computed freshly on every call, so each channel resolves against
			// the provider's current start address.
			IDirectVariable startAdr = this.ResolveBaseAddress(addr.Location, ioProvider);

			int nGranularity = ioProvider.GetGranularity(addr.Location);

			int[] offset = sh.GetComponentsNormalized(startAdr);
			// Rounds the start up to the provider's granularity so that channels begin on an
			// aligned boundary.
			offset = sh.AlignComponents(nGranularity, offset); // Aufrunden bei ungenauem Alignment
			int[] e = sh.GetComponentsNormalized(addr);

			int[] a;
			int nComponents;
			if(sh is HierarchicStrategyHelper)
			{
				nComponents = 3;
				a = new int[nComponents];
				a[0] = offset[0];

				// A nonzero AdditionalBytes value replaces the start byte, so every channel in the
				// slot is placed at that fixed byte plus its own byte offset before bit carry.
				if (nByteOffset != 0)
					a[1]= nByteOffset + e[1];
				else
					a[1] = offset[1] + e[1];

				a[2] = offset[2] + e[2];
				// Carries bit overflow into the byte, for example byte 1 with bit 11 becomes byte
				// 2 with bit 3.
				a[1] += a[2] / 8;
				a[2] = a[2] % 8;
			}
			else
			{
				nComponents = 2;
				a = new int[nComponents];
				a[0] = offset[0] + e[0];
				a[1] = offset[1] + e[1];
				// Flat carry works the same way: byte 5 with bit 9 becomes byte 6 with bit 1.
				a[0] += a[1] / 8;
				a[1] = a[1] % 8;

				int nNextHierarchy = sh.GetHierarchy(ioProvider, addr.Location);
				// A positive Hierachy value wraps the byte into that range and then shifts it by
				// the same value; with Hierachy 16 and byte 20 the result is 4 + 16 = 20.
				if(nNextHierarchy > 0)
					a[0] = a[0] % nNextHierarchy;

				a[0] += sh.GetHierarchy(ioProvider, addr.Location);
			}

			HierarchicFixedIecAddress res = new HierarchicFixedIecAddress(nComponents);
			res.Location = addr.Location;
			res.Size = addr.Size;
			res.Components = sh.GetComponentsNative(res.Size, a);
			return res;
		}

		/// <summary>
		/// Default-Implementierung von der Interface-Methode IAddressAssignmentStrategy.UpdateAddresses(IIoProvider).
		/// </summary>
		/// <param name="ioProvider">
		/// IIoProvider Interface der Connector, Device oder IModule-Instanz, bei dem die Berechnung der Adressen ausgelöst wird.</param>
		/// <remarks>
		/// Berechnet die Adressen der Slots des übergebenen IIoProviders und seiner Unterobjektehierarchie.
		/// </remarks>
		public void UpdateAddresses(IIoProvider ioProvider)
		{
			ArrayList inputList = new ArrayList();
			ArrayList outputList = new ArrayList();

			IParameterSet paramSet = ioProvider.ParameterSet;
			foreach(IParameter param in paramSet)
			{
				// Parameters that are not IParameter6 get the text "XXX" as their address before
				// they are sorted and placed; they must also implement IDataElement or the cast
				// throws.
				if(!(param is IParameter6))
					((IDataElement)param).IoMapping.IecAddress = "XXX";
				switch(param.ChannelType)
				{
					case ChannelType.Input:
						inputList.Add(param);
						break;
					case ChannelType.Output:
						outputList.Add(param);
						break;
					case ChannelType.InputOutput:
						// Input/output channels are addressed in the output area only.
						outputList.Add(param);
						break;
				}
			}
			// Sorting by Id here gives a defined order even when reading the device-description
			// order fails below.
			inputList.Sort(ParameterByIdComparer.Instance);
			outputList.Sort(ParameterByIdComparer.Instance);

			AbstractStrategyHelper sh;
			int nByteOffset = 0;
			if( HasAdditionalByteOffset(ioProvider) )
				nByteOffset = GetAdditionalByteOffset(ioProvider);
			
			int nOffsetDimension = GetOffsetDimension(ioProvider);
			
			if(nOffsetDimension == -1)
				return;

			if(nOffsetDimension == 3)
				sh = new HierarchicStrategyHelper(nByteOffset);
			else
				sh = new FlatStrategyHelper();

			// nExtentByte is computed but never passed to the helpers.
			int nExtentByte = 0;
			//checken ob die Phyisikalischen Systemslots aligned werden oder nur Ein/Ausgangsslots angeordnet.
			if(HasByteOffset(ioProvider))
				nExtentByte = GetByteOffset(ioProvider);

			bool isDevicedescritionOrder = false;

			// Any exception while reading the device object keeps the default Id order.
			try
			{
				if (typeof(IDeviceObject9).IsAssignableFrom(ioProvider.GetType()))
				{
					isDevicedescritionOrder = (ioProvider as IDeviceObject9).ShowParamsInDevDescOrder;
				}
				else
				{
					IMetaObject metaObj = ioProvider.GetMetaObject();
					if (metaObj != null && typeof(IDeviceObject9).IsAssignableFrom(metaObj.Object.GetType()) )
					{
						isDevicedescritionOrder = (metaObj.Object as IDeviceObject9).ShowParamsInDevDescOrder;
					}
				}
			}
			catch
			{
			}
			if (isDevicedescritionOrder)
			{
				inputList.Sort(ParameterByDevDescComparer.Instance);
				outputList.Sort(ParameterByDevDescComparer.Instance);
			}
			else
			{
				inputList.Sort(ParameterByIdComparer.Instance);
				outputList.Sort(ParameterByIdComparer.Instance);
			}

			// Inputs and outputs are placed independently, each in its own address area.
			sh.Update(ioProvider, inputList, DirectVariableLocation.DVLOC_INPUT, nByteOffset);
			sh.Update(ioProvider, outputList, DirectVariableLocation.DVLOC_OUTPUT, nByteOffset);
		}


		/// <summary>
		/// Diese Methode gibt die ggf. im Device, Connector hinterlegte Strategie der Adressberechnung der Connector aus.
		/// </summary>
		/// <param name="ioProvider">
		/// IIoProvider Interface der Connector, Device oder IModule-Instanz, für den ausgelesen wird, mit welcher Methodik die Adressen berechnet werden sollen.</param>
		/// <returns>
		/// Gibt eine Integer Zahl zurück mit der festgelegt wird wie viele Dimensionen die Adresse berechnet. 
		/// <para>-2: es wird eine flache Adressierung verwendet, d. h. eine Adresse setzt sich aus zwei Komponenten - Byte und Bit.</para>
		/// <para>-3: es wird eine Hierarchische berechnet, d. h. eine Adresse stetzt sich aus drei Komponenten zusammen - Slot-Nummer, Byte und Bit</para>
		/// </returns>
		private int GetOffsetDimension(IIoProvider ioProvider)
		{
			Debug.Assert(ioProvider != null);
			int localOffsetDimension = 0;
	
			// Provider type 4096 is always addressed flat, whatever its custom items say.
			if( ioProvider.TypeId == 4096)
			{
				return localOffsetDimension = 2;
			}
			else
			{
				if(typeof(IDeviceObject).IsAssignableFrom(ioProvider.GetType()))
				{
					IDeviceObject dev = ioProvider as IDeviceObject;
					// Devices are always hierarchic (3) and never reach the parent lookup.
					if (dev != null)
						return localOffsetDimension = 3;
				}
				else
				{
					// A provider that is neither a device nor type 4096 is treated as a connector;
					// if it is not one, dev is null and reading CustomItems throws.
					IConnector dev = ioProvider as IConnector;

						if(dev.CustomItems != null)
						{
							foreach(ICustomItem customItem in dev.CustomItems)
							{
								string[] namespaceList = customItem.Name.Split(':');
								string itemName = string.Empty;
								if (namespaceList.Length == 2)
									itemName = namespaceList[1];
								else
									itemName = customItem.Name;

								if(itemName == "AdressOffsetDimension")
								{
									try
									{
										System.IO.StringReader stread = new System.IO.StringReader( customItem.Data );
										System.Xml.XmlTextReader xmlreader = new System.Xml.XmlTextReader( stread );
										xmlreader.XmlResolver = null;
										string elementText = xmlreader.ReadElementString(customItem.Name);
										// A value that does not parse is skipped and the next
										// matching item or the parent is tried.
										localOffsetDimension = int.Parse(elementText);
										return localOffsetDimension;
									}
									catch
									{				
									}
								}
							}
						}
						
    				}
				// Walks up the tree until some ancestor defines the dimension; the root without
				// one returns -1, and callers then assign nothing.
				if(ioProvider.Parent != null)
					return GetOffsetDimension(ioProvider.Parent);

				return -1;
				}
			}

		#endregion
	}
    
	
	/// <summary>
	/// Detaillierte Adressbeschreibung für alle PLCs, die kein CAN bus verwenden
	/// </summary>
	internal abstract class AbstractStrategyHelper
	{
		public abstract void Update(IIoProvider ioProvider, IList paramList,
						DirectVariableLocation location, int nByteOffset);
		public abstract int[] GetComponentsNative(DirectVariableSize size, int[] original);
		public abstract int[] GetComponentsNormalized(IDirectVariable addr);
		public abstract int[] AlignComponents(int nGranularity, int[] offset);
		public abstract HierarchicFixedIecAddress ParseIecAddress(string st);

		public abstract IIoProvider GetPredecessor(IIoProvider ioProvider);
		public int GetByteSize(DirectVariableSize size)
		{
			switch(size)
			{
				case DirectVariableSize.DVSIZE_BYTE:
					return 1;
				case DirectVariableSize.DVSIZE_WORD:
					return 2;
				case DirectVariableSize.DVSIZE_DWORD:
					return 4;
				case DirectVariableSize.DVSIZE_LWORD:
					return 8;
				default:
					return 0;
			}
		}

		public abstract int[] GetNextOffsetAfter(IDirectVariable addr);

		protected static DirectVariableSize GetSize(IDataElement elem)
		{
			// Only leaf elements have a base type that maps to one size; structured elements must
			// be split first.
			Debug.Assert(!elem.HasSubElements);
				
			return GetSize(elem.BaseType);
		}
		
		protected static DirectVariableSize GetSize(string stType)
		{
			switch (stType.ToUpper())
			{
				case "BIT":
				case "BOOL":
					return DirectVariableSize.DVSIZE_BIT;

				case "BYTE":
				case "USINT":
				case "SINT":
					return DirectVariableSize.DVSIZE_BYTE;

				case "WORD":
				case "UINT":
				case "INT":
					return DirectVariableSize.DVSIZE_WORD;

				case "DWORD":
				case "UDINT":
				case "DINT":
				case "REAL":
					return DirectVariableSize.DVSIZE_DWORD;

				case "LWORD":
				case "ULINT":
				case "LINT":
				case "LREAL":
					return DirectVariableSize.DVSIZE_LWORD;

				// Unknown type names are treated as one byte wide.
				default:
					return DirectVariableSize.DVSIZE_BYTE;
			}
		}
		
		protected static DirectVariableSize GetSize(int nByteSize)
		{
			switch(nByteSize)
			{
				// A byte size of 0, and any unsupported size such as 3, maps to BIT.
				case 0:
					return DirectVariableSize.DVSIZE_BIT;
				case 1:
					return DirectVariableSize.DVSIZE_BYTE;
				case 2:
					return DirectVariableSize.DVSIZE_WORD;
				case 4:
					return DirectVariableSize.DVSIZE_DWORD;
				case 8:
					return DirectVariableSize.DVSIZE_LWORD;
				default:
					return DirectVariableSize.DVSIZE_BIT;
			}		
		}
		

		protected int GetIndexOfIoProvider(IIoProvider[] providerList, IIoProvider provider)
		{
			for(int i=0; i < providerList.Length; i++)
			{
				if(provider.IoProviderEquals(providerList[i]))
					return i;
			}
			// Returns -1 when the provider is not in the list.
			return -1;
		}

		/// <summary>
		/// Follows the last child at every level, giving the node visited last in a depth-first
		/// walk of the subtree.
		/// </summary>
		protected IIoProvider GetLastNodeOfSubtree(IIoProvider rootOfSubtree)
		{
			IIoProvider[] children = rootOfSubtree.Children;
			if(children == null || children.Length == 0)
				return rootOfSubtree;
			return GetLastNodeOfSubtree(children[children.Length - 1]);
		}
		/// <summary>
		/// Diese Methode gibt die ggf. im Device, Connector hinterlegte Sortierung der Modulen in einer zentralen VariablenMap
		/// </summary>
		/// <param name="ioProvider">
		/// IIoProvider Interface der Connector, Device oder IModule-Instanz, für den ausgelesen wird, mit welcher Methodik die Adressen berechnet werden sollen.</param>
		/// <returns>
		/// Gibt eine Integer Zahl zurück mit der festgelegt wird in welchen Array-Slot das Modul 
		/// </returns>
		public int GetHierarchy(IIoProvider ioProvider, DirectVariableLocation location)
		{
			int localHierachy = 0;
			if (ioProvider is IConnector)
			{
				IConnector ioProvConnector = ioProvider as IConnector;
				if(ioProvConnector.CustomItems != null)
				{
					foreach(ICustomItem customItem in ioProvConnector.CustomItems)
					{
						string[] namespaceList = customItem.Name.Split(':');
						string itemName = string.Empty;
						if (namespaceList.Length == 2)
							itemName = namespaceList[1];
						else
							itemName = customItem.Name;

						if(itemName == "Hierachy")
						{
							try
							{
								System.IO.StringReader stread = new System.IO.StringReader( customItem.Data );
								System.Xml.XmlTextReader xmlreader = new System.Xml.XmlTextReader( stread );
								xmlreader.XmlResolver = null;
								// Read moves to the element first; content that is not an integer
								// is ignored and the next item or the parent is tried.
								xmlreader.Read();
								int iIndexToWrite = xmlreader.ReadElementContentAsInt();
								return iIndexToWrite;
							}
							catch
							{

							}
						}
					}
				}
				// Parent must be non-null here; a chain that reaches a non-connector returns slot
				// 0.
				return GetHierarchy(ioProvider.Parent, location);
			}
			return localHierachy;
		}

	}
}
