/*
 * Asset that pairs a token with the prefab instantiated for it. It also holds definition
 * components, such as initializers, that the view builder applies to each new view.
 */
using UnityEngine;
using VALROVIA.Entities;

namespace TalreLin.School.Core.Tools.AlgoCode.Views.Definition
{
    [CreateAssetMenu(menuName = "TalreLin/School/AlgoCode/TokenViewDefinition")]
    public class AlgoCodeNodeViewDefinition : ScriptableEntity<AlgoCodeNodeViewDefinitionComponent>
    {
        [SerializeField]
        public string token;

        [SerializeField]
        AlgoCodeNodeView prefab;

        public string Token => token;

        public AlgoCodeNodeView Prefab => prefab;
    }

}
