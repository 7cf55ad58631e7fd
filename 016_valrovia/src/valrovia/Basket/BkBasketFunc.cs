/*
 * Static helpers for a column-by-column addition or subtraction laid out as trays in columns
 * (units first) and lines. The SayColumn methods read signed item counts from one column and build
 * a word list of numbers and the tokens PLUS, MINUS and WAIT0.25. They pass it to NbrSoundMgr with
 * DoVisualForSayColumnOperation as callback, and the static m_DoVisualForSayColumnOperation_
 * fields carry the column's data to that callback, which bounces trays and transfos as words are
 * reached. SayComplete methods speak a whole operation, GetNumberInLine rebuilds a line's number,
 * and ComputeOrder methods list the transfos and chests in answer order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.Basket
{
    public class BkBasketFunc
    {
        public static void DestroyGameObject(GameObject GO)
        {
            // Unity destroys the object at the end of the current frame, not at once.
            GameObject.Destroy(GO);
            GO = null;
        }

        /// <summary>
        /// Returns NbrSoundMgr's sentence id, or -1 when the previous column sentence is still
        /// playing and nothing new starts. _LTray and _CurrentTray are used only for subtraction,
        /// to count the transfos waiting at the current answer position.
        /// </summary>
        public static int SayColumnOperation(BkBasket2 _Bask, int _Col, List<BkTrayBase> _LTray, int _CurrentTray, bool SaySoluce)
        {
            if (_Bask.CurrentIsAddition())
            {
                return SayColumnOperationForAddition(_Bask, _Bask.GetLevel(), _Col, SaySoluce);
            }
            else
            {
                return SayColumnOperationForSubtraction(_Bask, _Bask.GetLevel(), _Col, _LTray, _CurrentTray, SaySoluce);
            }
        }

        /// <summary>
        /// Speaks only this column's goal transfo count; zero or a negative goal says nothing. No
        /// callback is attached and m_LastSentenceID is left as it is.
        /// </summary>
        public static void SayColumnRetenue(BkBasket2 _Bask, int _Col)
        {
            int _Val = _Bask.GetLevel().GetGoalTransfo(_Col, _Bask.CurrentIsAddition());
            if (_Val > 0)
            {
                NbrSoundMgr.PlayNumber(_Val);
            }
        }

        /// <summary>
        /// A null transfo for the column is ignored, so columns without one are skipped.
        /// </summary>
        static void DoVisualForTransfo(int _Col)
        {
            BkTransfo2 _t = BkLevel.Inst.m_TransfoMgr.GetTransfoSup(_Col);
            if (_t != null)
                _t.DoBounceFx();
        }

        /// <summary>
        /// Bounces the tray at column _Col, line _Line; a null tray is ignored.
        /// </summary>
        static void DoVisualForTray(int _Col, int _Line)
        {
            BkTray _t = BkLevel.Inst.m_TrayMgr.GetTray(_Col, _Line);
            if (_t != null)
                _t.DoBounceFx();
        }

        //Callback of the SayColumnOperation.
        static void DoVisualForSayColumnOperation(int Num)
        {
            // Num is treated as the index of the word being spoken. When an addition sentence
            // starts with "carry PLUS", off is 2, so the two column numbers sit at words 2 and 4
            // instead of 0 and 2.
            int off = 0;
            if (m_DoVisualForSayColumnOperation_SayTransfo)
            {
                off = 2;
            }


            //Is Su Transfo ?
            if (Num == 0 && m_DoVisualForSayColumnOperation_SayTransfo)
            {
                // Word 0 of such a sentence is the carry, so the transfo above the column below
                // bounces.
                DoVisualForTransfo(m_DoVisualForSayColumnOperation_CurrentCollumn - 1);
            }

            //if we have signed number we need to jump thoses entry 
            if (Num == off)
            {
                DoVisualForTray(m_DoVisualForSayColumnOperation_CurrentCollumn, 0);

                // For subtraction one transfo bounces per power of ten in ShowTransfo, from this
                // column upward: 100 passes 100 to 10 to 1, two loops, bouncing columns _Col and
                // _Col+1; 10 gives one bounce, 0 none.
                if (!m_DoVisualForSayColumnOperation_IsAddition)
                {
                    int _Nn = m_DoVisualForSayColumnOperation_ShowTransfo;
                    int _Nc = 0;
                    while (_Nn > 1)
                    {
                        _Nn /= 10;
                        DoVisualForTransfo(m_DoVisualForSayColumnOperation_CurrentCollumn + _Nc);
                        _Nc++;
                    }
                }
            }


            // Word 2+off follows PLUS or MINUS and is the second line's number.
            if (Num == 2 + off)
            {
                DoVisualForTray(m_DoVisualForSayColumnOperation_CurrentCollumn, 1);
            }

            //End of sentence, we want to show the result. Show transfo and result
            if (Num == m_DoVisualForSayColumnOperation_NbWords - 1)
            {
                if (m_DoVisualForSayColumnOperation_IsAddition)
                {
                    if (m_DoVisualForSayColumnOperation_ShowTransfo > 0)
                    {
                        DoVisualForTransfo(m_DoVisualForSayColumnOperation_CurrentCollumn);
                    }
                }
                DoVisualForTray(m_DoVisualForSayColumnOperation_CurrentCollumn, 2);
            }
            if (Num == m_DoVisualForSayColumnOperation_NbWords)
            {
                // Num equal to the word count, one past the last index, ends the sentence and sets
                // the public end flag.
                m_DoVisualForSayColumnOperation_HasSaidEnd = true;
            }
        }

        /// <summary>
        /// Counts consecutive BkTransfo2 entries from index _CurrentTray of the answer list. The
        /// loop stops only at an entry of another type, so one must follow the run. Example:
        /// [transfo, transfo, chest] from index 0 gives 2.
        /// </summary>
        static int CountTransfo(List<BkTrayBase> _LTray, int _CurrentTray)
        {
            int Counter = 0;

            while (_LTray[Counter + _CurrentTray] is BkTransfo2)
            {
                Counter++;
            }
            return Counter;
        }


        /// <summary>
        /// Id of the last column sentence started, -1 before any; both column speakers refuse to
        /// start while NbrSoundMgr reports it still playing.
        /// </summary>
        static int m_LastSentenceID = -1;

        /// <summary>
        /// Builds "top MINUS|PLUS second WAIT0.25 [result]" for one subtraction column, where top
        /// includes what this column receives from above, less what the column below took from it.
        /// </summary>
        static int SayColumnOperationForSubtraction(BkBasket2 _Bask, BkLevel _Level, int _Col, List<BkTrayBase> _LTray, int _CurrentTray, bool SaySoluce)
        {
            if (NbrSoundMgr.IsStillPlayingSentence(m_LastSentenceID))
            {
                return -1;
            }
            int TransfoCount = CountTransfo(_LTray, _CurrentTray);

            List<string> _LStr = new List<string>();
            int _ShowTransfo = 0;
            // The last column gets no added value. Otherwise each goal transfo counts ten, and a
            // run of two or more transfos at the answer position (a borrow passed through zeros)
            // counts 10^count: 2 gives 100.
            if (_Col < _Level.m_TrayMgr.m_NbColumn - 1)
            {
                _ShowTransfo = _Level.GetGoalTransfo(_Col, _Bask.CurrentIsAddition()) * 10;
                if (TransfoCount >= 2)
                {
                    _ShowTransfo = Mathf.RoundToInt(Mathf.Pow(10, TransfoCount));
                }
            }

            int _ShowTransfo2 = 0;
            if (_Col > 0) //for col 1 transfo should be checked because it will be changed
            {
                // What column _Col-1 takes from this column is subtracted from the spoken top
                // value.
                _ShowTransfo2 = _Level.GetGoalTransfo(_Col - 1, _Bask.CurrentIsAddition());
            }

            int _Nb0 = _Level.m_TrayMgr.GetTray(_Col, 0).m_TrayItemMgr.CountNbItemSigned();
            _LStr.Add((_ShowTransfo + _Nb0 - _ShowTransfo2).ToString());

            if (_Level.m_TrayMgr.m_NbLine > 2)
            {
                int _Nb1 = _Level.m_TrayMgr.GetTray(_Col, 1).m_TrayItemMgr.CountNbItemSigned();
                //if _Nb1 is neg, which is the case with the 2 column multi the addition is stupid to read 25 + -41,
                //We should say 25 minus 41
                if (_Nb1 <= 0)
                {
                    // Zero also takes this branch and is read as MINUS 0.
                    _LStr.Add("MINUS");
                    _LStr.Add((-_Nb1).ToString());
                }
                else
                {
                    _LStr.Add("PLUS");
                    _LStr.Add(_Nb1.ToString());
                }

                _LStr.Add("WAIT0.25");
                // WAIT0.25 is a pause token for NbrSoundMgr. The result is first value plus the
                // signed _Nb1, e.g. 12 MINUS 5 WAIT0.25 7, and is added only with SaySoluce, so
                // otherwise the pause is the last word.
                if (SaySoluce)
                {
                    _LStr.Add((_ShowTransfo + _Nb0 - _ShowTransfo2 + _Nb1).ToString());
                }
            }

            // Subtraction never prefixes a carry, so the callback's word offset is 0; all callback
            // state is written before PlayNumberSentence receives the callback.
            m_DoVisualForSayColumnOperation_SayTransfo = false;
            m_DoVisualForSayColumnOperation_NbWords = _LStr.Count;
            m_DoVisualForSayColumnOperation_CurrentCollumn = _Col;
            m_DoVisualForSayColumnOperation_ShowTransfo = _ShowTransfo;
            m_DoVisualForSayColumnOperation_IsAddition = false;
            m_DoVisualForSayColumnOperation_HasSaidEnd = false;
            m_DoVisualForSayColumnOperation_StartTime = Time.time;
            m_LastSentenceID = NbrSoundMgr.PlayNumberSentence(_LStr, NbrSoundMgr.Option.BASE, DoVisualForSayColumnOperation);

            return m_LastSentenceID;
        }

        /// <summary>
        /// Builds "[carry PLUS] top PLUS second WAIT0.25 [sum]" for one addition column: carry 1, 7
        /// and 5 give 1 PLUS 7 PLUS 5 WAIT0.25 13.
        /// </summary>
        static int SayColumnOperationForAddition(BkBasket2 _Bask, BkLevel _Level, int _Col, bool SaySoluce)
        {
            if (NbrSoundMgr.IsStillPlayingSentence(m_LastSentenceID))
            {
                return -1;
            }

            List<string> _LStr = new List<string>();

            int _ShowTransfo = 0;
            m_DoVisualForSayColumnOperation_SayTransfo = false;
            // Column 0 has no column below, so it never gets a carry prefix; a prefix sets
            // SayTransfo so the callback shifts word indices by 2.
            if (_Col > 0)
            {
                _ShowTransfo = _Level.GetGoalTransfo(_Col - 1, _Bask.CurrentIsAddition());
                if (_ShowTransfo > 0)
                {
                    _LStr.Add(_ShowTransfo.ToString());
                    _LStr.Add("PLUS");
                    m_DoVisualForSayColumnOperation_SayTransfo = true;
                }
            }

            int _Nb0 = _Level.m_TrayMgr.GetTray(_Col, 0).m_TrayItemMgr.CountNbItemSigned();
            _LStr.Add(_Nb0.ToString());

            int _Nb1 = 0;
            if (_Level.m_TrayMgr.m_NbLine > 2)
            {
                _Level.m_TrayMgr.GetTray(_Col, 1);
                _Nb1 = BkLevel.Inst.GetOriginalNumber(_Col, 1, BkBasket2.Inst.GetVisuMode() == BkOption.VisuMode.ShowElt);
                _LStr.Add("PLUS");
                _LStr.Add(_Nb1.ToString());

                _LStr.Add("WAIT0.25");
                if (SaySoluce)
                {
                    _LStr.Add((_ShowTransfo + _Nb0 + _Nb1).ToString());
                }
            }

            m_DoVisualForSayColumnOperation_NbWords = _LStr.Count;
            m_DoVisualForSayColumnOperation_CurrentCollumn = _Col;
            // 10 is recorded for any non-negative total and 0 only for a negative one; the
            // callback tests only for greater than 0.
            m_DoVisualForSayColumnOperation_ShowTransfo = _ShowTransfo + _Nb0 + _Nb1 >= 0 ? 10 : 0;
            m_DoVisualForSayColumnOperation_IsAddition = true;
            m_DoVisualForSayColumnOperation_HasSaidEnd = false;
            m_DoVisualForSayColumnOperation_StartTime = Time.time;
            m_LastSentenceID = NbrSoundMgr.PlayNumberSentence(_LStr, NbrSoundMgr.Option.BASE, DoVisualForSayColumnOperation);
            return m_LastSentenceID;
        }

        /// <summary>
        /// Reset when a column sentence starts; HasSaidEnd turns true when the callback reaches one
        /// past the last word.
        /// </summary>
        public static bool m_DoVisualForSayColumnOperation_HasSaidEnd = false;
        public static float m_DoVisualForSayColumnOperation_StartTime = 0.0f;

        /// <summary>
        /// Shared between a column speaker and the callback it registers; each new column sentence
        /// overwrites them, which the busy check on m_LastSentenceID holds back while the previous
        /// one plays.
        /// </summary>
        static int m_DoVisualForSayColumnOperation_ShowTransfo = 0;
        static bool m_DoVisualForSayColumnOperation_SayTransfo = false;
        static int m_DoVisualForSayColumnOperation_NbWords = 0;
        static int m_DoVisualForSayColumnOperation_CurrentCollumn = 0;
        static bool m_DoVisualForSayColumnOperation_IsAddition = false;



        /// <summary>
        /// Speaks the original first and second line numbers as one operation, result included, in
        /// the given style, with no busy check and no visual callback.
        /// </summary>
        public static int SayCompleteOperation(BkBasket2 _Bask, NbrSoundMgr.Option _style)
        {
            int _FirstNumber = _Bask.GetOriginalNumberOnFirstLine();
            int _SecondNumber = _Bask.GetOriginalNumberOnSecondLine();

            if (_Bask.CurrentIsAddition())
            {
                return SayCompleteAddition(_FirstNumber, _SecondNumber, true, _style);
            }
            else
            {
                return SayCompleteSubtraction(_FirstNumber, _SecondNumber, true, _style);
            }
        }

        /// <summary>
        /// Example: 25 and 17 with _SayResult give 25 PLUS 17 WAIT0.25 42; returns NbrSoundMgr's
        /// sentence id.
        /// </summary>
        public static int SayCompleteAddition(int NB0, int NB1, bool _SayResult, NbrSoundMgr.Option _style)
        {
            var _LStr = new List<string>();

            _LStr.Add(NB0.ToString());
            _LStr.Add("PLUS");
            _LStr.Add(NB1.ToString());
            if (_SayResult)
            {
                _LStr.Add("WAIT0.25");
                _LStr.Add((NB0 + NB1).ToString());
            }

            return NbrSoundMgr.PlayNumberSentence(_LStr, _style);
        }

        /// <summary>
        /// Example: 52 and 17 give 52 MINUS 17 WAIT0.25 35; a negative difference is spoken as
        /// computed.
        /// </summary>
        public static int SayCompleteSubtraction(int NB0, int NB1, bool _SayResult, NbrSoundMgr.Option _style)
        {
            var _LStr = new List<string>();
            _LStr.Add(NB0.ToString());
            _LStr.Add("MINUS");
            _LStr.Add(NB1.ToString());
            if (_SayResult)
            {
                _LStr.Add("WAIT0.25");
                _LStr.Add((NB0 - NB1).ToString());
            }
            return NbrSoundMgr.PlayNumberSentence(_LStr, _style);
        }

        public static int GetNumberInLine(BkBasket2 _Bask, int _LineNbr)
        {
            var _Level = _Bask.GetLevel();
            int result = 0;
            int _Coef;
            if (_LineNbr == _Level.m_TrayMgr.m_NbLine - 1)
            {
                for (int _i = 0; _i < _Level.m_TrayMgr.m_NbLine - 2; _i++)
                {
                    result += GetNumberInLine(_Bask, _i);
                }
                return result;
            }
            // Other lines are read as positional digits, column 0 as units: signed counts 3 and 4
            // in columns 0 and 1 give 3 + 40 = 43; counts -2 and 1 give 8, so a digit may fall
            // outside 0 to 9.
            _Coef = 1;
            for (int _Col = 0; _Col < _Level.m_TrayMgr.m_NbColumn; _Col++)
            {
                var _Tray = _Level.m_TrayMgr.GetTray(_Col, _LineNbr);
                result += _Tray.m_TrayItemMgr.CountNbItemSigned() * _Coef;
                _Coef *= 10;
            }
            return result;
        }

        public static List<BkTrayBase> ComputeOrderOfAnswer(BkBasket2 _Bask)
        {
            if (_Bask.CurrentIsAddition())
            {
                return ComputeOrderOfAddition(_Bask);
            }
            else
            {
                return ComputeOrderOfSubtraction(_Bask);
            }
        }

        /// <summary>
        /// With visual mode ShowCard and guidance other than FullyGuided, returns every writable
        /// target column by column from units up; otherwise returns the guided order from
        /// ComputeOrderOfAnswer.
        /// </summary>
        public static List<BkTrayBase> ComputeAllWritingEnable(BkBasket2 _Bask)
        {
            bool _AllWritingEnable = false;
            if (_Bask.GetVisuMode() == BkOption.VisuMode.ShowCard)
            {
                if (_Bask.GetGuideMode() != BkOption.GuideMode.FullyGuided)
                {
                    _AllWritingEnable = true;
                }
            }
            if (_Bask.GetVisuMode() == BkOption.VisuMode.ShowCard)
            {
                if (_Bask.GetGuideMode() == BkOption.GuideMode.NotGuided)
                {
                    _AllWritingEnable = true;
                }
            }
            if (_AllWritingEnable)
            {
                var _Level = _Bask.GetLevel();
                var ListDst = new List<BkTrayBase>();
                for (int _Col = 0; _Col < _Level.m_TrayMgr.m_NbColumn; _Col++)
                {
                    // The last column has no transfo above it: 3 columns give transfo0, chest0,
                    // transfo1, chest1, chest2.
                    if (_Col < _Level.m_TrayMgr.m_NbColumn - 1)
                    {
                        ListDst.Add(_Level.m_TransfoMgr.GetTransfoSup(_Col));
                    }
                    ListDst.Add(_Level.m_TrayMgr.GetChest(_Col));
                }

                return ListDst;
            }
            else
            {
                return ComputeOrderOfAnswer(_Bask);
            }
        }

        static List<BkTrayBase> ComputeOrderOfAddition(BkBasket2 _Bask)
        {
            var _Level = _Bask.GetLevel();
            var ListDst = new List<BkTrayBase>();
            for (int _Col = 0; _Col < _Level.m_TrayMgr.m_NbColumn; _Col++)
            {
                AddOrderOfAddtionForCollumn(ref ListDst, _Bask, _Col);
            }
            return ListDst;

        }


        /// <summary>
        /// A transfo is listed only when the column's goal transfo is positive, then the chest; a
        /// carry out of column 0 alone in 3 columns gives transfo0, chest0, chest1, chest2.
        /// </summary>
        static void AddOrderOfAddtionForCollumn(ref List<BkTrayBase> LDst, BkBasket2 _Bask, int _Col)
        {
            var _Level = _Bask.GetLevel();
            if (_Level.GetGoalTransfo(_Col, _Bask.CurrentIsAddition()) > 0)
            {
                LDst.Add(_Level.m_TransfoMgr.GetTransfoSup(_Col));
            }
            LDst.Add(_Level.m_TrayMgr.GetChest(_Col));
        }

        static List<BkTrayBase> ComputeOrderOfSubtraction(BkBasket2 _Bask)
        {
            var _Level = _Bask.GetLevel();
            var ListDst = new List<BkTrayBase>();
            for (int _Col = 0; _Col < _Level.m_TrayMgr.m_NbColumn; _Col++)
            {
                AddOrderOfSubtractionForCollumn(ref ListDst, _Bask, _Col);
            }
            return ListDst;
        }

        /// <summary>
        /// Guided subtraction order for one column. A column whose original top digit is 0 and
        /// whose lower neighbour has a goal transfo lists only its chest, since that chain was
        /// listed at the lower column.
        /// </summary>
        static void AddOrderOfSubtractionForCollumn(ref List<BkTrayBase> LDst, BkBasket2 _Bask, int _Col)
        {
            var _Level = _Bask.GetLevel();
            int TransfoCount = 0;

            //On regarde s'il y a besoin d'emprunter
            if (_Col > 0 && _Level.GetOriginalNumber(_Col, 0, false) == 0)
            {
                TransfoCount = _Level.GetGoalTransfo(_Col - 1, _Bask.CurrentIsAddition());
            }

            //pas de transfo : on emprunte si besoin:
            if (TransfoCount == 0)
            {
                // Walks upward while each column has a positive goal transfo: the starting column
                // always counts, higher ones only while their original top digit is 0, so the walk
                // follows a chain through zeros.
                bool _BCont = true;
                int _UpCount = 0;
                while (_BCont)
                {
                    _BCont = _Level.GetGoalTransfo(_Col + _UpCount, _Bask.CurrentIsAddition()) > 0;
                    if (_BCont)
                    {
                        if (_UpCount == 0 || _Level.GetOriginalNumber(_Col + _UpCount, 0, false) == 0)
                        {
                            _UpCount++;
                        }
                        else
                        {
                            _BCont = false;
                        }
                    }
                }
                // Transfos are listed from the highest in the chain down. Example: top 503, goal
                // transfos in columns 0 and 1: column 0 gets transfo1, transfo0, chest0, a run of
                // 2 that makes the column speaker use 100; column 1 gets chest1; column 2 gets
                // chest2.
                for (int _i = 0; _i < _UpCount; _i++)
                {
                    LDst.Add(_Level.m_TransfoMgr.GetTransfoSup(_Col + _UpCount - 1 - _i));
                }
            }
            LDst.Add(_Level.m_TrayMgr.GetChest(_Col));
        }
    }
}
