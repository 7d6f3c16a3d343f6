using System.Collections.Generic;
using UnityEngine;
using WyrmTale;

/// <summary>
/// One detail placed on a themed table: the theme's detail sprite number and where it lies.
/// Stored in a level file as {"id", "position", "rotation"}.
/// </summary>
public class ThemeDetail
{
	public int Id { get; set; }
	public Vector3 Position { get; set; }
	public Quaternion Rotation { get; set; }

	public static ThemeDetail[] Array(JSON[] array)
	{
		List<ThemeDetail> temp = new List<ThemeDetail>();
		for (int i = 0; i < array.Length; ++i)
			temp.Add((ThemeDetail) array[i]);
		return temp.ToArray();
	}

	public static JSON[] Array(ThemeDetail[] array)
	{
		List<JSON> temp = new List<JSON>();
		for (int i = 0; i < array.Length; ++i)
			temp.Add((JSON) array[i]);
		return temp.ToArray();
	}

	public static implicit operator JSON(ThemeDetail value)
	{
		JSON json = new JSON();
		json["id"] = value.Id;
		json["position"] = (JSON) value.Position;
		json["rotation"] = (JSON) value.Rotation;
		return json;
	}

	public static explicit operator ThemeDetail(JSON value)
	{
		return new ThemeDetail
		{
			Id = value.ToInt("id"),
			Position = (Vector3) value.ToJSON("position"),
			Rotation = (Quaternion) value.ToJSON("rotation")
		};
	}
}
