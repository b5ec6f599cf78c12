/*
 * Handler signature for events carrying UrlEventArgs along with the sending object.
 */
namespace Elrora.Shared
{
    public delegate void UrlEventHandler(object sender, UrlEventArgs e);
}
