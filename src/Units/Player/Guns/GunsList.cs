/*
 * Eight gun kinds numbered from one, so zero matches no member.
 */
namespace Calretro.Game.Units.Player.Guns
{
    public enum GunsList
    {
        heavy = 1,
        laser,
        mini,
        mortal,
        rocket,
        shoot,
        uzi,
        blaster
    }
}
