/*
 * Shuffles a list in place with a Fisher-Yates pass, using a caller's Random or a default one
 * created lazily for each thread.
 */
using System;
using System.Collections.Generic;

public static class IListExtensions
{
    private static class DefaultRandomGenerator
    {
        [ThreadStatic] private static Random rng;

        public static Random Rng
        {
            get { return rng ?? (rng = new Random()); }
        }
    }

    public static void Shuffle<T>(this IList<T> list, System.Random rng = null)
    {
        (rng ?? DefaultRandomGenerator.Rng).Shuffle(list);
    }

    public static void Shuffle<T>(this System.Random rng, IList<T> list)
    {
        int n = list.Count;
        for (int i = 0; i < n; i++)
        {
            // NextDouble is below 1, so r always falls from i to n-1 inclusive.
            int r = i + (int)(rng.NextDouble() * (n - i));
            (list[r], list[i]) = (list[i], list[r]);
        }
    }
}
