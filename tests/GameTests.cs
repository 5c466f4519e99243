/*
 * Drives the game scene through the example host's text commands (scene, click, press, toggle,
 * wait) and checks both the returned screen text and the shared singletons GameManager.Timecrunch,
 * Otis.otis, BoardController.BOARD and SaveData.data. Game sets up each scenario: it builds a
 * fresh host, turns startup help off, sets the mode, optionally rewrites the current level through
 * a setup action such as Layout, then loads scene 1 and waits out the opening. Move and Jump wrap
 * the clicks for one step and one time jump and wait long enough for the animation to finish, so
 * the assertions after them see a settled board.
 */
using System;
using System.Collections.Generic;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>The game scene's jobs played through the example host, then the scoring rules.</summary>
	public class GameTests
	{
		/// <summary>The game scene with help already dismissed, once the level's opening has played.</summary>
		static Host Game(Action<Level> setup = null, GameMode mode = GameMode.NORMAL)
		{
			Host h = Fresh.Host();
			// Preferences are set before scene 1 loads, so the scene starts with help hidden and
			// in the chosen mode.
			GamePrefs.showHelp(false);
			GamePrefs.mode(mode);
			GameManager gm = GameManager.Timecrunch;
			if (setup != null) {
				// setup edits the level object in place, and SetLevel is then given that same
				// object, so the manager uses the edited entities when the scene loads.
				setup(gm.level);
				gm.SetLevel(gm.level);
			}
			h.Do("scene 1");
			// The wait lets the level's opening play, so the first button click after Game returns
			// counts as a move.
			h.Do("wait 1.5");
			return h;
		}

		/// <summary>Otis at (x, y) facing d, the aethyrs ranked 1, 2, 3 at the given cells, the blocks kept.</summary>
		static Action<Level> Layout(int x, int y, Direction d, params int[] cells)
		{
			return lv => {
				// Otis and the aethyrs are taken from the existing level before its list is
				// replaced, so their other fields are kept. The level must hold an Otis and at
				// least three aethyrs, or the casts and the index lookup below fail.
				Otis o = (Otis)lv.entities.Find(e => e is Otis);
				List<EntityObject> aethyrs = lv.entities.FindAll(e => e is Aethyr);
				o.x = (byte)x;
				o.y = (byte)y;
				o.direction = d;
				// FindAll returns a new list of blocks only, so every other entity, including the
				// Otis and aethyrs saved above, is dropped here and only re-added below.
				lv.entities = lv.entities.FindAll(e => e is Block);
				lv.entities.Insert(0, o);
				for (int i = 0; i < 3; i++) {
					Aethyr a = (Aethyr)aethyrs[i];
					// cells holds x, y pairs in rank order: Layout(3, 5, UP, 2, 3, 3, 3, 4, 3)
					// puts rank 1 at (2,3), rank 2 at (3,3) and rank 3 at (4,3).
					a.x = (byte)cells[2 * i];
					a.y = (byte)cells[2 * i + 1];
					a.startIndex = i + 1;
					lv.entities.Add(a);
				}
			};
		}

		/// <summary>Presses a move button and lets the move play out; returns the screen.</summary>
		static string Move(Host h, string button)
		{
			h.Do("click " + button);
			string s = h.Do("wait 1.5");
			// An engine error logged during the move fails the test at this point rather than at a
			// later assertion.
			Assert.Empty(Engine.Errors);
			return s;
		}

		/// <summary>Time button, the arrow pressed clicks times, time button again; returns the screen before the jump.</summary>
		static string Jump(Host h, string arrow, int clicks)
		{
			h.Do("click TimeButton");
			h.Do("wait 1.5");
			// Stays null when clicks is 0; otherwise it holds the screen after the last arrow
			// click, showing the chosen time before the jump is made.
			string chosen = null;
			for (int i = 0; i < clicks; i++) {
				chosen = h.Do("click " + arrow);
			}
			h.Do("click TimeButton");
			h.Do("wait 1.5");
			return chosen;
		}

		/// <summary>
		/// Reads the On flag of the board's aethyr slot i, where slot 0 is the first.
		/// </summary>
		static bool SlotOn(int i)
		{
			return BoardController.BOARD.aethyrToggles[i].GetComponent<Animator>().GetBool("On");
		}

		[Fact]
		public void HelpShowsAtFirstStartOpensAboutAndStaysHiddenOnceTicked()
		{
			Host h = Fresh.Host();
			h.Do("scene 1");
			// A fresh host has not turned help off, so the first game start shows the help panel,
			// and a forward click made while it is open leaves the time at 0.
			Assert.Contains("HelpPanel(Clone)", h.Do("wait 1.5"));
			h.Do("click ForwardButton");
			Assert.Equal(0, GameManager.Timecrunch.currentTime);
			Assert.Contains("GameAbout(Clone)", h.Do("click AboutHelpButton"));
			Assert.DoesNotContain("GameAbout", h.Do("click AboutCloseButton"));
			// Ticking the hide box before closing stores showHelp as false, so loading scene 1
			// again shows no panel.
			h.Do("toggle HideHelpToggle");
			Assert.DoesNotContain("HelpPanel", h.Do("click CloseHelpButton"));
			Assert.False(GamePrefs.showHelp());
			h.Do("scene 1");
			Assert.DoesNotContain("HelpPanel", h.Do("wait 1.5"));
		}

		[Fact]
		public void MovesCostFuelAndTimeScoreAndABlockedStepFailsInPlace()
		{
			Host h = Game(Layout(3, 5, Direction.UP, 2, 3, 3, 3, 4, 3));
			GameManager gm = GameManager.Timecrunch;
			// The forward step fails in place yet still uses a turn: fuel goes to 19, time to 1,
			// and the score reads 100 before falling to 97 over the next three seconds.
			Assert.Contains("otis-fail", h.Do("click ForwardButton"));
			h.Do("wait 1.5");
			Assert.Equal(new XY(3, 5), Otis.otis.Location);
			Assert.Equal(19, gm.fuel);
			Assert.Equal(1, gm.currentTime);
			Assert.Equal(100, gm.score);
			h.Do("wait 3");
			Assert.Equal(97, gm.score);
			Move(h, "LeftButton");
			Assert.Equal(Direction.LEFT, Otis.otis.CurrentDirection);
			Move(h, "RightButton");
			Move(h, "RightButton");
			Assert.Equal(Direction.RIGHT, Otis.otis.CurrentDirection);
			// Four moves after the failed step, fuel has fallen from 19 to 15 and time has risen
			// from 1 to 5, one of each per move, turns included.
			string s = Move(h, "ForwardButton");
			Assert.Equal(new XY(4, 5), Otis.otis.Location);
			Assert.Equal(15, gm.fuel);
			Assert.Equal(5, gm.currentTime);
			Assert.Equal(497, gm.score);
			Assert.Contains("nixies 05.00  tank 15", s);
		}

		[Fact]
		public void TimeTravelCostsFuelPerStartedThreeStepsAndThePastCopyReplaysUntilAParadox()
		{
			Host h = Game(Layout(1, 5, Direction.RIGHT, 6, 0, 5, 0, 4, 0));
			GameManager gm = GameManager.Timecrunch;
			for (int i = 0; i < 4; i++) {
				Move(h, "ForwardButton");
			}
			h.Do("click TimeButton");
			h.Do("wait 1.5");
			h.Do("click LeftButton");
			h.Do("click LeftButton");
			// Otis is at time 4 with 16 fuel. Going back three steps costs one fuel (tank 15), and
			// a fourth step starts a second group of three (tank 14).
			Assert.Contains("tank 15", h.Do("click LeftButton"));
			Assert.Contains("tank 14", h.Do("click LeftButton"));
			h.Do("click TimeButton");
			h.Do("wait 1.5");
			Assert.Equal(0, gm.currentTime);
			Assert.Equal(14, gm.fuel);
			Assert.Equal(new XY(5, 5), Otis.otis.Location);
			// Otis stays at (5,5) after the jump while his past copy starts again at (1,5) and
			// replays the recorded forwards, one cell per turn.
			Assert.True(Otis.otis.anyOtisAt(1, 5));
			Move(h, "LeftButton");
			Assert.True(Otis.otis.anyOtisAt(2, 5));
			Move(h, "LeftButton");
			// Otis now faces left, and this step puts him on (4,5) at time 3, the cell the copy
			// reaches at time 3, so they meet and the game ends in DIED_MERGE.
			Move(h, "ForwardButton");
			Assert.Equal(GameState.DIED_MERGE, gm.state);
			h.Do("wait 2");
			Assert.True(GameObject.Find("DeathZone(Clone)"));
			h.Do("click Board");
			Assert.Contains("Caption: Paradox", h.Do("wait 1.5"));
			h.Do("click RetryButton");
			h.Do("wait 1.5");
			Assert.Equal(GameState.OK, gm.state);
			// Retry restores the starting fuel and position and removes the past copy.
			Assert.Equal(20, gm.fuel);
			Assert.Equal(new XY(1, 5), Otis.otis.Location);
			Assert.False(GameObject.Find("Oldis(Clone)"));
		}

		[Fact]
		public void AethyrsGoInRankOrderAndTwoAtOnceEarnTheDoubleBonus()
		{
			Host h = Game(Layout(1, 3, Direction.RIGHT, 2, 2, 1, 2, 5, 5));
			GameManager gm = GameManager.Timecrunch;
			Move(h, "LeftButton");
			// This step lands on the rank 2 aethyr at time 2, but the count stays 0 because rank 1
			// has not been taken.
			Move(h, "ForwardButton");
			Assert.Equal(0, gm.aethyrCount);
			Jump(h, "LeftButton", 2);
			Move(h, "RightButton");
			int before = gm.score;
			// At time 2 Otis steps onto the rank 1 aethyr at (2,2) in the same turn that the
			// replaying copy reaches the rank 2 aethyr at (1,2), so both are collected together.
			Move(h, "ForwardButton");
			h.Do("wait 2");
			Assert.Equal(2, gm.aethyrCount);
			Assert.Equal(GameManager.DOUBLE_BONUS, gm.collectBonus);
			Assert.Equal(before + 100 + 2 * 1000 + GameManager.DOUBLE_BONUS / 10 - 2, gm.score);
			Assert.Equal(1, ((Aethyr)gm.level.entities.FindLast(e => e is Aethyr)).index);
			Assert.True(SlotOn(0) && SlotOn(1) && !SlotOn(2));
		}

		[Fact]
		public void ThreeAtOnceEarnTheTripleBonusAndWinThenHomeGoesToTheMenu()
		{
			Host h = Game(Layout(0, 3, Direction.RIGHT, 6, 3, 4, 3, 2, 3));
			GameManager gm = GameManager.Timecrunch;
			Move(h, "ForwardButton");
			Move(h, "ForwardButton");
			Jump(h, "LeftButton", 2);
			// After the first jump Otis stays at (2,3) while a copy replays his walk to it. Two
			// more forwards bring Otis to the rank 2 aethyr at time 2, together with that copy on
			// rank 3, yet the count stays 0.
			Move(h, "ForwardButton");
			Move(h, "ForwardButton");
			Assert.Equal(0, gm.aethyrCount);
			Jump(h, "LeftButton", 2);
			// After the second jump, this walk takes Otis onto rank 1 at time 2 while the two
			// copies reach ranks 2 and 3, so all three are collected at once.
			Move(h, "ForwardButton");
			Move(h, "ForwardButton");
			Assert.Equal(3, gm.aethyrCount);
			Assert.Equal(GameManager.TRIPLE_BONUS, gm.collectBonus);
			Assert.Equal(GameState.WON, gm.state);
			Assert.Contains("| 50000 | 50000 |", h.Do("wait 2"));
			Assert.True(SlotOn(0) && SlotOn(1) && SlotOn(2));
			h.Do("click WinHomeButton");
			Assert.Contains("== Menu", h.Do("wait 1"));
		}

		[Fact]
		public void TheWinScreenBreaksDownTheScoreFlashesARecordAndRetriesOrGoesOn()
		{
			Host h = Game();
			GameManager gm = GameManager.Timecrunch;
			for (int i = 0; i < 3; i++) {
				Move(h, "ForwardButton");
			}
			string s = h.Do("wait 1");
			Assert.Contains("WinScreen(Clone)", s);
			Assert.Contains("ScoreText: 3200 | 50000 | 0 | <color=#CC1A1A>-300</color> | 52900", s);
			// The total from the breakdown is stored as the level's high score.
			Assert.Equal(52900, SaveData.data.dataFor(gm.level).highscore);
			bool shown = false, hidden = false;
			for (int i = 0; i < 10; i++) {
				s = h.Do("wait 0.25");
				shown |= s.Contains("High Score:");
				// Ten samples a quarter second apart must include both states, so the High Score
				// text blinks and is not merely shown.
				hidden |= !s.Contains("High Score:");
			}
			Assert.True(shown && hidden);
			h.Do("click WinRetryButton");
			Assert.DoesNotContain("WinScreen", h.Do("wait 1.5"));
			Assert.Equal(GameState.OK, gm.state);
			Assert.Equal(0, gm.currentTime);
			for (int i = 0; i < 3; i++) {
				Move(h, "ForwardButton");
			}
			h.Do("wait 1");
			// Next moves on to the following level of the stage and saves its index, 1.
			h.Do("click WinNextButton");
			h.Do("wait 1.5");
			Assert.Equal("Fill the Pit", gm.level.name);
			Assert.Equal(1, SaveData.data.level);
			Assert.Equal(GameState.OK, gm.state);
		}

		[Fact]
		public void FuelRunningOutWithoutAnAethyrKillsButWithOneWins()
		{
			Host h = Game(lv => lv.startingFuel = 1);
			GameManager gm = GameManager.Timecrunch;
			Move(h, "LeftButton");
			// With one unit of fuel, a turn that collects nothing spends it and ends in
			// DIED_OUT_OF_FUEL.
			Assert.Equal(GameState.DIED_OUT_OF_FUEL, gm.state);
			h.Do("wait 3");
			Assert.True(GameObject.Find("DeathZone(Clone)"));
			h.Do("click Board");
			Assert.Contains("Caption: Out of fuel", h.Do("wait 1.5"));
			h.Do("click RetryButton");
			h.Do("wait 1.5");
			Move(h, "ForwardButton");
			// After a retry, spending the same last unit on a forward step ends in WON instead,
			// and the fuel left over is saved as minFuel.
			Assert.Equal(0, gm.fuel);
			Assert.Equal(GameState.WON, gm.state);
			Assert.Equal(1, SaveData.data.dataFor(gm.level).minFuel);
			Assert.Contains("WinScreen(Clone)", h.Do("wait 1.5"));
		}

		[Fact]
		public void StepNinetyNineIsOutOfTimeAndQuitLeavesForTheMenu()
		{
			Host h = Game(lv => lv.startingFuel = 50);
			GameManager gm = GameManager.Timecrunch;
			h.Do("click TimeButton");
			h.Do("wait 1.5");
			h.Do("press RightButton");
			h.Do("wait 12");
			// Holding the right arrow in the time overlay repeats it until the counter stops at
			// 99.
			Assert.Contains("nixies 99", h.Do("release"));
			// 99 steps forward are 33 groups of three, so the tank reads 50 minus 33, which is 17.
			Assert.Contains("tank 17", h.Do("wait 0.1"));
			h.Do("click TimeButton");
			h.Do("wait 1.5");
			Assert.Equal(99, gm.currentTime);
			Assert.Equal(50 - 33, gm.fuel);
			Move(h, "LeftButton");
			// At time 99 any move ends the game in DIED_END_OF_TIME, and the time does not pass
			// 99.
			Assert.Equal(GameState.DIED_END_OF_TIME, gm.state);
			Assert.Equal(99, gm.currentTime);
			h.Do("click Board");
			Assert.Contains("Caption: Out of time", h.Do("wait 1.5"));
			h.Do("click QuitButton");
			Assert.Contains("== Menu", h.Do("wait 1"));
		}

		[Fact]
		public void PauseResumesAndKeepsRestartLevelsAndQuitBehindTheConfirmBox()
		{
			Host h = Game();
			Assert.Contains("shown: PausePanel", h.Do("click Board"));
			// Pausing stops game time by setting the time scale to 0, and Resume restores it to 1.
			Assert.Equal(0f, Time.timeScale);
			h.Do("click ResumeButton");
			Assert.DoesNotContain("PausePanel", h.Do("wait 0.2"));
			Assert.Equal(1f, Time.timeScale);
			h.Do("click Board");
			h.Do("click LevelsButton");
			Assert.Contains("Go to level select?", h.Do("wait 0.2"));
			// Clicking outside the confirm box dismisses it and stays in the game scene.
			h.Do("click Board");
			string s = h.Do("wait 0.5");
			Assert.DoesNotContain("Go to level select?", s);
			Assert.Contains("== Game", s);
			h.Do("click OptionsButton");
			h.Do("wait 0.2");
			h.Do("click ModeControl -200 0");
			h.Do("click OptionsCloseButton");
			Assert.Equal(GameMode.FAST, GamePrefs.mode());
			// Once the mode has changed, Resume is disabled, and only the restart below applies
			// FAST, which gives an animation speed of 5.
			Assert.False(Host.Find("ResumeButton").GetComponent<Button>().interactable);
			Assert.Contains("GameAbout(Clone)", h.Do("click AboutButton"));
			h.Do("click AboutCloseButton");
			h.Do("click RestartButton");
			Assert.Contains("Restart the level?", h.Do("wait 0.2"));
			h.Do("click ConfirmBox");
			Assert.DoesNotContain("PausePanel", h.Do("wait 0.5"));
			Assert.Equal(5f, Otis.otis.animationSpeed);
			h.Do("click TimeButton");
			Assert.Contains("time overlay", h.Do("wait 1.5"));
			h.Do("click Board");
			h.Do("click RestartButton");
			h.Do("wait 0.2");
			h.Do("click ConfirmBox");
			Assert.DoesNotContain("time overlay", h.Do("wait 1.5"));
			// A restart made while the time overlay is open closes it and turns off the arrow
			// buttons' hold-to-repeat.
			Assert.False(BoardController.BOARD.leftButton.repeatable || BoardController.BOARD.rightButton.repeatable);
			h.Do("click Board");
			h.Do("click HomeButton");
			h.Do("wait 0.2");
			h.Do("click ConfirmBox");
			Assert.Contains("== Menu", h.Do("wait 1"));
		}

		[Fact]
		public void FastModeFinishesAMoveInAFifthOfTheTime()
		{
			Host h = Game(null, GameMode.FAST);
			h.Do("click ForwardButton");
			// In FAST mode the step completes within 0.3 s, a fifth of the 1.5 s waited in NORMAL.
			h.Do("wait 0.3");
			Assert.Equal(1, GameManager.Timecrunch.currentTime);
			Assert.Equal(1100, GameManager.Timecrunch.score);
		}

		[Fact]
		public void ArgonautWalksOnItsOwnAndWinsOnlyWithAllThreeAethyrs()
		{
			Host h = Game(null, GameMode.ARGONAUT);
			GameManager gm = GameManager.Timecrunch;
			// In ARGONAUT mode Otis moves without any clicks and wins within nine seconds with all
			// three aethyrs.
			string s = h.Do("wait 9");
			Assert.Equal(GameState.WON, gm.state);
			Assert.Contains("Argonaut coin!", s);
			Assert.Contains("| 100000 |", s);
			Assert.True(SaveData.data.dataFor(gm.level).wonArgo);
			gm.level.startingFuel = 1;
			h.Do("click WinRetryButton");
			// With one unit of fuel, the replayed walk collects only one aethyr before it runs
			// dry.
			h.Do("wait 4");
			Assert.Equal(1, gm.aethyrCount);
			Assert.Equal(GameState.DIED_OUT_OF_FUEL, gm.state);
		}
	}
}
