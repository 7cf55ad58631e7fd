/*
 * Turns each newly begun slice into effects: a cut-out particle placed and rotated along the
 * stroke, a cut sound, then a delayed coroutine. Good slices get an explosion particle and two
 * optional sounds after explosionDelay. Bad slices only get badSound after badExplosionDelay.
 * JustBegun is set in SliceSystem.Update and cleared in SliceSystem.LateUpdate, so this Update
 * must run after SliceSystem.Update in the same frame to see it.
 */
using System.Collections;
using TalreLin.Entities;
using UnityEngine;

namespace TalreLin.School.Activities.SliceNumbers_Quiz.SliceSystem
{
    public class SliceParticlesSystem : EntitySystem
    {
        [SerializeField]
        private float explosionDelay = 0.6f;
        [SerializeField]
        private float badExplosionDelay = 0.3f;
        [SerializeField]
        private bool respectZ = true;

        [Header("Dependencies")]
        [SerializeField]
        private SliceSystem sliceSystem;
        [SerializeField]
        private ParticleSystem particlesCutOutPrefab;
        [SerializeField]
        private ParticleSystem particlesCutOutBadPrefab;
        [SerializeField]
        private ParticleSystem particlesExplosionPrefab;
        [SerializeField]
        private Transform particlesContainer;
        [Header("Parameters")]
        [SerializeField]
        private AudioClip cutSound;
        [SerializeField]
        private AudioClip explosionSound;
        [SerializeField]
        private AudioClip goodParticlesSound;
        [SerializeField]
        private AudioClip badSound;
        [SerializeField]
        private bool explosionAtCenter;
        public override void Start()
        {
            base.Start();
        }

        private void Update()
        {
            
            foreach (Slice slice in sliceSystem.Slices)
            {
                if (slice.JustBegun)
                {
                    ParticleSystem cutOutParticle;

                    // If no bad prefab is assigned, bad slices fall back to the good cut-out
                    // effect.
                    if (slice.GoodSlice || !particlesCutOutBadPrefab) {
                        cutOutParticle = Instantiate(particlesCutOutPrefab);
                    } else {
                        cutOutParticle = Instantiate(particlesCutOutBadPrefab);
                    }
                    
                    
                    Vector3 delta = slice.exitPosition - slice.enterPosition;
                    delta.Normalize();
                    // Offset from the enter point along the stroke by the sliceable's width: enter
                    // (0,0), exit (3,4) and width 2 give direction (0.6,0.8) and position
                    // (1.2,1.6).
                    Vector3 position = slice.enterPosition + delta * slice.sliceable.GetWidth();

                    cutOutParticle.transform.SetParent(particlesContainer);
                    cutOutParticle.transform.position = position;

                    // The rotation follows the stroke angle minus a fixed 22 degrees; direction
                    // (0.6,0.8) is about 53.1 degrees, so the result is about 31.1.
                    cutOutParticle.gameObject.SetZRot(Mathf.Rad2Deg * Mathf.Atan2(delta.y, delta.x) - 22);

                    // SetParent keeps the world position by default, so zeroing local z afterwards
                    // puts the effect on the container's plane.
                    if (!respectZ)
                        cutOutParticle.transform.SetLocalZ(0);

                    if (cutSound)
                        SoundMgr.PlaySoundOnCam(cutSound);

                    if (slice.GoodSlice) {
                        StartCoroutine( StartExplosion(slice) );
                    } else {
                        StartCoroutine( StartBadExplosion() );
                    }
                }
            }
        }

        private IEnumerator StartBadExplosion() {
            yield return new WaitForSeconds(badExplosionDelay);

            if (badSound)
                SoundMgr.PlaySoundOnCam(badSound);
        }

        private IEnumerator StartExplosion(Slice slice)
        {
            yield return new WaitForSeconds(explosionDelay);

            ParticleSystem explosion = Instantiate(particlesExplosionPrefab);

            if(explosionSound)
                SoundMgr.PlaySoundOnCam(explosionSound);

            if (goodParticlesSound)
                SoundMgr.PlaySoundOnCam(goodParticlesSound);

            explosion.transform.SetParent(particlesContainer);
            // The sliceable may be destroyed during the delay; Unity's bool check then fails, and
            // the slice's stored points are used instead.
            if (explosionAtCenter && slice.sliceable)
                explosion.transform.position = slice.sliceable.transform.position;
            else
                explosion.transform.position = slice.GetMiddlePoint();

            if (!respectZ)
                explosion.transform.SetLocalZ(0);
        }
    }
}
