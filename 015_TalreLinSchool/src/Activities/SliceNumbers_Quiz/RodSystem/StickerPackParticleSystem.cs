/*
 * Adds particles and sound to slicing. Every frame, it looks for slices that have just begun; for
 * each, it spawns cut-out particles near the entry point, turned along the slice direction, and
 * plays the cut sound. Good slices then get an explosion and two sounds at the slice's middle
 * point after 0.6 s. Bad slices get the bad sound after 0.3 s. Each sound plays only when its clip
 * is assigned.
 */
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using TalreLin.School.Activities.SliceNumbers_Quiz.SliceSystem;
using System.Collections;
using UnityEngine;

namespace TalreLin.School.Activities.SliceNumbers_Quiz.RodSystem
{
    public class StickerPackParticleSystem : EntitySystem
    {
        [SerializeField] private SliceSystem.SliceSystem sliceSystem;
        [SerializeField] private ParticleSystem particlesCutOutPrefab;
        [SerializeField] private ParticleSystem particlesExplosionPrefab;
        [SerializeField] private Transform particlesContainer;
        [SerializeField] private AudioClip cutSound;
        [SerializeField] private AudioClip explosionSound;
        [SerializeField] private AudioClip goodParticlesSound;
        [SerializeField] private AudioClip badSound;
        public override void Start()
        {
            base.Start();
        }

        private void Update()
        {
            foreach (var slice in sliceSystem.Slices)
            {
                if (slice.JustBegun)
                {
                    var particles = GameObject.Instantiate(particlesCutOutPrefab);
                    var sliceDir = slice.exitPosition - slice.enterPosition;
                    sliceDir.Normalize();
                    // The particles start one rod width along the slice direction from the entry
                    // point; normalizing first keeps that offset independent of the slice's
                    // length.
                    var realEnterPosition = slice.enterPosition + (sliceDir) * slice.sliceable.GetWidth();

                    particles.transform.SetParent(particlesContainer);
                    particles.transform.position = realEnterPosition;
                    // Atan2 gives the slice angle in radians, converted to degrees and offset by a
                    // fixed 22 degrees.
                    particles.gameObject.SetZRot(Mathf.Rad2Deg * Mathf.Atan2(sliceDir.y, sliceDir.x) - 22, false);

                    if (cutSound)
                    {
                        SoundMgr.PlaySoundOnCam(cutSound, 0.4f, false);
                    }

                    if (slice.GoodSlice)
                    {
                        StartCoroutine(StartExplosion(slice.GetMiddlePoint()));
                    }
                    else
                    {
                        StartCoroutine(StartBadExplosion());
                    }
                }
            }
        }

        private IEnumerator StartBadExplosion()
        {
            yield return new WaitForSeconds(0.3f);
            if (badSound)
            {
                SoundMgr.PlaySoundOnCam(badSound, 0.4f, false);
            }

        }

        private IEnumerator StartExplosion(Vector3 target)
        {
            yield return new WaitForSeconds(0.3f);
            // The two waits add up to 0.6 s before the explosion appears.
            yield return new WaitForSeconds(0.3f);
            var explosion = GameObject.Instantiate(particlesExplosionPrefab);

            if (explosionSound)
            {
                SoundMgr.PlaySoundOnCam(explosionSound, 0.4f, false);
            }
            if (goodParticlesSound)
            {
                SoundMgr.PlaySoundOnCam(goodParticlesSound, 0.4f, false);
            }
            // The explosion is placed at the middle point captured when the slice began, not read
            // again after the wait.
            explosion.transform.SetParent(particlesContainer);
            explosion.transform.position = target;
        }
    }
}
