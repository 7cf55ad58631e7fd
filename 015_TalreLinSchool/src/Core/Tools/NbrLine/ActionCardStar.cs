/*
 * Plays a reward animation in which a star leaves a card and flies to a target star object. First
 * the card's star is hidden and the target is shown at the card star's position and scale. The
 * target then moves, scales and spins all at once over 0.35 s, a random cheer plays, its tint
 * alpha fades from 1 to 0 over 0.5 s, and finally it is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.School.Activities.NumberLineD_Quiz;
using VALROVIA.Core.Math;
namespace TalreLin.School.Core.Tools.NbrLine
{
    public class ActionCardStar : ActionSerie
    {
        CardNbrLine m_Cd;
        GameObject m_Star;
        Vector3 m_StartPos = Vector3.zero;
        Vector3 m_EndPos = Vector3.zero;
        Vector3 m_StartScl = Vector3.zero;
        Vector3 m_EndScl = Vector3.zero;
        public ActionCardStar(CardNbrLine _cd, GameObject _star)
        {
            m_Cd = _cd;
            m_Star = _star;
            // Start and end transforms are read once here, so later movement of either object does
            // not change the path.
            m_StartPos = m_Cd.Star.transform.position;
            m_EndPos = m_Star.transform.position;
            m_StartScl = m_Cd.Star.transform.lossyScale;
            m_EndScl = m_Star.transform.localScale;
            ActionDelegate ActCD = new ActionDelegate();
            ActCD.StartActionEvent += () =>
            {
                m_Cd.ShowStar(false);
                m_Star.SetActive(true);
                m_Star.transform.position = m_StartPos;
                m_Star.transform.localScale = m_StartScl;
            };
            AddAction(ActCD);
            ActionInterpolateVec3 ActIntPos = new ActionInterpolateVec3(Ease.QuadOut, m_StartPos, m_EndPos, 0.35f);
            ActIntPos.m_UpdateValue += () =>
            {
                m_Star.transform.position = ActIntPos.GetValue();
            };

            ActionInterpolateVec3 ActIntScl = new ActionInterpolateVec3(Ease.QuadOut, m_StartScl, m_EndScl, 0.35f);
            ActIntScl.m_UpdateValue += () =>
            {
                m_Star.transform.localScale = ActIntScl.GetValue();
            };
            // Going from 0 to 720 degrees on z gives two full turns during the flight.
            ActionInterpolateVec3 ActIntRot = new ActionInterpolateVec3(Ease.QuadOut, Vector3.zero, new Vector3(0, 0, 720), 0.35f);
            ActIntRot.m_UpdateValue += () =>
            {
                m_Star.transform.rotation = Quaternion.Euler(ActIntRot.GetValue());
            };
            ActionParallel ActPll = new ActionParallel();
            ActPll.AddAction(ActIntPos);
            ActPll.AddAction(ActIntScl);
            ActPll.AddAction(ActIntRot);
            AddAction(ActPll);

            AddAction(() =>
            {
                List<string> sounds = new List<string> { "yeah_01", "yeah_03", "yeah_03" };
                // Random.Range on ints excludes the upper bound, so an index from 0 to 2 is
                // picked; yeah_03 appears twice, so it plays two times in three.
                string rndSound = sounds[Random.Range(0, sounds.Count)];
                SoundMgr.PlaySoundOnCam("Sounds/" + rndSound, 0.4f);
            });
            ActionInterpolate ActIntAlpha = new ActionInterpolate(Ease.QuadOut, 1, 0, 0.5f);
            ActIntAlpha.m_UpdateValue += () =>
            {
                // Only the alpha of _TintColor changes; its RGB is read back and kept.
                var color = m_Star.GetComponent<Renderer>().GetMat().GetColor("_TintColor");
                color.a = ActIntAlpha.GetValue();
                m_Star.GetComponent<Renderer>().GetMat().SetColor("_TintColor", color);
            };
            AddAction(ActIntAlpha);
            AddAction(() =>
            {
                Object.Destroy(m_Star);
            });
        }
    }
}
