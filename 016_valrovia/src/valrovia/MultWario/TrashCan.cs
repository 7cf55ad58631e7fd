/*
 * Removes Trashable objects in two ways. A Trashable resting in this trigger while not being
 * dragged is trashed on contact. Holding the pointer on the can for hoverDuration shrinks it to
 * zero, then trashes every active Trashable in the scene and spawns a particle effect. Releasing
 * the pointer or completing the wipe calls Reset, which tweens the can back to its original size.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace VALROVIA.MultWario
{
    [RequireComponent(typeof(Collider2D))]
    public class TrashCan : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private bool isHovering;

        [SerializeField] private float hoverDuration;
        private float hoverTimer;
        [SerializeField] private ParticleSystem trashFx;

        public UnityEvent onDestroyObject;
        public UnityEvent onDestroyAll;

        private RectTransform rectTransform;

        private Vector2 originSize;

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            originSize = rectTransform.sizeDelta;
        }

        private void Update()
        {
            if (!isHovering)
            {
                return;
            }

            // On completion Reset clears isHovering first, so the wipe runs once per press.
            if (hoverTimer >= hoverDuration)
            {
                Reset();
                DestroyAll();

                onDestroyAll.Invoke();
            }
            else
            {
                hoverTimer += Time.deltaTime;
                // Shrinks linearly with elapsed time: with hoverDuration 2 and hoverTimer 0.5, the
                // size is 75% of the original.
                rectTransform.sizeDelta = originSize - originSize * (hoverTimer / hoverDuration);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            isHovering = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            Reset();
        }

        private void OnTriggerStay2D(Collider2D collision)
        {
            Trashable trashableObj = collision.gameObject.GetComponent<Trashable>();
            if (trashableObj == null)
            {
                return;
            }

            // Objects still held by the user are left alone until released inside the trigger.
            if (trashableObj.IsDragging)
            {
                return;
            }

            trashableObj.Trash();
            onDestroyObject.Invoke();
        }

        private void Reset()
        {
            isHovering = false;
            hoverTimer = 0;

            // Kills any running size tween before starting the elastic return, so repeated
            // releases don't stack tweens.
            DOTween.Kill(rectTransform);
            rectTransform.DOSizeDelta(originSize, 0.3f).SetEase(Ease.OutElastic);
        }

        private void DestroyAll()
        {
            var trashables = FindObjectsOfType<Trashable>();

            foreach (var obj in trashables)
            {
                obj.Trash();
            }

            PlayFx();
        }

        private void PlayFx()
        {
            ParticleSystem fx = Instantiate(trashFx);
            fx.transform.position = transform.position;
            // The spawned copy removes itself after 2 seconds.
            Destroy(fx.gameObject, 2f);
        }
    }
}
