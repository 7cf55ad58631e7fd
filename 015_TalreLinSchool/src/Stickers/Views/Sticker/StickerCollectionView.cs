/*
 * Shows a sticker that acts as a collection: stickers dropped on it go into its Container, it
 * switches between closed and open art while a sticker hovers over it or while it is dragged, and
 * tapping it expands a separate panel. In that panel, collected stickers snap to the target
 * positions listed in collectionItems. The open and expanded flags hold the state. The setters
 * apply that state either at once or through coroutines, and Update replays any flag change that
 * did not go through a setter. Container events drive opening, closing, random placement, snapping
 * and the completion event, and an optional timer expands the panel when a sticker hovers long
 * enough.
 */
using TalreLin.School.Stickers.Views.Desktop;
using TalreLin.School.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Ease = VALROVIA.Core.Math.Ease;
using Random = UnityEngine.Random;

namespace TalreLin.School.Stickers.Views.Sticker
{
	public class StickerCollectionView : StickerView
	{
		#region Classes
		/// <summary>
		/// One target for a collected sticker: the name its GameObject must have and the local
		/// position it snaps to inside the container.
		/// </summary>
		[Serializable]
		public class Item
		{
			public string sticker;
			public Vector2 position;
			/// <summary>
			/// Lets lookups write if (item), because List.Find returns null when no entry matches.
			/// </summary>
			public static implicit operator bool(Item me) => me != null;
		}
		#endregion
		#region Delegates
		public delegate void StickerCollectionAnimateEvent(StickerCollectionView collection, bool animate);
		public delegate void StickerCollectionEvent(StickerCollectionView collection);
		public delegate void StickerCollectionItemEvent(StickerCollectionView collection, StickerView item);
		#endregion
		#region Dependency Properties
		[Header("Dependencies")]
		[SerializeField]
		private Container container;
		[SerializeField]
		private Transform openGO;
		[SerializeField]
		private Transform closeGO;
		[SerializeField]
		private Image openImage;
		[SerializeField]
		private Image closeImage;
		[SerializeField]
		private ParticleSystem openParticles;
		[SerializeField]
		private ParticleSystem explosionParticles;
		[SerializeField]
		private ParticleSystem plofParticles;
		#endregion
		#region Expanded
		public Container Container => container;
		[SerializeField]
		private Movable.Movable expandedMovable;
		[SerializeField]
		private Image expandedImage;
		[SerializeField]
		private Image expandedIcon;
		[SerializeField]
		private Button expandedCloseButton;
		[SerializeField]
		private float expandAnimationDuration = 0.5f;
		[SerializeField]
		private bool expandOnTap = true;
		[SerializeField]
		private bool expandAtCenter = true;
		[SerializeField]
		private Vector2 expandAtCenterOffset = new Vector2(0f, 0f);
		[SerializeField]
		private bool expandAnimationIcon = true;
		[SerializeField]
		private Vector2 childPositionVarianceOnAdded = new Vector2(2.0f, 1.5f);
		[Tooltip("Experimental Feature")]
		[SerializeField]
		private bool expandOnOverEnabled = true;
		[Tooltip("Experimental Feature")]
		[SerializeField]
		private float expandOnOverTimer = 2.5f;
		/// <summary>
		/// Hover timer state: whether it runs, and the seconds elapsed, clamped to
		/// expandOnOverTimer.
		/// </summary>
		private bool expandOnOverTiming;
		private float expandOnOverElapsed;

		public bool Expanding => expanding;
		public bool Collapsing => collapsing;
		public bool OpenOrExpanded => open || expanded;
		public bool Expanded => expanded;

		[Header("Parameters")]
		[SerializeField]
		private bool showParticlesOnOpen;
		[SerializeField]
		private bool open = false;
		[SerializeField]
		private bool expanded = false;
		/// <summary>
		/// The last values the setters applied. UpdateOpen and UpdateExpanded compare the live
		/// flags against these to spot changes made from outside, such as in the inspector.
		/// </summary>
		private bool openOld = false;
		private bool expandedOld = false;
		/// <summary>
		/// Scale saved from the MovableScaler before it is enlarged to 1.2, so that CloseAnimation
		/// can restore it.
		/// </summary>
		private float scaleTemp = 0f;
		private float positionTemp = 0f;
		/// <summary>
		/// Uniform scale of the expanded panel, read from its x scale in Start. Expand animations
		/// grow back to it, and collapse restores it.
		/// </summary>
		private float expandedOriginalScale;
		private bool collapsing = false;
		private bool expanding = false;
		/// <summary>
		/// True while an expansion started by the hover timer is running. Until ExpandAnimation
		/// clears it, the hovered element's scale is corrected every frame.
		/// </summary>
		private bool expandingOnOver = false;
		private Vector3 expandingOnOverElementPosition;
		private Element expandOnOverElement = null;
		#endregion
		#region Properties
		[SerializeField]
		private List<Item> collectionItems;
		[SerializeField]
		private bool preventElementRemove = false;
		[SerializeField]
		private bool autoSpanItemOnExpansion = true;
		[SerializeField]
		private bool openOnMove = true;
		[SerializeField]
		private float autoSpanItemDistance = 0f;
		public IEnumerable<Item> CollectionItems => collectionItems;
		public bool AutoSpanItemOnExpansion
		{
			get => autoSpanItemOnExpansion;
			set => autoSpanItemOnExpansion = value;
		}
		public float AutoSpanItemDistance
		{
			get => autoSpanItemDistance;
			set => autoSpanItemDistance = value;
		}
		#endregion
		#region Delegates
		public StickerCollectionAnimateEvent onExpanded;
		public StickerCollectionAnimateEvent onCollapsed;
		public StickerCollectionEvent onCollectionComplete;
		public StickerCollectionItemEvent onCollectionItemSnapBegin;
		public StickerCollectionItemEvent onCollectionItemSnapEnd;
		#endregion
		#region Methods
		#region Unity
		public override void Start()
		{
			base.Start();

			// Captured before SetExpanded(expanded, false), because that call writes this value
			// back onto the panel.
			expandedOriginalScale = expandedMovable.transform.localScale.x;

			SetUpListeners();
			// Applied without animation, so the scene starts in the serialized state with no
			// coroutines running.
			SetOpen(open, false);
			SetExpanded(expanded, false);
			SetPreventElementRemove(preventElementRemove);
		}
		public void Update()
		{
			UpdateOpen();
			UpdateExpanded();
			UpdateExpandOnOverTimer();
		}
		#endregion
		#region Actions
		public void Add(StickerView stickerView, bool worldPositionStays, bool applyScale = true)
		{
			container.Add(stickerView.Element, worldPositionStays, applyScale);
		}
		public void Remove(StickerView stickerView)
		{
			container.Remove(stickerView.Element);
		}
		public void SetItems(IEnumerable<Item> items)
		{
			collectionItems = items.ToList();
		}

		public void SetOpenImage(Sprite sprite)
		{
			openImage.sprite = sprite;
			expandedIcon.sprite = sprite;
		}
		public void SetCloseImage(Sprite sprite) => closeImage.sprite = sprite;
		public void SetExpandedImage(Sprite sprite) => expandedImage.sprite = sprite;

		public void SetOpen(bool open, bool animate = true)
		{
			this.open = open;
			if (animate)
			{
				// Stopping every coroutine also cancels a running expand, collapse or snap, so
				// expanding and collapsing are cleared here.
				StopAllCoroutines();
				expanding = false;
				collapsing = false;
				if (open)
				{
					StartCoroutine(OpenAnimation());
				}
				else
				{
					StartCoroutine(CloseAnimation());
				}
			}
			else
			{
				openGO.gameObject.SetActive(open);
				closeGO.gameObject.SetActive(!open);
				openParticles.gameObject.SetActive(true);
				if (open)
				{
					openParticles.Play();
				}
				else
				{
					openParticles.Stop();
				}
			}
			openOld = open;
		}
		public void SetExpanded(bool expanded, bool animate = true)
		{
			this.expanded = expanded;
			if (expanded)
			{
				// While expanded, the container takes its width from the panel's rect. The as cast
				// yields null if the panel has no RectTransform.
				container.WidthProvider = expandedMovable.transform as RectTransform;
			}
			else
			{
				container.WidthProvider = null;
			}

			if (animate)
			{
				StopAllCoroutines();
				expanding = false;
				collapsing = false;
				if (expanded)
				{
					StartCoroutine(ExpandAnimation());
				}
				else
				{
					StartCoroutine(CollapseAnimation());
				}
			}
			else
			{
				expandedMovable.gameObject.SetActive(expanded);
				// An instant change also resets the panel to full scale, in case an interrupted
				// animation left it scaled down.
				expandedMovable.transform.localScale = new Vector3(expandedOriginalScale, expandedOriginalScale, expandedOriginalScale);

				if (!expanded)
				{
					SetOpen(open, false);
				}
				else
				{
					// When shown expanded at once, the closed art is shown and the open particles
					// stop. When collapsed, the current open state is applied again.
					SetOpen(false, false);
				}

				expandedIcon.gameObject.SetActive(expanded && expandAnimationIcon);
			}

			if (expanded)
			{
				// Listeners get the animate flag, so they can tell an instant change from one that
				// is still animating.
				onExpanded?.Invoke(this, animate);
			}
			else
			{
				onCollapsed?.Invoke(this, animate);
			}
			expandedOld = expanded;
		}
		public void SetPreventElementRemove(bool preventElementRemove)
		{
			this.preventElementRemove = preventElementRemove;
			container.SetPreventElementRemove(preventElementRemove);
		}

		public override void SetImageScaleFactor(float scaleFactor) => openImage.transform.parent.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);

		#endregion
		#region Listeners
		private void SetUpListeners()
		{
			container.onElementRollIn += OnElementRollIn;
			container.onElementRollOut += OnElementRollOut;
			container.onElementAdded += OnElementAdded;
			container.onElementRemoved += OnElementRemoved;
			container.onElementMoveEnd += OnElementMoveEnd;
			// Listens to this sticker's own element, so dragging the collection opens it and
			// dropping it closes it, both animated, when openOnMove is set.
			element.onMoveBegin += OnMoveBegin;
			element.onMoveEnd += OnMoveEnd;
			expandedMovable.MoveBegin += OnExpandedMove;
			expandedCloseButton.onClick.AddListener(OnExpandedCloseButtonClick);
		}

		private void OnMoveBegin(Element element, Vector3 position)
		{
			if (openOnMove)
			{
				SetOpen(true);
			}
		}

		private void OnMoveEnd(Element element, Vector3 position)
		{
			if (openOnMove)
			{
				SetOpen(false);
			}
		}

		private void OnExpandedMove(Movable.Movable m, Vector3 p)
		{
			// Keeps the collection drawn above its siblings while its expanded panel is dragged.
			element.transform.SetAsLastSibling();
		}
		private void OnExpandedCloseButtonClick()
		{
			SetExpanded(false, true);
		}

		protected override void OnTap(Element e)
		{
			if (interactable)
			{
				if (expandOnTap)
				{
					SetExpanded(!expanded, true);
				}
			}
			// The base tap handling always runs, even when the tap did not toggle expansion.
			base.OnTap(e);
		}

		private void OnElementRollIn(Container c, Element e, Vector3 p)
		{
			// Only a sticker from outside the container opens it. Raising this element, then the
			// container c, then the hovered element leaves the hovered sticker drawn on top.
			if (e.Parent != container)
			{
				if (!expanded)
				{
					SetOpen(true);
					element.transform.SetAsLastSibling();
					if (c.Parent != null)
					{
						c.transform.SetAsLastSibling();
					}
					e.transform.SetAsLastSibling();
				}
			}
			if (expandOnOverEnabled)
			{
				// The hover timer starts for any rolled-in element, including one already inside
				// the container.
				StartExpandOnOverTimer(e, p);
			}
		}
		private void OnElementRollOut(Container c, Element e, Vector3 p)
		{
			if (e.Parent != container)
			{
				if (!expanded)
				{
					SetOpen(false);
				}
			}
			if (expandOnOverEnabled)
			{
				StopExpandOnOverTimer();
			}
		}
		private void OnElementAdded(Container c, Element e)
		{
			if (!expanded)
			{
				SetOpen(false);

				// A sticker dropped onto the collapsed collection lands at a random local offset.
				// With the default variance (2, 1.5), x falls within -2..2 and y within -1.5..1.5.
				e.transform.localPosition = new Vector3(
					UnityEngine.Random.Range(-childPositionVarianceOnAdded.x, childPositionVarianceOnAdded.x),
					UnityEngine.Random.Range(-childPositionVarianceOnAdded.y, childPositionVarianceOnAdded.y), 0f);
				plofParticles.Play();
			}
			else
			{
				element.transform.SetAsLastSibling();

				if (autoSpanItemOnExpansion)
				{
					// Invoke calls the method by name after 0.1 s, which gives the container time
					// to finish placing the new element before every element snaps.
					Invoke(nameof(SnapCollectionItems), 0.1f);
				}
				if (autoSpanItemDistance > 0)
				{
					Item item = GetCollectionItem(e.name);
					if (item)
					{
						// Snaps at once when the drop is close to the target. For example, with a
						// distance of 0.5, a sticker at (1.2, 0.3) and a target at (1, 0) are
						// about 0.36 apart, so it snaps.
						if (Vector2.Distance(e.transform.localPosition, item.position) < autoSpanItemDistance)
						{
							SnapCollectionItem(e.GetComponent<StickerView>());
						}
					}
				}
			}
			// The event fires only when the added sticker belongs to the collection, so adding an
			// unrelated sticker to a complete set does not raise it again.
			if (IsCollectionComplete() && onCollectionComplete != null && IsCollectionItem(e.name))
			{
				onCollectionComplete(this);
			}
		}
		private void OnElementRemoved(Container c, Element e)
		{
			if (expanded)
			{
				// After 0.1 s, brings the whole collection to the front among its siblings while
				// the panel is open.
				Invoke(nameof(SetOnTop), 0.1f);
			}
		}
		private void OnElementMoveEnd(Container container, Element element, Vector3 position)
		{
			// Dropping a sticker that is already inside the container, near its target, also snaps
			// it into place.
			if (autoSpanItemDistance > 0)
			{
				Item item = GetCollectionItem(element.name);
				if (item)
				{
					if (Vector2.Distance(element.transform.localPosition, item.position) < autoSpanItemDistance)
					{
						SnapCollectionItem(element.GetComponent<StickerView>());
					}
				}
			}
		}
		#endregion
		#region Experimental
		private void SetOnTop()
		{
			transform.SetAsLastSibling();
		}
		private void StartExpandOnOverTimer(Element e, Vector3 p)
		{
			expandOnOverTiming = true;
			expandOnOverElapsed = 0f;
			expandOnOverElement = e;
			expandingOnOverElementPosition = p;
		}
		private void StopExpandOnOverTimer()
		{
			expandOnOverTiming = false;
			expandOnOverElapsed = 0f;
		}
		private void UpdateExpandOnOverTimer()
		{
			if (expandOnOverTiming)
			{
				// Clamping makes elapsed reach the limit exactly. With the default 2.5 s, the
				// panel expands on the first frame on which at least 2.5 s of hover has built up.
				expandOnOverElapsed = Mathf.Clamp(expandOnOverElapsed + Time.deltaTime, 0f, expandOnOverTimer);
				if (expandOnOverElapsed >= expandOnOverTimer)
				{
					// If the panel is already open, the timer just stops. Otherwise the panel
					// expands and the hovered sticker is added with its world position kept.
					if (!expanded)
					{
						SetExpanded(true, true);
						element.transform.SetAsLastSibling();
						container.Add(expandOnOverElement, true, true);
						expandingOnOver = true;
					}
					StopExpandOnOverTimer();
				}
			}
			else
			{
				if (expanding)
				{
					if (expandingOnOver)
					{
						// While the panel grows, the hovered sticker's scale is set to the inverse
						// of its parent's. For example, with a parent scale of 0.5 the sticker
						// gets 2, which cancels the parent's growth on it.
						expandOnOverElement.transform.localScale = new Vector3(
							1f / expandOnOverElement.transform.parent.localScale.x,
							1f / expandOnOverElement.transform.parent.localScale.y,
							1f / expandOnOverElement.transform.parent.localScale.z);
					}
				}
			}
		}
		#endregion
		#region Animations
		/// <summary>
		/// Called every frame. These calls replay a changed flag with animation and then update the
		/// old value, so each change runs only once.
		/// </summary>
		private void UpdateOpen()
		{
			if (open != openOld)
			{
				SetOpen(open, true);
			}
		}
		private void UpdateExpanded()
		{
			if (expanded != expandedOld)
			{
				SetExpanded(expanded, true);
			}
		}
		private IEnumerator OpenAnimation()
		{
			openGO.gameObject.SetActive(true);
			closeGO.gameObject.SetActive(false);
			openParticles.Play();

			// The whole body runs inside StartCoroutine, up to the single yield. It needs a
			// MovableScaler on this GameObject.
			Movable.MovableScaler movableScaler = GetComponent<Movable.MovableScaler>();
			scaleTemp = movableScaler.GetOriginalScale();
			movableScaler.SetNativeScale(1.2f, true);
			yield return null;
		}
		private IEnumerator CloseAnimation()
		{
			openParticles.Stop();
			openGO.gameObject.SetActive(false);
			closeGO.gameObject.SetActive(true);

			// This restores the scale saved by OpenAnimation or ExpandAnimation. If neither has
			// run yet, the scaler's original scale is used instead.
			Movable.MovableScaler movableScaler = GetComponent<Movable.MovableScaler>();
			movableScaler.SetNativeScale(scaleTemp > 0f ? scaleTemp : movableScaler.GetOriginalScale(), true);
			yield return null;
		}
		private IEnumerator ExpandAnimation()
		{
			expanding = true;

			// When the collection is closed, it first opens and enlarges at once, and the panel
			// appears 0.4 s later.
			if (!open)
			{
				SetOpen(true, false);

				Movable.MovableScaler movableScaler = GetComponent<Movable.MovableScaler>();
				scaleTemp = movableScaler.GetOriginalScale();
				movableScaler.SetNativeScale(1.2f, true);

				yield return new WaitForSeconds(0.4f);
			}

			if (expandAnimationIcon)
			{
				expandedIcon.gameObject.SetActive(true);
			}
			else
			{
				expandedIcon.gameObject.SetActive(false);
			}

			openParticles.Stop();

			expandedMovable.gameObject.SetActive(true);


			// The panel grows from 0.2 to its original scale. Its world position moves to the
			// origin plus expandAtCenterOffset, and its own z is kept.
			StartCoroutine(AnimationUtils.Scale(
				expandedMovable.transform, 0.2f, expandedOriginalScale, expandAnimationDuration,
				Ease.BackIn, Ease.BackIn));

			if (expandAtCenter)
			{
				Vector3 targetPosition = Vector3.zero;
				targetPosition.z = expandedMovable.transform.position.z;
                targetPosition.x += expandAtCenterOffset.x;
                targetPosition.y += expandAtCenterOffset.y;

				StartCoroutine(AnimationUtils.Move(
					expandedMovable.transform, expandedMovable.transform.position, targetPosition, expandAnimationDuration,
					Ease.QuadOut, Ease.QuadOut));
			}

			yield return new WaitForSeconds(0.1f);

			if (expandAnimationIcon)
			{
				openGO.gameObject.SetActive(false);
				closeGO.gameObject.SetActive(false);
				// The particle object is turned off here, which is why the instant SetOpen turns
				// it back on.
				openParticles.gameObject.SetActive(false);
				expandedIcon.gameObject.SetActive(true);
			}
			else
			{
				expandedIcon.gameObject.SetActive(false);
			}

			// With the default duration of 0.5 s, this wait is 0.3 s, so snapping starts 0.4 s
			// after the panel appears, 0.1 s before the scale and move end.
			yield return new WaitForSeconds(expandAnimationDuration - 0.2f);

			if (autoSpanItemOnExpansion)
			{
				SnapCollectionItems();
			}

			// Ends the per-frame scale correction for a sticker added by the hover timer.
			expandOnOverElement = null;
			expandingOnOver = false;

			expanding = false;
		}
		private IEnumerator CollapseAnimation()
		{
			collapsing = true;

			expandedMovable.gameObject.SetActive(true);
			if (expandAtCenter)
			{
				// The panel's local position eases back to local zero and keeps its z, while its
				// scale shrinks from its current value to 0.2.
				Vector3 targetPosition = Vector3.zero;
				targetPosition.z = expandedMovable.transform.localPosition.z;
				StartCoroutine(AnimationUtils.Move(
					expandedMovable.transform, expandedMovable.transform.localPosition, targetPosition, expandAnimationDuration,
					Ease.BackIn, Ease.BackIn, false));
			}
			StartCoroutine(AnimationUtils.Scale(
				expandedMovable.transform, expandedMovable.transform.localScale.x, 0.2f, expandAnimationDuration,
				Ease.BackOut, Ease.BackOut));

			yield return new WaitForSeconds(expandAnimationDuration * 0.5f);

			// At half the duration, the closed collection's open art appears under the shrinking
			// panel.
			SetOpen(true, false);

			yield return new WaitForSeconds(expandAnimationDuration * 0.2f);

			// At 70% of the duration, the panel hides and its scale is restored, ready for the
			// next expansion.
			expandedMovable.gameObject.SetActive(false);
			expandedMovable.transform.localScale = new Vector3(expandedOriginalScale, expandedOriginalScale, expandedOriginalScale);

			yield return new WaitForSeconds(0.3f);

			if (expandAnimationIcon)
			{
				expandedIcon.gameObject.SetActive(true);
			}
			else
			{
				expandedIcon.gameObject.SetActive(false);
			}

			// This call animates, so its StopAllCoroutines also stops this coroutine and any move
			// or scale still running. Because of that, collapsing is reset to false by SetOpen on
			// this path.
			SetOpen(false);

			collapsing = false;
		}
		/// <summary>
		/// Callers must run this as a coroutine. If the panel is closed, it first expands and waits
		/// until the expansion clears expanding.
		/// </summary>
		public IEnumerator RainbowAnimation(float animItemDuration = 0.8f, float animItemDelay = 0.04f, float bigScaleDuration = 0f)
		{
			if (!expanded)
			{
				SetExpanded(true);
				yield return new WaitWhile(() => expanding);
			}

			yield return new WaitForSeconds(0.5f);

			Coroutine last = null;

			foreach (Element element in Container.Elements)
			{
				Transform transform = element.transform;
				float defaultScale = element.transform.localScale.x;
				// Each sticker grows to 1.5 times its current x scale over the first three
				// quarters of animItemDuration. With 0.8 s, that is 0.6 s up.
				float bigScale = defaultScale * 1.5f;
				element.transform.SetAsLastSibling();

				StartCoroutine(AnimationUtils.Scale(transform, defaultScale, bigScale, animItemDuration * 0.75f, Ease.BounceOut, Ease.BounceOut));
				// The second scale gets bigScaleDuration plus the grow time as its first argument
				// and shrinks the sticker back over the last quarter, 0.2 s with the defaults. The
				// stickers start animItemDelay apart.
				last =
				StartCoroutine(AnimationUtils.Scale(bigScaleDuration + (animItemDuration * 0.75f), transform, bigScale, defaultScale, animItemDuration * 0.25f, Ease.BounceOut, Ease.BounceOut));

				if (animItemDelay > 0)
				{
					yield return new WaitForSeconds(animItemDelay);
				}
			}
			// Waits for the last sticker's shrink. With an empty container, last is null and this
			// only waits one frame.
			yield return last;
		}

		public void Explosion()
		{
			explosionParticles.Play();
		}
		#endregion
		#region Helpers
		public Item GetCollectionItem(string name)
		{
			// Stickers are matched by GameObject name. This returns the first matching entry, or
			// null when none matches.
			return
			collectionItems.Find(item => item.sticker == name);
		}
		public bool IsCollectionItem(string name)
		{
			return collectionItems.Find(r => r.sticker == name) != null;
		}
		public bool IsCollectionComplete()
		{
			// In snapping mode, every item needs a same-named element within 0.01 on both local x
			// and y. For example, a target of (1, 0) and an element at (1.005, 0.02) fail, because
			// y differs by 0.02. An empty list counts as complete.
			if (autoSpanItemDistance > 0)
			{
				foreach (Item item in collectionItems)
				{
					Element element = container.Elements.Where(e => e.name == item.sticker).FirstOrDefault();
					if (!element)
					{
						return false;
					}
					Vector3 e_lp = element.transform.localPosition;
					if (Mathf.Abs(item.position.x - e_lp.x) >= 0.01f || Mathf.Abs(item.position.y - e_lp.y) >= 0.01f)
					{
						return false;
					}
				}
			}
			else
			{
				// Without snapping, the collection only needs one element of each listed name to
				// be present in the container.
				foreach (Item item in collectionItems)
				{
					Element element = container.Elements.Where(e => e.name == item.sticker).FirstOrDefault();
					if (!element)
					{
						return false;
					}
				}
			}
			return true;
		}
		#endregion
		#region Snap
		public void SnapCollectionItems()
		{
			// Coroutines cannot start on an inactive object, and snapping only applies while the
			// panel is shown.
			if (gameObject.activeInHierarchy)
			{
				if (expanded)
				{
					IEnumerable<Element> elements = container.Elements;
					foreach (Element element in elements)
					{
						// Every element is passed in. Stickers that are not listed are only
						// unflipped, because they have no item.
						SnapCollectionItem(element.GetComponent<StickerView>());
					}
				}
			}
		}
		public void SnapCollectionItem(StickerView itemView)
		{
			StartCoroutine(SnapCollectionItemAnimation(itemView));
		}
		private IEnumerator SnapCollectionItemAnimation(StickerView itemView)
		{
			Item item = GetCollectionItem(itemView.name);
			Transform transform = itemView.transform;
			// The sticker is unflipped even when it has no target, or is already on it.
			itemView.SetHorizontalFlip(false);
			if (item)
			{
				// The comparison is exact, so a sticker already on its target skips both snap
				// events.
				if (transform.localPosition.x != item.position.x || transform.localPosition.y != item.position.y)
				{
					onCollectionItemSnapBegin?.Invoke(this, itemView);
					// Yielding the enumerator directly runs the move inside this coroutine.
					// StopAllCoroutines stops both, and the end event then never fires.
					yield return
					AnimationUtils.Move(transform, transform.localPosition, new Vector3(item.position.x, item.position.y, itemView.transform.localPosition.z), 0.5f, Ease.ElasticOut, Ease.ElasticOut, false);
					onCollectionItemSnapEnd?.Invoke(this, itemView);

					if (autoSpanItemDistance > 0)
					{
						// In snapping mode, completion is checked after each finished snap,
						// because placement, not presence, decides it.
						if (IsCollectionComplete() && onCollectionComplete != null)
						{
							onCollectionComplete(this);
						}
					}
				}
			}
		}
		#endregion
		#endregion
	}
}
