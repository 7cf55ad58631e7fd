namespace TalreLin.School.Core.Tools.PlaceValueCube.Controllers
{
    /// <summary>
    /// Marks a handler of upscaled place value groups (the addition and removal handlers say what it does).
    /// </summary>
    public interface IPlaceValueEntityGroupUpscaleHandler
    {
    }
}
