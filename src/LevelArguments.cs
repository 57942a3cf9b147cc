/*
 * Static fields that keep their values across scene loads: the world, the level index and whether
 * a following level exists.
 */
using UnityEngine;

public static class LevelArguments {
    public static World world;
    public static int levelIndex;
    public static bool hasNext;
}
