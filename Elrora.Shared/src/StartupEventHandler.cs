/*
 * Handler signature for events whose arguments are StartupEventArgs, plus the sender.
 */
namespace Elrora.Shared
{
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);
}
