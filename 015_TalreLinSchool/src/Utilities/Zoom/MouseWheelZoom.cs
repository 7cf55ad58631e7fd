/*
 * Applies one fixed m_Step zoom per frame in which the scroll axis is nonzero, inward for positive
 * scroll, whatever the scroll magnitude.
 */
using UnityEngine;

namespace TalreLin.School.Utilities.Zoom
{
    public class MouseWheelZoom : ZoomCamBase
    {
        private void Update()
        {
            if (Input.GetAxis("Mouse ScrollWheel") > 0f)
                Zoom(m_Step);
            else if (Input.GetAxis("Mouse ScrollWheel") < 0f)
                Zoom(-m_Step);
        }
    }
}
