/*
 * Generic event handler signature; its T flows into the ListEventArgs<T> argument.
 */
namespace Elrora.Shared
{
    public delegate void ListEventHandler<T>(object sender, ListEventArgs<T> e);
}
