using UnityEngine;
using Zenject;

/// <summary>
/// Editor screen: a four-column grid of thumbnails on the left, an enlarged copy of the chosen
/// drawing on the right, and stroke recording by mouse drag over that copy.
/// </summary>
public class ScDrawNumber : MonoBehaviour {

	// Resource -> LPnt -> LLPnt:LNbrRecoStroke -> NbrRecoLetter() / NbrRecoLetterBk -> NbrRecoDrawing = new NbrRecoStroke(_resource_name)

	public static ScDrawNumber m_Inst;

	/// <summary>
	/// Thumbnail width in pixels; sizey is derived from the first texture's aspect ratio, e.g. a
	/// 256x512 texture gives sizey 64.
	/// </summary>
	int sizex = 32;
	int CurrentDrawing = -1;
	Object[] AllDrawings;
	string[] AllDrawingsName;
	int sizey;

	/// <summary>
	/// Enlargement of the chosen drawing relative to one thumbnail.
	/// </summary>
	int CurrentFactor = 8;

	TextMesh TMCurrentName;

	[SerializeField]
	NbrDrawMgr m_ScriptDrawArea;

	NbrDrawLetter m_LetterDraw = new NbrDrawLetter();

	Rect RButtonPannel = new Rect(0,0,0,0);
	Rect RDrawingPannel = new Rect(0,0,0,0);

	int CurrentLineWritten = 0;

	Texture2D TexturePnt;

	public enum State
	{
		Edit,
		PlayStart,
		Play,
		PlayWin
	}

	State m_State = State.Edit;

	[Inject]
	MultiTouchMgr m_TouchableMgr;
	
	void Start () 
	{
		// Set before the early return so the button scripts can still reach this instance when no
		// drawings exist.
		m_Inst = this;

		AllDrawings = Resources.LoadAll("Drawing");
		if (AllDrawings.Length == 0)
			return;

		AllDrawingsName = new string[AllDrawings.Length];
		int i = 0;
		foreach(Object o in AllDrawings)
		{
			AllDrawingsName[i++] = o.name;
		}

		Texture2D T = ((Texture2D)AllDrawings[0]);

		float fratio = ((float)T.height / (float)T.width);

		sizey = (int)(sizex * fratio);

		RButtonPannel.width = (float)(sizex * 4);
		// Row count is a ceiling division by four, e.g. 9 drawings give 3 rows.
		RButtonPannel.height = (float)(sizey * ((AllDrawings.Length-1) / 4 + 1));

		RDrawingPannel.x 			= (float)(sizex * 4);
		RDrawingPannel.width 	= (float)(sizex * CurrentFactor);
		RDrawingPannel.height 	= (float)(sizey * CurrentFactor);

		GameObject goTMCurrentName = GameObject.Find("DrawingName");
		TMCurrentName = goTMCurrentName.GetComponent<TextMesh>();

		// Load PointPaint png
		TexturePnt = (Texture2D)Resources.Load("RecoNumber/etoile");

		if (!Application.isEditor)
		{
			GameObject.Find("SaveLines").SetActive(false);
			GameObject.Find("NextLine").SetActive(false);
			GameObject.Find("ClearLines").SetActive(false);
		}


		useGUILayout = false;
	}

	void ChangeLetter(Vector2 Pos)
	{
		// Column plus four times row gives the drawing index; a click in a grid cell past the last
		// drawing is ignored.
		int Index = Mathf.FloorToInt((float)Pos.x /  sizex)
			+ 4*Mathf.FloorToInt((float)Pos.y / sizey);
		if (Index >= AllDrawings.Length)
			return;
		CurrentDrawing = Index;
		TMCurrentName.text = AllDrawingsName[CurrentDrawing];

		m_LetterDraw.m_Name = AllDrawingsName[CurrentDrawing].Replace(".png","");

		m_LetterDraw.LoadLPnt();



	}

	void UpdateEdit()
	{
		if (m_TouchableMgr.CurrentState != MultiTouchMgr.TouchState.None)
			return;

		Vector2 Pos = (Vector2)Input.mousePosition;

		// Be careful : reverted y (unity convention not support by gui)
		Pos.y = Screen.height - Pos.y;

		// Check if mouse is on the picture
		if (RButtonPannel.Contains(Pos))
			ChangeLetter(Pos);

		if (RDrawingPannel.Contains(Pos))
		{
			// Only x is shifted because the drawing panel starts at y 0; points are stored
			// relative to the panel.
			Pos.x -= RDrawingPannel.x;
			m_LetterDraw.AddPnt(Pos,CurrentLineWritten);
		}
	}

	/// <summary>
	/// Clicking a thumbnail while playing returns to editing; the draw area keeps updating either
	/// way.
	/// </summary>
	void UpdatePlay()
	{
		if (m_TouchableMgr.CurrentState == MultiTouchMgr.TouchState.None)
		{
			Vector2 Pos = (Vector2)Input.mousePosition;
		
			// Be careful : reverted y (unity convention not support by gui)
			Pos.y = Screen.height - Pos.y;
		
			// Check if mouse is on the picture
			if (RButtonPannel.Contains(Pos))
			{
				m_State = State.Edit;
				ChangeLetter(Pos);
			}
		}

		m_ScriptDrawArea.ManualUpdate();
	}
	
	void Update () 
	{
		switch (m_State)
		{
		case State.Edit:
			UpdateEdit();
			break;
		case State.PlayStart:
			m_ScriptDrawArea.ManualUpdate();
			if (m_ScriptDrawArea.IsAnimTutorFinished())
			{
				m_State = State.Play;
			}
			break;
		case State.Play:
			UpdatePlay();
			break;
		case State.PlayWin:
		default:break;
		}
	}

	void OnGUI()
	{
		// Draw Scaled picture
		for (int i = 0; i < AllDrawings.Length; i++)
		{
			GUI.DrawTexture(new Rect((i%4)*sizex,(i/4)*sizey,sizex,sizey),(Texture)AllDrawings[i]);
		}

		// Only in editor mode because it is the only way to save drawings
		if (!Application.isEditor)
			return;

		// Draw selected Picture
		if (CurrentDrawing != -1)
		{
			GUI.DrawTexture(new Rect(4*sizex,0,CurrentFactor*sizex,CurrentFactor*sizey),(Texture)AllDrawings[CurrentDrawing]);
		}

		if (m_State == State.Edit)
		{
			// Draw Paint on the Letter
			for (int i = 0; i < m_LetterDraw.GetNbStroke(); i++)
			{
				NbrDrawLetter.Stroke S = m_LetterDraw.GetStroke(i);
				for (int j = 0; j < S.m_LPntFrame.Count; j++)
				{
					// Each point's sprite is offset by 16 so the 32 by 32 image is centred on the
					// point.
					GUI.DrawTexture(new Rect (RDrawingPannel.x + S.m_LPntFrame[j].x - 16f,S.m_LPntFrame[j].y - 16f,32,32)
					                , TexturePnt);
				}
			}
		}
	}

	public void ClearLines()
	{
		m_LetterDraw.ClearLStroke();
		CurrentLineWritten = 0;
	}

	public void NextLine()
	{
		CurrentLineWritten++;
		// Only two stroke slots are used, so the index alternates between 0 and 1.
		CurrentLineWritten%=2;
	}

	public void SaveLines()
	{
		m_LetterDraw.SaveLPnt();
	}

	public void StartPlay()
	{
		m_State = State.PlayStart;
		// int.MaxValue is passed straight through as the third argument.
		m_ScriptDrawArea.SetLetter(m_LetterDraw,Color.blue,int.MaxValue);
		m_ScriptDrawArea.StartTutor();
	}
}
