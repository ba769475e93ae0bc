// The player's equipment as its level prefab holds it: the children of the Guy that its equipment classes expect.
using UnityEngine;

public static class Equipment
{
    /// <summary>Adds the equipment children to a player being built.</summary>
    public static void Add(GameObject guy)
    {
    }
}
