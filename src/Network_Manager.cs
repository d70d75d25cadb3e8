/*
 * Drives a simpler name-entry matchmaking screen. The typed name becomes the Photon player name,
 * the client connects and then joins a random two-seat room, creating one when none is open. Text
 * fields show the connection state and the opponent's name, and Update refreshes them every frame
 * alongside the callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class Network_Manager : Photon.PunBehaviour {

	public Text connecionState;
	public GameObject localPlayer;
	public GameObject opponentPlayer;
	public GameObject inputField;
	public GameObject connect_Button;
	public Text inputText;

	/// <summary>
	/// While connected, this runs every frame, so "Searching for player..." can replace the status
	/// text set by callbacks until a second player exists.
	/// </summary>
	void Update()
		{
			if(PhotonNetwork.connectionState==ConnectionState.Connected)
			{
				UpdatePlayerTexts();
			}
			UpdateConnectionState();
		}
	
		public void ConnectToPhoton ()
		{
		
			PhotonNetwork.playerName =inputText.text;
			inputField.SetActive(false);
			localPlayer.SetActive(true);
			if(!PhotonNetwork.connected){
				PhotonNetwork.ConnectUsingSettings("1.0");
			}else{
				PhotonNetwork.JoinRandomRoom();
			}

			connect_Button.SetActive(false);
		}
		
		
		/// <summary>
		/// Both this and OnConnectedToMaster start a random join, so matchmaking begins at
		/// whichever of the two points the connection reaches.
		/// </summary>
		public override void OnJoinedLobby(){

			Debug.Log("Joined lobby: "+PhotonNetwork.lobby.Name);
			PhotonNetwork.JoinRandomRoom();
		}
		public override void OnConnectedToMaster () {

			Debug.Log(" OnConnectedToMaster called ");
			
			PhotonNetwork.JoinRandomRoom();
		}
	
	
		public override void OnPhotonRandomJoinFailed (object[] codeAndMsg) {
			Debug.Log("OnPhotonRandomJoinFailed called");
			RoomOptions roomOP=new RoomOptions();
			roomOP.MaxPlayers=2;
			roomOP.PlayerTtl=0;
			roomOP.PublishUserId=true;
			
			PhotonNetwork.CreateRoom(null,roomOP,null);
		}
	
		/// <summary>
		/// A failed join creates a new room instead of retrying the join.
		/// </summary>
		public override void OnPhotonJoinRoomFailed (object[] codeAndMsg) {
			Debug.Log("OnPhotonJoinFailed called");
			RoomOptions roomOP=new RoomOptions();
			roomOP.MaxPlayers=2;
			roomOP.PlayerTtl=0;
			roomOP.PublishUserId=true;
			PhotonNetwork.CreateRoom(null,roomOP,null);
		}
	
		public override void OnJoinedRoom () {
			Debug.Log("On joinedRoom called");
			if(PhotonNetwork.room.PlayerCount==2)
			{
				// With two players, the next player after the local one is the opponent.
				opponentPlayer.GetComponent<Text>().text=PhotonNetwork.player.GetNext().NickName;
				opponentPlayer.SetActive(true);
				connecionState.text="Lets start the game";
			
			}
			localPlayer.GetComponent<Text>().text =PhotonNetwork.player.NickName;
			
		}
		public override void OnPhotonPlayerConnected (PhotonPlayer newPlayer) {
			if(PhotonNetwork.room.PlayerCount==2)
			{
				opponentPlayer.GetComponent<Text>().text=newPlayer.NickName;
				opponentPlayer.SetActive(true);
				connecionState.text="Lets start the game";
			}
		}
	
		public override void OnFailedToConnectToPhoton (DisconnectCause cause) {
			connecionState.text="not connected due to "+cause;
		}
		
		public override void OnConnectionFail (DisconnectCause cause) {
			connecionState.text="Discoonection due to "+cause;
			Debug.Log("Disconnected due to: "+cause);
		
		}
		/// <summary>
		/// Writes the detailed state name only while Connecting; other states leave the text as
		/// callbacks set it.
		/// </summary>
		void UpdateConnectionState()
		{

			if (PhotonNetwork.connectionState == ConnectionState.Connecting){
				connecionState.text=PhotonNetwork.connectionStateDetailed.ToString();
			}
			
		}
		void UpdatePlayerTexts()
		{
			 // Null while the local player is alone in the room.
			 PhotonPlayer RemorePlayer=PhotonNetwork.player.GetNext();

			if(RemorePlayer!=null)
			{
				opponentPlayer.GetComponent<Text>().text=RemorePlayer.NickName;
			}
			else
			{
				connecionState.text="Searching for player...";
				opponentPlayer.SetActive(true);
				opponentPlayer.GetComponent<Text>().text="waiting for opponent";

			}
		 		
		}
		
}
