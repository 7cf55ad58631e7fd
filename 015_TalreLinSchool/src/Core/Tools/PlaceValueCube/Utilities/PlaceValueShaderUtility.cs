/*
 * Holds shader property IDs for the base color and the three size properties, looked up once so
 * callers can set material values without string lookups.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Utilities
{
    public static class PlaceValueShaderUtility
    {
        public static int colorId = Shader.PropertyToID("_BaseColor");
        public static int sizeXId = Shader.PropertyToID("_SizeX");
        public static int sizeYId = Shader.PropertyToID("_SizeY");
        public static int sizeZId = Shader.PropertyToID("_SizeZ");
    }
}
