/*
 * Models a number place by place: it can read, set or add an integer at each place, check whether
 * a place holds a value, give PlaceValue objects, total the number as a double, clear it, and
 * format it between a minimum and maximum place; it is also equatable.
 */
using System;
using System.Collections.Generic;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Model
{
    public interface IPlaceValueNumber : IEquatable<IPlaceValueNumber>
    {
        IEnumerable<PlaceValue> PlaceValues { get; }

        PlaceValue GetPlaceValue(int place);

        int GetValue(int place);

        void SetValue(int place, int value);

        void AddValue(int place, int value);

        bool ContainsValue(int place);

        double GetValue();

        void Clear();

        string ToString(int minPlace, int maxPlace);
    }
}
