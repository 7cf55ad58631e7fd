/*
 * Logs each scene load with its mode and name. The SceneManager.sceneLoaded handler is added in
 * Initialize and removed in Dispose.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace TalreLin.School.Diagnostics
{
  public class SceneLoadingLogger : IInitializable, IDisposable
  {
    public void Initialize()
    {
      SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
      Debug.Log($"===> Scene loaded {mode} {scene.name}");
    }

    public void Dispose()
    {
      SceneManager.sceneLoaded -= OnSceneLoaded;
    }
  }
}
