/*
 * Per-waypoint stop settings: chance to pause, pause seconds, and their variation.
 */
using UnityEngine;

public class PatrolWaypoint : MonoBehaviour {

	public float StopProbability = 0.5f;
	public float StopDuration = 3f;
	public float StopDurationVariation = 2f;

}
