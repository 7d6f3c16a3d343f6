/*
 * String constants naming lock kinds and lock types, grouped in two structs.
 */
using UnityEngine;

internal struct LockKind {
	
	public const string Stones = "Stones";
	public const string Lava = "Lava";
}

internal struct LockType {
	
	public const string SingleKey = "Padlock";
	public const string MultiKey = "Flood";
}
