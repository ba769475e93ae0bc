/*
 * Shows per-player win counts for one level as bar columns and number labels. Awake collects the
 * ColumnView children and the Text children of "Points", and Start loads the stored Points record.
 * OnShowStatisticOnLevel fills each column and label from the level's player entries. It then
 * rescales all columns to one shared maximum.
 */
using System.Collections.Generic;
using Calretro.Game.Gui.Multiplayer.PointsCount.XML;
using Calretro.Game.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace Calretro.Game.Gui.Multiplayer.PointsCount
{
    public class PointsOnLevel : SingleTemp<PointsOnLevel>
    {
        private LinkedList<ColumnView> allColumns = new LinkedList<ColumnView>();
        private List<UnityEngine.UI.Text> allTxt = new List<UnityEngine.UI.Text>();
        private Points levelPoints;

        public void OnShowStatisticOnLevel(string name)
        {
            // GetLevel adds an empty record for an unknown name, so a level not yet recorded shows
            // all zeros.
            var level = this.levelPoints.GetLevel(name);

            Player p = null;
            if (level.players != null)
            {
                foreach (var col in this.allColumns)
                {
                    var cv = col;
                    // Players are matched by id, and a column with no matching entry shows 0.
                    p = level.players.Find(x => x.id == cv.playerId);
                    if (p != null)
                    {
                        cv.pointView = p.winners;
                        // Labels are indexed by playerId, so the Text children under "Points" must
                        // be ordered to match the ids.
                        allTxt[cv.playerId].text = p.winners.ToString();
                    }
                    else
                    {
                        cv.pointView = 0;
                        allTxt[cv.playerId].text = "0";
                    }
                }
            }
            else
            {
                foreach (var col in this.allColumns)
                {
                    col.pointView = 0;
                    allTxt[col.playerId].text = "0";
                }
            }

            this.TakeMaxPoints();
        }

        public override void Awake()
        {
            base.Awake();
            ColumnView column = null;

            foreach (UnityEngine.Transform tr in this.transform)
            {
                column = tr.GetComponent<ColumnView>();
                if (column != null)
                {
                    this.allColumns.AddLast(column);
                }
            }

            var pointsWin = this.transform.FindChild("Points");
            UnityEngine.UI.Text txt = null;
            foreach (UnityEngine.Transform tr in pointsWin)
            {
                txt = tr.GetComponent<UnityEngine.UI.Text>();
                if (txt != null)
                {
                    allTxt.Add(txt);
                }
            }
        }

        public void Start()
        {
            this.levelPoints = Points.Load();
            this.TakeMaxPoints();
        }

        /// <summary>
        /// взять максимальное количество из всех столбцов
        /// </summary>
        private void TakeMaxPoints()
        {
            // Starting at 1 keeps the divisor nonzero and leaves every column at the bottom when
            // all counts are 0. For example, counts 2, 5 and 0 give a max of 5 and heights of 0.4,
            // 1 and 0 of the full range.
            int max = 1;
            foreach (var c in this.allColumns)
            {
                if (max < c.pointView)
                {
                    max = c.pointView;
                }
            }

            foreach (var c in allColumns)
            {
                c.maxPoints = max;
            }
        }
    }
}
