/*
 * Builds one quiz card under a UI container from a layout rect, a target number, a line type and a
 * size. A Hidden line type gives a recognition card whose child recorder captures the written
 * digit over the whole card. Any other type gives a drawing card with a background child and an
 * instance of the draw prefab, tuned by line type and size through the two lookup methods. The
 * colour, sprites, tries and instantiator given at construction are applied to every card, and
 * each card gets a reset hook that the deck calls to start it.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Activities.Calligraphy_Quiz.Scripts
{
    public class CardMgr
    {
        private readonly GameObject prefabDraw;
        private readonly Color backgroundColor;
        private readonly IInstantiator instantiator;
        private readonly int numberOfTries;
        private readonly Sprite cardBackground;
        private readonly Sprite cardBackgroundWrong;

        public CardMgr(GameObject prefabDraw, Color backgroundColor, Sprite cardBackground, Sprite cardBackgroundWrong, int numberOfTries, IInstantiator instantiator)
        {
            this.prefabDraw = prefabDraw;
            this.backgroundColor = backgroundColor;
            this.cardBackground = cardBackground;
            this.cardBackgroundWrong = cardBackgroundWrong;
            this.instantiator = instantiator;
            this.numberOfTries = numberOfTries;
        }

        public ScCardBase Create(Rect _rect, int _target, LineType _type, RectTransform _container, SizeType _size)
        {
            GameObject go = new GameObject("Card");
            RectTransform rt = LayoutMgr.AddRectTransform(ref go, _rect, _container);


            ScCardBase ret;
            if (_type == LineType.Hidden)// eg. test numero 5 deja écrit
            {
                ret = go.AddComponent<ScCardReco>();
                ret.m_BGImage = go.AddComponent<Image>(); ;
                ret.m_BGImage.color = backgroundColor;
                ret.m_BGImage.sprite = cardBackground;
                (ret as ScCardReco).m_CardBGWrong = cardBackgroundWrong;
                (ret as ScCardReco).m_NbTry = numberOfTries;

                GameObject goRecorder = new GameObject("Recorder");
                // The recorder fills the card through a unit rect and is created through the
                // instantiator so its dependencies are injected. Its areaToWrite is the card's own
                // rect.
                RectTransform rtRecorder = LayoutMgr.AddRectTransform(ref goRecorder, new Rect(0f, 0f, 1f, 1f), rt);
                ScDigitRecorder sdr = instantiator.InstantiateComponent<ScDigitRecorder>(goRecorder);
                sdr.areaToWrite = rt;
                goRecorder.transform.SetParent(go.transform);
                // Resetting the card clears the recorder, so DeckMgr.Reset starts a fresh attempt.
                ret.AddToReset(sdr.Reset);
            }
            else// eg. test numero 1
            {
                const float Ratio = 1.15f;
                // Downward shift of the drawing area by size: Small -0.12, Big -0.37, and -0.25
                // for any other size.
                float PourcentageCarteBasGauche = (_size == SizeType.Small) ? -0.12f : ((_size == SizeType.Big) ? -0.37f : -0.25f);

                ScCardDraw ret2 = instantiator.InstantiateComponent<ScCardDraw>(go);
                ret = ret2;

                GameObject BackGround = new GameObject("BackGround");
                LayoutMgr.AddRectTransform(ref BackGround, new Rect(0f, 0f, 1f, 1f), rt);
                ret.m_BGImage = BackGround.AddComponent<Image>();
                ret.m_BGImage.color = backgroundColor;
                ret.m_BGImage.sprite = cardBackground;

                GameObject go1 = instantiator.InstantiatePrefab(prefabDraw);
                RectTransform rt1 = LayoutMgr.AddRectTransform(ref go1, new Rect(0f, 0f, 1f, 1f), rt, -1f);
                rt1.Translate(0f, PourcentageCarteBasGauche, 0f);
                Vector3 LocalPos1 = rt1.localPosition;
                // A z of -10 keeps the drawing in front of the background image.
                LocalPos1.z = -10f;
                rt1.localPosition = LocalPos1;

                ret2.m_DrawArea = go1.GetComponent<NbrDrawMgr>();
                ret2.m_TutorDist = LineTypeToDist(_type, _size);
                // The finger trail always uses the Full spacing of 0.008. The tutor trail follows
                // the line type: Dot gives 0.08, Full 0.008, any other type 1.
                ret2.m_FingerDist = LineTypeToDist(LineType.Full, _size);
                ret2.m_Sensitivity = SizeTypeToSensitivity(_size);
                ret2.m_TutorSize = (_size == SizeType.Small) ? 0.74f : ((_size == SizeType.Big) ? 2.47f : 1.48f);
                ret2.m_FingerSize = (_size == SizeType.Small) ? 0.43f : ((_size == SizeType.Big) ? 1.48f : 0.86f);

                // The drawing area is scaled by the card's height in container units times 1.15.
                // For example, a rect height of 0.5 in a 400-high container gives 0.5 × 400 × 1.15
                // = 230.
                rt1.localScale = Vector2.one * (_rect.height * _container.rect.height * Ratio);
                // Transform.Find needs children named TutorTrailBis and FingerTrailBis in the
                // prefab. If either is missing, GetComponent is called on null and throws.
                go1.transform.Find("TutorTrailBis").GetComponent<ParticleSystem>().startSize = ret2.m_TutorSize;
                go1.transform.Find("FingerTrailBis").GetComponent<ParticleSystem>().startSize = ret2.m_FingerSize;

                // The card starts writing only when its reset hook runs, not when it is created.
                ret.AddToReset(ret2.StartWriting);
            }
            // Both card kinds end at z -10 and carry the target number they are checked against.
            Vector3 LocalPos = rt.localPosition; LocalPos.z = -10; rt.localPosition = LocalPos;
            ret.m_NumberTarget = _target;
            return ret;
        }

        float LineTypeToDist(LineType _type, SizeType _size)
        {
            if (_type == LineType.Full)
            {
                return 0.008f;
            }
            else if (_type == LineType.Dot)
            {
                return 0.08f;
            }

            return 1;
        }

        /// <summary>
        /// Smaller sizes get a higher sensitivity, and a size outside the three gives 0.
        /// </summary>
        float SizeTypeToSensitivity(SizeType _size)
        {
            if (_size == SizeType.Big)
            {
                return 0.175f;
            }
            else if (_size == SizeType.Medium)
            {
                return 0.2f;
            }
            else if (_size == SizeType.Small)
            {
                return 0.225f;
            }

            return 0f;
        }
    }
}
