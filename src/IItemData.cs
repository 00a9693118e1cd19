using UnityEngine;

/// <summary>
/// none is the zero value, so an unset ItemType is none.
/// </summary>
public enum ItemType { none, head, body, pants, backpack, shield, rifle, pistol, melee, food}
public enum animType { bodyskin, head,body,pants,backpack,hand,vest }
