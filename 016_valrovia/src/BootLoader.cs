/*
 * Scene component that instantiates a prefab at most once per name across scene loads and then
 * destroys its own GameObject. A static list remembers instances made here or passed to
 * AddInstance, and a prefab whose name matches a live entry is not instantiated again.
 */
using System.Collections.Generic;
using UnityEngine;

public class BootLoader : MonoBehaviour
{
    public GameObject m_PrefabToInstantiate;
    public bool m_KeepAlive;

    private static List<GameObject> m_LUniqueInstances = new List<GameObject>();

    public void Awake()
    {
        if (m_PrefabToInstantiate != null && !InstanceExist(m_PrefabToInstantiate))
        {
            var Go = GameObject.Instantiate(m_PrefabToInstantiate);
            // The prefab's name replaces the clone name Unity gives, so the name comparison in
            // InstanceExist matches later bootloaders.
            Go.name = m_PrefabToInstantiate.name;
            if (m_KeepAlive)
                DontDestroyOnLoad(Go);
            m_LUniqueInstances.Add(Go);
        }

        // The bootloader removes itself whether or not it spawned anything.
        Destroy(gameObject);
    }

    private static bool InstanceExist(GameObject _prefab)
    {
        for (int i = 0; i < m_LUniqueInstances.Count; i++)
        {
            // Destroyed objects compare equal to null under Unity's equality and are pruned; i--
            // keeps the index on the element that shifted down.
            if (m_LUniqueInstances[i] == null)
            {
                m_LUniqueInstances.RemoveAt(i);
                i--;
            }
            else if (m_LUniqueInstances[i].name == _prefab.name)
            {
                return true;
            }
        }
        return false;
    }

    public static bool AddInstance(GameObject _Go)
    {
        bool added = false;
        if (!InstanceExist(_Go))
        {
            m_LUniqueInstances.Add(_Go);
            added = true;
        }
        return added;
    }
}
