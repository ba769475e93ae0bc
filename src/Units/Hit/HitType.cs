/*
 * Four hit kinds, with Standard at zero as the default value.
 */
namespace Calretro.Game.Hit
{
    public enum HitType
    {
        Standard,
        Explosion,
        Fire,
        Deathtouch
    }
}
