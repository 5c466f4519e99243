/*
 * Declares game-wide types: grid directions, interfaces for objects that block or can be pushed,
 * the game outcomes including each cause of death, internal board phases, trap mode, level music
 * entries, game modes and a power callback. Warning 414, for fields assigned but never read, is
 * disabled across these declarations.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Assertions;

#pragma warning disable 414
/// <summary>
/// Backed by a byte, with values 0 to 3 in the order RIGHT, UP, LEFT, DOWN.
/// </summary>
public enum Direction : byte {
	RIGHT,
	UP,
	LEFT,
	DOWN
 }
	 
// Required interface for scripts that we'd like to block movement.
public interface IBlocking {
	bool blocking();
}
	 
public interface IPushableObject {
	bool pushable();
	/// <summary>
	/// Receives the grid cell the object is pushed to.
	/// </summary>
	void Push(XY to);
}


    public enum GameState {
        INIT,
        OK,
        WON,
        PARTIAL_WIN,
        DIED_COLLISION,
        DIED_TRAP_SHOCK,
        DIED_TRAP_GRIND,
        DIED_TRAP_STEAM,
        DIED_TRAP_PIT,
        DIED_MERGE,
        DIED_ANOMALY,
        DIED_END_OF_TIME,
        DIED_OUT_OF_FUEL
    };

    /// <summary>
    /// With no access modifier, this enum is internal to the assembly.
    /// </summary>
    enum BoardState
    {
	    IDLE,
	    MOVING,
	    TIME_SELECT,
        TRANSITION,
        GAME_OVER
    };


    [System.Serializable]
    public enum TrapMode { NORMAL, TRIGGERED };

    [System.Serializable]
    public struct LevelMusic {
        /// <summary>
        /// song stores an asset path, restricted to AudioClip assets.
        /// </summary>
        [AssetPath.Attribute(typeof(AudioClip))]
        public string song;
        public string name;
    }

    public enum GameMode {
        NORMAL,
        FAST,
        ARGONAUT
    }

    public interface IPowerConsumer {
        void OnPower();
    }

#pragma warning restore 414
