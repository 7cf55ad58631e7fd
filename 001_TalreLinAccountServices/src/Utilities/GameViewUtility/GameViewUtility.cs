/*
 * Declares an empty class with no members or behaviour.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Utilities.GameViewUtility
{
    public class GameViewUtility
    {
        
    }
}
