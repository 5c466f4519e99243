/*
 * Extension helpers that treat a Direction as a byte from 0 to 3 on a ring: left adds 1, right
 * adds 3 and opposite adds 2, all modulo 4, and even values are horizontal. Each value indexes a
 * unit vector, and ToXY rounds a vector back to an integer XY cell.
 */
using UnityEngine;

public static class DirExt {

	public static Direction Left(this Direction dir) {
		return (Direction)(((byte)dir + 1) % 4);
	}

	public static Direction Right(this Direction dir) {
		return (Direction)(((byte)dir + 3) % 4);
	}

	public static Direction Opposite(this Direction dir) {
		return (Direction)(((byte)dir + 2) % 4);
	}

	public static Vector2 vector(this Direction dir) {
		return directions[(byte)dir];
	}


	public static bool IsHorizontal(this Direction dir) {
		return (byte)dir % 2 == 0;
	}

	public static bool IsVertical(this Direction dir) {
		return (byte)dir % 2 == 1;
	}

	/// <summary>
	/// Returns 0 for the same direction, -1 when other is a left turn, 1 when it is a right turn,
	/// and 2 for the only remaining case, the opposite.
	/// </summary>
	public static int Delta(this Direction dir, Direction other) {
		if (dir == other) {
			return 0;
		} else if (Left(dir) == other) {
			return -1;
		} else if (Right(dir) == other) {
			return 1;
		}
		return 2;
	}

	public static XY ToXY(this Vector2 v) {
		return new XY(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y));
	}

	private static Vector2[] directions = new Vector2[] {
		Vector2.right,
		Vector2.up * -1,
		Vector2.left,
		Vector2.down * -1
	};
}
