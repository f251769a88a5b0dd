namespace Bravatec.Xamarin.Forms
{
    /// <summary>
    /// A callback that builds a value when it is needed, e.g. a menu's page footer built at render
    /// time.
    /// </summary>
    public delegate T Delegate<T>();
}

namespace Bravatec.Xamarin.Forms.Menu
{
    /// <summary>
    /// A yes/no check, e.g. a tile's "visibility" action deciding whether the tile is shown.
    /// </summary>
    public delegate bool BooleanDelegate();
}
