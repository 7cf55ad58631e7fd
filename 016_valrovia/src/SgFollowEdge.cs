using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Class FollowEdge.
/// </summary>
public class SgFollowEdge : System.Object
{
	/// <summary>
	/// One step of a boundary walk: a pixel, the side where the region lies (type) and the
	/// direction the walk came from (sens).
	/// </summary>
	public class MaskEdge
	{
		public enum Type { roi_is_left = 0, roi_is_right, roi_is_above, roi_is_under } 
		public enum Sens { from_left = 0 ,from_right, from_above, from_under }
		
		public P2i pnt;
		public Type type ;
		public Sens sens ;

		public MaskEdge(){}
		public MaskEdge(P2i _p , Type _t, Sens _s)
		{
			pnt =_p;
			type = _t;
			sens=_s;
		}
		public MaskEdge Clone ()
		{
			return new MaskEdge (pnt, type, sens);
		}

		public void Copy (MaskEdge ME)
		{
			pnt = ME.pnt;
			type = ME.type;
			sens = ME.sens;
		}
		public static Type inverse(Sens s)
		{
			switch(s)
			{
			case Sens.from_left: return Type.roi_is_right;
			case Sens.from_right: return Type.roi_is_left;
			case Sens.from_above: return Type.roi_is_under;
			case Sens.from_under: return Type.roi_is_above;
			}
			return Type.roi_is_right;
		}
		public static Sens inverse(Type t)
		{
			switch(t)
			{
			case Type.roi_is_left: return Sens.from_right;
			case Type.roi_is_right: return Sens.from_left;
			case Type.roi_is_above: return Sens.from_under;
			case Type.roi_is_under: return Sens.from_above;
			}
			return Sens.from_right;
		}
		public static Type identique(Sens s)
		{
			switch(s)
			{
			case Sens.from_left: return Type.roi_is_left;
			case Sens.from_right: return Type.roi_is_right;
			case Sens.from_above: return Type.roi_is_above;
			case Sens.from_under: return Type.roi_is_under;
			}
			return Type.roi_is_left;
		}
		public static Sens identique(Type t)
		{
			switch(t)
			{
			case Type.roi_is_left: return Sens.from_left;
			case Type.roi_is_right: return Sens.from_right;
			case Type.roi_is_above: return Sens.from_above;
			case Type.roi_is_under: return Sens.from_under;
			}
			return Sens.from_left;
		}
		/// <summary>
		/// Offset to the diagonal pixel used by next(0); x comes from whichever of sens or type is
		/// horizontal, y from the vertical one.
		/// </summary>
		public static P2i pnt_diagonal (Sens s, Type t)
		{
			P2i ret = new P2i();
			if(s == Sens.from_left || t == Type.roi_is_left)	ret.x = 1;
			else			ret.x = -1;

			if(s == Sens.from_above || t == Type.roi_is_above)	ret.y =  1;
			else			ret.y = -1;
			return ret;
		}
		public static P2i pnt_next(Sens s)
		{
			P2i ret = new P2i();
			switch(s)
			{
			case Sens.from_left: ret.x =1; break;
			case Sens.from_right: ret.x =-1; break;
			case Sens.from_above: ret.y =1; break;
			case Sens.from_under: ret.y =-1; break;
			}
			return ret;
		}

		/// <summary>
		/// num 0 moves diagonally, 1 goes straight on, 2 turns in place; FollowOneEdge_LL tries
		/// them in that order.
		/// </summary>
		public MaskEdge next(int num)
		{
			MaskEdge next_MEdge = new MaskEdge();
			// Out of range num returns an edge at the default point, not null.
			if(num<0 || num>2)
			{
				Debug.Log ("Il n'est pas possible de calculer Type.roi_edge::next avec une valeur negative ou strictement superieure a 2\n");
				return next_MEdge;
			}
			if (num == 1) 
			{
				next_MEdge.pnt =  pnt+pnt_next (sens);
				next_MEdge.type = type;
				next_MEdge.sens  =sens;
			}
			if (num == 2)
			{
				next_MEdge.pnt = pnt;
				next_MEdge.type = identique (sens);
				next_MEdge.sens = inverse (type);
			}
			if (num == 0)
			{
				next_MEdge.pnt = pnt + pnt_diagonal (sens, type);
				next_MEdge.type = inverse (sens);
				next_MEdge.sens = identique (type);
			}

			return next_MEdge;
		}

	};
	
	/// <summary>
	/// Follow Edge of the given area.
	/// </summary>
	/// <returns>The edge.</returns>
	/// <param name="_Mask">Mask.</param>
	/// <param name="_StartPnt">start point.</param>
	static private Poly2i FollowOneEdge_LL(SgSignal<float> _Mask, MaskEdge _StartPnt)
	{
		Poly2i PB = new Poly2i ();
		
		PB.m_LP.Add (_StartPnt.pnt);
		bool boucle = true;// tant qu'on a pas un trou dans la boucle 
		int count = 0;
		
		MaskEdge pme = _StartPnt.Clone();
		Rect2i R = _Mask.GetRect2i ();
		while (boucle) 
		{
			boucle = false;
			// Guards against a walk that never returns to its start.
			if (count++ > _Mask.GetNb ()) 
			{
				Debug.Log ("FollowEdge BUG too many pass");
				return new Poly2i () ;
			}
			for(int i=0;i<3;i++)
			{
				MaskEdge npme = pme.next(i);
				if(R.Contains(npme.pnt) && _Mask.Get (npme.pnt) > 0)
				{
					// A turn in place keeps the same pixel, so it is added only once.
					if(PB.Last()!=npme.pnt)
					{
						PB.m_LP.Add(npme.pnt);
					}
					pme.Copy(npme); 
					boucle = true;
					if(npme.pnt==_StartPnt.pnt && npme.sens==MaskEdge.Sens.from_under)
						return PB;
					break;
				}
			}
		}
		return PB;
	}

	/// <summary>
	/// Follow Edge of the given area.
	/// </summary>
	/// <returns>The edge.</returns>
	/// <param name="_Mask">Mask.</param>
	static public Poly2i FollowOneEdge(SgSignal<float> _Mask)
	{
		// The first positive pixel in row-major order is top-left of its region, so the walk
		// starts with the region to its right.
		for(int i=0; i<_Mask.GetNb();i++)
		{
			if (_Mask.Get (i) > 0)
			{
				MaskEdge PMask = new MaskEdge(); // on demarre a gauche en cherchant le gradient dans une direction
				PMask.pnt =  new P2i(i%_Mask.GetWidth(),i/_Mask.GetWidth());
				PMask.type  = MaskEdge.Type.roi_is_right;
				PMask.sens = MaskEdge.Sens.from_under;
				return FollowOneEdge_LL(_Mask,PMask);
			}
		}
		return new Poly2i();
	}
	
	/// <summary>
	/// Finds all edge of the given area.
	/// </summary>
	/// <returns>The all edges.</returns>
	/// <param name="_Mask">Mask.</param>
	static public List<Poly2i> FindAllEdges(SgSignal<float>  _Mask)
	{
		List<Poly2i> LPb = new List<Poly2i> ();
		SgSignal<byte> work = new SgSignal<byte> (_Mask.GetSize());
		// work est utilise pour marquer les bords deja traiteset donc il doit etre initialise a zero
		
		int nb = work.GetNb ();
		
		for (int p = 0; p < nb; p++) 
		{
			// Only pixels whose left neighbour is outside the region start a walk. A row's
			// first pixel has no left neighbour.
			if (p % _Mask.GetWidth() == 0 || _Mask.Get (p - 1) <= 0)// si on arive directement sur une region on ne le traite pas ....
			{
				if (_Mask.Get (p) > 0 && work.Get(p) == 0 )
				{
					MaskEdge PMask = new MaskEdge();
					PMask.pnt = new P2i (p % _Mask.GetWidth(), p / _Mask.GetWidth());
					PMask.type = MaskEdge.Type.roi_is_right;
					PMask.sens = MaskEdge.Sens.from_under;
					Poly2i PB = FollowOneEdge_LL (_Mask, PMask);
					LPb.Add (PB);
					// Marks the traced pixels so the same outline is not traced again from another
					// start pixel.
					for(int i=0;i<PB.m_LP.Count;i++)
					{
						work.Set (PB.m_LP[i],1);
					}
				}
			}
		}
		return LPb;
	}
}
