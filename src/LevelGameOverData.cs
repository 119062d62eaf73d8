/*
 * Plain holder for one finished run's score, stars, time and outcome.
 */
using UnityEngine;

public class LevelGameOverData {

    public int score, levelNum, numStars;
    public float time;
    public bool success;

	public LevelGameOverData() {}

    
}
