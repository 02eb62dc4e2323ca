/*
 * Holds descriptive data about one task as plain settable properties: name, index, instance
 * number, handle, identifier, version, priority, diagnostic structure count and status code. A
 * private table maps diagnostic structure ids to task handles.
 */
using System;
using System.Collections;

namespace GarteDor
{
	public class TaskNetX
	{
		/// <summary>
		/// Keys are DiagId and values are TaskHandle, both stored as boxed uint.
		/// </summary>
		Hashtable table;
        // CiFTask
        private string name;
		private uint index;
		private uint instanceNumber;
        private uint handle;
        private uint identifier;
        private string version;
        private uint numberOfDiagStructures;
        private uint priority;
		/// <summary>
		/// Stays -1 until a status is assigned.
		/// </summary>
		private int statusCode = -1;  

        public TaskNetX()
		{
            table = new Hashtable();
		}

        /* Table management for given tasks */
        private void EnterDiagStructID(uint DiagId, uint TaskHandle)
		{
            // Hashtable.Add throws when the same DiagId is entered twice.
            table.Add(DiagId, TaskHandle);
		}
 
		/// <summary>
		/// Returns false and leaves TaskHandle unchanged when the id is absent. The unboxing cast
		/// expects a uint value, which EnterDiagStructID stores.
		/// </summary>
		private bool GetTaskHandlebyDiagId(uint DiagId, ref uint TaskHandle)
		{
			bool bTaskHandle = table.ContainsKey(DiagId);			
			if(bTaskHandle == true)
			{
                TaskHandle = (uint)table[DiagId];
                return (true);
			}
			return (false);
		}
        // Properties

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public uint Index
        {
            get { return index; }
            set { index = value; }
        }

        public uint InstanceNumber
        {
            get { return instanceNumber; }
            set { instanceNumber = value; }
        }

        public uint Handle
        {
            get { return handle; }
            set { handle = value; }
        }

        public uint Identifier
        {
            get { return identifier; }
            set { identifier = value; }
        }

        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        public uint NumberOfDiagStructures
        {
            get { return numberOfDiagStructures; }
            set { numberOfDiagStructures = value; }
        }

        public uint Priority
        {
            get { return priority; }
            set { priority = value; }
        }

        public int StatusCode
        {
            get { return statusCode; }
            set { statusCode = value; }
        }
	}
}
