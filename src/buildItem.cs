/*
 * Build item asset with vert_build and hor_build objects and ghost sprites.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Items/build Item", fileName = "new build Item")]
public class buildItem : Item
{
    public GameObject vert_build, hor_build;
    public Sprite ghost_vert_build, ghost_hor_build;
}
