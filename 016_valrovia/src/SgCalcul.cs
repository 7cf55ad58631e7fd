/*
 * Provides pixel-wise arithmetic on signals. Results are written either in place into the first
 * argument or into a Dst that is reallocated at the source's size when it is null or of another
 * size. Where two sources are combined, their sizes must match; on a mismatch a message is logged
 * and nothing is written, so a null Dst stays null.
 */
using UnityEngine;

public class SgCalcul
{
    /// <summary>
    /// ScMain passes 0 and 10000000 here to turn negative values into 0.
    /// </summary>
    public static void Clamp(ref SgSignal<float> SrcDst, float Min, float Max)
    {
        int NbPixels = SrcDst.GetNb();
        for (int i = 0; i < NbPixels; i++)
        {
            SrcDst.Set(i, Mathf.Clamp(SrcDst.Get(i),Min,Max));
        }
    }
    public static void AddEqual(ref SgSignal<float> SrcDst,float _f)
    {
        int NbPixels = SrcDst.GetNb();
        for (int i = 0; i < NbPixels; i++)
        {
            SrcDst.Set(i, SrcDst.Get(i) + _f);
        }
    }
    /// <summary>
    /// No size check is needed here, because Dst is sized from Src1, the only source.
    /// </summary>
    public static void Add(ref SgSignal<float> Dst,SgSignal<float> Src1,  float _f)
    {
        if (Dst == null || Dst.GetSize() != Src1.GetSize())
        {
            Dst = new SgSignal<float>(Src1.GetWidth(),Src1.GetHeight());
        }
        int NbPixels = Dst.GetNb();
        for (int i = 0; i < NbPixels; i++)
        {
            Dst.Set(i, Src1.Get(i)+_f);
        }
    }
    public static void Add(ref SgSignal<float> Dst, SgSignal<float> Src1, SgSignal<float> Src2)
    {
        if (Src1.GetSize() != Src2.GetSize())
        {
            Debug.Log("Signal of different size in ScOperator.Add");
            return;
        }
        if (Dst == null || Dst.GetSize() != Src1.GetSize())
        {
            Dst = new SgSignal<float>(Src1.GetWidth(), Src1.GetHeight());
        }
        int NbPixels = Dst.GetNb();
        for (int i = 0; i < NbPixels; i++)
        {
            Dst.Set(i, Src1.Get(i)+Src2.Get(i));
        }
    }
 
    /// <summary>
    /// Computes Src1 = Src1*_Multiply1 + Src2*_Multiply2 + _Add in place. With the arguments 1, -1
    /// and 0 it subtracts Src2, which is how ScMain combines its two distance maps.
    /// </summary>
    public static void AddEqual(ref SgSignal<float> Src1, float _Multiply1,SgSignal<float> Src2, float _Multiply2, float _Add)
    {
        if (Src1.GetSize() != Src2.GetSize())
        {
            Debug.Log("Signal of different size in ScOperator.Add");
            return;
        }
        int NbPixels = Src1.GetNb();
        for (int i = 0; i < NbPixels; i++)
        {
            Src1.Set(i, Src1.Get(i) * _Multiply1 + Src2.Get(i) * _Multiply2+_Add);
        }
    }
    /// <summary>
    /// Uses the same formula as the in-place version but leaves both sources unchanged.
    /// </summary>
    public static void Add(ref SgSignal<float> Dst, SgSignal<float> Src1, float _Multiply1, SgSignal<float> Src2, float _Multiply2, float _Add)
    {
        if (Src1.GetSize() != Src2.GetSize())
        {
            Debug.Log("Signal of different size in ScOperator.Add");
            return;
        }
        if (Dst == null || Dst.GetSize() != Src1.GetSize())
        {
            Dst = new SgSignal<float>(Src1.GetWidth(), Src1.GetHeight());
        }
        int NbPixels = Dst.GetNb();
        for (int i = 0; i < NbPixels; i++)
        {
            Dst.Set(i, Src1.Get(i) * _Multiply1 + Src2.Get(i) * _Multiply2 + _Add);
        }
    }

    /// <summary>
    /// Writes a binary mask: 1 where Src equals value and 0 elsewhere.
    /// </summary>
    public static void EqualValue(ref SgSignal<int> Dst, SgSignal<int> Src, int value)
    {
        if (Dst == null || Dst.GetSize() != Src.GetSize())
        {
            Dst = new SgSignal<int>(Src.GetWidth(), Src.GetHeight());
        }
        int NbPixels = Src.GetNb();
        for (int i = 0; i < NbPixels; i++)
        {
            Dst.Set(i, (Src.Get(i) == value)?1:0);
        }
    }
    /// <summary>
    /// Integer counterpart of the in-place add: Src1 accumulates Src2.
    /// </summary>
    public static void AddEqual(ref SgSignal<int> Src1,  SgSignal<int> Src2)
    {
        if (Src1.GetSize() != Src2.GetSize())
        {
            Debug.Log("Signal of different size in ScOperator.Add");
            return;
        }
        int NbPixels = Src1.GetNb();
        for (int i = 0; i < NbPixels; i++)
        {
            Src1.Set(i, Src1.Get(i) + Src2.Get(i));
        }
    }

 }
