// Stand-in for the Sprite Slicer 2D asset's SlicedSprite component (the marker on every piece a slice makes), written for
// this project from its caller (015 SliceNumbers_Quiz Sliceable, which destroys the pieces it finds).
using UnityEngine;

public partial class SlicedSprite : MonoBehaviour
{
}
