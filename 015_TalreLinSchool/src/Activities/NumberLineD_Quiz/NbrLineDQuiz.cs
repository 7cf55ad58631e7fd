/*
 * Quiz in which the player drags numbered cards onto a number line and drops each one on the slot
 * matching its value. ComputeConfig clears the previous round, deals cards and optional hidden
 * stars, and sets the line range and zoom limits. Each frame, UpdateInternal runs LinkCard, which
 * tracks the dragged card and draws a guide line while the card is close enough to the line. On
 * release, FillNbrline routes to ComputeWin or ComputeLoose, which queue action series on
 * actionManager. The shared flag m_NbrLine.m_IsFilling blocks further input until a series ends.
 * The round completes once m_LCard is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using TalreLin.School.Core.Tools;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Tools.NbrLineD;
using TalreLin.School.Core.Tools.NbrLine;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Core.TagIcons;
using Random = UnityEngine.Random;
using TalreLin.School.Utilities.Zoom;

namespace TalreLin.School.Activities.NumberLineD_Quiz
{
	public class NbrLineDQuiz : ActivityQuizController<NumberLineDQuizConfig>
	{
		/// <summary>
		/// Largest vertical distance, in world units, between the dragged card and
		/// linkTargetTransform at which a drop is accepted and the guide line is shown.
		/// </summary>
		[SerializeField] private float linkMaxDistance = 6;

		//==================================================
		//  PUBLIC VARIABLES
		//==================================================

		public int   m_Value = 1;   // Nouvelle valeur de la boite

		//==================================================
		//  PRIVATE VARIABLES
		//==================================================

		// Paramètre du lien
		[SerializeField] private LineRenderer linkLine;
		[SerializeField] private Transform linkTargetTransform;
		private bool canLink;

		[Inject] private MultiTouchMgr m_TchMgr = null;  // Touch Mgr

		// Carte
		private CardNbrLine 				m_CurrentCard = null;
		/// <summary>
		/// One GameObject per correctly placed value; a later correct card with the same value
		/// replaces it in ComputeWin.
		/// </summary>
		private Dictionary<int, GameObject> m_DCard = new Dictionary<int, GameObject>();
		/// <summary>
		/// Cards still to be placed. ComputeWin removes a card at the end of its series, and an
		/// empty list ends the round in UpdateInternal.
		/// </summary>
		private List<CardNbrLine>           m_LCard = new List<CardNbrLine>();
		/// <summary>
		/// Hidden stars keyed by card value; a card whose own star is hidden scores only while an
		/// entry for its value exists here.
		/// </summary>
		private Dictionary<int,GameObject>  m_DStar = new Dictionary<int, GameObject>();

		// Nbr line
		[SerializeField] private NbrLine	m_NbrLine 	   = null;
		public   TouchZoom					m_CamZoomer    = null;

		// Zoom clavier et touche
		[SerializeField] private ZoomGOKB    m_ZoomKB    = null;
		[SerializeField] private TouchZoomGO m_ZoomTouch = null;

		[SerializeField] private CardNbrLine m_CdLinePrefab 	= null;
		[SerializeField] private GameObject  m_ObjToCreate = null;

		// Instance
		[SerializeField] private GameObject m_RootCard    = null;		// Recipiant Card
		[Inject] IInstantiator instantiator = null;

		// Gestion des tags
		[Inject] private TagIconBundle 		   m_TgBk      = null;
		
		// Gestion des étoiles
		private int m_ErrorCount = 0;
		/// <summary>
		/// Number of wrong drops tolerated per round; the next one triggers WrongAnswer and locks
		/// the star bar, so 2 means the third mistake.
		/// </summary>
		[SerializeField] private int m_ErrorMax = 2;
		[SerializeField] private GameObject m_StarPrefab = null;

		// Bourse
		[Inject] private ValueableBk        m_VlBk      = null;
		[SerializeField] private BoxCollider  m_BxPack     = null;
		[SerializeField] private GameObject  m_Tag			= null;
		[SerializeField] private RendererAnchor m_RATag		= null;

		//==================================================
		//  HANDLE CARD
		//==================================================
		
		// Créer une carte
		private CardNbrLine CreateCard(int _value)
		{
			// The prefab is created through the injector so that its injected dependencies are
			// filled.
			CardNbrLine cd = instantiator.InstantiatePrefabForComponent<CardNbrLine>(m_CdLinePrefab);
   			// Copies the current m_ObjToCreate, so ComputeConfig must set that field to the chosen
   			// representation before each call.
   			cd.m_ObjToCreate = m_ObjToCreate;			// Suport à créer en 3 dimension

			// Obtenir la valeur
			cd.SetValue(_value, 1000.0f);
			cd.transform.position = Vector3.zero;

			return cd;
		}

		//==================================================
		//  CREATE TASK
		//==================================================
		
		// Créer des taches
		override public void ComputeConfig(NumberLineDQuizConfig config)
		{
			base.ComputeConfig(config);

			// Pending win or lose series from the previous round are dropped before their cards
			// are destroyed below.
			actionManager.Clear();

			// Supprimer les cartes dejà existantes
			m_LCard.Clean();
			m_LCard.ApplyFunc(c => { Destroy(c.gameObject); });
			m_LCard.Clear();

			// Destroy all previous star
			foreach(int idx in m_DStar.Keys)
				Destroy(m_DStar[idx]);
			m_DStar.Clear();

			// Obtenir les choix possible de représentation
			List<string> lRep = AppUtils.SplitText(config.LRep, separators);

			// Obtenir la liste des cartes
			int nMax = Random.Range(config.CardMin, config.CardMax+1);
			

			// Obtenir liste d'int
			List<int> lInt = AppUtils.CreateIntList(config.RangeMin, config.RangeMax);
			// Caps the card count at the number of candidate values in RangeMin..RangeMax.
			nMax = Mathf.Min(nMax, lInt.Count);

			int maxSou=0;

			var lvlbSous = lRep.Select(rep => m_VlBk.GetElement(rep))
							   .Select(go => go.GetComponent<ValuableSoustraction>())
							   .Where(vlbsub => vlbsub != null).ToList();

			maxSou = lvlbSous.Count == 0 ? 0 : lvlbSous.Select(vlbsub => vlbsub.m_Base)
													   .Select(value=> Mathf.RoundToInt(value)).Max();

			// Rounds up to the next multiple of 10: RangeMax 23 with maxSou 0 gives (22/10+1)*10 =
			// 30, and RangeMax 20 gives 20. Any result above 50, such as 45+10 giving 60, becomes
			// 100.
			int maxNbr = ((config.RangeMax+maxSou -1)/10+1)*10;
			if (maxNbr > 50)
				maxNbr = 100;

			// Range de NbrLine
			m_NbrLine.SetRange(new Vector2(0, maxNbr));

			// Creer les cartes
			for (int i=0; i<nMax; i++)
			{
				int    nbr = lInt.GetElt(true);
				string rep = lRep.GetElt(false);

				// Must come before CreateCard, which copies this field into the new card.
				m_ObjToCreate = m_VlBk.GetElement(rep);

				// Créer une carte
				m_LCard.Add(CreateCard(nbr));

				// Créer une étoile cachée
				int seuilhasStar = 5;
				// Random.Range(0,11) yields 0..10. A threshold of 12 (Mode 0) never passes, 0
				// (Mode 2) always passes, and 5 passes for 6 of 11 draws.
				if (config.Mode == 0)
					seuilhasStar = 12;
				else if (config.Mode == 2)
					seuilhasStar = 0;

				if (Random.Range(0,11)  >= seuilhasStar)
				{
					m_LCard[i].ShowStar(false);
					GameObject go = instantiator.InstantiatePrefab(m_StarPrefab);
					go.transform.localScale = Vector3.one*0.4f;
					// Value n is looked up at index n-1 for both the box and the slot. The star is
					// pulled 0.1 toward the camera so it is drawn in front of the slot.
					Box10NbrLine l_Bx = m_NbrLine.GetBxFromValue(nbr-1);
					go.transform.parent = l_Bx.transform;
					Vector3 pos = l_Bx.GetSlot(nbr-1).transform.position;
					pos.z-=0.1f;
					go.transform.position = pos;
					m_DStar.Add(nbr,go);
				}
			}

			// Appliquer une variation de taille
			m_LCard.ApplyFunc(c => c.transform.localScale *= 0.8f);

			// Lays the cards out inside m_BxPack without filling or shrinking them, with colliders
			// scaled by 1.1.
			new Packer(m_BxPack)
							{
								m_AllowFill   = false,
								m_AllowReduce = false,
								m_SclCol	  = 1.1f
							}.Pack(m_LCard.ToGameObject());

			// Démarrer le zoomer
			if (config.ZoomAtStart)
			{
				Vector3 scale = new Vector3(3,3,1);

				float sizeMax = maxNbr;
				if (sizeMax > config.SizeMaxForZoom)
					sizeMax = config.SizeMaxForZoom;

				// Shrinks the line so the visible range fits: sizeMax 100 gives 3/10.2 ≈ 0.29, 30
				// gives 3/3.2 ≈ 0.94, and 10 or less keeps 3.
				if (sizeMax > 10)
					scale.x = scale.y = 3/((sizeMax+2)/10);

				m_NbrLine.transform.localScale = scale;
			}

			// Fixer le zoom souris et touche
			if (m_ZoomKB != null || m_ZoomTouch != null)
			{
				// The minimum zoom uses the same formula with SizeMaxForZoom, so the user can zoom
				// out to about the scale that fits that many units.
				float sizeMax = config.SizeMaxForZoom;
				float min = 3/((sizeMax+2)/10);
				
				if (m_ZoomKB != null)
					m_ZoomKB.SetScaleMin(min);

				if (m_ZoomTouch != null)
					m_ZoomTouch.SetScaleMin(min);
			}

			ShowTenText(config.ShowTens);

			// Re-arms the one-time completion step for the new round.
			AddStepHasBeenCalled = false;
		}

		//==================================================
		//  UPDATE
		//==================================================

		// Mise à jour
		override protected void UpdateInternal()
		{
			base.UpdateInternal();

			// The flag keeps AddStep from firing on every frame while the list stays empty. The
			// error count and star bar are reset for the next round.
			if (!AddStepHasBeenCalled && m_LCard.Count == 0)
			{
				AddStepHasBeenCalled = true;
				progressionController.AddStep(m_NextStep);

				m_ErrorCount = 0;
				m_StarBar.Unlock();
			}

			LinkCard ();
		}

		//==================================================
		//  HANDLE CARD
		//==================================================

		void LinkCard()
		{
			// No card can be picked or dropped while a win or lose animation holds the line.
			if (m_NbrLine.m_IsFilling)
				return;

			if (m_CurrentCard == null)
			{
				// A card is picked only on the press itself, and only when the touched root passes
				// the GetComponentRecu check for a CardNbrLine.
				if (m_TchMgr.CurrentState == MultiTouchMgr.TouchState.ClickDown)
				{
					if (m_TchMgr.CurrentTouchable != null && m_TchMgr.CurrentTouchable.GetRoot().gameObject.GetComponentRecu<CardNbrLine>() != null)
					{
						m_CurrentCard = m_TchMgr.CurrentTouchable.GetRoot().gameObject.GetComponent<CardNbrLine>();
					}
				}
			}
			else
			{
				// Only the vertical gap counts, so a card held anywhere along the line's length
				// can link.
				float distFromTarget = Mathf.Abs(linkTargetTransform.position.y - m_CurrentCard.transform.position.y);
				canLink = distFromTarget < linkMaxDistance;
				// A null touchable is treated as release. A drop outside the link distance leaves
				// the card where it is and changes no state.
				if (m_TchMgr.CurrentTouchable == null) // The player released
				{
					if (canLink)
						FillNbrline(m_CurrentCard);

					canLink = false;
					m_CurrentCard = null;
				}
			}

			ComputeLink();
		}

		private void ComputeLink() {

			// Toggles the guide line only when its state differs, and draws nothing else unless
			// linking is possible.
			if (linkLine.gameObject.activeSelf != canLink)
			{
				linkLine.gameObject.SetActive(canLink);
			}
			if (!canLink)
				return;

			var cardPosition = m_CurrentCard.transform.position;

			var linkToSpotIndex = m_NbrLine.GetValueFromWorldPos(cardPosition);
			// The value under the card is clamped to 1..Range(), so a card past either end points
			// at the first or last slot.
			linkToSpotIndex = Mathf.Clamp(linkToSpotIndex, 1, m_NbrLine.Range());

			var linkToPosition = m_NbrLine.GetSlot(linkToSpotIndex).transform.position;


			// Endpoints are written only when they change.
			if(linkLine.GetPosition(0) != cardPosition) {
				linkLine.SetPosition(0, cardPosition);
			}
			if (linkLine.GetPosition(1) != linkToPosition)
			{
				linkLine.SetPosition(1, linkToPosition);
			}
		}

		// Remplir NbrLine en fonction de la carte
		void FillNbrline(CardNbrLine _card)
		{
			int  valCd   = _card.IntValue;
			// Uses the same clamped slot as the guide line, so the answer is judged where the line
			// pointed.
			int  spot = Mathf.Clamp(m_NbrLine.GetValueFromWorldPos(_card.transform.position), 1, m_NbrLine.Range());
			bool isVal   = valCd == spot;

			// A card with a hidden star must also match a star still present in m_DStar, and
			// ComputeWin removes that star once it is used.
			if (!_card.StarIsVisible)
				isVal &= m_DStar.ContainsKey(valCd);

			if (isVal) 	// Cas ou la valeur est la bonne
				ComputeWin();
			else	   	// Cas ou la valeur est mauvaise
				ComputeLoose(valCd,spot);
		}

		// Ne pass AddStep 2 fois !
		private bool AddStepHasBeenCalled = false;

		// Le resultat est faux
		void ComputeLoose(int _value, int _spot)
		{
			// Initial position
			Vector3 inPos = m_CurrentCard.transform.position;
			// The rejected card returns to its own x and z but at a fixed height of 2.5.
			inPos.y = 2.5f;
			m_CurrentCard.transform.parent = m_RootCard.transform;

			// Création de l'action serie
			ActionSerie ActRefus = new ActionSerie();
			// Wrong-drop sequence: lock input, move the card to the slot it was dropped on, wait,
			// show the tag at that slot, carry the card to slot 0, count up to its value, send it
			// back, then hide the tag and unlock.
			ActRefus.AddAction(()=> m_NbrLine.m_IsFilling = true);
			ActRefus.AddAction(ActCardInNbrLine(m_CurrentCard, _spot));
			ActRefus.AddAction(new ActionWait(0.5f));
			// The tag and start-slot steps are given as a method with its argument, not as a built
			// action.
			ActRefus.AddAction(new ActionInsertActionArg<int>(ActDspTag, _spot));
			ActRefus.AddAction(new ActionInsertActionArg<CardNbrLine>(ActCdToStart, m_CurrentCard));

			// En fonction de la valeur que l'on trouve sur le bas de la carte
			// Se déplace sur NbrLine
			ActRefus.AddAction(ActFillNbrLine(m_CurrentCard));

			// Retourne à sa place
			ActRefus.AddAction(new ActionInsertActionArg<GameObject, Vector3> (ActRejectCard, m_CurrentCard.gameObject, inPos));
			ActRefus.AddAction(() => {m_Tag.SetActive(false); m_NbrLine.m_IsFilling = false;});

			// Jouer une action en fonction du nombre d'erreur
			if (++m_ErrorCount > m_ErrorMax)
				ActRefus.AddAction(() => { WrongAnswer(); m_StarBar.Lock(); });
			else
				TrackError();

			actionManager.Add(ActRefus);
		}

		// Ajouter action tag
		private ActionBase ActDspTag(int _spot)
		{
			// Créer l'action serie
			ActionSerie ActSerie = new ActionSerie();

			// Afficher le tag puis monter le tag avec une animation d'échelle
			m_Tag.SetActive(true);
			// The tag starts at zero scale and grows to full size over 0.75 s. The renderer anchor
			// is recomputed every frame as it grows.
			m_Tag.transform.localScale = Vector3.zero;
			m_Tag.transform.parent = m_NbrLine.GetBxFromValue(_spot).transform;

			Vector3 EndPos = m_NbrLine.GetBxFromValue(_spot-1).GetSlot(_spot-1).transform.localPosition;
			// Places the tag 0.8 local units below the slot.
			EndPos.y-=0.8f;
			m_Tag.transform.localPosition = EndPos;

			ActionInterpolateVec3 ActIntScl = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadInOut, Vector3.zero, Vector3.one, 0.75f);

			ActIntScl.m_UpdateValue += ()=> { m_Tag.transform.localScale = ActIntScl.GetValue(); m_RATag.Compute(); };

			ActSerie.AddAction(ActIntScl);

			return ActSerie;
		}

		// Action au debut de WIN
		private ActionBase ActCdToStart(CardNbrLine _cd)
		{
			// Créer l'action serie
			ActionSerie ActStart = new ActionSerie();

			// Moves into slot 0's box space, one unit nearer the camera than its start. The final
			// delegate pushes it back by 1 in z.
			_cd.transform.parent = m_NbrLine.GetBxFromValue(0).transform;
	

			Vector3 StartPos = _cd.transform.localPosition;
			StartPos.z-=1;
			Vector3 EndPos = m_NbrLine.GetBxFromValue(0).GetSlot(0).transform.localPosition;
			EndPos.z-=1;
			// Travel time grows with distance at 0.075 s per unit, so 20 units takes 1.5 s.
			float duration = Vector3.Distance(StartPos, EndPos)*0.075f;

			_cd.transform.localPosition = StartPos;

			// Scale to normal
			ActionInterpolateVec3 ActIntScl = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadInOut, _cd.transform.localScale, Vector3.one, 0.35f);
			ActIntScl.m_UpdateValue += ()=> { _cd.transform.localScale = ActIntScl.GetValue();};

			// Push position
			ActionInterpolateVec3 ActIntPos = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadInOut, StartPos, EndPos, duration);
			ActIntPos.m_UpdateValue += ()=> { _cd.transform.localPosition = ActIntPos.GetValue();};

			ActionInterpolateVec3 ActIntScl2 = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadOut, Vector3.one, Vector3.one*0.175f, 0.35f);
			ActIntScl2.m_UpdateValue += ()=> { _cd.transform.localScale = ActIntScl2.GetValue();};
			ActionDelegate actDel = new ActionDelegate();
			actDel.StartActionEvent+= ()=> { _cd.transform.localPosition = EndPos+new Vector3(0,0,1);};


			// Runs in order: grow to unit scale, slide to slot 0, then shrink to 0.175.
			ActStart.AddAction(ActIntScl);
			ActStart.AddAction(ActIntPos);
			ActStart.AddAction(ActIntScl2);
			ActStart.AddAction(actDel);

			return ActStart;
		}

		// Remplit et vide NbrLine
		private ActionBase ActFillNbrLine(CardNbrLine _cd)
		{
			// Créer l'action serie
			ActionSerie ActSerie = new ActionSerie();

			int nbr = _cd.IntValue;

			// The line is rewound and given the card's unit label before counting starts.
			ActSerie.AddAction(m_NbrLine.ComputeActRewind());
			ActionDelegate actUnit = new ActionDelegate();
			actUnit.StartActionEvent += ()=>{m_NbrLine.SetUnitName(m_TgBk.GetElement(_cd.GetUnit()));};
			ActSerie.AddAction(actUnit);

			for (int i=0; i<nbr; i++)
			{
				int val=i+1;
				// Waits 0.05 s per step and 0.25 s before steps 6, 11 and so on. Counting to 7
				// takes five 0.05 waits, one 0.25 and one 0.05, or 0.55 s.
				ActSerie.AddAction(new ActionWait(i>0 && i%5==0 ? 0.25f : 0.05f));
				ActionDelegate actVal = new ActionDelegate();
				// Each step plays a tick sound and fills the line from 0 to the current value.
				actVal.StartActionEvent += ()=>{SoundMgr.PlaySoundOnCam("Sounds/chtonk2",0.4f,false);m_NbrLine.SetValueRange(0,val);};
				ActSerie.AddAction(actVal);
			}


			ActSerie.AddAction(new ActionWait(1));
			// After a one-second pause the boxes are cleared and the range reset to empty.
			ActSerie.AddAction(()=>{m_NbrLine.ClearBoxs();m_NbrLine.SetValueRange(0,0);});

			return ActSerie;
		}

		// Rejete la carte
		private ActionBase ActRejectCard(GameObject _go, Vector3 _pos)
		{
			_go.transform.parent = null;

			// Créer l'action serie
			ActionSerie ActRFServ = new ActionSerie();

			// Paramètre
			Vector3 StartPos = _go.transform.position;
			Vector3 EndPos = _pos;

			// Read after detaching, so the start scale is the card's world scale.
			Vector3 StartScl = _go.transform.lossyScale;
			Vector3 EndScl   = Vector3.one*0.8f;


			// The error display and sound fire when this series starts, before the card moves.
			ActRFServ.AddAction(()=> {errorNotifier.DisplayError(); SoundMgr.PlaySoundOnCam("Sounds/chtonk2",0.4f,false);_go.transform.parent=null;});

			ActionInterpolateVec3 ActIntPos = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadInOut, StartPos, EndPos, 0.35f);
			ActIntPos.m_UpdateValue+= ()=> {_go.transform.position = ActIntPos.GetValue();};

			ActionInterpolateVec3 ActIntScl = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadInOut, StartScl, EndScl, 0.35f);
			ActIntScl.m_UpdateValue+= ()=> {_go.transform.localScale = ActIntScl.GetValue();};

			// Parallele action
			ActionParallel ActionPara = new ActionParallel();
			// Position and scale animate together over 0.35 s, ending at the given world point and
			// at 0.8 scale.
			ActionPara.AddAction(ActIntPos);
			ActionPara.AddAction(ActIntScl);
			ActRFServ.AddAction(ActionPara);

			ActRFServ.AddAction(()=>_go.transform.parent = null);

			return ActRFServ;
		}
	
		// Le resultat est bon
		private void ComputeWin()
		{
			int Value    = m_CurrentCard.IntValue;

			// Déplacer les éléments qui doivent etre déplacer
			m_Tag.transform.parent = null;
			// Removing the colliders stops the card from being touched again while the win plays.
			m_CurrentCard.gameObject.DestroyAll<BoxCollider>();
			m_CurrentCard.transform.parent = m_RootCard.transform;


			// Generer les fonctions
			GameObject Card = m_CurrentCard.gameObject;
			CardNbrLine Cd	= m_CurrentCard;

			// Créer l'action
			ActionSerie WinActSerie = new ActionSerie();
			WinActSerie.AddAction(()=> m_NbrLine.m_IsFilling = true);

			// Créer l'étoile
			GameObject rewardStar=instantiator.InstantiatePrefab(m_StarPrefab);
			rewardStar.transform.position = new Vector3(0,0,-5);
			rewardStar.transform.localScale = Vector3.one*4;
			rewardStar.SetActive(false);
 
			// La carte est a sa place
			WinActSerie.AddAction(ActCardInNbrLine(m_CurrentCard, Value));
			// En fonction de si l'on a l'étoile ou pas
			if (!m_CurrentCard.StarIsVisible)
			{
			// Supprimer l'étoile panel si elle existe
			WinActSerie.AddAction(()=> {if (m_DStar.ContainsKey(Value)) {Destroy(m_DStar[Value]);m_DStar.Remove(Value);}});
			}

			// Gerer le dictionnaire de carte
			if (m_DCard.ContainsKey(Value))
			{
				GameObject Go = m_CurrentCard.gameObject;
				// The swap is deferred until the series reaches this step, so the earlier object
				// stays visible until then.
				WinActSerie.AddAction(()=> {Destroy(m_DCard[Value]); m_DCard[Value] = Go;});
			}
			else
			{
				m_DCard.Add(Value,m_CurrentCard.gameObject);
			}
 
			// Lance l'action
			WinActSerie.AddAction(new ActionInsertActionArg<CardNbrLine,GameObject>(ActStartWin,m_CurrentCard, rewardStar));


			// Action de fin !
			WinActSerie.AddAction(()=> {m_LCard.Remove(Cd); m_NbrLine.m_IsFilling = false; Destroy(Card);});


			// Ajouter l'action à la liste
			actionManager.Add(WinActSerie);
		}

		// Carte dans la NbrLine
		private ActionBase ActCardInNbrLine(CardNbrLine _cd, int _value)
		{
			ActionSerie ActCNbrServi = new ActionSerie();
			// The card is moved into its box immediately, so both positions are expressed in that
			// box's local space.
			GameObject goBox = m_NbrLine.GetBxFromValue(_value).gameObject;
			_cd.transform.parent = goBox.transform;

			// Reads m_CurrentCard rather than _cd; both callers pass m_CurrentCard.
			Vector3 StartPos = goBox.transform.InverseTransformPoint(m_CurrentCard.transform.position);
			Vector3 EndPos = goBox.transform.InverseTransformPoint(m_NbrLine.GetSlot(_value).transform.position);
			Vector3 startScale = _cd.transform.localScale;
			// The card ends at the same 0.175 scale used in the slot-0 animation.
			Vector3 endScale = Vector3.one * 0.175f;

			// Position to Nbr line
			ActionInterpolateVec3 ActIntPos = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadOut, StartPos, EndPos, 0.35f);
			ActIntPos.m_UpdateValue += ()=> { _cd.transform.localPosition = ActIntPos.GetValue();};
			ActionInterpolateVec3 ActIntScl = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.QuadOut,   startScale, endScale, 0.35f);
			ActIntScl.m_UpdateValue += ()=> { _cd.transform.localScale = ActIntScl.GetValue();};
			ActionParallel actPrl = new ActionParallel();
			actPrl.AddAction(ActIntPos);
			actPrl.AddAction(ActIntScl);
			
			ActCNbrServi.AddAction(actPrl);

			return ActCNbrServi;
		}

		// Lancer action
		private ActionBase ActStartWin(CardNbrLine _cd, GameObject _star)
		{
			ActionCardStar ActStS = new ActionCardStar(_cd, _star);
			return ActStS;
		}

		//==================================================
		//  TEXT
		//==================================================
		
		// Afficher les dizaines en texte
		public void ShowTenText(bool _value)
		{
			
			// Forwards the flag to every box on the line.
			for (int i=0; i<m_NbrLine.m_LBox.Count; i++)
			{
				m_NbrLine.m_LBox[i].ShowTenText(_value);
			}
		}

		//==================================================
		//  END
		//==================================================
	}
}
