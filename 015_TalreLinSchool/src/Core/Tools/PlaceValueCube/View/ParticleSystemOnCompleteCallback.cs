/*
 * Relays Unity's particle-stopped message to an inspector-wired UnityEvent, so configured handlers
 * run when the particle system on this object stops.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TalreLin.School.Core.Tools.PlaceValueCube.View
{
    public class ParticleSystemOnCompleteCallback : MonoBehaviour {
        [SerializeField]
        private UnityEvent callback;

        public void OnParticleSystemStopped() {
            callback.Invoke();
        }
    }
}
