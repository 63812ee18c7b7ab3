/*
 * Serializable per-ship record in TSCommons.spaceships; powerupType picks the ship's powerup slot.
 */
using System;
using UnityEngine;

[Serializable]
public class TSSpaceship
{
	public int shootType;
	public int powerupType;
	public int price;
}
