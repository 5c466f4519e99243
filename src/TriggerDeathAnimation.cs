/*
 * Forwards the monitor's ready signal to gameOverControl to load the death animation.
 */
using UnityEngine;

public class TriggerDeathAnimation : MonoBehaviour {

    public GameOverControl gameOverControl;

	public void OnMonitorReadyForDeathAnimation () {

        gameOverControl.OnLoadDeathAnimation();
    }
}
