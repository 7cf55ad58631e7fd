/*
 * Builds a plain-text license notice for one platform. It starts with the header and a bulleted
 * list of the components that target that platform, then gives each such component's name and
 * license text in its own dash-divided section.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine.Serialization;
using Zenject;

namespace TalreLin.AccountServices.Legal
{
    using UnityEngine;

    [Serializable]
    public class 
        LegalInformation : ScriptableObject
    {
        [FormerlySerializedAs("ThirdPartyComponents")]
        public ThirdPartyComponent[] thirdPartyComponents;

        public string GetLegalInfoContent(string header)
        {
            return GetLegalInfoContent(header, Application.platform);
        }
        
        /// <summary>
        /// Both loops apply the same platform filter in array order, so bullets and sections match.
        /// For example, on iOS, with A targeting every platform and B only Android, only A appears.
        /// </summary>
        public string GetLegalInfoContent(string header, RuntimePlatform platform)
        {
            var builder = new StringBuilder();
            builder.Append(header);
            
            // add component name
            foreach(var component in thirdPartyComponents.Where(c => c.Targets(platform)))
                builder.Append("\n* ").Append(component.name);
            
            builder.Append("\n\n\n");
            foreach(var component in thirdPartyComponents.Where(c => c.Targets(platform)))
            {
                builder.Append("\n-------------------------\n");
                builder.Append(component.name).Append("\n\n");
                builder.Append(component.licenseText.text);
            }
            return builder.ToString();
        }
    }
}
