/*
 * Finds the enclosed holes of a handwritten character and turns them into loop strokes. Strokes
 * are rasterised into a 40×40 image with background 1 and ink 0, and the connected regions are
 * labelled. Each region from index 2 on that does not touch a corner is dilated, and the original
 * points that fall inside it are kept. FindAllLoop returns these loops with their centres
 * computed; FindAllLoopDisplayer runs the same steps on Vector2 input to build 444×444 preview
 * textures of the regions and loop masks. Rasterising and mapping points back must use the same
 * centre and width.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public static class NbrRecoStrokeLoop2D
{
	/// <summary>
	/// Capsule thickness in pixels for drawn strokes; GetLoopPnts also derives its dilation count
	/// from it.
	/// </summary>
	static float m_thickness = 1.1f;
    static int m_imgSize = 40;
    static int m_displayerSize = 444;

    public static List<NbrRecoStrokeLoop> FindAllLoop(List<List<NbrRecoPnt>> _LLPnt)
    {
        List<NbrRecoStrokeLoop> LLoop = new List<NbrRecoStrokeLoop>();

        //Create Reduced Signal
        List<List<Vector2>> LLPntForS = _LLPnt.ConvertAll(NbrRecoPnt.GetLLPntToV2());
        float maxWidthToS;
        Vector2 centerToS = LLPntUtil.CenterAndSizeOfLLPoints(LLPntForS, out maxWidthToS);
        SgSignal<float> signalForDetection = LLPntsToSignal(LLPntForS, maxWidthToS, centerToS);

        //Find Connex Part
        SgSignal<int> regions = new SgSignal<int>();
        int nextRegionID=0;
        SgRegionMap.ConnexRegions(ref regions, ref nextRegionID, signalForDetection);

        List<SgRegionMap.Info> LRInfo = SgRegionMap.AnalyseRegionMap(regions);

        SgSignal<int> dilated;
        //i==0 area outside letter
        //i==1 one potential hole in letter
        for (int i = 2; i < LRInfo.Count; i++)
        {
            //Ignore white areas outside the image
            if (i == regions.Get(0) ||
                i == regions.Get(m_imgSize - 1) ||
                i == regions.Get(regions.GetNb() - m_imgSize) ||
                i == regions.Get(regions.GetNb() - 1))
            {
                // With m_imgSize 40, the checked labels sit at indices 0, 39, Nb-40 and Nb-1, and
                // a region matching any of them is skipped.
                continue;
            }
            //Ignore white areas too small to fournish reliable information
            if (LRInfo[i].m_Nb <= 10)
            {
                continue;
            }

            //Create Loop
            //Remember centerToS and maxWidthToS computed before allow to keep the same scale and center in order to recovering the full spline location
            NbrRecoStrokeLoop LP = new NbrRecoStrokeLoop(GetLoopPnts(_LLPnt, centerToS, maxWidthToS, regions, LRInfo[i].m_ID, out dilated));
            LLoop.Add(LP);
        }

        for (int i = 0; i < LLoop.Count; i++)
        {
            // Centre and radius come from the kept points in their original coordinates, not
            // raster ones.
            LLoop[i].ComputeCenter();
        }

        return LLoop;
    }

    public static SgSignal<float> LLPntsToSignal(List<List<Vector2>> _LLPnt, float _maxWidth, Vector2 _center)
    {
        int half = m_imgSize >> 1;
        Vector2 newCenter = new Vector2(half, half);
        byte color = 0;
        SgSignal<float> S = new SgSignal<float>(m_imgSize, m_imgSize);
        S.SetAll( 1.0f );
        // The ratio is 800/(28·_maxWidth), e.g. about 0.286 for a width of 100.
        float rescaleRatio = 20*m_imgSize/(28*_maxWidth);

        for (int i = 0; i < _LLPnt.Count; i++)
        {
            List<Vector2> splineKeyPnt = _LLPnt[i];
            // Each stroke needs at least one point; a single-point stroke draws nothing.
            Vector2 prePnt = LLPntUtil.TranslateAndRescaleCoordinateSystem(splineKeyPnt[0],_center,newCenter,rescaleRatio);
            for (int j = 1; j < splineKeyPnt.Count; j++)
            {
                Vector2 currPnt = LLPntUtil.TranslateAndRescaleCoordinateSystem(splineKeyPnt[j], _center, newCenter, rescaleRatio);

                float distancePreCurr = Vector2.Distance(prePnt, currPnt);
                // Each segment is lengthened at both ends by min(1.5·length, 2) pixels, e.g. 1.5
                // for a segment of length 1 and 2 for length 4, so consecutive capsules overlap.
                float width = Mathf.Min(1.5f * distancePreCurr, 2.0f);

                Vector2 preExtra = prePnt + (prePnt - currPnt).normalized * width;
                Vector2 currExtra = currPnt + (currPnt - prePnt).normalized * width;

                // Ink value 0 against the 1.0 background; the byte converts to float.
                S.SetCapsule(preExtra, currExtra, m_thickness, color);
                prePnt = currPnt;
            }
        }
        S.SetBorder( 1.0f );
        return S;
    }

    static List<NbrRecoPnt> GetLoopPnts(List<List<NbrRecoPnt>> _LLPnt, Vector2 _center, float _mawWidthOfLLPnt, SgSignal<int> _region, int _regionIdx, out SgSignal<int> _dilated)
    {
        List<NbrRecoPnt> listPnt = new List<NbrRecoPnt>();

        SgSignal<int> sig1 = new SgSignal<int>();
        SgCalcul.EqualValue(ref sig1, _region, _regionIdx);
        
        SgSignal<int> sig2 = new SgSignal<int>();
        // With thickness 1.1, maxIter is 3, so the loop runs once for two dilations and the line
        // after it adds a third, growing the region by three 8-connected steps.
        int maxIter = Mathf.FloorToInt(m_thickness) * 2 + 1;
        for (int i = 0; i < maxIter - 1; i += 2)
        {
            // Dilation writes into a separate output, so the two buffers alternate as source and
            // target.
            SgMorpho.DilateOnce8C(ref sig2, sig1);
            SgMorpho.DilateOnce8C(ref sig1, sig2);
        }
        SgMorpho.DilateOnce8C(ref sig2, sig1);
        sig1 = sig2;
        _dilated = sig1;

        int half = m_imgSize >> 1;
        Vector2 newCenter = new Vector2(half, half);
        float rescaleRatio = 20*m_imgSize/(28*_mawWidthOfLLPnt);

        for (int i = 0; i < _LLPnt.Count; i++)
        {
            List<NbrRecoPnt> splineKeyPnt = _LLPnt[i];
            for (int j = 0; j < splineKeyPnt.Count; j++)
            {
                // Uses the same ratio and centres as LLPntsToSignal, so points land on the pixels
                // where their strokes were drawn.
                P2i trsPoint = LLPntUtil.TranslateAndRescaleCoordinateSystem(splineKeyPnt[j], _center, newCenter, rescaleRatio);
                if (_dilated.GetRect2i().Contains(trsPoint) && _dilated.Get(trsPoint) >= 1)
                {
                    // Kept points stay in stroke order with the strokes concatenated, and a stroke
                    // that crosses the region contributes only its inside points.
                    listPnt.Add(splineKeyPnt[j]);
                }
            }
        }
        return listPnt;
    }

    public static void DrawLLPntsInSignal(ref SgSignal<int> _Signal, List<NbrRecoPnt> _LLPnt, float _maxWidth, Vector2 _center, int _color)
    {
        int half = m_imgSize >> 1;
        Vector2 newCenter = new Vector2(half, half);

        SgSignal<int> outside = new SgSignal<int>( m_imgSize, m_imgSize );
        outside.SetAll( 1 );

        float rescaleRatio = 20*m_imgSize/(28*_maxWidth);

        for (int i = 0; i < _LLPnt.Count; i++)
        {
            P2i trscPoint = LLPntUtil.TranslateAndRescaleCoordinateSystem(_LLPnt[i], _center, newCenter, rescaleRatio);

            // Each point's pixel is overwritten with _color, replacing its region label.
            _Signal.Set(trscPoint,_color);
        }
    }

	public static void FindAllLoopDisplayer(List<List<Vector2>> _LLPnt, out Texture2D _tex, out Texture2D _segmentationTex)
	{
        List<NbrRecoStrokeLoop> LLoop = new List<NbrRecoStrokeLoop>();

		List<List<Vector2>> LPntForS = _LLPnt;
		float maxWidthToS;
		Vector2 centerToS = LLPntUtil.CenterAndSizeOfLLPoints(LPntForS, out maxWidthToS);
        SgSignal<float> signalForDetection = LLPntsToSignal(LPntForS, maxWidthToS, centerToS);
        SgSignal<Color> signalToDraw = new SgSignal<Color>(signalForDetection.GetSize());

        SgSignal<int> regions = new SgSignal<int>();
        int nextRegionID = 0;
        SgRegionMap.ConnexRegions(ref regions, ref nextRegionID, signalForDetection);

        SgColor.ColorFromRegion(ref signalToDraw, regions);
        signalToDraw = SgTransform.Resize(signalToDraw, new P2i(m_displayerSize, m_displayerSize));
        
        _tex = new Texture2D( signalToDraw.GetWidth(), signalToDraw.GetHeight() );

        SgColor.TextureFromColor(ref _tex, signalToDraw);

        List<SgRegionMap.Info> LRInfo = SgRegionMap.AnalyseRegionMap(regions);

        SgSignal<int> dilated;
        SgSignal<int> dilatedAll = new SgSignal<int>(signalForDetection.GetSize());

		//i==0 area outside letter
        //i==1 one potential hole in letter
        for (int i = 2; i < LRInfo.Count; i++)
        {
            //Ignore white areas outside the image
            if (i == regions.Get(0) ||
                i == regions.Get(m_imgSize - 1) ||
                i == regions.Get(regions.GetNb() - m_imgSize) ||
                i == regions.Get(regions.GetNb() - 1))
            {
                continue;
            }
            //Create Loop
            //Remember centerToS and maxWidthToS computed before allow to keep the same scale and center in order to recovering the full spline location
            NbrRecoStrokeLoop SL = new NbrRecoStrokeLoop(GetLoopPnts(_LLPnt.ConvertAll(NbrRecoPnt.GetLLV2ToPnt()), centerToS, maxWidthToS, regions, LRInfo[i].m_ID, out dilated));
            LLoop.Add(SL);

            SgCalcul.AddEqual(ref dilatedAll, dilated);
        }
        // The region count includes the indices skipped above.
        Debug.Log("Found " + LRInfo.Count.ToString() + " regions. And " + LLoop.Count.ToString() + " loops.");

        foreach (NbrRecoStrokeLoop SL in LLoop)
        {
            // ++nextRegionID gives each loop's points a fresh label after nextRegionID, so each
            // loop gets its own colour.
            DrawLLPntsInSignal(ref regions, SL.m_LPnt, maxWidthToS, centerToS, ++nextRegionID);
        }

        SgColor.ColorFromRegion(ref signalToDraw, regions);
        signalToDraw = SgTransform.Resize(signalToDraw, new P2i(m_displayerSize, m_displayerSize));
        
        _tex = new Texture2D( signalToDraw.GetWidth(), signalToDraw.GetHeight() );
        
        SgColor.TextureFromColor(ref _tex, signalToDraw);
        
        SgSignal<Color> signalLoopsToDraw = new SgSignal<Color>(dilatedAll.GetSize());
        SgColor.ColorFromRegion(ref signalLoopsToDraw, dilatedAll);
        // Loop masks are coloured by their summed values, so overlapping masks show as separate
        // values.
        signalToDraw = SgTransform.Resize(signalLoopsToDraw, new P2i(m_displayerSize, m_displayerSize));
        
        _segmentationTex = new Texture2D( signalToDraw.GetWidth(), signalToDraw.GetHeight() );
        
        SgColor.TextureFromColor(ref _segmentationTex, signalToDraw);
    }
}
