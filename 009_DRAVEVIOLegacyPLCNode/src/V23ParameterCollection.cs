using System.Collections.Generic;

namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// a collection of V23Parameter objects
    /// path is the device name path in the network
    /// </summary>
    public class V23ParameterCollection
    {
        /// <summary>
        /// The path is fixed at construction and has no setter, so every parameter added to this
        /// collection belongs to that one device path.
        /// </summary>
        private string _stPath;
        private List<V23Parameter> _v23Parameter = new List<V23Parameter>();

        public V23ParameterCollection(string stPath)
        {
            _stPath = stPath;
        }

        public int Count
        {
            get { return _v23Parameter.Count; }
        }

        public string Path
        {
            get { return _stPath; }
        }

        public void AddV23Parameter(V23Parameter para)
        {
            _v23Parameter.Add(para);
        }

        public V23Parameter this[int nIndex]
        {
            get { return _v23Parameter[nIndex]; }
        }
    }
}
