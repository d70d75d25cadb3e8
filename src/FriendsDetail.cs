/*
 * Per-row store of one friend's id, name and picture, and the UI parts that FBFriendsManager
 * updates.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendsDetail : MonoBehaviour {

   public string userId;
   public string name;
   public Sprite userPic;
   public Image statusImg;
   public Image requestImg;
   public Text requestStatus;
    public Text requestStatusShadow;
}
