using UnityEngine;

/// <summary>
/// Player stats. Every write to player_health that leaves zero or less ends the game, but only
/// the first one does.
/// </summary>
public class PlayerHaracteristics : MonoBehaviour
{
    [SerializeField]
    private int current_health = 100;

    public int player_hungry = 100;
    public int player_water = 100;
    public int player_temperarure = 36;
    public int player_armor;

    private bool is_dead;

    public int player_health
    {
        get => current_health;
        set
        {
            current_health = value;
            if (current_health <= 0)
            {
                Die();
            }
        }
    }

    public void TakeDamage(int damage)
    {
        // Armor soaks damage and never heals: damage 10 with armor 4 gives 6, with armor 12 gives 0.
        player_health -= Mathf.Clamp(damage - player_armor, 0, damage);
    }

    private void Die()
    {
        // GameOver sets its instance in Start, so without one the next hit tries again.
        if (is_dead || GameOver.instance == null)
        {
            return;
        }
        is_dead = true;
        GameOver.GameOverInstance();
    }
}
