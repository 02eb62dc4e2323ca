using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core.Commands;


namespace PELTELOR.ElreVia.Ethercat
{
    /// <summary>
    /// this class provides functionality for operations on the param tree
    /// </summary>
    public class SectionHelper
    {
        /// <summary>
        /// search for the parameter subsection.
        /// </summary>
        /// <param name="sections">the subsections this param holds</param>
        /// <param name="stName">matching string</param>
        /// <returns>found object</returns>
        private static IParameterSection2 FindSection(IParameterSection2[] sections, string stName)
        {
            foreach (IParameterSection2 subsection in sections)
            {
                if (subsection.Name == stName)
                {
                    return subsection;
                }
            }
            return null;
        }

        /// <summary>
        /// if there's no param or subparam, this method will create one.
        /// </summary>
        /// <param name="param">the param we refer to</param>
        /// <param name="subsection">the subsection under our param</param>
        /// <param name="stName">name</param>
        /// <returns>the found or created section</returns>
        public static IParameterSection2 GetOrCreateSection(IParameterSet2 param, IParameterSection2 subsection, string stName)
        {
            IParameterSection2 obFound;
            IParameterSection2[] rootContainer;

            if (subsection == null)
                rootContainer = param.GetTopLevelSections();
            else
                rootContainer = subsection.SubSections;

            obFound = FindSection(rootContainer, stName);

            // Nothing is created without a string table. The result is then null when the section
            // is missing.
            if (obFound == null && param.StringTable != null)
            {
                IStringTable stringTable = param.StringTable;
                if (subsection == null)
                {
                    // Index -1 is passed for both new top-level sections and new subsections.
                    obFound = param.AddParameterSection(stringTable.CreateStringRef("", "", stName), stringTable.CreateStringRef("", "", ""), -1);
                }
                else
                {
                    obFound = subsection.AddSubSection(stringTable.CreateStringRef("", "", stName), stringTable.CreateStringRef("", "", ""), -1);
                }
            }
            return obFound;
        }
    }
}
