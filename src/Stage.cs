/*
 * Asset holding a stage's ordered levels, indexed by PlayerData.level, plus two integer minimums.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "Stage", menuName = "Levels/Stage", order = 2)]
public class Stage : ScriptableObject {
	public int minAethyr;
	public int minArgo;
	public List<Level> levels = new List<Level>();
	
}
