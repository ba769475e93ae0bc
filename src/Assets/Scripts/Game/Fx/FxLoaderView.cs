using UnityEngine;

namespace Calretro.Game.Fx {

	/// <summary>
	/// Loads scenes through the engine and tells which one was loaded last.
	/// </summary>
	public static class FxLoaderView {

		public static string currentLevelName {
			// Name of the last scene the engine loaded; ContainerMultiPlayer checks it to decide
			// what to do.
			get { return Application.loadedLevelName; }
		}

		public static void LoadScene( string sceneName ) {
			Application.LoadLevel( sceneName );
		}

	}

}
