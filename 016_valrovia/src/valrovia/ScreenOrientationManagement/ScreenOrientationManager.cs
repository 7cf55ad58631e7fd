/*
 * Keeps the screen orientation in line with the current scene. During its Zenject lifetime it
 * reapplies the per-scene settings whenever a scene loads or unloads, the app regains focus or
 * resumes from pause, and once at initialization. Dispose removes the scene handlers and the focus
 * and pause subscriptions.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace VALROVIA.ScreenOrientationManagement
{
    public class ScreenOrientationManager : IInitializable, IDisposable
    {
        private ScreenOrientationSettings settings;
        private ScreenOrientation screenOrientationLast;
        private CompositeDisposable subscriptions = new CompositeDisposable();

        public ScreenOrientationManager(ScreenOrientationSettings settings)
        {
            this.settings = settings;
        }

        public void Initialize()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.sceneUnloaded += OnSceneUnloaded;

            // Both subscriptions are collected in one container so Dispose can end them together.
            Observable.EveryApplicationFocus().Subscribe(OnApplicationFocus).AddTo(subscriptions);
            Observable.EveryApplicationPause().Subscribe(OnApplicationPause).AddTo(subscriptions);
            
            // Applies settings for the scene active at startup without waiting for a load event.
            Refresh(SceneManager.GetActiveScene());
        }

        public void Dispose()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneUnloaded -= OnSceneUnloaded;
            subscriptions.Dispose();
        }

        private void OnApplicationPause(bool paused)
        {
            if(!paused)
                this.Refresh();
        }

        private void OnApplicationFocus(bool focus)
        {
            if(focus)
                this.Refresh();
        }

        /// <summary>
        /// After an unload, the settings of whichever scene is now active are applied.
        /// </summary>
        private void OnSceneUnloaded(Scene scene)
        {
            Refresh();
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
        {
            // The loaded scene is used instead of the active one, since an additively loaded scene
            // need not be active.
            Refresh(scene);
        }

        private void Refresh()
        {
            this.Refresh(SceneManager.GetActiveScene());
        }

        private void Refresh(Scene scene)
        {
            settings.ApplySettingsForScene(scene.name);
        }
    }
}
