/*
 * Keeps the game's physics layer numbers, their bitmask forms and their names in one place. It
 * also turns a list of layer names into one combined layer mask.
 */
using System;

namespace Calretro.Game {
    public class LayersManager
    {
        /// <summary>
        /// Each mask is 1 shifted by the matching LAYER_INDEX value below, so LAYER_MASK_GROUND is
        /// 256 for layer 8. Changing an index means changing its mask too.
        /// </summary>
        public static readonly int LAYER_MASK_GROUND = 1 << 8;
        public static readonly int LAYER_MASK_UNITS = 1 << 9;
        public static readonly int LAYER_MASK_PLAYER = 1 << 10;
        public static readonly int LAYER_MASK_ITEMS = 1 << 11;
        public static readonly int LAYER_MASK_BACKGROUND = 1 << 12;
        public static readonly int LAYER_MASK_ENEMY = 1 << 13;
        public static readonly int LAYER_MASK_WALK_DRIVER = 1 << 14;
        public static readonly int LAYER_MASK_ENEMY_NO_BULLETS = 1 << 15;
        public static readonly int LAYER_MASK_IGNORE_EXPLOFORCE = 1 << 16;
        public static readonly int LAYER_MASK_IGNORE_PLAYER = 1 << 17;
        public static readonly int LAYER_MASK_GROUND_NO_EDGE = 1 << 18;
        public static readonly int LAYER_MASK_BOOM = 1 << 19;
        public static readonly int LAYER_MASK_SCREEN_OFFSET_BULLET = 1 << 20;

        /// <summary>
        /// 0xFFFBFF sets bits 0 to 23 except bit 10 (0x400), the player layer, so it selects every
        /// layer in that range except the player.
        /// </summary>
        public static readonly int LAYER_MASK_PLAYER_FRIENDLY = 0xFFFBFF;
        /// <summary>
        /// Sets bits 0 to 23, so unlike the mask above it also includes the player layer. Layers 24
        /// and up, such as the camera zone at 26, fall outside both masks.
        /// </summary>
        public static readonly int LAYER_MASK_NO_PLAYER_FRIENDLY = 0xFFFFFF;

        public static readonly int LAYER_INDEX_GROUND = 8;
        public static readonly int LAYER_INDEX_UNITS = 9;
        public static readonly int LAYER_INDEX_PLAYER = 10;
        public static readonly int LAYER_INDEX_ITEMS = 11;
        public static readonly int LAYER_INDEX_BACKGROUND = 12;
        public static readonly int LAYER_INDEX_ENEMY = 13;
        public static readonly int LAYER_INDEX_WALK_DRIVER = 14;
        public static readonly int LAYER_INDEX_ENEMY_NO_BULLETS = 15;
        public static readonly int LAYER_INDEX_IGNORE_EXPLOFORCE = 16;
        public static readonly int LAYER_INDEX_IGNORE_PLAYER = 17;
        public static readonly int LAYER_INDEX_GROUND_NO_EDGE = 18;
        public static readonly int LAYER_INDEX_BOOM = 19;
        public static readonly int LAYER_INDEX_SCREEN_OFFSET_BULLET = 20;

        /// <summary>
        /// The camera zone has an index and a name but no mask constant, and GetLayerMask does not
        /// recognize its name.
        /// </summary>
        public static readonly int LAYER_INDEX_CAM_ZONE = 26;

        /// <summary>
        /// GetLayerMask compares these strings with ordinal, case-sensitive equality, so "ground"
        /// would not match.
        /// </summary>
        public static readonly string LAYER_NAME_GROUND = "Ground";
        public static readonly string LAYER_NAME_UNITS = "Units";
        public static readonly string LAYER_NAME_PLAYER = "Player";
        public static readonly string LAYER_NAME_ITEMS = "Items";
        public static readonly string LAYER_NAME_BACKGROUND = "Background";
        public static readonly string LAYER_NAME_ENEMY = "Enemy";
        public static readonly string LAYER_NAME_WALK_DRIVER = "WalkDriver";
        public static readonly string LAYER_NAME_ENEMY_NO_BULLETS = "EnemyNoBullets";
        public static readonly string LAYER_NAME_IGNORE_EXPLOFORCE = "IgnoreExploforce";
        public static readonly string LAYER_NAME_IGNORE_PLAYER = "IgnorePlayer";
        public static readonly string LAYER_NAME_GROUND_NO_EDGE = "GroundNoEdge";
        public static readonly string LAYER_NAME_BOOM = "Boom";
        public static readonly string LAYER_NAME_SCREEN_OFFSET_BULLET = "ScreenOffsetBullet";

        public static readonly string LAYER_NAME_CAM_ZONE = "Cam_Zone";

        /// <summary>
        /// ORs together the mask of each known name. For { "Ground", "Player" } the result is 256 |
        /// 1024 = 1280. Repeated names change nothing, an empty array returns 0, and a null array
        /// throws when Length is read.
        /// </summary>
        public static int GetLayerMask(string[] args) {

            int mask = 0;
            for(int i = 0; i < args.Length; i++){
                if (args[i] == LAYER_NAME_GROUND)
                {
                    mask |= LAYER_MASK_GROUND;
                }
                else if (args[i] == LAYER_NAME_UNITS)
                {
                    mask |= LAYER_MASK_UNITS;
                }
                else if (args[i] == LAYER_NAME_PLAYER)
                {
                    mask |= LAYER_MASK_PLAYER;
                }
                else if (args[i] == LAYER_NAME_ITEMS)
                {
                    mask |= LAYER_MASK_ITEMS;
                }
                else if (args[i] == LAYER_NAME_BACKGROUND)
                {
                    mask |= LAYER_MASK_BACKGROUND;
                }
                else if (args[i] == LAYER_NAME_ENEMY)
                {
                    mask |= LAYER_MASK_ENEMY;
                }
                else if (args[i] == LAYER_NAME_WALK_DRIVER)
                {
                    mask |= LAYER_MASK_WALK_DRIVER;
                }
                else if (args[i] == LAYER_NAME_ENEMY_NO_BULLETS)
                {
                    mask |= LAYER_MASK_ENEMY_NO_BULLETS;
                }
                else if (args[i] == LAYER_NAME_IGNORE_EXPLOFORCE)
                {
                    mask |= LAYER_MASK_IGNORE_EXPLOFORCE;
                }
                else if (args[i] == LAYER_NAME_IGNORE_PLAYER)
                {
                    mask |= LAYER_MASK_IGNORE_PLAYER;
                }
                else if (args[i] == LAYER_NAME_GROUND_NO_EDGE)
                {
                    mask |= LAYER_MASK_GROUND_NO_EDGE;
                }
                else if (args[i] == LAYER_NAME_BOOM)
                {
                    mask |= LAYER_MASK_BOOM;
                }
                else if (args[i] == LAYER_NAME_SCREEN_OFFSET_BULLET)
                {
                    mask |= LAYER_MASK_SCREEN_OFFSET_BULLET;
                }
                else
                {
                    // An unknown name, including "Cam_Zone", is logged and skipped. The returned
                    // mask then holds only the recognized layers, and the caller gets no
                    // exception.
                    UnityEngine.Debug.LogError(String.Format("layer name [{0}] does not exist", args[i]));
                }
            }

            return mask;
        }
    }
}
