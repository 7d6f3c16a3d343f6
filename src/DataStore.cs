/*
 * Lazily created singleton holding named values as strings, which are parsed back on each read.
 * Save copies every entry into a "_dataStore" object of the given JSON, and Load copies its
 * entries back, overwriting keys with the same name.
 */
using WyrmTale;
using System;
using System.Collections.Generic;

public class DataStore
{
	private static DataStore s_dataStore = null;
	private Dictionary<string, string> data = new Dictionary<string, string>();

	public static DataStore Get
	{
		get
		{
			if (s_dataStore == null) 
				s_dataStore = new DataStore();
			return s_dataStore;
		}
	}

	public int? Int(string name)
	{
		string rawData;
		if (data.TryGetValue(name, out rawData))
			return int.Parse(rawData);
		return null;
	}

	public void SetInt(string name, int value)
	{
		data[name] = value.ToString();
	}

	public string String(string name)
	{
		string rawData;
		if (data.TryGetValue(name, out rawData))
			return rawData;
		return null;
	}

	public void SetString(string name, string value)
	{
		data[name] = value;
	}

	public DateTime? Date(string name)
	{
		string rawData;
		if (data.TryGetValue(name, out rawData))
			return DateTime.Parse(rawData);
		return null;
	}
	public void SetDate(string name, DateTime value)
	{
		data[name] = value.ToString();
	}
	
	public static void Save(JSON save)
	{
		var _data = Get.data;
		var _save = new JSON();
		foreach(var entry in _data)
		{
			_save[entry.Key] = entry.Value;
		}
		save["_dataStore"] = _save;
	}
	
	public static void Load(JSON save)
	{
		var _data = Get.data;
		if (!save.fields.ContainsKey("_dataStore"))
			return;
		JSON _save = save.ToJSON("_dataStore");
		foreach(var entry in _save.fields)
		{
			// Entries that are not strings become null, and a later Int or Date read of that key
			// throws.
			_data[entry.Key] = entry.Value as string;
		}
	}
}
