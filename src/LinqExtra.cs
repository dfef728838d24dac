/*
 * Pairs two sequences element by element through func, stopping at the end of the shorter one;
 * [1,2,3] with [a,b] yields two results.
 */
using System.Collections.Generic;
using System.Collections;
using System;

internal static class LinqExtra
{
    public static IEnumerable<T> Zip<A, B, T>(this IEnumerable<A> seqA, IEnumerable<B> seqB, Func<A, B, T> func)
    {
        // Being an iterator, these null checks run only when enumeration begins, not at the call
        // itself.
        if (seqA == null)
        {
            throw new ArgumentNullException("seqA");
        }
        if (seqB == null)
        {
            throw new ArgumentNullException("seqB");
        }
        using (IEnumerator<A> iteratorA = seqA.GetEnumerator())
        {
            using (IEnumerator<B> iteratorB = seqB.GetEnumerator())
            {
                while (iteratorA.MoveNext() && iteratorB.MoveNext())
                {
                    yield return func(iteratorA.Current, iteratorB.Current);
                }
            }
        }
    }
}
