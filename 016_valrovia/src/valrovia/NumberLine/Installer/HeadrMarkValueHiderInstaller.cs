/*
 * Binds the scene's HeadMarkViewValueHider as a single instance, so fields injected with that type
 * receive it.
 */
using UnityEngine;
using Zenject;
using VALROVIA.NumberLine.HeadMarks;

namespace VALROVIA.NumberLine.Installer
{
	public class HeadrMarkValueHiderInstaller : MonoInstaller
	{
		[SerializeField]
		private HeadMarkViewValueHider headMarkViewValueHider = null;
		
		public override void InstallBindings ()
		{
			Container.Bind<HeadMarkViewValueHider> ().FromInstance (headMarkViewValueHider).AsSingle ();
		}
	}
}
