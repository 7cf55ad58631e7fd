/*
 * Stack-based pool: Create pops a stored instance or builds a new one, and Release runs the
 * optional releaser before pushing the item back. Capacity only sizes the stack at the start;
 * nothing caps how many items it holds.
 */
using System;
using System.Collections.Generic;

namespace VALROVIA.Diagnostics {
	/// <summary>
	/// Pool of objects used to reduce allocation of memory.
	/// </summary>
	public class ObjectPool<T> {
		#region Attributes

		Stack<T> objects;
		Func<T> objectGenerator;
		Action<T> objectReleaser;

		#endregion

		#region Constructors

		public ObjectPool(int capacity, int preallocation, Func<T> objectGenerator) : this(capacity, preallocation, objectGenerator, null) { }
		/// <summary>
		/// Uses preallocation as both the initial capacity and the item count.
		/// </summary>
		public ObjectPool(int preallocation, Func<T> objectGenerator) : this(preallocation, preallocation, objectGenerator) { }

		public ObjectPool(int preallocation, Func<T> objectGenerator, Action<T> objectReleaser) : this(preallocation, preallocation, objectGenerator, objectReleaser) { }

		public ObjectPool(int capacity, int preallocation, Func<T> objectGenerator, Action<T> objectReleaser) {
			this.objects = this.objects ?? new Stack<T>(capacity);
			this.objectGenerator = objectGenerator;
			this.objectReleaser = objectReleaser;

			Allocate(preallocation);
		}

		#endregion


		public int Count {
			get {
				return objects.Count;
			}
		}

		/// <summary>
		/// Creates new or reuse previously created instances.
		/// </summary>
		public void Allocate(int allocation) {
			// Tops the pool up to the given count rather than adding that many; with 3 stored,
			// Allocate(5) creates 2.
			for (int i = objects.Count; i < allocation; i++) {
				var item = objectGenerator();
				objects.Push(item);
			}
		}

		public T Create() {
			return objects.Count > 0 ? objects.Pop() : objectGenerator();
		}

		public void Release(T item) {
			if (objectReleaser != null) {
				objectReleaser(item);
			}
			objects.Push(item);
		}

		/// <summary>
		/// Drops both delegates, so Create on an empty pool has no generator left to call.
		/// </summary>
		public void Clear() {
			objects.Clear();
			objectReleaser = null;
			objectGenerator = null;
		}
	}
}
