/*
 * Keeps an object's scale proportional to the main camera's orthographic size, relative to the
 * size and scale recorded in Start. It can also grow that reference scale when the object's
 * collider or renderer bounds do not fit the camera's orthographic bounds. Start must run before
 * Update, since UpdateScale divides by the stored size.
 */
using UnityEngine;

public class BkCamOrthoSync : MonoBehaviour {
    //Orthographic Dependances
    //From current orthosize
    public float m_ForcedOri;
    private float m_OrthoSizeOri;

    public Vector3 m_ScaleOri = Vector3.zero;
    public Vector3 m_ForceScaleOri = Vector3.zero;
    public bool m_Scale = true;
    public bool m_X = true;
    public bool m_Y = true;
    public bool m_Z = false;

    //From screen size
    public bool m_AdapToScreen;
    public bool m_RecursBounds = true;
    public bool m_Colliderbounds = true;
    public GameObject m_GOTOBounds;

    // Use this for initialization
    void Start() {
        if(m_GOTOBounds == null) {
            m_GOTOBounds = this.gameObject;
        }

        // A zero forced scale means none was set, so the current local scale becomes the
        // reference.
        if(m_ForceScaleOri == Vector3.zero) {
            m_ScaleOri = transform.localScale;
        } else {
            m_ScaleOri = m_ForceScaleOri;
        }

        m_OrthoSizeOri = Camera.main.orthographicSize;
        // Zero means no forced size; any other value replaces the size read from the camera.
        if(m_ForcedOri!=0.0f) {
            m_OrthoSizeOri = m_ForcedOri;
        }
    }

    // Update is called once per frame
    void Update () {

        if(m_Scale) {
            UpdateScale();
        }

        if(m_AdapToScreen) {
            AdaptToScreen();
        }

	}

    private void UpdateScale() {
        // Example: a stored size of 5 and a current size of 10 give rmult 2, so enabled axes
        // double while disabled axes keep the reference value.
        float rmult = Camera.main.orthographicSize / m_OrthoSizeOri;
        Vector3 newScale = rmult * m_ScaleOri;
        newScale.x = m_X ? rmult * m_ScaleOri.x : m_ScaleOri.x;
        newScale.y = m_Y ? rmult * m_ScaleOri.y : m_ScaleOri.y;
        newScale.z = m_Z ? rmult * m_ScaleOri.z : m_ScaleOri.z;

        if(newScale != transform.localScale) {
            transform.localScale = newScale;
        }
    }

    private void AdaptToScreen() {
        float rmult = 1.0f;
        Bounds boundsgo;
        if(m_Colliderbounds) {
            boundsgo = m_GOTOBounds.BoundsCollider(m_RecursBounds);
        } else {
            boundsgo = m_GOTOBounds.BoundsRender(m_RecursBounds);
        }

        // rmult starts at 1 and is passed by ref; when the containment test fails, the reference
        // scale is multiplied by whatever rmult holds afterwards. Because Update runs UpdateScale
        // first, the change shows on the next frame.
        if(!Camera.main.OrthographicBounds().BoundsContainsBounds(boundsgo, ref rmult, m_X, m_Y, m_Z)) {
            m_ScaleOri *= rmult;
        }
    }

}
