/*
 * Requires at least two targets before the list hint can launch; the count includes entries that
 * the base check would prune as destroyed.
 */
using TALRETRA;
using TALRETRA.Utils;
using Com.LuisPedroFonseca.ProCamera2D;
using DG.Tweening;
using TalreLin;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace VALROVIA.Basket
{
    public class BkTutoClicListPosition_Counting : BkTutoClicListPosition
    {
        public override bool IsLaunchable()
        {
            return m_TargetToClic.Count >= 2 && base.IsLaunchable();
        }
    }
}
