/*
 * Wraps a scene name, with a serialized asset reference kept alongside, for scene lookup, string
 * conversion and a usable-name check. Equality and hashing use only the name, so instances with
 * different assets but the same name compare equal.
 */
using System;
using UnityEngine;

namespace TalreLin.SceneFieldUtility
{
	[Serializable]
	public class SceneField : ICloneable, IEquatable<SceneField>
	{
		[SerializeField]
		private UnityEngine.Object sceneAsset;

		[SerializeField]
		private string sceneName = "";

		public string SceneName => sceneName;

		public UnityEngine.SceneManagement.Scene Scene => UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneName);

		public SceneField (string sceneName)
		{
			this.sceneName = sceneName;
		}

		public static implicit operator string (SceneField sceneField) { return sceneField == null ? null : sceneField.SceneName; }

		/// <summary>
		/// True only for a non-null instance whose name is non-empty.
		/// </summary>
		public static implicit operator bool (SceneField sceneField) { return sceneField != null && sceneField.sceneName != null && sceneField.sceneName.Length > 0; }

		public object Clone ()
		{
			return new SceneField (sceneName) { sceneAsset = sceneAsset};
		}

		public bool Equals (SceneField other)
		{
			if (other is null)
			{
				return false;
			}
			// Casting to object makes this a reference comparison instead of a recursive call into
			// the overloaded ==.
			if (this == (object) other)
			{
				return true;
			}

			return this.sceneName == other.sceneName;
		}

		public override bool Equals (object obj)
		{
			if (obj is null)
			{
				return false;
			}
			if (this == obj)
			{
				return true;
			}
			if (obj.GetType () != GetType ())
			{
				return false;
			}
			return Equals ((SceneField) obj);
		}

		public override int GetHashCode ()
		{
			return this.sceneName == null ? 0 : sceneName.GetHashCode ();
		}

		public static bool operator == (SceneField left, SceneField right)
		{
			// The static object.Equals handles a null on either side before calling the instance
			// Equals.
			return Equals (left, right);
		}

		public static bool operator != (SceneField left, SceneField right)
		{
			return !Equals (left, right);
		}
	}
}
