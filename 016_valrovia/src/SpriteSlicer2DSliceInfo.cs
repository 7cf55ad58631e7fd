using UnityEngine;
using System.Collections.Generic;
 
 
// This class contains info used to slice a piece.
public class SpriteSlicer2DSliceInfo {
	
	public GameObject SlicedObject { get; set; }

	public Vector2 SliceEnterWorldPosition { get; set; }
	public Vector2 SliceExitWorldPosition { get; set; }

	private List<GameObject> m_ChildObjects = new List<GameObject>();
	/// <summary>
	/// Starts empty and may be replaced as a whole by the setter.
	/// </summary>
	public List<GameObject> ChildObjects { get { return this.m_ChildObjects; } set { this.m_ChildObjects = value; } }
}
