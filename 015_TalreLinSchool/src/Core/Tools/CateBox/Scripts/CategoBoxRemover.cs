/*
 * CategoBoxRemover is attached by CateBox to each stored object: Init parents it to that object
 * and fits a collider around it, and Remove hands the object back to its box and then destroys the
 * remover.
 */
using TalreLin.School.Core.Tools.Card.Scripts;
using UnityEngine;

namespace TalreLin.School.Core.Tools.CateBox.Scripts
{
    public class CategoBoxRemover : MonoBehaviour
    {
        [SerializeField] private GameObject m_Source;
        [SerializeField] private CateBox m_Box;
        [SerializeField] private BoxCollider m_Col ;
        
        public void Init(GameObject _source, CateBox _box)
        {
            m_Source = _source;
            m_Box = _box;
            // As a child of the source it follows the object into and out of the box and the
            // displayer.
            transform.SetParent(_source.transform);
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;
            ComputeCollider();
        }

        public void Remove()
        {
            m_Box.Remove(m_Source);
            // Runs after m_Box.Remove has detached the source, so the remover does not stay behind
            // on the released object.
            Destroy(gameObject);
        }

        public void ComputeCollider()
        {
            // Fits the collider to the source's renderers, with 3f passed to FitWithRenderer.
            m_Col.FitWithRenderer(m_Source, 3f);
        }
    }
}
