namespace VALROVIA.UIUtils
{
    /// <summary>Marks an interaction that physics 3D raycasts deliver (it requires a 3D collider).</summary>
    public interface Interaction3D { }

    /// <summary>Marks an interaction that physics 2D raycasts deliver (it requires a 2D collider).</summary>
    public interface Interaction2D { }
}
