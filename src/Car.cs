/*
 * Holds a car's shop data: its price, display name and upgradeable features with min and max
 * bounds.
 */
using System;
using UnityEngine;

public class Car : MonoBehaviour
{
	[Serializable]
	public struct Feature
	{
		public string name;
		public int min;
		public int max;
	}

	public Feature[] upgrades;
	public int price;
	public string nameInShop = "Unnamed";
}
