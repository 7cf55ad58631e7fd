/*
 * Lays out a row of platforms from left to right, each at a height level reached from the previous
 * one by a random jump. The generator is seeded, so the same seed gives the same sequence of
 * levels. InitParamCamera sets the spacing per unit from the screen size and should run before
 * GeneratePlatforms, since CreateOnePlatform and GetPlatformY read that spacing. GeneratePlatforms
 * destroys the previous row before building a new one and flags the last platform. Rotation and
 * scale tweaks use Unity's unseeded generator, so for a given seed only the levels repeat.
 */
using System.Collections.Generic;
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using TalreLin.School.Activities.CountingJump_MiniGame.Entities;
using TalreLin.School.Activities.CountingJump_MiniGame.Systems.api;
using UnityEngine;
using Zenject;

using Random = System.Random;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Systems
{
    public class PlatformGenerationHorizontalSystem : EntitySystem, IResetable
    {
        public float platformDistanceYPerUnit = 2f;
        public float platformDistanceXPerUnit = 2f;

        [Inject]
        private Platform.Factory factory;

        [SerializeField]
        private Transform platformContainer;

        private readonly List<Platform> platforms = new List<Platform>();

        public void Update()
        {

        }

        /// <summary>
        /// Example: half size 5, jumps -3 to 2, ratio 1.5 and maxXMovement 4 give maxAbs 3, a Y
        /// spacing of (5-4)/3 ≈ 0.33 and an X spacing of 4*1.5/4 = 1.5.
        /// </summary>
        public void InitParamCamera(int minJump, int maxJump, float ScreenHalfSize, float ScreenRatio, int maxXMovement)
        {
            int maxAbs = System.Math.Max(System.Math.Abs(minJump), System.Math.Abs(maxJump));
            platformDistanceYPerUnit = (ScreenHalfSize - 4) / maxAbs;
            platformDistanceXPerUnit = (ScreenHalfSize - 1) * ScreenRatio / maxXMovement;
        }

        public void GeneratePlatforms(int nbPlatform, int maxPlatform, int minJump, int maxJump, int randomSeed)
        {
            ClearPlatforms();
            Random rand = new Random(randomSeed);

            int platformLevel = 0;

            for (int i = 0; i < nbPlatform; i++)
            {
                // System.Random.Next excludes its upper bound, so the jump ranges from minJump to
                // maxJump-1. With -2 and 3 from level 0, only 1 or 2 are accepted, since levels
                // below 0 and a repeat of the current level are redrawn.
                int nextPlatformLevel = platformLevel + rand.Next(minJump, maxJump);
                while (nextPlatformLevel < 0 ||
                       nextPlatformLevel > maxPlatform ||
                       nextPlatformLevel == platformLevel)
                {
                    // Throws instead of looping forever once even the smallest jump passes
                    // maxPlatform, or once only a jump of zero would stay within it.
                    if (platformLevel + minJump > maxPlatform || (minJump == 0 && platformLevel == maxPlatform))
                    {
                        throw new System.InvalidOperationException($"Unable to generate Platforms - max reached: " +
                            $"platformLevel: {platformLevel}, nbPlatform {nbPlatform} maxPlatform {maxPlatform} minJump {minJump} maxJump {maxJump} randomSeed {randomSeed} ");
                    }
                    nextPlatformLevel = platformLevel + rand.Next(minJump, maxJump);
                }
                CreateOnePlatform(nextPlatformLevel);
                platformLevel = nextPlatformLevel;
            }

            // Requires nbPlatform of at least one; with zero the list is empty and this index
            // throws.
            platforms[platforms.Count-1].flag = true;
        }

        private Platform CreateOnePlatform(int number)
        {
            Platform platform = factory.Create();
            platform.transform.SetParent(platformContainer);
            platform.number = number;
            platform.name += platform.number;
            int index = platforms.Count % 2;
            float cameraHeight = Camera.main.orthographicSize;
            float cameraRatio = Camera.main.aspect;

            // X advances one spacing per platform already created, so the first platform sits one
            // spacing from the origin. Z grows by 0.05 per level, keeping each level at its own
            // depth.
            platform.transform.position = new Vector3((platforms.Count+1)*platformDistanceXPerUnit, GetPlatformY(number), 0.05f * platform.number);

                
            // Range(2, 4) returns 2 or 3, so roughly every second or third platform by count gets
            // a tilt between -15 and 14 degrees.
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
            platforms.Add(platform);

            return platform;
        }

        public float GetPlatformY(int number)
        {
            return -5f + platformDistanceYPerUnit * number;
        }

        public void OnReset()
        {
            Debug.Log("Pourquoi reset est appelé ici?");
        }

        private void ClearPlatforms()
        {
            foreach (Platform platform in platforms)
            {
                UnityEngine.Object.Destroy(platform.gameObject);
            }
            platforms.Clear();
        }
    }
}
