/*
 * Runs an image-analysis pipeline on one digit shape at a time and shows its stages in an IMGUI
 * window. Start loads a file list and runs Play on a drawing from Resources, while the buttons
 * instead rasterise a stroke file's point lists. Play turns the shape into a float signal and
 * blurs it. It then traces one edge, builds two Dijkstra distance maps from that edge and
 * subtracts them, bands the result into levels and labels connected regions. It writes shared
 * fields (m_Sg6, LRegInfo, m_ACompass[0] and the textures) that OnGUI reads every frame, so Play
 * must have run before OnGUI draws.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScMain : MonoBehaviour
{
    /// <summary>
    /// Serves both as file names under Resources/NumbersDrawing and as the toolbar labels, so a
    /// toolbar index is also a drawing index.
    /// </summary>
    string[] ALetterName = {"0","1","1bis","2", "2bis", "2ter", "2quad",
                            "3","4","4bis",
                            "5","6","7","7bis",
                            "8","9","9bis"};
    /// <summary>
    /// Index into ALetterName; the starting value 3 selects "2".
    /// </summary>
    int m_CurrentLetter = 3;

    /// <summary>
    /// Gaussian blur scale used by Play; the slider keeps it within 2..20.
    /// </summary>
    float m_Scale = 20;

    /// <summary>
    /// Index into m_KoFile.m_LFiles of the stroke file the buttons load.
    /// </summary>
    private int CurrentFile=0;

    KoFile m_KoFile = new KoFile();

    public Texture2D m_Tex6;
    SgSignal<Color> m_Image;
    SgSignal<float> m_SgCost;
    SgSignal<float> m_SgDist,m_SgDist2;
    SgSignal<float> m_Sg6,m_Sg6Fuzz,m_Sg6Somme;

    Texture2D m_Texture,m_TextureCost,m_TextureDist,m_TextureRegion;
    Texture2D m_Texture6;

    SgDijkstra Dijkstra = new SgDijkstra();

    /// <summary>
    /// Play and OnGUI use slot 0 only.
    /// </summary>
    SgCompass[] m_ACompass = new SgCompass[16];

    List<SgRegionMap.Info> LRegInfo;

    void Start()
    {
        m_KoFile.StartFiles("AnnotedData");

        Play(false);
    }
    /// <summary>
    /// Moves 2020 files forward when sens &gt; 0, or back otherwise, wrapping around the list. The
    /// back branch adds Count - 2020 % Count, which subtracts 2020 modulo Count without going
    /// negative. With 7 files, 2020 % 7 = 4: from 0, forward gives 4 and back gives 3, and forward
    /// from 3 gives 2023 % 7 = 0. The list must be non-empty, since both branches take a modulo by
    /// its count.
    /// </summary>
    void ChangeCurrentFile(int sens)
    {
        if (sens > 0)
        {
            CurrentFile += 2020;
        }
        else
        {
            CurrentFile += m_KoFile.m_LFiles.Count - 2020 % m_KoFile.m_LFiles.Count;
        }
        CurrentFile %= m_KoFile.m_LFiles.Count;
            
            }
    /// <summary>
    /// Reads the text of the current file and parses it as JSON into a fresh Info.
    /// </summary>
    KoFile.Info ReadFileInfo()
    {
        KoFile.Info info = new KoFile.Info();
        string StrJsonData = KoFile.ReadTxtInFile(m_KoFile.m_LFiles[CurrentFile]);
        info.Parse(StrJsonData);
        return info;
    }
    /// <summary>
    /// Returns the axis-aligned box around every point of all the lists. The minima start at
    /// float.MaxValue and the maxima at float.MinValue, so the first point replaces them. With no
    /// points at all, the start values remain and width and height come out negative.
    /// </summary>
    Rect MinMaxFromLLPnt(List<List<Vector2>> _LLP)
    {
        Rect Result=new Rect(float.MaxValue, float.MaxValue, 0f, 0f);
        float MaxX= float.MinValue;
        float MaxY = float.MinValue;
        for (int i=0;i<_LLP.Count;i++)
        {
            for(int j = 0; j < _LLP[i].Count; j++)
            {
                float x = _LLP[i][j].x;
                float y = _LLP[i][j].y;
                if (Result.x > x)
                {
                    Result.x = x;
                }
                if (Result.y > y)
                {
                    Result.y = y;
                }
                if (MaxX < x)
                {
                    MaxX = x;
                }
                if (MaxY < y)
                {
                    MaxY = y;
                }
            }
        }
        Result.width = MaxX-Result.x;
        Result.height = MaxY-Result.y;
        return Result;
    }
    /// <summary>
    /// Maps each point into _RDst with one uniform scale, the smaller of the two axis ratios, so
    /// the shape keeps its proportions; the offsets send _RSrc's corner onto _RDst's corner.
    /// Example: _RSrc (10,20,100,50) into _RDst (32,32,64,64) gives FStretch 0.64, _FX 25.6 and _FY
    /// 19.2, so (10,20) lands on (32,32) and (110,70) on (96,64). Consecutive points of each list
    /// are joined by a capsule, so a list with a single point draws nothing.
    /// </summary>
    void DrawLLPnt(ref SgSignal<float> SDst, List<List<Vector2>> _LLP, Rect _RSrc, Rect _RDst)
    {
        float FStretch;
        float _FX, _FY;

        FStretch = Mathf.Min(_RDst.width / _RSrc.width, _RDst.height / _RSrc.height);
        _FX = _RDst.x - FStretch * _RSrc.x;
        _FY = _RDst.y - FStretch * _RSrc.y;

        for (int i = 0; i < _LLP.Count; i++)
        {
            if (_LLP[i].Count > 0)
            {
                P2i P0;
                {
                    float x = _LLP[i][0].x* FStretch + _FX;
                    float y = _LLP[i][0].y* FStretch + _FY;
                    P0 = new P2i(Mathf.RoundToInt(x), Mathf.RoundToInt(y));
                }
                for (int j = 1; j < _LLP[i].Count; j++)
                {
                    P2i P1;
                    {
                        float x = _LLP[i][j].x* FStretch + _FX;
                        float y = _LLP[i][j].y* FStretch + _FY;
                        P1 = new P2i(Mathf.RoundToInt(x), Mathf.RoundToInt(y));
                    }
                    SDst.SetCapsule(P0, P1, 2.7f, 10f);
                    P0 = P1;
                }
            }
        }
    }
    /// <summary>
    /// Rasterises the file's strokes into a 128x128 signal, fitted into the centred square from 32
    /// to 96, which leaves an empty margin of a quarter of the size on every side.
    /// </summary>
    SgSignal<float> CreateTextureFromAnnotedData(KoFile.Info info)
    {

        SgSignal<float> S;
        Rect RSrc, RDst;

        int SnMap = 128;
        S = new SgSignal<float>(SnMap, SnMap);
        RDst = new Rect(SnMap / 4, SnMap / 4, SnMap / 2, SnMap / 2);

        RSrc=MinMaxFromLLPnt(info.m_LLPnt);
        DrawLLPnt(ref S,info.m_LLPnt, RSrc,RDst);
        return S;
    }
    /// <summary>
    /// Rebuilds every analysis field, either from the current stroke file (true) or from the
    /// drawing selected in the toolbar (false), then logs the time of each stage in milliseconds.
    /// </summary>
    void Play(bool UseAnnotedData)
    {
        float Time0,Time1,Time2,Time3,Time4,Time5,Time6,Time65,Time7,Time8;
        float KMin=1f;

        Time0 = Time.realtimeSinceStartup;

        if (UseAnnotedData)
        {
            KoFile.Info info = ReadFileInfo();
            m_Sg6 = CreateTextureFromAnnotedData(info);
            // The rasterised strokes also become the source texture shown in the top-left panel.
            SgColor.ColorFromFloat(ref m_Image, m_Sg6, 0f, 10f, Color.red, Color.green);
            SgColor.TextureFromColor(ref m_Tex6, m_Image);
            KMin = 0f;
        }
        else
        {
            // Loads the drawing selected in the toolbar from Resources.
            m_Tex6 = (Texture2D)Resources.Load("NumbersDrawing/" + ALetterName[m_CurrentLetter]);
            SgColor.ColorFromTexture(ref m_Image,m_Tex6);
            // Only the alpha channel is kept, scaled by 10, because FloatFromColor takes its
            // factors in the order red, blue, green, alpha; the signal is then resized to 256x256.
            SgColor.FloatFromColor(ref m_Sg6, m_Image, 0f,0f, 0f, 10f);
            m_Sg6 = SgTransform.Resize(m_Sg6, new P2i(256, 256));
            KMin = 0f;
        }

        {
            Time1 = Time.realtimeSinceStartup;

            // Creation de la compass
            m_ACompass[0] = new SgCompass();
            // Casts rays of length 64 from (64,64) over the unblurred shape; OnGUI draws the
            // points where they hit.
            m_ACompass[0].ComputeCompass(m_Sg6, new P2i(64, 64), 64);
        }

        SgConvolve.GaussianFuzz(ref m_Sg6Fuzz, m_Sg6, m_Scale);
        // Shifts the blurred signal down by KMin, and the clamp then turns any negative value into
        // 0.
        SgCalcul.AddEqual(ref m_Sg6Fuzz, -KMin);
        SgCalcul.Clamp(ref m_Sg6Fuzz, 0, 10000000);

        Time2 = Time.realtimeSinceStartup;

        // Construction d'un poly2i autour de la zone noire    
        Poly2i P;
        SgSignal<float> S0 = null;
        // S0 is used further down as a mask on the distance map.
        SgMorpho.ThresholdMin(ref S0, m_Sg6Fuzz, 0f);

        // P is a single traced edge of the blurred signal, and it is the source of both distance
        // maps below.
        P = SgFollowEdge.FollowOneEdge(m_Sg6Fuzz);
        SgColor.ColorFromFloat(ref m_Image, m_Sg6Fuzz, 0f, 10f, Color.red, Color.green);
        // m_Texture6 is shown in the bottom-left panel and is also the marker image OnGUI uses for
        // region centres.
        SgColor.TextureFromColor(ref m_Texture6, m_Image);

        {
            Time3 = Time.realtimeSinceStartup;

            SgSignal<float> SEdge = new SgSignal<float>(m_Sg6.GetSize());
            // A uniform cost of 1 per pixel gives the plain distance map, while SFuzz below gives
            // a cost of 1 plus the shape value.
            SEdge.SetAll(1f, null);

            SgSignal<float> SFuzz=null;
            SgCalcul.Add(ref SFuzz,m_Sg6, 1f);

            // Calcul a partir du contour choisi
            Dijkstra.ComputeDistMap(ref m_SgDist2, SEdge, P.m_LP, 1000f);

            // Calcul a partir du contour choisi
            Dijkstra.ComputeDistMap(ref m_SgDist,SFuzz, P.m_LP, 1000f);

            {
                // From here on, m_SgDist is overwritten in place with the weighted distance minus
                // the plain one (1*m_SgDist - 1*m_SgDist2 + 0).
                Time4 = Time.realtimeSinceStartup;

                // Calcul d'un Signal zero a un bord et +inf a l'autre
                SgCalcul.AddEqual(ref m_SgDist, 1f,m_SgDist2,-1f,0f);

                // Conservation seulement de la region stroke
                m_SgDist.SetMask(S0, 0f);
                m_SgDist.SetMask(m_Sg6, 0f);

                {
                    Time5 = Time.realtimeSinceStartup;

                    // Transformation logarithmique
                    int NbStep = 16;
                    SgSignal<float> InZeroOne = null;
                    // Splits m_SgDist over the range from 0 to the signal's width into NbStep
                    // levels. The result is coloured on a 0..1 scale and also drives the contours
                    // and the region labels.
                    SgMorpho.MultiThreshold(ref InZeroOne, m_SgDist, 0, m_SgDist.GetWidth(), NbStep);

                    // Transformation en image de couleurs
                    SgColor.ColorFromFloat(ref m_Image, InZeroOne, 0f, 1f, Color.red, Color.green);
                    SgColor.TextureFromColor(ref m_TextureDist, m_Image);

                    Time6 = Time.realtimeSinceStartup;

                    SgSignal<float> SLevels = new SgSignal<float>(InZeroOne.GetSize());
                    SgSignal<float> SThreshold = null;
                    // For each level from 2 to 15, the threshold sits just under Step/16 (for Step
                    // 2, 1.99/16 = 0.124375 against 0.125). Every edge of the thresholded signal
                    // is traced and its pixels are stamped with Step, so a later step overwrites
                    // an earlier one where their edges meet.
                    for (int Step = 2; Step < NbStep; Step++)
                    {
                        SgMorpho.ThresholdMax(ref SThreshold, InZeroOne, (Step - 0.01f) / NbStep);
                        List<Poly2i> LEdges = SgFollowEdge.FindAllEdges(SThreshold);
                        for (int i = 0; i < LEdges.Count; i++)
                        {
                            for (int j = 0; j < LEdges[i].m_LP.Count; j++)
                            {
                                SLevels.Set(LEdges[i].m_LP[j], (float)Step);
                            }
                        }
                    }

                    Time7 = Time.realtimeSinceStartup;

                    SgColor.ColorFromFloat(ref m_Image, SLevels, 0f, 8f, Color.red, Color.green);
                    // The region colouring a few lines below writes into this same texture, so
                    // that colouring is the image OnGUI shows in the bottom-right panel.
                    SgColor.TextureFromColor(ref m_TextureRegion, m_Image);

                    SgSignal<int> Integral0 = new SgSignal<int>();
                    int NbRegion = 0;
                    // Labels the connected regions of the banded signal; LRegInfo then holds
                    // per-region data that OnGUI reads by label.
                    SgRegionMap.ConnexRegions(ref Integral0, ref NbRegion, InZeroOne);
                    SgColor.ColorFromRegion(ref m_Image, Integral0);
                    SgColor.TextureFromColor(ref m_TextureRegion, m_Image);

                    Time65 = Time.realtimeSinceStartup;
                    LRegInfo = SgRegionMap.AnalyseRegionMap(Integral0);
                }
            }
        }

        Time8 = Time.realtimeSinceStartup;

        Debug.Log("Time Spend in ms : " + ((Time8 - Time0) * 1000).ToString());
        // The stage timings are concatenated without separators; each is the gap between two
        // consecutive timestamps, and the last two stages are split at Time65.
        Debug.Log("11 : " + ((Time1 - Time0) * 1000).ToString() +
            "12 : " + ((Time2 - Time1) * 1000).ToString() +
            "13 : " + ((Time3 - Time2) * 1000).ToString() +
            "14 : " + ((Time4 - Time3) * 1000).ToString());
         Debug.Log("15 : " + ((Time5 - Time4) * 1000).ToString() +
            "16 : " + ((Time6 - Time5) * 1000).ToString() +
             "17 : " + ((Time7 - Time6) * 1000).ToString() +
              "18 : " + ((Time65 - Time7) * 1000).ToString());
        Debug.Log("2 : " + ((Time8 - Time65) * 1000).ToString());
    }


    /// <summary>
    /// Lists every border pixel once: the first loop takes the full top and bottom rows, and the
    /// second takes the side columns without their corners. A 4x3 signal gives 8 + 2 = 10 points;
    /// with height 1 the two rows coincide and each pixel appears twice.
    /// </summary>
    List<P2i> CreateListEdge(SgSignal<float> _Sg6)
    {
        List<P2i> L = new List<P2i>();
        for (int i = 0; i < _Sg6.GetWidth(); i++)
        {
            L.Add(new P2i(i, 0));
            L.Add(new P2i(i, _Sg6.GetHeight() - 1));
        }
        for (int i = 1; i < _Sg6.GetHeight() - 1; i++)
        {
            L.Add(new P2i(0, i));
            L.Add(new P2i(_Sg6.GetWidth() - 1, i));
        }
        return L;
    }
    /// <summary>
    /// Stores at each pixel its distance in pixels to the nearest border, the minimum of i, j,
    /// Width-1-i and Height-1-j. In a 5x5 signal the centre gets 2 and every border pixel gets 0.
    /// </summary>
    SgSignal<float> CreateDistToEdge(int _Width,int _Height)
    {
        SgSignal<float> T = new SgSignal<float>(_Width, _Height);
        for (int j = 0; j < _Height; j++)
        {
            for (int i = 0; i < _Width; i++)
            {
                float f1 = Mathf.Min(i, j);
                float f2 = Mathf.Min(_Width-1-i, _Height-1-j);
                T.Set(i, j, Mathf.Min(f1,f2));
            }
        }  
        return T;
    }
    /// <summary>
    /// Maps each value v in place to 1 + 9v, so 0 becomes cost 1 and 1 becomes cost 10.
    /// </summary>
    void ComputeCost(SgSignal<float> _SF)
    {
        int NbPixels = _SF.GetNb();
        for (int i = 0; i < NbPixels; i++)
        {
            _SF.Set(i, 1f + 9 * _SF.Get(i));
        }
    }
    void Update()
    {
    }
    /// <summary>
    /// Draws four 256-pixel panels in a 2x2 grid with 10-pixel gaps: the source top-left, the
    /// distance levels top-right, the blurred shape bottom-left and the regions bottom-right. It
    /// reads fields that Play fills, so it depends on Play having run.
    /// </summary>
    void OnGUI()
    {
        int Size = 256;

        GUI.DrawTexture(new Rect(0, Size + 10, Size, Size), m_Texture6);
        GUI.DrawTexture(new Rect(Size + 10, 0, Size, Size), m_TextureDist);
        GUI.DrawTexture(new Rect(0, 0, Size, Size), m_Tex6);
        GUI.DrawTexture(new Rect(Size + 10, Size + 10, Size, Size), m_TextureRegion);

        Rect R = new Rect(Screen.width - 400, Screen.height - 50, 400, 50);
        int chosenLetter=GUI.Toolbar(R,m_CurrentLetter, ALetterName);
        if (chosenLetter != m_CurrentLetter)
        {
            m_CurrentLetter = chosenLetter;
            // Start reloads the file list and reruns Play on the newly chosen drawing.
            Start();
        }

        R = new Rect(Screen.width - 200, Screen.height - 100, 150, 50);
        // A new scale only takes effect on the next Play; moving the slider does not recompute
        // anything by itself.
        float scale = GUI.HorizontalSlider(R, m_Scale, 2f, 20);
        if (scale != m_Scale)
        {
            m_Scale = scale;
        }
        R.x -= 100;
        R.width = 100;
        // The returned text is not read, so this field only displays the scale.
        GUI.TextField(R, m_Scale.ToString());

        // Converts signal pixels to panel pixels: the factor is 1 for a 256-wide signal and 2 for
        // a 128-wide one. Each marker is 8x8 and centred on its point, and y is flipped because
        // GUI y grows downward.
        float KStretch = (float)Size / (float)m_Sg6.GetWidth();
        // Label 0 is skipped, and only regions whose m_Nb is above 20 get a marker at their mean
        // point.
        for (int i = 1; i < LRegInfo.Count; i++)
        {
            if (LRegInfo[i].m_Nb > 20) {
                Vector2 V=LRegInfo[i].GetMeanPnt();
                GUI.DrawTexture(new Rect(V.x * KStretch - 4,
                    Size-V.y * KStretch - 4, 8, 8), m_Texture6);
            }
        }
        for (int i = 0; i < m_ACompass[0].GetNbAngle(); i++)
        {
            float dist = m_ACompass[0].GetDist(i);
            // float.MaxValue marks a ray that found nothing. Every other ray is drawn at its hit
            // point, measured from the same centre (64,64) used in Play.
            if (dist != float.MaxValue)
            {
                P2i p2 = m_ACompass[0].GetEndPnt(new P2i(64,64), i, dist);
                GUI.DrawTexture(new Rect(p2.x * KStretch - 4,
                    Size - p2.y * KStretch - 4, 8, 8), m_TextureDist);
            }
        }


        {
            Rect R1 = new Rect(Screen.width - 100, 0, 100, 80);
            // Next and Prec move CurrentFile and rerun Play on stroke data, while Again reruns
            // Play on the current file.
            if (GUI.Button(R1, "Test Next"))
            {
                ChangeCurrentFile(1);
                Play(true);
            }
        }
        {
            Rect R1 = new Rect(Screen.width - 100, 100, 100, 80);
            if (GUI.Button(R1, "Test Prec"))
            {
                ChangeCurrentFile(-1);
                Play(true);
            }
        }

        {
            Rect R1 = new Rect(Screen.width - 200, 0, 100, 80);
            if (GUI.Button(R1, "Test Again"))
            {
                Play(true);
            }
        }
    }
}
