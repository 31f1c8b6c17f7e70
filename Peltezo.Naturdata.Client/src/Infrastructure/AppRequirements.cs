/*
 * Supplies the fixed set of parameter names, grouped by area: programs, form definitions, activity
 * types, parameters and units, field codes, species, authorities and actors, status, and location
 * search.
 */
using System.Collections.Generic;

namespace Peltezo.Naturdata.Client.Infrastructure
{
    public static class AppRequirements
    {
        public static IEnumerable<string> RequiredParameterList
        {
            get
            {
                // Each read builds a new array, so a caller that casts the result and changes it
                // affects only its own copy.
                return new[]
                       {
                           //Programs
                           "ProgramList",
                           //FormDef
                           "FormDefsList",
                           "Form",
                           //Activity Type
                           "NatureTypeList",
                           //Parameter
                           "ParameterList",
                           "UnitList",
                           //Field Codes
                           "CodeList", 
                           "SpeciesList",
                           "AuthorityList",
                           "ActorListByAuthority",
                           //Status
                           "StatusList",
                           
                           //Location Search
                           "LocationList"
                       };
            }
        }
    }
}
