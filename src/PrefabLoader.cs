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
