/*
 * Handler signature for events carrying ObjectChangeEventArgs, as IObjectChange.Changed uses.
 */
namespace Elrora.Shared
{
    public delegate void ObjectChangeEventHandler(object sender, ObjectChangeEventArgs e);
}
