/*
 * Draws a horizontal ruler: one line renderer per integer height from 0 upward, each spanning the
 * main camera's visible width and carrying a TextMesh label with its index. Refresh grows or
 * shrinks a pool of line-and-label pairs to the count from CountLine, then places and tints each
 * pair, making every fifth line stronger. UpdateGrad then sizes the labels by zoom. Three parallel
 * lists share one index per line. SetLine restyles a single line afterwards, and a later Refresh
 * overwrites that style.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
//---------------------------------------------------------------------------------------------------------
namespace TalreLin.School.Core.Tools.Grid {
//---------------------------------------------------------------------------------------------------------
    public class Grid : MonoBehaviour {
	//*********************************************************************************************************
	private List<LineRenderer>	m_LLines = new List<LineRenderer>();
	//---------------------------------------------------------------------------------------------------------
	private List<TextMesh>		m_LGrad  = new List<TextMesh>();

	/// <summary>
	/// Holds the renderers of the labels in m_LGrad at the same index. m_LLines, m_LGrad and this
	/// list stay the same length because Add and Remove change all three together.
	/// </summary>
	private List<Renderer> 		m_LGradRnd = new List<Renderer>();
    //---------------------------------------------------------------------------------------------------------
    [SerializeField] private LineRenderer 	m_LinePrefab		= null;
    [SerializeField] private TextMesh  		m_GradPrefab		= null;
    //---------------------------------------------------------------------------------------------------------
    [SerializeField] private GameObject 	m_Root				= null;
    //---------------------------------------------------------------------------------------------------------
    public Color      m_StartColor			= Color.white;
    //---------------------------------------------------------------------------------------------------------
    public Color      m_EndColor			= Color.white;
    //---------------------------------------------------------------------------------------------------------
    public float      m_Width				= 0.1f;
    //---------------------------------------------------------------------------------------------------------
    public Color      m_TxtColor				= Color.white;
    //---------------------------------------------------------------------------------------------------------
    public int      m_ForceLineNbr				= -1;
    //---------------------------------------------------------------------------------------------------------
    [Inject] IInstantiator instantiator = null;
    //---------------------------------------------------------------------------------------------------------
    private void Start() {
        Refresh();
    }
    //---------------------------------------------------------------------------------------------------------
    public void 	Refresh()
    {
            // The grid is not updated per frame, so callers rerun this after the camera zoom or
            // aspect changes.
            Compute_LL();
    }
    //---------------------------------------------------------------------------------------------------------
    public int 	GetLineCount()
    {
        return m_LLines.Count;
    }
    //---------------------------------------------------------------------------------------------------------
    private void 	Compute_LL()
    {
    	// A positive difference adds pairs and a negative one removes them from the end. With 9
    	// needed and 12 present, three are removed.
    	int l_nb = CountLine() - m_LLines.Count;
    	if (l_nb > 0)
    	{
    		Add(l_nb);
    	}
    	else if (l_nb < 0)
    	{
    		Remove(-l_nb);
    	}
    	// This is half the visible width of an orthographic camera. Size 5 with aspect 16/9 gives
    	// about 8.89, so lines run from x -8.89 to 8.89.
    	float	l_ScrWidth = Camera.main.orthographicSize * Camera.main.aspect;
    	for (int i = 0; i < m_LLines.Count; i++)
    	{
    		// The world end points at height i and z 10 are converted into m_Root's local space.
    		Vector3 l_Src = m_Root.transform.InverseTransformPoint(new Vector3(-l_ScrWidth, (float)i, 10f));
    		Vector3 l_Dest= m_Root.transform.InverseTransformPoint(new Vector3( l_ScrWidth, (float)i, 10f));

    		Color l_StartColor = m_StartColor;
    		Color l_EndColor = m_EndColor;
    		if (i%5 == 0)
    		{
    			l_StartColor.a = 0.1f;
    			l_EndColor.a = 0.5f;
    		}
    		else
    		{
    			l_StartColor.a = 0.0f;
    			l_EndColor.a = 0.3f;
    		}

    		m_LLines[i].transform.localPosition = new Vector3(0f, (float)i);

    		m_LLines[i].SetPosition(0, l_Src);
    		m_LLines[i].SetPosition(1, l_Dest);
    		m_LLines[i].SetColors(l_StartColor, l_EndColor);

    		// Width scales with zoom and is clamped. m_Width 0.1 at size 5 gives 0.05; at size 30
    		// it gives 0.3, clamped to 0.1.
    		float l_width = m_Width*(Camera.main.orthographicSize/10f);
    		l_width = Mathf.Clamp(l_width, 0.05f, 0.1f);
    		m_LLines[i].SetWidth(l_width,l_width);

    		// The label is a child of the line, so this offset is relative to it: half a unit
    		// inside the left edge and 0.1 toward negative z.
    		m_LGrad[i].transform.localPosition = new Vector3(-l_ScrWidth + 0.5f, 0f, -0.1f);
    		m_LGrad[i].text = i.ToString();
    		m_LGradRnd[i].GetMat().color = m_TxtColor;
    	}
        UpdateGrad();
    }
    private void UpdateGrad()
    {
        // The step is 5 for any size up to 400, where the square root reaches 20. Just above that
        // it becomes 10.
        int l_step = Mathf.CeilToInt((Mathf.Sqrt(Camera.main.orthographicSize)/20f))*5;
        float l_BigTxtSt = Camera.main.orthographicSize;
        for (int i = 0; i < m_LGrad.Count; i++)
        {
            Color l_Col = m_TxtColor;
            float l_Size = 0.05f;
            float l_Alpha = 1f;
            // At size 20, labels on the step get character size 0.1 and full alpha; the others get
            // about 0.035 and alpha about 0.71.
            if (i%l_step == 0)
            {
                l_Size *= l_BigTxtSt/10f;
                l_Alpha = 1f;
            }
            else
            {
                l_Size /= Mathf.Sqrt(l_BigTxtSt/10f);
                l_Alpha /= Mathf.Sqrt(l_BigTxtSt/10f);

            }
            l_Col.a = l_Alpha;
            m_LGradRnd[i].GetMat().color = l_Col;
            m_LGrad[i].characterSize = l_Size;
        }
    }
    //---------------------------------------------------------------------------------------------------------
    private void 	Remove(int _nbr)
    {
    	// Removes from the tail. Destroying the line also destroys its label, which Add parents
    	// under the line.
    	for (int i = 0; i < _nbr; i++)
    	{
    		int j = m_LLines.Count-1;
    		Destroy(m_LLines[j].gameObject);
    		m_LLines.RemoveAt(j);
    		m_LGrad.RemoveAt(j);
            m_LGradRnd.RemoveAt(j);
    	}
    }
    //---------------------------------------------------------------------------------------------------------
    private void 	Add(int _nbr)
    {
    	for (int i = 0; i < _nbr; i++)
    	{
            // Zenject's instantiator is used so the prefab's components receive injection.
            var line = instantiator.InstantiatePrefabForComponent<LineRenderer>(m_LinePrefab);


    		line.SetColors(m_StartColor, m_EndColor);

            line.SetWidth(m_Width, m_Width);
            line.transform.parent = m_Root.transform;

            m_LLines.Add(line);

    		var grad = instantiator.InstantiatePrefabForComponent<TextMesh>(m_GradPrefab);
            grad.transform.parent = line.transform;
            Renderer	l_Rnd  = grad.GetComponent<Renderer>();
            l_Rnd.GetMat().color = m_TxtColor;
            m_LGrad.Add(grad);
            m_LGradRnd.Add(l_Rnd);
        }
    }
    //---------------------------------------------------------------------------------------------------------
    private int CountLine()
    {
        // One line per unit of visible height, rounded up: size 4.3 gives 9 lines, at heights 0 to
        // 8.
        int lineCount = Mathf.CeilToInt(Camera.main.orthographicSize*2f);
        if (m_ForceLineNbr != -1) 
        {
            lineCount = m_ForceLineNbr;
        }
        return lineCount;
    }
    //---------------------------------------------------------------------------------------------------------
    public void	SetLine(int _line, Color _Col, float _width, float _charDecal = 0.5f)
    {
        Color l_StartColor = _Col;
        Color l_EndColor = _Col;
        l_StartColor.a = 0f;
        m_LLines[_line].SetColors(l_StartColor, l_EndColor);
        m_LLines[_line].SetWidth(_width, _width);

        m_LGrad[_line].characterSize = 0.05f*(Camera.main.orthographicSize/10f);
        float 	l_ScrWidth = Camera.main.orthographicSize * Camera.main.aspect;
        m_LGrad[_line].transform.localPosition = new Vector3(-l_ScrWidth + _charDecal, 0f, 0f);
        m_LGrad[_line].GetComponent<Renderer>().GetMat().color = _Col;
        Vector3 localPosition = m_LGrad[_line].transform.localPosition;
        localPosition.z = -2f;
        m_LGrad[_line].transform.localPosition = localPosition;
    }
    //*********************************************************************************************************
}
//---------------------------------------------------------------------------------------------------------
}//END OF HERE
//---------------------------------------------------------------------------------------------------------
//*********************************************************************************************************
//#########################################################################################################
//#########################################################################################################
//*********************************************************************************************************
//---------------------------------------------------------------------------------------------------------
//---------------------------------------------------------------------------------------------------------
//---------------------------------------------------------------------------------------------------------
