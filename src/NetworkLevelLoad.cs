using UnityEngine;

// Rides on "WifiNetwork" into the Wi-Fi room scene ("MultiRoom"), which uses it; the lobby needs no member.
[System.Serializable]
public class NetworkLevelLoad : MonoBehaviour { }
