/*
 * Pairs a place index with a value for that place; Equals treats two pairs as equal only when both
 * fields match.
 */
using System;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Model
{
    [Serializable] public struct PlaceValue : IEquatable<PlaceValue>
    {
        public int    place;
        public int value;

        public PlaceValue(int place, int value)
        {
            this.place = place;
            this.value = value;
        }
        
        public bool Equals(PlaceValue other) {return this.place == other.place && this.value == other.value;}
    }
}
