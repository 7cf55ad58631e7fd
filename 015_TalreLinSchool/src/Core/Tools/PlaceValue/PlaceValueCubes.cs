/*
 * Controls one physics cube: it gets its own material copy for colour and texture changes,
 * switches between static and falling modes, shows one of several child representations, and while
 * dynamic is put back near anchorPoint whenever it leaves boxZone.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.PlaceValue
{
    public class PlaceValueCubes : MonoBehaviour
    {
        [SerializeField] private Rigidbody cubeRigiBody;
        [SerializeField] private Collider cubeCollider;

        [SerializeField] private Material startMat;
        private Material currentMaterial;

        [SerializeField] private int currentRepIdx;
        [SerializeField] private List<GameObject> representations = new List<GameObject>();

        public Rigidbody CubeRigiBody { get => cubeRigiBody; }
        public BoxCollider boxZone;

        private bool isStatic;

        public Vector3 anchorPoint;

        private void Awake()
        {
            SetMaterial(startMat);
        }
        public void SetStaticMode(bool _static)
        {
            isStatic = _static;
            cubeRigiBody.useGravity = !isStatic;
            cubeRigiBody.isKinematic = isStatic;
        }

        private void Update()
        {
            
            if (!cubeRigiBody.isKinematic && boxZone != null)
            {
                if (!PointInOABB(transform.position, boxZone))
                {
                    // anchorPoint is in local space and the offset is up to 2 units either way on
                    // each axis; the next frame checks the new spot again.
                    transform.localPosition = anchorPoint + new Vector3(Random.Range(-2f, 2f), Random.Range(-2f, 2f), Random.Range(-2f, 2f));
                }
            }
        }
        private bool PointInOABB(Vector3 point, BoxCollider box)
        {
            // In the box's local space the collider's center and size compare directly, e.g.
            // size.x 4 with local x 2.5 gives |2.5| > 2, so the point is outside.
            point = box.transform.InverseTransformPoint(point);

            Vector3 center = box.center;
            Vector3 size = box.size;

            float dx = point.x - center.x;
            if (Mathf.Abs(dx) > size.x * 0.5f) return false;
            float dy = point.y - center.y;
            if (Mathf.Abs(dy) > size.y * 0.5f) return false;
            float dz = point.z - center.z;
            if (Mathf.Abs(dz) > size.z * 0.5f) return false;

            return true;
        }

        public void SetColor(Color _col)
        {
            currentMaterial.SetColor("_BaseColor", _col);
        }
        public void SetTexture(Texture2D _tex)
        {
            currentMaterial.SetTexture("_MainTex", _tex);
        }
        public void SetMaterial(Material _mat)
        {
            // Cloning keeps SetColor and SetTexture on this cube only, leaving other users of the
            // material asset untouched.
            currentMaterial = Instantiate(_mat);
            gameObject.GetComponentsRecu<Renderer>().ForEach(x => x.material = currentMaterial);
        }

        public void SwitchRepresentation (int _idx)
        {

            if (representations.Count > 0)
            {
                // Indices wrap, so with 3 representations index 4 shows representation 1; an empty
                // list leaves everything as is.
                currentRepIdx = _idx % representations.Count;
                representations.ForEach(x => x.SetActive(false));
                representations[currentRepIdx].SetActive(true);
            }
        }
    }
}
