/*
 * Shows or hides a child sprite on each touch, flipping its active state; the sprite is looked up
 * once in Start.
 */
using UnityEngine;

namespace TalreLin.School.Activities.MultBox_Sandbox
{
    public class MultBoxButtonCache : Touchable
    {
        private SpriteRenderer m_Sprite;

        private void Start()
        {
            m_Sprite = gameObject.GetComponentRecu<SpriteRenderer>();
        }

        public override void OnTouchDown()
        {
            base.OnTouchDown();

            m_Sprite.gameObject.SetActive(!m_Sprite.gameObject.activeInHierarchy);
        }
    }
}
