/*
 * Declares a contract for objects that expose a list of string tags.
 */
using System.Collections.Generic;

public interface ITaggeable
{
    List<string> GetLTags();
}
