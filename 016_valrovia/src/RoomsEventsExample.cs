/*
 * Logs the current and previous room indices to the Unity console when a room transition starts
 * and when it finishes; nothing else happens.
 */
using UnityEngine;

public class RoomsEventsExample : MonoBehaviour
{
		public void StartedRoomTransition (int currentRoom, int previousRoom)
		{
				Debug.Log (string.Format ("Started Room Transition - Current Room:{0} - Previous Room:{1}", currentRoom, previousRoom));
		}
	
		public void FinishedRoomTransition (int currentRoom, int previousRoom)
		{
				Debug.Log (string.Format ("Finished Room Transition - Current Room:{0} - Previous Room:{1}", currentRoom, previousRoom));
		}
}
