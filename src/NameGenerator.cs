/*
 * Builds a random name from one of ten first names and an uppercase initial from A to Z, e.g. "Sam
 * K.".
 */
using UnityEngine;

public static class NameGenerator
{
	static readonly string[] Names = { "Alex", "Sam", "Jordan", "Taylor", "Casey", "Morgan", "Riley", "Jamie", "Chris", "Pat" };

	public static string GenerateName()
	{
		return Names[Random.Range(0, Names.Length)] + " " + (char)('A' + Random.Range(0, 26)) + ".";
	}
}
