/*
 * Card<T> reads its tags from one typed component, m_CurrentCpt, and CardBase matches two cards
 * when their tag lists share at least one entry; with no component set, a card has no tags and
 * matches nothing.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Tools.Nums.Scripts;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Card.Scripts
{
    public class Card<T> : CardBase where T : Component,ITaggeable
    {
        protected T m_CurrentCpt;

        /// <summary>
        /// Builds a fresh list each call, so callers can change the result without touching the
        /// component's own tags.
        /// </summary>
        public override List<string> GetLTags()
        {
            List<string> finT = new List<string>();
            if(m_CurrentCpt != null){
                finT.AddRange(m_CurrentCpt.GetLTags());
            }
            return finT;
        }

        /// <summary>
        /// Empty here, so m_CurrentCpt stays as it is unless a subclass sets it.
        /// </summary>
        public virtual void SetObj(T _obj){
            
        }
    }

    public class CardBase : MonoBehaviour, ITaggeable
    {
        [SerializeField] protected Renderer m_RndRecto;
        [SerializeField] protected Renderer m_RndVerso;
        public GameObject m_ObjToCreate;
        public Touchable m_Tch;
        public BoxCollider m_BxCol;
        public GameObject m_Root;
        [SerializeField] private GoAvoidance m_GoAvoid;
        
        public GoAvoidance GOAvoid { get { return m_GoAvoid; } }
        public void ShowCard(bool _value)
        {
            m_RndRecto.enabled = _value;
            m_RndVerso.enabled = _value;
        }

        /// <summary>
        /// Example: tags ["a","b"] and ["b","c"] share "b" and give true; an empty list on either
        /// side gives false.
        /// </summary>
        public virtual bool Compare(CardBase _other)
        {
            List<string> current = this.GetLTags();
            List<string> other = _other.GetLTags();
            return current.Intersect(other).Count() > 0;
        }

        /// <summary>
        /// The base card has no tags, so Compare on two plain CardBase objects is always false.
        /// </summary>
        public virtual List<string> GetLTags()
        {
            return new List<string>();
        }
    }
}
