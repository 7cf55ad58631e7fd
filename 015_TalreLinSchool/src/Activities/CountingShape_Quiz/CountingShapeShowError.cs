/*
 * Animates the answer check of the CountingShape quiz. Four number boxes from the "Resolution"
 * object rise into view, a number card flies from the child's card into the second box, and the
 * correct number of shapes moves into the lower boxes in timed groups before everything is hidden
 * again. Update walks the chain ShowBar, ShowChildAnswer, ShowBar2, ShowGoodAnswer, Comparison,
 * Invisible. States that wait on animations move on when the ActionMgr is empty, and the others
 * use the time since StartState. Init must run first; callers then start with StartStateShowBar
 * and poll IsFinished.
 */
using VALROVIA.Core.Math;
using UnityEngine;
using TalreLin.School.Core.Tools.NumBox;
using TalreLin.School.Core.Tools.Card.Scripts;

namespace TalreLin.School.Activities.CountingShape_Quiz
{
    public class CountingShapeShowError
    {		
		/// <summary>
		/// Found by the names NumBoxSgl0 to NumBoxSgl4. Boxes 0 and 1 show the child's answer as
		/// tens and units, boxes 2 and 3 receive the correct shapes, and box 4 is only hidden.
		/// </summary>
		private GameObject[] m_ABoite = new GameObject[5];		

		private CountingShapeShowError.State m_State;	
		
		private ActionMgr m_ActionMgr = new ActionMgr();		

		private int m_ChildAnswer;
		private int m_GoodAnswer;
		private float m_StartTime;
		private int m_NbBar;
		private GameObject m_TheCard;
		private Vector3 m_CardStartPos;
		private Vector3 m_CardEndPos;		
        private CountingShapeGame m_CountingShapeGame;
        /// <summary>
        /// World y of a shown box; hidden boxes sit at y -22.
        /// </summary>
        private float targetOffsetY = -5f;

		public void Init(CountingShapeGame _CountingShapeGame, GameObject _ReslutionObject)
        {
            m_CountingShapeGame = _CountingShapeGame;
			for(int i=0 ;i<5 ; ++i){				
				m_ABoite[i] = _ReslutionObject.transform.Find("NumBoxSgl"+i).gameObject;	
				foreach (Transform child in m_ABoite[i].transform) child.gameObject.DestroyAll<BoxCollider>(true); // the box keeps its own collider (skipRoot)
			}			
			HideAllBoite();		
			m_ActionMgr.Start();			
		}
		
		/// <summary>
		/// Hides the boxes by moving them below the view rather than deactivating them.
		/// </summary>
		private void HideAllBoite()
        {
			for(int i=0 ;i<m_ABoite.Length; ++i){
				Vector3 pos = m_ABoite[i].transform.position;
				pos.y = -22;
				m_ABoite[i].transform.position = pos;
			}
		}
				
		/// <summary>
		/// The checks run in order, so a state entered during one check runs its own update in the
		/// same frame, for example ShowBar followed by ShowChildAnswer.
		/// </summary>
		public void Update()
        {
			m_ActionMgr.Update();
			if(m_State == State.ShowBar      ) UpdateStateShowBar      ();
			if(m_State == State.ShowChildAnswer) UpdateShowChildAnswer  ();
			if(m_State == State.ShowBar2     ) UpdateStateShowBar2     ();
			if(m_State == State.ShowGoodAnswer) UpdateShowGoodAnswer   ();
			if(m_State == State.Comparison   ) UpdateComparison();

		}
		
		private void StartState(State _State)
        {
			m_State = _State;	
			m_StartTime = Time.time;
		}
		
		public bool IsFinished()
        {			
			return m_State == State.Invisible;
		}
					
		public void StartStateShowBar(int ChildAnswer, int GoodAnswer)
        {
			m_ChildAnswer = ChildAnswer;
			m_GoodAnswer = GoodAnswer;
			StartState(State.ShowBar);		
			
			// Example: child 12 and correct 9 give a maximum of 12, which needs two bars. With one
			// bar, boxes 0 and 3 are deactivated.
			if( (m_ChildAnswer<m_GoodAnswer?m_GoodAnswer:m_ChildAnswer) >10) m_NbBar = 2;
			else m_NbBar = 1;
			
			for(int i=0 ; i<4 ; ++i) {
				Vector3 pos = m_ABoite[i].transform.localPosition;
                pos.y = -22f;
                m_ABoite[i].transform.localPosition = pos;
				
				if(m_NbBar == 1 && (i == 0 || i == 3))
                {
					m_ABoite[i].SetActive(false);
				}
				else
				{
					m_ABoite[i].SetActive(true);
				}
				m_ABoite[i].GetComponent<NumBox>().SetValue(0, -1);
			}			
			
			// Only boxes 0 and 1 rise now, each after a 0.3 s wait and a 0.6 s cubic ease. Boxes 2
			// and 3 follow in StartStateShowBar2.
			for(int i=0 ; i<2 ; ++i) {
				Vector3 pos = m_ABoite[i].transform.position;
                pos.y = targetOffsetY;
                ActionSerie actionSerie = new ActionSerie();
				if(i<2)actionSerie.AddAction(new ActionWait(0.3f));
				actionSerie.AddAction(new ActionMoveGameObject(m_ABoite[i], Ease.CubicOut, pos, 0.6f));
				m_ActionMgr.Add(actionSerie);
			}
		}
		
		public void UpdateStateShowBar()
        {
			if(m_ActionMgr.GetNbAction () == 0) 
				StartStateShowChildAnswer();
		}
        
		public void StartStateShowBar2()
        {					
			StartState(State.ShowBar2);
			for(int i=2 ; i<4 ; ++i)
            {
				Vector3 pos = m_ABoite[i].transform.position;
                pos.y= targetOffsetY;
                ActionSerie actionSerie = new ActionSerie();
				if(i<2)actionSerie.AddAction(new ActionWait(0.3f));
				actionSerie.AddAction(new ActionMoveGameObject(m_ABoite[i], Ease.CubicOut, pos, 0.6f));
								
				m_ActionMgr.Add(actionSerie);
			}
		}
		
		public void UpdateStateShowBar2()
        {
			if(m_ActionMgr.GetNbAction () == 0) 
				StartStateShowGoodAnswer();
		}
				
		private void StartStateShowChildAnswer()
        {
			StartState(State.ShowChildAnswer);
			// The flight starts at the deck card holding the child's value and ends at an offset
			// from box 1. The flying number is a fresh copy that is destroyed in Comparison.
			CardVlb cardSource = m_CountingShapeGame.m_CardDeckCurrent.GetCardWithValue(m_ChildAnswer);			
			GameObject numberPrefab = m_CountingShapeGame.m_ShowNumModel.gameObject;
			m_TheCard = m_CountingShapeGame.instantiator.InstantiatePrefab(numberPrefab);
			m_TheCard.GetComponent<CountingShapeShowNum>().SetNumber(m_ChildAnswer);
			m_TheCard.transform.position = cardSource.transform.position;
			m_CardStartPos = cardSource.transform.position + new Vector3(0, 0, -0.1f);
			m_CardEndPos = m_ABoite[1].transform.position + new Vector3(1f, -0.5f, -0.2f);
		}
		
		private void UpdateShowChildAnswer()
        {
			float time = Time.time - m_StartTime;
			float duration = 1f;
            if(time < duration)
            {
				float t = time/duration;
				Vector3 pos = m_CardStartPos;
				pos.x = Easing.CubicInOut(t, m_CardStartPos.x, m_CardEndPos.x - m_CardStartPos.x, duration);
				float v = m_CardEndPos.y - m_CardStartPos.y;
				// y moves linearly, plus a triangular arc that peaks at t 0.5 with half the
				// horizontal distance. Example: dx 4 lifts the card by 2 at mid-flight and by 0 at
				// both ends.
				pos.y = Easing.Linear(t, m_CardStartPos.y, v, duration) + (m_CardEndPos.x-m_CardStartPos.x) *0.5f* (1 - Mathf.Abs(t-duration/2)/(duration/2));				
				m_TheCard.transform.position = pos;
			}
            else
            {
				// Splits the child's answer: 14 puts 10 in box 1 and 4 in box 0, while 7 puts 7 in
				// box 1 and 0 in box 0.
				m_ABoite[1].GetComponent<NumBox>().SetValue(m_ChildAnswer>10? 10 : m_ChildAnswer, -1);
				m_ABoite[0].GetComponent<NumBox>().SetValue(m_ChildAnswer>10? m_ChildAnswer-10 : 0, -1);
				m_TheCard.transform.position = m_CardEndPos;
				StartStateShowBar2();
			}
		}
				
		private void StartStateShowGoodAnswer()
        {
			float Delay = 0.6f;
			StartState(State.ShowGoodAnswer);
			GameObject root = m_ABoite[2];			
			// Above 10, the first ten shapes go to box 3 and the rest to box 2; otherwise every
			// shape goes to box 2.
			for(int i=0 ; i<m_GoodAnswer ; ++i)
            {
				GameObject obj =  m_CountingShapeGame.GetObject(i);
				if(m_GoodAnswer > 10)
                {
					root = m_ABoite[i>=10? 2 : 3];
				}				
				ActionSerie actionSerie = new ActionSerie();
				// Example: the fifth shape waits 0.6 * WhichGroup(5) = 0.6 * 2 = 1.2 s.
				actionSerie.AddAction(new ActionWait(Delay*WhichGroup(i+1)));				
				bool IsEndOfGroup =  IsAEndOfGroup(i+1) || i+1 == m_GoodAnswer;
				CountingShapeGoToBoite gotoboite = new CountingShapeGoToBoite(obj, root, i+1, Delay, IsEndOfGroup);
				actionSerie.AddAction(gotoboite);
				// A wrong answer adds a sound after the last correct shape has arrived.
				if(m_GoodAnswer != m_ChildAnswer && i == m_GoodAnswer-1)
                {
					actionSerie.AddAction(new ActionPlaySound("Sounds/puuu", 0.5f, 0.15f));
				}				
				m_ActionMgr.Add(actionSerie);
			}
		}
		
		private void UpdateShowGoodAnswer()
        {
			if(m_ActionMgr.GetNbAction() == 0)
				StartState(State.Comparison);			
		}
		
		private void UpdateComparison()
        {
			// Holds the comparison for 2 s, then hides the boxes and destroys the flying number.
			if(Time.time >m_StartTime + 2.0f)
            {
				HideAllBoite();
				StartState(State.Invisible);				
				Object.Destroy(m_TheCard);
			}
		}

		// This function return true if the last digit of n is 0, 3, 5 or 8
		// return false otherwise (eg 1, 2, 4)
		public static bool IsAEndOfGroup (int n)
        {
			// Splits each ten into groups of 3, 2, 3 and 2 that end at 3, 5, 8 and 10.
			int m = n%10;
			if(m == 0 || m == 3 || m == 5 || m == 8)return true;
			return false;
		}
				
		/// <summary>
		/// Two delay steps per full five, plus one for a remainder of 1 to 3 and two for a
		/// remainder of 4. So counts 1-3 get delay 1, 4-5 get 2, 6-8 get 3 and 9-10 get 4, matching
		/// the IsAEndOfGroup groups.
		/// </summary>
		public static int WhichGroup(int n)
        {
			int NbGroup = n/5;
			int mod = n%5;
			int NbDelay = 0;
			if(mod > 0)
            {
				NbDelay = 1;
				if(mod == 4)
                {
					NbDelay = 2;
				}
			}
			return NbGroup*2+NbDelay;
		}
					
		private enum State
        {
			/// <summary>
			/// A new instance starts here, with value 0, so IsFinished is true before any animation
			/// runs.
			/// </summary>
			Invisible = 0,
			ShowBar,
			ShowChildAnswer,
			ShowBar2,
			ShowGoodAnswer, 
			Comparison,
			Ending,
		}				
	}			
}
