/*
 * Drives a photo album panel that slides in from one view width to the right and back out again.
 * When closed it shows a front or back cover; when open it shows a spread with four photo slots, a
 * chapter header and page arrows. The serialized visible and open flags hold the state: SetVisible
 * and SetOpen apply a change and copy it into visibleOld and openOld, while Update compares the
 * pairs each frame so flags edited elsewhere take the same path. Target positions are recomputed
 * each frame from the canvas and main camera, and LateUpdate pins the hidden panel off-screen
 * unless a slide is running. Clicks on slots, arrows and covers are re-raised as the public
 * actions.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Core.Math;
using Object = UnityEngine.Object;
using TalreLin.School.Utilities;

namespace TalreLin.School.Activities.Time_MiniGame.View.Photo
{
    public class PhotoMemoryAlbumView : MonoBehaviour
    {
        #region Variables

        [Header("Dependencies")] 
        
        [SerializeField] private PhotoMemoryView photoLeft1;                          
        [SerializeField] private PhotoMemoryView photoLeft2;                          
        [SerializeField] private PhotoMemoryView photoRight1;                         
        [SerializeField] private PhotoMemoryView photoRight2;                         
        [SerializeField] private Transform chapterHeader;                             
        [SerializeField] private Image chapterHeaderImage;                            
        [SerializeField] private Text chapterHeaderTitle;                             
        [SerializeField] private Text chapterHeaderText;                              
        [SerializeField] private Button cover;                                        
        [SerializeField] private Button coverBack;                                    
        [SerializeField] private ParticleSystem coverParticles;                       
        [SerializeField] private Transform inside;                                    
        [SerializeField] private Button leftArrow;                                    
        [SerializeField] private Button rightArrow;                                   
        /// <summary>
        /// The canvas position is the on-screen spot the panel slides to.
        /// </summary>
        [SerializeField] private Canvas canvas;                   
        
        [Header("Parameters")]    

        [SerializeField] private bool visible;                                        
        [SerializeField] private bool open;                                           

        /// <summary>
        /// These are copies of the last applied visible and open values. A mismatch with the
        /// serialized flags makes Update apply the flags again.
        /// </summary>
        private bool visibleOld;                                                      
        private bool openOld;                                                         
        private int visibleUpCount;                                                   
        /// <summary>
        /// True while a slide coroutine runs, so LateUpdate does not snap the panel away mid-move.
        /// </summary>
        private bool animating;                                                       
        private Vector3 invisiblePosition;                                            
        private Vector3 visiblePosition;                                              
        /// <summary>
        /// Holds the inner Move coroutine of the current slide so that a new Show or Hide can stop
        /// it.
        /// </summary>
        private Coroutine visibleCoroutine;                                           
        private Coroutine openCoroutine;                                              
        /// <summary>
        /// A master switch that the per-arrow setters combine with their own argument.
        /// </summary>
        private bool interactable = true;                                             
        
        
        /// <summary>
        /// Read-only access to the four slots; left1 and right1 are the top ones.
        /// </summary>
        public PhotoMemoryView PhotoTopLeft     => photoLeft1;                     
        public PhotoMemoryView PhotoBottomLeft  => photoLeft2;                     
        public PhotoMemoryView PhotoTopRight    => photoRight1;                    
        public PhotoMemoryView PhotoBottomRight => photoRight2;                    

        #endregion
        #region Actions

        public Action PreviousPageClick;                                              
        public Action NextPageClick;                                                  
        public Action<PhotoMemoryView> PhotoMemoryClicked;                            
        public Action CoverClick;                                                     
        public Action CoverBackClick;                                                 

        #endregion
        #region Unity methods

        /// <summary>
        /// Positions are computed first because the non-animated SetVisible snaps to them.
        /// </summary>
        public void Start()
        {
            UpdatePositions();                                                        
            
            SetVisible(visible, false);                                       
            SetOpen(open, false);                                                     
            
            // SetOpen has just made both arrows active. These lines then leave the arrows shown
            // only when the album starts open.
            leftArrow.gameObject.SetActive(open);                                        
            rightArrow.gameObject.SetActive(open);                                       
            
            photoLeft1.Click  += OnPhotoMemoryViewClick;                                 
            photoLeft2.Click  += OnPhotoMemoryViewClick;                                 
            photoRight1.Click += OnPhotoMemoryViewClick;                                 
            photoRight2.Click += OnPhotoMemoryViewClick;                                 
            leftArrow.onClick.AddListener(OnLeftArrowClick);                             
            rightArrow.onClick.AddListener(OnRightArrowClick);                           
        }

        public void Update()
        {
            UpdatePositions();                                                        
            UpdateVisible();                                                          
            UpdateOpen();                                                              
        }
        
        /// <summary>
        /// orthographicSize is half the view height, and multiplying by aspect gives half the
        /// width. Doubling that puts the hidden x one full view width right of the parent: with
        /// size 5 and a 16:9 aspect, that is about 17.8 units. The y and z come from the canvas, as
        /// they do for the visible position.
        /// </summary>
        private void UpdatePositions()
        {
            visiblePosition                 = canvas.transform.position;               
            invisiblePosition               = visiblePosition;                         
            invisiblePosition.x             = base.transform.parent.position.x         
                                              + (Camera.main.orthographicSize         
                                              *  Camera.main.aspect) * 2f;            
        }
        
        /// <summary>
        /// Keeps a hidden panel one view width right of the parent even as the parent or camera
        /// moves. While the panel is visible, nothing here repositions it.
        /// </summary>
        public void LateUpdate()
        {
            if (!animating && !visible)                                               
            {
                UpdatePositions();                                                    
                base.transform.position = invisiblePosition;                          
            }
        }

        #endregion
        #region Event handlers

        private void OnRightArrowClick()                                              
        {
            if (NextPageClick   != null) NextPageClick();                             
        }

        private void OnLeftArrowClick()                                               
        {
            if (PreviousPageClick   != null)  PreviousPageClick();                    
        }
        
        private void OnPhotoMemoryViewClick(PhotoMemoryView photoMemoryView)          
        {
            if (PhotoMemoryClicked != null) PhotoMemoryClicked(photoMemoryView);      
        }
        
        /// <summary>
        /// When active is true, the header takes the left page, so both left slots are hidden. The
        /// right slots are shown in either case. Title, text and sprite are assigned even when the
        /// header is hidden.
        /// </summary>
        public void SetChapter(bool active, string title,                             
            string text, Sprite sprite)
        { 
            chapterHeader.gameObject.SetActive(active);                               
            
            photoLeft1.gameObject.SetActive(!active);                                 
            photoLeft2.gameObject.SetActive(!active);                                 
            photoRight1.gameObject.SetActive(true);                                   
            photoRight2.gameObject.SetActive(true);                                   
            
            chapterHeaderTitle.text = title;                                          
            chapterHeaderText.text  = text;                                           
            chapterHeaderImage.sprite = sprite;                                       
        }
        

        /// <summary>
        /// Reopening from a changed flag always uses the front cover, because backCover defaults to
        /// false.
        /// </summary>
        private void UpdateOpen()                                                     
        {
            if (open != openOld)                                                         
            {
                SetOpen(open);                                                    
            }
        }

        /// <summary>
        /// A changed flag is applied with animation, which is the default of SetVisible.
        /// </summary>
        private void UpdateVisible()                                                  
        {
            if (visible != visibleOld)                                                   
            {
                SetVisible(visible);                                              
            }
        }

        #endregion
        #region Public methods

        /// <summary>
        /// The arrow is enabled only when both this argument and the master switch are true, so
        /// this setter cannot override SetInteractable(false).
        /// </summary>
        public void SetLeftArrowInteractable(bool interactable)                       
        {
            leftArrow.interactable = interactable && this.interactable;           
        }

        public void SetRightArrowInteractable(bool interactable)                      
        {
            rightArrow.interactable = interactable && this.interactable;          
        }
        
        public bool GetVisible()                                                      
        {
            return visible;                                                           
        }
        
        public bool GetOpen()                                                         
        {
            return open;                                                              
        }

        /// <summary>
        /// Sets both arrows directly. Enabling again drops any earlier per-arrow disabling, and
        /// disabling overrides it.
        /// </summary>
        public void SetInteractable(bool interactable)                                
        {
            this.interactable = interactable;                                     
            
            photoLeft1.SetInteractable(interactable);                                 
            photoLeft2.SetInteractable(interactable);                                 
            photoRight1.SetInteractable(interactable);                                
            photoRight2.SetInteractable(interactable);                                
            leftArrow.interactable = interactable;                                    
            rightArrow.interactable = interactable;                                   
        }
        
        /// <summary>
        /// visibleOld is set together with visible, so the next Update sees no change and does not
        /// start a second slide.
        /// </summary>
        public void SetVisible(bool visible, bool animate = true)                     
        {
            if (visible)                                                              
            {
                visibleUpCount++;                                                     
                Show(animate);                                                    
            }
            else                                                                      
            {
                Hide(animate);                                                    
            }

            this.visible    = visible;                                                   
            visibleOld      = visible;                                                   
        }

        /// <summary>
        /// backCover chooses which cover shows while the album is closed and is ignored when it is
        /// open. Both arrows are activated on every call, open or closed.
        /// </summary>
        public void SetOpen(bool open, bool backCover = false)                        
        {
            this.open = open;                                                            
            
            leftArrow.gameObject.SetActive(true);                                        
            rightArrow.gameObject.SetActive(true);                                       
            
            // One group is shown at a time: the front cover, the back cover, or the inside
            // together with its header.
            cover.gameObject.SetActive(!open && !backCover);                      
            coverBack.gameObject.SetActive(!open && backCover);                  
            chapterHeader.gameObject.SetActive(open);                                 
            inside.gameObject.SetActive(open);                                        
            
            // A listener is added every time the album is closed, replacing any earlier one, so a
            // cover click fires its action once however many closes came before.
            if (!open && !backCover)                                              
            {
                cover.onClick.RemoveListener(OnCoverClick);
                cover.onClick.AddListener(OnCoverClick);                          
            }
            if (!open && backCover)                                               
            {
                coverBack.onClick.RemoveListener(OnCoverBackClick);
                coverBack.onClick.AddListener(OnCoverBackClick);                  
            }
            
            // openOld is synced here so that UpdateOpen treats the change as already applied.
            openOld = open;                                                               
        }

        /// <summary>
        /// Stopping the tracked Move first keeps two slides from pulling the panel in opposite
        /// directions. The new slide starts from wherever the panel currently is.
        /// </summary>
        private void Show(bool animate)                                               
        {
            if (visibleCoroutine    != null)  StopCoroutine(visibleCoroutine);        
            
            if (animate)       StartCoroutine(ShowAnimation());                   
            else  this       . transform.position = visiblePosition;                 
        }

        private void Hide(bool animate)                                               
        {
            if (visibleCoroutine != null) StopCoroutine(visibleCoroutine);        
            
            if (animate)          StartCoroutine(HideAnimation());                
            else     this   . transform.position = invisiblePosition;                 
        }

        /// <summary>
        /// Slides from the current position to visiblePosition with a duration argument of 0.5 and
        /// BounceOut, then clears animating. The end point is the visiblePosition value copied when
        /// the slide starts.
        /// </summary>
        private IEnumerator ShowAnimation()                                           
        {
            animating = true;                                                         
            
            visibleCoroutine = StartCoroutine(AnimationUtils.Move(this         
                .transform, this   . transform.position,
                visiblePosition, 0.5f, Ease.BounceOut, Ease.BounceOut, true));             
            
            yield return visibleCoroutine;                                            
            
            animating = false;                                                        
        }
                
        /// <summary>
        /// Mirror of ShowAnimation toward invisiblePosition with BounceIn. Once it ends and
        /// animating is cleared, LateUpdate takes over pinning the hidden panel.
        /// </summary>
        private IEnumerator HideAnimation()                                           
        {
            animating = true;                                                         
            
            visibleCoroutine = StartCoroutine(AnimationUtils.Move(this     
                .transform, this   . transform.position,
                invisiblePosition, 0.5f, Ease.BounceIn, Ease.BounceIn, true));             
            
            yield return visibleCoroutine;                                            
            
            animating = false;                                                        
        }
        
        /// <summary>
        /// Removing all listeners makes the cover fire once. The next close through SetOpen adds
        /// the listener back.
        /// </summary>
        private void OnCoverClick()                                                   
        {
            coverParticles.Play();                                                    
            cover    . onClick.RemoveAllListeners();                                  
            
            if (CoverClick != null) CoverClick();                                     
        }

        /// <summary>
        /// Same one-shot pattern as OnCoverClick, applied to the back cover.
        /// </summary>
        private void OnCoverBackClick()                                               
        {
            coverParticles.Play();                                                    
            coverBack . onClick.RemoveAllListeners();                                 
            
            if (CoverBackClick != null) CoverBackClick();                             
        }

        #endregion
    }
}
