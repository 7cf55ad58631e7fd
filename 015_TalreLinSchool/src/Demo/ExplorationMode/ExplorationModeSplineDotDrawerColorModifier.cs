/*
 * If exploration mode is enabled at Awake, replaces the alpha of the spline dot drawer's colour
 * with the configured value and keeps its RGB. Otherwise the colour is untouched.
 */
using UnityEngine;
using TalreLin.School.Hub.Navigation;
using TalreLin.AccountServices.ExplorationMode;
using Zenject;

namespace TalreLin.School.Demo.ExplorationMode
{
  public class ExplorationModeSplineDotDrawerColorModifier : MonoBehaviour
  {
    [Inject]
    private global::TalreLin.AccountServices.ExplorationMode.ExplorationMode explorationMode;
    [SerializeField]
    private SplineDotDrawer splineDotDrawer;
    [SerializeField]
    private float alpha;

    private void Awake()
    {
      if (explorationMode.Enabled)
      {
        Color color = splineDotDrawer.color;
        color.a = alpha;
        splineDotDrawer.color = color;
      }
    }
  }
}
