using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pools of reusable copies, one pool per prefab. A copy counts as free while it is inactive, so
/// users hand a copy back by deactivating it. Copies belong to the scene they were made in; the
/// ones a scene switch destroyed are dropped and made again when needed.
/// </summary>
public static class SpawnPool
{
	private static Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

	/// <summary>
	/// Makes sure the pool of prefab holds count live copies, all inactive when new.
	/// </summary>
	public static void AddObjectToPool(GameObject prefab, int count)
	{
		List<GameObject> pool = _getPool(prefab);
		pool.RemoveAll(go => go == null);
		while (pool.Count < count)
		{
			pool.Add(_createCopy(prefab));
		}
	}

	/// <summary>
	/// Gives a free copy of prefab, the next one after the last given. With none free the pool
	/// grows by one, so a copy still in use is never taken over.
	/// </summary>
	public static GameObject GetNextObject(GameObject prefab, bool activate = true)
	{
		List<GameObject> pool = _getPool(prefab);
		pool.RemoveAll(go => go == null);

		GameObject result = null;
		for (int i = 0; i < pool.Count; i++)
		{
			if (!pool[i].activeSelf)
			{
				result = pool[i];
				// Moved to the back, so the copies are handed out in turn.
				pool.RemoveAt(i);
				pool.Add(result);
				break;
			}
		}

		if (result == null)
		{
			result = _createCopy(prefab);
			pool.Add(result);
		}

		result.SetActive(activate);
		return result;
	}

	/// <summary>
	/// Destroys the copies of one prefab and forgets its pool.
	/// </summary>
	public static void UnloadObject(GameObject prefab)
	{
		List<GameObject> pool;
		if (prefab == null || !pools.TryGetValue(prefab, out pool))
		{
			return;
		}
		_destroyCopies(pool);
		pools.Remove(prefab);
	}

	/// <summary>
	/// Destroys every pooled copy and forgets all pools.
	/// </summary>
	public static void DestroyPool()
	{
		foreach (var pool in pools.Values)
		{
			_destroyCopies(pool);
		}
		pools.Clear();
	}

	private static List<GameObject> _getPool(GameObject prefab)
	{
		List<GameObject> pool;
		if (!pools.TryGetValue(prefab, out pool))
		{
			pool = new List<GameObject>();
			pools.Add(prefab, pool);
		}
		return pool;
	}

	private static GameObject _createCopy(GameObject prefab)
	{
		GameObject copy = Object.Instantiate(prefab) as GameObject;
		copy.SetActive(false);
		return copy;
	}

	private static void _destroyCopies(List<GameObject> pool)
	{
		for (int i = 0; i < pool.Count; i++)
		{
			if (pool[i] != null)
			{
				Object.Destroy(pool[i]);
			}
		}
		pool.Clear();
	}
}
