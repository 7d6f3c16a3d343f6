/*
 * Contract for a loaded prefab that exposes a parameterless initialization call.
 */
using UnityEngine;

public interface ILoadedPrefab {

	void Init();
}
