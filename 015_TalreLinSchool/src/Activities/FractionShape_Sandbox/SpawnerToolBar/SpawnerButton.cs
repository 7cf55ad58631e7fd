/*
 * Toolbar button that spawns a prefab when the user drags out of it. Pointer down arms a drag and
 * hides the preview image. Leaving the button while armed shows the preview and enables spawning,
 * and re-entering disables it, so releasing over the button spawns nothing. On end drag the prefab
 * is instantiated through the DI container under rootSpawn at the pointer, onSpawnGameObject is
 * raised, and the preview is hidden and recentred.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Activities.FractionShape_Sandbox.SpawnerToolBar
{
    public class SpawnerButton : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerExitHandler, IPointerEnterHandler, IPointerDownHandler, IPointerUpHandler
    {

        [Inject] private DiContainer factoryGameObject;
        [SerializeField] GameObject prefabToSpawn;
        [SerializeField] Transform rootSpawn;

        // Preview
        [SerializeField] Image spawnImg;

        [SerializeField] Color dragColor = Color.white;
        [SerializeField] Image background;

        /// <summary>
        /// startDrag is true from pointer down until end drag. spawnEnbaled is true only while the
        /// pointer is outside the button during such a drag.
        /// </summary>
        bool startDrag;
        bool spawnEnbaled;

        /// <summary>
        /// Starts with an empty delegate, so Invoke needs no null check.
        /// </summary>
        public event Action<GameObject> onSpawnGameObject = delegate { };

        public void OnBeginDrag(PointerEventData eventData)
        {
            background.color = dragColor;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if(spawnEnbaled)
            {
                // The preview takes the pointer's screen position directly.
                spawnImg.transform.position = eventData.position;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            startDrag = false;
            if(spawnEnbaled)
            {
                Spawn(eventData);
            }
            spawnEnbaled = false;
            spawnImg.transform.localPosition = Vector3.zero;
            spawnImg.gameObject.SetActive(false);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            startDrag = true;
            spawnEnbaled = false;
            spawnImg.transform.localPosition = Vector3.zero;
            spawnImg.gameObject.SetActive(false);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if(startDrag)
            {
                spawnEnbaled = false;
                spawnImg.gameObject.SetActive(false);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if(startDrag)
            {
                spawnEnbaled = true;
                spawnImg.gameObject.SetActive(true);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Restores the background that OnBeginDrag tinted with dragColor.
            background.color = Color.white;
        }

        /// <summary>
        /// Virtual so subclasses can call it and then configure the returned object.
        /// </summary>
        protected virtual GameObject Spawn(PointerEventData eventData)
        {
            GameObject go = factoryGameObject.InstantiatePrefab(prefabToSpawn);
            go.transform.SetParent(rootSpawn);
            go.transform.localScale = Vector3.one;

            Transform t = go.transform;
            Vector3 pos = Vector3.zero;
            // UI objects take the screen position directly; other objects are converted through
            // the main camera. Both then zero their local z so the object lies in its parent's
            // plane.
            if(t is RectTransform)
            {
                (t as RectTransform).position = eventData.position;
                pos = (t as RectTransform).localPosition;
                pos.z = 0;
                (t as RectTransform).localPosition = pos;
            } else
            {
                t.transform.position = Camera.main.ScreenToWorldPoint(eventData.position);
                pos = t.localPosition;
                pos.z = 0;
                t.localPosition = pos;
            }

            // Raised only after the object is parented and positioned.
            onSpawnGameObject.Invoke(go);
            return go;
        }

    }
}
