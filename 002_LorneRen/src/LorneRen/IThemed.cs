namespace LorneRen
{
    /// <summary>
    /// A component that takes its values from a Theme.
    /// </summary>
    public interface IThemed
    {
        void ApplyTheme(Theme theme);
    }

    /// <summary>
    /// Takes its values from one theme component of type T.
    /// </summary>
    public interface IThemed<T>
    {
        void ApplyTheme(T theme);
    }
}
