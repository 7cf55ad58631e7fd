/*
 * View that shows an integer and a label for each place and sets up the colors of both.
 */
using valrovia.ViewSystem;

namespace TalreLin.School.Core.Tools.PlaceValueCube.View
{
    public interface IPlaceValueNumberView : IView
    {
        void SetPlaceValue(int place, int value);
        
        void SetPlaceValueLabel(int place, string value);

        void SetUpPlaceValueColors();

        void SetUpPlaceValueLabelColors();
    }
}
