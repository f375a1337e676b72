/*
 * Glides a lobby camera toward the transform of whichever room currentRoom selects, and reloads
 * scene 0 when no GameData object exists.
 */
using UnityEngine;
using System;

[Serializable]
public class LobbyHandler : MonoBehaviour{
  public Transform lobbyCamera;
  public Transform[] Rooms;
  public int currentRoom;
  public Transform SpawnLocation;
  public CurrentGameData gd;
  public void Awake(){
    if(GameObject.Find("GameData") == null){
      // gd stays null on this path.
      Application.LoadLevel(0);
    }else{
      gd = (CurrentGameData) GameObject.Find("GameData").GetComponent(typeof(CurrentGameData));
    }
  }
  public void Update(){
    // Each frame closes about 5 * deltaTime of the remaining gap, and currentRoom must be a valid
    // index into Rooms.
    lobbyCamera.position = Vector3.Lerp(lobbyCamera.position,Rooms[currentRoom].position, Time.deltaTime * 5);
    lobbyCamera.rotation = Quaternion.Lerp(lobbyCamera.rotation,Rooms[currentRoom].rotation, Time.deltaTime * 5);
  }
}
