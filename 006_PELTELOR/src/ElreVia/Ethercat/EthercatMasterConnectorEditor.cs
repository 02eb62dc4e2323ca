/*
 * Hosts the single settings page of an EtherCAT master connector inside the framework's editor
 * frame. Reload builds that page and gives it this editor, the frame and the connector id. Pages
 * and Save then act on that same page, so both rely on Reload having run first.
 */
using System;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.Core.Messages;
using _3S.CoDeSys.Core;

using PELTELOR.ElreVia.Ethercat.ModularDevice;


namespace PELTELOR.ElreVia.Ethercat
{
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
                // Before Reload has run, this array holds a single null entry.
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
            try
            {
                // A new page is built on every Reload, so no page state carries over from an
                // earlier load.
                _masterPage = new EthercatMasterEditorPage();
                _masterPage.Editor = this;
                _masterPage.ConnectorEditorFrame = base.ConnectorEditorFrame;
                _masterPage.ConnectorId = base.ConnectorId;
                _masterPage.Reload();

                return;
            }
            catch (Exception ex)
            {
                // Failures are reported through the message service and not rethrown.
                SystemInstances.Engine.MessageService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Save all changes from the connector editor's pages
        /// </summary>
        /// <param name="bCommit"></param>
        public override void Save(bool bCommit)
        {
            _masterPage.Save(bCommit);
            return;
        }
    }
}
