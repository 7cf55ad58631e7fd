/*
 * A static constructor adds two extra HTTP routes to Unium's route table once, before the class is
 * first used.
 */
using gw.unium;
using UnityEngine;

namespace TalreLin.AccountServices.Unium
{
  public class UniumUtility : MonoBehaviour
  {
    static UniumUtility()
    {
      gw.unium.Unium.RoutesHTTP.Add("/utils/resolution", UniumHandlers.Resolution);
      gw.unium.Unium.RoutesHTTP.Add("/utils/memory", UniumHandlers.GetMemory);
    }
  }
}
