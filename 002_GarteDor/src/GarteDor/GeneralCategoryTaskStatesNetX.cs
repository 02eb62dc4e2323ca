using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.Core;

namespace GarteDor
{
    /// <summary>
    /// Reads the current states of the (one and only) task of the netX chip plus states of protocol stack, firmware, host application.
    /// </summary>

    public class GeneralCategoryTaskStatesNetX : DiagCategoryNetX
    {
        public GeneralCategoryTaskStatesNetX(DiagObject parent): base(parent)
        {

        }

        protected override void BuildObject()
        {
            
        }

        public override void SaveDiagnosticData(byte[] result)
        {
            return;
        }
        
        /// <summary>
        /// A length of 0 means no response data is expected for this category.
        /// </summary>
        public override int CategoryReceiveMessageLength
        {
            get { return 0; }
        }

        protected override byte TaskNumber
        {
            get { return 0x00;}
        }

        protected override byte StructureNumber
        {
            get {return 0x00; }
        }

        public override uint NetXCommandId
        {
            get { return 0x00; }
        }

        /// <summary>
        /// Nothing is decoded; the category reports no values.
        /// </summary>
        public override void Decode()
        {
        }

        public override string Name
        {
            get { return "Resources"; }
        }
    }
}
