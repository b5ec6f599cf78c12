/*
 * Implementers raise Changed with ObjectChangeEventArgs and expose a MakeReadOnly operation.
 */
namespace Elrora.Shared
{
    public interface IObjectChange
    {
        event ObjectChangeEventHandler Changed;
        void MakeReadOnly();
    }

}
