/*
 * Collects the players picked in the multiplayer or co-op menus and spawns them once the chosen
 * level has loaded. An Add overload stores one Container per selected player and then loads the
 * next scene. OnLevelWasLoaded starts the spawn coroutine when the loaded scene matches the stored
 * multiplayer level name, and destroys this object on the main menu. SetMultiLevel must therefore
 * be called before that level finishes loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.Inputs;
using Calretro.Game.Singleton;
using Calretro.Game.Gui;
using Calretro.Game.Fx;
using Calretro.Game.State;
using Calretro.Game.Respawn;
using Calretro.Game.Gui.Multiplayer;
using Calretro.Game.Units.Player;
using Calretro.Game.Gui.CoOp;

namespace Calretro.Game.ContainerMulti {

	/// <summary>
	/// Plain data record. instanceID indexes Respawn.multiPlayers to choose the prefab when the
	/// player is spawned.
	/// </summary>
	public class Container {
		
		public Container( MultiPlayerControl mpc, int instanceId, int number ) {
			control = mpc;
			instanceID = instanceId;
			playerNumber = number;
		}
		
		public MultiPlayerControl control { get; private set; }
		public int instanceID { get; private set; }
		public int playerNumber { get; private set; }
		
	}

	
	public class ContainerMultiPlayer : SingleDontDestroy<ContainerMultiPlayer> {
		
		private string multiLevelName;
		private bool lockWasLoaded;
		
		private object _container;
		public object container { get { return _container; }  set { _container = value; } }
		
		
		private LinkedList<Container> players = new LinkedList<Container>();

		public void OnLevelWasLoaded() {
			if ( FxLoaderView.currentLevelName == multiLevelName ) {
				// The lock stops a second spawn run from starting while one is still in progress.
				// StartMultiLevel clears it when every player has been placed.
				if ( !lockWasLoaded ) {
					lockWasLoaded = true;
					StartCoroutine( StartMultiLevel() );
				}
			}
			else if ( FxLoaderView.currentLevelName == "menu_main" ) {
				Destroy( gameObject );
			}
		}
		
		public override void Awake () {
			base.Awake();
			lockWasLoaded = false;
		}
		
		public void SetMultiLevel( string name ) {
			multiLevelName = name;
		}
		
		public string GetMultiLevelName() {
			return multiLevelName;
		}
		
		public void Add( LinkedList<UIPlayerChoose> playersChosen ) {
			foreach ( UIPlayerChoose item in playersChosen ) {
				if ( item.isActive && item.isDone ) {
					players.AddLast( item.container );
				}
			}
			
			SingleTemp<MenuManager>.instance.LoadScene( "menu_multiplayer_stage" );
		}
		

		public void Add( List<CoOpPlayerSelected> players, string levelName ) {
			foreach ( CoOpPlayerSelected item in players ) {
				if ( !item.isEmpty ) {
					// The parameter hides the field, hence this.players.
					this.players.AddLast( item.container );
				}
			}
			
			SingleTemp<MenuManager>.instance.LoadScene( levelName );
		}
		
		
		private IEnumerator StartMultiLevel()
		{
			// Waits 0.25 s in co-op and 2 s otherwise before the first spawn.
			yield return new WaitForSeconds( SingleTemp<Respawn.Respawn>.instance.isCoOp ? .25f : 2 );
			
			RespawnPoint resPos = null;
			foreach ( Container item in players )
			{
				// Polls every 0.1 s until a respawn point is returned, so one player may wait
				// several rounds before appearing.
				do {
					yield return new WaitForSeconds( .1f );
					resPos = SingleTemp<Respawn.Respawn>.instance.RandomPoint( null );
				}
				while ( resPos == null );
				
				GameObject playerInstance = Instantiate( SingleTemp<Respawn.Respawn>.instance.multiPlayers[item.instanceID], resPos.position, Quaternion.identity );
				Guy guy = playerInstance.GetComponent<Guy>();
				guy.mgMultiContainer = item;
				guy.Direction = resPos.direction;
			}
			
			lockWasLoaded = false;
		}
		
		
	}
	
	
}
