/*
 * Three result values: Failure, Success and Running, numbered 0, 1 and 2.
 */
namespace Calretro.Game.Behavior
{
    public enum ReturnCode
    {
        Failure,
        Success,
        Running
    }
}
