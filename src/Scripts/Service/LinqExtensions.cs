using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;

public static class LinqExtensions
{
    /// <summary>
    /// Shuffles the element order of the specified sequence.
    /// </summary>
    public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source)
    {
        // The null check sits outside the iterator so it throws at the call, not at first
        // enumeration.
        if (source == null) throw new ArgumentNullException("source");
        return source.ShuffleIterator();
    }

    /// <summary>
    /// An iterator that does the actual work of shuffling a sequence.
    /// Shuffles by exchanging each element with a randomly selected element (including itself).
    /// Based on algorithm from:
    /// http://en.wikipedia.org/wiki/Knuth_shuffle
    /// </summary>
    private static IEnumerable<T> ShuffleIterator<T>(this IEnumerable<T> source)
    {
        List<T> buffer = source.ToList();
        for (int i = 0; i < buffer.Count; i++)
        {
            // The int overload excludes the maximum, so j lies in i..Count-1.
            int j = UnityEngine.Random.Range(i, buffer.Count);
            yield return buffer[j];

            // buffer[j] has already been yielded. Moving buffer[i] into slot j keeps every
            // unyielded element in i+1..Count-1.
            buffer[j] = buffer[i];
        }
    }
}
