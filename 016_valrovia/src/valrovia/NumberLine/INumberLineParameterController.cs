/*
 * Joins parameter getters and setters. The change callback receives only the getter view, so
 * listeners can read the parameters but not set them through it.
 */
using System;

namespace VALROVIA.NumberLine
{
    public interface INumberLineParameterController : INumberLineParametersGetters, INumberLineParamtersSetters
    {
        System.Action<INumberLineParametersGetters> OnParametersChanged { get; set; }
    }
}
