/*
 * Two-valued sign enum, positive or negative, with no zero member.
 */
namespace TALRETRA.Math.Equation
{
    public enum MthSign
    {
        POSITIV,
        NEGATIV,
    }
}
