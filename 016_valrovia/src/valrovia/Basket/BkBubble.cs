/*
 * A touchable bubble showing up to two numbers and two icons or models. Start caches every child
 * sprite and text mesh, pads one-character texts and enables dealing. Update then either keeps the
 * bubble horizontally inside the screen, pulling it toward the camera and swapping its text object
 * while clamped, or holds it at its stored local position. SetDealPossible greys the cached
 * renderers, the Set methods fill the slots BkBubbleMgr uses right after instantiation, and
 * SetLeftSideBubble mirrors the bubble while keeping contents readable.
 */
using System;
using UnityEngine;

namespace VALROVIA.Basket
{
    public class BkBubble : Touchable
    {
        /// <summary>
        /// Gates the horizontal clamp in Update and picks the tint in SetDealPossible.
        /// </summary>
        private bool m_DealIsPossible = true;
        public float m_WaitAfterClic = 3.0f;

        [SerializeField]
        private bool centerCollider = true;
        
        /// <summary>
        /// Alpha 100 of 255, about 0.39; sprites take the whole colour, text meshes only its alpha.
        /// </summary>
        static Color m_BubbleDeactivatedColor = new Color32(255, 255, 255, 100);
        static Color m_BubbleTextDeactivatedColor = new Color32(255, 255, 255, 100);

        /// <summary>
        /// Empty until Start fills them, so SetDealPossible before Start only sets the flag, and
        /// Start's own SetDealPossible(true) then replaces it.
        /// </summary>
        SpriteRenderer[] m_bubbleSprites = new SpriteRenderer[] { };
        TextMesh[] m_bubbleTextMeshes = new TextMesh[] { };

        public virtual void Start()
        {
            // Passing true includes inactive children, so objects hidden now are tinted too.
            m_bubbleSprites = GetComponentsInChildren<SpriteRenderer>(true);
            m_bubbleTextMeshes = GetComponentsInChildren<TextMesh>(true);

            foreach(var textMesh in m_bubbleTextMeshes)
            {
                CheckSpaces(textMesh);
            }

            SetDealPossible(true);
            // The local position at Start is the rest position: its z is the base for the depth
            // shift, and the whole value is restored when m_BubbleAlwaysOnScreen is off.
            m_LocalPos = transform.localPosition;
        }


        public bool m_BubbleAlwaysOnScreen = true;

        Vector3 m_LocalPos;
        /// <summary>
        /// Set during one frame's clamp and read at the start of the next Update, so the depth and
        /// collider shift lag one frame.
        /// </summary>
        private bool m_BubbleIsOutOfScreen = false;

        public virtual void Update()
        {
            if (m_BubbleAlwaysOnScreen)
            {
                // A bubble clamped on the last frame is moved 3 units closer to the camera, and
                // its collider is shifted back by 3 so the touch area stays put. The offset is
                // taken from the rest depth, so it stays at 3 while the bubble stays out of screen.
                var _localPos = transform.localPosition;
                if (m_BubbleIsOutOfScreen)
                {
                    _localPos.z = m_LocalPos.z - 3;
                    GetComponent<BoxCollider>().center = new Vector3(0, 0, 3);
                }
                else
                {
                    _localPos.z = m_LocalPos.z;
                    GetComponent<BoxCollider>().center = Vector3.zero;
                }
                transform.localPosition = _localPos;
                m_BubbleIsOutOfScreen = false;

                var _pos = transform.position;
                var camera = Camera.main;
                var _Coord = camera.WorldToScreenPoint(_pos);
                // The normal text is shown by default each frame; the alternate one replaces it
                // only below, with dealing possible and the bubble clamped.
                m_TextNullWithoutLink.SetActive(false);
                m_TextBull.SetActive(true);
                // Only x is clamped, against 0 and Screen.width; y is never limited, and
                // converting back with the same screen z keeps the depth.
                if (_Coord.x > Screen.width)
                {
                    _Coord.x = Screen.width;
                    m_BubbleIsOutOfScreen = true;
                }
                if (_Coord.x < 0)
                {
                    _Coord.x = 0;
                    m_BubbleIsOutOfScreen = true;
                }
                // Without dealing the bubble is not moved, yet the clamp flag still causes next
                // frame's depth shift.
                if (m_DealIsPossible)
                {
                    _pos.x = camera.ScreenToWorldPoint(_Coord).x;
                    transform.position = _pos;
                    m_TextNullWithoutLink.SetActive(m_BubbleIsOutOfScreen);
                    m_TextBull.SetActive(!m_BubbleIsOutOfScreen);
                }
            }
            else
            {
                // centerCollider lets a prefab keep its own collider offset in this mode; here the
                // collider may sit on a child.
                if (centerCollider)
                    GetComponentInChildren<BoxCollider>().center = Vector3.zero;
                // Restores the full rest position, undoing any clamp or depth shift from the other
                // mode.
                transform.localPosition = m_LocalPos;
                if (!m_TextBull.activeInHierarchy)
                {
                    m_TextBull.SetActive(true);
                }
                if (m_TextNullWithoutLink.activeInHierarchy)
                {
                    m_TextNullWithoutLink.SetActive(false);
                }
            }
        }

        public void SetAction(System.Action _Act)
        {
        }

        /// <summary>
        /// Last icon set by SetIcon1; SetModel1 leaves it unchanged.
        /// </summary>
        public BkBubbleMgr.IconEnum IconEnum1
        {
            get { return m_IconEnum1; }
        }
        
        public BkBubbleMgr.IconEnum IconEnum2
        {
            get { return m_IconEnum2; }
        }

        /// <summary>
        /// Sprites become white or the translucent grey; text keeps its RGB, such as a model colour
        /// from SetModel1, and only its alpha changes.
        /// </summary>
        public void SetDealPossible(bool _b)
        {
            m_DealIsPossible = _b;
            foreach (var sprite in m_bubbleSprites)
            {
                if (sprite != null) 
                    sprite.color = _b ? Color.white : m_BubbleDeactivatedColor;
            }

            foreach (var textMesh in m_bubbleTextMeshes)
            {
                if (textMesh != null)
                {
                    var color = textMesh.color;
                    color.a = _b ? 1.0f : m_BubbleTextDeactivatedColor.a;
                    textMesh.color = color;
                }
            }
        }

        /// <summary>
        /// The number is padded by CheckSpaces, so 7 becomes "7 ".
        /// </summary>
        public virtual void SetInt1(int _Num1)
        {
            m_TextNum1.text = _Num1.ToString();
            CheckSpaces(m_TextNum1);
        }

        public void SetInt2(int _Num2)
        {
            m_TextNum2.text = _Num2.ToString();
            CheckSpaces(m_TextNum2);
        }

        public void SetColor1(Color _Col)
        {
            m_TextNum1.color = _Col;
        }

        public void SetColor2(Color _Col)
        {
            m_TextNum2.color = _Col;
        }

        public void SetIcon1(BkBubbleMgr.IconEnum _Icon)
        {
            // Clones the icon through BkBubbleMgr, gives it the placeholder's parent, local
            // position and scale, then destroys the placeholder; the clone is not stored in
            // m_Icon1.
            GameObject _go = BkBubbleMgr.Inst.InstantiateIcon(_Icon);
            _go.transform.parent = m_Icon1.transform.parent;
            _go.transform.localPosition = m_Icon1.transform.localPosition;
            _go.transform.localScale = m_Icon1.transform.localScale;
            Destroy(m_Icon1);
            m_IconEnum1 = _Icon;
        }

        public void SetIcon2(BkBubbleMgr.IconEnum _Icon)
        {
            GameObject _go = BkBubbleMgr.Inst.InstantiateIcon(_Icon);
            _go.transform.parent = m_Icon2.transform.parent;
            _go.transform.localPosition = m_Icon2.transform.localPosition;
            _go.transform.localScale = m_Icon2.transform.localScale;
            Destroy(m_Icon2);
            m_IconEnum2 = _Icon;
        }

        public void SetModel1( string _ModelName, int _Column = 0)
        {
            // The model colour goes to the first text when it exists; the created icon is kept in
            // m_GOModel1 so SetLeftSideBubble can mirror it.
            BkModelBase _Model = BkModelBk.GetModel(_ModelName);
            if (m_TextNum1!=null)
            {
            m_TextNum1.color = _Model.GetColor();
            }
            m_GOModel1 = _Model.CreateIcon(_Column);
            m_GOModel1.transform.parent = m_Icon1.transform.parent;
            m_GOModel1.transform.localPosition = m_Icon1.transform.localPosition;
            m_GOModel1.transform.localScale = m_Icon1.transform.localScale;
            Destroy(m_Icon1);
        }

        public void SetModel2(string _ModelName)
        {
            // Same as SetModel1 for the second slot, with CreateIcon's default column.
            BkModelBase _Model = BkModelBk.GetModel(_ModelName);
            if (m_TextNum2!=null)
            {
            m_TextNum2.color = _Model.GetColor();
            }
            m_GOModel2 = _Model.CreateIcon();
            m_GOModel2.transform.parent = m_Icon2.transform.parent;
            m_GOModel2.transform.localPosition = m_Icon2.transform.localPosition;
            m_GOModel2.transform.localScale = m_Icon2.transform.localScale;
            Destroy(m_Icon2);
        }

        /// <summary>
        /// Trims trailing spaces, then pads a single character with one space: "7" and "7 " both
        /// become "7 ", "12" stays, empty text stays empty.
        /// </summary>
        private void CheckSpaces(TextMesh _TextMesh)
        {
            var _Num = _TextMesh.text;

            _Num = _Num.TrimEnd(' ');

            if (_Num.Length == 1)
            {
                _Num = _Num + " ";
            }
            
            _TextMesh.text = _Num;
        }

        /// <summary>
        /// Negating x scale mirrors the object; a second call restores it.
        /// </summary>
        private void SetLeftSide_LL(GameObject GO)
        {
            if (GO)
            {
                var _s = GO.transform.localScale;
                _s.x *= -1;
                GO.transform.localScale = _s;
            }
        }
        
        /// <summary>
        /// Moves the object to the mirrored side of its parent's x origin.
        /// </summary>
        private void SetLeftSide_Pos_LL(GameObject GO)
        {
            if (GO)
            {
                var _pos = GO.transform.localPosition;
                _pos.x *= -1;
                GO.transform.localPosition = _pos;
            }
        }
        
        /// <summary>
        /// A negative x scale on the bubble mirrors everything under it, so each text, icon and
        /// model is flipped once more to read the right way round; each call toggles the side. For
        /// models the first child is flipped and, with _ChangePosOfIcon, moved to the mirrored x
        /// position.
        /// </summary>
        public void SetLeftSideBubble(bool _ChangePosOfIcon = false)
        {
            var _s = transform.localScale;
            _s.x *= -1;
            transform.localScale = _s;
            if (m_TextNum1)
                SetLeftSide_LL(m_TextNum1.gameObject);
            if (m_TextNum2)
                SetLeftSide_LL(m_TextNum2.gameObject);
            if (m_Icon1)
                SetLeftSide_LL(m_Icon1);
            if (m_Icon2)
                SetLeftSide_LL(m_Icon2);
            if (m_GOModel1)
            {
                Transform _Model = m_GOModel1.transform.GetChild(0);
                if (_Model)
                {
                    SetLeftSide_LL(_Model.gameObject);
                    if (_ChangePosOfIcon)
                    {
                        SetLeftSide_Pos_LL(_Model.gameObject);
                    }
                }
                else
                {
                    SetLeftSide_LL(m_GOModel1);
                }
            }
            if (m_GOModel2)
            {
                Transform _Model = m_GOModel2.transform.GetChild(0);
                if (_Model)
                {
                    SetLeftSide_LL(_Model.gameObject);
                    if (_ChangePosOfIcon)
                    {
                        SetLeftSide_Pos_LL(_Model.gameObject);
                    }
                }
                else
                {
                    SetLeftSide_LL(m_GOModel2);
                }
            }

        }

        /// <summary>
        /// Shown normally; m_TextNullWithoutLink replaces it while the bubble is clamped at a
        /// screen edge with dealing possible.
        /// </summary>
        [SerializeField]
        private GameObject m_TextBull = null;
        [SerializeField]
        private GameObject m_TextNullWithoutLink = null;

        [SerializeField] protected TextMesh m_TextNum1;
        [SerializeField]
        private GameObject m_Icon1 = null;

        [SerializeField]
        private TextMesh m_TextNum2 = null;
        [SerializeField]
        private GameObject m_Icon2 = null;

        /// <summary>
        /// Icons created by SetModel1 and SetModel2, null until those run; read by
        /// SetLeftSideBubble.
        /// </summary>
        GameObject m_GOModel1 = null;
        GameObject m_GOModel2 = null;
        
        public bool m_BlockLevitator = false;

        private BkBubbleMgr.IconEnum m_IconEnum1;
        private BkBubbleMgr.IconEnum m_IconEnum2;
    }
}
