using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.DeviceEditor;
using PELTELOR.ElreVia.Core.Encoding;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Projects;
using PELTELOR.ElreVia.Core.Standard;
using PELTELOR.ElreVia.Core.Variables;
using PELTELOR.ElreVia.Core.Globalization;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Dialogs;
using PELTELOR.ElreVia.Core;

using PELTELOR.ElreVia.DeviceEditorEthercat;
using PELTELOR.ElreVia.Ethercat.ModularDevice;


namespace PELTELOR.ElreVia.Ethercat
{
	/// <summary>
	/// Editor for a master connector. It always shows exactly one page.
	/// </summary>
	class EthercatMasterConnectorEditor : EthercatBaseEditor
    {

        private EthercatMasterEditorPage _masterPage;

        /// <summary>
        /// Get the page collection for this connector editor
        /// </summary>
        public override IEditorPage[] Pages
        {
            get
            {
                // Call Reload before reading Pages. Before that, the array holds one null entry.
                return new IEditorPage[]{
					_masterPage
					};
            }
        }

        /// <summary>
        /// Reload the connector editor pages
        /// </summary>
        public override void Reload()
        {
            // The page is built fresh on every reload. A failure is reported as an error message
            // and not rethrown, so _masterPage may stay null or be half set up.
            try
            {
                _masterPage = new EthercatMasterEditorPage();
                _masterPage.Editor = this;
                _masterPage.ConnectorEditorFrame = base.ConnectorEditorFrame;
                _masterPage.ConnectorId = base.ConnectorId;
                _masterPage.Reload();

                return;
            }
            catch (Exception ex)
            {
                SystemInstances.Engine.MessageService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Save all changes from the connector editor's pages
        /// </summary>
        /// <param name="bCommit"></param>
        public override void Save(bool bCommit)
        {
            // Throws if Reload never created the page.
            _masterPage.Save(bCommit);
            return;
        }
    }
}
