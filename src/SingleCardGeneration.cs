/*
 * Picks the index of one replacement card, kept as a single instance within the scene. Start lists
 * the four special weights plus a CommonCard weight, sorts them largest first and sums them.
 * SpawnSingleCard then makes one weighted draw and returns either a parsed special index or, for
 * the common bucket, a random normal index from 0 to 3. With the default weights, the common
 * bucket is 72 of 100.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SingleCardGeneration : MonoBehaviour
{
    [Header("Specialcards Probability")]
    public float bombChance = 12;
    public float boxChance = 6;
    public float holeChance =2;
    public float thunderChance = 8;
    public float commonCardChance = 72;

    public static SingleCardGeneration Instance;
    public int indexToSpawn;
    public float totalProbabilty;

    /// <summary>
    /// This list is filled in Start; before that it is empty, and SpawnSingleCard falls through to
    /// a normal card.
    /// </summary>
    List<KeyValuePair<string,float>> indexPerChances;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        indexPerChances = new List<KeyValuePair<string, float>>();

    }

    private int CompareByChanceDescending(KeyValuePair<string, float> a, KeyValuePair<string, float> b)
    {
        return b.Value.CompareTo(a.Value);
    }
    void Start()
    {
        indexPerChances.Add(new KeyValuePair<string, float>(ObjectManagerGPS.Instance.bombIndex.ToString(), bombChance));
        indexPerChances.Add(new KeyValuePair<string, float>(ObjectManagerGPS.Instance.boxIndex.ToString(), boxChance));
        indexPerChances.Add(new KeyValuePair<string, float>(ObjectManagerGPS.Instance.holeIndex.ToString(), holeChance));
        indexPerChances.Add(new KeyValuePair<string, float>(ObjectManagerGPS.Instance.thunderIndex.ToString(), thunderChance));
        indexPerChances.Add(new KeyValuePair<string, float>("CommonCard", commonCardChance));

        indexPerChances.Sort(CompareByChanceDescending);
        totalProbabilty = 0;
        for (int i = 0; i < indexPerChances.Count; i++)
        {
            totalProbabilty += indexPerChances[i].Value;
            Debug.Log("Key:" + indexPerChances[i].Key + " Value:" + indexPerChances[i].Value);
        }

    }
    //SHUFFLY SYSTEM FOR GETTING ITEM
    class DecendingComparer<TKey> : IComparer<float>
    {
        public DecendingComparer()
        {
        }
        public int Compare(float x, float y)
        {
            return y.CompareTo(x);
        }
    }


    [ContextMenu("SingleCardSpawner")]
    public int SpawnSingleCard()
    {
        float random = Random.value * totalProbabilty;
        Debug.Log("Main:" + random);
        for (int i = 0; i < indexPerChances.Count; i++)
        {
            if (random < indexPerChances[i].Value)
            {
                // Index 0 is treated as the common bucket, which relies on CommonCard sorting
                // first, as it does with the defaults (72 against 12, 8, 6 and 2).
                if (i != 0)
                {
                    return int.Parse(indexPerChances[i].Key);
                }
                else
                {
                    return Random.Range(0, 4);
                }

            }
            else
            {
                // With the defaults, a draw of 80 is not under 72 and becomes 8, which is under
                // 12, so the bomb index is returned.
                random -= indexPerChances[i].Value;
            }
        }
        // Reached when the draw equals the total exactly, since Random.value can return 1.0, or
        // when the list is still empty.
        return Random.Range(0, 4);
    }
}
