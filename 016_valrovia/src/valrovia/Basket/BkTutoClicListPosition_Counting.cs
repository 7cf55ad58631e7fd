using TALRETRA;
using TALRETRA.Extensions;
using TALRETRA.Utils;
using Com.LuisPedroFonseca.ProCamera2D;
using DarkTonic.MasterAudio;
using DG.Tweening;
using TalreLin;
using TalreLin.LD_3.Data;
using TalreLin.LD_3.Events;
using TalreLin.LD_3.Interfaces;
using TalreLin.LD_3.Other;
using TalreLin.LD_3.Scriptable.Customs;
using TalreLin.LD_3.View;
using TalreLin.LD_3.View.Customs;
using TalreLin.RGA;
using TalreLin.RGA.Utilities;
using TalreLin.RGA.Views;
using TalreLinEntreprisePattern.Mathematical;
using TalreLinEntreprisePattern.Mathematical.definition;
using Newtonsoft.Json;
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;
using TalreLin.Glocalization;

namespace VALROVIA.Basket
{
    /// <summary>
    /// Same as BkTutoClicListPosition but needs at least two targets before it can launch.
    /// </summary>
    public class BkTutoClicListPosition_Counting : BkTutoClicListPosition
    {
        public override bool IsLaunchable()
        {
            // The count is checked before base.IsLaunchable(), so null entries are not removed
            // yet; a list holding one live target and one destroyed target passes this check and
            // then fails in the base.
            return m_TargetToClic.Count >= 2 && base.IsLaunchable();
        }
    }
}
