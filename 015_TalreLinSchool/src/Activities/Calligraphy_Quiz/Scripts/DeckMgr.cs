/*
 * Holds the cards of the current level and counts how many have ended, whether drawn or failed.
 * When the count reaches the deck size, it raises EndDrawDeckEvent with whether no card failed.
 * Cards come from CardMgr at LayoutMgr placements. Each successful card also updates its
 * decoration and plays the target number's sound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.Calligraphy_Quiz.Scripts
{
    public class DeckMgr
    {

        #region EVENT
        public delegate void EndDrawDeckEventType(bool _IsSuccess);
        public event EndDrawDeckEventType EndDrawDeckEvent;
        #endregion

        #region ATTRIBUTES

        int m_NumberFinished;

        readonly CardMgr m_CardMgr;
        readonly LayoutMgr m_LayoutMgr;
        readonly DecorumManager mDecorumManager;

        readonly List<ScCardBase> m_Deck = new List<ScCardBase>();

        bool m_AtLeastOneFailed = false;

        #endregion

        public DeckMgr(CardMgr _CardMgr, LayoutMgr _LayoutMgr, DecorumManager decorumManager)
        {
            m_CardMgr = _CardMgr;
            m_LayoutMgr = _LayoutMgr;
            mDecorumManager = decorumManager;
        }

        public void ProvideNewDeck(InfoLevel _il, RectTransform _parent)
        {
            // Card i uses placement i, line type i and size i, so those lists need at least
            // m_CellNumber entries. Cards are appended, so Clear must come first.
            for (int i = 0; i < _il.m_CellNumber; ++i)
            {
                ScCardBase card = m_CardMgr.Create(m_LayoutMgr.GetPlacement()[i], _il.m_NumberTarget, _il.m_LCardLine[i], _parent, _il.m_LCardSize[i]);
                m_Deck.Add(card);
                card.EndDrawCardEvent += mDecorumManager.SetBGCardWithNumber;
                card.EndDrawCardEvent += OneSuccess;
                card.EndDrawCardEvent += (Image Img) =>
                {
                    NbrSoundMgr.PlayNumber(_il.m_NumberTarget, NbrSoundMgr.Option.BASE);
                };

                card.EndFailCardEvent += OneFail;
            }

            // A new deck starts with no failures; Reset leaves this flag alone.
            m_AtLeastOneFailed = false;
        }

        public void Clear()
        {
            foreach (ScCardBase card in m_Deck)
            {
                GameObject.Destroy(card.gameObject);
            }
            m_Deck.Clear();
        }

        public void Reset()
        {
            foreach (ScCardBase card in m_Deck)
            {
                card.Reset();
            }
            m_NumberFinished = 0;// for deck
        }

        public void OneSuccess(Image _unused)
        {
            // The event fires when the count equals the deck size, so an empty deck never raises
            // it.
            if (++m_NumberFinished == m_Deck.Count)
            {
                if (EndDrawDeckEvent != null)
                    EndDrawDeckEvent(!m_AtLeastOneFailed);
                else
                    Debug.Log("EndDrawDeck empty");
            }
        }

        /// <summary>
        /// Trace with 3 cards: a fail sets the flag (count 1), a success gives 2, and a last
        /// success gives 3 and raises the event with false. If the last card is the one that fails,
        /// OneFail raises false directly.
        /// </summary>
        public void OneFail(Image _unused)
        {
            if (++m_NumberFinished == m_Deck.Count)
            {
                if (EndDrawDeckEvent != null)
                    EndDrawDeckEvent(false);
                else
                    Debug.Log("EndDrawDeck empty");
            }
            else
            {
                m_AtLeastOneFailed = true;
            }
        }
    }
}
