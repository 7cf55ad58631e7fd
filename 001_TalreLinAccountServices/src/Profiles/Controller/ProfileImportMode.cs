/*
 * Chooses whether a profile import handles one profile or several.
 */
using System;
using Ralvania.Profiles;
using VALROVIA.Core;

namespace TalreLin.AccountServices.Profiles.Controller
{
    public enum ProfileImportMode
    {
        Single,
        Multiple
    }
}
