/*
 * Shared tag names and a layer index, where 4 is Unity's built-in Water layer.
 */
using UnityEngine;

public class Tags : MonoBehaviour
{
    public const string GameController = "GameController";
	public const string Player = "Player";
    public const string NPC = "NPC";

    public const int LayerWater = 4;
}
