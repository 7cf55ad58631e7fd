/*
 * Runs a coin machine. Coins dropped on m_CoinsSpot are destroyed and their values are added to a
 * running total shown on a counter. Compute turns that total into new coins, which are animated
 * out one after another. Compute_LL is the step subclasses override to decide what to pay out;
 * they pass the result to EjectAll, which queues animations on m_ActMgr. Update must tick m_ActMgr
 * for anything to move. m_CanDrop gates input, m_Levier is disabled while a payout runs, and Clear
 * drops queued animations and their temporary holders.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using VALROVIA.Core;
using TalreLin.School.Activities.Square100Blitz_Quiz.Scripts;
using TalreLin.School.Core.Valuables.Scripts;

namespace TalreLin.School.Core.Tools.MoneyMachine
{
    public class MoneyMachineBase : MonoBehaviour, IValuable, IUnitable, ITaggeable
    {
        /// <summary>
        /// Zenject instantiator used for every spawned coin, so injected fields on the coin prefab
        /// are filled; subclasses also use it to spawn goods.
        /// </summary>
        [Inject] protected  IInstantiator instantiator;

        #region Variable

        [SerializeField] private CartonCompteur m_CptCtr;
        [SerializeField] private GameObject m_CptrScreen;
        [SerializeField] private GameObject m_CptrText;

        /// <summary>
        /// When true, RefreshCompteur also pushes the rounded displayed value to m_CptCtr;
        /// SwitchCptr toggles it together with which display objects are active.
        /// </summary>
        private bool m_ModeMontessori = false;
        [SerializeField] protected CoinsSpot m_CoinsSpot;
        /// <summary>
        /// Running total of inserted value; Reset sets it back to zero after each Compute.
        /// </summary>
        protected float m_CurrentValue = 0f;

        [SerializeField] protected BoxCollider m_ScreenCol;
        [SerializeField] protected TextMesh m_Compteur;
        [SerializeField] protected Levier.Levier m_Levier;
        [SerializeField] protected GameObject m_OutputSpot;

        [SerializeField] public ValuableCoins m_CoinsPrefab;

        protected bool m_CanDrop = true;

        /// <summary>
        /// Size of each full coin the base Compute_LL pays out; OutputSwitch sets it through
        /// SetOutput.
        /// </summary>
        [SerializeField] protected float m_Output = 100f;
        /// <summary>
        /// Runs queued actions such as blinks and eject sequences; it only advances when Update
        /// calls it.
        /// </summary>
        protected ActionMgr m_ActMgr = new ActionMgr();

        [SerializeField] protected GameObject m_SpwanPos;
        /// <summary>
        /// Temporary parent objects, one per ejected coin, kept so that Clear can destroy any that
        /// are still in flight.
        /// </summary>
        private List<GameObject> m_LGoEjectTmp = new List<GameObject>();

        /// <summary>
        /// Raised once per ejected object as its flight starts, together with m_EvtEject.
        /// </summary>
        public Action<GameObject> m_OnEject;
        public Action<float> m_OnInsertCoins;

        public EventFloat m_EvtInsertCoins;
        public EventGO m_EvtEject;

        /// <summary>
        /// Optional transforms: m_InputBug is applied to each inserted coin value before it is
        /// added, and m_OutputBug to the total before it is split into coins.
        /// </summary>
        public Func<float, float> m_InputBug;
        public Func<float, float> m_OutputBug;

        [SerializeField] protected Renderer m_RndYeux;
        [SerializeField] protected Texture2D m_Yeux0;
        [SerializeField] protected Texture2D m_Yeux1;
        [SerializeField] protected Texture2D m_Yeux2;

        [SerializeField] protected BoxCollider m_BornBox;
        protected int decimalPrecision;

        public int DecimalPrecision { get => decimalPrecision; set => decimalPrecision = value; }

        #endregion Variable

        #region Property

        public float Value { get { return m_CurrentValue; } }
        /// <summary>
        /// Mathf.RoundToInt rounds halves to the even integer, so a total of 2.5 gives 2 and 3.5
        /// gives 4.
        /// </summary>
        public int IntValue { get { return Mathf.RoundToInt(m_CurrentValue); } }

        #endregion Property

        #region Method

        #region Public method

        /// <summary>
        /// Used by OnDrop for every insertion, so the display is redrawn after each coin.
        /// </summary>
        public void SetValue(float _value, float _valueMax = 1000)
        {
            m_CurrentValue = _value;
            RefreshCompteur();
        }

        public string GetUnit()
        {
            return "";
        }

        public virtual void SetMoney(ValuableCoins _vCn)
        {
            m_CoinsPrefab = _vCn;
        }

        /// <summary>
        /// Display factor: the counter, the OutputSwitch label and the Montessori counter show
        /// values multiplied by it. Totals and payouts stay in unscaled units.
        /// </summary>
        public float m_Fct = 1f;

        public List<string> GetLTags()
        {
            // A single tag holding the current total as text.
            return new List<string>() { m_CurrentValue.ToString() };
        }

        public void Cligne()
        {
            // Queues the blink on m_ActMgr; it plays only while Update ticks the manager.
            m_ActMgr.Add(ActYeux());
        }
        /// <summary>
        /// Builds a 0.4 s eye sequence: texture m_Yeux2, then m_Yeux1, m_Yeux0, m_Yeux1 and back to
        /// m_Yeux2, with a 0.1 s wait between each of the five steps.
        /// </summary>
        protected ActionBase ActYeux()
        {
            ActionSerie actClign = new ActionSerie();

            ActionDelegate actYeuxOuvert = new ActionDelegate();
            actYeuxOuvert.StartActionEvent += () =>
            {
                m_RndYeux.GetMat().mainTexture = m_Yeux2;
            };
            ActionDelegate actYeuxFerme =  new ActionDelegate();
            actYeuxFerme.StartActionEvent += () =>
            {
                m_RndYeux.GetMat().mainTexture = m_Yeux1;
            };
            ActionDelegate actYeuxMi =  new ActionDelegate();
            actYeuxMi.StartActionEvent += () =>
            {
                m_RndYeux.GetMat().mainTexture = m_Yeux0;
            };

            actClign.AddAction(actYeuxOuvert);
            actClign.AddAction(new ActionWait(.1f));

            actClign.AddAction(actYeuxFerme);
            actClign.AddAction(new ActionWait(.1f));

            actClign.AddAction(actYeuxMi);
            actClign.AddAction(new ActionWait(.1f));

            actClign.AddAction(actYeuxFerme);
            actClign.AddAction(new ActionWait(.1f));

            actClign.AddAction(actYeuxOuvert);

            return actClign;
        }


        #endregion
        #region Compute

        private void Start()
        {
            m_ActMgr.Start();
            // Coins reported by m_CoinsSpot reach the total only through OnDrop.
            m_CoinsSpot.m_OnCompute += OnDrop;
        }

        public void SetOutput(float _Value)
        {
            m_Output = _Value;
        }

        /// <summary>
        /// Disables drops and the lever and lets Compute_LL queue the payout. Reset then zeroes the
        /// total at once, which also sets m_CanDrop back to true while coins are still animating.
        /// Only the lever waits until the final step of EjectAll re-enables it.
        /// </summary>
        public void Compute()
        {
            m_CanDrop = false;
            m_Levier.SetIsActivated(false);
            Compute_LL();
            Reset();
        }
        protected virtual void Compute_LL()
        {
            // Works on a copy, so m_OutputBug changes what is paid out without changing the stored
            // total.
            float val = m_CurrentValue;
            if (m_OutputBug != null)
                val = m_OutputBug(val);

            // NbrV returns how many full m_Output coins to make and, through ref, leaves val as
            // what is left; any leftover above zero becomes one more coin below.
            int nbr = AppUtils.NbrV(ref val, m_Output);
            List<ValuableCoins> lCoins = new List<ValuableCoins>();

            for (int i = 0; i < nbr; i++)
                lCoins.Add(CreateCoins_LL(m_Output));

            // The leftover coin is offered to Split; when it breaks into several pieces, the
            // original is destroyed and the pieces are ejected instead.
            if (val > 0)
            {
                ValuableCoins vlCoins = CreateCoins_LL(val);
                List<ValuableCoins> lvCns = vlCoins.Split();
                if (lvCns.Count > 1)
                {
                    Destroy(vlCoins.gameObject);
                    lCoins.AddRange(lvCns);
                }
                else
                    lCoins.Add(vlCoins);
            }

            List<GameObject> lGo = lCoins.ToGameObject();
            EjectAll(lGo);
        }

        /// <summary>
        /// Shows m_Yeux1 at once and plays all ejections. Only after the whole group ends does it
        /// re-enable the lever, set it off and show m_Yeux2.
        /// </summary>
        protected virtual void EjectAll(List<GameObject> _lGo)
        {
            ActionSerie actSer = new ActionSerie();

            #region Montessori

            m_RndYeux.GetMat().mainTexture = m_Yeux1;

            #endregion Montessori

            actSer.AddAction(ActEjectAll(_lGo));

            #region Montessori

            Action actOuverture = () =>
            {
                m_Levier.SetIsActivated(true);
                m_Levier.SetIsOn(false);

                m_RndYeux.GetMat().mainTexture = m_Yeux2;
            };

            #endregion Montessori

            actSer.AddAction(actOuverture);

            m_ActMgr.Add(actSer);
        }

        /// <summary>
        /// Each object starts after i*0.075 s, so four coins start at 0, 0.075, 0.15 and 0.225 s.
        /// Box colliders are disabled up front, so no coin has an active box collider during its
        /// flight; ActEjectGo's last step turns them back on.
        /// </summary>
        protected virtual ActionBase ActEjectAll(List<GameObject> _lGo)
        {
            ActionParallel actPar = new ActionParallel();
            for (int i = 0; i < _lGo.Count; i++)
            {
                GameObject go = _lGo[i];
                go.ApplyAll<BoxCollider>(bx => bx.enabled = false);
                ActionSerie actSerEx = new ActionSerie();
                actSerEx.AddAction(new ActionWait(i * .075f));
                actSerEx.AddAction(ActEjectGo(go));
                actPar.AddAction(actSerEx);
            }
            return actPar;
        }

        protected virtual void Eject(ValuableCoins _coins)
        {
            Eject(_coins.gameObject);
        }

        /// <summary>
        /// Notifies listeners of an ejected object; the eject animation calls it when each flight
        /// starts, not when the object lands.
        /// </summary>
        protected void Eject(GameObject _go)
        {
            if (m_OnEject != null)
                m_OnEject(_go);
            if (m_EvtEject != null)
                m_EvtEject.Invoke(_go);
        }

        /// <summary>
        /// Moves the object through a temporary "Eject" holder parented to the machine. The holder
        /// travels from the output spot (in machine space, with z forced to 2) to the spawn point
        /// while scaling from 0.1 to 1, both over 0.35 s with BackOut easing. Then the object is
        /// unparented and the holder is destroyed.
        /// </summary>
        private ActionBase ActEjectGo(GameObject _go)
        {
            ActionSerie actSer = new ActionSerie();

            Vector3 start = transform.InverseTransformPoint(m_OutputSpot.transform.position);
            start.z = 2f;
            Vector3 end = transform.InverseTransformPoint(m_SpwanPos.transform.position);

            ActionDelegate actCha = new ActionDelegate();
            actCha.StartActionEvent += () =>
            {
                // Sound and listener notification happen at the start of the flight.
                SoundMgr.PlaySoundOnCam("Sounds/coin_touch", .5f, false);
                Eject(_go);
            };

            GameObject GO = new GameObject("Eject");
            GO.transform.parent = transform;
            // Tracked so that Clear can destroy holders whose sequence was cleared before actFin
            // ran; destroying a holder also destroys the coin parented under it.
            m_LGoEjectTmp.Add(GO);
            _go.transform.parent = GO.transform;
            _go.transform.position = Vector3.zero;
            GO.transform.localPosition = start;
            GO.transform.localScale = Vector3.one * .1f;

            ActionInterpolateVec3 ActIntPos = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.BackOut, start, end,.35f, null);
            ActIntPos.m_UpdateValue += () =>
            {
                GO.transform.localPosition = ActIntPos.GetValue();
            };

            ActionInterpolateVec3 ActIntScl = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.BackOut, Vector3.one * .1f, Vector3.one, .35f, null);
            ActIntScl.m_UpdateValue += () =>
            {
                GO.transform.localScale = ActIntScl.GetValue();
            };

            ActionParallel actPar = new ActionParallel();
            actPar.AddAction(ActIntPos);
            actPar.AddAction(ActIntScl);

            ActionDelegate actFin = new ActionDelegate();
            actFin.StartActionEvent += () =>
            {
                _go.transform.parent = null;
                Destroy(GO);

                // Restores the colliders that ActEjectAll disabled.
                _go.gameObject.ApplyAll<BoxCollider>(bx => bx.enabled = true);
            };

            actSer.AddAction(actCha);
            actSer.AddAction(actPar);
            actSer.AddAction(actFin);

            return actSer;
        }

        /// <summary>
        /// Creates a coin and reports it through Eject right away, without the flight animation.
        /// </summary>
        protected ValuableCoins CreateCoins(float _value)
        {
            ValuableCoins vlCoins = CreateCoins_LL(_value);

            Eject(vlCoins);
            return vlCoins;
        }

        /// <summary>
        /// Every coin starts at m_SpwanPos; if m_BornBox is set, the coin's Dragable gets it as its
        /// bound box.
        /// </summary>
        protected ValuableCoins CreateCoins_LL(float _value)
        {
            ValuableCoins vlCoins = instantiator.InstantiatePrefabForComponent<ValuableCoins>(m_CoinsPrefab);
            vlCoins.SetValue(_value, 1000);
            vlCoins.transform.position = m_SpwanPos.transform.position;

            if (m_BornBox != null)
            {
                Dragable drg = vlCoins.gameObject.GetComponentRecu<Dragable>();
                if (drg != null)
                    drg.m_BornBox = m_BornBox;
            }
            return vlCoins;
        }

        #region Reset

        /// <summary>
        /// Zeroes the total and allows drops again; the lever state is left as it is.
        /// </summary>
        public virtual void Reset()
        {
            m_CurrentValue = 0;
            RefreshCompteur();
            m_CanDrop = true;
        }

        /// <summary>
        /// Stops all queued actions, destroys the temporary eject holders and puts the lever back
        /// to enabled and off, so a payout interrupted here leaves the lever usable.
        /// </summary>
        public void Clear()
        {
            Reset();
            m_ActMgr.Clear();
            m_LGoEjectTmp.Clean();
            m_LGoEjectTmp.ApplyFunc(go => Destroy(go));
            m_LGoEjectTmp.Clear();
            m_Levier.SetIsActivated(true);
            m_Levier.SetIsOn(false);
        }

        #endregion Reset
        /// <summary>
        /// Ignored while m_CanDrop is false, so coins dropped then are neither destroyed nor
        /// counted.
        /// </summary>
        protected void OnDrop(ValuableCoins _vlb)
        {
            if (m_CanDrop)
            {
                SoundMgr.PlaySoundOnCam("Sounds/caisseEnregistreuse", .5f, false);

                // The value is read before the coin object is destroyed.
                float coinValue = _vlb.Value;
                Destroy(_vlb.gameObject);

                if (m_InputBug != null)
                    coinValue = m_InputBug(coinValue);

                // The sum goes through decimal. The conversion from float keeps about seven
                // significant digits, so 0.1 plus 0.2 is added as 0.1m + 0.2m = 0.3m and then
                // converted back.
                float total = (float)((decimal)m_CurrentValue + (decimal)coinValue);
                SetValue(total);

                // Listeners get the new total, not the value of the inserted coin.
                if (m_OnInsertCoins != null)
                    m_OnInsertCoins(Value);

                if (m_EvtInsertCoins != null)
                    m_EvtInsertCoins.Invoke(Value);
            }
        }

        #region Other

        /// <summary>
        /// Counter text is the total times m_Fct; for example, 2.5 with m_Fct 10 shows 25. Packer
        /// then fits the text into m_ScreenCol at z -0.2, and in Montessori mode m_CptCtr gets the
        /// same figure rounded.
        /// </summary>
        protected virtual void RefreshCompteur()
        {
            m_Compteur.text = (m_CurrentValue * m_Fct).ToString();
            new Packer(m_ScreenCol) { m_ZPos = -.2f }.Pack_LL(m_Compteur.gameObject);
            if(m_CptCtr != null && m_ModeMontessori)
            {
                m_CptCtr.SetValue(Mathf.RoundToInt(m_CurrentValue * m_Fct));
            }
        }

        protected void Update()
        {
            m_ActMgr.Update();
        }
        #endregion Other
        #endregion Compute

        /// <summary>
        /// Switches between the Montessori counter and the screen with its text, then redraws so
        /// the display now shown is current.
        /// </summary>
        public void SwitchCptr()
        {
            m_ModeMontessori = !m_ModeMontessori;
            m_CptCtr.gameObject.SetActive(m_ModeMontessori);
            m_CptrScreen.SetActive(!m_ModeMontessori);
            m_CptrText.SetActive(!m_ModeMontessori);
            RefreshCompteur();
        }

        #endregion Method
    }
}
