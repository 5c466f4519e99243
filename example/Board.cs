/*
 * Renders the 7 by 7 board as text rows into the caller's StringBuilder, followed by a status line
 * and a gauge line. Describe fills a char grid from the current level's entities, turning each
 * into a letter through Letter. It then draws Otis and his past copies over that grid and marks
 * the death cell. The last line reads the nixie and tank digits through Count.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Example
{
	/// <summary>Draws the game board as text: one letter a piece, Otis as an arrow, past copies as o.</summary>
	public static class Board
	{
		public static void Describe(StringBuilder sb)
		{
			GameManager gm = GameManager.Timecrunch;
			// Nothing at all is written unless the board, manager, level and Otis all exist and
			// Otis is one of the level's entities.
			if (!BoardController.BOARD || !gm || !gm.level || !Otis.otis || !gm.level.entities.Contains(Otis.otis)) {
				return;
			}
			// Indexed [x, y]; every cell starts as '.', which the piece loop treats as a free
			// cell.
			char[,] cells = new char[7, 7];
			for (int y = 0; y < 7; y++) {
				for (int x = 0; x < 7; x++) {
					cells[x, y] = '.';
				}
			}
			foreach (EntityObject e in gm.level.entities) {
				// Otis is skipped here because the later pass draws him over any piece.
				if (e is Otis) {
					continue;
				}
				XY at = e.Location;
				char c = Letter(e);
				// A blank letter hides the piece, and off-board cells are dropped. The first piece
				// to reach a cell keeps it, except that a pushable always overwrites: a plate 'q'
				// under a push block shows 'P', whichever comes first.
				if (c != ' ' && at.x >= 0 && at.x < 7 && at.y >= 0 && at.y < 7 && (cells[at.x, at.y] == '.' || e is PushableObject)) {
					cells[at.x, at.y] = c;
				}
			}
			for (int y = 0; y < 7; y++) {
				for (int x = 0; x < 7; x++) {
					// CurrentDirection as an int indexes ">^<v", so 0 draws '>' and 3 draws 'v'.
					if (Otis.otis.Location.Equals(new XY(x, y))) {
						cells[x, y] = ">^<v"[(int)Otis.otis.CurrentDirection];
					}
					else if (Otis.otis.anyOtisAt(x, y)) {
						cells[x, y] = 'o';
					}
				}
			}
			XY dead = Otis.otis.deathLocation;
			// The X goes last, over Otis too, and only while a DeathZone clone exists.
			if (GameObject.Find("DeathZone(Clone)") && dead.x >= 0 && dead.x < 7 && dead.y >= 0 && dead.y < 7) {
				cells[dead.x, dead.y] = 'X';
			}
			// Rows print only while an Otis clone exists. Each row is two spaces, then the cells
			// separated by spaces, with the trailing space trimmed.
			for (int y = 0; y < 7 && GameObject.Find("Otis(Clone)"); y++) {
				StringBuilder row = new StringBuilder("  ");
				for (int x = 0; x < 7; x++) {
					row.Append(cells[x, y]).Append(' ');
				}
				sb.AppendLine(row.ToString().TrimEnd());
			}
			sb.AppendLine(string.Format("time {0}  fuel {1}  score {2}  aethyrs {3}/3  state {4}  mode {5}",
				gm.currentTime, gm.fuel, gm.score, gm.aethyrCount, gm.state, GamePrefs.mode()));
			BoardController b = BoardController.BOARD;
			// The nixies print from index 3 down with a point after the second, so digits 1, 2, 3,
			// 4 at indices 3 to 0 read 12.34. The tank prints tens then ones.
			sb.AppendLine(string.Format("nixies {0}{1}.{2}{3}  tank {4}{5}{6}", Count(b.nixie[3]), Count(b.nixie[2]), Count(b.nixie[1]), Count(b.nixie[0]),
				Count(b.fuelTank.counter10.gameObject), Count(b.fuelTank.counter1.gameObject), b.ttOverlay.activeSelf ? "  time overlay" : string.Empty));
		}

		/// <summary>The digit a nixie or counter animator is set to show.</summary>
		static int Count(GameObject g)
		{
			return g.GetComponent<Animator>().GetInteger("Count");
		}

		/// <summary>The letter for a piece as it stands at the current time; a blank hides it.</summary>
		static char Letter(EntityObject e)
		{
			if (e is Aethyr) {
				int i = ((Aethyr)e).index;
				// An index of 0 or less gives a blank and hides the aethyr; 1 gives '1'.
				return i > 0 ? (char)('0' + i) : ' ';
			}
			if (e is PushableObject) {
				PushableObject p = (PushableObject)e;
				// The pit test comes before the active test, so a piece in a pit reads '=' even if
				// it is inactive.
				if (p.InPit) {
					return '=';
				}
				if (!p.IsActive && !p.Merged) {
					return ' ';
				}
				if (p.Merged) {
					return 'M';
				}
				if (e is CoalCart) {
					return ((CoalCart)e).IsEmpty ? 'c' : 'C';
				}
				if (e is Tesla) {
					return ((Tesla)e).IsFloating ? 'T' : 't';
				}
				return 'P';
			}
			if (e is Block) {
				return '#';
			}
			if (e is Pit) {
				return ((Pit)e).filled(GameManager.Timecrunch.currentTime) ? '=' : '_';
			}
			if (e is PressurePlate) {
				return ((PressurePlate)e).IsPressed ? 'p' : 'q';
			}
			if (e is ChargePlate) {
				return ((ChargePlate)e).IsOn() ? 'H' : 'h';
			}
			if (e is SteamTrap) {
				return e.killsOtisAt(e.Location) ? 'S' : 's';
			}
			if (e is Grinder) {
				return e.killsOtisAt(e.Location) ? 'G' : 'g';
			}
			if (e is ElectricBar) {
				return ((ElectricBar)e).IsOn ? 'E' : 'e';
			}
			if (e is GenFuel) {
				return ((GenFuel)e).IsFueled ? 'F' : 'f';
			}
			if (e is GenPower) {
				return GameManager.Timecrunch.IsPoweredOn ? 'W' : 'w';
			}
			if (e is Tray) {
				return ((Tray)e).HasTray ? 'R' : 'r';
			}
			if (e is Refueler) {
				return ((Refueler)e).IsReady && GameManager.Timecrunch.IsPoweredOn ? 'U' : 'u';
			}
			// Any other piece type reads '?'.
			return '?';
		}
	}
}
