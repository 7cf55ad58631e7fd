/*
 * Moves a visor rectangle onto a target each frame and, once the visor's size has settled on the
 * requested size, treats the camera as focused and pulses the visor between that size and a scaled
 * copy. Update drives all of it: the focused/focusedOld pair detects the frame focus begins, which
 * starts the FocusPulsion coroutine, and losing sight of the target stops the coroutines and eases
 * the visor back to the pose recorded in Start. A button press flashes, captures a texture through
 * the recorder when focused, stores it under a running string key, and raises FocusedPicture or
 * UnfocusedPicture. SetTarget can be called at any time, and Update uses the new target from the
 * next frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


namespace TalreLin.School.Activities.Time_MiniGame.View.Photo
{
    

    public class PhotoCamera : MonoBehaviour
    {
        #region Variables

        [Header("Dependencies")] 
        
        [SerializeField] private RectTransform visor;                    
        [SerializeField] private Button pictureButton;                   
        [SerializeField] private PhotoFlash flash;                       
        [SerializeField] private ScreenRecorder recorder;                
        
        /// <summary>
        /// These speeds are lerp factors applied once per frame, so the approach rate depends on
        /// frame rate. With 0.2, the visor covers 20% of the remaining distance each frame.
        /// </summary>
        [SerializeField] private float focusPositionSpeed = 0.2f;        
        [SerializeField] private float focusSizeSpeed = 0.5f;            
        [SerializeField] private float focusPulsionSpeed = 0.6f;         
        [SerializeField] private float defocusPositionSpeed = 0.05f;     
        [SerializeField] private float defocusSizeSpeed = 0.05f;         
        /// <summary>
        /// This is the scale applied to targetSize for the pulse peak. With targetSize (100, 50)
        /// and 1.2, the visor swings between (100, 50) and (120, 60).
        /// </summary>
        [SerializeField] private float focusPulsionPercentage = 1.2f;    
        /// <summary>
        /// When true, a press without focus skips the flash. The capture itself requires focus
        /// either way.
        /// </summary>
        [SerializeField] private bool disableFlashWhenNotFocused = true;

        [Header("Parameters")]
        [SerializeField] private Transform target;                       
        [SerializeField] private Vector2 targetSize;                     
        [SerializeField] private Vector3 targetOffset;                   

        /// <summary>
        /// Raised on a focused press with the current target, the key the texture was stored under,
        /// and the texture. The texture is null when no recorder is assigned.
        /// </summary>
        public Action<Transform, string, Texture2D> FocusedPicture;      
        /// <summary>
        /// Raised on a press while not focused, with the current target, which may be null.
        /// </summary>
        public Action<Transform> UnfocusedPicture;                       
        /// <summary>
        /// Holds captured textures keyed by the decimal count of captures, "0", "1" and so on.
        /// GetPicture reads them back.
        /// </summary>
        private readonly Dictionary<string, Texture2D> textureMap = new Dictionary<string, Texture2D>();
        
        /// <summary>
        /// Scratch value for the pulse peak, recomputed by FocusPulsion on each swing.
        /// </summary>
        private Vector2 targetFocusSize;                                 
        private float focusPulsionElapsed;                               
        /// <summary>
        /// This is the visor pose recorded in Start, and the defocus branch of Update eases back to
        /// it.
        /// </summary>
        private Vector2 originalSize;                                    
        private Vector3 originalPosition;                                
        private Vector2 size;                                            
        /// <summary>
        /// focused is set in Update once the size settles. focusedOld holds the previous frame's
        /// value so that a change can be detected.
        /// </summary>
        private bool focused;                                            
        private bool focusedOld;                                         
        private int pictureCount;                                                   
        
        #endregion
        #region Unity methods

        /// <summary>
        /// The rest pose is captured once, before Update has moved or resized the visor.
        /// </summary>
        public void Start()
        {
            originalSize     = visor.sizeDelta;                                   
            originalPosition = visor.localPosition;                               
            pictureButton.onClick.AddListener(OnPictureButtonTaken);              
        }

        public void Update()
        {
            // The offset is added in world space after the target position is read. With no target
            // it is applied to the origin, and the check below then rejects the missing target.
            Vector3 p = target ? target.position : default(Vector3);              
            p.x += targetOffset.x;                                                
            p.y += targetOffset.y;                                                
            p.z += targetOffset.z;                                                
            // Focus needs an assigned target that is active in the hierarchy, and its offset point
            // must lie strictly inside the main camera's viewport, in front of it.
            if (target && target.gameObject.activeInHierarchy && IsVisible(p))    
            {
                // Position is eased in world space here, while the defocus branch eases
                // localPosition toward the rest pose.
                visor.position                                     = Vector3.Lerp(visor.position, p,     focusPositionSpeed); 
                // The recorder is kept on the visor's position, with its z set from the main
                // camera's z.
                if (recorder) recorder.transform.position          = visor.position;                           
                if (recorder) recorder.transform.SetZ(Camera.main.transform.position.z); 
                if (!focused)                                      
                {                                                         
                    // Focus is tested before this frame's resize. On the frame after the size
                    // comes within 0.01 of targetSize, focused turns true. From then on Update
                    // stops resizing and leaves sizing to FocusPulsion.
                    if (focusedOld)   base.StopAllCoroutines();           
                    else              focused = Vector2.Distance(visor.sizeDelta, targetSize) < .01f; 
                    visor.sizeDelta = Vector2.Lerp(visor.sizeDelta, targetSize, focusSizeSpeed); 
                }
                // This fires on the rising edge only. The pulse starts once per focus, because
                // focusedOld matches focused from the next frame on.
                if (focused && !focusedOld) base.StartCoroutine(FocusPulsion()); 
            }
            else
            {
                // Losing the target ends the pulse at once. focused goes false, so a later
                // sighting must settle the size again before focus returns.
                base.StopAllCoroutines();                             
                focused = false;                                      
                 // Size and local position ease toward the Start pose at the defocus rates, which
                 // is 5% per frame with the defaults.
                 visor.sizeDelta = Vector2.Lerp(visor.sizeDelta,       
                     originalSize,     defocusSizeSpeed);               
                 visor.localPosition = Vector3.Lerp(visor.localPosition,
                     originalPosition, defocusPositionSpeed);            
                if (recorder) recorder.transform.position     = visor.position;                 
                if (recorder) recorder.transform.SetZ(Camera.main.transform.position.z); 
            }
            // This is recorded after both branches so that the next Update sees this frame's focus
            // state for edge detection.
            focusedOld = focused;                                     
        }
        
        /// <summary>
        /// Deactivation stops this component's coroutines, including the pulse. Clearing both flags
        /// lets the first focus after re-enabling count as a new rising edge, which restarts the
        /// pulse.
        /// </summary>
        private void OnDisable()
        {
            focused    = false;                                                   
            focusedOld = false;                                                   
        }

        #endregion
        #region Public methods

        /// <summary>
        /// The new target is used from the next Update. A pulse already running picks up a new
        /// targetSize at its next swing.
        /// </summary>
        public void SetTarget(Transform target, Vector2 targetSize, Vector3 targetOffset)
        {
            

            this.target       = target;                                           
            this.targetSize   = targetSize;                                       
            this.targetOffset = targetOffset;                                     
        }

        public Texture2D GetPicture(string index)
        {
            // Unknown keys return null rather than throwing.
            if (!textureMap.ContainsKey(index)) return null;                      
            return textureMap[index];                              
        }

        #endregion
        #region Private methods

        private void OnPictureButtonTaken()
        {
            if (focused || !disableFlashWhenNotFocused)
            {
                flash.DoFlash();                                                  
            }

            Texture2D texture = null;                                             

            // Capture needs both focus and a recorder. Without a recorder nothing is stored and
            // texture stays null.
            if (focused && recorder)                                              
            {
                // The recorder object is switched on just for the capture and switched off again
                // half a second later.
                recorder.gameObject.SetActive(true);                              
                texture = recorder.CaptureScreenShot();                           
                // The post-increment stores under the current count. The event below rebuilds that
                // same key as pictureCount - 1.
                textureMap[$"{pictureCount++}"] = texture;                                   
                // This coroutine is started on the recorder, so StopAllCoroutines in this
                // component's Update does not cancel it.
                recorder.StartCoroutine(DeactivateScreenRecorder());              
            }
            
            if (focused && FocusedPicture != null)                                
                FocusedPicture(target, $"{pictureCount - 1}", texture);                       
                        
            // Unfocused presses report only the target, and nothing is captured or stored.
            if (!focused && UnfocusedPicture != null)                             
                UnfocusedPicture(target);                       
        }
        
        private IEnumerator DeactivateScreenRecorder()                            
        {
            yield return new WaitForSeconds(0.5f);                                
            recorder.gameObject.SetActive(false);                                 
        }

        /// <summary>
        /// Alternates the visor between targetSize and targetSize scaled by focusPulsionPercentage
        /// for as long as focused stays true. It eases at focusPulsionSpeed each frame and flips
        /// direction once within 0.01 of the current goal. Trace with (100, 50) and 1.2: the first
        /// goal is (100, 50), which is already reached, so the goal flips to (120, 60). After that
        /// is reached, the recomputed peak equals the goal, so it flips back to targetSize.
        /// </summary>
        private IEnumerator FocusPulsion()                                        
        {
            var target = targetSize;                                              
            
            while (focused)                                                       
            {
                while (Vector2.Distance(visor.sizeDelta, target) > 0.01f) 
                {
                    visor.sizeDelta = Vector2.Lerp(visor.sizeDelta,    
                        target,       focusPulsionSpeed);
                    yield return null;                                   
                }
                targetFocusSize = targetSize;                                     
                targetFocusSize.Scale(new Vector2(focusPulsionPercentage,         
                    focusPulsionPercentage));
                // The comparison tells which end was just reached. If the goal equals the peak,
                // the next goal is targetSize; otherwise the next goal is the peak.
                target = targetFocusSize == target ? targetSize : targetFocusSize;   
                // With focusPulsionPercentage at 1, both goals coincide and the inner loop never
                // yields. This yield is what stops the coroutine from looping forever within one
                // frame.
                yield return null;
            }
        }
        
        /// <summary>
        /// Treats the point as the centre of a flat rectangle of the given size and reports it
        /// visible when any corner is visible.
        /// </summary>
        private bool IsVisible(Vector3 position, Vector2 size, Camera camera = null)
        {
            var bounds = new Bounds(position, new Vector3(size.x, size.y, 0f));   
            return IsVisible(bounds, camera);                                     
        }

        /// <summary>
        /// Viewport x and y run from 0 to 1 across the view, and z is the distance in front of the
        /// camera. The strict comparisons reject points on the border or behind the camera. The
        /// camera defaults to Camera.main.
        /// </summary>
        private bool IsVisible(Vector3 position, Camera camera = null)
        {
            camera           = camera ? camera : Camera.main;                     
            var viewportPoint = camera.WorldToViewportPoint(position);            

            return viewportPoint.z > 0            && viewportPoint.x > 0          
                   && viewportPoint.x   < 1       && viewportPoint.y > 0          
                   && viewportPoint.y   < 1;                                     
        }
        
        /// <summary>
        /// Builds the eight corners of the box, with a to d on the near z face and e to h on the
        /// far face. The box counts as visible if any single corner is inside the viewport.
        /// </summary>
        private bool IsVisible(Bounds bounds, Camera camera = null)
        {
            var a = new Vector3(                                                  
                bounds.center.x - bounds.extents.x,                               
                bounds.center.y + bounds.extents.y,                               
                bounds.center.z - bounds.extents.z);                              

            var b = new Vector3(                                                  
                bounds.center.x + bounds.extents.x,                               
                bounds.center.y + bounds.extents.y,                               
                bounds.center.z - bounds.extents.z);                              

            var c = new Vector3(                                                  
                bounds.center.x - bounds.extents.x,                               
                bounds.center.y - bounds.extents.y,                               
                bounds.center.z - bounds.extents.z);                              

            var d = new Vector3(                                                  
                bounds.center.x + bounds.extents.x,                               
                bounds.center.y - bounds.extents.y,                               
                bounds.center.z - bounds.extents.z);                              

            var e = new Vector3(                                                  
                bounds.center.x - bounds.extents.x,                               
                bounds.center.y + bounds.extents.y,                               
                bounds.center.z + bounds.extents.z);                              

            var f = new Vector3(                                                  
                bounds.center.x + bounds.extents.x,                               
                bounds.center.y + bounds.extents.y,                               
                bounds.center.z + bounds.extents.z);                              

            var g = new Vector3(                                                  
                bounds.center.x - bounds.extents.x,                               
                bounds.center.y - bounds.extents.y,                               
                bounds.center.z + bounds.extents.z);                              

            var h = new Vector3(                                                  
                bounds.center.x + bounds.extents.x,                               
                bounds.center.y - bounds.extents.y,                               
                bounds.center.z + bounds.extents.z);                              

            return IsVisible(a, camera) || IsVisible(b, camera)                   
                   || IsVisible(c, camera) || IsVisible(d, camera)                
                   || IsVisible(e, camera) || IsVisible(f, camera)                
                   || IsVisible(g, camera) || IsVisible(h, camera);               
        }
        
        #endregion
    }
}
