/*
 * Runs the basket screen, where a column-by-column addition or subtraction is laid out in trays
 * and the player writes the digits of the result, which are recognised and checked.
 * OpenForAddition or OpenForSubstraction stores the options and builds the level from m_Counter
 * and, for subtraction, the deal. Open_LL then slides the basket in, queues its animations on
 * m_ActionMgr and computes the writing order. Each frame Update drives the level, the action
 * queue, the drawing areas and recognition. Recognised values go through HasFoundLetter to the
 * chest or transfer handlers, which create cards, advance m_CurrentOrderForWritting and, once
 * every column letter is complete, queue a victory or defeat action. Close slides the basket back
 * and hides its background after a short delay.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VALROVIA.Core.Math;
using Zenject;

namespace VALROVIA.Basket
{

    /// <summary>
    /// Touch-downs reach it through the Touchable base; its own BoxCollider is resized in Awake and
    /// is enabled only while ShowBackround(true) is in effect.
    /// </summary>
    public class BkBasket2 : Touchable
    {
		/// <summary>
		/// Injected by Zenject; Start hands it to both BkDrawReco and BkLevel, and
		/// UpdateSaySolution reads its state to wait until no touch is in progress.
		/// </summary>
		[Inject]
		private MultiTouchMgr m_TouchMgr;

		[Inject]
		public IInstantiator instantiator;

		/// <summary>
		/// Set in Awake, so it refers to the last basket awakened; AddFalseAnswer reads its options
		/// through Inst rather than through this.
		/// </summary>
		public static BkBasket2 Inst;
        /// <summary>
        /// In this file only m_Cost is read: it is the amount subtracted from the counter's number,
        /// it takes part in sizing the columns, and it is the amount shown by the bubble that flies
        /// to the basket.
        /// </summary>
        public class BkDeal
        {
            public int m_Cost;
            public string m_ModelNameCost;
            public BkBubbleMgr.IconEnum m_IconCost;
            public int m_Gain;
            public string m_ModelNameGain;
            public BkBubbleMgr.IconEnum m_IconGain;
            /// <summary> some items are destroyed.
            /// They are still stored here to
            /// allow appearance through an ActionGoToColumn</summary>
            public List<BkItemBase> m_SubstractedItems = new List<BkItemBase>();
        }

        public BkSoundMgr m_BkSoundMgr = new BkSoundMgr();
        /// <summary>
        /// Indexed by writing position; Start creates one BkDrawLetter for each entry of
        /// m_ANumberDrawMgr and binds it to that manager.
        /// </summary>
        private BkDrawLetter[] m_ADrawLetter = new BkDrawLetter[11];
        private BkLevel m_Level;
        /// <summary>
        /// Holds defaults only until OpenForAddition or OpenForSubstraction replaces it with the
        /// caller's option object.
        /// </summary>
        private BkOption m_Option = new BkOption();

        public ActionMgr m_ActionMgr;

        /// <summary>
        /// Both morphing flags are read only in Start, where they are passed to m_DrawReco.Start,
        /// so changing them after Start has no effect here.
        /// </summary>
        public bool m_UseMorphing = false;
        public bool m_UseMorphingForInversed = false;


        /// <summary>
        /// Added to the background width in Awake and subtracted from the open x position in
        /// SetTargetPos, so the extra width is placed on the left side.
        /// </summary>
        private float m_ExtraOnLeft = 4.0f;


        /// <summary> Do we do calculation, or 2 doesnot add ? </summary>
        public BkDeal m_DealSubstraction;

        /// <summary> Way of visualize units : card or done by elt </summary>
        public BkOption.VisuMode m_DefaultVisuMode;

        /// <summary>
        /// Cached result of ComputeAllChestHaveToBeClosed, refreshed at the start of UpdateDrawing
        /// in element mode when not fully guided, and read by ChestHasToBeClosed.
        /// </summary>
        private bool m_NotGuidedMode_AllChestHaveToBeClosed = false;

        /// <summary>
        /// Source of the operands: GetNb fills the first line, and for addition GetTotalUnknown or
        /// GetNbUnknownPerColumn fills the second.
        /// </summary>
        [SerializeField]
        private BkCounter m_Counter;

        /// <summary>
        /// By default, we assume that the model is an apple.
        /// However, we are morphing into other models if there are any.
        /// </summary>
        public BkModelBase m_CurrentModel;


        /// <summary>
        /// True after OpenForAddition and false after OpenForSubstraction; it selects the opening
        /// curve, the bubble and the subtraction animations in Open_LL.
        /// </summary>
        private bool m_LastOperationWasAddition;
        /// <summary>
        /// Each entry is wrapped by the draw letter with the same index in Start.
        /// </summary>
        [SerializeField]
        private NbrDrawMgr[] m_ANumberDrawMgr = new NbrDrawMgr[10];
        /// <summary>
        /// One flag per column, indexed by column power; UpdateDrawing and OnGUI run only while
        /// fewer flags are true than there are columns.
        /// </summary>
        public List<bool> m_LLetterComplete;
        /// <summary>
        /// The value written for each column, indexed by column power; PrepareCards fills it with
        /// -1, so an unwritten column never matches its goal.
        /// </summary>
        public List<int> m_LLetterValue;

        /// <summary>
        /// For N columns there are 2N-1 slots: 0 to N-1 hold the chest card of that column power,
        /// and N plus ColumnPowerLow holds the transfer card. With N = 3, chests use 0 to 2 and
        /// transfers use 3 and 4.
        /// </summary>
        public List<GameObject> m_LTemporaryCard;

        /// <summary>
        /// Set when every column letter is complete, which enables UpdateSaySolution; Open_LL
        /// resets it.
        /// </summary>
        private bool m_AllIsDone = false;


        private BkDrawReco m_DrawReco;

        /// <summary> List of all writtable tray, counted from 1.
        /// Member false = <= 0 
        /// Member true = > 0</summary>
        private List<BkTrayBase> m_LTrayWritingEnable;

        /// <summary> List of all writtable tray, in order.
        /// The last unit first,
        /// So the last unit will be validated first.</summary>
        private List<BkTrayBase> m_LTrayOrderForWriting;

        /// <summary>
        /// Index into m_LTrayOrderForWriting of the tray expected next; it equals Count once every
        /// tray is answered, and AddFalseAnswer then returns early.
        /// </summary>
        private int m_CurrentOrderForWritting = 0;

        /// <summary>
        /// m_WasOpenOnce is set on the first Open_LL and never cleared here.
        /// </summary>
        public bool m_WasOpenOnce = false;
        /// <summary>
        /// With m_TimeAskedToOpen, makes IsOpenOrAskedToOpen report true for 5 seconds after
        /// AskToOpen; Open_LL and PostLoad clear it.
        /// </summary>
        private bool m_IsAskedToOpen = false;
        private float m_TimeAskedToOpen;
        /// <summary>
        /// m_IsOpen flips immediately in Open_LL and Close, while IsOpen also waits 0.5 s after
        /// opening.
        /// </summary>
        public bool m_IsOpen = false;
        /// <summary>
        /// True from Close until the last step of the close sequence runs, or until Open_LL aborts
        /// that sequence; the basket OK and NotOK sprites are refused while it is set.
        /// </summary>
        public bool m_IsClosing = false;


        /// <summary>
        /// Time of the last Open_LL; IsOpen and UpdateDrawingForTransfo wait 0.5 s after it, and
        /// the opening FX measures elapsed time from it.
        /// </summary>
        private float m_LastTimeOpening;

        private Vector3[] m_TargetCountPos;

        /// <summary> is this a substraction and the basket was opened ? </summary>
        private bool m_HasDoneActionDeal;


        /// <summary>
        /// Les composants representant l'extraction.
        /// Permet de faire l'effet quand on fait la deal lors d'une soustraction.
        /// </summary>
        [SerializeField]
        private GameObject m_Background;
        /// <summary>
        /// The minus sign's BkItemBase children are the bubbles that Update arranges on a rotating
        /// ring and Open_LL destroys.
        /// </summary>
        [SerializeField]
        public GameObject m_SignNegSubstract;                    // '-' sign 
        [SerializeField]
        public GameObject m_SignNegSubstractBubble;        // Bubble drawn around the '-' sign
        [SerializeField]
        public GameObject m_SignPlus;
        /// <summary>
        /// One box per column slot; OpenForSubstraction shows only as many as there are columns,
        /// and OpenForAddition hides them all.
        /// </summary>
        [SerializeField]
        public GameObject[] m_ACaisseSubstract;                  // Boxes containing the substracting thing
        [SerializeField]
        public GameObject m_ArrowToCarrySubstract;               // For moving bullets in the dowel
        [SerializeField]
        private GameObject m_ButtonGoToMap;                      // Button to close the basket and move to map
        [SerializeField]
        private GameObject m_ButtonCloseBasket;                  // Button to close the basket

        /// <summary>
        /// Computed by SetTargetPos; its x is the end value of the open and close slide animations.
        /// </summary>
        private Vector3 m_TargetBackgroundPos;
        /// <summary>
        /// Replaced in Start by the scale of the child named Background, which SetTargetPos uses
        /// for both open and closed positions.
        /// </summary>
        private Vector3 m_TargetBackgroundScale = new Vector3(16.0f, 10.0f, 1.0f);


        /// <summary>
        /// Read from the first subtraction box in Start; OpenForSubstraction reuses only its z for
        /// every box.
        /// </summary>
        public Vector3 m_SubstractionBullStartingPos;          // The starting pos of bullets
        /// <summary>
        /// Used for closing and for opening after an addition.
        /// </summary>
        public AnimationCurve m_Curve;
        /// <summary>
        /// Used for opening after a subtraction.
        /// </summary>
        public AnimationCurve m_CurveSimple;

        /// <summary>
        /// The slide delegates read the current value through this field, so it must be the action
        /// whose value they apply.
        /// </summary>
        private BkActionInterpolateCurve m_ActCurve;
        /// <summary>
        /// Kept so that the next Open_LL can hide the previous bubble before creating a new one.
        /// </summary>
        private BkActionBubbleGoToBasket m_ActionBubbleGoToBasket;
        /// <summary>
        /// Open_LL aborts it if it is still set, so opening during a close stops the slide back.
        /// </summary>
        private ActionParallel m_ActClose;                       // The action that handles close the basket


        public Vector3 m_FinalCardDisparition = new Vector3(7.0f, 0.0f, 0.0f);

        /// <summary>
        /// Time of the last touch-down counted as a first tap; a touch within
        /// m_DoubleClicTimeThreshold seconds leaves it unchanged.
        /// </summary>
        private float m_LastClicDownTime;
        private float m_DoubleClicTimeThreshold = 0.5f;

        /// <summary>
        /// The OK and NotOK prefabs are cloned onto cards per column; the basket variants are
        /// toggled in place. Awake hides all four.
        /// </summary>
        [SerializeField]
        private GameObject m_SpriteOK;
        [SerializeField]
        private GameObject m_SpriteNotOK;
        [SerializeField]
        private GameObject m_SpriteOKBasket;
        [SerializeField]
        private GameObject m_SpriteNotOKBasket;

        /// <summary>
        /// itemsCount and itemsElapsed drive the ring of minus bubbles: the count detects added or
        /// removed bubbles and the elapsed time is the ring's rotation angle in radians.
        /// </summary>
        private int itemsCount;
        private float itemsElapsed;


        public BkBasket2()
        {
        }


		 






        public BkOption.GuideMode GetGuideMode()
        {
            return m_Option.m_GuideMode;
        }

        public BkOption GetOption()
        {
            return m_Option;
        }


        /// <summary>
        /// Sizes the background to 93% of the camera width plus m_ExtraOnLeft and 95% of its
        /// height, and the collider 2 units larger in each direction, with its height based on 90%.
        /// Example: orthographicSize 5 and aspect 1.6 give width 5*1.6*2*0.93+4 = 18.88, height 9.5
        /// and a collider of 20.88 by 11.
        /// </summary>
        public void Awake()
        {
            // Inst and the action manager are created here so that they exist before any Start
            // runs.
            Inst = this;
            m_ActionMgr = new ActionMgr();
            // We update background size depending on camera size
            float fCamHeightRadius = UnityEngine.Camera.main.orthographicSize;
            float fCamAspect = UnityEngine.Camera.main.aspect;
            float fBkWidth = fCamHeightRadius * fCamAspect * 2 * 0.93f + m_ExtraOnLeft;

            m_Background.transform.localScale = new Vector3(fBkWidth, fCamHeightRadius * 2 * 0.95f, 1.0f);
            GetComponent<BoxCollider>().size = new Vector3(fBkWidth + 2, fCamHeightRadius * 2 * 0.90f + 2, 1.0f);

            // All four validation sprites begin hidden; they are shown only through the ShowSprite
            // methods.
            m_SpriteNotOK.SetActive(false);
            m_SpriteOK.SetActive(false);
            m_SpriteNotOKBasket.SetActive(false);
            m_SpriteOKBasket.SetActive(false);
        }



        ///<summary> "instantiator" must be an "IInstantiator",
        /// that gives normal objects for OK instance,
        /// and objects built with BindInstance for unitTests instances
        /// In that way we don't have to change BkLevel or TrayMgr 
        /// to be able to ask an IInstantiator for proper limited dependencies chest
        ///</summary>
        public void Start()
        {
			// m_Level is created only here, so m_Level stays null until Start; Update, SetVisuMode
			// and ShowBackround all read it.
			m_DrawReco = new BkDrawReco(m_TouchMgr);
            m_Level = new BkLevel(m_TouchMgr);
            
            m_IsOpen = false;
            // Disables the colliders and renderers; the chest-hiding part of ShowBackround only
            // runs once the level has a TrayMgr.
            ShowBackround(false);

            Transform transBackground = transform.Find("Background").transform;
            m_TargetBackgroundScale = transBackground.localScale;
            m_SubstractionBullStartingPos = m_ACaisseSubstract[0].transform.localPosition;

            // The default model; SetCurrentModel can replace it later.
            m_CurrentModel = BkModelBk.GetModel("Apple");

            // Init position at "closed"
            SetTargetPos(m_IsOpen);
            transform.localPosition = m_TargetBackgroundPos;

            // The loop runs over m_ANumberDrawMgr, so one draw letter is created and bound per
            // serialized draw manager.
            for (var letterIndex = 0; letterIndex < m_ANumberDrawMgr.Length; letterIndex++)
            {
                m_ADrawLetter[letterIndex] = new BkDrawLetter();
                m_ADrawLetter[letterIndex].Create(m_ANumberDrawMgr[letterIndex]);
            }

            m_DrawReco.Start(m_UseMorphing, m_UseMorphingForInversed);

            // This method will visually hide items depending on the done setting 
            SetVisuMode(m_DefaultVisuMode);

            // Tells Unity to skip the layout pass of OnGUI, which calls only m_DrawReco.OnGUI.
            useGUILayout = false;          

        }

		 


        /// <summary>
        /// Order each frame: level, queued actions, deal detection, drawing and writing, work that
        /// needs the basket open, then the orbit of the minus bubbles.
        /// </summary>
        public void Update()
        {
			
			m_Level.Update();

            m_ActionMgr.Update();

            // The deal check runs once per subtraction opening: it fires when no negative content
            // remains. The flag is set even when ShowPlateMinus is off, so the test is not
            // repeated and no action is queued.
            if (!m_HasDoneActionDeal && m_Level.m_TrayMgr != null)
            {
                // Test if we use a substraction and did a deal
                if (!CurrentIsAddition() && m_Level.m_TrayMgr.CountNbNegativ() == 0)
                {
                    m_HasDoneActionDeal = true;
                    if (m_Option.m_ShowPlateMinus)
                    {
                        CreateActionDoDeal();
                    }
                }
            }

            // Drawing and writing run only while some column is still unwritten. Example: with 3
            // columns and 2 flags true, they run; with all 3 true, they stop.
            if (m_Level.m_TrayMgr != null && m_LLetterComplete.Count > GetNbLetterDrawned())
            {
                if (m_Option.m_VisuMode == BkOption.VisuMode.ShowElt)
                {   // We draw outside the table - and we hide items
                    UpdateDrawing();
                }
                else
                {   // We draw inside the table - items bottle are still hidden
                    // Mais il faut dessiner alors que les lettres ne sont pas encore finies pour activer les prochaines zones de dessin.
                    UpdateDrawing();
                    UpdateWriting();
                }
            }

            // IsOpen is false during the first 0.5 s after opening, so FixedUpdate and
            // UpdateSaySolution wait for the slide.
            if (IsOpen())
            {   // Only update if basket is open
                m_Level.FixedUpdate();
                UpdateSaySolution();
            }

            // Movement of minus signs in bubble
            List<BkItemBase> allBubbles = m_SignNegSubstract.GetComponentsInChildren<BkItemBase>().ToList();

            // Reinit elapsed when one was added
            if (itemsCount != allBubbles.Count)
            {
                itemsElapsed = 0;
                itemsCount = allBubbles.Count;
            }
            // Increment elapsed while there are items
            else if (itemsCount > 0)
            {
                itemsElapsed += Time.deltaTime;
            }

            // Count the amount of items
            var itemStep = 2 * Mathf.PI / allBubbles.Count;

            var itemNumber = 0;
            foreach (var item in allBubbles)
            {
                // Each bubble sits on a circle of radius 0.4 that turns at one radian per second,
                // with z growing by 0.1 per bubble so they stack. Example: bubble 1 of 4 at
                // elapsed 0 has angle pi/2 and position (0, 0.4, 0.2).
                var newPosition = new Vector3(
                    Mathf.Cos(itemStep * itemNumber + itemsElapsed) * 0.4f,
                    Mathf.Sin(itemStep * itemNumber + itemsElapsed) * 0.4f,
                    0.1f * (itemNumber + 1));

                item.transform.localPosition = newPosition;                

                itemNumber++;
            }
        }

        /// <summary>
        /// The recognition GUI is drawn only in card mode, while a level exists and some column is
        /// still unwritten, which is the same condition Update uses.
        /// </summary>
        void OnGUI()
        {
            if (m_Option.m_VisuMode == BkOption.VisuMode.ShowCard && m_Level.m_TrayMgr != null && m_LLetterComplete.Count > GetNbLetterDrawned())
            {
                m_DrawReco.OnGUI();
            }
        }

        public BkOption.VisuMode GetVisuMode()
        {
            return m_Option.m_VisuMode;
        }

        /// <summary>
        /// The mode is always stored in m_Option, but trays, draw letters and transfers are updated
        /// only when a TrayMgr exists. Switching to cards closes every created draw letter, because
        /// card mode writes through recognition instead of drawing areas.
        /// </summary>
        public void SetVisuMode(BkOption.VisuMode _Mode)
        {
            m_Option.m_VisuMode = _Mode;

            if (m_Level.m_TrayMgr != null)
            {
                m_Level.m_TrayMgr.SetVisuMode(_Mode);

                for (int i = 0; i < m_ADrawLetter.Length; i++)
                {
                    if (m_ADrawLetter[i] != null && _Mode == BkOption.VisuMode.ShowCard)
                    {
                        m_ADrawLetter[i].Close();
                    }
                }

                m_Level.m_TransfoMgr.SetVisuMode(_Mode);
            }
        }

        /// <summary>
        /// Closes letter 0 before switching. After the switch, PrepareOrderOfAnswer resets every
        /// writable tray to WaitForReco with no errors and restarts the order at 0, so progress
        /// toward the current answer is discarded.
        /// </summary>
        public void ToggleVisuMode()
        {


            m_ADrawLetter[0].Close(); // Close the current draw letter if we are writing a number


            if (m_Option.m_VisuMode == BkOption.VisuMode.ShowElt)
            {
                SetVisuMode(BkOption.VisuMode.ShowCard);
            }
            else
            {
                SetVisuMode(BkOption.VisuMode.ShowElt);
            }

            PrepareOrderOfAnswer(); // We have to prepare once more, because the visualisation mode changed
        }

        /// <summary>
        /// A second touch within 0.5 s leaves m_LastClicDownTime unchanged, so the measure stays
        /// anchored to the first tap.
        /// </summary>
        public override void OnTouchDown()
        {
            base.OnTouchDown();

            if (Time.time < m_LastClicDownTime + m_DoubleClicTimeThreshold)
            {

            }
            else
            {
                m_LastClicDownTime = Time.time;
            }
        }

        // The update of the drawing of the numbers
        private void UpdateDrawing()
        {
            // In fully guided mode each chest is judged on its own in ChestHasToBeClosed, so the
            // cached flag is not refreshed.
            if (m_Option.m_VisuMode == BkOption.VisuMode.ShowElt && m_Option.m_GuideMode != BkOption.GuideMode.FullyGuided)
            {   // We must compute once before the "for" loop below, because GiveGoodLetter can be called
                m_NotGuidedMode_AllChestHaveToBeClosed = ComputeAllChestHaveToBeClosed();
            }

            // The same index selects the writable tray and its draw letter, so the draw letter at
            // index i serves the i-th entry of m_LTrayWritingEnable; a null entry leaves its
            // letter without updates.
            for (int iOrder = 0; iOrder < m_LTrayWritingEnable.Count; iOrder++)
            {
                BkTrayBase trayWrittableEnabled = m_LTrayWritingEnable[iOrder];

                if (trayWrittableEnabled != null)
                {
                    if (trayWrittableEnabled is BkTrayChest)
                    {
                        UpdateDrawingForChest(iOrder, trayWrittableEnabled as BkTrayChest);
                    }

                    if (trayWrittableEnabled is BkTransfo2)
                    {
                        UpdateDrawingForTransfo(iOrder, trayWrittableEnabled as BkTransfo2);
                    }

                    m_ADrawLetter[iOrder].Update();
                }
            }
        }


        /// <summary>
        /// Returns true only when no chest in the writing order reports itself not full; null
        /// entries and transfers are ignored, and an empty order gives true.
        /// </summary>
        private bool ComputeAllChestHaveToBeClosed()
        {
            for (int i = 0; i < m_LTrayOrderForWriting.Count; i++)
            {
                BkTrayBase trayBase = m_LTrayOrderForWriting[i];
                if (trayBase != null && trayBase is BkTrayChest && !(trayBase as BkTrayChest).ComputeIsFull())
                {
                    return false;
                }
            }
            return true;
        }



        /// <summary>
        /// Fully guided, each chest closes as soon as it is full; otherwise the cached flag makes
        /// every chest wait until all chests are full.
        /// </summary>
        private bool ChestHasToBeClosed(BkTrayChest trayChest)
        {
            if (m_Option.m_GuideMode == BkOption.GuideMode.FullyGuided)
            {
                return trayChest.ComputeIsFull();
            }
            else
            {
                return m_NotGuidedMode_AllChestHaveToBeClosed;
            }
        }

        /// <summary>
        /// A drawing area is started at most once per column: only while its letter is not visible,
        /// the chest is opened or full, and the column is not yet complete. In element mode the lid
        /// is closed first and the area appears 0.25 s later on the last line.
        /// </summary>
        private void UpdateDrawingForChest(int iOrder, BkTrayChest trayChest)
        {
            bool isOpened = trayChest.m_State == BkTrayChest.State.Opened
                            || trayChest.m_State == BkTrayChest.State.Full;

            // Draw area is not begin
            if (m_ADrawLetter[iOrder].m_State == BkDrawLetter.State.NotVisible
                && isOpened
                && !m_LLetterComplete[trayChest.m_ColumnPower])
            {
                // The last line index; with the 3 lines built by ComputeContent it is 2.
                int iLine = m_Level.m_TrayMgr.m_NbLine - 1;

                // If we must close the lid
                if (ChestHasToBeClosed(trayChest) && m_Option.m_VisuMode == BkOption.VisuMode.ShowElt)
                {
                    // We close the lid, then we draw
                    m_Level.m_TrayMgr.OpenChest(trayChest.m_ColumnPower, false);
                    m_ADrawLetter[iOrder].StartDrawAreaDelayed(m_Level.m_TrayMgr, trayChest.m_ColumnPower, iLine, 0.25f);
                }
            }

            // When the drawn letter completes, its m_NumberToDraw is taken as the column's answer
            // directly, without the recognition checks of HasFoundLetterInChest.
            if (m_ADrawLetter[iOrder].m_State == BkDrawLetter.State.Complete && !m_LLetterComplete[trayChest.m_ColumnPower])
            {   // The appearance was made
                HasFoundGoodLetterOnChest(trayChest, m_ADrawLetter[iOrder].m_NumberToDraw);
            }
        }

        /// <summary>
        /// Clears the request and open flags without touching the position, actions or level.
        /// </summary>
        public void PostLoad() // This method was used for unit tests purposes
        {
            m_IsAskedToOpen = false;
            m_IsOpen = false; // will be declared opened when update begins
        }
        
        


        /// <summary>
        /// A transfer gets its drawing area once it contains something and 0.5 s have passed since
        /// opening; the transfer is switched off first and the area starts after 0.0005 s.
        /// </summary>
        private void UpdateDrawingForTransfo(int iOrder, BkTransfo2 transfo)
        {
            bool doIt = transfo.ContainsSomething();

            if (m_ADrawLetter[iOrder].m_State == BkDrawLetter.State.NotVisible
                && doIt
                && Time.time > m_LastTimeOpening + 0.5f)
            {   // Draw area is not begin
                transfo.SetOnOff(false);

                m_ADrawLetter[iOrder].StartDrawAreaDelayed(transfo, 0.0005f);
            }


            // Once the letter completes, card mode records a good letter with the fixed value 1,
            // while element mode ejects the pack and the ten items instead.
            if (m_ADrawLetter[iOrder].m_State == BkDrawLetter.State.Complete)
            {   // The appearance was made
                if (m_Option.m_VisuMode == BkOption.VisuMode.ShowCard)
                {
                    HasFoundGoodLetterOnTransfo(transfo, 1);
                }
                else
                {
                    transfo.EjectPack();
                    transfo.Eject10Item();
                }
            }
        }


        // Method for some kind of particles FX visual
        private void UpdateShowParticleForWriting()
        {
            // Runs only in card mode and when fully guided; in other modes shine states are left
            // unchanged.
            if (m_Option.m_VisuMode != BkOption.VisuMode.ShowCard)
            {
                return;
            }

            if (GetGuideMode() != BkOption.GuideMode.FullyGuided)
            {
                return;
            }

            // Only the tray at the current writing position that still waits for recognition
            // shines, and only while its draw letter is not visible; a current tray whose letter
            // is visible keeps its previous shine. Every other chest or transfer is turned off, so
            // when the order is finished nothing shines.
            for (int i = 0; i < m_LTrayOrderForWriting.Count; i++)
            {
                BkTrayBase trayBase = m_LTrayOrderForWriting[i];

                if (trayBase != null
                    && m_LTrayOrderForWriting.Count > m_CurrentOrderForWritting
                    && trayBase == m_LTrayOrderForWriting[m_CurrentOrderForWritting]
                    && trayBase.m_AnswerState == BkTrayBase.AnswerState.WaitForReco)
                {
                    if (m_ADrawLetter[i].m_State == BkDrawLetter.State.NotVisible)
                    {
                        if (trayBase is BkTrayChest)
                        {
                            (trayBase as BkTrayChest).DoShine(true);
                        }
                        else
                        {
                            (trayBase as BkTransfo2).DoShine(true);
                        }
                    }
                }
                else
                {
                    if (trayBase is BkTrayChest)
                    {
                        (trayBase as BkTrayChest).DoShine(false);
                    }
                    else if (trayBase is BkTransfo2)
                    {
                        (trayBase as BkTransfo2).DoShine(false);
                    }
                }
            }
        }


        /// <summary>
        /// Ignored when errors are accepted, when no tray is current (for example after every
        /// answer), or during the 6 s after the column voice starts until it reports its end.
        /// </summary>
        public void AddFalseAnswer()
        {
            if (Inst.m_Option.m_AcceptError)
            {
                return;
            }

            if (m_CurrentOrderForWritting < 0 || m_CurrentOrderForWritting >= m_LTrayOrderForWriting.Count)
            {
                return;
            }

            // Still waiting for basket to be ready to be opened
            if (!BkBasketFunc.m_DoVisualForSayColumnOperation_HasSaidEnd
                && Time.time < BkBasketFunc.m_DoVisualForSayColumnOperation_StartTime + 6.0f)
            {
                return;
            }

            // The error is counted on the tray at the current writing position, whichever tray the
            // wrong letter was drawn on.
            BkTrayBase wrongTray = m_LTrayOrderForWriting[m_CurrentOrderForWritting];
            wrongTray.m_NbFalseAnswer++;

            // From the second error on that tray, SayColumnOperation gets true as its last
            // argument.
            if (m_Option.m_DoVoiceHelp)
            {
                int _CurrentCollumn = GetCurrentCollumnToWrite(m_CurrentOrderForWritting);
                BkBasketFunc.SayColumnOperation(this, _CurrentCollumn, m_LTrayOrderForWriting, m_CurrentOrderForWritting, (wrongTray.m_NbFalseAnswer > 1));
            }            
        }


        /// <summary>
        /// A transfer resolves to the column of the next position in the order, recursively; a
        /// chest gives its column power; an out-of-range position or any other tray gives 0.
        /// Example: position 1 is a transfer and position 2 is the chest of power 1, so position 1
        /// gives 1.
        /// </summary>
        public int GetCurrentCollumnToWrite(int _CurrentOrderForWritting)
        {
            if (_CurrentOrderForWritting < 0 || _CurrentOrderForWritting >= m_LTrayOrderForWriting.Count)
            {
                return 0;
            }

            BkTrayBase trayCurrent = m_LTrayOrderForWriting[_CurrentOrderForWritting];
            if (trayCurrent is BkTransfo2)
            {   // We check on lower collumn
                return GetCurrentCollumnToWrite(_CurrentOrderForWritting + 1);
            }
            else if (trayCurrent is BkTrayChest)
            {
                return (trayCurrent as BkTrayChest).m_ColumnPower;
            }

            return 0;
        }


        /// <summary> Get the next tray to write in m_LTrayForWridting
        /// If there is not any rest to write,
        /// we return the counter of m_LTrayForWridting.
        /// So the next counter - if any - will be the last one (index 0)</summary>
        // <returns>the next tray to write</returns>
        private int GetNextTrayToWrite()
        {
            // Scans from the start each time, so an earlier tray still waiting, including one in
            // help mode, is chosen before later ones.
            for (int i = 0; i < m_LTrayOrderForWriting.Count; i++)
            {
                if (m_LTrayOrderForWriting[i].m_AnswerState == BkTrayBase.AnswerState.WaitForReco ||
                    m_LTrayOrderForWriting[i].m_AnswerState == BkTrayBase.AnswerState.WaitForRecoHelp)
                {
                    return i;
                }
            }

            // We did write all 
            return m_LTrayOrderForWriting.Count;
        }




        public List<BkTrayBase> GetLTrayOrderForWriting()
        {
            return m_LTrayOrderForWriting;
        }

        /// <summary>
        /// Returns the first draw letter whose m_LinkedTray is the given tray, or null;
        /// OpenForAddition and OpenForSubstraction clear these links.
        /// </summary>
        private BkDrawLetter FindDrawLetterAssociatedToTray(BkTrayBase _Tray)
        {
            for (int i = 0; i < m_ADrawLetter.Length; i++)
            {
                if (m_ADrawLetter[i].m_LinkedTray == _Tray)
                {
                    return m_ADrawLetter[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The shine is updated before recognition so the current tray is highlighted before any
        /// letter is judged; recognitions of the frame are handled in list order.
        /// </summary>
        private void UpdateWriting()
        {
            // You must be able to write on tray before computing any reco
            UpdateShowParticleForWriting();

            if (m_DrawReco.Update())
            {
                for (int i = 0; i < m_DrawReco.m_LRecoInfo.Count; i++)
                {
                    HasFoundLetter(m_DrawReco.m_LRecoInfo[i]);
                }
            }

            // Checks whether the player needs help
            for (int iOrder = 0; iOrder < m_LTrayOrderForWriting.Count; iOrder++)
            {
                BkTrayBase trayWrite = m_LTrayOrderForWriting[iOrder];

                // We have to wait for basket to be ready to open a chest
                bool basketIsReady = BkBasketFunc.m_DoVisualForSayColumnOperation_HasSaidEnd;
                // We didn't answer while correction time arrived
                bool ansedNotorly = trayWrite.m_AnswerState == BkTrayBase.AnswerState.WaitForReco && trayWrite.m_NbFalseAnswer >= 3 && basketIsReady;

                if (ansedNotorly)
                {   // We switch to a 'Help answer' mode
                    trayWrite.m_AnswerState = BkTrayBase.AnswerState.WaitForRecoHelp;

                    // Here the draw letter index follows m_LTrayOrderForWriting; the area is
                    // opened after 0.25 s, on the last line for a chest.
                    if (m_ADrawLetter[iOrder].m_State == BkDrawLetter.State.NotVisible)
                    {   // We have to open the chest
                        if (trayWrite is BkTrayChest)
                        {
                            BkTrayChest trayChest = trayWrite as BkTrayChest;
                            int iLine = m_Level.m_TrayMgr.m_NbLine - 1;
                            m_ADrawLetter[iOrder].StartDrawAreaDelayed(m_Level.m_TrayMgr, trayChest.m_ColumnPower, iLine, 0.25f);
                        }
                        else
                        {
                            m_ADrawLetter[iOrder].StartDrawAreaDelayed(trayWrite as BkTransfo2, 0.25f);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// For subtraction, the letter is refused while the high column's first-line tray is empty
        /// and has not received ten from a carry: a refusal effect and sound play and the transfer
        /// keeps its state.
        /// </summary>
        private void HasFoundGoodLetterOnTransfo(BkTransfo2 transfo, int Value)
        {


            if (CurrentIsAddition())
            {

                CreateCardOnTransfoForAddition(transfo, Value);
            }
            else // CurrentIsSubstraction
            {

                BkTray highTray = m_Level.m_TrayMgr.GetTray(transfo.m_ColumnPowerHigh, 0);

                if (highTray.m_TrayItemMgr.CountNbItem() == 0 && !highTray.m_CarryHasAddedTen)
                {
                    highTray.DoNoNoFx();
                    m_BkSoundMgr.PlaySound("RecoUnknown", 0.4f);
                    return;
                }


                CreateCardOnTransfoForSubtraction(transfo, Value);
            }

            // Once accepted, the transfer is done, its draw letter closes and the next waiting
            // tray becomes current.
            transfo.m_AnswerState = BkTrayBase.AnswerState.Done;

            BkDrawLetter drawLetter = FindDrawLetterAssociatedToTray(transfo);
            if (drawLetter != null)
            {
                drawLetter.Close();
            }

            m_CurrentOrderForWritting = GetNextTrayToWrite();
            if (m_CurrentOrderForWritting >= 0 && m_CurrentOrderForWritting < m_LTrayOrderForWriting.Count)
            {
                BkTrayBase newCurrentTrayWriting = m_LTrayOrderForWriting[m_CurrentOrderForWritting];
                int nbAnswer = transfo.m_NbFalseAnswer;
                // The next tray inherits the error count capped at 1: a transfer answered after 3
                // errors gives 1, after 0 errors gives 0.
                newCurrentTrayWriting.m_NbFalseAnswer = (nbAnswer > 1) ? 1 : nbAnswer;
            }

            UpdateShowParticleForWriting();

            if (m_Option.m_VisuMode == BkOption.VisuMode.ShowCard)
            {
                // We say which number we drawned
                NbrSoundMgr.PlayNumber(BkMathFunc.GetValueOfColumn(transfo.m_ColumnPowerHigh), NbrSoundMgr.Option.WIN, null);
            }
        }



        /// <summary>
        /// Records the letter and card for the column, then recomputes m_AllIsDone over all
        /// columns. When every column is written, VerifyGoodAnswer picks the victory or the defeat
        /// action, so a wrong digit accepted under AcceptError leads to defeat.
        /// </summary>
        private void HasFoundGoodLetterOnChest(BkTrayChest chest, int Value)
        {
            CreateCardOnChest(chest, Value);

            m_LLetterComplete[chest.m_ColumnPower] = true;
            m_LLetterValue[chest.m_ColumnPower] = Value;

            m_AllIsDone = true;
            for (int i = 0; i < GetNbCollumn(); i++)
            {
                if (!m_LLetterComplete[i])
                {
                    m_AllIsDone = false;
                }
            }

            if (m_AllIsDone)
            {   // The level is completed. We may create the action that validates and closes the basket.
                if (VerifyGoodAnswer())
                {
                    CreateVictoryAction();
                }
                else
                {
                    CreateDefeatAction();
                }
            }
            else
            {
                // The spoken feedback happens only in card mode for a tray in WaitForReco, so
                // trays in help mode complete without it. One recognition speaks the value times
                // the column value; several play the cut sound.
                if (m_Option.m_VisuMode == BkOption.VisuMode.ShowCard && chest.m_AnswerState == BkTrayBase.AnswerState.WaitForReco)
                {
                    // We say which number we drawned
                    // Note : if Count is 1 : we write into the 1 case (I mean the last case of this column)
                    if( m_DrawReco.m_LRecoInfo.Count == 1 )
                    {   // To say units, I propose to use the NbrSoundMgr, that handle all units like "un unité" "deux unités"... 
                        NbrSoundMgr.PlayNumber( Value * BkMathFunc.GetValueOfColumn(chest.m_ColumnPower ), NbrSoundMgr.Option.WIN, null );
                    }
                    else // At least 2 elements on one chest
                    {
                        SoundMgr.PlaySoundOnCam("BkSound/cut", 0.4f, false);
                    }
                }
            }

            // The state change, letter close and order advance happen whether or not the level
            // just ended.
            chest.m_AnswerState = BkTrayBase.AnswerState.Done;

            BkDrawLetter drawLetter = FindDrawLetterAssociatedToTray(chest);
            if (drawLetter != null)
            {
                drawLetter.Close();
            }

            m_CurrentOrderForWritting = GetNextTrayToWrite();

            UpdateShowParticleForWriting();
        }

        /// <summary>
        /// The expected value comes from the level for the transfer's low column. A mismatch always
        /// calls AddFalseAnswer, which itself does nothing under AcceptError, so the letter is
        /// dropped without a count.
        /// </summary>
        private void HasFoundLetterInTransfo(BkDrawReco.RecoInfo ri)
        {
            int iColonne = (ri.m_Tray as BkTransfo2).m_ColumnPowerLow;
            int iCost = m_Level.GetGoalTransfo(iColonne, CurrentIsAddition());
            if (ri.m_Value != iCost)
            {
                AddFalseAnswer();
                Debug.Log("Lettre transfo erronée: " + ri.m_Value + "  Au lieu de : 1");
                return;
            }
            HasFoundGoodLetterOnTransfo(ri.m_Tray as BkTransfo2, ri.m_Value);
        }

        /// <summary>
        /// A wrong chest value is refused only when errors are not accepted; otherwise it is
        /// recorded and later judged by VerifyGoodAnswer.
        /// </summary>
        private void HasFoundLetterInChest(BkDrawReco.RecoInfo ri)
        {
            BkTrayChest chest = ri.m_Tray as BkTrayChest;
            if (chest.GetGoalValue() != ri.m_Value && m_Option.m_AcceptError == false)
            {
                AddFalseAnswer();
                return;
            }

            HasFoundGoodLetterOnChest(chest, ri.m_Value);
        }

        /// <summary>
        /// Transfers are tested first and chests second; any other tray gets a log and the
        /// unknown-recognition sound.
        /// </summary>
        private void HasFoundLetter(BkDrawReco.RecoInfo ri)
        {
            if (ri.m_Tray is BkTransfo2)
            {
                HasFoundLetterInTransfo(ri);
                return;
            }

            if (ri.m_Tray is BkTrayChest)
            {
                HasFoundLetterInChest(ri);
                return;
            }

            if (!(ri.m_Tray is BkTrayChest))
            {
                Debug.Log("Lettre dessinée en dehors d'un chest ");
                m_BkSoundMgr.PlaySound("RecoUnknown", 0.2f);
                return;
            }
        }

        /// <summary>
        /// Compares the stored letter with the chest's goal; an unwritten column still holds -1
        /// from PrepareCards and therefore fails.
        /// </summary>
        private bool VerifyGoodAnswerInChest(int _ChestPower)
        {
            int iValue;
            iValue = m_Level.m_TrayMgr.GetChest(_ChestPower).GetGoalValue();
            return (m_LLetterValue[_ChestPower] == iValue);
        }

        /// <summary>
        /// Every column must match; with no TrayMgr the answer counts as wrong.
        /// </summary>
        public bool VerifyGoodAnswer()
        {
            if (m_Level.m_TrayMgr == null)
                return false;

            for (int iColumn = 0; iColumn < m_Level.m_TrayMgr.m_NbColumn; iColumn++)
            {
                if (!VerifyGoodAnswerInChest(iColumn))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Destroys the cards of the previous opening, then sizes the lists for NbColumn columns.
        /// Example: 3 columns give 5 card slots, 5 values set to -1 and 3 completion flags set to
        /// false.
        /// </summary>
        private void PrepareCards(int NbColumn)
        {
            if (m_LTemporaryCard != null)
            {
                for (int i = 0; i < m_LTemporaryCard.Count; i++)
                {
                    if (m_LTemporaryCard[i] != null)
                        GameObject.Destroy(m_LTemporaryCard[i]);
                }
            }

            m_LTemporaryCard = new List<GameObject>(NbColumn * 2 - 1);
            m_LLetterComplete = new List<bool>(NbColumn);
            m_LLetterValue = new List<int>(NbColumn);

            for (int i = 0; i < NbColumn * 2 - 1; i++)
            {
                m_LTemporaryCard.Add(null);
                m_LLetterValue.Add(-1);
            }
            for (int i = 0; i < NbColumn; i++)
            {
                m_LLetterComplete.Add(false);
            }
        }

        public GameObject GetCardOnChest(int Collumn)
        {
            return m_LTemporaryCard[Collumn];
        }

        /// <summary>
        /// Example with 3 columns: the transfer whose low column is 1 uses slot 3 + 1 = 4.
        /// </summary>
        public GameObject GetCardOnTransfo(int CollumnInf)
        {
            return m_LTemporaryCard[GetNbCollumn() + CollumnInf];
        }

        /// <summary>
        /// The card is centred on the chest's outer bounds and enlarged by 41/36 in x and y: a
        /// chest 1.8 units wide gets a card 2.05 units wide.
        /// </summary>
        private GameObject CreateCardOnChest(BkTrayChest chest, int Value)
        {
            chest.SetLetterWritten();

            GameObject card = BkCardMgr.Inst.CreateWhiteCard(Value, GetCurrentModel().GetColor(), true);


            Vector3 min = chest.GetGlobalExternMin();
            Vector3 max = chest.GetGlobalExternMax();


            card.transform.position = (min + max) * 0.5f;

            float fEnlargeCard = 41 / 36.0f;
            card.transform.localScale = new Vector3((max.x - min.x) * fEnlargeCard, (max.y - min.y) * fEnlargeCard, 1);

            m_LTemporaryCard[chest.m_ColumnPower] = card;
            return card;
        }


        /// <summary>
        /// The card starts 3 units lower in z than the transfer and slides left by a third of a
        /// column width with an elastic ease over 0.6 s: a column width of 3 moves it 1 unit.
        /// </summary>
        public void CreateCardOnTransfoForAddition(BkTransfo2 transf, int Value)
        {
            #region CREATE CARD

            Vector3 pos = transf.GetPos();
            pos.z = pos.z - 3;
            GameObject card = transf.CreateCardOnTransfo(GetCurrentModel().GetColor(), pos, Value);

            m_LTemporaryCard[GetNbCollumn() + transf.m_ColumnPowerLow] = card;

            Vector3 target = new Vector3(-m_Level.GetCollumnWidth() / 3, 0, 0);
            var act = new ActionMoveGameObject(card, Ease.ElasticOut, pos + target, 0.6f, null);
            m_ActionMgr.Add(act);

            #endregion CREATE CARD
        }


        /// <summary>
        /// The subtraction transfer is animated by an action on m_ActionMgr; no card slot is filled
        /// here.
        /// </summary>
        public void CreateCardOnTransfoForSubtraction(BkTransfo2 transf, int Value)
        {
            #region CREATE3
            BkActionTransfoSubtraction a = new BkActionTransfoSubtraction(m_Level, transf);
            m_ActionMgr.Add(a);
            #endregion
        }


        public BkCounter GetCurrentCounter()
        {
            return m_Counter;
        }

        /// <summary>
        /// The model lookup result is stored even when null; the drawing colour follows the model
        /// only when both the model and m_DrawReco exist.
        /// </summary>
        public void SetCurrentModel(string _Which)
        {
            m_CurrentModel = BkModelBk.GetModel(_Which);

            if (m_CurrentModel != null && m_DrawReco != null)
            {
                m_DrawReco.m_DrawingColor = m_CurrentModel.GetColor();
            }
        }

        public BkModelBase GetCurrentModel()
        {
            return m_CurrentModel;
        }

        public bool CurrentIsAddition()
        {
            return m_LastOperationWasAddition;
        }

        public void SetIsAddition(bool b)
        {
            m_LastOperationWasAddition = b;
        }

        // Counter addition
        private void ComputeContentForAddition(BkOption.VisuMode _VisuMode)
        {
            // The deal is cleared so that addition never reads a previous subtraction's cost.
            m_DealSubstraction = null;

            BkCounter counter = m_Counter;
            int Nbline = 3;
            int NbColumn = 1;
            // The column count is the number of digits of the sum: 347 gives floor(2.54)+1 = 3
            // columns, while a sum of 0 keeps 1 column. Three lines are always built.
            int nbBascket = counter.GetTotalUnknown() + counter.GetNb();
            if (nbBascket > 0)
            {
                NbColumn = Mathf.FloorToInt(Mathf.Log10(nbBascket)) + 1;
            }

            m_Level.Clear();
            m_Level.Create(NbColumn, Nbline);
            int iLigne = 0;

            m_Level.AddItemInLine(iLigne++, counter.GetNb(), true, true);

            // If the number to be displayed in the top right corner is big, we always display it in final mode
            // because it is too difficult to masochistically assemble lots of cards to complete each bottom chest.
            bool bPutInOrder = true;
            // Card mode or an unknown total of 100 or more puts the whole total on the second
            // line; otherwise the unknowns are given per column.
            if (m_Option.m_VisuMode == BkOption.VisuMode.ShowCard || counter.GetTotalUnknown() >= 100)
            {
                m_Level.AddItemInLine(iLigne++, counter.GetTotalUnknown(), true, bPutInOrder);
            }
            else
            {
                m_Level.AddItemInLine(iLigne++, counter.GetNbUnknownPerColumn(), bPutInOrder);
            }

            // The goal is the sum, matching GetExpectedResult.
            m_Level.SetGoalValue(nbBascket);

            PrepareCards(NbColumn);

            // Runs after the level is rebuilt, so the trays and transfers receive the mode.
            SetVisuMode(_VisuMode);

            m_Level.m_TrayMgr.SetDelayOpening(0.2f);
        }

        // Counter substraction
        private void ComputeContentForSubstraction(BkOption.VisuMode _VisuMode)
        {

            // Needs m_DealSubstraction already set, which OpenForSubstraction does first.
            BkCounter counter = m_Counter;
            int Nbline = 3;
            int NbColumn = 1;


            int nbBascket = counter.GetNb();
            // The columns follow the larger of the two operands: 52 minus 7 gives max 52 and 2
            // columns.
            int maxVal = Mathf.Max(nbBascket, m_DealSubstraction.m_Cost);

            if (maxVal > 0)
            {
                NbColumn = Mathf.FloorToInt(Mathf.Log10(maxVal)) + 1;
            }

            m_Level.Clear();
            m_Level.Create(NbColumn, Nbline);

            m_Level.AddItemInLine(0, counter.GetNb(), true, true);

            // The cost goes on the second line as a negative amount; the goal is the difference,
            // 52 - 7 = 45 in the example.
            m_Level.AddItemInLine(1, -m_DealSubstraction.m_Cost, true, true);

            m_Level.SetGoalValue(nbBascket - m_DealSubstraction.m_Cost);

            PrepareCards(NbColumn);

            SetVisuMode(_VisuMode);

            // Chests open with a 0.5 s delay here, against 0.2 s for addition.
            m_Level.m_TrayMgr.SetDelayOpening(0.5f);
        }

        public int GetOriginalNumberOnFirstLine()
        {
            return m_Counter.GetNb();
        }

        /// <summary>
        /// For subtraction this reads the deal, so it needs a deal set by OpenForSubstraction.
        /// </summary>
        public int GetOriginalNumberOnSecondLine()
        {
            if (CurrentIsAddition())
            {
                return m_Counter.GetTotalUnknown();
            }
            else
            {
                return m_DealSubstraction.m_Cost;
            }
        }

        /// <summary>
        /// Mirrors the goal set in ComputeContent: 12 + 35 = 47 for addition, 52 - 7 = 45 for
        /// subtraction.
        /// </summary>
        public int GetExpectedResult()
        {
            if (CurrentIsAddition())
            {
                return m_Counter.GetNb() + m_Counter.GetTotalUnknown();
            }
            else
            {
                return m_Counter.GetNb() - m_DealSubstraction.m_Cost;
            }
        }

        public BkLevel GetLevel()
        {
            return m_Level;
        }

        /// <summary>
        /// Counts the true completion flags, including columns pre-filled with 0 by
        /// OpenForSubstraction in card mode.
        /// </summary>
        private int GetNbLetterDrawned()
        {
            int iResult = 0;

            for (int i = 0; i < m_LLetterComplete.Count; i++)
            {
                if (m_LLetterComplete[i])
                {
                    iResult++;
                }
            }

            return iResult;
        }

        public Vector3 GetPosition()
        {
            return gameObject.transform.position;
        }

        public Vector3 GetSize()
        {
            return m_Background.transform.localScale;
        }

        /// <summary>
        /// Reads the TrayMgr directly, so it needs a level that has been built.
        /// </summary>
        public int GetNbCollumn()
        {
            return m_Level.m_TrayMgr.m_NbColumn;
        }

        public void AskToOpen()
        {
            m_IsAskedToOpen = true;
            m_TimeAskedToOpen = Time.time;
        }

        /// <summary>
        /// Example: asked at time 10, this is true at time 14 and at time 16 only if the basket is
        /// open.
        /// </summary>
        public bool IsOpenOrAskedToOpen()
        {
            if (m_IsAskedToOpen && Time.time < m_TimeAskedToOpen + 5)
            {
                return true;
            }
            return m_IsOpen;
        }

        /// <summary>
        /// Example: opened at time 20.0, it reports false at 20.3 and true at 20.6.
        /// </summary>
        public bool IsOpen()
        {
            return m_IsOpen && Time.time > m_LastTimeOpening + 0.5f;
        }

        /// <summary>
        /// Closing ends every draw letter and clears recognition at once, so partial drawings are
        /// lost.
        /// </summary>
        public void Close()
        {
            m_BkSoundMgr.PlaySound("BasketClose", 0.3f);

            m_IsOpen = false;
            m_IsClosing = true;

            ComputeTargetPos(m_IsOpen);


            for (int i = 0; i < m_ADrawLetter.Length; i++)
            {
                m_ADrawLetter[i].Close();
            }

            m_DrawReco.Clear();

            // The close runs two branches in parallel: a 0.5 s slide to the closed x, and a series
            // that waits 0.4 s, hides the background, calls the close callback if one existed when
            // Close ran, and finally clears m_IsClosing.
            m_ActClose = new ActionParallel();
            m_ActCurve = new BkActionInterpolateCurve(m_Curve, transform.localPosition.x, m_TargetBackgroundPos.x, 0.5f, null);


            // Only x is animated; y and z keep their current values.
            m_ActCurve.m_UpdateValue += (() =>
            {
                Vector3 pos = transform.localPosition;
                pos.x = m_ActCurve.GetValue();
                transform.localPosition = pos;
            });
            m_ActClose.AddAction(m_ActCurve);

            var serieAct = new ActionSerie();
            serieAct.AddAction(new ActionWait(0.4f));
            var hideBackgroundAct = new ActionDelegate();
            hideBackgroundAct.StartActionEvent += new System.Action(() => { ShowBackround(false); });
            serieAct.AddAction(hideBackgroundAct);

            if (m_Option.m_CallBackOnClose != null)
            {
                var handleCloseAct = new ActionDelegate();
                handleCloseAct.StartActionEvent += new System.Action(() => { m_Option.m_CallBackOnClose(); });
                serieAct.AddAction(handleCloseAct);
            }

            var updateStatesAct = new ActionDelegate();
            updateStatesAct.StartActionEvent += new System.Action(() => { m_IsClosing = false; });
            serieAct.AddAction(updateStatesAct);

            m_ActClose.AddAction(serieAct);

            m_ActionMgr.Add(m_ActClose);

            // The close button and basket sprites hide immediately rather than at the end of the
            // animation.
            if (m_ButtonCloseBasket)
            {
                m_ButtonCloseBasket.SetActive(false);
            }

            m_SpriteNotOKBasket.SetActive(false);
            m_SpriteOKBasket.SetActive(false);
        }


        /// <summary>
        /// Shared by both open paths and needs the content computed first, because it reads
        /// m_Level.m_TrayMgr and calls PrepareOrderOfAnswer.
        /// </summary>
        public void Open_LL()
        {
            m_BkSoundMgr.PlaySound("BasketOpen", 0.3f);

            m_AllIsDone = false;

            m_WasOpenOnce = m_IsOpen = true;
            m_IsAskedToOpen = false;

            ComputeTargetPos(m_IsOpen);

            m_LastTimeOpening = Time.time;

            for (int i = 0; i < m_ADrawLetter.Length; i++)
            {
                // Drawing areas reappear one at a time when UpdateDrawing or UpdateWriting starts
                // them.
                m_ADrawLetter[i].HideDrawArea(); // Hide Draw Area for now --> make a draw appear only when necessary
            }

            // Removes the minus bubbles of a previous subtraction; Unity destroys them at the end
            // of the frame.
            if (m_SignNegSubstract != null)
            {   // Effacement des soustractions dans la bulle
                foreach (BkItemBase bi in m_SignNegSubstract.GetComponentsInChildren<BkItemBase>())
                {
                    GameObject.Destroy(bi.gameObject);
                }
            }

            // Without slot boxes, both the chest trays and the transfer row are hidden.
            if (!m_Option.m_ShowSlotBox)
            {   // Effacement de tous les caisses et des rangées du dessous (les cases qui reçoivent les transferts)
                m_Level.m_TrayMgr.HideSlotBoxes();
                m_Level.m_TransfoMgr.HideSlotBoxes();
            }

            // Called with elapsed 0 so that every item starts at the beginning of its movement
            // before the animation runs.
            FX_BasketMove(0, 1.0f);

            if (m_ActClose != null)
            {
                // Opening during a close aborts that close, so its delayed hide and callback never
                // run. The closing flag is cleared here instead.
                m_ActClose.Abort();
                m_ActClose = null;
                m_IsClosing = false;
            }

            ShowBackround(true);

            m_SpriteOKBasket.SetActive(false);
            m_SpriteNotOKBasket.SetActive(false);

            // Drops every queued action, such as a final or deal action from the last opening,
            // before the opening animation is queued.
            m_ActionMgr.Clear();

            if (m_ActionBubbleGoToBasket != null)
            {
                m_ActionBubbleGoToBasket.HideBubble();
            }

            var parallel = new ActionParallel();


            // For subtraction with the bubble option, a bubble carrying the cost starts from the
            // touch position in world space and runs in parallel with everything else, which first
            // waits 1 s.
            if (!m_LastOperationWasAddition && m_Option.m_ShowBubbleMinusGoToBasket)
            {
                // The bubble has to go to the position of the touch, and tell the amount given to us

                // First clic position
                Vector3 firstClicPos = GetMyTouchPosition();
                // World pos
                firstClicPos = UnityEngine.Camera.main.ScreenToWorldPoint(firstClicPos);

                // Creation of the action
                m_ActionBubbleGoToBasket = new BkActionBubbleGoToBasket(m_DealSubstraction.m_Cost, 
                                                                        GetCurrentModel().GetColor(), 
                                                                        m_Counter,
                                                                        firstClicPos);
                parallel.AddAction(m_ActionBubbleGoToBasket);
            }


            var serieAct = new ActionSerie();


            if (!m_LastOperationWasAddition && m_Option.m_ShowBubbleMinusGoToBasket)
            {
                serieAct.AddAction(new ActionWait(1.0f));
            }


            var parallelAct = new ActionParallel();


            // The slide runs 0.5 s from the current x to the open x, using the simple curve for
            // subtraction.
            AnimationCurve curveUsed = (m_LastOperationWasAddition) ? m_Curve : m_CurveSimple;
            m_ActCurve = new BkActionInterpolateCurve(curveUsed, transform.localPosition.x, m_TargetBackgroundPos.x, 0.5f, null);


            m_ActCurve.m_UpdateValue += (() =>
            {
                Vector3 pos = transform.localPosition;
                pos.x = m_ActCurve.GetValue();
                transform.localPosition = pos;
            });


            // After 0.2 s, the FX delegate passes the seconds since opening to FX_BasketMove with
            // a 1.6 s base duration.
            var serieOtherAct = new ActionSerie();

            serieOtherAct.AddAction(new ActionWait(0.2f));

            var fxAct = new ActionDelegate();
            fxAct.DoActionEvent += () => FX_BasketMove(Time.time - m_LastTimeOpening, 1.6f);
            serieOtherAct.AddAction(fxAct);

            // We add the subtraction action only if we did a substraction
            if (!m_LastOperationWasAddition)
            {
                // Creation of the action of minus sign appearance
                var serieActSubstract = new ActionSerie();

                serieActSubstract.AddAction(new ActionWait(0.7f));
                serieActSubstract.AddAction(new BkActionShowSubtract(this));
                serieActSubstract.AddAction(fxAct);

                parallelAct.AddAction(serieActSubstract);
            }

            parallelAct.AddAction(m_ActCurve);
            parallelAct.AddAction(serieOtherAct);

            serieAct.AddAction(parallelAct);
            parallel.AddAction(serieAct);

            m_ActionMgr.Add(parallel);

            // Runs after the trays exist, so the writing lists reflect the new level.
            PrepareOrderOfAnswer();

            if (m_ButtonCloseBasket)
            {

                m_ButtonCloseBasket.SetActive(m_Option.m_ShowButtonClose);


                // The close button sits 0.4 units inside the background's right edge: a width of
                // 18.88 gives x = 9.04.
                Vector3 pos = m_ButtonCloseBasket.transform.localPosition;
                pos.x = m_Background.transform.localScale.x * 0.5f;

                pos.x -= 0.4f;

                m_ButtonCloseBasket.transform.localPosition = pos;
            }
        }

        /// <summary> Prépare m_LTrayWritingEnable, 
        /// m_LTrayOrderForWriting et 
        /// m_CurrentOrderForWritting
        /// </summary>
        private void PrepareOrderOfAnswer()     
        {
            // Only writable trays are reset to WaitForReco with no errors, and the order restarts
            // at position 0.
            m_LTrayWritingEnable = BkBasketFunc.ComputeAllWritingEnable(this);
            m_LTrayOrderForWriting = BkBasketFunc.ComputeOrderOfAnswer(this);

            // Préparation des trays pour l'écriture
            for (int i = 0; i < m_LTrayWritingEnable.Count; i++)
            {
                m_LTrayWritingEnable[i].m_AnswerState = BkTrayBase.AnswerState.WaitForReco;
                m_LTrayWritingEnable[i].m_NbFalseAnswer = 0;
            }

            m_CurrentOrderForWritting = 0;
        }

        /// <summary> Hide or show the background </summary>
        /// <param name="_b">Hide or show</param>
        private void ShowBackround(bool _b)
        {
            // Toggles the basket's collider, the background's renderer and collider, and every
            // child renderer except the one named ButtonSwitchMode, which keeps its state.
            GetComponent<Collider>().enabled = _b;

            m_Background.GetComponent<MeshRenderer>().enabled = _b;
            m_Background.GetComponent<Collider>().enabled = _b;

            MeshRenderer[] allMesh = m_Background.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < allMesh.Length; i++)
            {
                if (allMesh[i].name != "ButtonSwitchMode")
                {
                    allMesh[i].enabled = _b;
                }
            }

            // On hide, the chest of column 0 is hidden too, once a TrayMgr exists.
            if (!_b && m_Level != null && m_Level.m_TrayMgr != null)
            {
                BkTrayChest chest = m_Level.m_TrayMgr.GetChest(0);
                if (chest != null)
                {
                    chest.HideChest();
                }
            }
        }

        public void OpenForAddition(BkOption _Option)
        {
            // Order matters: options first, then links cleared, operation flag set, content built,
            // and only then Open_LL, which reads all of them.
            m_Option = _Option;


            for (int i = 0; i < m_ANumberDrawMgr.Length; i++)
            {
                m_ADrawLetter[i].m_LinkedTray = null;
            }

            m_LastOperationWasAddition = true;

            ComputeContentForAddition(m_Option.m_VisuMode);
            Open_LL();





            m_SignNegSubstract.SetActive(false);
            m_SignPlus.SetActive(true);

            Vector3 LocalPosPlus = m_SignPlus.transform.localPosition;
            // Example: aspect 1.333 gives x = -3.62, and aspect 1.7775 gives about -5.38.
            LocalPosPlus.x = -3.62f - 1.76f * (UnityEngine.Camera.main.aspect - 1.333f) / 0.4444778f;


            m_SignPlus.transform.localPosition = LocalPosPlus;


            for (int i = 0; i < m_ACaisseSubstract.Length; i++)
            {
                m_ACaisseSubstract[i].SetActive(false);
            }
        }

        public void OpenForSubstraction(BkOption _Option, BkDeal _Deal)
        {
            // The content is built and the boxes are placed before Open_LL, which reads both the
            // level and the deal.
            m_Option = _Option;


            for (int i = 0; i < m_ANumberDrawMgr.Length; i++)
            {
                m_ADrawLetter[i].m_LinkedTray = null;
            }

            m_LastOperationWasAddition = false;

            m_DealSubstraction = _Deal;
            m_HasDoneActionDeal = false;

            ComputeContentForSubstraction(m_Option.m_VisuMode);

            m_SignNegSubstract.SetActive(true);
            // The minus sign object stays active for its bubbles even when its own and its
            // bubble's sprites are hidden.
            m_SignNegSubstract.GetComponent<SpriteRenderer>().enabled = m_Option.m_ShowBubbleMinus;
            m_SignNegSubstractBubble.GetComponent<SpriteRenderer>().enabled = m_Option.m_ShowBubbleMinus;
            m_SignPlus.SetActive(false);


            Vector3 LocalPosMinus = m_SignNegSubstract.transform.localPosition;
            LocalPosMinus.x = -3.62f - 1.76f * (UnityEngine.Camera.main.aspect - 1.333f) / 0.4444778f;
            m_SignNegSubstract.transform.localPosition = LocalPosMinus;
 

            for (int i = 0; i < m_ACaisseSubstract.Length; i++)
            {
                // Only as many boxes as columns are shown, and only with ShowPlateMinus.
                bool bWithVal = (i < m_Level.m_TrayMgr.m_NbColumn);
                bWithVal = bWithVal && m_Option.m_ShowPlateMinus;
                m_ACaisseSubstract[i].SetActive(bWithVal);

                if (bWithVal)
                {
                    int CaissePos = 1;
                    // The box with the action, the one on the top
                    BkTray tray = m_Level.m_TrayMgr.GetTray(i, CaissePos);
                    Vector3 max = tray.GetLocalExternMax();
                    Vector3 min = tray.GetLocalExternMin();
                    Vector3 pos = (max + min) / 2;
                    pos.z = m_SubstractionBullStartingPos.z; // So far, all boxes are at the same position. If we change this, we must use the z value of the current column.
                    m_ACaisseSubstract[i].transform.localPosition = pos;

                    // Resize subtraction item to fit inside wheel
                    Vector3 sizeItem = m_ACaisseSubstract[i].GetComponent<SpriteRenderer>().sprite.bounds.size; // it gives the object default size

                    // This evaluation is based on a wheel with an exterior size of 1 (unit)
                    float trayMinSize = Mathf.Min(max.x - min.x, max.y - min.y);
                    float maxItemSide = Mathf.Max(sizeItem.x, sizeItem.y); // This is kinda previewing how the image will be rotated (min one becomes max)
                    // The larger sprite side is fitted to the smaller tray side: a 1.2 by 1.0 tray
                    // and a 2 by 1 sprite give a scale of 0.5.
                    Vector3 newScaleItem = new Vector3(trayMinSize / maxItemSide, trayMinSize / maxItemSide, 1);

                    m_ACaisseSubstract[i].transform.localScale = newScaleItem;

                    // When a substraction occurs, the content of each chest is revealed immediately
                    tray.m_GO.SetActive(false);
                }
            }

            Open_LL();

            // In card mode, columns above the number of digits of the goal are marked complete
            // with 0. Example: 3 columns and goal 45 mark column 2; a goal of 0 marks every column
            // but 0.
            if (_Option.m_VisuMode == BkOption.VisuMode.ShowCard)
            {
                // We directly completed chest, so we delete on the left :
                int nbUnknown = GetTotalGoalValue();
                int numberOfNotCompletedChest = (nbUnknown != 0) ? (int)System.Math.Log10(nbUnknown) + 1 : 1;
                
                for (int i = m_Level.m_TrayMgr.m_NbColumn - 1; i > numberOfNotCompletedChest - 1; i--)
                {
                    m_LLetterComplete[i] = true;
                    m_LLetterValue[i] = 0;
                }
            }
        }



        /// <summary>
        /// Adds each chest's goal times its power of ten: goals 5, 4 and 0 give 5 + 40 + 0 = 45.
        /// </summary>
        public int GetTotalGoalValue()
        {
            int result = 0;

            for (int i = 0; i < m_Level.m_TrayMgr.m_NbColumn; i++)
            {
                result += m_Level.m_TrayMgr.GetChest(i).GetGoalValue() * (int)Mathf.Pow(10, i);
            }

            return result;
        }

        public void ComputeTargetPos(bool _IsOpen)
        {
            SetTargetPos(_IsOpen);
        }



        private float ComputeScreenWidth()
        {
            return UnityEngine.Camera.main.orthographicSize * UnityEngine.Camera.main.aspect * 2;
        }

        /// <summary>
        /// Example with screen width 16, background scale x 18.88 and extra 4: open x = -(16 -
        /// 18.88)/2 - 4 + 0.5 = -2.06, closed x = -8 + 1.5 - 9.44 = -15.94.
        /// </summary>
        private void SetTargetPos(bool _IsOpen)
        {
            float fDeltaUp = 0.0f;


            if (_IsOpen)
            {
                m_TargetBackgroundPos = new Vector3(-(ComputeScreenWidth() - m_TargetBackgroundScale.x) / 2 - m_ExtraOnLeft + 0.5f, fDeltaUp, 0);
            }
            else
            {
                m_TargetBackgroundPos = new Vector3(-ComputeScreenWidth() * 0.5f + 1.5f, fDeltaUp, 0);
                m_TargetBackgroundPos.x -= m_TargetBackgroundScale.x * 0.5f;
            }

            m_TargetBackgroundPos.z = 0;
        }


        /// <summary>
        /// The win callback from the current options is handed to the final action.
        /// </summary>
        private void CreateVictoryAction()
        {
            ActionBase act = new BkActionFinal2(this, m_Option.m_CallBackOnWin);

            m_ActionMgr.Add(act);
        }

        private void CreateDefeatAction()
        {
            ActionBase act = new BkActionFinalError(this);

            m_ActionMgr.Add(act);
        }

        /// <summary>
        /// Does nothing when the column has no card; otherwise a clone of the OK or NotOK sprite,
        /// chosen by VerifyGoodAnswerInChest, is parented to the card, offset to its lower right
        /// and 1 unit in front, and bounces if it has BkAutoBounce.
        /// </summary>
        public void ShowSpriteValidationOnCollumn(int _collumn)
        {
            if (_collumn >= m_LTemporaryCard.Count || m_LTemporaryCard[_collumn] == null)
            {
                return;
            }

            GameObject spriteValidation;
            if (VerifyGoodAnswerInChest(_collumn))
            {
                spriteValidation = GameObject.Instantiate(m_SpriteOK);
            }
            else
            {
                spriteValidation = GameObject.Instantiate(m_SpriteNotOK);
            }

            spriteValidation.SetActive(true);
            spriteValidation.transform.parent = m_LTemporaryCard[_collumn].transform;

            spriteValidation.transform.localPosition = new Vector3(0.25f, -0.25f, -1.0f);

            // Creation of Bounce effect
            BkAutoBounce autoBounce = spriteValidation.gameObject.GetComponent<BkAutoBounce>();
            if (autoBounce)
            {
                autoBounce.StartBounce();
            }
        }

        /// <summary>
        /// Unlike the chest variant, the caller decides the result through _isOK.
        /// </summary>
        public void ShowSpriteValidationOnTransfo(int _collumn, bool _isOK)
        {
            if (_collumn >= m_LTemporaryCard.Count || GetCardOnTransfo(_collumn) == null)
            {
                return;
            }

            GameObject spriteValidation;
            if (_isOK)
            {
                spriteValidation = GameObject.Instantiate(m_SpriteOK);
            }
            else
            {
                spriteValidation = GameObject.Instantiate(m_SpriteNotOK);
            }

            spriteValidation.SetActive(true);
            spriteValidation.transform.parent = GetCardOnTransfo(_collumn).transform;

            spriteValidation.transform.localPosition = new Vector3(0.25f, -0.25f, -1.0f);

            // Creation of Bounce effect
            BkAutoBounce autoBounce = spriteValidation.gameObject.GetComponent<BkAutoBounce>();
            if (autoBounce)
            {
                autoBounce.StartBounce();
            }
        }

        /// <summary>
        /// Ignored while closing or closed, so a late final action cannot show it on a hidden
        /// basket.
        /// </summary>
        public void ShowSpriteOKOnBasket()
        {
            if (m_IsClosing || !m_IsOpen)
            {
                return;
            }

            m_SpriteOKBasket.SetActive(true);

            // Creation of Bounce effect
            BkAutoBounce autoBounce = m_SpriteOKBasket.gameObject.GetComponent<BkAutoBounce>();
            if (autoBounce)
            {
                autoBounce.StartBounce();
            }
        }

        public void ShowSpriteNotOKOnBasket()
        {
            if (m_IsClosing || !m_IsOpen)
            {
                return;
            }

            m_SpriteNotOKBasket.SetActive(true);

            // Creation of Bounce effect
            BkAutoBounce autoBounce = m_SpriteNotOKBasket.gameObject.GetComponent<BkAutoBounce>();
            if (autoBounce)
            {
                autoBounce.StartBounce();
            }
        }

        private void CreateActionDoDeal()
        {
            ActionBase act = new BkActionDealComplete(this);
            m_ActionMgr.Add(act);
        }

        /// <summary>
        /// Once everything is written, no touch is active and no action is queued, the column under
        /// the mouse pointer has its operation spoken, starting from writing position 0.
        /// </summary>
        private void UpdateSaySolution()
        {
            if(m_AllIsDone && 
               m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.None && 
               m_ActionMgr.GetNbAction() == 0)
            {
                Vector2 vPosTouch = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
                BkTray t = m_Level.m_TrayMgr.FindTray_ReturnNull(vPosTouch);

                if (t != null)
                {
                    BkBasketFunc.SayColumnOperation(this, t.m_ColumnPower, m_LTrayOrderForWriting, 0, true);
                }
            }
        }




        /// <summary>
        /// Renvoie true si cela n'a pas encore fini
        /// Il faut penser à reappeler tant que ce n'est pas fini, avec l'addition du dt
        /// </summary>
        /// <param name="dt"></param>
        public bool FX_BasketMove(float dt, float duration)
        {
            // Returns true while any item is still moving. Each item has its own duration,
            // duration + ((i*7)%13)*0.1: with 1.6, item 1 takes 2.3 s and item 2 takes 1.7 s.
            bool bStillOne = false;
            for (int numC = 0; numC < m_Level.m_TrayMgr.m_NbColumn; numC++)
            {
                for (int numL = 0; numL < m_Level.m_TrayMgr.m_NbLine; numL++)
                {
                    BkTray t = m_Level.m_TrayMgr.GetTray(numC, numL);
                    int nb = t.m_TrayItemMgr.CountNbItem();
                    for (int i = 0; i < nb; i++)
                    {

                        float fTime = duration + i * 7 % 13 * 0.1f;
                        // Progress is clamped to 1, and any item below 1 marks the effect
                        // unfinished.
                        float progress = dt / fTime;
                        if (progress > 1)
                        {
                            progress = 1;
                        }
                        else
                        {
                            bStillOne = true;
                        }


                        float Y = Interpolation.Interpolate(1, 0, progress, 1, Ease.ElasticOut);

                        // The eased value, going from 1 to 0, is scaled by 8 before being passed
                        // to the item.
                        t.m_TrayItemMgr.GetItem(i).FX_BasketMove(Y * 8);
                    }
                }
            }
            return bStillOne;
        }
    }
}
