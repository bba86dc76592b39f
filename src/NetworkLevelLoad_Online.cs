using UnityEngine;

// Rides on "OnlineNetwork" into the online room scene ("MultiRoomOnline"), which uses it; the lobby needs no member.
[System.Serializable]
public class NetworkLevelLoad_Online : MonoBehaviour { }
