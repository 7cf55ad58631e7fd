/*
 * Specializes the generic type manager for strings and reports LocalizationTextBundle as its
 * bundle type.
 */
using System;
using VALROVIA.Glocalization;

namespace VALROVIA.Glocalization.Plugin
{
    public class LocalizationTextManager : LocalizationTypeManager<string>
    {
        public override Type LocalizationBundleType
        {
            get { return typeof(LocalizationTextBundle); }
        }
    }
}
