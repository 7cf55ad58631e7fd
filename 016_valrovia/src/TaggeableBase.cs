/*
 * Default ITaggeable whose GetLTags returns a new empty list on every call; subclasses override it
 * to supply tags.
 */
using System.Collections.Generic;
using UnityEngine;

public class TaggeableBase : MonoBehaviour, ITaggeable
{
    #region ITaggeable Members
    public virtual List<string> GetLTags()
    {
        return new List<string>();
    }
    #endregion //ITaggeable Members
}
