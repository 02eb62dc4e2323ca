/*
 * Looks up a parameter section by name, either at the top level of a parameter set or below a
 * given section, and creates it through the set's string table when it is missing.
 */
using _3S.CoDeSys.Core;
using _3S.CoDeSys.DeviceObject;

namespace DRAVEVIO.LegacyPLCNode
{
    public static class ParameterHelper
    {
        /// <summary>
        /// Returns the first section whose Name equals stName exactly, or null when none does.
        /// </summary>
        public static IParameterSection2 FindSection(IParameterSection2[] sections, string stName)
        {
            foreach(var section in sections)
            {
                if(section.Name == stName)
                {
                    return section;
                }
            }

            return null;
        }
        public static IParameterSection2 GetOrCreateSection(IParameterSet2 param, IParameterSection2 subsection, string stName)
        {
            return GetOrCreateSection(param, subsection, stName, string.Empty);
        }
        public static IParameterSection2 GetOrCreateSection(IParameterSet2 param, IParameterSection2 subsection, string stName, string stDescription)
        {
            IParameterSection2 section;

            IParameterSection2[] sections;
            // A null subsection means that both the search and any new section are at the top
            // level of param.
            if (subsection == null)
            {
                sections = param.GetTopLevelSections();
            }
            else
            {
                sections = subsection.SubSections;
            }

            section = FindSection(sections, stName);

            if(section == null)
            {
                // Without a string table no section is created and null is returned; the
                // three-argument overload uses an empty description.
                if(param.StringTable != null)
                {
                    IStringTable st = param.StringTable;
                    if (subsection == null)
                    {
                        section = param.AddParameterSection(st.CreateStringRef("", "", stName), st.CreateStringRef("","", stDescription), -1);
                    }
                    else
                    {
                        section = subsection.AddSubSection(st.CreateStringRef("", "", stName), st.CreateStringRef("","", stDescription), -1);
                    }
                }
            }
            return section;
        }
    }
}
