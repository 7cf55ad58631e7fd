/*
 * Reacts to locale changes by writing the UI language into the OAuth settings as a "locale"
 * authorization parameter. It changes the shared settings object itself rather than a copy.
 */
using System.Linq;
using VALROVIA.Backend.OAuth;
using VALROVIA.Glocalization;

namespace TalreLin.AccountServices.Backend
{
    public class OAuthLocaleParameterBinder : ILocaleHandler
    {
        private const string localeParameterName = "locale";
        private readonly OAuthSettings oAuthSettings;

        public OAuthLocaleParameterBinder(OAuthSettings oAuthSettings)
        {
            this.oAuthSettings = oAuthSettings;
        }

        public void OnLocaleSet(Glocale locale, Glocale localeUI)
        {
            // Looks up an existing entry by key so repeated locale changes reuse it; if several
            // entries share the key, only the first is updated.
            OAuthSettings.AdditionalAuthorizationParameter authorizationParameter = oAuthSettings.additionalAuthorizationParameters.FirstOrDefault(authorizationParameter => authorizationParameter.key == localeParameterName);
            
            if (authorizationParameter == null)
            {
                // First call adds the entry, later calls only overwrite its value.
                authorizationParameter = new OAuthSettings.AdditionalAuthorizationParameter(localeParameterName, GetOAuthParameterValue(locale, localeUI));
                oAuthSettings.additionalAuthorizationParameters.Add(authorizationParameter);
            }
            else
            {
                authorizationParameter.value = GetOAuthParameterValue(locale, localeUI);
            }
        }

        private string GetOAuthParameterValue(Glocale locale, Glocale localeUI)
        {
            // Only the UI locale matters; for example a UI culture of fr-FR gives "fr".
            return localeUI.CultureInfo.TwoLetterISOLanguageName;
        }
    }
}
