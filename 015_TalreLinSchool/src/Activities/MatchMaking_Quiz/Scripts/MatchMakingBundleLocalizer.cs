/*
 * Asset that looks up a card bundle by its Unity object name in a serialized list. When several
 * bundles share a name, the first one in list order is returned. A missing name throws
 * ArgumentException rather than returning null, so callers get no null result.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.School.Activities.MatchMaking_Quiz.Scripts
{
    [CreateAssetMenu(fileName = "MatchMakingBundleLocalizer", menuName="We Want To Create/MatchMakingBundleLocalizer")]
    public class MatchMakingBundleLocalizer : ScriptableObject
    {
        [SerializeField] private List<MatchMakingBundle> bundles;

        public MatchMakingBundle GetBundle(string bundleName)
        {
            MatchMakingBundle found = bundles.FirstOrDefault(bundle => bundle.name == bundleName);

            if (found == null)
            {
                throw new System.ArgumentException($"The bundle identifier {bundleName} could not be found");
            }

            return found;
        } 
    }
}
