/*
 * Fades any sprite that touches or enters this object to the given alpha, and makes it fully
 * opaque again when it leaves. Both the collision and trigger callbacks do this. The colour is set
 * to white, so any tint on the sprite is lost.
 */
using UnityEngine;

public class FieldOfView : MonoBehaviour
{

    [SerializeField]
    private float alpha = 0.15f;
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if(collision.gameObject.TryGetComponent(out SpriteRenderer _sp))
        {
            _sp.color = new Color(1, 1, 1, alpha);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.TryGetComponent(out SpriteRenderer _sp))
        {
            _sp.color = new Color(1, 1, 1, alpha);
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.TryGetComponent(out SpriteRenderer _sp))
        {
            _sp.color = new Color(1, 1, 1, 1);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.TryGetComponent(out SpriteRenderer _sp))
        {
            _sp.color = new Color(1, 1, 1, 1);
        }
    }

}
