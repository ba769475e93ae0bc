using UnityEngine;
using Calretro.Game.Fx;
using Calretro.Game.Inputs;
using Calretro.Game.Gui.Multiplayer.PointsCount.XML;

namespace Calretro.Game.Gui.MultiScene.Winner
{
    /// <summary>
    /// The end-of-match panel: shows the player with the most kills (the first of them on a tie), locks the
    /// controls and records the win for the level.
    /// </summary>
    public class GUIMPWinner : MonoBehaviour
    {
        public void Awake()
        {
            gameObject.SetActive(false);
        }

        public void OnShow(GUIMPlayer[] players)
        {
            if (gameObject.activeSelf)
                return;

            GUIMPlayer winner = null;
            foreach (GUIMPlayer p in players)
            {
                if (p.gameObject.activeSelf && (winner == null || p.killsCounter > winner.killsCounter))
                    winner = p;
            }

            MultiPlayerControl.isLock = true;
            gameObject.SetActive(true);
            transform.FindChild(winner.playerId.ToString()).gameObject.SetActive(true);

            Points points = Points.Load();
            points.GetLevel(FxLoaderView.currentLevelName).AddPlayerWinners(winner.playerId, 1);
            Points.Save(points);
        }
    }
}
