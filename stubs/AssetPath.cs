// Replacement for the third-party AssetPath helper, which no package registry serves: an asset path
// field marked with AssetPath.Attribute is loaded through Resources.
using System;
using UnityEngine;

public static class AssetPath
{
	/// <summary>Marks a string field that holds the project path of an asset of the given type.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class Attribute : PropertyAttribute
	{
		public readonly Type type;

		public Attribute(Type type)
		{
			this.type = type;
		}
	}

	/// <summary>
	/// Loads an asset under a Resources folder by its project path, e.g.
	/// "Assets/Resources/Music/stage1.ogg" is Resources.Load("Music/stage1").
	/// </summary>
	public static T Load<T>(string path) where T : UnityEngine.Object
	{
		if (string.IsNullOrEmpty(path)) {
			return null;
		}
		string p = path.Replace('\\', '/');
		const string folder = "Resources/";
		int i = p.LastIndexOf(folder, StringComparison.Ordinal);
		if (i >= 0) {
			p = p.Substring(i + folder.Length);
		}
		int dot = p.LastIndexOf('.');
		if (dot > p.LastIndexOf('/')) {
			p = p.Substring(0, dot);
		}
		return Resources.Load<T>(p);
	}
}
