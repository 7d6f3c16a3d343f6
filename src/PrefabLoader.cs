using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class PrefabLoaderData
{
    public string prefabToLoad;  
    public float enableTime;
    [HideInInspector]
    public GameObject createdPrefab;
}

// This class is used when sorting the list of prefabs
// by the their enableTime using the C# List.Sort() method.
class SortPrefabs : IComparer<PrefabLoaderData>
{
    /// <summary>
    /// Orders ascending by enableTime; equal times compare as 0, and List.Sort is not stable, so
    /// their order may change.
    /// </summary>
    public int Compare(PrefabLoaderData x, PrefabLoaderData y)
    {
        if(x.enableTime > y.enableTime)
        {
            return 1;
        }
        if(x.enableTime < y.enableTime)
        {
            return -1;
        }
        else
        {
            return 0; 
        }
    }
}

/// <summary>
/// Brings in prefabs over time: each entry's prefab (a Resources path) is made at its enableTime,
/// in seconds from this loader's start, as a child of this object, and its ILoadedPrefab
/// components get Init before their own Start.
/// Fields: prefabsToLoad.
/// </summary>
public class PrefabLoader : MonoBehaviour
{
    public List<PrefabLoaderData> prefabsToLoad = new List<PrefabLoaderData>();

    private float startTime;
    private int nextToLoad;

    void Start()
    {
        prefabsToLoad.Sort(new SortPrefabs());
        startTime = Time.time;
        _loadDuePrefabs();
    }

    void Update()
    {
        _loadDuePrefabs();
    }

    private void _loadDuePrefabs()
    {
        while (nextToLoad < prefabsToLoad.Count && Time.time - startTime >= prefabsToLoad[nextToLoad].enableTime)
        {
            _load(prefabsToLoad[nextToLoad]);
            nextToLoad++;
        }
    }

    private void _load(PrefabLoaderData data)
    {
        GameObject prefab = Resources.Load<GameObject>(data.prefabToLoad);
        GameObject created = Instantiate(prefab);
        created.transform.SetParent(transform, false);
        created.SetActive(true);
        data.createdPrefab = created;

        foreach (MonoBehaviour behaviour in created.GetComponentsInChildren<MonoBehaviour>())
        {
            ILoadedPrefab loaded = behaviour as ILoadedPrefab;
            if (loaded != null)
            {
                loaded.Init();
            }
        }
    }
}
