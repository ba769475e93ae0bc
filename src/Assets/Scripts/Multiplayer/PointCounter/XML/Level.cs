/*
 * XML record of one level's win counts: a name attribute and a list of player elements. GetPlayer
 * finds a player by id or adds one with zero wins, and AddPlayerWinners adds to that player's
 * count.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Calretro.Game.Singleton;
using UnityEngine;
namespace Calretro.Game.Gui.Multiplayer.PointsCount.XML
{
    /// <summary>
    /// для каждого уровня своя запись из игороков
    /// </summary>
    public class Level
    {
        [XmlAttribute("name")]
        public string name;

        [XmlElement("player")]
        public List<Player> players;

        public Player GetPlayer(int id)
        {
            // A missing list, when there are no player elements, is created on first lookup, and
            // an unknown id is appended, so both paths return a player.
            if (players == null)
            {
                var player = new Player();
                player.id = id;
                player.winners = 0;

                players = new List<Player>();
                players.Add(player);
                return player;
            }
            else
            {
                var p = this.players.Find(x => x.id == id);
                if (p == null)
                {
                    p = new Player();
                    p.id = id;
                    p.winners = 0;
                    players.Add(p);
                }
                return p;
            }
        }

        /// <summary>
        /// добавить победу игроку
        /// </summary>
        public void AddPlayerWinners(int id, int value)
        {
            var p = GetPlayer(id);
            p.winners += value;
        }
    }
}
