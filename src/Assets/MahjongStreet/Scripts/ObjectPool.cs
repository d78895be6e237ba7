/*
 * Pools clones of prefabs loaded by name, keyed by that name. GetObj hands back an inactive clone
 * reactivated, or a new clone when none is free. Deactivating a clone returns it to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

// Clones of registered prefabs, handed out active and taken back when deactivated (MBehaviour.Release)
public class ObjectPool
{
	static ObjectPool pool;
	Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
	Dictionary<string, List<Component>> clones = new Dictionary<string, List<Component>>();

	public static ObjectPool instance
	{
		get
		{
			if (pool == null)
				pool = new ObjectPool();
			return pool;
		}
	}

	public void RegisterObj<T>(string name, string folder, int count) where T : Component
	{
		prefabs[name] = Resources.Load<GameObject>(folder + name);
		clones[name] = new List<Component>();
		for (int i = 0; i < count; i++)
			Clone<T>(name).gameObject.SetActive(false);
	}

	T Clone<T>(string name) where T : Component
	{
		T obj = ((GameObject)Object.Instantiate(prefabs[name])).GetComponent<T>();
		clones[name].Add(obj);
		return obj;
	}

	public T GetObj<T>(string name) where T : Component
	{
		// RegisterObj must have been called for this name first, or the dictionary lookup throws.
		// New clones are added to the same list.
		Component obj = clones[name].Find(c => !c.gameObject.activeSelf) ?? Clone<T>(name);
		obj.gameObject.SetActive(true);
		return (T)obj;
	}

	public object[] GetList(string name)
	{
		return clones[name].ToArray();
	}
}
