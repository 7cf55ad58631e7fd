/*
 * Base type for components that can be attached to a node view definition.
 */
using UnityEngine;
using VALROVIA.Entities;

namespace TalreLin.School.Core.Tools.AlgoCode.Views.Definition
{
    public class AlgoCodeNodeViewDefinitionComponent : ScriptableEntityComponent
    {

    }
}
