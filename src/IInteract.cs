/*
 * Contract for objects that can be enabled, interacted with and released.
 */
using UnityEngine;

public interface IInteract
{

    bool isEnabled();
    void Interact(object p);
    void DisInteract();
}
