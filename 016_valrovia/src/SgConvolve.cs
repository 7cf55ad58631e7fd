/*
 * Builds normalised 1-D blur kernels and applies them to 2-D float signals as separable filters: a
 * horizontal pass writes into a scratch signal, then a vertical pass writes into the destination.
 * CreateTableGauss and CreateTablePower produce kernels whose taps sum to 1, and GaussianFuzz and
 * PowerFuzz pair each kernel with ConvolveX then ConvolveY. The float passes allocate their
 * destination when it is null or a different size. The generic passes write into a destination
 * that must already exist, which IsotropicConvolve supplies.
 */
using UnityEngine;
using System;

public class SgConvolve
{
	/// <summary>Cree une courbe de Gauss de parametre Sigma</summary>
	/// <param name="_sigma">Valeur du sigma dans la Gaussienne e(-x*x/sigma*sigma)</param>
	/// <returns>Le tableau de Gauss ainsi construit</returns>
	public static float[] CreateTableGauss (float _sigma)
	{
		// The half-width covers 3.5 sigma on each side, so sigma 1 gives range 4 and a 9-tap
		// table. The constant Gaussian factor is left out because the second loop divides by the
		// sum.
		int range = Mathf.CeilToInt(_sigma*3.5f); 
		float[] tab = new float[range*2+1];
		float sum = 0;
		for (int i=-range ; i<=range ; i++)
		{
			float x = i / _sigma;
			tab [i+range] = Mathf.Exp (-0.5f * x * x);
			sum += tab [i + range];
		}
		for (int i=-range ; i<=range ; i++)
		{
			tab [i + range] /= sum;
		}
		return tab;
	}
	public static float[] CreateTablePower (float _sigma)
	{
		// The half-width is the exponent at which _sigma to that power falls to about 1/100. For
		// _sigma 0.5, -ln100/ln0.5 ≈ 6.64 rounds to 7, giving 15 taps. For _sigma above 1 the
		// logarithm is positive, so range comes out negative.
		int range = Mathf.RoundToInt(-Mathf.Log(100f)/Mathf.Log(_sigma)); 
		if(range<0)
		{
			Debug.Log ("_sigma must be <1.0f in SgConvolve.CreateTablePower");
			return null;
		}

		float[] tab = new float[range*2+1];
		float sum = 0;
		for (int i=-range ; i<=range ; i++)
		{
			// The weight is _sigma to the power |i|, so it decays with distance when _sigma is
			// below 1; the normalisation below makes the taps sum to 1.
			tab [i+range] = Mathf.Pow (_sigma, Mathf.Abs(i));
			sum += tab [i + range];
		}
		for (int i=-range ; i<=range ; i++)
		{
			tab [i + range] /= sum;
		}
		return tab;
	}
	/// <summary>Effectue le flou Gaussien sur un signal en deux passes isotropes</summary>
	/// <param name="Dst">Dst.</param>
	/// <param name="Src">Source.</param>
	/// <param name="_sigma">parametre de sigma dans la courbe</param>
	public static void GaussianFuzz (ref SgSignal<float> Dst, SgSignal<float> Src, float _sigma)
	{
		float[] tab = CreateTableGauss(_sigma);
		SgSignal<float> work = null;
		// work starts null, so ConvolveX allocates it; Dst is reused when it already has Src's
		// size.
		ConvolveX(ref work, Src, tab);
		ConvolveY(ref Dst, work, tab);
	}
	public static void PowerFuzz (ref SgSignal<float> Dst, SgSignal<float> Src, float _sigma)
	{
		float[] tab = CreateTablePower(_sigma);
		SgSignal<float> work = null;
		ConvolveX(ref work, Src, tab);
		ConvolveY(ref Dst, work, tab);
	}
	public static void ConvolveX (ref SgSignal<float> Dst, SgSignal<float> Src, float[] _table)
	{
		int width = Src.GetWidth ();
		int height = Src.GetHeight ();

		if (Dst == null || Dst.GetSize () != Src.GetSize ()) {
			Dst = new SgSignal<float> (width, height);
		}

		// range1 counts the taps before the centre and range2 counts the centre and the taps after
		// it. A 9-tap table gives range1 4 and range2 5, so u runs over i-4..i+4.
		int range1 = _table.Length / 2;
		int range2 = _table.Length - range1;
		for (int j = 0; j < height; j++) {
			for (int i = 0; i < width; i++) {

				float val = 0;
				// Taps that fall outside the row are dropped and the rest are not renormalised, so
				// near the edges the output is a partial sum: at i 0 only table[4..8] contribute.
				int first = Mathf.Max (0, i - range1);
				int last = Mathf.Min (width, i + range2);
				// dec maps a source column to its table index u + range1 - i, which equals range1
				// when u == i.
				int dec = range1 - i;
				for (int u = first; u < last; u++) {
					val += Src.Get (u, j) * _table [u + dec];
				}
				Dst.Set (i, j, val);
			}
		}
	}
	public static void ConvolveY (ref SgSignal<float> Dst, SgSignal<float> Src, float[] _table)
	{
		int width = Src.GetWidth ();
		int height = Src.GetHeight ();
		if (Dst == null || Dst.GetSize () != Src.GetSize ()) {
			Dst = new SgSignal<float> (width, height);
		}

		int range1 = _table.Length / 2;
		int range2 = _table.Length - range1;
		for (int j = 0; j < height; j++) {
			// The clipped tap range depends only on the row, so it is computed once per row and
			// shared by every column.
			int first = Mathf.Max (0, j - range1);
			int last = Mathf.Min (height, j + range2);
			int dec = range1 - j;
			for (int i = 0; i < width; i++) {
				float val = 0;
				for (int v = first; v < last; v++) {
					val += Src.Get (i, v) * _table [v + dec];
				}
				Dst.Set (i, j, val);
			}
		}
	}
	/// <summary>
	/// Converts each sample to float with Convert.ChangeType and the sum back to T. _Dst is not
	/// allocated here, so the caller must supply it. Each row is split into a left band, a
	/// full-kernel middle and a right band.
	/// </summary>
	public static void ConvolveX<T,K> (ref SgSignal<T> _Dst, SgSignal<K> _Src, float[] _KernelX) where T:IConvertible where K:IConvertible 
	{
		int imDstWidth = _Src.GetWidth ();
		int imDstHeight = _Src.GetHeight ();
		int mid = _KernelX.Length/2;
		for (int j = 0; j < imDstHeight; j++)			// convolution image sur l'axe x
		{
			// In the left band kernelj starts at -i, so the first source column read is 0; with
			// mid 2 and i 1, taps -1..2 are used.
			for (int i = 0; i < mid; i++) {
				float temp = 0;
				for (int kernelj = -i; kernelj <= mid; kernelj++) {
					temp += (float)Convert.ChangeType(_Src.Get (i + kernelj, j),typeof(float))* _KernelX [kernelj + mid]; 
				}
				_Dst.Set ( i , j , (T)Convert.ChangeType(temp,typeof(T)));
			}
			for (int i = mid; i < imDstWidth - mid; i++) {
				float temp = 0;	
				for (int kernelj = -mid; kernelj <= mid; kernelj++){
					temp += (float)Convert.ChangeType(_Src.Get (i + kernelj, j),typeof(float))* _KernelX [kernelj + mid]; 
				}
				_Dst.Set (i, j, (T)Convert.ChangeType(temp,typeof(T)));
			}
			// In the right band kernelj stops at imDstWidth-1-i, so the last column read is the
			// final one.
			for (int i = imDstWidth - mid; i < imDstWidth; i++) {
				float temp = 0;
				for (int kernelj = -mid; kernelj <= imDstWidth - 1 - i; kernelj++){ 
					temp += (float)Convert.ChangeType(_Src.Get ( i + kernelj, j),typeof(float))* _KernelX [kernelj + mid]; 
				}
				_Dst.Set (i , j , (T)Convert.ChangeType(temp,typeof(T)));
			}
		}
	}

	public static void ConvolveY<T,K> (ref SgSignal<T> _Dst, SgSignal<K> _Src, float[] _KernelY) where T:IConvertible where K:IConvertible 
	{
		int imDstWidth = _Src.GetWidth ();
		int imDstHeight = _Src.GetHeight ();
		int mid = _KernelY.Length/2;
		for (int i = 0; i < imDstWidth; i++)				// convolution image _Dst sur l'axe y
		{
			for (int j = 0; j < mid; j++) {
				float temp = 0;
				for (int kerneli = -j; kerneli <= mid; kerneli++) {
					temp += (float)Convert.ChangeType(_Src.Get ( i , j + kerneli),typeof(float))* _KernelY [kerneli + mid]; 
				}
				_Dst.Set ( i , j , (T)Convert.ChangeType(temp,typeof(T)));
			}
			for (int j = mid; j < imDstHeight - mid; j++) {
				float temp = 0;
				for (int kerneli = -mid; kerneli <= mid; kerneli++) {
					temp += (float)Convert.ChangeType(_Src.Get ( i , j + kerneli),typeof(float))* _KernelY [kerneli + mid]; 
				}
				_Dst.Set ( i , j , (T)Convert.ChangeType(temp,typeof(T)));
			}
			for (int j = imDstHeight - mid; j < imDstHeight; j++) {
				float temp = 0;
				for (int kerneli = -mid; kerneli <= imDstHeight - 1 - j; kerneli++)
				temp += (float)Convert.ChangeType(_Src.Get ( i , j + kerneli),typeof(float))* _KernelY [kerneli + mid]; 
				 _Dst.Set ( i , j , (T)Convert.ChangeType(temp,typeof(T)));
			}

		}
	}
	/// <summary>
	/// Allocates both buffers itself and uses the same kernel on both axes. The horizontal pass
	/// goes from T into a float buffer, and the vertical pass goes from float back to T.
	/// </summary>
	public static SgSignal<T> IsotropicConvolve<T> (SgSignal<T> _Src, float[] _DirectionalKernel) where T:IConvertible 
	{
		SgSignal<float> tmpBuffer = new SgSignal<float> ( _Src.GetWidth(), _Src.GetHeight());
		SgSignal<T> _Dst = new SgSignal<T> ( _Src.GetWidth(), _Src.GetHeight());

		ConvolveX<float,T>(ref tmpBuffer, _Src, _DirectionalKernel); 
		ConvolveY(ref _Dst, tmpBuffer, _DirectionalKernel);

		return _Dst;
	}
}
