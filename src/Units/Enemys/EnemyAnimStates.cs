/*
 * Enemy animation states, with none first as the default zero value.
 */
namespace Calretro.Game.Units.Enemys
{
    public enum EnemyAnimStates
    {
        none,

        idle,

        walk,

        run,

        fall,

        attack,

        waitLittle,

        jump
    }
}
