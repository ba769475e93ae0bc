/*
 * Scene singleton exposing the kill target and the knife and grenade switches of the match mode
 * chosen by type, read from Modesdoc in Start. Its properties dereference mode, so they are valid
 * only after Start has run.
 */
using Calretro.Game.Gui.Multiplayer.ModeOptions.XML;
using UnityEngine;
using MatchTypes = Calretro.Game.Gui.Multiplayer.ModeOptions.MatchTypes;

namespace Calretro.Game.Units.Player {
	public class UnlockKnifeAndGrenade : Singleton.SingleTemp<UnlockKnifeAndGrenade> {
		public MatchTypes type;
		private Modesdoc doc;
		private Mode mode;

		public int killToWin { get { return mode.bestOff; } }
		public bool isKnife { get { return mode.knife; } }
		public bool isGrenade { get { return mode.grenade; } }

		public void Start() {

			doc = Modesdoc.Load();
			mode = doc.GetMode(type);
		}
	}
}
