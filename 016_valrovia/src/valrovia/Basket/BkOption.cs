/*
 * Holds the settings for one basket exercise: display mode, guidance level, which helpers are
 * shown, whether mistakes are allowed, and callbacks on win and on close. By default it shows
 * Apple elements with no guidance, and every helper is on except the one-item-in-hand limit.
 */
using System;
using UnityEngine;

namespace VALROVIA.Basket
{
	public class BkOption
	{
		//-------------------

		public enum VisuMode
		{
			ShowElt,
			ShowCard,
		};

		public enum GuideMode
		{
			FullyGuided,
			HelpCarry,
			NotGuided,
		};

		public BkOption()
		{ }

		//-------------------

		public string				m_ModelName = "Apple";
		public BkOption.VisuMode	m_VisuMode;
		public BkOption.GuideMode	m_GuideMode = GuideMode.NotGuided;
		public bool		m_ShowArrowToCarry = true;
		public bool		m_DoVoiceHelp = true;
		public bool		m_ShowButtonClose = true;
		public bool		m_AcceptError = true;
		public bool		m_ShowBubbleMinusGoToBasket = true;
		public bool		m_ShowBubbleMinus = true;
		public bool		m_ShowPlateMinus = true;
		public bool		m_MaxOneItemInHand = false;

		public bool		m_ShowSlotBox = true;

		public System.Action	m_CallBackOnWin;
		public System.Action	m_CallBackOnClose;
	}
}
