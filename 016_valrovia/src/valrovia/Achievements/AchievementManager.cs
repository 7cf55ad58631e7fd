using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace VALROVIA.Achievements
{    
    /// <summary>
    /// Implementation of <see cref="IAchievementManager"/>
    /// </summary>
    public class AchievementManager : IAchievementManager, IInitializable
    {
        [Inject]
        readonly DiContainer container;
        [Inject]
        readonly DisposableManager disposables;

        /// <summary>
        /// Filled from the resource names bound by AchievementResourceInstaller. They are loaded in
        /// Initialize, not at injection time.
        /// </summary>
        [Inject]
        readonly List<string> achievementResources = new List<string>();
        [Inject]
        readonly List<IAchievement> achievements = new List<IAchievement>();
        /// <summary>
        /// Achievements that came from loaders. On removal these are only forgotten, not unloaded
        /// through Resources.
        /// </summary>
        HashSet<UnityEngine.Object> dynamicAchievements = new HashSet<UnityEngine.Object>();

        [Inject(Optional=true)]
        List<IAchievementLoader> loaders;
        /// <summary>
        /// Before Initialize, Add only records the achievement, because the container handles
        /// injection and initialization of pre-bound achievements. After it, Add performs that
        /// setup itself.
        /// </summary>
        bool intialized = false;

        /// <summary>
        /// Invoked when an achievement is accomplished.
        /// </summary>
        public event AchievementEventHandler onAchievementAccomplished;
        /// <summary>
        /// Invoked when an achievement is added.
        /// </summary>
        public event AchievementEventHandler onAchievementAdded;
        /// <summary>
        /// Invoked when an achievement is removed.
        /// </summary>
        public event AchievementEventHandler onAchievementRemoved;
        /// <summary>
        /// Invoked when an achievement is refreshed.
        /// </summary>
        public event AchievementEventHandler onAchievementRefreshed;

        public IEnumerable<IAchievement> Achievements => achievements;

        public void Initialize()
        {
            intialized = true;

            loaders = loaders ?? new List<IAchievementLoader>();
            if(loaders.Any())
            {
                // Higher priority loaders are tried first. Loaders without IPrioritizable count as
                // 0.
                loaders = loaders.OrderByDescending(l => l.GetPriority()).ToList();
            }

            foreach(var resource in achievementResources)
            {
                LoadAndAdd(resource);
            }
        }

        /// <summary>
        /// Atempts to load the given resource as an achievement using one of the registered <c>IAchievementLoader</c>
        /// instances. Any loader that claims to find the resource using <c>IAchievementLoader.Supports</c> will
        /// then be used to load the asset. An example of a loader instance is <c>AssetBundleAchievementLoader</c> which
        /// loads <c>Achievement</c> objects from any <c>AssetBundle</c>.
        /// </summary>
        /// <param name="achievementResource">Resource of the achievement.</param>
        /// <returns>The achievement loaded from the resource.</returns>
        /// <exception cref="AchievementLoaderException">Thrown when no loader was able to load the resource.</exception>
        public IAchievement Load(string achievementResource)
        {
            IAchievement achievement = null;
            // Supporting loaders are tried in order. A null or destroyed result moves on to the
            // next loader, and the first live Unity object wins.
            foreach(var loader in loaders.Where(loader => loader.Supports(achievementResource)))
            {
                try
                {
                    achievement = loader.Load(achievementResource);
                    // This is Unity's null test. A result that is not a UnityEngine.Object fails
                    // it, is not kept as the result, and the next loader is tried.
                    if(achievement != null && achievement as UnityEngine.Object)
                    {
                        dynamicAchievements.Add(achievement as UnityEngine.Object);
                        break;
                    }
                    achievement = null;
                }
                catch(AchievementLoaderException)
                {
                    throw;
                }
                catch(Exception e)
                {
                    // Any other exception stops the search and is wrapped, so remaining loaders
                    // are not tried.
                    throw new AchievementLoaderException(achievementResource, e);
                }
            }

            if(achievement == null)
            {
                throw new AchievementLoaderException(achievementResource, "No compatible loader");
            }

            return achievement;
        }        

        /// <summary>
        /// Load and query the achievement from the given 
        /// resource, then add the achievement to this manager.
        /// </summary>
        /// <param name="achievementResource"></param>
        public IAchievement LoadAndAdd(string achievementResource)
        {
            var achievement = Load(achievementResource);
            Add(achievement);
            return achievement;
        }

        /// <summary>
        /// Marks the given achievement as accomplished.
        /// </summary>
        /// <param name="achievement"></param>
        public void Achieve(IAchievement achievement)
        {
            achievement.Achieve();
            onAchievementAccomplished?.Invoke(achievement);
        }

        /// <summary>
        /// Evaluates if the achievement was achieved.
        /// </summary>
        /// <param name="achievement"></param>
        /// <returns>True if the achievement was accomplished.</returns>
        public bool Evaluate(IAchievement achievement)
        {
            // Throws for achievements that were not added. A null argument fails on Guid with a
            // NullReferenceException.
            if(!Contains(achievement))
            {
                throw new ArgumentException($"The achievement {achievement.Guid} has not been added");
            }

            return achievement.Evaluate();
        }        

        /// <summary>
        /// Refreshes the underlying state of the achievement.
        /// </summary>
        public void Refresh(IAchievement achievement)
        {
            onAchievementRefreshed?.Invoke(achievement);
        }

        /// <summary>
        /// Adds the given achievement to this manager.
        /// </summary>
        /// <param name="achievement"></param>
        public void Add(IAchievement achievement)
        {
            if(achievement == null)
            {
                throw new ArgumentException($"Achievement is null");
            }

            if(Contains(achievement))
            {
                throw new ArgumentException($"Achievement {achievement.Guid} already contained");
            }

            achievements.Add(achievement);

            // Components are injected and initialized after the achievement itself, and all
            // IDisposables are registered with the scene's DisposableManager.
            if(intialized)
            {
                container.Inject(achievement);
                achievement.Initialize();
                disposables.Add(achievement);
                foreach(var comp in achievement.GetComponents())
                {
                    container.Inject(comp);
                    if(comp is IInitializable init)
                    {
                        init.Initialize();
                    }
                    if(comp is IDisposable dispose)
                    {
                        disposables.Add(dispose);
                    }
                }
            }

            onAchievementAdded?.Invoke(achievement);
        }

        /// <summary>
        /// Removes the given achievement from this manager.
        /// </summary>
        /// <param name="achievement"></param>
        public void Remove(IAchievement achievement)
        {
            if(!Contains(achievement))
            {
                throw new ArgumentException($"Achievement {achievement.Guid} is not contained");
            }

            achievements.Remove(achievement);
            // Unregisters before disposing by hand so the DisposableManager does not dispose it a
            // second time.
            disposables.Remove(achievement);

            foreach(var dispose in achievement.GetComponents<IDisposable>())
            {
                disposables.Remove(dispose);
            }

            // Listeners run while the achievement and its components are still undisposed.
            onAchievementRemoved?.Invoke(achievement);

            achievement.Dispose();

            foreach(var dispose in achievement.GetComponents<IDisposable>())
            {
                dispose.Dispose();
            }

            var unityObject = achievement as UnityEngine.Object;
            if(unityObject)
            {
                if(dynamicAchievements.Contains(unityObject))
                {
                    dynamicAchievements.Remove(unityObject);
                }
                else
                {
                    // Assets that were not loaded through a loader are unloaded unless DontUnload
                    // is set. The list is cleared before callbacks so handlers see it already
                    // empty.
                    if(!achievement.DontUnload)
                    {
                        Resources.UnloadAsset(achievement as Achievement);
                    }
                }
            }
        }

        /// <summary>
        /// Tests whether an achievement has been added to this manager.
        /// </summary>
        /// <param name="achievement"></param>
        /// <returns></returns>
        public bool Contains(IAchievement achievement)
        {
            return achievements.Contains(achievement);
        }

        /// <summary>
        /// Clears the achievement list.
        /// </summary>
        public void Clear()
        {
            Clear(false);
        }

        void Clear(bool dispose)
        {
            // Iterates a pooled copy, so removal events can safely change the manager's list.
            using(var block = DisposeBlock.Spawn())
            {
                var list = block.SpawnList(achievements);
                achievements.Clear();
                foreach(var achievement in list)
                {
                    // When called from Dispose, the DisposableManager is already disposing these,
                    // so they are not removed from it or disposed again here.
                    if(!dispose)
                    {
                        disposables.Remove(achievement);
                    }

                    onAchievementRemoved?.Invoke(achievement);

                    if(!dispose)
                    {
                        achievement.Dispose();
                    }

                    var unityObject = achievement as UnityEngine.Object;
                    if(unityObject)
                    {
                        if(dynamicAchievements.Contains(unityObject))
                        {
                            dynamicAchievements.Remove(unityObject);
                        }
                        else
                        {
                            if(!achievement.DontUnload)
                            {
                                Resources.UnloadAsset(achievement as Achievement);
                            }
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            // Disposal path. Each achievement gets removal events and is unloaded, but only the
            // DisposableManager disposes it.
            Clear(true);
        }
    }
}
