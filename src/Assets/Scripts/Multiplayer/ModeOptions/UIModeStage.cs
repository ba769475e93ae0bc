using Calretro.Game.ContainerMulti;
using Calretro.Game.Gui.Multiplayer.PointsCount;
using Calretro.Game.Singleton;
namespace Calretro.Game.Gui.Multiplayer.ModeOptions
{
    /// <summary>
    /// The button of one stage in the stage menu: the chosen players spawn on its scene, each player's wins on it show,
    /// and the options of its match open.
    /// </summary>
    public class UIModeStage : UnityEngine.MonoBehaviour
    {
        public string levelName;
        public MatchTypes type;

        /// <summary>
        /// The level is set first, then its statistics are shown, then the match options open for
        /// type.
        /// </summary>
        public void OnButtonStage()
        {
            SingleDontDestroy<ContainerMultiPlayer>.instance.SetMultiLevel(this.levelName);
            SingleTemp<PointsOnLevel>.instance.OnShowStatisticOnLevel(this.levelName);
            SingleTemp<UIModeOptions>.instance.OnShowMatch(this.type);
        }
    }
}
