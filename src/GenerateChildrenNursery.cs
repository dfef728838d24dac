/*
 * Nursery-scene scene action that holds the settings for placing babies, plus a helper that yields
 * baby slot indexes in random order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GenerateChildrenNursery : SwapSceneAction
{
    public string babyData="baby";
    public Transform[] babyPositions;
    public Transform babyPrefab;
    public Renderer[] targs;
    public Material maleMaterial;
    public Material femaleMaterial;
    public float standardDeviation=0.1f;
    public SeedGenerator generator;
    public int extraDeformations=1;

    /// <summary>
    /// Number of baby slots that GetIndexes shuffles.
    /// </summary>
    protected static int maxBabies=3;

    public class GetIndexes
    {
        public System.Random rand;

        public GetIndexes(System.Random _rand)
        {
            rand=_rand;
        }

        /// <summary>
        /// Draws without replacement, so each index from 0 to maxBabies − 1 comes out exactly once,
        /// in random order.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            var baseIndexes=new List<int>();
            for(int i=0;i < maxBabies;i++)
                baseIndexes.Add(i);

            for(int i=0;i < maxBabies;i++)
            {
                var idx=rand.Next(baseIndexes.Count);
                yield return baseIndexes[idx];
                baseIndexes.RemoveAt(idx);
            }
        }
    }
}
