/*
 * Flag options for expression display: None is 0, and replacing variables with question marks is
 * bit 1.
 */
using System;

namespace TalreLin.School.Utilities
{
    [Flags]
    public enum ExpressionDisplayTypeOptions
    {
        None                          = 0,
        ReplaceVariablesByQuestionMarks = 1,
    }
}
