/*
 * Gives the smaller of two longs, and floors a float to a long, so -1.5 gives -2.
 */
using System;

public static class UniversalFunc {
    public static long Min (long a, long b) {
        return Math.Min(a, b);
    }

    public static long FloorToLong (float value) {
        return (long) Math.Floor(value);
    }
}
