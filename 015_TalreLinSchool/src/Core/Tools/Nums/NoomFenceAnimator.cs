/*
 * Places a marker on a fence of columns: values run up one column of numberBase rows, then
 * continue in the next column to the right.
 */
using UnityEngine;
using Zenject;
using VALROVIA.Core;

namespace TalreLin.School.Core.Tools.Nums
{
	public class NoomFenceAnimator : NumsAnimator
	{
		private int noomFenceValue = 1;
		private int noomFenceBase = 10;

		override protected Vector3 PosFromValue()
		{
			// For example, value 23 with base 10 gives row (22 % 10) + 1 = 3, so y = 2.5 and
			// column x = floor(22 / 10) = 2.
			int row = (GetIntValue() - 1) % noomFenceBase + 1;

			return new Vector3(Mathf.FloorToInt((float)(GetIntValue() - 1) / noomFenceBase), row - 0.5f, - 0.01f);
		}

		override protected int GetIntValue()
		{
			return noomFenceValue;
		}

		public void UpdateValue(int value, int numberBase)
		{
			noomFenceValue = value;
			noomFenceBase = numberBase;
		}
	}
}
