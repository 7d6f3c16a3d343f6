/*
 * Keeps one shared table of item counts keyed by name, reached through Instance. Adding and
 * removing adjust a count, then notify the matching listener and save the game state unless either
 * step is suppressed. Generic overloads key items by their ToString text. Save and Restore copy
 * the table to and from a JSON node.
 */
using System;
using System.Collections.Generic;

using WyrmTale;
using UnityEngine;

public class Inventory
{
    public const string LC = "navy";

    private Inventory() 
    {
        // Both flags start off, so every change fires callbacks and saves until a caller sets
        // them.
        SuppressCallbacks = false;
        SuppressSaveOnStateChange = false;
    }

    private static Inventory s_instance = null;

    public static Inventory Instance
    {
        get
        {
            // Created on first access; later calls return the same object.
            if (s_instance == null)
            {
                s_instance = new Inventory();
            }

            return s_instance;
        }
    }

    public int GetItemCount(string itemName)
    {
        int count;

        if (m_items.TryGetValue(itemName, out count))
        {
            return count;
        }

        // An unknown name is recorded with count zero, so even a read grows Items and the next
        // Save writes it.
        m_items.Add(itemName, 0);

        return 0;
    }

    /// <summary>
    /// Keys by ToString, so an enum value such as EPowerup.Joker counts under the text "Joker".
    /// </summary>
    public int GetItemCount<T>(T item)
    {
        return GetItemCount(item.ToString());
    }

    public bool SuppressSaveOnStateChange { get; set; }

    public void AddItem(string itemName, int value)
    {
        // A negative amount is handed to RemoveItem as its magnitude; AddItem("x", -3) removes up
        // to 3.
        if (value < 0)
        {
            RemoveItem(itemName, -value);
            return;
        }

        if (!m_items.ContainsKey(itemName))
        {
            m_items.Add(itemName, 0);
        }

        m_items[itemName] += value;

        if (!SuppressCallbacks && OnItemAdded != null)
        {
            OnItemAdded(itemName, value, m_items[itemName]);
        }

        if (!SuppressSaveOnStateChange)
        {
            SessionData.Instance.SaveGameState();
        }
    }

    public void AddItem<T>(T item, int value)
    {
        AddItem(item.ToString(), value);
    }

    public void RemoveItem(string itemName, int value)
    {
        int currentInventory = GetItemCount(itemName);

        // Clamps so the count never drops below zero: removing 5 from 2 subtracts 2, and listeners
        // get delta -2 and total 0.
        value = Math.Min(value, currentInventory);

        m_items[itemName] -= value;

        if (!SuppressCallbacks && OnItemRemoved != null)
        {
            OnItemRemoved(itemName, -value, m_items[itemName]);
        }

        if (!SuppressSaveOnStateChange)
        {
            SessionData.Instance.SaveGameState();
        }
    }

    public void RemoveItem<T>(T item, int value)
    {
        RemoveItem(item.ToString(), value);
    }

    public delegate void ItemCountChangedEventHandler(string name, int countDelta, int newTotal);

    public ItemCountChangedEventHandler OnItemAdded;
    public ItemCountChangedEventHandler OnItemRemoved;

    Dictionary<string, int> m_items = new Dictionary<string, int>();

    public Dictionary<string, int> Items
    {
        get { return m_items;  }
    }

    public bool SuppressCallbacks { get; set; }

    public void Save(JSON node)
    {
        foreach (var item in Items)
        {
            node[item.Key] = item.Value;
        }
    }

    public void Restore(JSON node)
    {
        // The new table replaces the old one whole, so entries absent from the node are dropped;
        // no callbacks or save run here.
        var items = new Dictionary<string, int>();

        foreach (var entry in node.fields)
        {
            items.Add(entry.Key, Convert.ToInt32(entry.Value));
        }

        m_items = items;
    }

    /* count how many wildcards we don't have */
    public int CountMissingWildcards()
    {
        var numMissingWildcards = 0;

        // Counts each enum value from Wildcard2 up to, but not including, Joker.
        for (var wildcard = EPowerup.Wildcard2; wildcard < EPowerup.Joker; wildcard++)
        {
            // Each wildcard not yet held also gets a zero entry through GetItemCount.
            if (Inventory.Instance.GetItemCount(wildcard) == 0)
            {
                ++numMissingWildcards;
            }
        }

        return numMissingWildcards;
    }
}
