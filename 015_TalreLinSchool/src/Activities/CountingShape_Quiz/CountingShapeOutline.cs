/*
 * Gives a touchable sprite a white outline that toggles on touch. Start clones this object as a
 * hidden child, 1.35 times larger, 0.1 behind, with m_WhiteMaterial carrying the same texture.
 * Each touch-up toggles that child and, when a CountingShape2Game is set, reports the new selected
 * state. IsActiv tells whether the outline shows.
 */
using UnityEngine;

namespace TalreLin.School.Activities.CountingShape_Quiz
{
    public class CountingShapeOutline : MonoBehaviour
    {
        public Material m_WhiteMaterial;

        private Touchable m_Touchable;
        private GameObject m_ChildWhite;

        [SerializeField]
        private CountingShape2_Quiz.CountingShape2Game m_CountingShape2Game;

        #region Mono Behaviour
        void Start()
        {
            // The clone carries every component of this object, so its Touchable is disabled below
            // to leave touches to the original.
            GameObject go = Instantiate(gameObject);
            go.transform.parent = transform;
            go.transform.localPosition = new Vector3(0, 0, 0.1F);
            go.transform.localScale = new Vector3(1.35F, 1.35F, 1);
            go.GetComponent<SpriteRenderer>().material = m_WhiteMaterial;
            go.GetComponent<SpriteRenderer>().material.mainTexture = GetComponent<SpriteRenderer>().material.mainTexture;
            go.GetComponent<Touchable>().enabled = false;
            go.SetActive(false);
            m_ChildWhite = go;

            m_Touchable = gameObject.GetComponent<Touchable>();
            m_Touchable.m_TouchUpTch += TouchObject;
        }

        #endregion

        private void TouchObject(Touchable touch)
        {
            if (m_CountingShape2Game)
            {
                // Passes the state the outline is about to take, because the toggle happens on the
                // next line.
                m_CountingShape2Game.SelectGameObject(gameObject, !m_ChildWhite.activeInHierarchy);
            }

            m_ChildWhite.SetActive(!m_ChildWhite.activeInHierarchy);
        }

        public bool IsActiv()
        {
            return m_ChildWhite.activeInHierarchy;
        }
    }
}
