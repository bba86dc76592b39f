/*
 * An empty component that CarGameLogic.SetRace destroys on the player's car.
 */
using UnityEngine;

[System.Serializable]
public class CarExternalInput : MonoBehaviour {
}
