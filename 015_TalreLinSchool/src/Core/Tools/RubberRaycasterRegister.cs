/*
 * Registers the serialized raycaster with the optionally injected rubber on Awake and unregisters
 * it on destroy; when no rubber is bound, both steps are skipped.
 */
using Zenject;
using TalreLin.School.Core.Tools;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Core.Tools
{
    public class RubberRaycasterRegister : MonoBehaviour
    {
        [InjectOptional]
        Rubber rubber;

        [SerializeField]
        BaseRaycaster raycaster;

        void Awake()
        {
            if (rubber)
            {
                rubber.RegisterRaycaster(raycaster);
            }
        }

        void OnDestroy()
        {
            if (rubber)
            {
                rubber.UnRegisterRaycaster(raycaster);
            }
        }
    }
}
