/*
 * Builds and returns a serial action that ends a counting round. The temporary cards first fan out
 * above the basket in parallel, then move and shrink to the disappearance point. After that the
 * counter gets the total, and after two 0.4 s waits the basket closes and the cards are destroyed.
 * The total is computed, and a total of 10 or more is announced, while the series is being built,
 * not while it runs.
 */
using UnityEngine;

using VALROVIA.Core.Math;

namespace VALROVIA.Basket
{
    public class BkActionFinal
    {

        public static ActionBase CreateFinalAction(BkBasket2 _Bask)
        {
            // Find the current Counter
            BkCounter Counter = _Bask.GetCurrentCounter();


            int Total = 0;

            ActionSerie sA = new ActionSerie();

            ActionParallel aP = new ActionParallel();
            for (int ncol = 0; ncol < _Bask.GetNbCollumn(); ncol++)
            {
                Vector3 vActualPos = _Bask.m_LTemporaryCard[ncol].transform.position;
                // With 3 columns the x offset is 2*(1.5 - ncol): 3, 1 and -1; y is the card's
                // current y plus 3 added to the basket's y; z is -2 plus 0.1 per column.
                Vector3 vEndPos = _Bask.transform.position + new Vector3(2f * (-ncol + _Bask.GetNbCollumn() * 0.5f), vActualPos.y + 3f, -2f + ncol * 0.1f);
                ActionMoveGameObject aMo = new ActionMoveGameObject(_Bask.m_LTemporaryCard[ncol], Ease.SineOut, vEndPos, 0.5f);
                // Each card value is weighted by BkTrayMgr.ColumnBase10 for its column and rounded
                // before being added.
                Total += Mathf.RoundToInt((_Bask.m_LTemporaryCard[ncol].GetComponent<BkCard>().m_Value * BkTrayMgr.ColumnBase10(ncol)));
                aP.AddAction(aMo);
            }

            sA.AddAction(aP);

            // The number is spoken right away, as soon as this method runs, before any of the
            // animation starts.
            if(Total >= 10)
                NbrSoundMgr.PlayNumber(Total, NbrSoundMgr.Option.WIN);

            sA.AddAction(new ActionWait(0.5f));

            ActionParallel aP2 = new ActionParallel();
            for (int ncol = 0; ncol < _Bask.GetNbCollumn(); ncol++)
            {
                ActionMoveGameObject aMo = new ActionMoveGameObject(_Bask.m_LTemporaryCard[ncol], Ease.SineOut, _Bask.m_FinalCardDisparition, 0.5f);
                aP2.AddAction(aMo);
                ActionScaleGameObject aScale = new ActionScaleGameObject(_Bask.m_LTemporaryCard[ncol], Ease.SineOut, new Vector3(0.1f, 0.1f, 1f), 0.5f);
                aP2.AddAction(aScale);
            }

            sA.AddAction(aP2);

            ActionDelegate aD = new ActionDelegate();
            aD.StartActionEvent += () =>
            {
                Counter.SetNb(Total);

                // For additions the counter's unknown value is also cleared.
                if (_Bask.CurrentIsAddition())
                {
                    Counter.ClearNbUnknown();
                }
                
            };
            sA.AddAction(aD);
            
            sA.AddAction(new ActionWait(0.4f));
            
            sA.AddAction(new ActionWait(0.4f));


            ActionDelegate aD3 = new ActionDelegate();
            aD3.StartActionEvent += () =>
            {

                if (BkTutoMgr.Instance != null)
                {
                    BkTutoMgr.Instance.m_TutoClicListPosition_Counting.SetUnderstood(true);
                }
                // The basket is closed before the cards are destroyed and the list is emptied.
                _Bask.Close();
                for (int i = 0; i < _Bask.m_LTemporaryCard.Count; ++i)
                {
                    Object.Destroy(_Bask.m_LTemporaryCard[i]);
                }

                _Bask.m_LTemporaryCard.Clear();
            };
            sA.AddAction(aD3);

            return sA;

        }
    }
}
