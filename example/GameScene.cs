/*
 * Builds the game scene and the prefabs its scripts spawn, using Kit's builders instead of scene
 * assets. Scenes.Game and Prefabs.RegisterGame only forward to GameParts. Its Register stores a
 * builder per prefab name with Engine, and its Scene lays out the board, gauges, buttons, tank and
 * pause menu, handing BoardController the prefabs by those names. Positions are derived from the
 * screen size and a per-device cell size, so the whole layout scales together. ConfirmCaption
 * writes the confirm question as text each frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static partial class Scenes
	{
		/// <summary>Scene 1 "Game" (6 on a tablet): the board, its controls and gauges, the pause menu.</summary>
		static void Game(bool tablet)
		{
			GameParts.Scene(Common(), tablet);
		}
	}

	public static partial class Prefabs
	{
		/// <summary>Otis, his past copy, aethyrs, blocks, and the game's effects and screens.</summary>
		static void RegisterGame()
		{
			GameParts.Register();
		}
	}

	/// <summary>Stands in for the confirm box's art: asks the question while the box is shown.</summary>
	public class ConfirmCaption : MonoBehaviour
	{
		public Animator box;
		public Animator menu;

		/// <summary>
		/// Rebuilds the caption every frame from the pause menu's bools: RestartText first, then
		/// LevelText, then MenuText, falling back to "Sure?" when none is set.
		/// </summary>
		void Update()
		{
			string ask = "Sure?";
			if (menu.GetBool("RestartText")) {
				ask = "Restart the level?";
			}
			else if (menu.GetBool("LevelText")) {
				ask = "Go to level select?";
			}
			else if (menu.GetBool("MenuText")) {
				ask = "Quit to the menu?";
			}
			// In any state but Shown the text is emptied, so Host.Screen, which lists only
			// non-empty texts, shows no caption.
			GetComponent<Text>().text = box.CurrentState == "Shown" ? ask + " (click ConfirmBox for yes, elsewhere for no)" : string.Empty;
		}
	}

	/// <summary>The game scene's objects and the prefabs its scripts instantiate.</summary>
	static class GameParts
	{
		/// <summary>
		/// Each name becomes a plain state on Otis's controller in OtisPrefab; Oldis gets its own
		/// shorter list.
		/// </summary>
		static readonly string[] moves = { "Start", "Walk", "Turn-Left", "Turn-Right", "U-Turn", "Push", "Fail", "Ride", "Fuel" };

		public static void Register()
		{
			Engine.RegisterPrefab("Otis", OtisPrefab);
			Engine.RegisterPrefab("Oldis", OldisPrefab);
			// Sorting orders stack the pieces: aethyr 3, block 5, Otis and his copy 6, death zone
			// 9. A higher order draws over a lower one.
			Engine.RegisterPrefab("Aethyr", () => {
				GameObject g = Kit.Obj("Aethyr", null, 0, 0, typeof(SpriteRenderer));
				g.GetComponent<SpriteRenderer>().sortingOrder = 3;
				Kit.Animate(g, Kit.Controller().Hold("Collect"));
				return g;
			});
			Engine.RegisterPrefab("Block", () => {
				GameObject g = Kit.Obj("Block", null, 0, 0, typeof(SpriteRenderer));
				g.GetComponent<SpriteRenderer>().sortingOrder = 5;
				return g;
			});
			Engine.RegisterPrefab("DeathZone", () => {
				GameObject g = Kit.Obj("DeathZone", null, 0, 0, typeof(SpriteRenderer));
				g.GetComponent<SpriteRenderer>().sortingOrder = 9;
				Kit.Animate(g, Kit.Controller());
				return g;
			});
			// Both bursts last their given seconds and remove themselves through ParticleDeleter.
			Engine.RegisterPrefab("CollectAethyr", () => Particles("CollectAethyr", 0.5f, true));
			Engine.RegisterPrefab("AethyrBurst", () => Particles("AethyrBurst", 0.3f, true));
			// The trail loops and has no deleter; its control script's burstObject field holds the
			// AethyrBurst prefab.
			Engine.RegisterPrefab("TrailAethyr", () => {
				GameObject g = Particles("TrailAethyr", 1f, false);
				g.GetComponent<ParticleSystem>().loop = true;
				AethyrTrailControl trail = g.AddComponent<AethyrTrailControl>();
				trail.burstObject = Engine.Prefab("AethyrBurst");
				return g;
			});
			Engine.RegisterPrefab("GameAbout", AboutPrefab);
			Engine.RegisterPrefab("HelpPanel", HelpPrefab);
			Engine.RegisterPrefab("WinScreen", WinPrefab);
			// Each call registers a prefab named Movie plus the cause, such as MovieShock.
			// GameOverPrefab looks these names up, so the two lists must stay in step, and all of
			// them are registered ahead of GameOver.
			Movie("Collision", "Collision: Otis was crushed");
			Movie("Paradox", "Paradox: Otis ran into his past self");
			Movie("Shock", "Shocked by an electric bar");
			Movie("Shred", "Shredded by a grinder");
			Movie("Steam", "Scalded by a steam trap");
			Movie("Fall", "Fell into a pit");
			Movie("OutOfTime", "Out of time: step 99 reached");
			Movie("OutOfFuel", "Out of fuel");
			Engine.RegisterPrefab("GameOver", GameOverPrefab);
		}

		/// <summary>Otis: the move states the scripts wait on, and time travel out (held) and back.</summary>
		static GameObject OtisPrefab()
		{
			GameObject g = Kit.Obj("Otis", null, 0, 0, typeof(SpriteRenderer), typeof(BoxCollider2D));
			g.GetComponent<SpriteRenderer>().sortingOrder = 6;
			RuntimeAnimatorController c = Kit.Controller();
			foreach (string m in moves) {
				c.State(m);
			}
			// Both time-travel states share the one Time-Travel trigger name.
			c.Hold("TimeTravel Out").State("TimeTravel Back");
			c.Trigger("Time-Travel", "TimeTravel Out").Trigger("Time-Travel", "TimeTravel Back", "TimeTravel Out");
			Kit.Animate(g, c);
			g.AddComponent<OtisPieceControl>();
			// Kit.Sounds loads each clip as Sounds/otis-<name>, such as Sounds/otis-walk1.
			Kit.Sounds(g, "otis", "walk1", "walk2", "walk3", "rot1", "rot2", "rot3", "fail", "warpin", "warpout");
			return g;
		}

		/// <summary>The past copy: one child a direction (RIGHT, UP, LEFT, DOWN), replaying Otis's moves.</summary>
		static GameObject OldisPrefab()
		{
			GameObject g = Kit.Obj("Oldis", null, 0, 0, typeof(SpriteRenderer));
			g.GetComponent<SpriteRenderer>().sortingOrder = 6;
			// Children are made in the order Right, Up, Left, Down, so children 0 to 3 follow the
			// same order as the arrow string ">^<v" in Board.Describe.
			foreach (string d in new[] { "Right", "Up", "Left", "Down" }) {
				Kit.Obj("Oldis" + d, g.transform, 0, 0, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sortingOrder = 6;
			}
			RuntimeAnimatorController c = Kit.Controller();
			// The copy has no Start, U-Turn, Ride or Fuel state, but it adds Fade-In and Fade-Out.
			foreach (string m in new[] { "Walk", "Turn-Left", "Turn-Right", "Push", "Fail", "Fade-In", "Fade-Out" }) {
				c.State(m);
			}
			Kit.Animate(g, c);
			g.AddComponent<OldisController>();
			return g;
		}

		/// <summary>A particle effect that deletes itself when done, or (trail) that its script ends.</summary>
		static GameObject Particles(string name, float seconds, bool deleter)
		{
			GameObject g = Kit.Obj(name, null, 0, 0, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
			ParticleSystem ps = g.GetComponent<ParticleSystem>();
			ps.duration = seconds;
			// MainModule is a struct whose setters write through to the particle system, so
			// setting the local copy's start lifetime takes effect.
			ParticleSystem.MainModule main = ps.main;
			main.startLifetime = seconds;
			// Without a deleter the object stays until something else removes it.
			if (deleter) {
				g.AddComponent<ParticleDeleter>();
			}
			return g;
		}

		/// <summary>A death movie: an animation (its art missing) with a caption naming the cause.</summary>
		static void Movie(string cause, string caption)
		{
			// The lambda keeps cause and caption, so each build makes a fresh 600 by 400 UI with
			// its own caption label.
			Engine.RegisterPrefab("Movie" + cause, () => {
				GameObject g = Kit.Ui("Movie" + cause, null, 0, 0, 600, 400);
				Kit.Animate(g, Kit.Controller().Default("play").Hold("play"));
				Kit.Label("Caption", g.transform, 0, 0, caption);
				return g;
			});
		}

		/// <summary>Help, a pieces list, the startup-help toggle, the link and close.</summary>
		static GameObject AboutPrefab()
		{
			return Scenes.AboutPanel(null, "HelpPagesToggle", "AboutCloseButton");
		}

		/// <summary>First-start help: the board gives its two buttons their listeners by name.</summary>
		static GameObject HelpPrefab()
		{
			// Centred on the screen size as it is when the prefab is built.
			GameObject g = Kit.Ui("HelpPanel", null, Screen.width / 2f, Screen.height / 2f, 900, 1400);
			Kit.Label("HelpText", g.transform, 0, 300, "LeftButton and RightButton turn, ForwardButton walks; TimeButton, then the arrows pick a time, TimeButton again jumps. Click the Board to pause. Buttons: AboutHelpButton, CloseHelpButton, HideHelpToggle");
			// A null target makes Kit.Button add no listener, which leaves both buttons for the
			// board to wire.
			Kit.Button("AboutHelpButton", g.transform, -200, -500, null, null);
			Kit.Button("CloseHelpButton", g.transform, 200, -500, null, null);
			Kit.Ui("HideHelpToggle", g.transform, 0, -350, 300, 80, typeof(Toggle));
			Kit.Label("HideHelpText", g.transform, 0, -420, "Don't show this again");
			return g;
		}

		/// <summary>WinScreenControl: the breakdown texts, aethyr meter, score plate, coin, horns.</summary>
		static GameObject WinPrefab()
		{
			// The AudioSource plays Sounds/win-crash; the horns below are separate clips kept on
			// the control.
			GameObject g = Kit.Ui("WinScreen", null, Screen.width / 2f, Screen.height / 2f, 1000, 1400, typeof(AudioSource), typeof(WinScreenControl));
			g.GetComponent<AudioSource>().clip = Kit.Clip("win-crash");
			WinScreenControl w = g.GetComponent<WinScreenControl>();
			w.scoreLabel = Kit.Label("ScoreLabel", g.transform, -200, 200);
			w.scoreText = Kit.Label("ScoreText", g.transform, 200, 200);
			w.aethyrAnimator = Kit.Animate(Kit.Ui("AethyrMeter", g.transform, 0, 550, 600, 150), Kit.Controller());
			// The plate starts in ScoreBoard-In, which is given a one-second length with
			// ScoreBoard-Idle after it; ScoreBoard-Idle is held.
			RuntimeAnimatorController plate = Kit.Controller().Default("ScoreBoard-In").State("ScoreBoard-In", 1f, "ScoreBoard-Idle").Hold("ScoreBoard-Idle");
			w.plateAnim = Kit.Animate(Kit.Ui("ScorePlate", g.transform, 0, 200, 900, 600), plate);
			w.otisCoin = Kit.Ui("OtisCoin", g.transform, 350, 550, 150, 150, typeof(Image)).GetComponent<Image>();
			Kit.Label("CoinText", w.otisCoin.transform, 0, 0, "Argonaut coin!");
			// The coin and its caption start hidden.
			w.otisCoin.gameObject.SetActive(false);
			w.hornSounds = new[] { Kit.Clip("win-horn1"), Kit.Clip("win-horn2"), Kit.Clip("win-horn3") };
			// The same red and green as the level select's unlock texts.
			w.badColor = new Color(0.8f, 0.1f, 0.1f);
			w.goodColor = new Color(0.1f, 0.7f, 0.1f);
			Kit.Label("WinTitle", g.transform, 0, 650, "Level complete (WinHomeButton, WinRetryButton, WinNextButton)");
			// Each button calls the named public method on WinScreenControl.
			Kit.Button("WinHomeButton", g.transform, -300, -500, w, "HomeClicked");
			Kit.Button("WinRetryButton", g.transform, 0, -500, w, "RetryClicked");
			Kit.Button("WinNextButton", g.transform, 300, -500, w, "NextClicked");
			return g;
		}

		/// <summary>GameOverControl: a movie per cause, shown once the monitor's opening ends.</summary>
		static GameObject GameOverPrefab()
		{
			GameObject g = Kit.Ui("GameOver", null, Screen.width / 2f, Screen.height / 2f, 1000, 1400, typeof(GameOverControl));
			GameOverControl c = g.GetComponent<GameOverControl>();
			// Each cause's field is fetched by the name Movie registered for it.
			c.collisionMovie = Engine.Prefab("MovieCollision");
			c.paradoxMovie = Engine.Prefab("MovieParadox");
			c.shockMovie = Engine.Prefab("MovieShock");
			c.shredMovie = Engine.Prefab("MovieShred");
			c.steamMovie = Engine.Prefab("MovieSteam");
			c.fallMovie = Engine.Prefab("MovieFall");
			c.outoftimeMovie = Engine.Prefab("MovieOutOfTime");
			c.outoffuelMovie = Engine.Prefab("MovieOutOfFuel");
			// The monitor's TriggerDeathAnimation points back at this control, which links the
			// monitor's animation to the movie.
			GameObject monitor = Kit.Ui("Monitor", g.transform, 0, 200, 800, 600, typeof(TriggerDeathAnimation));
			monitor.GetComponent<TriggerDeathAnimation>().gameOverControl = c;
			// monitor-on is the default state. It is given one second, with monitor-loop after it
			// and the name OnMonitorReadyForDeathAnimation; monitor-loop is held.
			RuntimeAnimatorController m = Kit.Controller().Default("monitor-on").State("monitor-on", 1f, "monitor-loop", "OnMonitorReadyForDeathAnimation").Hold("monitor-loop");
			c.monitorAnim = Kit.Animate(monitor, m);
			// The screen inside the monitor is 600 by 400, the same size Movie gives each movie.
			c.parentContainer = Kit.Ui("MonitorScreen", monitor.transform, 0, 0, 600, 400);
			Kit.Label("GameOverTitle", g.transform, 0, 600, "Game Over (RetryButton, QuitButton)");
			Kit.Button("RetryButton", g.transform, -200, -500, c, "Retry");
			Kit.Button("QuitButton", g.transform, 200, -500, c, "Quit");
			return g;
		}

		/// <summary>The board (7 cells of board-local size 1, scaled to screen units) and everything it reads.</summary>
		public static void Scene(Transform canvas, bool tablet)
		{
			// Worked for a phone of 1080 by 1920: cx is 540, by is 1056 (55% of the height) and
			// cell is 100. A tablet uses a cell of 120.
			float cx = Screen.width / 2f;
			float by = Screen.height * 0.55f;
			float cell = tablet ? 120 : 100;

			GameObject board = Kit.Obj("Board", null, cx, by, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(AudioSource));
			// The corner is placed before the scale is set, and localPosition is in board units.
			// On a phone it lands 350 px left of and above the centre, at (190, 1406), the board's
			// top-left.
			Kit.Obj("Corner", board.transform, -3.5f, 3.5f);
			// Scaling by cell makes the 7 by 7 collider cover 700 by 700 px on a phone.
			board.transform.localScale = new Vector3(cell, cell, 1);
			board.GetComponent<BoxCollider2D>().size = new Vector2(7, 7);
			board.GetComponent<SpriteRenderer>().sortingLayerName = "FloorTile";
			Kit.Sounds(board, "board", "lowfuel", "button");
			BoardController b = board.AddComponent<BoardController>();

			// The time overlay shares the board's centre and starts hidden; Board.Describe reports
			// it when active.
			GameObject overlay = Kit.Obj("TimeOverlay", null, cx, by, typeof(SpriteRenderer));
			overlay.SetActive(false);
			b.ttOverlay = overlay;
			b.collectAethyr = Engine.Prefab("CollectAethyr");
			b.trailAethyr = Engine.Prefab("TrailAethyr");
			b.winScreenPrefab = Engine.Prefab("WinScreen");
			b.gameOverPanel = Engine.Prefab("GameOver");
			b.deathZonePrefab = Engine.Prefab("DeathZone");
			b.helpPanelPrefab = Engine.Prefab("HelpPanel");

			// The gauges above the board start 4.5 cells up, at 1506 on a phone. The aethyr slots
			// sit at x 390, 540 and 690.
			float top = by + 4.5f * cell;
			b.aethyrToggles = new GameObject[3];
			for (int i = 0; i < 3; i++) {
				GameObject slot = Kit.Obj("AethyrSlot" + (i + 1), null, cx + (i - 1) * 1.5f * cell, top, typeof(SpriteRenderer));
				Kit.Animate(slot, Kit.Controller());
				b.aethyrToggles[i] = slot;
			}
			GameObject score = Kit.Obj("Score", null, cx, top + cell, typeof(ScoreController));
			// The score object is unscaled, so these offsets are pixels. On a phone, digit 0 sits
			// rightmost at +150 and digit 6 leftmost at -150.
			for (int i = 0; i < 7; i++) {
				Kit.Animate(Kit.Obj("ScoreDigit" + i, score.transform, (3 - i) * 0.5f * cell, 0, typeof(SpriteRenderer)), Kit.Controller());
			}
			b.scoreCtrl = score.GetComponent<ScoreController>();
			b.levelText = Kit.Obj("StageText", null, cx, top + 2 * cell, typeof(TextMesh), typeof(MeshRenderer), typeof(StageTextControl)).GetComponent<TextMesh>();

			// Below the board, at 606 on a phone. Nixie i sits at (1.5 - i) * 60 px, so nixie 0 is
			// rightmost at +90 and nixie 3 leftmost at -90, which is the order Board.Describe
			// prints them in.
			float bottom = by - 4.5f * cell;
			b.nixie = new GameObject[4];
			for (int i = 0; i < 4; i++) {
				GameObject n = Kit.Obj("Nixie" + i, null, cx + (1.5f - i) * 0.6f * cell, bottom, typeof(SpriteRenderer));
				Kit.Animate(n, Kit.Controller());
				b.nixie[i] = n;
			}
			// The buttons sit one and a half cells lower, at -240, -80, +80 and +240 px from the
			// centre on a phone.
			float row = bottom - 1.5f * cell;
			b.leftButton = CircleButton("LeftButton", cx - 2.4f * cell, row, b, "OnLeftClicked");
			b.timeButton = CircleButton("TimeButton", cx - 0.8f * cell, row, b, "OnTimeClicked");
			b.forwardButton = CircleButton("ForwardButton", cx + 0.8f * cell, row, b, "OnFwdClicked");
			b.rightButton = CircleButton("RightButton", cx + 2.4f * cell, row, b, "OnRightClicked");
			// The tank stands to the right of the board, 450 px from the centre on a phone.
			b.fuelTank = FuelTank(cx + 4.5f * cell, by, cell);

			b.pausePanel = PausePanel(canvas);
		}

		/// <summary>A round button: Normal, Pressed and Disabled states; a press calls the board.</summary>
		static CircleButtonControl CircleButton(string name, float x, float y, BoardController board, string method)
		{
			GameObject g = Kit.Obj(name, null, x, y, typeof(SpriteRenderer), typeof(CircleCollider2D));
			Kit.Animate(g, Kit.Controller().Default("Normal").Hold("Normal").Hold("Pressed").Hold("Disabled"));
			CircleButtonControl c = g.AddComponent<CircleButtonControl>();
			// The event is created before wiring because Kit.Wire adds a persistent listener to
			// it; the listener calls the board's method by name.
			c.OnClick = new UnityEngine.Events.UnityEvent();
			Kit.Wire(c.OnClick, board, method);
			return c;
		}

		/// <summary>The tank: handle sliding from top to bottom marker, gauge, two digit counters, bubbles.</summary>
		static FuelTankController FuelTank(float x, float y, float cell)
		{
			GameObject g = Kit.Obj("FuelTank", null, x, y, typeof(FuelTankController));
			// Scaled by cell, so child positions are in cell units. The handle at +2 and the
			// bottom marker at -2 give 4 cells of travel, 400 px on a phone.
			g.transform.localScale = new Vector3(cell, cell, 1);
			FuelTankController f = g.GetComponent<FuelTankController>();
			f.handle = Kit.Obj("Handle", g.transform, 0, 2, typeof(SpriteRenderer));
			f.handleBottom = Kit.Obj("HandleBottom", g.transform, 0, -2, typeof(SpriteRenderer));
			f.guage = Kit.Obj("Gauge", g.transform, 0, 0, typeof(SpriteRenderer));
			f.guage.GetComponent<SpriteRenderer>().size = new Vector2(1, 4.25f);
			// Ones sit to the right and tens to the left; Board.Describe prints counter10 then
			// counter1.
			f.counter1 = Kit.Animate(Kit.Obj("Counter1", g.transform, 0.25f, -2.6f, typeof(SpriteRenderer)), Kit.Controller());
			f.counter10 = Kit.Animate(Kit.Obj("Counter10", g.transform, -0.25f, -2.6f, typeof(SpriteRenderer)), Kit.Controller());
			f.ps = Kit.Obj("Bubbles", g.transform, 0, 0, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			f.ps.loop = true;
			return f;
		}

		/// <summary>
		/// The pause menu (hidden until the board is clicked) with its confirm box, and beside it the
		/// options panel it opens; the pause menu's CanvasGroup must not cover the options' buttons.
		/// </summary>
		static GameObject PausePanel(Transform canvas)
		{
			float cx = Screen.width / 2f;
			float cy = Screen.height / 2f;
			GameObject g = Kit.Ui("PausePanel", canvas, cx, cy, 900, 1400, typeof(CanvasGroup), typeof(AudioSource));
			// pause_shown is the default, but the whole panel is deactivated below, so it starts
			// hidden whatever its state.
			RuntimeAnimatorController shown = Kit.Controller().Default("pause_shown").Hold("pause_shown").Hold("pause_hidden")
				.Bool("visible", true, "pause_shown").Bool("visible", false, "pause_hidden");
			Animator anim = Kit.Animate(g, shown);
			g.GetComponent<AudioSource>().clip = Kit.Clip("pause-resume");
			// Clips load as Sounds/pause-<name>; the AudioSource's own clip is pause-resume.
			Kit.Sounds(g, "pause", "arm", "button", "pausein", "pauseout");
			PauseController p = g.AddComponent<PauseController>();
			p.aboutPrefab = Engine.Prefab("GameAbout");
			Kit.Label("PauseTitle", g.transform, 0, 650, "Paused (ResumeButton, HomeButton, LevelsButton, RestartButton, AboutButton, OptionsButton)");
			p.resumeButton = Kit.Button("ResumeButton", g.transform, 0, 500, p, "OnResumeClicked");
			// These three get animators through MenuButton. ConfirmCaption reads its question
			// bools from the panel's own animator, not from these.
			p.homeButton = MenuButton("HomeButton", g.transform, 300, p, "OnQuitClicked");
			p.levelButton = MenuButton("LevelsButton", g.transform, 150, p, "OnLevelsClicked");
			p.restartButton = MenuButton("RestartButton", g.transform, 0, p, "OnRestartClicked");
			p.aboutButton = Kit.Button("AboutButton", g.transform, 0, -150, p, "OnAboutClicked").gameObject;
			Kit.Button("OptionsButton", g.transform, 0, -300, p, "OnOptionsClicked");

			// The confirm box sits under the pause panel, hidden by default and switched by its
			// own visible bool.
			GameObject confirm = Kit.Ui("ConfirmBox", g.transform, 0, -550, 600, 200);
			RuntimeAnimatorController box = Kit.Controller().Default("Hidden").Hold("Hidden").Hold("Shown")
				.Bool("visible", true, "Shown").Bool("visible", false, "Hidden");
			// The caption label is a child of the box and holds both animators: the box's decides
			// whether to show, and the panel's decides which question.
			ConfirmCaption caption = Kit.Label("ConfirmText", confirm.transform, 0, 0).gameObject.AddComponent<ConfirmCaption>();
			caption.box = Kit.Animate(confirm, box);
			caption.menu = anim;
			p.confirmCheck = confirm;

			// Placed on the canvas rather than under the pause panel, so deactivating the pause
			// panel leaves it active.
			p.optionsPanel = Scenes.OptionsPanel(canvas, cx, cy, "OptionsPanel", "OptionsCloseButton");
			p.optionsPanel.SetActive(false);
			// Both panels start inactive; the pause panel is deactivated last, after everything
			// under it is built.
			g.SetActive(false);
			return g;
		}

		/// <summary>
		/// Adds an Animator with an empty controller to a Kit button and returns the object, which
		/// is the type PauseController's menu fields hold.
		/// </summary>
		static GameObject MenuButton(string name, Transform parent, float y, PauseController p, string method)
		{
			Button b = Kit.Button(name, parent, 0, y, p, method);
			Kit.Animate(b.gameObject, Kit.Controller());
			return b.gameObject;
		}
	}
}
