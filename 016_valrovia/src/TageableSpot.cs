/*
 * A DrageableSpot specialised for ITaggeable items, adding no members of its own.
 */
using UnityEngine;


public class TageableSpot : DrageableSpot<ITaggeable>
{
}
