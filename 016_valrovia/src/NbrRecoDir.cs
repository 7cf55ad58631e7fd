/// <summary>
/// Eight direction values numbered 1 to 8, plus None at -50, outside that range.
/// </summary>
public enum NbrRecoDir
{
    N = 1,
    NE = 2,
    E = 3,
    SE = 4,
    S = 5,
    SO = 6,
    O = 7,
    NO = 8,
    None = -50,
}
