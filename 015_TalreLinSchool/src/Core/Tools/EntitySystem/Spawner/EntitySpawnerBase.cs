/*
 * Holds shared spawner state: injected cube and pool settings, a value cap, spawn-animation tuning
 * and a z depth. Subclasses read these fields when placing and animating entities.
 */
using System;
using DG.Tweening;
using TalreLin.CameraPerspective.Scripts;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.EntitySystem.Spawner
{
    /// <summary>
    /// Provides a base spawning system that places an entity into bounds with a scale animation.
    /// </summary>
    public class EntitySpawnerBase : MonoBehaviour
    {
        [Inject] protected PlaceValueEntityManager.Settings cubeSettings;
        [Inject] protected PlaceValueEntityPoolManager.Settings poolSettings;
        /// <summary>
        /// When the container binds Settings, the injected value replaces the inspector one.
        /// Otherwise the serialized value, or its default max of 3000, is used.
        /// </summary>
        [InjectOptional] [SerializeField] protected Settings settings;

        public Settings CurrentSettings => settings;

        [Header("Dependencies")] [SerializeField]
        protected CameraPerspective.Scripts.CameraPerspective cameraPerspective;

        [Header("Spawn Animation")]
        [SerializeField]
        protected float scaleSmoothTime = .01f;

        [SerializeField]
        protected float scaleDuration = 1f;

        [SerializeField]
        protected AnimationCurve scaleAnimationCurve;

        /// <summary>
        /// Overwritten in Awake, so ZOriginal reports the Z value present at startup even after Z
        /// is changed through its setter.
        /// </summary>
        protected float zOriginal = 10000;
        [SerializeField] protected float z = 10000;

        public float ZOriginal => zOriginal;

        public float Z
        {
            get => z;
            set => z = value;
        }

        /// <summary>
        /// Written by spawning code and read by subclasses to draw gizmos. Both are default,
        /// zero-sized bounds until the first spawn.
        /// </summary>
        protected Bounds outerBounds;
        protected Bounds innerBounds;

        [Serializable]
        public class Settings
        {
            public int max = 3000;
        }

        protected virtual void Awake()
        {
            zOriginal = Z;
        }
    }
}
