/*
 * Builds, once in the static constructor, name arrays for all cultures the runtime reports. The
 * specific-culture arrays are sorted by culture name, and the neutral-culture names keep the order
 * GetCultures returns.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Zenject;
using Random = System.Random;

namespace VALROVIA.Glocalization
{
    public static class CultureInfoUtils
    {
        public static string[] AvailableSpecificCultureNames { get; private set; }
        public static string[] AvailableNeutralCultureNames { get; private set; }
        public static string[] AvailableSpecificCultureDisplayNames { get; private set; }

        static CultureInfoUtils()
        {
            Initialize();
        }
        
        private static void Initialize()
        {
            CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .OrderBy(c => c.Name).ToArray();
            
            AvailableSpecificCultureNames = cultures.Select(c => c.Name).ToArray();
            // Index i here describes the same culture as index i of AvailableSpecificCultureNames,
            // because both arrays are projected from the same sorted array.
            AvailableSpecificCultureDisplayNames = cultures.Select(c => c.DisplayName).ToArray();
            AvailableNeutralCultureNames =  CultureInfo.GetCultures(CultureTypes.NeutralCultures)
                .Select(c => c.Name).ToArray();
        }
    }
}
