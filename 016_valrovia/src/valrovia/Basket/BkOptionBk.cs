/*
 * Builds a BkOption from a model name and two flags, then applies one of two presets that set
 * guidance and helper displays together.
 */
using UnityEngine;

namespace VALROVIA.Basket
{
	public class BkOptionBk {
		public	static BkOption	CreateBkOption( string _Model , bool _IsGuided , bool _IsErrorPossible )
		{
			BkOption	Option = new BkOption();
			
			// Vizu Mode
			bool	IsNumber = false;
			// An empty name or "Numbers" means card display and keeps the default model name; any
			// other string becomes the element model.
			if ( _Model == "" || _Model == "Numbers" )
			{
				IsNumber = true;
				Option.m_VisuMode = BkOption.VisuMode.ShowCard;
			}
			else
			{
				IsNumber = false;
				Option.m_VisuMode = BkOption.VisuMode.ShowElt;
				Option.m_ModelName = _Model;
			}

			// Guide Mode
			if ( _IsGuided )
			{
				SetEasyMode( ref Option );
				// Guided play never accepts errors; only unguided play uses _IsErrorPossible.
				Option.m_AcceptError = false;
			}
			else
			{
				SetHardMode( ref Option , IsNumber );
				Option.m_AcceptError = _IsErrorPossible;
			}
			
			return Option;
		}

		public static void	SetEasyMode( ref BkOption _Option )
		{
			_Option.m_DoVoiceHelp = true;
			_Option.m_GuideMode = BkOption.GuideMode.FullyGuided;

			_Option.m_MaxOneItemInHand = false;
			_Option.m_ShowArrowToCarry = true;
			_Option.m_ShowBubbleMinusGoToBasket = false;
			_Option.m_ShowBubbleMinus = true;
			_Option.m_ShowPlateMinus = true;
			_Option.m_ShowSlotBox = true;
		}

		public static void	SetHardMode( ref BkOption _Option , bool _IsNumber )
		{
			_Option.m_DoVoiceHelp = false;
			_Option.m_GuideMode = BkOption.GuideMode.NotGuided;

			_Option.m_MaxOneItemInHand = false;
			_Option.m_ShowArrowToCarry = false;
			_Option.m_ShowBubbleMinusGoToBasket = false;
			_Option.m_ShowBubbleMinus = false;
			_Option.m_ShowPlateMinus = false;
			// The slot box stays only in element display: CreateBkOption("Numbers", false, true)
			// gives card display, no guidance, no slot box, and errors accepted.
			_Option.m_ShowSlotBox = !_IsNumber;
		}
	}
}
