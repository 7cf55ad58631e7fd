/*
 * Runs a quiz in which a wall of fixed width is built two bricks per stage. Bricks waiting on the
 * Grue are dropped onto the wall one at a time, and touching a deck card adds a brick with the
 * card's value. ComputeConfig resets every part and queues the first drop. When a stage fills,
 * NewStage checks whether its values add up to the wall width and pops a full-width brick if they
 * do, then drops the next brick. Meanwhile the camera climbs at a speed that eases toward a
 * maximum.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Core.Tools.Card.Scripts;

namespace TalreLin.School.Activities.NoomCarpet_Quiz
{
    public class CarpetQuizGame : ActivityQuizController<NoomCarpetQuizConfig>
    {
        /* Editor References */
        #region EDITOR REF

        [SerializeField] private CarpetWall m_Wall = null;
        [SerializeField] private Grue m_Grue = null;
        [global::Zenject.Inject] private ValueableBk m_VlbBK = null;
        public ValuableBase m_VlbPrfeabWall = null;
        [SerializeField] private CardDeck m_CDeck = null;
        [SerializeField] private Camera m_Cam = null;
        [SerializeField] private Renderer m_BricPrefab = null;
        public List<ValuableBase> m_LVlbPrefab = new List<ValuableBase>();

        #endregion



        /// <summary>
        /// Each touched card becomes a new wall brick carrying the card's integer value.
        /// </summary>
        private void DeckTouch( ValuableBase _Vlb )
		{
			int Value = _Vlb.IntValue;
			ValuableBase VlbWall = instantiator.InstantiatePrefabForComponent<ValuableBase>( m_VlbPrfeabWall );
			VlbWall.SetValue( Value, 1000F );
			m_Wall.AddBrics( VlbWall );
		}

		public float m_CamSpeed;
		private float m_WallTimeStart;

		private float m_CamSpeedMax = 0.5F;


		private void Update()
		{
            // m_CamSpeed holds this frame's rise in world units, not a rate.
            m_CamSpeed = CalculCamSpeed() * Time.deltaTime;
			m_Cam.transform.position += new Vector3( 0, m_CamSpeed, 0 );

			actionManager.Update();
		}

		private float CalculCamSpeed()
		{
			// Eases from 0 toward m_CamSpeedMax with a 40 s time constant, reaching about 63% of
			// the maximum after 40 s and about 95% after 120 s.
			return m_CamSpeedMax * (1 - Mathf.Exp( -(Time.time - m_WallTimeStart) / 40F ));
		}

		private void AddBricsToGrue()
		{
			ValuableBase ImportedPrefab = AppUtils.GetElt( m_LVlbPrefab );
			ValuableBase VlbGrue = instantiator.InstantiatePrefabForComponent<ValuableBase>( ImportedPrefab );
			/* Values Computing */
			int ValuePrec = 0;
			// The new value must differ from the last brick queued on the Grue; with no bricks the
			// comparison uses 0, which the range never yields.
			if( m_Grue.LBrics.Count > 0 )
			{
				ValuePrec = m_Grue.LBrics[m_Grue.LBrics.Count - 1].IntValue;
			}
			// Integer Random.Range excludes its maximum, so values lie in 1 to Width - 2, e.g.
			// 1..8 for width 10.
			int ValueNew = UnityEngine.Random.Range( 1, m_Wall.Width - 1 );
			while( ValueNew == ValuePrec )
			{
				ValueNew = UnityEngine.Random.Range( 1, m_Wall.Width - 1 );
			}

			VlbGrue.SetValue( ValueNew, 1000F );
			m_Grue.AddBrics( VlbGrue );
		}

		private ActionBase NewBlocOnWall()
		{
			// Coord / Rot
			ValuableBase Vlb = m_Grue.LBrics[0];
			// Takes the oldest queued brick at index 0. Its start pose is captured before the wall
			// moves it, the wall pose is read back afterwards, and the start pose is restored so
			// the animation runs from the Grue to the wall.
			Quaternion QuatInit = Vlb.transform.rotation;
			Vector3 PosInit = Vlb.transform.position + new Vector3( 0, 0, -2 );

			// ChangeParent + Remove // Update Position
			m_Wall.AddBrics( Vlb );
			m_Grue.LBrics.Remove( Vlb );

			Vector3 PosEnd = Vlb.transform.position + new Vector3( 0, 0, -2 );
			Vlb.transform.rotation = QuatInit;
			Vlb.transform.position = PosInit;

			/* Anim */
			ActionParallel ActPar = new ActionParallel();
			// Rot
			ActionInterpolate ActIntRot = new ActionInterpolate( VALROVIA.Core.Math.Ease.Linear, QuatInit.eulerAngles.z, -90F, 0.2F );
			// The tilt reaches -90 in 0.2 s while the position eases in over 1 s in parallel.
			ActIntRot.m_UpdateValue += () => { AppUtils.SetZRot( Vlb.gameObject, ActIntRot.GetValue() ); };
			// Position
			ActionInterpolateVec3 ActIntPos = new ActionInterpolateVec3( VALROVIA.Core.Math.Ease.QuadIn, PosInit, PosEnd, 1 );
			ActIntPos.m_UpdateValue += () => { Vlb.transform.position = ActIntPos.GetValue(); };
			// Parallel
			ActPar.AddAction( ActIntRot );
			ActPar.AddAction( ActIntPos );

			ActionSerie ActSer = new ActionSerie();
			// FinalTest
			ActionDelegate ActDel = new ActionDelegate();
			// Runs only after both animations finish; queuing a new brick and re-enabling the deck
			// keep the loop going.
			ActDel.StartActionEvent += () =>
			{
				// LastComputing

				// On Set position local pour que la position en x soit bonne
				Vector3 Pos = Vlb.transform.localPosition;
				Pos.z = 0;
				Vlb.transform.localPosition = Pos;

				AddBricsToGrue();
				m_CDeck.SetActive( true );
			};
			// Serie
			ActSer.AddAction( ActPar );
			ActSer.AddAction( ActDel );
			return ActSer;
		}

		public void NewStage( int _stage )
		{
			m_CurrentStage = _stage;
			m_CDeck.SetActive( false );
			// Reads stage _stage - 1, since CarpetWall passes the already incremented stage number
			// when a stage completes.
			List<ValuableBase> LVlb = m_Wall.GetBrics( _stage - 1 );

			int Sum = 0;
			for( int i = 0; i < LVlb.Count; i++ )
			{
				Sum += LVlb[i].IntValue;
			}

            ActionSerie Ser = new ActionSerie();
			// An exact fit, e.g. 3 + 7 on a width-10 wall, pops a full-width brick; any other sum
			// raises the camera's top speed by 0.2.
			if( Sum == m_Wall.Width )
			{
				GameObject NewGo = new GameObject();
				NewGo.transform.parent = m_Wall.Root.transform;

                Renderer NewBr = instantiator.InstantiatePrefabForComponent<Renderer>( m_BricPrefab );
				NewBr.transform.localScale = new Vector3( Sum, 1, 1 );
				NewBr.GetMat().mainTextureScale = new Vector2( Sum, 1 );
				NewBr.transform.parent = NewGo.transform;
				NewGo.transform.localPosition = new Vector3( 0, _stage - 1, -1 );
				NewBr.transform.localPosition = Vector3.zero;

				// Effet Pop
				RendererAnchor RA = instantiator.InstantiateComponent<RendererAnchor>( NewBr.gameObject );
				// The anchor is set to bottom-middle with a -0.5 offset and is recomputed on every
				// step of the 0 to 1 y-scale growth, which uses BackOut over 0.5 s.
				RA.m_AnchorH = RendererAnchor.AnchorTypeH.DOWN;
				RA.m_AnchorW = RendererAnchor.AnchorTypeW.MIDDLE;
				RA.m_Decal = new Vector3( 0, -0.5F, 0 );
				ActionInterpolate ActInt = new ActionInterpolate( VALROVIA.Core.Math.Ease.BackOut, 0, 1, 0.5F );
				ActInt.m_UpdateValue += () =>
				{
					Vector3 Sc = NewBr.transform.localScale;
					Sc.y = ActInt.GetValue();
					NewBr.transform.localScale = Sc;

					RA.Compute();
				};
				Ser.AddAction( ActInt );
			}
			else
			{
				// New Bloc
				m_CamSpeedMax += 0.2F;
			}

			// The next brick drops only after the pop, since both are in one series.
			Ser.AddAction( NewBlocOnWall() );
			ActionDelegate ActDel = new ActionDelegate();
			ActDel.StartActionEvent += () =>
			{
			};
			Ser.AddAction( ActDel );
			actionManager.Add( Ser );
		}

		public int m_CurrentStage = 0;

		public override void ComputeConfig(NoomCarpetQuizConfig config)
		{
			base.ComputeConfig(config);

			/* Clear */
			actionManager.Clear();

			/* Valeurs Brut */
			List<string> LBrics = AppUtils.SplitText( config.LBricRep, separators );
			m_LVlbPrefab.Clear();
			for( int i = 0; i < LBrics.Count; i++ )
			{
				// The list is cleared first, so it holds only the prefabs of the current config.
				m_LVlbPrefab.Add( m_VlbBK.GetVlb( LBrics[i] ) );
			}

			m_Grue.Reset();
			// The wall width must be set before AddBricsToGrue, which draws its values from it.
			m_Wall.Init( config.WallBase );
			m_Grue.CreatePerso( config.WallBase );
			for( int i = 0; i < 3; i++ )
			{
				AddBricsToGrue();
			}

			m_CDeck.Clear();
			m_CDeck.m_LRep.Clear();
			m_CDeck.m_LRep.Add( config.InputRep );
			List<int> LValue = AppUtils.Split<int>( config.LDeckValue, int.Parse, separators );
			m_CDeck.Compute( LValue );
			m_CDeck.AddTouchMethod<ValuableBase>( DeckTouch );

            // The deck stays disabled until this first drop finishes.
            actionManager.Add( NewBlocOnWall() );

			m_CamSpeed = 0;
			m_WallTimeStart = Time.time;
			m_CamSpeedMax = 0.5F;
			m_CurrentStage = 0;
			m_CDeck.SetActive( false );
			m_Cam.transform.position = new Vector3( 0, 0, -10 );
        }
	}
}
