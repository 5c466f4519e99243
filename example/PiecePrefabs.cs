using UnityEngine;

namespace Example
{
	/// <summary>
	/// The board pieces other than Otis, his past copies, aethyrs and blocks: one prefab for each name
	/// the level data gives as an entity's Prefab, with the parts its script reads.
	/// </summary>
	public static partial class Prefabs
	{
		static void RegisterPieces()
		{
			Pushable("PushBlock", "push1", "push2", "push3");
			Pushable("CoalCart", "Move", "Move2", "Toss");
			Pushable("Tesla", "Move1", "Move2", "Discharge", "Power");
			Engine.RegisterPrefab("Pit", () => {
				GameObject g = Piece("Pit", 0, true);
				Kit.Sounds(g, "pit", "Fall");
				OwnClip(g, "pit-close");
				return g;
			});
			Engine.RegisterPrefab("PressurePlate", () => {
				GameObject g = Piece("PressurePlate", 1, true);
				Kit.Sounds(g, "plate", "On", "Off");
				return g;
			});
			Engine.RegisterPrefab("ChargePlate", () => Piece("ChargePlate", 1, true));
			Engine.RegisterPrefab("SteamTrap", SteamTrap);
			Engine.RegisterPrefab("GrinderBlockDust", () => Dust("GrinderBlockDust", null));
			Engine.RegisterPrefab("GrinderCartDust", () => Dust("GrinderCartDust", null));
			Engine.RegisterPrefab("Grinder", Grinder);
			Engine.RegisterPrefab("ElectricBar", () => {
				GameObject g = Piece("ElectricBar", 3);
				g.AddComponent<ElectricPieceControl>();
				Lights(g);
				Kit.Sounds(g, "electricbar", "Discharge", "Power");
				return g;
			});
			Engine.RegisterPrefab("GenFuel", () => OwnClipPiece("GenFuel", "genfuel-fill"));
			Engine.RegisterPrefab("GenPower", () => OwnClipPiece("GenPower", "genpower-on"));
			Engine.RegisterPrefab("Sled", () => Kit.Obj("Sled", null, 0, 0, typeof(SpriteRenderer)));
			Engine.RegisterPrefab("Tray", () => OwnClipPiece("Tray", "tray-slide"));
			Engine.RegisterPrefab("Refueler", Refueler);
		}

		/// <summary>A board piece: a sprite (so PlacePiece scales it) and an animator.</summary>
		static GameObject Piece(string name, int order, bool floor = false)
		{
			GameObject g = Kit.Obj(name, null, 0, 0, typeof(SpriteRenderer));
			SpriteRenderer r = g.GetComponent<SpriteRenderer>();
			r.sortingOrder = order;
			if (floor) {
				r.sortingLayerName = "FloorTile";
			}
			Kit.Animate(g, Kit.Controller());
			return g;
		}

		/// <summary>The source's own clip, played by SoundPlayer.QueueSound(delay).</summary>
		static void OwnClip(GameObject g, string clip)
		{
			g.GetComponent<AudioSource>().clip = Kit.Clip(clip);
		}

		/// <summary>A pushable piece with its merge piece (shown while two share a cell) and its sounds.</summary>
		static void Pushable(string name, params string[] sounds)
		{
			GameObject merge = Engine.RegisterPrefab(name + "Merge", () => {
				GameObject m = Kit.Obj(name + "Merge", null, 0, 0, typeof(SpriteRenderer));
				m.GetComponent<SpriteRenderer>().sortingOrder = 6;
				Kit.Sounds(m, name.ToLowerInvariant());
				OwnClip(m, name.ToLowerInvariant() + "-merge");
				return m;
			});
			Engine.RegisterPrefab(name, () => {
				GameObject g = Piece(name, 5);
				g.AddComponent<PushableControl>().mergePrefab = merge;
				Kit.Sounds(g, name.ToLowerInvariant(), sounds);
				return g;
			});
		}

		/// <summary>The "ToggleLights" child that triggered pieces show; hidden until the script turns it on.</summary>
		static GameObject Lights(GameObject g)
		{
			GameObject lights = Kit.Obj("ToggleLights", g.transform, 0, 0, typeof(SpriteRenderer));
			lights.GetComponent<SpriteRenderer>().sortingOrder = 4;
			Kit.Animate(lights, Kit.Controller());
			lights.SetActive(false);
			return lights;
		}

		/// <summary>
		/// Particles; under a piece, a hidden burst that waits for Otis's move, plays, then turns
		/// itself off (its ParticleSystem before its Deactivator, which pauses it).
		/// </summary>
		static GameObject Dust(string name, Transform parent)
		{
			GameObject p = Kit.Obj(name, parent, 0, 0, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
			p.GetComponent<ParticleSystemRenderer>().sortingOrder = 7;
			if (parent) {
				p.AddComponent<Deactivator>();
				p.SetActive(false);
			}
			return p;
		}

		/// <summary>Steam trap: lights child, then the steam as the last child.</summary>
		static GameObject SteamTrap()
		{
			GameObject g = Piece("SteamTrap", 2, true);
			Lights(g);
			Dust("Steam", g.transform);
			Kit.Sounds(g, "steamtrap", "activate");
			OwnClip(g, "steamtrap-steam");
			return g;
		}

		/// <summary>Grinder: lights at child 0, block dust at 1, coal dust at 2.</summary>
		static GameObject Grinder()
		{
			GameObject g = Piece("Grinder", 2, true);
			GrinderController control = g.AddComponent<GrinderController>();
			control.blockPrefab = Engine.Prefab("GrinderBlockDust");
			control.ccPrefab = Engine.Prefab("GrinderCartDust");
			Lights(g);
			Dust("BlockDust", g.transform);
			Dust("CoalDust", g.transform);
			Kit.Sounds(g, "grinder", "activate");
			OwnClip(g, "grinder-grind");
			return g;
		}

		/// <summary>A piece whose script plays only its source's own clip (the generators, the tray).</summary>
		static GameObject OwnClipPiece(string name, string clip)
		{
			GameObject g = Piece(name, 3);
			Kit.Sounds(g, name.ToLowerInvariant());
			OwnClip(g, clip);
			return g;
		}

		static GameObject Refueler()
		{
			GameObject g = Piece("Refueler", 3);
			g.AddComponent<AudioSource>();
			RefuelPieceControl control = g.AddComponent<RefuelPieceControl>();
			control.refuelSoundStart = Kit.Clip("refueler-start");
			control.refuelSoundLoop = Kit.Clip("refueler-loop");
			control.refuelSoundEnd = Kit.Clip("refueler-end");
			control.refuelSoundReady = Kit.Clip("refueler-ready");
			return g;
		}
	}
}
