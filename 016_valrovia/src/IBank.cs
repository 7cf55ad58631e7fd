/// <summary>
/// Any bank, whatever its element type.
/// </summary>
public interface IBank
{
}

/// <summary>
/// Typed bank: look up, load and register elements by name.
/// </summary>
public interface IBank<T> : IBank
{
    T GetElement(string _name);
    void Load();
    void Register(string _name, T _elt);
}
