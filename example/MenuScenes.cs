using UnityEngine;

namespace Example
{
	public static partial class Scenes
	{
		static void Menu(bool tablet) { Common(); }

		static void Options(bool tablet) { Common(); }

		static void Levels(bool tablet) { Common(); }

		static void About(bool tablet) { Common(); }

		static void Test() { Common(); }
	}

	public static partial class Prefabs
	{
		static void RegisterMenu() { }
	}
}
