using System;
using System.Text;

namespace VALROVIA.Extensions
{

	/// <summary>
	/// Defines a class of StringBuilder useful methods and extensions.
	/// </summary>
	public static class StringBuilderExtensions
	{

		#region Static methods

		/// <summary>
		/// Clears the specified StringBuilder content.
		/// </summary>
		/// <remarks>Similar to <see cref="StringBuilder.Clear"/>.</remarks>
		public static void Clear(this StringBuilder builder)
		{
			// Sets the length to zero, which empties the builder but keeps its capacity; this
			// helps where StringBuilder.Clear is not available.
			builder.Length = 0;
		}

		/// <summary>
		/// Append the specified value many times.
		/// </summary>
		public static StringBuilder AppendMany(this StringBuilder builder, int times, string value)
		{
			// When times is zero or negative, nothing is appended.
			for (int i = 0; i < times; i++)
			{
				builder.Append(value);
			}

			return builder;
		}

		/// <summary>
		/// Append the specified value many times.
		/// </summary>
		public static StringBuilder AppendMany(this StringBuilder builder, int times, char value)
		{
			for (int i = 0; i < times; i++)
			{
				builder.Append(value);
			}

			return builder;
		}

		/// <summary>
		/// Append the specified value once predicate returns <c>true</c>.
		/// </summary>
		public static StringBuilder AppendWhere(this StringBuilder builder, Func<bool> predicate, string value)
		{
			// The predicate is called once, on every call.
			if (predicate())
			{
				builder.Append(value);
			}

			return builder;
		}

		/// <summary>
		/// Append the specified value once predicate returns <c>true</c>.
		/// </summary>
		public static StringBuilder AppendWhere(this StringBuilder builder, bool condition, string value)
		{
			if (condition)
			{
				builder.Append(value);
			}

			return builder;
		}

		/// <summary>
		/// Append the specified value once predicate returns <c>true</c>.
		/// </summary>
		public static StringBuilder AppendWhere(this StringBuilder builder, bool condition, char value)
		{
			if (condition)
			{
				builder.Append(value);
			}

			return builder;
		}
 
		#endregion
	
	}

}
