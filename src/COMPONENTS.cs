/*
 * Holds the player object that AngryTo finds with FindObjectOfType.
 */
using UnityEngine;

public class COMPONENTS : MonoBehaviour
{
    public GameObject player;
}
