using System;
using System.Diagnostics;
using System.Windows.Forms;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using System.Drawing;

namespace DRAVEVIO.LegacyPLCNode
{
	/// <summary>
	/// Factory for Legacy PLCLogic instances.
	/// </summary>
	[TypeGuid("{48A38640-7F1C-476f-B07E-054CAEDE2517}")]
	public class LegacyPLCLogicObjectFactory : IObjectFactory
	{
		#region properties

		#region static TypeGuid

		/// <summary>
		/// Gets the manually defined TypeGuid
		/// </summary>
		public static Guid TypeGuid
		{
			get
			{
				// Read from the class attribute so the value always matches the registered type
				// id.
				TypeGuidAttribute[] atts = typeof(LegacyPLCLogicObjectFactory).GetCustomAttributes(typeof(TypeGuidAttribute), false) as TypeGuidAttribute[];
				if (atts != null && atts.Length > 0)
					return atts[0].Guid;
				return Guid.Empty;
			}
		}

		#endregion

		#region IObjectFactory Members

		/// <summary>
		/// Get ids namespace (nyi)
		/// </summary>
		public Guid Namespace
		{
			get { return Guid.Empty; }
		}

		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <value></value>
		public string Name
		{
            get { return Properties.Resources.ObjectName;
            }
		}

		/// <summary>
		/// Gets the description string.
		/// </summary>
		/// <value></value>
		public string Description
		{
            get { return Properties.Resources.ObjectDescription;
            }
		}

		public System.Drawing.Icon SmallIcon
		{
			get { return Properties.Resources.SmallIcon; }
		}

		/// <summary>
		/// Gets the 32x32 large Icon.
		/// </summary>
		/// <value></value>
		public System.Drawing.Icon LargeIcon
		{
			get { return Properties.Resources.LargeIcon; }
		}

		/// <summary>
		/// Gets this factory's wizard page.
		/// </summary>
		public Control WizardPage
		{
			get
			{
				// The factory is not meant to be used through a wizard, so calls here are reported
				// in debug builds.
				Debug.Fail("Unexpected call.");
				return null;
			}
		}

		/// <summary>
		/// Gets the object name control.
		/// </summary>
		public Control ObjectNameControl
		{
			get
			{
				Debug.Fail("Unexpected call.");
				return null;
			}
		}

		/// <summary>
		/// Gets the object base name.
		/// </summary>
		public string ObjectBaseName
		{
			// New objects are named after the resource name of the factory.
			get { return Name; }
		}

		#endregion
		#endregion

		#region methods

		#region IObjectFactory Members

		/// <summary>
		/// Creates the specific object.
		/// </summary>
		/// <returns>The created object.</returns>
		public IObject Create()
		{
            return new LegacyPLCLogic();
		}

		/// <summary>
		/// Notifier for finalize creation.
		/// </summary>
		/// <param name="nProjectHandle"></param>
		/// <param name="guidObject"></param>
		public void ObjectCreated(int nProjectHandle, Guid guidObject)
		{
			return;
		}

		/// <summary>
		/// Creates the specific object in batch mode.
		/// </summary>
		/// <param name="stBatchArguments">
		/// Creation details; not evaluated.
		/// </param>
		/// <returns>The created object.</returns>
		public IObject Create(string[] stBatchArguments)
		{
			// Batch arguments are ignored; batch creation gives the same empty object as
			// interactive creation.
			IObject newObject = Create();
			return newObject;
		}

		/// <summary>
		/// Gets the object's exact type.
		/// </summary>
		public Type ObjectType
		{
			get
			{
				return typeof(LegacyPLCLogic);
			}
		}

        /// <summary>
        /// Return containing object types.
        /// </summary>
        public Type[] EmbeddedObjectTypes
        {
            get
            {
                return null;
            }
        }
		#endregion

		#endregion

        /// <summary>
        /// Checks if creation of object is possible under the specified parent object.
        /// </summary>
        public bool AcceptsParentObject(IObject parentObject)
        {
            // Creation under any parent through this factory is refused.
            return false;
        }
	}
}
