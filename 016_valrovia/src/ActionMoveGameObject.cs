/*
 * Moves a GameObject from where it is when the action starts to a fixed target over a set
 * duration. StartAction reads the current position again, world or local depending on
 * m_AffectLocalPosition, and fires m_StartCallback. Each Update_LL blends start and target by an
 * eased weight, writes the transform and fires m_UpdateValue, then m_UpdateCallback. When time is
 * up, EndAction snaps to the target and fires only m_UpdateValue, while Abort snaps without any
 * callback.
 */
using VALROVIA.Core.Math;
using UnityEngine;

public class ActionMoveGameObject : ActionBase
{
    private GameObject m_GameObject;

    public bool m_AffectLocalPosition;

    private Vector3 m_StartValue = Vector3.zero;

    private Vector3 m_EndValue = Vector3.zero;

    private float m_Duration;

    private float m_StartTime;

    private Ease m_InterpolType;

    public event Fct m_UpdateValue;

    public event Callback m_UpdateCallback;

    public event Callback m_StartCallback;

    public delegate void Callback(ActionMoveGameObject action);

    public delegate void Fct();

    public ActionMoveGameObject(GameObject _GO, Ease _fct, Vector3 _endV, float _duration, ActionMoveGameObject.Fct _func = null)
    {
        this.m_GameObject = _GO;
        // At construction the flag still holds its default of false, so this captures the world
        // position. StartAction reads the position again, when the flag may have been set.
        if (this.m_AffectLocalPosition)
        {
            this.m_StartValue = this.m_GameObject.transform.localPosition;
        }
        else
        {
            this.m_StartValue = this.m_GameObject.transform.position;
        }
        this.m_EndValue = _endV;
        this.m_Duration = _duration;
        this.m_InterpolType = _fct;
        this.m_UpdateValue = _func;
    }

    public override void StartAction()
    {
        this.m_StartTime = Time.time;
        if (this.m_AffectLocalPosition)
        {
            this.m_StartValue = this.m_GameObject.transform.localPosition;
        }
        else
        {
            this.m_StartValue = this.m_GameObject.transform.position;
        }
        if (this.m_StartCallback != null)
        {
            this.m_StartCallback(this);
        }
    }

    public float GetProgression()
    {
        return Mathf.Clamp((Time.time - this.m_StartTime) / this.m_Duration, 0f, 1f);
    }

    public GameObject GetGameObject()
    {
        return this.m_GameObject;
    }

    public override bool Update_LL()
    {
        // Unity's null test is also true for a destroyed object; in that case the action stops
        // without calling EndAction.
        if (this.m_GameObject == null)
        {
            Debug.Log("ActionMoveGameObjet Update GO = null");
            return false;
        }
        float elapsed = Time.time - this.m_StartTime;
        if (elapsed >= this.m_Duration)
        {
            // Once the duration is reached, EndAction snaps to the target, so the last position is
            // exact even when the final frame overshoots in time.
            this.EndAction();
            return false;
        }
        float weight = Interpolation.Interpolate(0f, 1f, elapsed, this.m_Duration, this.m_InterpolType);
        // Example: start (0,0,0), target (10,0,0) and weight 0.25 give (2.5,0,0); a weight of 1
        // lands exactly on the target.
        Vector3 position = this.m_StartValue * (1f - weight) + this.m_EndValue * weight;
        if (this.m_AffectLocalPosition)
        {
            this.m_GameObject.transform.localPosition = position;
        }
        else
        {
            this.m_GameObject.transform.position = position;
        }
        if (this.m_UpdateValue != null)
        {
            this.m_UpdateValue();
        }
        if (this.m_UpdateCallback != null)
        {
            this.m_UpdateCallback(this);
        }
        return true;
    }

    public override void Abort()
    {
        if (this.m_GameObject != null)
        {
            if (this.m_AffectLocalPosition)
            {
                // Abort jumps straight to the target, so an aborted move still leaves the object
                // at its destination.
                this.m_GameObject.transform.localPosition = this.m_EndValue;
            }
            else
            {
                this.m_GameObject.transform.position = this.m_EndValue;
            }
        }
        else
        {
            Debug.Log("ActionMoveGameObjet Abort GO = null");
        }
        base.Abort();
    }

    public override void EndAction()
    {
        if (this.m_GameObject != null)
        {
            if (this.m_AffectLocalPosition)
            {
                this.m_GameObject.transform.localPosition = this.m_EndValue;
            }
            else
            {
                this.m_GameObject.transform.position = this.m_EndValue;
            }
        }
        else
        {
            Debug.Log("ActionMoveGameObjet EndAction GO = null");
        }
        if (this.m_UpdateValue != null)
        {
            this.m_UpdateValue();
        }
    }
}
