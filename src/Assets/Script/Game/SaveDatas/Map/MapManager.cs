/*
 * Tracks what the player gathers during one level run (coins, gun names and blueprints) and
 * commits it when the level ends. Start loads the map save or creates an empty one. On each scene
 * load, OnLevelWasLoaded resets or restores the run totals. FinishLevel writes the totals into the
 * level's record, hands coins and guns to ShopManager, saves both stores and clears the run.
 * Members that read map rely on Start having run first.
 */
using System.Collections.Generic;
using Calretro.Game.Blueprint;
using Calretro.Game.Fx;
using Calretro.Game.Gui;
using Calretro.Game.Inputs;
using Calretro.Game.SaveDatas.Map.Xml;
using Calretro.Game.SaveDatas.Shop;
using Calretro.Game.Singleton;
using Calretro.Game.Units.Teleports;
using UnityEngine;
using Level = Calretro.Game.SaveDatas.Map.Xml.Level;

namespace Calretro.Game.SaveDatas.Map
{
	public class MapManager : SingleDontDestroy<MapManager>
	{
		public bool viewFileInLog;
		
		private static readonly string DATA_MAP = "/Data/map.xml";
		private SaveCode<Xml.Map> map;
		
		private int _currentCollectedCoins;
		private List<string> _currentCollectedWeapons = new List<string>();
		private List<BlueprintCollect> _currentCollectedBlueprints = new List<BlueprintCollect>();
		
		public int currentCollectedCoins
		{
			get
			{
				return _currentCollectedCoins;
			}
			// Every set goes through the GUI cash counter, unlike writes to the backing field,
			// such as the reset at the end of FinishLevel.
			set
			{
				_currentCollectedCoins = value;
				if (GUIManager.instance != null)
					GUIManager.instance.SetCashCount(null, _currentCollectedCoins);
			}
		}
		
		public List<string> currentCollectedWeapons
		{
			get
			{
				// Returns a copy, so a caller's edits don't reach the run list, while the setter
				// keeps the caller's own list.
				return new List<string>(_currentCollectedWeapons);
			}
			set
			{
				_currentCollectedWeapons = value;
			}
		}
		
		public List<BlueprintCollect> currentCollectedBlueprints
		{
			get
			{
				return new List<BlueprintCollect>(_currentCollectedBlueprints);
			}
			set
			{
				_currentCollectedBlueprints = value;
			}
		}
		
		public List<Level> allLevelsFinish { get { return map.document.levels; } }
		
		/// <summary>
		/// The last gun name picked up this run wins. With none, it falls back to the weapon stored
		/// for the current level, or null.
		/// </summary>
		public Weapon weaponCollect
		{
			get
			{
				Weapon w = null;
				
				foreach(var nameGun in _currentCollectedWeapons)
				{
					w = new Weapon(nameGun);
				}
				
				if (w == null)
				{
					var level = GetLevel(FxLoaderView.currentLevelName);
					if (level != null)
					{
						w = level.weapon;
					}
				}
				
				return w;
			}
		}
		
		public int coinsCollect
		{
			get
			{
				// With no coins yet this run, the level's saved coins are shown instead when they
				// are larger: run 0 and saved 40 gives 40, while run 12 gives 12 whatever was
				// saved.
				if (_currentCollectedCoins <= 0)
				{
					var level = GetLevel(FxLoaderView.currentLevelName);
					if (level != null && level.coins > _currentCollectedCoins)
					{
						return level.coins;
					}
				}
				
				return _currentCollectedCoins;
			}
		}
		
		public void OnCollectCoins(int val)
		{
			currentCollectedCoins += val;
		}
		
		public void OnCollectGun(string name)
		{
			_currentCollectedWeapons.Add(name);
		}
		
		public void OnLevelWasLoaded(int level)
		{
			// Run totals carry on when the scene is the teleport checkpoint's level. Otherwise a
			// co-op starter, if present, restores its saved totals only when isSaveStart is set
			// and leaves them untouched otherwise; with no starter, the run is emptied.
			if (SingleDontDestroy<TeleportCheckpoint>.instance == null || FxLoaderView.currentLevelName != TeleportCheckpoint.instance.levelName)
			{
				if (SingleDontDestroy<TeleBtwQuietCoOpStarter>.instance != null)
				{
					if (SingleDontDestroy<TeleBtwQuietCoOpStarter>.instance.isSaveStart)
					{
						currentCollectedCoins = SingleDontDestroy<TeleBtwQuietCoOpStarter>.instance.savedCollectedCoins;
						_currentCollectedWeapons = SingleDontDestroy<TeleBtwQuietCoOpStarter>.instance.savedCollectedWeapons;
						_currentCollectedBlueprints = SingleDontDestroy<TeleBtwQuietCoOpStarter>.instance.savedCollectedBlueprints;
					}
				}
				else
				{
					currentCollectedCoins = 0;
					_currentCollectedWeapons.Clear();
					_currentCollectedBlueprints.Clear();
					
				}
			}
		}
		
		public override void Awake ()
		{
			base.Awake ();
		}
		
		public void Start()
		{
			map = new SaveCode<Xml.Map>(DATA_MAP, viewFileInLog);
			if (!map.Load())
			{
				MakeDefaultData();
				map.Save();
			}
		}
		
		public void FinishLevel()
		{
			var level = GetLevel(FxLoaderView.currentLevelName);
			if (level != null)
			{
				// This overwrites rather than adds, so the saved count becomes this run's count.
				level.coins = currentCollectedCoins;
			}
			else
			{
				level = new Level();
				level.coins = currentCollectedCoins;
				level.name = FxLoaderView.currentLevelName;
				
				map.document.levels.Add(level);
			}
			
			SingleDontDestroy<ShopManager>.instance.OnAddedCoins(currentCollectedCoins);
			
			if (_currentCollectedBlueprints.Count > 0)
			{
				// A new blueprint record takes the type of the first blueprint gathered this run.
				if (level.blueprint == null)
					level.blueprint = Xml.Blueprint.MakeNewBlueprint(_currentCollectedBlueprints[0].type);
				
				level.blueprint.AddCollected(_currentCollectedBlueprints);
			}
			
			foreach (var nameGun in _currentCollectedWeapons)
			{
				SingleDontDestroy<ShopManager>.instance.SaveCollectedsGuns(nameGun);
				// Each gun is recorded in the shop, but the level keeps only the last name in the
				// list.
				level.weapon = new Weapon(nameGun);
				
			}
			
			map.Save();
			SingleDontDestroy<ShopManager>.instance.Save();
			
			// Cleared only after both saves, through the backing field, so the GUI counter is not
			// updated.
			_currentCollectedCoins = 0;
			_currentCollectedWeapons.Clear();
			_currentCollectedBlueprints.Clear();
		}
		
		public Level GetLevel(string name)
		{
			// A null or empty name or a missing document gives null; Find returns the first level
			// with that name.
			if (map.document != null && name != null && name.Length > 0)
				return map.document.levels.Find(x => x.name == name);
			return null;
		}
		
		void MakeDefaultData()
		{
			map.document = new Xml.Map();
			map.document.levels = new List<Level>();
		}
		
		public void CollectBlueprint(BlueprintCollect bc)
		{
			if (!IsBlueprintCollected(bc))
				_currentCollectedBlueprints.Add(bc);
		}
		
		/// <summary>
		/// Checks only the saved level record, and only when its blueprint type matches the type of
		/// bc.
		/// </summary>
		public bool IsBlueprintCollected(BlueprintCollect bc)
		{
			var level = GetLevel(FxLoaderView.currentLevelName);
			if (level != null && level.blueprint != null && level.blueprint.type == bc.type)
			{
				return level.blueprint.IsContains(bc.nameId);
			}
			
			return false;
		}
	}
}
