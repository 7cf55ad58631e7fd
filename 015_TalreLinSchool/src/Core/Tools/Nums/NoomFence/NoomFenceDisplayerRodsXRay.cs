/*
 * Mirrors a horizontal rod display with one sprite per unit on the XRay layer, rebuilding them
 * each time the rods are refreshed and removing them when the rods are cleared.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TalreLin.School.Core.Tools.Nums.NoomFence
{
    public class NoomFenceDisplayerRodsXRay : MonoBehaviour
    {
        [SerializeField] private NoomFenceDisplayerRods rod;
        [SerializeField] private Sprite xRayNoom;
        [SerializeField] private GameObject rootXrays;

        private int xRayLayerMask;

        private void Awake()
        {
            rod.Refreshed.AddListener(HandleViewRefreshed);
            rod.Cleared.AddListener(HandleCleared);

            // NameToLayer returns a layer index, which is assigned directly to each sprite's
            // GameObject layer.
            xRayLayerMask = LayerMask.NameToLayer("XRay");
        }

        private void HandleViewRefreshed(int value, int numberBase)
        {
            ClearXrayRepresentations();

            for (int i = 0; i < value; i++)
            {
                CreateSpriteRenderer(i, rootXrays.transform, numberBase, 1f, 0);
            }
        }

        private void CreateSpriteRenderer(int index, Transform root, int numberBase, float scale, int orderInLayer)
        {
            GameObject go = new GameObject("xray" + index);
            go.transform.SetParent(root);
            go.transform.localScale = Vector3.one * scale;
            // X works out to index / numberBase floored, and y is the remainder plus half a unit:
            // with base 10, index 13 gives 1.3 - 1 = 0.3, floored to 0, plus 1 is column 1, at y
            // 3.5.
            go.transform.localPosition = new Vector3(Mathf.FloorToInt((float)index / numberBase - 1f) + 1f, index % numberBase + 0.5f, 0f);

            go.gameObject.layer = xRayLayerMask;
            
            SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
            spriteRenderer.sortingOrder = orderInLayer;
            spriteRenderer.sprite = xRayNoom;
        }

        private void HandleCleared()
        {
            ClearXrayRepresentations();
        }

        private void ClearXrayRepresentations()
        {
            rootXrays.ClearAllChild();
        }

        private void OnDestroy()
        {
            // Calls this class's parameterless Destroy, not Object.Destroy, to remove the sprites
            // and detach from the rod's events.
            Destroy();
        }

        void Destroy()
        {
            ClearXrayRepresentations();

            if (rod != null)
            {
                rod.Refreshed.RemoveListener(HandleViewRefreshed);
                rod.Cleared.RemoveListener(HandleCleared);
            }
        }
    }
}
