using TalreLin.School.Utilities;
using UnityEngine;

namespace VALROVIA.Basket
{
    /// <summary>
    /// Generates and manages all card used in Basket
    /// </summary>
    public class BkCardMgr : MonoBehaviour
    {
        /// <summary>
        /// Just to find things more easily since there is only one instance and no logic require to get it
        /// </summary>
        public static BkCardMgr Inst;

        /// <summary>
        /// Model of the white cards, the ones with positive values
        /// </summary>
        public GameObject m_GOCardWhite;

        /// <summary>
        /// The black cards are the ones with negative values
        /// </summary>
        public GameObject m_GOCardBlack;

        /// <summary>
        /// Cards created outside the basket are instantiated as a child of this object, to not polluate the scene hierarchy
        /// </summary>
        public GameObject m_InstanceDir;

        /// <summary>
        /// Cards created in the basket are instantiated as a child of this object
        /// </summary>
        public GameObject m_InstanceBasketDir;

        /// <summary>
        /// Used to access things during the game. Is read by all Bk* code
        /// </summary>
        void Awake()
        {
            // Last instance to run Awake wins; any code reading Inst before this Awake sees null.
            Inst = this;
        }

        /// <summary>
        /// Low level card creation. The card is instantiated from the model and its number is added
        /// </summary>
        /// \param _Model A GameObject containing the Card model to generate.
        /// \param Num The number contained in the card. In the basket mode, it always have a face up number
        /// \param _Col Color of the number of the card.
        /// \param _InBasket Select were to put the object in hierarchy and thenn to place it.
        GameObject CreateCard_LL(GameObject _Model, int Num, Color _Col, bool _InBasket)
        {
            // Instantiate the card

            GameObject NewCard = BkBasket2.Inst.instantiator.InstantiatePrefab(_Model);

            // Add the number

            // Number from 0 to 9
            if (Num >= 0 && Num < 10)
            {
                // Single digit: one centred sprite at 0.8 scale, pushed 0.1 toward the camera so
                // it draws over the card face.
                GameObject NewNumber = NumberTextureUtility.CreateSprite(Num, _Col);
                NewNumber.transform.parent = NewCard.transform;
                NewNumber.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                NewNumber.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                NewNumber.layer = _Model.layer;
            }
            // Number from 10 to 99
            else if (Num >= 10 && Num < 100)
            {
                // Two digits are drawn as two sprites, e.g. 47 gives a large 7 in the centre and a
                // small 4 at the upper left.
                GameObject NewNumber = NumberTextureUtility.CreateSprite(Num % 10, _Col);
                NewNumber.transform.parent = NewCard.transform;
                NewNumber.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                NewNumber.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                NewNumber.layer = _Model.layer;

                // Integer division keeps the tens digit: 47 / 10 = 4.
                GameObject NewNumber2 = NumberTextureUtility.CreateSprite(Num / 10, _Col);
                NewNumber2.transform.parent = NewCard.transform;
                NewNumber2.transform.localPosition = new Vector3(-0.25f, 0.1f, -0.1f);
                NewNumber2.transform.localScale = new Vector3(0.35f, 0.35f, 1f);
                NewNumber2.layer = _Model.layer;

            }
            // Else : Number not computable ! 
            else
            {
                // Negative values and values of 100 or more still produce a card, but with no
                // number on it; only a log line marks it.
                UnityEngine.Debug.Log("Number impossible in Card : " + Num);
            }

            // Put the card in the basket or on the main scene

            if (_InBasket)
            {
                // Parenting happens after the number sprites are attached, so they move with the
                // card into the chosen folder.
                NewCard.transform.parent = m_InstanceBasketDir.transform;
            }
            else
            {
                NewCard.transform.parent = m_InstanceDir.transform;
            }


            // Add the GO element linked to the card

            NewCard.GetComponent<BkCard>().m_Value = Num;


            // m_Value keeps the raw Num even when no digit could be drawn.
            return NewCard;
        }

        /// <summary>
        /// Create a white card, with positive numbers
        /// </summary>
        /// \param Num The number contained in the card. In the basket mode, it always have a face up number
        /// \param _Col Color of the number of the card.
        /// \param _InBasket Select were to put the object in hierarchy and thenn to place it.
        public GameObject CreateWhiteCard(int Num, Color _Col, bool _InBasket)
        {
            // The value sign is not checked here; the colour of the card comes only from the
            // chosen model.
            return CreateCard_LL(m_GOCardWhite, Num, _Col, _InBasket);
        }

        /// <summary>
        /// Create a black card, with negative numbers
        /// </summary>
        /// \param Num The number contained in the card. In the basket mode, it always have a face up number
        /// \param _Col Color of the number of the card.
        /// \param _InBasket Select were to put the object in hierarchy and thenn to place it.
		public GameObject CreateBlackCard(int Num, Color _Col, bool _InBasket)
        {
            return CreateCard_LL(m_GOCardBlack, Num, _Col, _InBasket);
        }
    }
}
