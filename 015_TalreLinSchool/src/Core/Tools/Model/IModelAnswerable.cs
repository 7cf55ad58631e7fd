/*
 * Exposes settable callbacks for any answer, a right answer and a wrong answer, each passing the
 * sender and an integer.
 */
using System;
namespace TalreLin.School.Core.Tools.Model
{
    public interface IModelAnswerable
    {
        Action<IModelAnswerable, int> OnAnswer { get; set; }
        Action<IModelAnswerable, int> OnRightAnswer { get; set; }
        Action<IModelAnswerable, int> OnWrongAnswer { get; set; }
    }
}
