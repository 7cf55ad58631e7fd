/*
 * Animates an item released from the hand into a resting spot on a tray. The constructor picks the
 * target: the nearest compatible tray position, jittered at random and snapped into that tray's
 * interior. It is then pushed off any nearby zero-valued item and turned into a local position.
 * Each update eases scale toward 1, rotation toward 0 and position toward the target over 0.75 s.
 * Running out of time or the item being picked up again calls EndAction, which snaps all three to
 * their final values.
 */
using System;
using System.Collections.Generic;
using VALROVIA.Core.Math;
using UnityEngine;


namespace VALROVIA.Basket
{
	public class BkActionHandMoveAfterRelease : ActionBase
	{
		BkItemBase		m_Item;

		float			m_AngleStart;
		float			m_StartScale;
		Vector3			m_PosStart;
		Vector3			m_PosEnd;

		float Duration =	0.75f;

		float m_StartTime;

		public BkActionHandMoveAfterRelease( BkItemBase Item, Vector3 _HandPos, List<BkTray> _LCompatibleTray )
		{
			m_Item = Item;
			Vector3		PosItem = m_Item.GetPos();

			Vector3		EndPos = BkTrayMgr.FindNearestCompatiblePos(_LCompatibleTray, PosItem );
			BkTray		Tray = BkLevel.Inst.m_TrayMgr.FindTray( EndPos );
			// The jitter follows the hand-to-target direction: along it by -0.1 to 0.2 and across
			// it by ±0.1, so items dropped at one spot do not stack exactly. A near-zero direction
			// cannot be normalised, so it gets a plain random offset instead.
			Vector2		vDirection = (Vector2)(EndPos - _HandPos);
			if (vDirection.magnitude < 0.001f)
			{
				EndPos += new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f), 0.0f);
			}
			else
			{
				Vector3			Add = vDirection / vDirection.magnitude;
				Vector3			perp = (Vector3)VectorUtil.Perpendicular(new Vector2(Add.x, Add.y));
				EndPos = EndPos
						+ Add * UnityEngine.Random.Range(-0.1f, 0.2f)
						+ perp * UnityEngine.Random.Range(-0.1f, 0.1f);
			}
			EndPos = Tray.FindNearestGlobalInternPos( EndPos );
			
			EndPos = AvoidNegativ( Tray, m_Item, EndPos );
			
			m_PosStart = m_Item.GetLocalPos();
			// Converts the world target to local space by removing the item's current
			// world-minus-local offset.
			m_PosEnd = EndPos - (m_Item.GetPos() - m_Item.GetLocalPos());
			// Depth follows height, e.g. y = 2 gives z = -0.98 and y = -3 gives z = -1.03, so
			// overlapping items are ordered by y.
			m_PosEnd.z = -1.0f + m_PosEnd.y * 0.01f;

			m_AngleStart = m_Item.m_GO.transform.eulerAngles.z;
			m_StartScale = m_Item.m_GO.transform.localScale.x;
		}

		/// <summary>
		/// Looks for another item within 0.5 of Pos whose m_Value is 0. If Pos is within 0.35 of
		/// it, Pos is moved 0.35 further along the line away from it; an exact overlap instead gets
		/// a fixed 0.3 shift on x and y.
		/// </summary>
		Vector3		AvoidNegativ( BkTray _tray, BkItemBase _Item, Vector3 Pos )
		{
			BkItemBase		ItemB = _tray.m_TrayItemMgr.FindNearest( Pos, 0.5f, _Item );
			if ((ItemB != null) && (ItemB.m_Value == 0.0f))
			{
				Vector3		PosB = ItemB.GetPos();
				Vector2		vDirection = (Vector2)(Pos - PosB);
				if (vDirection.magnitude < 0.001f)
				{
					Pos += new Vector3(UnityEngine.Random.Range(0.3f, 0.3f), UnityEngine.Random.Range(0.3f, 0.3f), 0.0f);
				}
				else if (vDirection.magnitude < 0.35f)
				{
					Vector3 Add = vDirection / vDirection.magnitude;
					Pos = Pos + Add * 0.35f;
				}
			}
			return (Pos);
		}


		public override void StartAction()
		{
			m_StartTime = Time.time;

		}

		public override bool Update_LL()
		{
			if (m_Item == null)
				return (false);
			float	t = Time.time - m_StartTime;
			if ((Time.time - m_StartTime > Duration) || (m_Item.m_IsInHand == true))
			{
				EndAction();
				return (false);
			}
			float		IncreaseScale = 1.0f - m_StartScale;
			float scale = Interpolation.Interpolate(m_StartScale,
				                                    m_StartScale + IncreaseScale,
				                                    elapsed: t,
				                                    duration: Duration,
				                                    easing: Ease.CubicInOut);
			m_Item.m_GO.transform.localScale = new Vector3(scale, scale, 1.0f);

			// Angles above 180 are mapped to negative values so the turn back to 0 takes the short
			// way, e.g. 350° becomes -10°.
			if (m_AngleStart > 180.0f)
				m_AngleStart -= 360.0f;
			float		DeltaAngle = - m_AngleStart;
			float angle = Interpolation.Interpolate(m_AngleStart,
				                                    m_AngleStart + DeltaAngle,
				                                    elapsed: t,
				                                    duration: Duration,
				                                    easing: Ease.SineOut);
			m_Item.m_GO.transform.eulerAngles = new Vector3( 0.0f, 0.0f, angle );

			
			float progress = t / Duration;
			float loc_progress = Interpolation.Interpolate(0.0f,
				                                    1.0f,
				                                    elapsed: progress,
				                                    duration: Duration,
				                                    easing: Ease.SineOut);
			Vector3 pos;
			pos.x = m_PosStart.x * (1.0f - loc_progress) + m_PosEnd.x * loc_progress;
			pos.y = m_PosStart.y * (1.0f - loc_progress) + m_PosEnd.y * loc_progress;
			pos.z = m_PosEnd.z;
			m_Item.m_GO.transform.localPosition = pos;
			return (true);
		}

		public override void EndAction()
		{
			if (m_Item == null)
				return;
			m_Item.m_GO.transform.eulerAngles = new Vector3( 0.0f, 0.0f, 0.0f );
			m_Item.m_GO.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
			m_Item.m_GO.transform.localPosition = m_PosEnd;
		}
	}
}
