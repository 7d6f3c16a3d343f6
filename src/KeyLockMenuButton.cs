/*
 * Asks the EditorController to add a key or lock to cards, naming it by type and kind.
 */
using UnityEngine;
using System.Collections.Generic;

public class KeyLockMenuButton : MonoBehaviour
{
    public GameObject EditorController;
    public bool isKey;
    public int type;
    public int kind;
    /// <summary>
    /// type and kind index these two-entry lists, so 0 and 1 are the only valid values and any
    /// other value throws.
    /// </summary>
    private List<string> types = new List<string> { "Padlock", "Flood" };
    private List<string> kinds = new List<string> { "Stones", "Lava" };

    void Awake()
    {
    }

    public void SetKeyLock()
    {
        this.EditorController.GetComponent<EditorController>().AddKeyLockToCard(isKey, types[type], kinds[kind]);
    }
}
