/*
 * Links each child DigitRecorder to a digit recogniser. When a recorder finishes, its strokes are
 * recognised and the digit, or "X", is written to its Text. OnFoundEvent can optionally receive
 * the matching model and the strokes' bounding box, and the sample is saved under the persistent
 * data path. Start resets every recorder, which turns their writing on.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class OCR_NbrReco : MonoBehaviour
{

    #region Attributes

    NbrRecoMgr m_Reco;
    public bool m_UseMorphing;
    public bool m_SaveOnline = true;
    public delegate void OnFoundEventType( NbrRecoOneModel _MatchingRecoModel, Rect _ContainingBox );
    private delegate void ResetEventType();
    public event OnFoundEventType OnFoundEvent;
    private event ResetEventType ResetEvent;

    #endregion

    #region Methods
    //Unity function Called when game launch
    void Awake()
    {
        //Load Recognition Model
        m_Reco = new NbrRecoMgr();

        //Register Event
        foreach(Transform child in transform)
        {
            // Every direct child is expected to carry a DigitRecorder; otherwise GetComponent
            // returns null.
            DigitRecorder recorder = child.GetComponent<DigitRecorder>();
            recorder.EndDrawEvent += LanchRecognitionAndSaveResult;
            ResetEvent += recorder.Reset;
        }
    }

    void Start()
    {
        ResetAllWritter();
    }
    //Called by our external user to reset all writter attached to the object
    public void ResetAllWritter()
    {
        if (ResetEvent != null)
            ResetEvent();
    }

    //Called when a digitRecorder fire an "End Writting" event
    void LanchRecognitionAndSaveResult(List<List<Vector2>> _LLP, List<long> _LTimeDrawingStrokeInTicks, List<long> _LTimeBetweenStrokeInTicks, Text _displayText)
    {
        Rect boundingBox = new Rect();

        if (m_UseMorphing && OnFoundEvent != null)
        {
            // The box is taken from the strokes as drawn, before Recognition resizes and centres
            // them.
            boundingBox = LLPntUtil.GetBoundingBox(_LLP);
        }
        NbrRecoOneModel matchingRecoModel;
        int numberRecognized = Recognition(_LLP, out matchingRecoModel);

        if (_displayText != null)
            _displayText.text = numberRecognized < 0 ? "X" : numberRecognized.ToString();

        if (m_UseMorphing && OnFoundEvent != null)
        {
            OnFoundEvent(matchingRecoModel, boundingBox);
        }


        // -2 marks empty input, so empty input is never saved, while unrecognised drawings (-1)
        // are.
        if (m_SaveOnline && numberRecognized > -2)
        {
            SavePoint(_LLP, numberRecognized, _LTimeDrawingStrokeInTicks, _LTimeBetweenStrokeInTicks);
        }
    }

    public int Recognition(List<List<Vector2>> _LLP, out NbrRecoOneModel _Model)
    {
        // Returns -2 for no strokes, -1 when no letter is found, and otherwise the found letter's
        // number.
        if (_LLP.Count == 0)
        {
            _Model = null;
            return -2;
        }
        LLPntUtil.ResizeAndCenterLLP(ref _LLP, 1.5f);

        m_Reco.AnalyseLLPnt(_LLP, 0, 1.0f, 3);

        int R = m_Reco.m_LetterFound ? NbrRecoLetterBk.Inst.m_LLetter[m_Reco.m_NumLetterFound].GetNum() : -1;
        // The model is taken from m_MaxHypoKRM whether or not a letter was found.
        _Model = m_Reco.m_MaxHypoKRM;
        return R;
    }

    public void SavePoint(List<List<Vector2>> LLP, int recognized, List<long> timeDrawingStrokeInTicks, List<long> timeBetweenStrokeInTicks)
    {
        NbrRecoFile recoFile = new NbrRecoFile();
        NbrRecoFile.Info newInfo = new NbrRecoFile.Info(true);
        newInfo.m_LLPnt = LLP;
        newInfo.m_NameLetterFound = recognized.ToString();
        // The recognised value is also stored as the target, with readability 1.
        newInfo.m_NameLetterTarget = recognized.ToString();
        newInfo.m_ReadabilityTarget = 1;
        newInfo.m_TimeDrawingStrokeInTicks = timeDrawingStrokeInTicks;
        newInfo.m_TimeBetweenStrokeInTicks = timeBetweenStrokeInTicks;
        recoFile.SaveInfo(Application.persistentDataPath + "/AcquiredWithDigitRecorder", newInfo, true);
    }
    #endregion
}
