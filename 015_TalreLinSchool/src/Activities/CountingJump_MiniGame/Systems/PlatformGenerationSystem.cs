/*
 * Streams platforms along a vertical column as the camera rises. Each frame it derives a range of
 * platform numbers around the camera. When the camera's center number changes, it fills that range
 * with platforms spaced at most maxStep numbers apart, reusing existing ones and honouring
 * mandatory numbers registered from outside. Platforms are kept sorted by number, and so are
 * mandatory numbers, which lets GetNext and GetNextMandatory take the first match as the nearest.
 * Platforms that report they can be destroyed are removed each frame, and OnReset clears
 * everything so the starting number is picked again.
 */
using System;
using System.Collections.Generic;
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using TalreLin.School.Activities.CountingJump_MiniGame.Entities;
using TalreLin.School.Activities.CountingJump_MiniGame.Systems.api;
using UnityEngine;
using Zenject;

using Random = UnityEngine.Random;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Systems
{
    public class PlatformGenerationSystem : EntitySystem, IResetable
    {
        public float platformDistancePerUnit = 0.5f;
        public float platformPreloadDistance = 5f;
        public int maxStep = 10;

        [Inject]
        private Platform.Factory factory;

        [SerializeField]
        private Transform platformContainer;

        private readonly List<Platform> platforms = new List<Platform>();
        private readonly List<Platform> platformsTemp = new List<Platform>();
        private readonly List<int> mandatoryPlatforms = new List<int>();

        private int upNumber = Int32.MaxValue;
        private int centerNumber;
        /// <summary>
        /// The -1 values mean "not set yet": centerNumberOld -1 makes the first Update generate,
        /// and bottomNumberStart -1 makes the next boundary pass pick a random start.
        /// </summary>
        private int centerNumberOld = -1;
        private int bottomNumber = -1;
        private int bottomNumberStart = -1;

        public void Update()
        {
            // Boundaries must be refreshed before the center number is compared, and cleaning runs
            // after generation so newly created platforms are checked too.
            RecalculateMinMaxBoundaries();

            if (centerNumber != centerNumberOld)
            {
                GeneratePlatforms();
                centerNumberOld = centerNumber;
            }

            CleanUnusedPlatforms();
        }

        private void GeneratePlatforms()
        {
            // Get the index of the next existing platform
            int existingBottomNumber = GetSmallerNearestPlatformNumber(bottomNumber, maxStep);
            // Resuming from an existing platform up to maxStep below the range keeps the first new
            // gap within maxStep.
            int nextBottomNumber = existingBottomNumber != -1 ? existingBottomNumber : bottomNumber;

            // Likewise, the loop runs past upNumber to the nearest existing platform above it, so
            // new platforms join up with ones already there.
            int existingUpNumber = GetGreaterNearestPlatformNumber(upNumber, maxStep);
            int nextUpNumber = existingUpNumber != -1 ? existingUpNumber : upNumber;

            // Create platform if not existing
            while (nextBottomNumber <= nextUpNumber)
            {
                Platform platform = GetPlatform(nextBottomNumber);
                if (!platform)
                {
                    platform = CreatePlatform(nextBottomNumber);
                }
                // GetNext prefers the nearest existing or mandatory number within maxStep.
                // Otherwise a random step of 1 to maxStep is taken, since Range excludes its upper
                // int bound. Either way the step is positive, so the loop ends.
                int next = GetNext(platform.number, maxStep);
                if (next == -1)
                {
                    nextBottomNumber += Random.Range(1, maxStep + 1);
                }
                else
                {
                    nextBottomNumber = next;
                }
            }
        }

        private void RecalculateMinMaxBoundaries()
        {
            // Example: camera at y 0, size 5, spacing 0.5, preload 5. Then camY 3.5 gives center
            // 7, offset 10+10 = 20, up 27, and bottom -13 clamped to 1.
            float camY = Camera.main.transform.position.y + 3.5f;
            float camSize = Camera.main.orthographicSize;

            centerNumber = Mathf.RoundToInt(camY / platformDistancePerUnit);
            int offset = Mathf.CeilToInt(camSize / platformDistancePerUnit) + Mathf.CeilToInt(platformPreloadDistance / platformDistancePerUnit);
            upNumber = centerNumber + offset;
            bottomNumber = centerNumber - offset;
            bottomNumber = Mathf.Clamp(bottomNumber, 1, Int32.MaxValue);

            // On the first pass only, the start becomes bottom plus 3 to maxStep, capped at
            // maxStep and at the first mandatory number within maxStep of 0. Later passes reuse
            // it, so the bottom of the range stays fixed while upNumber follows the camera.
            if (bottomNumberStart == -1)
            {
                bottomNumber += Random.Range(3, maxStep + 1);
                bottomNumber = Mathf.Clamp(bottomNumber, 0, maxStep);
                int mandatory = GetNextMandatory(0, maxStep);
                if (mandatory != -1)
                {
                    bottomNumber = Mathf.Clamp(bottomNumber, 0, mandatory);
                }
                bottomNumberStart = bottomNumber;
            }
            else
            {
                bottomNumber = bottomNumberStart;
            }
        }

        private Platform CreatePlatform(int number)
        {
            Platform platform = factory.Create();
            platform.transform.SetParent(platformContainer);
            platform.number = number;
            platform.name += platform.number;
            int index = platforms.Count % 2;
            float randomOffset = Camera.main.orthographicSize * 0.6f * Camera.main.aspect;

            // Sides alternate by how many platforms the list holds: an even count goes in the left
            // band, an odd count in the right. With size 5 and aspect 1.6, each band is 4.8 wide.
            if (index == 0)
            {
                platform.transform.position = new Vector3(Random.Range(-randomOffset, 0), GetPlatformY(number), 0.05f * platform.number);
            } else 
            {
                platform.transform.position = new Vector3(Random.Range(0, randomOffset), GetPlatformY(number), 0.05f * platform.number);
            }

            if (platforms.Count % UnityEngine.Random.Range(2, 4) == 0)
            {
                platform.transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(-15, 15));
            }
            
            if (platforms.Count % UnityEngine.Random.Range(2, 4) == 0)
            {
                Vector3 scale = platform.transform.localScale;
                scale.x += UnityEngine.Random.Range(-0.1f, 0.1f);
                scale.y += UnityEngine.Random.Range(-0.1f, 0.1f);
                platform.transform.localScale = scale;
            }

            // Insert platform at right index
            int i = 0;
            foreach (Platform item in platforms)
            {
                if (item.number > platform.number)
                {
                    break;
                }
                i++;
            }
            platforms.Insert(i, platform);
            return platform;
        }

        private int GetNext(int number, int maxDistance)
        {
            int next = -1;
            foreach (Platform p in platforms)
            {
                // The list is ascending, so the first match is the closest platform above number.
                if (p.number > number && p.number - number <= maxDistance)
                {
                    next = p.number;
                    break;
                }
            }

            // Check if there is a mandatory platform
            int mandatory = GetNextMandatory(number, maxDistance);
            if (mandatory != -1)
            {
                // The smaller of the two candidates wins, with -1 meaning none.
                if (mandatory < next || next == -1)
                {
                    next = mandatory;
                }
            }

            return next;
        }

        private int GetNextMandatory(int number, int maxDistance)
        {
            foreach (int platform in mandatoryPlatforms)
            {
                if (platform > number && platform - number <= maxDistance)
                {
                    return platform;
                }
            }
            
            return -1;
        }

        private Platform GetPlatform(int number)
        {
            return platforms.Find(p => p.number == number);
        }

        public float GetPlatformY(int number)
        {
            return -5f + platformDistancePerUnit * number;
        }

        private int GetSmallerNearestPlatformNumber(int number, int maxDistance)
        {
            int smaller = -1;
            foreach (Platform platform in platforms)
            {
                // Returns the largest number below, or -1 when none is within maxDistance.
                if (platform.number < number && number - platform.number <= maxDistance)
                {
                    if (platform.number > smaller)
                    {
                        smaller = platform.number;
                    }
                }
            }
            return smaller;
        }

        private int GetGreaterNearestPlatformNumber(int number, int maxDistance)
        {
            int bigger = -1;
            foreach (Platform platform in platforms)
            {
                if (platform.number > number && platform.number - number <= maxDistance)
                {
                    // Returns the smallest number above, or -1 when none is found.
                    if (bigger == -1 || platform.number < bigger)
                    {
                        bigger = platform.number;
                    }
                }
            }
            return bigger;
        }

        private void CleanUnusedPlatforms()
        {
            // Removal is deferred to RemoveAll because the list cannot be changed while the
            // foreach walks it.
            platformsTemp.Clear();
            foreach (Platform platform in platforms)
            {
                if (platform.CanBeDestroyed())
                {
                    UnityEngine.Object.Destroy(platform.gameObject);
                    platformsTemp.Add(platform);
                }
            }
            platforms.RemoveAll(p => platformsTemp.Contains(p));
        }

        public void OnReset()
        {
            foreach (Platform platform in platforms)
            {
                UnityEngine.Object.Destroy(platform.gameObject);
            }
            platforms.Clear();

            // The list was just cleared, so no platform matches and the start numbers are always
            // reset here, making the next Update choose a new random start.
            if (!platforms.Find(p => p.number == bottomNumberStart))
            {
                bottomNumberStart = -1;
                bottomNumber = -1;
            }

            // Forces GeneratePlatforms on the next Update even if the camera has not moved.
            centerNumberOld = -1;
        }

        public void AddMandatoryPlatform(int platform)
        {
            // Duplicates are ignored, and the sorted insert keeps GetNextMandatory returning the
            // nearest match first.
            if (!mandatoryPlatforms.Contains(platform))
            {
                // Insert platform at right index
                int i = 0;
                foreach (int item in mandatoryPlatforms)
                {
                    if (item > platform)
                    {
                        break;
                    }
                    i++;
                }
                mandatoryPlatforms.Insert(i, platform);
            }
        }

        public void RemoveMandatoryPlatform(int platform)
        {
            if (mandatoryPlatforms.Contains(platform))
            {
                mandatoryPlatforms.Remove(platform);
            }
        }
    }
}
