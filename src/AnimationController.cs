using System.Collections;
using UnityEngine;

public class AnimationController : MonoBehaviour
{
    public Animator anim;
    public static UnityEngine.Events.UnityAction interact; //Обьявление интерфейсной функции, нужна для других скриптов
    public UnityEngine.Events.UnityAction die;
    public Vector2 debug_vec; //Отладочная переменная, поможет посмотреть в аниматоре какие параметры переходят в какие
    public Vector2 lastDir;

    [SerializeField] private bool zero_p;

    public bool stop;

    public void SetAnimMove(Vector2 direction) //Тут то, что будет занимать основное время и вычисления, расчёт анимации
    {
        // While stop is set, the animator keeps its last x and y values.
        if (stop) return;

        if (direction.magnitude > 0f)
        {
            debug_vec = new Vector2(direction.x, direction.y);
        }
        else
        {
            // debug_vec still holds the previous direction here, so when idle the character keeps
            // facing the way it last moved.
            setLastDir();
            debug_vec = lastDir;
        }

        _SetAnimMove(debug_vec);
    }

    /// <summary>
    /// Snaps to the dominant axis at length 0.05; ties go horizontal, so a zero vector gives
    /// (+0.05, 0).
    /// </summary>
    private void setLastDir()
    {
        if (Mathf.Abs(debug_vec.x) >= Mathf.Abs(debug_vec.y)) //Этот сплошной тест к тому, в какую сторону будет направленно "по умлочанию" осуществляется значение x - по пм x, 
        // y - по пм y - если x и y = 0, то направление будет, значит: да, x = 0, y = 0, но условие только для x = 0, так что всё равно направление будет в сторону y
        {
            if (debug_vec.x >= 0)
            {
                lastDir = new Vector2(+0.05f, 0);
            }
            else
            {
                lastDir = new Vector2(-0.05f, 0);
            }
        }
        else
        {
            if (debug_vec.y >= 0)
            {
                lastDir = new Vector2(0, 0.05f);
            }
            else
            {
                lastDir = new Vector2(0, -0.05f);
            }
        }
    }

    private void _SetAnimMove(Vector2 vec)
    {
        Vector2 modified = vec;

        if (!zero_p)
        {
            // Without zero_p only the dominant axis is kept, with ties favouring x: (0.6, 0.8)
            // becomes (0, 0.8).
            if (Mathf.Abs(vec.x) >= Mathf.Abs(vec.y))
            {
                modified = new Vector2(vec.x, 0);
            }
            else
            {
                modified = new Vector2(0, vec.y);
            }
        }
        else
        {
            // With zero_p both branches pass the vector through unchanged.
            if (Mathf.Abs(vec.x) >= Mathf.Abs(vec.y))
            {
                modified = new Vector2(vec.x, vec.y);
            }
            else
            {
                modified = new Vector2(vec.x, vec.y);
            }
        }

        //Закинуло в аниматик
        anim.SetFloat("x", modified.x);
        anim.SetFloat("y", modified.y);
    }

    public void Interact(float time)
    {
        // Ignores calls while an interaction is already running.
        if (!anim.GetBool("interact"))
        {
            StartCoroutine(StartInteract(time));
        }
    }

    IEnumerator StartInteract(float time)
    {
        // Needs a PlayerMove on the parent; movement stays locked for the given seconds.
        transform.parent.GetComponent<PlayerMove>().enabled = false; //лочимся
        anim.SetBool("interact", true);

        //В это время мы можем, например, чинить что-то, делать ещё что-то, инвентарь и прочее
        yield return new WaitForSeconds(time);

        transform.parent.GetComponent<PlayerMove>().enabled = true; //разлочимся
        anim.SetBool("interact", false);
    }

    public void DieAction()
    {
        // Throws if die has no subscribers.
        die.Invoke();
    }

    public void InteractEnd()
    {
    }

    public void Shoot(bool shooting)
    {
        anim.SetBool("shoot", shooting);
    }
}
