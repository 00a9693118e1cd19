using UnityEngine;

/// <summary>
/// def is the zero value, so an unset ItemType is def.
/// </summary>
public enum ItemType { def, head, body, pants, backpack, shield, rifle, pistol, melee, food}
public enum animType { bodyskin, head,body,pants,backpack,hand,vest }
