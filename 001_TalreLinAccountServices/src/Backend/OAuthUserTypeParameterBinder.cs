using System.Linq;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Login.Controllers;
using VALROVIA.Backend.OAuth;

namespace TalreLin.AccountServices.Backend
{
    /// <summary>
    /// Keeps the sign-in user type parameter in step with the chosen user type.
    /// </summary>
    public class OAuthUserTypeParameterBinder : IUserTypeObserver
    {
        private const string userTypeParameterName = "user_type";
        private readonly OAuthSettings oAuthSettings;

        public OAuthUserTypeParameterBinder(OAuthSettings oAuthSettings)
        {
            this.oAuthSettings = oAuthSettings;
        }

        public void OnUserType(UserType userType)
        {
            // At most one user type entry is kept: it is updated if present, otherwise added.
            var parameter = oAuthSettings.additionalAuthorizationParameters.FirstOrDefault(p => p.key == userTypeParameterName);
            if (parameter == null)
                oAuthSettings.additionalAuthorizationParameters.Add(new OAuthSettings.AdditionalAuthorizationParameter(userTypeParameterName, userType.ToString().ToLowerInvariant()));
            else
                parameter.value = userType.ToString().ToLowerInvariant();
        }
    }
}
