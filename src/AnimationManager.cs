using UnityEngine;

/// <summary>
/// Dresses the character. Its children are groups named after animType (head, body, pants,
/// backpack, hand, vest), and each group holds pieces named after their item assets. Only one
/// piece per group is on at a time.
/// </summary>
public class AnimationManager : MonoBehaviour
{
    /// <summary>
    /// Turns on the piece with this name and turns off the rest of its group. A name with no piece
    /// does nothing.
    /// </summary>
    public void SetClothByName(string name)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform group = transform.GetChild(i);
            for (int j = 0; j < group.childCount; j++)
            {
                if (group.GetChild(j).name == name)
                {
                    for (int k = 0; k < group.childCount; k++)
                    {
                        group.GetChild(k).gameObject.SetActive(k == j);
                    }
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Turns off every piece of the group that this item type dresses. Weapons share the hand
    /// group, and a shield is worn as the vest.
    /// </summary>
    public void ClearClothByType(ItemType type)
    {
        string group_name = GetGroupName(type);
        Transform group = group_name == null ? null : transform.Find(group_name);
        if (group == null)
        {
            return;
        }
        for (int j = 0; j < group.childCount; j++)
        {
            group.GetChild(j).gameObject.SetActive(false);
        }
    }

    private string GetGroupName(ItemType type)
    {
        switch (type)
        {
            case ItemType.head: return animType.head.ToString();
            case ItemType.body: return animType.body.ToString();
            case ItemType.pants: return animType.pants.ToString();
            case ItemType.backpack: return animType.backpack.ToString();
            case ItemType.shield: return animType.vest.ToString();
            case ItemType.rifle:
            case ItemType.pistol:
            case ItemType.melee: return animType.hand.ToString();
            default: return null;
        }
    }
}
