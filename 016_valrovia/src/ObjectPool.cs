using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of inactive copies of one prefab, all parented under one container object; objects are
/// reused by toggling active rather than being destroyed.
/// </summary>
public class ObjectPool
{
	private List<GameObject> m_Pool;

	private GameObject m_Prefab;
	private int loopIdx = 0;

	private int m_ExpentionSize;
	private System.Action<GameObject> m_Initialisator;

	GameObject m_Container;
	Transform m_ContainerTransform;

	public ObjectPool(GameObject _Prefab,int _InitialSize, 
				int _ExpentionSize = 10, System.Action<GameObject> Initialisator = null)
	{
		// instantiate a new parent to our pool
		m_Container = new GameObject(_Prefab.name + " Pool");
		m_ContainerTransform = m_Container.transform;
		m_ExpentionSize = _ExpentionSize;
		m_Initialisator = Initialisator;

		loopIdx = 0;

		m_Prefab = _Prefab;
		m_Pool = new List<GameObject> (_InitialSize); 

		for (int i = 0; i < _InitialSize; i++) 
		{
			var go = Object.Instantiate(m_Prefab);
			go.SetActive(false);
			go.transform.parent = m_ContainerTransform;
			m_Pool.Add(go);

			// Call the initialiser of the gameobject with the initial object
			if (Initialisator != null) 
				Initialisator(go);
		}
	}

	// Override Destructor 
	~ObjectPool()
	{
		// Empty Array Just if Clear is not enought
		m_Pool.Clear();
	}

	GameObject Get()
	{
		// Search starts at the last index handed out and wraps to the start, so repeated calls
		// avoid rescanning from zero.
		int loopMax = loopIdx;
		bool deactivateFind = false;
		while (loopIdx < m_Pool.Count)
		{
			if (m_Pool[loopIdx].activeSelf == false) 
			{
				deactivateFind = true;
				break;
			}
			loopIdx++;
		}
		if (!deactivateFind)
		{
			loopIdx = 0;
			while (loopIdx < loopMax)
			{
				if (m_Pool[loopIdx].activeSelf == false) 
				{
					deactivateFind = true;
					break;
				}
				loopIdx++;
			}
		}
		if (!deactivateFind) 
		{
			// if we are here we need to add more to the pool, because the game is running to smoothly!
			Debug.Log("Need Pool Expention for the pool of " + m_Prefab.name);
			// When every object is active, the first newly added object becomes the one returned;
			// the loop adds ExpentionSize + 1 objects, e.g. 11 for the default of 10.
			loopIdx = m_Pool.Count;
			for (int i = m_ExpentionSize;i>=0;i--)
			{
				var go = Object.Instantiate(m_Prefab);
				go.SetActive(false);
				go.transform.parent = m_ContainerTransform;
				m_Pool.Add(go);
				if (m_Initialisator != null)
					m_Initialisator(go);
			}
		}

		return m_Pool[loopIdx];
	}

	/// <summary>
	/// The returned object stays in the pool list; it becomes free again only when Release
	/// deactivates it.
	/// </summary>
	public GameObject Instantiate(Vector3 _Position,Quaternion _Rotation)
	{
		GameObject go = Get();
		go.transform.position = _Position;
		go.transform.rotation = _Rotation;

		go.SetActive(true);

		return go;
	}
	
	public GameObject Instantiate()
	{
		// Instantiate at the Resource Prefab position
		return Instantiate(Vector3.zero,Quaternion.identity);
	}

	/// <summary>
	/// Reparenting back under the container undoes any parent change made while the object was in
	/// use.
	/// </summary>
	public void Release(GameObject _go)
	{
		_go.SetActive (false);
		_go.transform.parent = m_ContainerTransform;
	}

	public void Release(List<GameObject> _Lgo)
	{
		for (int i = 0; i < _Lgo.Count; i++) 
		{
			_Lgo[i].SetActive(false);
			_Lgo[i].transform.parent = m_ContainerTransform;
		}
	}

	/// <summary>
	/// After this the pool list is empty, so a following Get would index an empty list.
	/// </summary>
	public void Delete()
	{
		// Just Detroy all the sprites and the main game object
		foreach (GameObject go in m_Pool) 
		{
			Object.Destroy(go);
		}

		Object.Destroy(m_Container);

		m_Pool.Clear();
	}

	public void ApplyOnPool(System.Action<GameObject> action)
	{
		// Call the Action init function with the initial object
		foreach (GameObject go in m_Pool) {
			action(go);
		}
	}

}
