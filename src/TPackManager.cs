using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Loads the sprite sheets through Resources once and keeps them until cleared between scenes.
/// </summary>
public static class TPackManager
{
	private static Dictionary<string, Material> sheets = new Dictionary<string, Material>();
	
	//the sheet's material, or null when Resources has none by that name
	public static Material GetSheet(string sheetName)
	{
		Material sheet;
		if(!sheets.TryGetValue(sheetName, out sheet))
		{
			sheet = Resources.Load(sheetName, typeof(Material)) as Material;
			sheets[sheetName] = sheet;
		}
		return sheet;
	}
	
	public static void clear()
	{
		sheets.Clear();
	}
}
