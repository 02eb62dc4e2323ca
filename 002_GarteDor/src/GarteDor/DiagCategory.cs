/*
 * DiagProperty is a plain name and value pair. DiagObject is the base for diagnostic objects that
 * own a list of IDiagCategory entries, a coupler index and a PlcOnlineConnection. Subclasses fill
 * themselves in through BuildObject, which the constructor calls.
 */
using _3S.CoDeSys.Core.Objects;
using System.Collections.Generic;

namespace GarteDor
{
    public class DiagProperty
    {
        string name;
        string diagValue;

        public DiagProperty(string name)
        {
            this.name = name;
        }

        public string DiagValue
        {
            get { return diagValue; }
            set { diagValue = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }

    public abstract class DiagObject
    {
        string name;
        protected ushort couplerIndex;
        PlcOnlineConnection onlineConnection;

        IList<IDiagCategory> categories = new List<IDiagCategory>();
        public DiagObject(ushort couplerIndex, PlcOnlineConnection con)
        {
            this.couplerIndex = couplerIndex;
            // A coupler index of 3 is stored and exposed by CouplerIndex as 4.
            this.couplerIndex++; // increment because actual diagnostic category starts at +1 from coupler index
            // BuildObject runs before the connection is stored, so an override sees
            // OnlineConnection as null; field initializers have already run, so categories is an
            // empty list it can fill.
            this.BuildObject();
            this.onlineConnection = con;
        }

        /// <summary>
        /// Resolves any needed properties and initializes the object.
        /// </summary>
        public abstract void BuildObject();

        public ushort CouplerIndex
        {
             get  {  return couplerIndex;  }
        }
        public PlcOnlineConnection OnlineConnection
        {
            get { return onlineConnection; }
            set { onlineConnection = value;}
        }

        public IList<IDiagCategory> Categories
        {
            get { return categories; }
            set {categories = value;}
        }

        public string Name
        {
            get {return name;}
            set {name = value; }
        }
    }
}
