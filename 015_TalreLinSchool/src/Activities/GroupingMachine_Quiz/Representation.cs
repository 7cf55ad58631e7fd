/*
 * Lists how quantities are shown: as nooms, apples or place-value cubes.
 */
namespace TalreLin.School.Activities.GroupingMachine_Quiz
{
    public enum Representation
    {
        Nooms, Apples, PlaceValueCubes
    }
}
