/*
 * Builds the opening hand. Start sums the four special-card weights, then fills cardIndexToSpawn
 * with noOfCommonCards normal indices and noOfSpecialCards weighted special indices. It then
 * places cards from that pool into a 3 by 4 grid of choice cells. Each placement takes a random
 * remaining index and removes it, so the pool is drawn without replacement and its order does not
 * matter. The pool needs at least twelve entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InitialCardGeneration : MonoBehaviour
{
    public List<int> cardIndexToSpawn;

    [Header("Specialcards Probability")]
    public float bombChance;
    public float boxChance;
    public float holeChance;
    public float thunderChance;
    public float totalProbabilty;
    [Header("No of Cards")]
    public int noOfCommonCards;
    public int noOfSpecialCards;
    public List<KeyValuePair<string,float>> indexPerChances;

    /// <summary>
    /// The reversed comparison sorts the largest weight first.
    /// </summary>
    private int CompareByChanceDescending(KeyValuePair<string, float> a , KeyValuePair<string,float> b)
    {
        return b.Value.CompareTo(a.Value);
    }

    /// <summary>
    /// Fields are reset here, totalProbabilty too, so an inspector value is not kept as an offset.
    /// </summary>
    void Start()
    {
        cardIndexToSpawn = new List<int>();
        indexPerChances = new List<KeyValuePair<string, float>>();
        // Keys are prefab indices stored as strings and parsed back into ints when drawn.
        indexPerChances.Add(new KeyValuePair<string, float>(ObjectManagerGPS.Instance.bombIndex.ToString() ,bombChance));
        indexPerChances.Add(new KeyValuePair<string, float>(ObjectManagerGPS.Instance.boxIndex.ToString() ,boxChance));
        indexPerChances.Add(new KeyValuePair<string, float>(ObjectManagerGPS.Instance.holeIndex.ToString() ,holeChance));
        indexPerChances.Add(new KeyValuePair<string, float>(ObjectManagerGPS.Instance.thunderIndex.ToString(), thunderChance));
        indexPerChances.Sort(CompareByChanceDescending);

        totalProbabilty = 0;
        for (int i = 0; i < indexPerChances.Count; i++)
        {
            totalProbabilty += indexPerChances[i].Value;
            Debug.Log("test key::" + indexPerChances[i].Value);
        }
        // Both spawners must run before PrefabSpawner, which uses up the pool they fill.
        NormalSpawner();
        SpecialSpawner();

        PrefabSpawner();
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

    public void PrefabSpawner()
    {
        // Twelve draws in all; choiceCell is read as [i][j] with i below 3 and j below 4.
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                // With an empty pool, Range returns 0 and reading that index throws.
                int index = Random.Range(0, cardIndexToSpawn.Count);
                GameObject card = Instantiate(ObjectManagerGPS.Instance.cards[cardIndexToSpawn[index]],ObjectManagerGPS.Instance.choiceCell[i][j].position,ObjectManagerGPS.Instance.choiceCell[i][j].rotation);
                card.transform.SetParent(ObjectManagerGPS.Instance.choiceCardHolder.transform);
                
                cardIndexToSpawn.RemoveAt(index);
            }
        }

    }

    public void NormalSpawner()
    {

        for (int i = 0; i < noOfCommonCards; i++) // common card  should be added with common card spawn
        {
           
            // Normal cards are prefab indices 0 to 3, because the int overload of Range excludes
            // its upper bound.
            cardIndexToSpawn.Add(Random.Range(0,4));
        }
        
    }

    public void SpecialSpawner() // special card generation
    {
        for (int i = 0; i < noOfSpecialCards; i++)
        {

            // A weighted draw: a point in [0, total] walks down the sorted weights, subtracting
            // each one it passes. With bomb 12, thunder 8, box 6 and hole 2 the total is 28; a
            // draw of 22 is not under 12 and becomes 10, is not under 8 and becomes 2, then is
            // under 6, so box is chosen.
            float random = Random.value * totalProbabilty;
            for (int j = 0; j < indexPerChances.Count; j++)
            {
                if (random < indexPerChances[j].Value)
                {
                    cardIndexToSpawn.Add(int.Parse(indexPerChances[j].Key));
                    break;

                }
                else
                {
                    random -= indexPerChances[j].Value;
                    // Reached when the draw equals the total, since Random.value can return 1.0,
                    // or when every weight is zero; the last and smallest weight is then taken.
                    if (j == indexPerChances.Count - 1)
                    {
                        Debug.Log("this should not be called");
                        cardIndexToSpawn.Add(int.Parse(indexPerChances[indexPerChances.Count - 1].Key));
 
                    }
                }
            }
        }
    }
}
