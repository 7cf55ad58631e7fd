// Stand-in for the ProCamera2D camera library (Com.LuisPedroFonseca.ProCamera2D): the camera that follows weighted targets,
// its camera-window extension, cinematics, transitions and the MinMaxSlider inspector attribute. Written for this project
// from its callers (015 CountingJump, the vendored Platformer demos and ConstantShakeLayer). The camera keeps its targets,
// influences and window; it moves nothing and renders nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    /// <summary>A followed transform and how strongly it pulls the camera on each axis.</summary>
    public partial class CameraTarget
    {
        public Transform TargetTransform;
        public float TargetInfluenceH = 1f;
        public float TargetInfluenceV = 1f;
    }

    public partial class ProCamera2D : MonoBehaviour
    {
        static ProCamera2D s_Instance;

        /// <summary>The camera of the scene: the last one awoken, else the first found.</summary>
        public static ProCamera2D Instance => s_Instance != null ? s_Instance : s_Instance = FindObjectOfType<ProCamera2D>();

        public List<CameraTarget> CameraTargets = new List<CameraTarget>();

        void Awake() => s_Instance = this;

        public CameraTarget AddCameraTarget(Transform targetTransform, float targetInfluenceH = 1f, float targetInfluenceV = 1f, float duration = 0f)
        {
            var target = new CameraTarget { TargetTransform = targetTransform, TargetInfluenceH = targetInfluenceH, TargetInfluenceV = targetInfluenceV };
            CameraTargets.Add(target);
            return target;
        }

        public CameraTarget RemoveCameraTarget(Transform targetTransform, float duration = 0f)
        {
            var target = CameraTargets.Find(t => t.TargetTransform == targetTransform);
            if (target != null)
                CameraTargets.Remove(target);
            return target;
        }

        public void RemoveAllCameraTargets(float duration = 0f) => CameraTargets.Clear();

        public void AdjustCameraTargetInfluence(Transform cameraTargetTransf, float targetInfluenceH, float targetInfluenceV, float duration = 0f)
        {
            var target = CameraTargets.Find(t => t.TargetTransform == cameraTargetTransf);
            if (target == null)
                return;
            target.TargetInfluenceH = Mathf.Clamp01(targetInfluenceH);
            target.TargetInfluenceV = Mathf.Clamp01(targetInfluenceV);
        }

        /// <summary>Puts the camera back on its targets' weighted centre (x, y), keeping its depth.</summary>
        public void Reset(bool centerOnTargets = true, bool resetSize = true, bool resetExtensions = true)
        {
            if (!centerOnTargets || CameraTargets.Count == 0)
                return;
            float x = 0, y = 0, wh = 0, wv = 0;
            foreach (var t in CameraTargets)
            {
                x += t.TargetTransform.position.x * t.TargetInfluenceH; wh += t.TargetInfluenceH;
                y += t.TargetTransform.position.y * t.TargetInfluenceV; wv += t.TargetInfluenceV;
            }
            var p = transform.position;
            transform.position = new Vector3(wh > 0 ? x / wh : p.x, wv > 0 ? y / wv : p.y, p.z);
        }
    }

    /// <summary>Extension that keeps the targets inside a window (a rect in viewport-relative units).</summary>
    public partial class ProCamera2DCameraWindow : MonoBehaviour
    {
        public Rect CameraWindowRect = new Rect(0f, 0f, .3f, .3f);
    }

    /// <summary>Cinematic sequence over a list of targets.</summary>
    public partial class ProCamera2DCinematics : MonoBehaviour
    {
        public List<CameraTarget> CinematicTargets = new List<CameraTarget>();
        public int CurrentTargetIndex { get; private set; }
        public bool IsPlaying { get; private set; }

        public void Play() { IsPlaying = true; CurrentTargetIndex = 0; }
        public void Stop() => IsPlaying = false;

        /// <summary>Moves on to the next target; past the last one the cinematic ends.</summary>
        public void GoToNextTarget()
        {
            if (!IsPlaying)
                return;
            CurrentTargetIndex++;
            if (CurrentTargetIndex >= CinematicTargets.Count)
                Stop();
        }
    }

    /// <summary>Screen transitions; there is no screen, so a transition only records that it ran.</summary>
    public partial class ProCamera2DTransitionsFX : MonoBehaviour
    {
        static ProCamera2DTransitionsFX s_Instance;
        public static ProCamera2DTransitionsFX Instance => s_Instance != null ? s_Instance : s_Instance = FindObjectOfType<ProCamera2DTransitionsFX>();

        /// <summary>True after TransitionEnter (the scene is shown), false after TransitionExit.</summary>
        public bool IsShown { get; private set; } = true;

        void Awake() => s_Instance = this;
        public void TransitionEnter() => IsShown = true;
        public void TransitionExit() => IsShown = false;
    }

    /// <summary>Inspector slider for a Vector2 range (x = min, y = max).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public partial class MinMaxSliderAttribute : PropertyAttribute
    {
        public readonly float Min, Max;
        public MinMaxSliderAttribute(float min, float max) { Min = min; Max = max; }
    }
}
