/*
 * Builds the table of digit prototypes that drawings are matched against, each prototype being a
 * named set of line, curve and loop strokes. Init fills the table only while the static Inst is
 * still null, then publishes this instance through Inst, which NbrRecoMgr reads when scoring.
 * Prototypes are appended in the order CreateBk creates them, and many are followed at once by a
 * horizontally mirrored copy. A prototype's position in m_LLetter is the number the matcher
 * reports, so inserting, removing or reordering entries shifts every later result.
 */
using System.Collections.Generic;

public class NbrRecoLetterBk
{
    /// <summary>
    /// Shared table read by the matcher; set by the first Init call only, so a later instance's
    /// Init does nothing and its own m_LLetter stays null.
    /// </summary>
    public static NbrRecoLetterBk Inst;

    /// <summary>
    /// Every prototype in creation order, mirrored copies included; CreateBk puts 39 entries here,
    /// indexes 0 to 38, and the digit of each comes from its name.
    /// </summary>
    public List<NbrRecoLetterPto> m_LLetter;

    /// <summary>
    /// Handles to single prototypes; each is reassigned for every variant of its digit, so after
    /// CreateBk it refers to the last one created, for example m_3 ends on the mirror of "32".
    /// </summary>
    public NbrRecoLetterPto m_0;
    public NbrRecoLetterPto m_1;
    public NbrRecoLetterPto m_2;
    public NbrRecoLetterPto m_3;
    public NbrRecoLetterPto m_4;
    public NbrRecoLetterPto m_42;
    public NbrRecoLetterPto m_5;
    public NbrRecoLetterPto m_6;
    public NbrRecoLetterPto m_7;
    public NbrRecoLetterPto m_72;
    public NbrRecoLetterPto m_8;
    public NbrRecoLetterPto m_9;

    /// <summary>
    /// Must run before any matching, since NbrRecoMgr reads Inst.m_LLetter; the list is created
    /// before CreateBk because CreateLetter appends to it.
    /// </summary>
    public void Init()
    {
        if (Inst == null)
        {
            m_LLetter = new List<NbrRecoLetterPto>();
            CreateBk();
            Inst = this;
        }
    }

    /// <summary>
    /// Builds a prototype from its strokes and appends it to m_LLetter, so the call order in
    /// CreateBk fixes each prototype's index.
    /// </summary>
    private NbrRecoLetterPto CreateLetter(string _Name, params NbrRecoStrokeBase[] AStroke)
    {
        NbrRecoLetterPto aLetter = new NbrRecoLetterPto(_Name, AStroke);
        m_LLetter.Add(aLetter);
        return aLetter;
    }

    /// <summary>
    /// Adds a left-right mirror of an existing prototype: each stroke is mirrored by
    /// CreateInvertHorizontal, the name gets an "Inv" suffix so GetNum still reads the same leading
    /// digit, and m_IsInverted marks the copy. Example: "4" yields "4Inv", stored right after it.
    /// </summary>
    private NbrRecoLetterPto CreateInvertedLetter(NbrRecoLetterPto _Pto)
    {
        NbrRecoStrokeBase[] aStrokes = ComputeInvertStrokes(_Pto.m_LStroke);
        NbrRecoLetterPto aLetter = new NbrRecoLetterPto(_Pto.m_Name + "Inv", aStrokes);
        aLetter.m_IsInverted = true;
        m_LLetter.Add(aLetter);
        return aLetter;
    }

    /// <summary>
    /// Returns a new array with one mirrored stroke per input stroke, in the order of the
    /// prototype's stored list, which already has its curves ahead of the other strokes.
    /// </summary>
    private NbrRecoStrokeBase[] ComputeInvertStrokes(List<NbrRecoStrokeBase> _LStroke)
    {
        NbrRecoStrokeBase[] aStroke;
        aStroke = new NbrRecoStrokeBase[_LStroke.Count];
        for (var i = 0; i < _LStroke.Count; i++)
        {
            aStroke[i] = _LStroke[i].CreateInvertHorizontal();
        }
        return aStroke;
    }

    /// <summary>
    /// Variant names share their digit's first character ("2", "22", "23", "24"), which is what
    /// GetNum reads, so several entries report the same digit.
    /// </summary>
    private void CreateBk()
    {
        m_0 = CreateLetter("0",
            new NbrRecoStrokeLoop(0.0f, 0.75f, 0.6f));
        m_1 = CreateLetter("1",
            new NbrRecoStrokeLine(0.0f, 0, 0.0f, 1.5f),
            new NbrRecoStrokeLine(0.0f, 1.5f, -0.3f, 1.1f));
        m_1 = CreateLetter("12",
            new NbrRecoStrokeLine(0.0f, 0, 0.0f, 1.5f));
        m_1 = CreateLetter("13",
            new NbrRecoStrokeLine(0.0f, 0, 0.0f, 1.5f),
            new NbrRecoStrokeLine(0.0f, 1.5f, -0.5f, 0.5f));

        m_2 = CreateLetter("2",
            new NbrRecoStrokeLine(-0.5f, 0, 0.5f, 0),
            new NbrRecoStrokeLine(-0.5f, 0, 0, 0.5f),
            new NbrRecoStrokeCurve(0.0f, 1, 150, 270));
        m_2 = CreateLetter("22",
            new NbrRecoStrokeLine(-0.5f, 0, 0.5f, 0, false, NbrRecoStrokeLine.Position.Outside),
            new NbrRecoStrokeLine(-0.5f, 0, 0, 0.5f, false, NbrRecoStrokeLine.Position.InAndOut),
            new NbrRecoStrokeLoop(0, 1, 0.3f));
        m_2 = CreateLetter("23",
            new NbrRecoStrokeCurve(0.3f, 0.3f, 0, 90),
            new NbrRecoStrokeCurve(0.0f, 1, 150, 280));
        m_2 = CreateLetter("24",
            new NbrRecoStrokeLoop(-0.5f, 0, 0.2f),
            new NbrRecoStrokeCurve(0.1f, 0, 0, 160),
            new NbrRecoStrokeCurve(0.0f, 1, 150, 280));

        m_3 = CreateLetter("3",
            new NbrRecoStrokeCurve(0.2f, 0.4f, 100, 225),
            new NbrRecoStrokeCurve(0.2f, 1.1f, 135, 285));
        // Mirrored right after its source, so "3" sits at index 8 and "3Inv" at index 9.
        m_3 = CreateInvertedLetter(m_3);
        m_3 = CreateLetter("32",
           new NbrRecoStrokeCurve(0.2f, 0.4f, 100, 225),
           new NbrRecoStrokeCurve(0.2f, 1.1f, 135, 279),
           new NbrRecoStrokeCurve(0.2f, 0.75f, -60, 60));
        m_3 = CreateInvertedLetter(m_3);

        // Built ahead of the call so m_TestTheRelations can be switched off on this stroke object
        // before it goes into the "4" prototype; the same pattern recurs for "43", "45" and "46".
        var aStroke4A = new NbrRecoStrokeLine(0.25f, 1.25f, 0.25f, 0.00f);
        aStroke4A.m_TestTheRelations = false;

        m_4 = CreateLetter("4",
            new NbrRecoStrokeLine(-0.5f, 1.5f, -0.5f, 0.62f),
            new NbrRecoStrokeLine(-0.5f, 0.62f, 0.5f, 0.62f),
            aStroke4A);
        m_4 = CreateInvertedLetter(m_4);
        m_4 = CreateLetter("42",
            new NbrRecoStrokeLoop(0, 0.7f, 0.4f),
            new NbrRecoStrokeLine(-0.5f, 0.5f, 0.25f, 1.5f, false, NbrRecoStrokeLine.Position.Inside, 45.0f),
            new NbrRecoStrokeLine(0.25f, 1.5f, 0.25f, 0, false, NbrRecoStrokeLine.Position.InAndOut, 35.0f),
            new NbrRecoStrokeLine(-0.5f, 0.5f, 0.5f, 0.5f, false, NbrRecoStrokeLine.Position.InAndOut, 35.0f));
        m_4 = CreateInvertedLetter(m_4);


        var aStroke42A = new NbrRecoStrokeLine(0f, 0.75f, 0.0f, 0.0f, false, NbrRecoStrokeLine.Position.None, 35.0f);
        aStroke42A.m_TestTheRelations = false;
        m_42 = CreateLetter("43",
            new NbrRecoStrokeLine(-0.5f, 0.5f, 0f, 1.5f, false, NbrRecoStrokeLine.Position.None, 45.0f),
            aStroke42A,
            new NbrRecoStrokeLine(-0.5f, 0.5f, 0.5f, 0.5f, false, NbrRecoStrokeLine.Position.None, 35.0f));
        m_42 = CreateInvertedLetter(m_42);

        var aStroke42C = new NbrRecoStrokeLine(0.25f, 0.5f, 0.125f, 0);
        aStroke42C.m_TestTheRelations = false;
        m_42 = CreateLetter("45",
            new NbrRecoStrokeLine(-0.5f, 0.5f, 0, 1.5f, false, NbrRecoStrokeLine.Position.None, 45.0f),
            aStroke42C,
            new NbrRecoStrokeLine(-0.5f, 0.5f, 0.25f, 0.5f, false, NbrRecoStrokeLine.Position.None, 35.0f));
        m_42 = CreateInvertedLetter(m_42);

        var aStroke42D = new NbrRecoStrokeLine(0.25f, 0.8f, 0.25f, 0.0f, false, NbrRecoStrokeLine.Position.None, 35.0f);
        aStroke42D.m_TestTheRelations = false;
        m_42 = CreateLetter("46",
            new NbrRecoStrokeCurve(-0.3f, 0.8f, 0, 90),
            new NbrRecoStrokeLine(-0.35f, 0.6f, 0, 1.5f, false, NbrRecoStrokeLine.Position.None, 45.0f),
            aStroke42D);
        m_42 = CreateInvertedLetter(m_42);

        m_4 = CreateLetter("47",
            new NbrRecoStrokeLoop(0, 0.7f, 0.4f),
            new NbrRecoStrokeLine(-0.5f, 0.5f, 0.25f, 1.5f, false, NbrRecoStrokeLine.Position.Inside, 45.0f),
            new NbrRecoStrokeLine(0.25f, 1.5f, 0.25f, -0.5f, false, NbrRecoStrokeLine.Position.InAndOut, 35.0f),
            new NbrRecoStrokeLine(-0.5f, 0.5f, 0.75f, 0.5f, false, NbrRecoStrokeLine.Position.InAndOut, 35.0f));
        m_4 = CreateInvertedLetter(m_4);

        m_5 = CreateLetter("5",
            new NbrRecoStrokeLine(-0.5f, 1.5f, 0.5f, 1.5f),
            new NbrRecoStrokeLine(-0.5f, 1.5f, -0.5f, 1.0f),
            new NbrRecoStrokeCurve(0.0f, 0.5f, 135, 225));
        m_5 = CreateLetter("52",
            new NbrRecoStrokeCurve(0.0f, 1.0f, -60, 45),
            new NbrRecoStrokeCurve(0.0f, 0.5f, 120, 225),
            new NbrRecoStrokeLine(-0.4f, 1.5f, 0.4f, 1.5f));

        m_6 = CreateLetter("6",
            new NbrRecoStrokeLoop(0.0f, 0.35f, 0.3f),
            new NbrRecoStrokeCurve(0.0f, 1.1f, -90, 0));
        m_6 = CreateInvertedLetter(m_6);
        m_6 = CreateLetter("62",
            new NbrRecoStrokeLoop(0.0f, 0.35f, 0.3f),
            new NbrRecoStrokeLine(-0.3f, 0.65f, 0.2f, 1.5f, false, NbrRecoStrokeLine.Position.Outside, 45.0f));
        m_6 = CreateInvertedLetter(m_6);

        m_7 = CreateLetter("7",
            new NbrRecoStrokeLine(-0.3f, 0.0f, 0.3f, 1.5f),
            new NbrRecoStrokeLine(-0.3f, 1.5f, 0.3f, 1.5f));
        m_7 = CreateInvertedLetter(m_7);

        m_72 = CreateLetter("72",
            new NbrRecoStrokeLine(-0.2f, 0.0f, 0.3f, 1.5f, false, NbrRecoStrokeLine.Position.None, 35.0f),
            new NbrRecoStrokeLine(-0.3f, 1.5f, 0.3f, 1.5f),
            new NbrRecoStrokeLine(-0.2f, 0.75f, 0.45f, 0.75f, false, NbrRecoStrokeLine.Position.None, 35.0f));
        m_72 = CreateInvertedLetter(m_72);

        // No mirrored copy is added for "8", just as none is for "0", the "1" and "2" variants and
        // the "5" variants.
        m_8 = CreateLetter("8",
            new NbrRecoStrokeLoop(0f, 0.35f, 0.3f),
            new NbrRecoStrokeLoop(0f, 1.15f, 0.3f));

        m_9 = CreateLetter("9",
            new NbrRecoStrokeLoop(0f, 1.15f, 0.3f),
            new NbrRecoStrokeCurve(0.2f, 0.35f, 90, 180));
        m_9 = CreateInvertedLetter(m_9);

        m_9 = CreateLetter("92",
            new NbrRecoStrokeLoop(0f, 1.15f, 0.3f),
            new NbrRecoStrokeLine(0.3f, 1.15f, 0.15f, 0.2f, false, NbrRecoStrokeLine.Position.InAndOut),
            new NbrRecoStrokeLine(-0.35f, 0.95f, 0.175f, 1.5725f, true, NbrRecoStrokeLine.Position.Inside, 45.0f),
            new NbrRecoStrokeLine(-0.35f, 0.95f, 0.4f, 0.95f, true, NbrRecoStrokeLine.Position.InAndOut, -1));
        m_9 = CreateInvertedLetter(m_9);
    }
}
