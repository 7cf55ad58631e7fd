/*
 * Assigns a camera to the canvas in Awake: the Zenject-injected or inspector-set camera, or
 * Camera.main when useMainCamera is set, which overrides it.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.School.Utilities
{
    public class CanvasCameraInitializer : MonoBehaviour
    {
        [InjectOptional] [SerializeField] private Camera canvasCamera;
        [SerializeField] private Canvas canvas;
        [SerializeField] private bool useMainCamera;

        void Awake()
        {
            if (useMainCamera)
                canvasCamera = Camera.main;
            canvas.worldCamera = canvasCamera;
        }
    }
}
