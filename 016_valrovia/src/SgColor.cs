/*
 * Converts between signals of floats, bytes, region labels and colours, and between colour signals
 * and Unity textures or PNG files. The colour functions allocate a new output signal through ref
 * when it is null or of a different size. This lets callers reuse one buffer across calls.
 * TextureFromColor uploads a colour signal to a texture for display, and ColorFromTexture goes the
 * other way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SgColor
{
    /// <summary>
    /// Maps fMin to CMin and fMax to CMax linearly. Color.Lerp clamps the factor to 0..1, so values
    /// outside the range saturate. With the range 0..10 and red to green, a value of 5 gives (0.5,
    /// 0.5, 0, 1).
    /// </summary>
    public static void ColorFromFloat(ref SgSignal<Color> _ColorSignal, SgSignal<float> _floatSignal,float fMin,float fMax,Color CMin,Color CMax)
    {
        if (_ColorSignal == null || _ColorSignal.GetSize() != _floatSignal.GetSize())
        {
            _ColorSignal = new SgSignal<Color>(_floatSignal.GetWidth(), _floatSignal.GetHeight());
        }
        int NbPixels = _floatSignal.GetNb();
        for (int i = 0; i < NbPixels; i++)
        {
            float fInterp = (_floatSignal.Get(i) - fMin) / (fMax - fMin);
            _ColorSignal.Set(i, Color.Lerp(CMin, CMax, fInterp));
        }
    }
    /// <summary>
    /// The interpolation factor is the byte divided by 255, so 0 gives CMin and 255 gives CMax.
    /// </summary>
    public static void ColorFromByte(ref SgSignal<Color> _ColorSignal, SgSignal<byte> _byteSignal, float bMin, float bMax, Color CMin, Color CMax)
    {
        if (_ColorSignal == null || _ColorSignal.GetSize() != _byteSignal.GetSize())
        {
            _ColorSignal = new SgSignal<Color>(_byteSignal.GetWidth(), _byteSignal.GetHeight());
        }
        int NbPixels = _byteSignal.GetNb();
        for (int i = 0; i < NbPixels; i++)
        {
            _ColorSignal.Set(i, Color.Lerp(CMin, CMax, _byteSignal.Get(i) / 255f));
        }
    }
    /// <summary>
    /// The factors are taken in the order red, blue, green, alpha; ScMain passes (0,0,0,10) to keep
    /// ten times the alpha.
    /// </summary>
    public static void FloatFromColor(ref SgSignal<float> _DstSignal, SgSignal<Color> _ColSignal,float _RFact,float _BFact,float _GFact,float _AFact)
    {
        // Conversion from color into float
        if (_DstSignal == null || _DstSignal.GetSize() != _ColSignal.GetSize())
        {
            _DstSignal = new SgSignal<float>(_ColSignal.GetWidth(), _ColSignal.GetHeight());
        }
        int NbPixels = _ColSignal.GetNb();
        for (int i = 0; i < NbPixels; i++)
        {
            Color Cur = _ColSignal.Get(i);
            _DstSignal.Set(i, _RFact * Cur.r + _BFact * Cur.b + _GFact * Cur.g + _AFact * Cur.a);
        }
    }
    /// <summary>
    /// Each pixel value is converted to int and used as an index into _LUT, so every value must lie
    /// within 0.._LUT.Count-1.
    /// </summary>
    public static void ColorFromLUT<T>(ref SgSignal<Color> _ColorSignal, SgSignal<T> _Region, List<Color> _LUT)
    {
        if (_ColorSignal == null || _ColorSignal.GetSize() != _Region.GetSize())
        {
            _ColorSignal = new SgSignal<Color>(_Region.GetWidth(), _Region.GetHeight());
        }
        int NbPixels = _Region.GetNb();
        for (int i = 0; i < NbPixels; i++)
        {
            _ColorSignal.Set(i, _LUT[Convert.ToInt32(_Region.Get(i))]);
        }
    }
    /// <summary>
    /// Label 0 is black. Each other label j gets channels 0.25 + 0.75*((j*k) % 256)/255, with k =
    /// 31, 63 and 19 for red, green and blue. Label 1 is therefore about (0.34, 0.44, 0.31), and
    /// the colours repeat every 256 labels.
    /// </summary>
    public static void ColorFromRegion<T>(ref SgSignal<Color> _ColorSignal, SgSignal<T> _Region,int _NbRegionMax)
    {
        int NbColor=_NbRegionMax + 1;
        List<Color> ColLUT = new List<Color>(NbColor);
        ColLUT.Add(Color.black);
        for (int j = 1; j < NbColor; j++)
        {
            Color C = new Color(0.33f, 0.33f, 0.33f);
            float KBase = 0.25f;
            C.r = KBase + (((j * 31) % 256) / 255f) * (1 - KBase);
            C.g = KBase + (((j * 63) % 256) / 255f) * (1 - KBase);
            C.b = KBase + (((j * 19) % 256) / 255f) * (1 - KBase);
            ColLUT.Add(C);
        }
        ColorFromLUT<T>(ref _ColorSignal, _Region, ColLUT);
    }
    /// <summary>
    /// Produces the same colouring as the LUT version, but computed per pixel, so no maximum label
    /// is needed.
    /// </summary>
    public static void ColorFromRegion<T>(ref SgSignal<Color> _ColorSignal, SgSignal<T> _Region) where T: System.IConvertible
    {
        if (_ColorSignal == null || _ColorSignal.GetSize() != _Region.GetSize())
        {
            _ColorSignal = new SgSignal<Color>(_Region.GetWidth(), _Region.GetHeight());
        }
        int NbPixels = _Region.GetNb();
        for (int i = 0; i < NbPixels; i++)
        {
            int Region = (int)(Convert.ChangeType(_Region.Get(i), typeof(int)));
            if (Region == 0)
            {
                _ColorSignal.Set(i, Color.black);
            }
            else
            {
                Color C = new Color(0.33f, 0.33f, 0.33f);
                float KBase = 0.25f;
                C.r = KBase + (((Region * 31) % 256) / 255f) * (1 - KBase);
                C.g = KBase + (((Region * 63) % 256) / 255f) * (1 - KBase);
                C.b = KBase + (((Region * 19) % 256) / 255f) * (1 - KBase);
                _ColorSignal.Set(i, C);
            }
        }
    }


    public static void ColorFromTexture(ref SgSignal<Color> DstSignal,Texture2D Tex)
    {
        DstSignal = new SgSignal<Color>(Tex.width,Tex.height, Tex.GetPixels());
    }
    /// <summary>
    /// Reuses Tex only when its size matches and its format is RGBA32; otherwise the caller's
    /// reference is replaced by a new texture. Apply then uploads the pixels.
    /// </summary>
    public static void TextureFromColor(ref Texture2D Tex, SgSignal<Color> _ColorSignal)
    {
        if (Tex == null || Tex.width != _ColorSignal.GetWidth() ||
            Tex.height != _ColorSignal.GetHeight() || Tex.format!=TextureFormat.RGBA32)
        {
            Tex = new Texture2D(_ColorSignal.GetWidth(), _ColorSignal.GetHeight(), TextureFormat.RGBA32, false);
        }
        Tex.SetPixels(_ColorSignal.GetData());
        Tex.Apply();
    }

    /// <summary>
    /// Returns null when the file does not exist.
    /// </summary>
    public static Texture2D LoadPng(string filename)
    {

        Texture2D tex = null;
        byte[] fileData;

        if (File.Exists(filename))
        {
            fileData = File.ReadAllBytes(filename);
            tex = new Texture2D(2, 2);
            tex.LoadImage(fileData); //..this will auto-resize the texture dimensions.
        }

        return tex;
    }

    /// <summary>
    /// Creates the file, or overwrites it, with the PNG bytes.
    /// </summary>
    public static void SavePng(Texture2D tex,string filename)
    {
        byte[] bytes = tex.EncodeToPNG();
        var file = File.Open(filename, FileMode.Create);
        var binary = new BinaryWriter(file);
        binary.Write(bytes);
        file.Close();
    }

}
