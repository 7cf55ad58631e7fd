/*
 * Drives a paged photo album panel. It opens and closes the panel, fills up to four photo slots
 * for each page from the album chapter that covers the page, and handles selecting and capturing
 * photo memories. Opening pushes pause, image effects and scroll disabling onto other managers,
 * and closing pops the same ones, so opens and closes must alternate. Choosing a memory opens the
 * tip and toggles the album. When the camera reports a focused picture, the selected memory gets
 * the new sprite and a coroutine plays the capture while input is blocked. Page -1 stands for the
 * closed front cover and numberOfPages for the closed back cover.
 */
using TalreLin.School.Activities.Time_MiniGame.DateTime;
using TalreLin.School.Activities.Time_MiniGame.PhotoMemory;
using TalreLin.School.Activities.Time_MiniGame.StageSet;
using TalreLin.School.Activities.Time_MiniGame.View.DateTime;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using TalreLin.School.Utilities;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TalreLin.School.Activities.Time_MiniGame.View.Photo
{
	public class PhotoMemoryAlbumViewManager : MonoBehaviour
	{
		[Header("Dependencies")]
		[SerializeField]
		private Scrolling scrolling;
		[SerializeField]
		private DateTimeManager dateTimeManager;
		[SerializeField]
		private DateTimeViewManager dateTimeViewManager;
		[SerializeField]
		private ImageEffectManager imageEffectManager;
		[SerializeField]
		private PhotoMemoryManager photoMemoryManager;
		[SerializeField]
		private PhotoCameraViewManager photoCameraViewManager;
		[SerializeField]
		private PhotoMemoryAlbumView albumView;
		[SerializeField]
		private PhotoAlbumTip albumTip;
		[SerializeField]
		private Button photoAlbumButton;
		[SerializeField]
		private Button photoAlbumQuitZone;
		[FormerlySerializedAs("animationPlayer")]
		[SerializeField]
		private FeedbackPlayer feedbackPlayer;
		[Header("Parameters")]
		[SerializeField]
		private bool photoAlbumBounceAtStart = true;
		[SerializeField]
		private float photoAlbumButtonBounceAmplitude;
		[SerializeField]
		private float photoAlbumBounceSpeed;
		[SerializeField]
		private bool deactivateScrollWhenAlbumOpen = true;
		[SerializeField]
		private bool closeAlbumTipWhenAlbumOpen = true;
		[SerializeField]
		private bool hideDateTimeViewWhenAlbumOpen = true;
		[SerializeField]
		private float photoCapturedDuration = 0.7f;
		[SerializeField]
		private bool animationPlayerEnabled;
		[SerializeField]
		private bool chromaticAberrationWhenAlbumOpen = true;
		[SerializeField]
		private bool noiseWhenAlbumOpen;
		[SerializeField]
		private bool pauseWhenAlbumOpen = true;
		private bool albumViewOpen;
		private bool albumButtonClickedOnce;
		/// <summary>
		/// Reused buffers that the current chapter refills with the memories for the left and right
		/// half of the page on each page change.
		/// </summary>
		private readonly List<PhotoMemory.PhotoMemory> leftMemories = new List<PhotoMemory.PhotoMemory>();
		private readonly List<PhotoMemory.PhotoMemory> rightMemories = new List<PhotoMemory.PhotoMemory>();
		/// <summary>
		/// The view-to-memory map is cleared on every page change, so it only resolves slots on the
		/// shown page. The reverse map is never cleared, so it keeps the last slot each memory was
		/// shown in.
		/// </summary>
		private readonly Dictionary<PhotoMemoryView, PhotoMemory.PhotoMemory> viewPhotoMemorymap = new Dictionary<PhotoMemoryView, PhotoMemory.PhotoMemory>();
		private readonly Dictionary<PhotoMemory.PhotoMemory, PhotoMemoryView> photoMemoryViewMap = new Dictionary<PhotoMemory.PhotoMemory, PhotoMemoryView>();
		private bool albumTipWasOpen;
		private PhotoMemory.PhotoMemory currentPhotoMemory;
		private int currentPage = 0;
		/// <summary>
		/// Update compares currentPage with this copy. A handler that moves currentPage without
		/// calling SetCurrentPage, such as a step onto a cover, gets the page refreshed on the next
		/// frame.
		/// </summary>
		private int currentPageOld = 0;
		private int numberOfPages;
		private PhotoMemoryChapter chapter;
		
		public void Start()
		{
			albumView.PhotoMemoryClicked += OnPhotoMemoryClicked;
			albumView.NextPageClick += OnNextPageClick;
			albumView.PreviousPageClick += OnPreviousPageClick;
			albumView.CoverClick += OnCoverClick;
			albumView.CoverBackClick += OnCoverBackClick;

			photoAlbumButton.onClick.AddListener(OnPhotoAlbumButtonClicked);
			if (photoAlbumBounceAtStart){
				// The bounce continues until the album is first opened or closed, because
				// SetAlbumOpen sets albumButtonClickedOnce.
				StartCoroutine(AnimationUtils.Bounce(photoAlbumButton.transform, photoAlbumButtonBounceAmplitude, photoAlbumBounceSpeed, () => !albumButtonClickedOnce));
			}

			// The quit zone shares the toggle handler, so clicking it while the album is open
			// closes the album.
			photoAlbumQuitZone.onClick.AddListener(OnPhotoAlbumButtonClicked);

			photoCameraViewManager.FocusedPictureTaken += OnFocusedPictureTaken;

			// The page count is read once here, so pages added to the album later are not counted
			// for navigation.
			numberOfPages = photoMemoryManager.PhotoMemoryAlbum.GetNumberPages();
			SetCurrentPage(currentPage);
		}

		private void OnCoverClick()
		{
			albumView.SetOpen(true);
			SetCurrentPage(0);
		}

		private void OnCoverBackClick()
		{
			albumView.SetOpen(true);
			SetCurrentPage(numberOfPages-1);
		}

		public void Update()
		{
			UpdateCurrentPage();
			UpdateArrowsInteractable();
		}

		/// <summary>
		/// With numberOfPages = 3, pages 0–2 hold content. The left arrow stays enabled down to
		/// page 0 so the step to the front cover (-1) can be reached. The right arrow stays enabled
		/// up to page 2 so the step to the back cover (3) can be reached.
		/// </summary>
		private void UpdateArrowsInteractable()
		{
			if (albumView.GetVisible()){
				albumView.SetLeftArrowInteractable(currentPage >= 0);
				albumView.SetRightArrowInteractable(currentPage < numberOfPages);
			}
		}

		private void UpdateCurrentPage()
		{
			if (currentPage != currentPageOld){
				SetCurrentPage(currentPage);
			}
		}

		/// <summary>
		/// Setting currentPageOld here stops UpdateCurrentPage from rebuilding the same page again.
		/// The page index inside the chapter is relative to its start: for a chapter starting at
		/// page 4, page 5 becomes index 1. When no chapter covers the page, the slots keep their
		/// previous content.
		/// </summary>
		public void SetCurrentPage(int currentPage)
		{
			this.currentPage = currentPage;
			currentPageOld = currentPage;
			chapter = photoMemoryManager.PhotoMemoryAlbum.GetChapter(currentPage);

			viewPhotoMemorymap.Clear();
			if (chapter != null){
				chapter.GetLeftPhotoMemories(currentPage - chapter.StartPage, leftMemories);
				chapter.GetRightPhotoMemories(currentPage - chapter.StartPage, rightMemories);

				// The first argument is true only on the chapter's opening page.
				albumView.SetChapter(chapter.StartPage == currentPage, chapter.title, chapter.text, chapter.image);

				// Each half shows at most two memories. Any further entries in the list are
				// ignored, and a missing memory hides its slot.
				PhotoMemory.PhotoMemory first = leftMemories.Count > 0 ? leftMemories[0] : null;
				PhotoMemory.PhotoMemory second = leftMemories.Count > 1 ? leftMemories[1] : null;
				if (first != null){
					albumView.PhotoTopLeft.gameObject.SetActive(true);
					albumView.PhotoTopLeft.SetValues(first.image, first.description, first.unveiledDescription, first.captured, first.selected);

					viewPhotoMemorymap[albumView.PhotoTopLeft] = first;
					photoMemoryViewMap[first] = albumView.PhotoTopLeft;
				} else {
					albumView.PhotoTopLeft.gameObject.SetActive(false);
				}
				if (second != null){
					albumView.PhotoBottomLeft.gameObject.SetActive(true);
					albumView.PhotoBottomLeft.SetValues(second.image, second.description, second.unveiledDescription, second.captured, second.selected);

					viewPhotoMemorymap[albumView.PhotoBottomLeft] = second;
					photoMemoryViewMap[second] = albumView.PhotoBottomLeft;	
				} else {
					albumView.PhotoBottomLeft.gameObject.SetActive(false);
				}

				first = rightMemories.Count > 0 ? rightMemories[0] : null;
				second = rightMemories.Count > 1 ? rightMemories[1] : null;
				if (first != null){
					albumView.PhotoTopRight.gameObject.SetActive(true);
					albumView.PhotoTopRight.SetValues(first.image, first.description, first.unveiledDescription, first.captured, first.selected);

					viewPhotoMemorymap[albumView.PhotoTopRight] = first;
					photoMemoryViewMap[first] = albumView.PhotoTopRight;
				} else {
					albumView.PhotoTopRight.gameObject.SetActive(false);
				}
				if (second != null){
					albumView.PhotoBottomRight.gameObject.SetActive(true);
					albumView.PhotoBottomRight.SetValues(second.image, second.description, second.unveiledDescription, second.captured, second.selected);

					viewPhotoMemorymap[albumView.PhotoBottomRight] = second;
					photoMemoryViewMap[second] = albumView.PhotoBottomRight;
				} else {
					albumView.PhotoBottomRight.gameObject.SetActive(false);
				}
			}

		}

		/// <summary>
		/// On the back cover (currentPage == numberOfPages), the book is reopened before stepping
		/// back to the last page. Stepping below page 0 closes the book onto the front cover and
		/// leaves currentPage at -1.
		/// </summary>
		private void OnPreviousPageClick()
		{
			if (currentPage == numberOfPages){
				albumView.SetOpen(true);
			}
			bool changePage = true;
			currentPage--;
			if (currentPage == -1){
				albumView.SetOpen(false);
				changePage = false;
			}
			if (changePage){
				currentPage = currentPage < 0 ? 0 : currentPage;
				SetCurrentPage(currentPage);
			}
		}

		/// <summary>
		/// Mirrors OnPreviousPageClick. From the front cover (-1), the book is reopened onto page
		/// 0. Reaching numberOfPages closes the book onto the back cover with the second flag set.
		/// </summary>
		private void OnNextPageClick()
		{
			if (currentPage == -1){
				albumView.SetOpen(true);
			}
			bool changePage = true;
			currentPage++;
			if (currentPage == numberOfPages){
				albumView.SetOpen(false, true);
				changePage = false;
			}
			if (changePage){
				currentPage = currentPage > numberOfPages ? numberOfPages : currentPage;
				SetCurrentPage(currentPage);
			}
		}

		public void Toggle()
		{
			OnPhotoAlbumButtonClicked();
		}

		/// <summary>
		/// Jumps to the page that holds the memory before flipping the open state.
		/// </summary>
		public void Toggle(PhotoMemory.PhotoMemory photoMemory)
		{
			SetCurrentPage(photoMemoryManager.PhotoMemoryAlbum.GetPageNumber(photoMemory));

			Toggle();
		}

		private void OnPhotoAlbumButtonClicked()
		{
			SetAlbumOpen(!albumViewOpen);
		}

		/// <summary>
		/// Each push in the open branch has a pop in the close branch under the same flag, so
		/// changing a flag while the album is open unbalances the stacks. Calling this with the
		/// same value twice pushes or pops twice. A tip closed on opening is reopened on closing
		/// with the selected memory's description.
		/// </summary>
		public void SetAlbumOpen(bool open)
		{
			albumButtonClickedOnce = true;
			albumViewOpen = open;
			albumView.SetVisible(albumViewOpen, true);
			
			if (albumViewOpen){
				photoAlbumQuitZone.gameObject.SetActive(true);

				if (pauseWhenAlbumOpen){
					dateTimeManager.PushPause();	
				}	
				if (chromaticAberrationWhenAlbumOpen){
					imageEffectManager.PushChromaticAberration();
				}
				if (noiseWhenAlbumOpen){
					imageEffectManager.PushNoise();
				}	
				if (closeAlbumTipWhenAlbumOpen) {
					if (albumTip.IsOpen()){
						albumTipWasOpen = true;
					}
					albumTip.Close();
				}	
				if (hideDateTimeViewWhenAlbumOpen){
					dateTimeViewManager.Hide();
				}
				if (deactivateScrollWhenAlbumOpen){
					scrolling.PushDisabling();
				}
			}	else {
				photoAlbumQuitZone.gameObject.SetActive(false);

				if (pauseWhenAlbumOpen){
					dateTimeManager.PopPause();
				}
				if (chromaticAberrationWhenAlbumOpen){
					imageEffectManager.PopChromaticAberration();
				}
				if (noiseWhenAlbumOpen){
					imageEffectManager.PopNoise();
				}
				if (hideDateTimeViewWhenAlbumOpen){
					dateTimeViewManager.Unhide();
				}
				if (deactivateScrollWhenAlbumOpen){
					scrolling.PopDisabling();
				}
				if (closeAlbumTipWhenAlbumOpen && albumTipWasOpen && currentPhotoMemory != null) {
					albumTip.Open(currentPhotoMemory.description, 0.5f);
				}
			}
		}

		public bool GetAlbumViewOpen()
		{
			return albumViewOpen;
		}

		/// <summary>
		/// The memory is found through the slot on the shown page. Choosing a different memory
		/// moves the selection mark to it, opens its tip and toggles the album. Choosing the
		/// selected memory again clears the selection and closes the tip.
		/// </summary>
		private void OnPhotoMemoryClicked(PhotoMemoryView photoMemoryView)
		{
			PhotoMemory.PhotoMemory photoMemory = viewPhotoMemorymap[photoMemoryView];
			if (currentPhotoMemory != photoMemory){
				if (currentPhotoMemory != null) {
					currentPhotoMemory.selected = false;
					photoMemoryViewMap[currentPhotoMemory].SetSelected(false);
				}
				currentPhotoMemory = photoMemory;
				photoMemory.selected = true;
				photoMemoryView.SetSelected(true);
				albumTip.Open(photoMemory.description, 0.5f);

				Toggle();
			} else {
				photoMemory.selected = false;
				photoMemoryViewMap[currentPhotoMemory].SetSelected(false);
				currentPhotoMemory = null;

				albumTip.Close();
			}
		}

		/// <summary>
		/// The texture is wrapped in a sprite covering its full size with a centred pivot. The
		/// sprite is stored on currentPhotoMemory, so a memory must be selected before a focused
		/// picture arrives. The capture starts after a one second delay.
		/// </summary>
		private void OnFocusedPictureTaken(string index, Texture2D texture)
		{
			if (texture != null){
				Sprite image = Sprite.Create(texture, new Rect(0f, 0f, (float)texture.width, (float)texture.height), new Vector2(0.5f,0.5f));
				image.name = "capture_"+index;
				currentPhotoMemory.image = image;
			} else {
				Debug.Log("Texture is null");
			}
			StartCoroutine(PictureCaptured(currentPhotoMemory, 1.0f));
		}

		/// <summary>
		/// Input on the album, the quit zone and the album button stays blocked until every wait
		/// below has passed. The captured flag is set only after the delay. The page rebuilt by
		/// Toggle therefore shows the slot with captured still false, and the animated SetCaptured
		/// then reveals it.
		/// </summary>
		private IEnumerator PictureCaptured(PhotoMemory.PhotoMemory photoMemory, float delay = 0.0f)
		{
			albumView.SetInteractable(false);

			photoAlbumQuitZone.interactable = false;
			photoAlbumButton.interactable = false;

			PhotoMemoryView photoMemoryView = photoMemoryViewMap[photoMemory];
			if (photoMemory == currentPhotoMemory){
				albumTip.Close();
				photoMemory.selected = false;
				photoMemoryView.SetValues(photoMemory.image, photoMemory.description, photoMemory.unveiledDescription, true, false);
			}

			Toggle(photoMemory);

			yield return new WaitForSeconds(delay);

			photoMemory.captured = true;
			photoMemoryView.SetCaptured(true, true);
			yield return new WaitForSeconds(photoCapturedDuration);

			if (animationPlayerEnabled){
				feedbackPlayer.Play();
				yield return new WaitForSeconds(1.0f);
			}

			// Waits for the slot's capture animation to finish before input is re-enabled.
			yield return new WaitWhile(() => photoMemoryView.Animating);

			albumView.SetInteractable(true);

			photoAlbumQuitZone.interactable = true;
			photoAlbumButton.interactable = true;
		}
	}
}
