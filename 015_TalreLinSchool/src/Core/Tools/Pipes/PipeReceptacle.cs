/*
 * Collects pipes and, whenever one of them raises its eject event, animates the ejected object
 * from its current position to an anchor point under m_Root while it grows from zero to full scale
 * over half a second. The anchor point comes from briefly parenting the object to m_Root at local
 * zero, running m_RA.Compute and reading the resulting world position. All animations go into one
 * ActionMgr that is started in Awake and advanced in Update, so they only progress while this
 * component updates.
 */
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Core.Math;

namespace TalreLin.School.Core.Tools.Pipes
{
public class PipeReceptacle : MonoBehaviour
{
	[SerializeField]
    private List<PipeBase> m_LPipe = new List<PipeBase> ();
    public GameObject m_Root;

    public RendererAnchor m_RA;
    public GUIAnchor m_GAnchor;

    ActionMgr m_ActMgr = new ActionMgr ();

    void Awake ()
    {
		m_ActMgr.Start();
		// Copies the inspector list and clears it so each entry goes back through RegisterPipe;
		// without the clear, Contains would find every pipe already present and none would get the
		// eject subscription. Duplicate inspector entries are dropped this way.
		List<PipeBase> lpipe = new List<PipeBase>();
		lpipe.AddRange(this.m_LPipe);
		m_LPipe.Clear();
        lpipe.ApplyFunc(RegisterPipe);
    }

    public void RegisterPipe(PipeBase _pipe)
    {
        if( !m_LPipe.Contains(_pipe) )
        {
            m_LPipe.Add(_pipe);

            // Unsubscribing first means the handler is never attached twice to the same pipe.
            _pipe.m_OnEject -= Compute;
            _pipe.m_OnEject += Compute;
        }
    }
	


	//if you are going to call get anchorpos, it's basically for the same as anchorgo, but quicker if you are in a rush
	void AnchorGO(GameObject m_Go)
	{
		m_Go.transform.parent = m_Root.transform;
		m_Go.transform.localPosition = Vector3.zero;
		// m_RA.Compute runs while the object sits at m_Root's local origin; the object is then
		// unparented but stays where it ended up, unlike in GetAnchorPos.
		m_RA.Compute();
		m_Go.transform.parent = null;
	}

	Vector3 GetAnchorPos(GameObject m_Go)
	{
		Vector3 vInit = m_Go.transform.position;
		m_Go.transform.parent = m_Root.transform;
		m_Go.transform.localPosition = Vector3.zero;
		
		m_RA.Compute();
		Vector3 vResult = m_Go.transform.position;
		m_Go.transform.parent = null;
		// Only the returned value reflects the anchor: the position is put back, but the parent
		// stays null rather than the one the object had.
		m_Go.transform.position = vInit;

		return vResult;
	}

    void Update ()
    {
        m_ActMgr.Update();
    }

    void Compute(GameObject _go, Vector3 PosDecal = default)
    {
        ComputeAct_LL(_go, PosDecal);
    }
    
	void ComputeAct_LL(GameObject _go, Vector3 PosDecal)
	{
		ActionSerie actSer = new ActionSerie ();
		
		ActionParallel act = new ActionParallel ();
		
		// PosDecal shifts the target; with the default zero vector the object lands exactly on the
		// anchor.
		Vector3 vAnc = GetAnchorPos(_go) + PosDecal;

		ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(Ease.SineInOut, _go.transform.position, vAnc, 0.5f);
		ActInt.m_UpdateValue += () => {
			// The null checks let the half-second tween keep running harmlessly if the object is
			// destroyed mid-way.
			if( _go != null )
				_go.transform.position = ActInt.GetValue();
		};
		
		ActionInterpolateVec3 ActIntScl = new ActionInterpolateVec3(Ease.SineInOut, Vector3.zero, Vector3.one, 0.5f);
		ActIntScl.m_UpdateValue += () => {
			if( _go != null )
				_go.transform.localScale = ActIntScl.GetValue();
		};
		
		act.AddAction( ActInt );
		act.AddAction( ActIntScl );
		
		actSer.AddAction( act );
		
		// Scale is zeroed at once so the object does not show at full size before the first scale
		// update.
		if( _go != null )
			_go.transform.localScale = Vector3.zero;

		m_ActMgr.Add( actSer );
	}    
}
}
