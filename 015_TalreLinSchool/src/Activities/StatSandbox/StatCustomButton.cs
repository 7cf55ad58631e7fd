/*
 * A button that fires onClick on pointer down rather than on release and swaps to the hover sprite
 * while held. When held longer than hoverWaitTime, it repeats onHover about every
 * hoverExecuteDelay. When interactable is false, both pointer handlers return early and nothing
 * changes.
 */
namespace TalreLin.School.Activities.StatSandbox
{
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	[RequireComponent(typeof(Image))]
	public class StatCustomButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public UnityEvent onClick = new UnityEvent ();
		public UnityEvent onHover = new UnityEvent();

		public float hoverWaitTime = 1.0f;
		public float hoverExecuteDelay = 0.1f;

		public bool interactable = true;

		private bool isHovering = false;
		private float hoverTimer = 0f;
		private float hoverExecuteTimer = 0f;

		private Image image;

		public Sprite hoverSpirte;
		public Sprite defaultSprite;

		void Awake()
		{
			image = GetComponent<Image> ();
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (!interactable)
			{
				return;
			}
			
			if (onClick != null)
			{
				onClick.Invoke ();
			}
			image.sprite = hoverSpirte;
			isHovering = true;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (!interactable)
			{
				return;
			}

			image.sprite = defaultSprite;
			// Resetting hoverTimer makes the next press wait the full hoverWaitTime again before
			// repeating.
			hoverTimer = 0f;
			isHovering = false;
		}

		void Update()
		{
			if (isHovering && onHover != null)
			{
				// With the defaults, the repeat starts after about one second of holding and then
				// fires about every 0.1 s, limited by the frame length.
				if (hoverTimer > hoverWaitTime)
				{
					hoverExecuteTimer += Time.deltaTime;
					if (hoverExecuteTimer > hoverExecuteDelay)
					{
						hoverExecuteTimer = 0f;
						onHover.Invoke ();
					}
				}
				else
				{
					hoverTimer += Time.deltaTime;
				}
			}
			else
			{
				// When not held, an empty sprite is filled with defaultSprite if one is set.
				if (image.sprite == null && defaultSprite != null)
				{
					image.sprite = defaultSprite;
				}
			}
		}
	}
}
