/*
 * Binds a single UniumComponent into the Zenject container: it reuses one already in the scene, or
 * instantiates the serialized prefab under this installer if none exists, then logs its port.
 */
using gw.unium;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Unium
{
  public class
    UniumInstaller: MonoInstaller
  {
    [SerializeField] private UniumComponent uniumPrefab;

    public override void
      InstallBindings()
    {
      UniumComponent unium = GameObject.FindObjectOfType<UniumComponent>();
      if (unium == null)
        unium = Object.Instantiate(this.uniumPrefab, this.transform);

      this.Container.BindInstance(unium).AsSingle();
      Debug.Log(string.Format("Unium running on port {0}", unium.Port));
    }
  }
}
