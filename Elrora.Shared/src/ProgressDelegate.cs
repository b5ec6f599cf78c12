/*
 * Progress callback that takes a current value and a maximum, and returns a bool.
 */
namespace Elrora.Shared
{
    public delegate bool ProgressDelegate(int value, int max);
}
