using System;
using _3S.CoDeSys.Core.Commands;
using DRAVEVIO.LegacyPLCNode.Properties;

namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// Category for DRAVEVIO commands.
    /// </summary>
    [_3S.CoDeSys.Core.Components.TypeGuid("{E874C07B-CF1E-497a-AAD8-93107BB3DFE1}")]
    public class DRAVEVIOCommandCategory : ICommandCategory
    {
        #region ICommandCategory Members

        /// <summary>
        /// Text.
        /// </summary>
        public string Text
        {
            // The text doubles as the description.
            get { return Resources.DRAVEVIOComands; }
        }

        /// <summary>
        /// Description.
        /// </summary>
        public string Description
        {
            get { return Resources.DRAVEVIOComands; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Static method to get typ guid form class.
        /// </summary>
        /// <returns>Guid.</returns>
        public static Guid TypeGuid
        {
            // Reads the GUID from the class's own TypeGuid attribute so commands and this category
            // never disagree on it.
            get {	return ((_3S.CoDeSys.Core.Components.TypeGuidAttribute)
                        (typeof(DRAVEVIOCommandCategory).GetCustomAttributes
                        (typeof(_3S.CoDeSys.Core.Components.TypeGuidAttribute), false)[0])).Guid;}
        }

        #endregion
    }
}
