/*
 * Declares an activity controller type with no members of its own, so all its behaviour comes from
 * ActivityController.
 */
using TalreLin.AccountServices.Utilities;
using TalreLin.AccountServices.Localization;
using UnityEngine;
using UnityEngine.UI;
using TalreLin.School.Core.Activities;
using TalreLin.School.Activities.CardLine.Card.View;
using VALROVIA.Persistence;
using Zenject;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using TalreLin.School.Activities.CardLine.CardLine;


namespace TalreLin.School.Activities.CardLine.Game {
    public class CardLineMiniGame : ActivityController {
    }
}
