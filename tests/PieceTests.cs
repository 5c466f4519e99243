using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A level built in memory on the example's game scene: entities placed before the level
	/// begins, three aethyrs out of the way on the bottom row.
	/// </summary>
	sealed class PieceLab
	{
		static readonly FieldInfo BoardState = typeof(BoardController).GetField("state", BindingFlags.Instance | BindingFlags.NonPublic);

		public readonly Example.Host Host;
		public readonly Level Level;

		public PieceLab(int x, int y, Direction facing, int fuel = 40)
		{
			Host = Fresh.Host();
			GamePrefs.showHelp(false);
			Level = ScriptableObject.CreateInstance<Level>();
			Level.name = "PieceLab";
			Level.startingFuel = fuel;
			Otis otis = Add<Otis>(x, y, "Otis");
			otis.direction = facing;
			otis.OldisPrefab = Engine.Prefab("Oldis");
			for (int i = 1; i <= 3; i++) {
				Add<Aethyr>(3 + i, 6, "Aethyr").startIndex = i;
			}
		}

		public T Add<T>(int x, int y, string prefab) where T : EntityObject, new()
		{
			T e = ScriptableObject.CreateInstance<T>();
			e.x = (byte)x;
			e.y = (byte)y;
			e.Prefab = Engine.Prefab(prefab);
			Level.entities.Add(e);
			return e;
		}

		public static GameManager GM { get { return GameManager.Timecrunch; } }

		/// <summary>Loads the game scene on this level and waits for Otis to arrive.</summary>
		public PieceLab Begin()
		{
			GM.SetLevel(Level);
			Host.Do("scene 1");
			Idle();
			return this;
		}

		/// <summary>Runs frames until the board takes moves again (or the game is over).</summary>
		public void Idle()
		{
			for (int i = 0; i < 400; i++) {
				Engine.Frame();
				string s = BoardState.GetValue(BoardController.BOARD).ToString();
				if ((s == "IDLE" || s == "GAME_OVER") && !Otis.otis.IsAnimating) {
					return;
				}
			}
			Assert.Fail("The board never came back to idle");
		}

		/// <summary>Moves as the board's buttons do: f forward, l left, r right; returns the last screen.</summary>
		public string Play(string moves)
		{
			string screen = null;
			foreach (char c in moves) {
				screen = Host.Do("click " + (c == 'f' ? "ForwardButton" : c == 'l' ? "LeftButton" : "RightButton"));
				Idle();
			}
			Assert.Empty(Engine.Errors);
			return screen + "\n" + Host.Screen();
		}

		/// <summary>
		/// Moves as the game's state machine takes them, without animation, each judged as the board
		/// judges it; stops at the first that ends the game and returns the state.
		/// </summary>
		public static GameState Go(string moves)
		{
			foreach (char c in moves) {
				GM.handleMove(c == 'f' ? GameManager.MOVE_FORWARD : c == 'l' ? GameManager.MOVE_LEFT : GameManager.MOVE_RIGHT);
				if (!GM.updateGameState()) {
					break;
				}
			}
			Assert.Empty(Engine.Errors);
			return GM.state;
		}

		public static XY At(int x, int y)
		{
			return new XY(x, y);
		}
	}

	public class PieceTests
	{
		[Fact]
		public void PushingABlockSlidesItOneCellWithAPushSound()
		{
			PieceLab lab = new PieceLab(1, 1, Direction.RIGHT);
			PushBlock block = lab.Add<PushBlock>(2, 1, "PushBlock");
			lab.Begin();

			string screen = lab.Play("f");

			Assert.Equal(PieceLab.At(3, 1), block.Location);
			Assert.Equal(PieceLab.At(2, 1), Otis.otis.Location);
			Assert.Contains("  . . > P . . .", screen);
			Assert.Matches("sounds: .*pushblock-push[123]", screen);
		}

		[Fact]
		public void ABlockFillsAPitOthersCrossOrFallIn()
		{
			PieceLab lab = new PieceLab(0, 1, Direction.RIGHT);
			PushBlock filler = lab.Add<PushBlock>(1, 1, "PushBlock");
			Pit pit = lab.Add<Pit>(2, 1, "Pit");
			PushBlock second = lab.Add<PushBlock>(2, 2, "PushBlock");
			CoalCart cart = lab.Add<CoalCart>(1, 4, "CoalCart");
			Pit open = lab.Add<Pit>(2, 4, "Pit");
			lab.Begin();

			Assert.True(pit.killsOtisAt(pit.Location));
			Assert.Equal(GameState.OK, PieceLab.Go("f"));
			Assert.True(filler.InPit);
			Assert.True(pit.filled(PieceLab.GM.currentTime));

			// Otis walks over the filled pit, then pushes a second block onto it, where it stays.
			Assert.Equal(GameState.OK, PieceLab.Go("ff"));
			Assert.Equal(GameState.OK, PieceLab.Go("rffrfrf"));
			Assert.Equal(PieceLab.At(2, 1), second.Location);
			Assert.True(second.IsActive);
			Assert.True(filler.InPit);

			// A coal cart does not fill a pit: it falls in, and the open pit kills.
			Assert.Equal(GameState.OK, PieceLab.Go("lfflffl"));
			Assert.Equal(PieceLab.At(0, 4), Otis.otis.Location);
			Assert.Equal(GameState.OK, PieceLab.Go("f"));
			Assert.False(cart.IsActive);
			Assert.False(open.filled(PieceLab.GM.currentTime));
			Assert.Equal(GameState.DIED_TRAP_PIT, PieceLab.Go("f"));
		}

		[Fact]
		public void TwoPushablesMeetingOnACellMergeAndStopThere()
		{
			PieceLab lab = new PieceLab(1, 1, Direction.RIGHT);
			PushBlock a = lab.Add<PushBlock>(2, 1, "PushBlock");
			PushBlock b = lab.Add<PushBlock>(3, 2, "PushBlock");
			lab.Begin();

			// a goes to (3,1) at turn 1; back at turn 0, b is pushed to the same cell.
			PieceLab.Go("frfflfl");
			Assert.Equal(PieceLab.At(3, 3), Otis.otis.Location);
			PieceLab.GM.timeTravel(0);
			Assert.Equal(GameState.OK, PieceLab.Go("f"));
			Assert.True(a.Merged);
			Assert.True(b.Merged);
			Assert.Equal(PieceLab.At(3, 1), b.Location);
			PieceLab.GM.OnOtisAnimationEnd();
			Assert.Contains("pushblock-merge", Engine.Sounds);
			Assert.Contains("M", lab.Host.Screen());

			// A merged pair neither moves nor lets Otis through.
			PieceLab.Go("f");
			Assert.Equal(PieceLab.At(3, 2), Otis.otis.Location);
			Assert.Equal(PieceLab.At(3, 1), a.Location);
		}

		[Fact]
		public void ARunningGrinderShredsGroundedPiecesButNotFloatingTeslas()
		{
			PieceLab lab = new PieceLab(0, 1, Direction.RIGHT);
			PushBlock block = lab.Add<PushBlock>(1, 1, "PushBlock");
			Grinder grinder = lab.Add<Grinder>(2, 1, "Grinder");
			Tesla tesla = lab.Add<Tesla>(2, 2, "Tesla");
			lab.Begin();

			string screen = lab.Play("f");
			Assert.False(block.IsActive);
			Assert.Contains("grinder-grind", screen);

			Assert.Equal(GameState.OK, PieceLab.Go("rfflflf"));
			Assert.Equal(PieceLab.At(2, 1), tesla.Location);
			Assert.True(tesla.IsActive);
			Assert.True(grinder.killsOtisAt(grinder.Location));
			Assert.Equal(GameState.DIED_TRAP_GRIND, PieceLab.Go("f"));
			Assert.Equal(PieceLab.At(2, 0), tesla.Location);
		}

		[Fact]
		public void ATimedSteamTrapFiresTwoTurnsInSixAndDestroysWhatSitsOnIt()
		{
			PieceLab lab = new PieceLab(1, 0, Direction.RIGHT);
			PushBlock block = lab.Add<PushBlock>(2, 0, "PushBlock");
			SteamTrap trap = lab.Add<SteamTrap>(3, 0, "SteamTrap");
			lab.Begin();

			string screen = lab.Play("f");
			Assert.False(block.IsActive);
			Assert.Contains("steamtrap-steam", screen);
			string firing = "";
			for (int i = 0; i < 6; i++) {
				firing += trap.killsOtisAt(trap.Location) ? "S" : ".";
				PieceLab.Go("l");
			}
			Assert.Equal("SS....", firing);
			Assert.Equal(GameState.DIED_TRAP_STEAM, PieceLab.Go("llllllf"));
		}

		[Fact]
		public void TriggeredTrapsAndBarsFollowTheirPlatesPressedByAnyOtis()
		{
			PieceLab lab = new PieceLab(0, 0, Direction.RIGHT);
			PressurePlate plate = lab.Add<PressurePlate>(1, 0, "PressurePlate");
			SteamTrap trap = lab.Add<SteamTrap>(6, 0, "SteamTrap");
			trap.trapMode = TrapMode.TRIGGERED;
			trap.triggers.Add(new TriggerPoint { plate = plate });
			ElectricBar bar = lab.Add<ElectricBar>(6, 3, "ElectricBar");
			bar.trapMode = TrapMode.TRIGGERED;
			bar.triggers.Add(new TriggerPoint { plate = plate, triggerOn = false });
			lab.Begin();

			Assert.False(trap.killsOtisAt(trap.Location));
			Assert.True(bar.IsOn);
			PieceLab.Go("f");
			Assert.True(plate.IsPressed);
			Assert.True(trap.killsOtisAt(trap.Location));
			Assert.False(bar.IsOn);
			PieceLab.Go("f");
			Assert.False(trap.killsOtisAt(trap.Location));
			Assert.True(bar.IsOn);

			// Back at turn 0, Otis's past self steps onto the plate again while he stands beside it.
			PieceLab.GM.timeTravel(0);
			Assert.Equal(GameState.OK, PieceLab.Go("l"));
			Assert.Equal(PieceLab.At(2, 0), Otis.otis.Location);
			Assert.True(plate.IsPressed);
			Assert.True(trap.killsOtisAt(trap.Location));
			Assert.False(bar.IsOn);
		}

		[Fact]
		public void ACoalCartMovesOnlyAlongItsAxisAndFuelsAColdGenerator()
		{
			PieceLab lab = new PieceLab(2, 0, Direction.DOWN);
			CoalCart cart = lab.Add<CoalCart>(2, 1, "CoalCart");
			GenFuel gen = lab.Add<GenFuel>(4, 1, "GenFuel");
			gen.fueled = false;
			lab.Add<GenPower>(5, 0, "GenPower");
			ElectricBar bar = lab.Add<ElectricBar>(5, 4, "ElectricBar");
			Grinder grinder = lab.Add<Grinder>(0, 5, "Grinder");
			Refueler refueler = lab.Add<Refueler>(0, 3, "Refueler");
			lab.Begin();

			PieceLab.Go("f");
			Assert.Equal(PieceLab.At(2, 0), Otis.otis.Location);
			Assert.Equal(PieceLab.At(2, 1), cart.Location);
			PieceLab.Go("rflflf");
			Assert.Equal(PieceLab.At(3, 1), cart.Location);
			Assert.False(PieceLab.GM.IsPoweredOn);
			Assert.False(bar.IsOn);
			Assert.False(grinder.killsOtisAt(grinder.Location));

			string screen = lab.Play("f");
			Assert.Equal(PieceLab.At(2, 1), Otis.otis.Location);
			Assert.True(cart.IsEmpty);
			Assert.True(gen.IsFueled);
			Assert.True(PieceLab.GM.IsPoweredOn);
			Assert.True(bar.IsOn);
			Assert.True(grinder.killsOtisAt(grinder.Location));
			Assert.True(refueler.Piece.GetComponent<Animator>().GetBool("On"));
			Assert.Contains("genfuel-fill", screen);
			Assert.Contains("genpower-on", screen);
			Assert.Contains("electricbar-Power", screen);

			// The charged bar kills on the cells around it.
			Assert.Equal(GameState.DIED_TRAP_SHOCK, PieceLab.Go("rfflff"));
		}

		[Fact]
		public void ATeslaGroundsABarAndFloatsAgainOnAChargedPlate()
		{
			PieceLab lab = new PieceLab(0, 2, Direction.RIGHT);
			Tesla tesla = lab.Add<Tesla>(1, 2, "Tesla");
			ChargePlate charge = lab.Add<ChargePlate>(2, 2, "ChargePlate");
			charge.triggers.Add(new TriggerPoint { plate = lab.Add<PressurePlate>(0, 3, "PressurePlate") });
			ElectricBar bar = lab.Add<ElectricBar>(3, 3, "ElectricBar");
			lab.Begin();

			Assert.True(bar.IsOn);
			Assert.True(bar.killsOtisAt(PieceLab.At(2, 2)) && bar.killsOtisAt(PieceLab.At(4, 4)) && bar.killsOtisAt(PieceLab.At(3, 3)));
			Assert.False(bar.killsOtisAt(PieceLab.At(1, 2)));

			// Pushed beside the bar, the Tesla takes its charge and drops to the ground.
			string screen = lab.Play("f");
			Assert.False(bar.IsOn);
			Assert.False(tesla.IsFloating);
			Assert.Contains("electricbar-Discharge", screen);
			Assert.Contains("tesla-Discharge", screen);
			Assert.Equal(GameState.OK, PieceLab.Go("f"));
			Assert.Equal(PieceLab.At(1, 2), Otis.otis.Location);

			// Otis on the charge plate's trigger plate lifts it again; then it can be pushed.
			PieceLab.Go("rfrf");
			Assert.True(tesla.IsFloating);
			Assert.Equal(GameState.OK, PieceLab.Go("rfrff"));
			Assert.Equal(PieceLab.At(3, 2), tesla.Location);
			Assert.False(bar.IsOn);
		}

		[Fact]
		public void TrayEndsPairUpAndCarryOtisPastTheFarEnd()
		{
			PieceLab lab = new PieceLab(1, 1, Direction.RIGHT);
			Tray near = lab.Add<Tray>(2, 1, "Tray");
			Tray far = lab.Add<Tray>(5, 1, "Tray");
			far.direction = Direction.LEFT;
			near.startPiece = far.startPiece = true;
			near.sledPrefab = far.sledPrefab = Engine.Prefab("Sled");
			lab.Begin();

			Assert.Same(far, near.otherEnd);
			Assert.True(near.HasTray);
			Assert.False(far.HasTray);

			string screen = lab.Play("f");
			Assert.Equal(GameState.OK, PieceLab.GM.state);
			Assert.Equal(PieceLab.At(6, 1), Otis.otis.Location);
			Assert.False(near.HasTray);
			Assert.True(far.HasTray);
			Assert.Contains("tray-slide", screen);
			Assert.Equal(far.Piece.transform.position, Example.Host.Find("Sled").transform.position);

			// Back before the ride, the sled is at the near end again.
			PieceLab.GM.timeTravel(0);
			Assert.True(near.HasTray);
			Assert.Equal(near.Piece.transform.position, Example.Host.Find("Sled").transform.position);
		}

		[Fact]
		public void AReadyRefuelerRefuelsThenCoolsDown()
		{
			PieceLab lab = new PieceLab(1, 1, Direction.RIGHT, 10);
			Refueler refueler = lab.Add<Refueler>(2, 0, "Refueler");
			lab.Begin();

			string screen = lab.Play("f");
			Assert.Equal(34, PieceLab.GM.fuel);
			Assert.False(refueler.IsReady);
			Assert.Contains("refueler-start", screen);

			// Three turns later it is still cooling, so walking back beside it is a plain step.
			PieceLab.Go("fllf");
			Assert.Equal(Otis.MoveState.Forward, Otis.otis.LatestState);
			Assert.Equal(30, PieceLab.GM.fuel);
			Assert.True(refueler.IsReady);
			Assert.Contains("refueler-ready", lab.Play("l"));
			PieceLab.Go("lfll");
			lab.Play("f");
			Assert.Equal(49, PieceLab.GM.fuel);
		}
	}
}
