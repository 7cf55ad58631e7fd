/*
 * Full-screen stage for opening sticker packs: a background with a CanvasGroup, background
 * particles, a slice trail, a container where packs spawn and a container for exploded stickers.
 * SetVisible opens it at once, or closes it either at once or with a fade coroutine; Open cancels
 * a running fade. The serialized visible flag is compared with its previous value every frame, so
 * changing it in the inspector also toggles the viewer. Launch places a pack view at the spawn
 * anchor and waits for its arrival animation.
 */
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using UnityEngine;
using TalreLin.School.Utilities;
namespace TalreLin.School.Stickers.Views.StickerPack
{
	public class StickerPackViewer : MonoBehaviour
	{
		[Header("Dependencies")]
		
		[SerializeField]
		private Image background;
		
		[SerializeField]
		private Transform backgroundParticles;

		[SerializeField]
		private Transform stickerPackContainer;

		[SerializeField]
		private Transform stickerContainer;

		[SerializeField]
		private TrailRenderer sliceTrail;

		public Transform StickerContainer => stickerContainer;

		[Header("Parameters")]
		
		[SerializeField]
		private float closeAnimationDuration;

		[SerializeField]
		private bool visible;

		private Coroutine closeAnimation;

		private bool visibleOld;


		public void Start()
		{
			SetVisible(visible, false);
		}


		public void Update()
		{
			UpdateVisible(animate: true);
		}


		/// <summary>
		/// visibleOld changes only in SetVisible, so each change of visible triggers exactly one
		/// call.
		/// </summary>
		private void UpdateVisible(bool animate)
		{
			if (visible != visibleOld)
			{
				SetVisible(visible, animate);
			}
		}


		public void SetVisible(bool visible, bool animate)
		{
			this.visible = visible;

			if (visible)
			{
				gameObject.SetActive(true);
				Open();
			}
			else
			{
				Close(animate);
			}

			visibleOld = visible;
		}


		private void Open()
		{
			if (closeAnimation != null)
			{
				StopCoroutine(closeAnimation);
			}

			// Enable stickerPackViewer sub-GameObjects
			background.gameObject.SetActive(true);
			// Alpha is reset to 1 because an interrupted fade may have left the background partly
			// transparent.
			background.GetComponent<CanvasGroup>().alpha = 1.0f;

			backgroundParticles.gameObject.SetActive(true);
			sliceTrail.gameObject.SetActive(true);

			backgroundParticles.GetComponentsInChildren<ParticleSystem>().ToList().ForEach(p => p.Play());
		}


		/// <summary>
		/// Only the child objects are hidden; the viewer's own GameObject stays active.
		/// </summary>
		private void Close(bool animate)
		{
			if (!animate)
			{
				background.gameObject.SetActive(false);
				backgroundParticles.gameObject.SetActive(false);
				sliceTrail.gameObject.SetActive(false);

				return;
			}

			if (closeAnimation != null)
			{
				StopCoroutine(closeAnimation);
			}

			closeAnimation = StartCoroutine(CloseAnimation(closeAnimationDuration));
		}


		private IEnumerator CloseAnimation(float duration)
		{
			var canvasGroup = background.GetComponent<CanvasGroup>();

			backgroundParticles.GetComponentsInChildren<ParticleSystem>().ToList().ForEach(p => p.Stop());

			// Fades from the current alpha, so a close that follows an interrupted fade starts
			// from the alpha that fade left. backgroundParticles stays active with its systems
			// stopped.
			yield return StartCoroutine(AnimationUtils.Fade(canvasGroup, canvasGroup.alpha, 0.0f, duration));

			background.gameObject.SetActive(false);
			sliceTrail.gameObject.SetActive(false);

			closeAnimation = null;
		}


		public IEnumerator Launch(StickerPackView stickerPackView)
		{
			// Move sticker pack
			stickerPackView.transform.SetParent(stickerPackContainer);

			// SetParent appends the pack as the last child, so index 0 is the container's existing
			// first child, which serves as the spawn anchor.
			Vector3 position = stickerPackContainer.GetChild(0).position;

			stickerPackView.transform.localScale = Vector3.one;

			stickerPackView.transform.position = position;

			// Start arrival animation
			yield return StartCoroutine(stickerPackView.ArrivalAnimation());
		}


		public IEnumerator Glimpse(StickerPackView stickerPackView)
		{
			yield return null;
		}
	}
}
