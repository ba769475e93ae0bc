/*
 * Units expose an active flag and a method to handle resurrection.
 */
namespace Calretro.Game.Unit
{
    public interface IUnitRoot
    {
        bool IsActive { get; }
        void OnResurrection();
    }
}
