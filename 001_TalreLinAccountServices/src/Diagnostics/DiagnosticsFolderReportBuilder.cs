/*
 * Adds account-level metadata to the shared diagnostics folder report builder. GetMetadata lazily
 * yields the user id, the user type and the current profile id, read from the injected login, user
 * type and profile session services. It then appends the pairs the base builder produces. A
 * missing user or profile is reported as the string "none".
 */
using System.Collections.Generic;
using TalreLin.AccountServices.Login;
using Ralvania.Profiles.Session;
using VALROVIA.LoginAccess;
using Zenject;

namespace TalreLin.AccountServices.Diagnostics
{
    using TalreLin.Diagnostics.Reports;

    public class DiagnosticsFolderReportBuilder : global::TalreLin.Diagnostics.Reports.DiagnosticsFolderReportBuilder
    {
        private readonly ILoginAccessController loginAccessController;
        private readonly IUserTypeManager userTypeManager;
        private readonly IProfileSessionManager profileSessionManager;

        public DiagnosticsFolderReportBuilder(
            Settings settings, 
            ILoginAccessController loginAccessController,
            IUserTypeManager userTypeManager,
            IProfileSessionManager profileSessionManager) : base(settings)
        {
            this.loginAccessController = loginAccessController;
            this.userTypeManager = userTypeManager;
            this.profileSessionManager = profileSessionManager;
        }

        public override IEnumerable<KeyValuePair<string, string>> GetMetadata()
        {
            // Each value is read when enumeration reaches its yield, so it shows the state at
            // report time, not at construction.
            yield return new KeyValuePair<string, string>(
                "userId", loginAccessController.CurrentUser == null ? "none" : loginAccessController.CurrentUser.Id);

            yield return new KeyValuePair<string, string>(
                "userType", userTypeManager.UserType.ToString());

            // Only the profile's Id is reported, reached through the session's Profile property.
            yield return new KeyValuePair<string, string>(
                "currentProfile", profileSessionManager.GetCurrent() == null ? "none" : profileSessionManager.GetCurrent().Profile.Id);

            // The base metadata comes after the three account fields, which keeps those fields
            // first in the output order.
            foreach (var field in base.GetMetadata())
            {
                yield return field;
            }
        }
    }
}
