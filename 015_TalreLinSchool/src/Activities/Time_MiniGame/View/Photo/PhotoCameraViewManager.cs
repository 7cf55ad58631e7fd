/*
 * Opens and closes the photo camera and applies the side effects of camera mode around it: hiding
 * the date-time view, pausing time, disabling scrolling and pushing a chromatic aberration effect,
 * each undone in the closing branch. Opening and closing go through SetCameraOpen, reached from
 * the button or other callers via Toggle, or after a focused picture when deactivateAfterPicture
 * is set. Focused pictures from the camera are forwarded as FocusedPictureTaken with their key and
 * texture. While the camera is open, Update reasserts the aberration strength on the objective
 * camera's effect component each frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using TalreLin.School.Activities.Time_MiniGame.DateTime;
using TalreLin.School.Activities.Time_MiniGame.View.DateTime;
using TalreLin.School.Activities.Time_MiniGame.PhotoMemory;
using TalreLin.School.Activities.Time_MiniGame.StageSet;


namespace TalreLin.School.Activities.Time_MiniGame.View.Photo
{
    public class PhotoCameraViewManager : MonoBehaviour
    {
        #region Variables

        [Header("Dependencies")]

        [SerializeField] private DateTimeManager dateTimeManager;                     
        [SerializeField] private DateTimeViewManager dateTimeViewManager;             
        [SerializeField] private PhotoMemoryManager photoMemoryManager;               
        [SerializeField] private PhotoCamera photoCamera;                             
        [SerializeField] private Button photoCameraButton;                            
        [SerializeField] private Camera objectiveCamera;                              
        [SerializeField] private Scrolling scrolling;                                 
        [SerializeField] private ImageEffectManager imageEffectManager;               
        
        [Header("Parameters")]
        
        [SerializeField] private float chromaticAberration = 2.5f;    
        /// <summary>
        /// The same duration is passed to the image effect manager for both the push and the pop.
        /// </summary>
        [SerializeField] private float chromaticAberrationDuration = 0.05f; 
        /// <summary>
        /// When true, a focused picture closes the camera before FocusedPictureTaken is raised.
        /// </summary>
        [SerializeField] private bool deactivateAfterPicture;         
        [SerializeField] private bool pauseTimeInPhotoCameraMode;             
        [SerializeField] private bool disableScrollingInPhotoCameraMode;      
        [SerializeField] private bool hideDateTimeViewWhenActive = true;    

        /// <summary>
        /// Raised with the key and texture from PhotoCamera.FocusedPicture. The key is the one
        /// PhotoCamera stored the texture under, so PhotoCamera.GetPicture can read it back.
        /// </summary>
        public Action<string, Texture2D> FocusedPictureTaken;                 
        public Action<bool, bool> CameraOpen;                                 
        /// <summary>
        /// Looked up on the objective camera in Start. It stays null when there is no objective
        /// camera or no such component, and a null value turns the per-frame fix off.
        /// </summary>
        private VignetteAndChromaticAberration chromatic;                     
        
        #endregion
        #region Unity methods

        public void Start()
        {
            chromatic = objectiveCamera                                           
                ? objectiveCamera.GetComponent<VignetteAndChromaticAberration>()  
                : null;                                                           

            // A camera already active at start is deactivated directly, without popping anything,
            // so the scene always starts with the camera closed.
            if (photoCamera.gameObject.activeInHierarchy)                         
            {
                photoCamera.gameObject.SetActive(false);                          
            }                                                                     

            photoCameraButton.onClick.AddListener(OnPhotoCameraButtonClick);      
            // Only focused pictures are handled here; PhotoCamera.UnfocusedPicture is not
            // subscribed.
            photoCamera.FocusedPicture += OnFocusedPictureTaken;                  
        }

        public void Update()
        {
            UpdateDirtyFixAberration();                                           
        }

        #endregion
        #region Public methods

        public void SetTarget(Transform target, Vector2 targetSize, Vector3 offset)
        {
            photoCamera.SetTarget(target, targetSize, offset);                    
        }
        
        /// <summary>
        /// Toggle flips based on activeInHierarchy, so opens and closes alternate. Each push made
        /// on opening then meets its pop on the next close, as long as the mode flags stay the same
        /// between the two calls.
        /// </summary>
        public void Toggle()
        {
            SetCameraOpen(!photoCamera.gameObject.activeInHierarchy);            
        }

        public bool IsActive()
        {
            return photoCamera.gameObject.activeInHierarchy;                      
        }

        #endregion
        #region Private methods

        /// <summary>
        /// Each frame while the camera is open, restores the aberration to at least the configured
        /// strength and re-enables it if something else lowered or disabled it. Does nothing if the
        /// component was not found in Start.
        /// </summary>
        private void UpdateDirtyFixAberration()
        {
            if (objectiveCamera                                                   
                && chromatic
                && photoCamera.gameObject.activeInHierarchy)                      
            {
                if (chromatic.chromaticAberration < chromaticAberration           
                    || !chromatic.enabled)                                        
                {
                    chromatic.chromaticAberration = chromaticAberration;          
                    chromatic.enabled             = true;                         
                }
            }
        }        
        
        private void OnPhotoCameraButtonClick()
        {
            Toggle();                                                             
        }

        /// <summary>
        /// Unlike Toggle, calling this twice with the same value repeats the push or pop steps, so
        /// callers must alternate values.
        /// </summary>
        public void SetCameraOpen(bool open)                                      
        {
            photoCamera.gameObject.SetActive(open);                               
            
            // The branch is chosen from activeInHierarchy after the change, not from the open
            // argument. With an inactive parent, a request to open therefore runs the closing
            // steps.
            if (photoCamera.gameObject.activeInHierarchy)                                
            {
                if (hideDateTimeViewWhenActive)                                       
                {                                                                     
                    dateTimeViewManager.Hide();                                       
                }                                                                     
                
                if (pauseTimeInPhotoCameraMode)                                       
                {                                                                     
                    // Pause, scroll disabling and the aberration are push/pop pairs. The else
                    // branch matches each one under the same flag.
                    dateTimeManager.PushPause();                                      
                }                                                                     
                
                if (disableScrollingInPhotoCameraMode)                                
                {                                                                     
                    scrolling.PushDisabling();                                        
                }                                                                     

                // The aberration is pushed only when an objective camera is assigned, which is the
                // same test the pop uses.
                if (objectiveCamera)                                                  
                {                                                                     
                    imageEffectManager.PushChromaticAberration(chromaticAberration,   
                        chromaticAberrationDuration);                                                   
                }                                                                     
            }
            else
            {                                                                         
                // Unhide runs on every close, whether or not hideDateTimeViewWhenActive hid the
                // view on opening.
                dateTimeViewManager.Unhide();                                     
                
                if (pauseTimeInPhotoCameraMode)                                       
                {                                                                     
                    dateTimeManager.PopPause();                                       
                }                                                                     
                
                if (disableScrollingInPhotoCameraMode)                                
                {                                                                     
                    scrolling.PopDisabling();                                         
                }                                                                     
                
                if (objectiveCamera)                                                  
                {                                                                     
                    imageEffectManager.PopChromaticAberration(chromaticAberrationDuration);            
                }                                                                     
            }
        }

        public bool GetPhotoCameraOpen()
        {
            return photoCamera.gameObject.activeInHierarchy;                      
        }

        /// <summary>
        /// Closing first means listeners of FocusedPictureTaken already see the camera closed and
        /// its pushed state popped.
        /// </summary>
        private void OnFocusedPictureTaken(Transform target, string index,    
            Texture2D texture)
        {                                                                         
            // The activeInHierarchy check keeps a picture from toggling an already closed camera
            // open.
            if (deactivateAfterPicture && photoCamera.gameObject.activeInHierarchy)              
            {
                OnPhotoCameraButtonClick();                                       
            }                                                                     

            if (FocusedPictureTaken != null) 
                FocusedPictureTaken(index, texture);                                     
        }

        #endregion
    }
}
