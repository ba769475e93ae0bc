/*
 * Seven input kinds: three actions first, then four directions, numbered from zero.
 */
namespace Calretro.Game.Gui
{
    public enum UIInputType
    {
        shoot,
        jump,
        throwGun,
        up,
        down,
        left,
        right
    }
}
