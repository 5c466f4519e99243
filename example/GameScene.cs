using UnityEngine;

namespace Example
{
	public static partial class Scenes
	{
		static void Game(bool tablet) { Common(); }
	}

	public static partial class Prefabs
	{
		static void RegisterGame() { }
	}
}
