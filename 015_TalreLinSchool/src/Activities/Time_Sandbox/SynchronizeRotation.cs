/*
 * Copies another RectTransform's local rotation onto this one when enabled and then every frame,
 * so it shows the same angle from the first frame on.
 */
using UnityEngine;

namespace TalreLin.School.Activities.Time_Sandbox {
public class SynchronizeRotation : MonoBehaviour {

    [SerializeField]
    RectTransform m_synchronizeTo;

	// Update is called once per frame
	void Update () {
        (transform as RectTransform).localRotation = m_synchronizeTo.localRotation;
    }

    private void OnEnable() {
        (transform as RectTransform).localRotation = m_synchronizeTo.localRotation;
    }
}
}
