/*
 * Closes WeakObjectReference over AudioClip as a concrete serializable type with no added members.
 */
using System;
using UnityEngine;
using VALROVIA;

[Serializable]
public class AudioClipWeakReference : WeakObjectReference<AudioClip>
{
}
