/*
 * Three alignment modes for tiles: tile, fraction, or group line.
 */
namespace VALROVIA.WordProblem
{
    public enum AlignTileMode
    {
        Tile,
        Fraction,
        GroupLine
    }
}
