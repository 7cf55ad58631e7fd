/*
 * Gem visual that, on Awake, sets its renderer's sprite to one chosen from the serialized list by
 * AppUtils.GetElt.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities._Quarantine.MinerGame
{
    public class Gems : MonoBehaviour
    {
        [SerializeField] private List<Sprite> m_LSprite = new List<Sprite>();
        [SerializeField] private SpriteRenderer m_SptRnd;

        private void Awake()
        {
            m_SptRnd.sprite = AppUtils.GetElt(m_LSprite);
        }
    }
}
