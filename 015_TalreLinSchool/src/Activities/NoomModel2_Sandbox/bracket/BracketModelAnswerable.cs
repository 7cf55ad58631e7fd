/*
 * Adds answering to a bracket. A value is checked against the bracket's integer value, and a match
 * locks the bracket and writes the value on its label. Every accepted attempt fires OnAnswer, then
 * OnRightAnswer or OnWrongAnswer according to the result.
 */
using System;

using TalreLin.School.Core.Tools.Model;

namespace TalreLin.School.Activities.NoomModel2_Sandbox.bracket
{
	public class BracketModelAnswerable : BracketModel, IModelAnswerable
	{
		#region Attributes
		private Action<IModelAnswerable, int> onAnswer;
		private Action<IModelAnswerable, int> onRightAnswer;
		private Action<IModelAnswerable, int> onWrongAnswer;

		private bool alreadyAnswered = false;
		#endregion

		#region Accessors
		public bool AlreadyAnswered { get { return alreadyAnswered; } }
		/// <summary>
		/// The setters add handlers instead of replacing them, so assigning subscribes one more
		/// handler.
		/// </summary>
		public Action<IModelAnswerable, int> OnAnswer { get { return onAnswer; } set { onAnswer += value; } }
		public Action<IModelAnswerable, int> OnRightAnswer { get { return onRightAnswer; } set { onRightAnswer += value; } }
		public Action<IModelAnswerable, int> OnWrongAnswer { get { return onWrongAnswer; } set { onWrongAnswer += value; } }
		#endregion

		#region IModelAnswerable implementation
		public void Answer(int _value)
		{
			// Once an answer is right, later answers are ignored and fire no callbacks.
			if (alreadyAnswered)
			{
				return;
			}

			var result = (_value == IntValue);
			alreadyAnswered = result;

			if (result)
			{
				valueView.text = _value.ToString();
			}

			onAnswer?.Invoke(this, _value);
			if (onRightAnswer != null & result)
			{
				onRightAnswer(this, _value);
			}

			if (onWrongAnswer != null && !result)
			{
				onWrongAnswer(this, _value);
			}
		}
		#endregion
	}
}
