/*
 * Visual feedback for a strategy point: shows a string value, takes a color, and toggles
 * visibility.
 */
using UnityEngine;

namespace VALROVIA.NumberLine.Strategy
{
    public interface IStrategyPointFeedback
    {
        bool IsVisible { get; }
        void DisplayValue( string _value );
        void SetColor( Color _color );
        void SetVisible( bool _value );
    }
}
