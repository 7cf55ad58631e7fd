/*
 * Names the two kinds of geometry board point, sticker and elastic.
 */
namespace VALROVIA.GeometryBoard
{
    public enum GeoPointTypes
    {
        Sticker,
        Elastic
    }
}
