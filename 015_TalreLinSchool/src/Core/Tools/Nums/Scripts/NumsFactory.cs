/*
 * Loads a prefab by name from Resources under PrefabNums/, instantiates it through Zenject's
 * IInstantiator and sets the value on its Nums component before returning it.
 */
using Zenject;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Scripts
{
    public static class NumsFactory
    {
        private static string m_Path                        = "PrefabNums/";

        public static Nums CreateNums(IInstantiator instantiator, int _Value, string _prefab = "Nums")
        {
			GameObject PrefabNums = Resources.Load<GameObject>(m_Path + _prefab);
			Nums N = instantiator.InstantiatePrefab(PrefabNums).GetComponent<Nums>();
            N.SetValue(_Value, 1000);
            return N;
        }
    }
}
