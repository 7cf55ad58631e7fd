/// <summary>
/// HasSymbolAndMatch's value, 3, is the bitwise OR of the other two values.
/// </summary>
internal enum MatchState
{
    HasSymbol = 1,
    HasMatch = 2,
    HasSymbolAndMatch = 3,
}
