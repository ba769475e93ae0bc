/*
 * Drives whole play-throughs against the save layer, which keeps the map and shop XML in
 * PlayerPrefs. Each test boots the game and plays levels through MapManager: coins, an optional
 * gun, blueprint parts built as BlueprintCollect objects, then FinishLevel. It then reads back
 * either the raw XML or the values the managers hold after Restart rebuilds them. The last two
 * tests build level-select tiles and a blueprint gallery in code and check which children the
 * saved progress switches on.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Calretro.Game;
using Calretro.Game.Blueprint;
using Calretro.Game.Fx;
using Calretro.Game.Gui.Single;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.SaveDatas.Shop;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using BlueprintType = Calretro.Game.SaveDatas.Map.Xml.Blueprint.Type;

namespace Calretro.Tests
{
    public class SaveTests : GameTest
    {
        /// <summary>
        /// Both saves are read from PlayerPrefs under the streaming-assets path plus the file path,
        /// so the asserts see the XML text written on finish.
        /// </summary>
        private static string MapXml { get { return PlayerPrefs.GetString(Utils.streamAssets + "/Data/map.xml"); } }
        private static string ShopXml { get { return PlayerPrefs.GetString(Utils.streamAssets + "/Data/shop.xml"); } }

        public SaveTests()
        {
            // Every test starts from the boot scene, so the persistent managers exist before a
            // level is loaded.
            Engine.Build(Scenes.Boot);
        }

        private static void LoadLevel(string name)
        {
            FxLoaderView.LoadScene(name);
            // Two frames let the scene switch take effect and its objects start before the
            // managers are used.
            Engine.Step(2);
        }

        /// <summary>A blueprint part lying in the level, out of the player's way.</summary>
        private static BlueprintCollect Part(string nameId)
        {
            BlueprintCollect part = null;
            Engine.Build(() =>
            {
                part = new GameObject("blueprint_" + nameId).AddComponent<BlueprintCollect>();
                // Placed at (100,100), away from the player, so only the explicit CollectBlueprint
                // calls count the part.
                part.transform.position = new Vector3(100f, 100f, 0f);
                part.nameId = nameId;
                // Every part gets the zigZag type, which the map XML is expected to show as its
                // blueprint type.
                part.type = BlueprintType.zigZag;
            });
            Engine.Step();
            return part;
        }

        /// <summary>Plays a level: collects coins, a gun and blueprint parts, and finishes it.</summary>
        private static void Play(string level, int coins, string gun, params string[] parts)
        {
            LoadLevel(level);
            MapManager.instance.OnCollectCoins(coins);
            if (gun != null)
                MapManager.instance.OnCollectGun(gun);
            foreach (string nameId in parts)
                MapManager.instance.CollectBlueprint(Part(nameId));
            // The saved XML is read right after this call, so the tests expect FinishLevel to
            // write both saves.
            MapManager.instance.FinishLevel();
        }

        /// <summary>A new start on the same saves: the managers are built again.</summary>
        private static void Restart()
        {
            // Destroying both singletons and stepping a frame clears them before new ones are
            // built. The fresh managers then hold only what they load from the saved XML.
            MapManager.instance.DestroySingleton();
            ShopManager.instance.DestroySingleton();
            Engine.Step();
            Engine.Build(() =>
            {
                new GameObject("MapManager").AddComponent<MapManager>();
                new GameObject("ShopManager").AddComponent<ShopManager>();
            });
            Engine.Step();
        }

        private static GameObject Child(Transform parent, string name, bool active)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            go.SetActive(active);
            return go;
        }

        [Fact]
        public void TheProgressOfALevelIsSavedOnFinishAndReadAfterANewStart()
        {
            Play("level_1", 5, "laser", "p1", "p2");

            Assert.Contains("<level name=\"level_1\">", MapXml);
            Assert.Contains("<coins>5</coins>", MapXml);
            Assert.Contains("<weapon name=\"laser\" />", MapXml);
            Assert.Contains("<blueprint type=\"zigZag\">", MapXml);
            Assert.Contains("<allCoins>5</allCoins>", ShopXml);
            Assert.Contains("<gun name=\"laser\" />", ShopXml);

            Restart();
            // After the restart, every value must come from the save: the coins, the parts in the
            // order collected, and the laser as the collected weapon.
            Assert.Equal(5, MapManager.instance.GetLevel("level_1").coins);
            Assert.Equal(new[] { "p1", "p2" }, MapManager.instance.GetLevel("level_1").blueprint.names);
            Assert.Equal(5, MapManager.instance.coinsCollect);
            Assert.Equal("laser", MapManager.instance.weaponCollect.name);
            Assert.Equal(new[] { 1, 7, 2 }, ShopManager.instance.activeWeapons);
            Assert.True(ShopManager.instance.IsCheckGun("laser"));
            Assert.False(ShopManager.instance.IsCheckGun("rocket"));
        }

        [Fact]
        public void ABlueprintPartCollectedTwiceIsSavedOnce()
        {
            LoadLevel("level_1");
            BlueprintCollect part = Part("p1");
            MapManager.instance.CollectBlueprint(part);
            // The same part object is collected twice in one run and p1 again in a second play,
            // yet one names entry and a collected count of 1 must result.
            MapManager.instance.CollectBlueprint(part);
            MapManager.instance.FinishLevel();
            Play("level_1", 0, null, "p1");

            Assert.Single(Regex.Matches(MapXml, "<names>p1</names>"));
            Assert.Equal(1, MapManager.instance.GetLevel("level_1").blueprint.collected);
        }

        [Fact]
        public void ALevelFinishedAgainKeepsItsRecord()
        {
            Play("level_1", 5, "laser", "p1");
            // The second run of level_1 finds 2 coins, no gun and part p2.
            Play("level_1", 2, null, "p2");
            Restart();

            // One level record remains. The later coin count 2 replaces 5, the laser from the
            // first run is kept, and the parts merge to p1,p2. The shop total adds both runs: 5 +
            // 2 = 7.
            Assert.Single(Regex.Matches(MapXml, "<level "));
            var level = MapManager.instance.GetLevel("level_1");
            Assert.Equal(2, level.coins);
            Assert.Equal("laser", level.weapon.name);
            Assert.Equal(new[] { "p1", "p2" }, level.blueprint.names);
            Assert.Equal(7, ShopManager.instance.allCollectedCoins);
        }

        /// <summary>A level tile of the level select, as the menu holds it: its marks hidden until the save shows them.</summary>
        private static LevelDetailInfo Tile(string level)
        {
            // Built the way the scene holds it: the completed mark, gun group and prints group
            // start hidden, gun_off visible, gun_on hidden, and the next button not interactable.
            // The tile's start-up has to switch these from the save.
            var tile = new GameObject(level).AddComponent<LevelDetailInfo>();
            tile.levelName = level;
            tile.nextLevel = new GameObject("next").AddComponent<Button>();
            tile.nextLevel.interactable = false;
            Child(tile.transform, "completed", false);
            Transform gun = Child(tile.transform, "coll_gun", false).transform;
            Child(gun, "gun_off", true);
            Child(gun, "gun_on", false);
            // print_count carries the Text that the tile fills as collected over total.
            Child(Child(tile.transform, "coll_prints", false).transform, "print_count", true).AddComponent<Text>();
            return tile;
        }

        private static bool Shown(LevelDetailInfo tile, string path)
        {
            // Uses activeInHierarchy, so a child counts as hidden while any parent group is off.
            return tile.transform.Find(path).gameObject.activeInHierarchy;
        }

        [Fact]
        public void ALevelTileShowsTheSavedLevel()
        {
            Play("level_1", 3, "laser", "p1", "p2");
            Play("level_2", 1, null);
            Restart();

            LevelDetailInfo first = null, second = null, third = null, noGun = null;
            Engine.Build(() =>
            {
                first = Tile("level_1");
                second = Tile("level_2");
                third = Tile("level_3");
                noGun = Tile("level_1");
                // DestroyImmediate removes the gun group inside the build, so this tile checks
                // that the other marks still show without coll_gun.
                Object.DestroyImmediate(noGun.transform.Find("coll_gun").gameObject);
            });
            Engine.Step();

            Assert.True(Shown(first, "completed") && Shown(first, "coll_gun/gun_on") && first.nextLevel.interactable);
            Assert.False(Shown(first, "coll_gun/gun_off"));
            // Two of the five parts of level_1 give "2 / 5".
            Assert.Equal("2 / 5", first.transform.Find("coll_prints/print_count").GetComponent<Text>().text);
            Assert.True(Shown(second, "completed") && Shown(second, "coll_gun/gun_off"));
            // level_2 had no gun and no parts, so gun_off stays and the prints group stays hidden.
            Assert.False(Shown(second, "coll_gun/gun_on") || Shown(second, "coll_prints"));
            // level_3 was never played: nothing shows and its next button stays locked.
            Assert.False(Shown(third, "completed") || Shown(third, "coll_gun") || third.nextLevel.interactable);
            Assert.True(Shown(noGun, "completed") && noGun.nextLevel.interactable);
            Assert.Equal("2 / 5", noGun.transform.Find("coll_prints/print_count").GetComponent<Text>().text);
        }

        /// <summary>The blueprint gallery: a page of five parts and an "all" mark for each level, hidden until the save shows them.</summary>
        private static BlueprintShopManager Gallery(params string[] levels)
        {
            var gallery = new GameObject("Blueprints");
            foreach (string level in levels)
            {
                GameObject page = Child(gallery.transform, level, false);
                page.AddComponent<BlueprintLevelCollect>();
                // Each page gets five part children and an "all" child, all hidden at first, and
                // the page itself starts hidden.
                foreach (string part in new[] { "p1", "p2", "p3", "p4", "p5", "all" })
                    Child(page.transform, part, false);
            }
            return gallery.AddComponent<BlueprintShopManager>();
        }

        private static string ShownParts(BlueprintShopManager gallery, string level)
        {
            Transform page = gallery.transform.Find(level);
            // Formats the page state and its active children in child order, for example
            // "True:p1,p3".
            return page.gameObject.activeSelf + ":" + string.Join(",", page.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        }

        [Fact]
        public void TheBlueprintGalleryShowsTheSavedPartsOfEachLevel()
        {
            Play("level_1", 0, null, "p1", "p2", "p3", "p4", "p5");
            Play("level_2", 0, null, "p3", "p1");
            Restart();

            BlueprintShopManager gallery = null;
            Engine.Build(() => gallery = Gallery("level_1", "level_2", "level_3"));
            Engine.Step();

            // All five parts of level_1 also turn on "all". level_2 shows p1,p3 in page order,
            // although p3 was collected first. The untouched level_3 keeps its page hidden.
            Assert.Equal("True:p1,p2,p3,p4,p5,all", ShownParts(gallery, "level_1"));
            Assert.Equal("True:p1,p3", ShownParts(gallery, "level_2"));
            Assert.Equal("False:", ShownParts(gallery, "level_3"));
        }
    }
}
