/*
 * Shared seeded random source: Init builds one System.Random from a seed asset or an integer and
 * keeps the seed used. The Range overloads and value draw from it. Until Init has run, they log a
 * warning and fall back to UnityEngine.Random.
 */
using System;
using UnityEngine;

public static class RandomUtilities
{
    public static System.Random rngSingleton;
    public static int seed;

    public static void Init(RandomSeedSO seedSO)
    {
        if (seedSO.seed == -1)
        {
            // A seed of -1 takes a fresh seed from the tick count, so each run differs.
            seed = System.Environment.TickCount;
        }
        else
        {
            seed = seedSO.seed;
        }

        rngSingleton = new System.Random(seed);
    }

    public static void Init(int _seed)
    {
        seed = _seed;
        rngSingleton = new System.Random(seed);
    }

    public static float Range(float minInclusive, float maxInclusive)
    {
        if (rngSingleton == null)
        {
            Debug.LogWarning(
                "RandomUtilities not initialized. Call RandomUtilities.Init() with a valid RandomSeedSO.");
            return UnityEngine.Random.Range(minInclusive, maxInclusive);
        }

        // Maps NextDouble's 0-to-1 draw onto the range, so 0.5 over 2..4 gives 3.
        return (float)(rngSingleton.NextDouble() * (maxInclusive - minInclusive) + minInclusive);
    }

    public static int Range(int minInclusive, int maxExclusive)
    {
        if (rngSingleton == null)
        {
            Debug.LogWarning(
                "RandomUtilities not initialized. Call RandomUtilities.Init() with a valid RandomSeedSO.");
            return UnityEngine.Random.Range(minInclusive, maxExclusive);
        }

        return rngSingleton.Next(minInclusive, maxExclusive);
    }

    public static float value
    {
        get
        {
            return Range(0f, 0.99f);
        }
    }

}
