/*
 * Sets up the match scene. It shows both players' ids from NetworkManager, turns the board for the
 * guest player, and after a short delay spawns a new card into the choice area at a given point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameplayManager : Photon.PunBehaviour {
    public static GameplayManager Instance;


    public Text localPlayerID;
    public Text remotePlayerID;

    void Awake()
    {
        if (NetworkManager.Instance != null)
        {
            localPlayerID.text = NetworkManager.Instance.localPlayerUID;
            remotePlayerID.text = NetworkManager.Instance.remotePlayerUID;

            // For the guest, the board is turned half a turn about z and placed at (0, 5.4, 0);
            // otherwise it keeps its scene placement.
            if (NetworkManager.Instance.IsGuestPlayer)
            {
                Vector3 newPos = new Vector3(0, 5.4f, 0);

                Vector3 newAngle = new Vector3(0, 0, 180);

                ObjectManagerGPS.Instance.Board.transform.eulerAngles = newAngle;

                ObjectManagerGPS.Instance.Board.transform.position = newPos;
            }
        }

        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
    void Start()
    {
    }


    // Update is called once per frame
    void Update()
    {
        
    }


    /// <summary>
    /// Waits 0.2 s, takes the next card index from SingleCardGeneration, and places that prefab at
    /// the given point with the prefab's own rotation, under the choice card holder.
    /// </summary>
    public IEnumerator SpawnCardOnEmptySpace(Vector3 posToSpawn)
    {
        yield return new WaitForSeconds(0.2f);
        
        int index = SingleCardGeneration.Instance.SpawnSingleCard();

        GameObject cardInstance = Instantiate(ObjectManagerGPS.Instance.cards[index], posToSpawn, ObjectManagerGPS.Instance.cards[index].transform.rotation);
        
        cardInstance.transform.SetParent(ObjectManagerGPS.Instance.choiceCardHolder.transform);
        // Prefabs at index 0 to 3 reach their Spine animation through CardInteractionNormal, while
        // the others carry SkeletonAnimation on the root; either way the new copy's animation
        // speed is set to 1.
        if (index < 4)
        {
            cardInstance.GetComponent<CardInteractionNormal>().skeletonAnimation.timeScale = 1f;
        }
        else
        {
            cardInstance.GetComponent<Spine.Unity.SkeletonAnimation>().timeScale = 1f;
        }
    }
}
