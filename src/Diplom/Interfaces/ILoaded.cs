/*
 * Declares one parameterless hook, Loaded, implemented by both view models here.
 */
namespace Diplom.Interfaces
{
    interface ILoaded
    {
        void Loaded();
    }
}
