/*
 * Holds lock and open flags for a casket: Unlock only clears isLocked, and Open sets isOpen and
 * turns the lid by lidOpenAngle about its local X axis through MoveTo. Interact is not overridden
 * here.
 */
using UnityEngine;

// Шкатулка: отпирается ключом, потом открывается крышка
public class Chest : Interactable
{
    [Header("Настройки шкатулки")]
    public bool isLocked = true;
    public int requiredKeyID;
    public bool isOpen = false;

    [Header("Крышка")]
    public Transform lid;
    public float lidOpenAngle = -100f;

    public void Unlock()
    {
        isLocked = false;
    }

    public void Open()
    {
        isOpen = true;
        if (lid != null)
        {
            StartCoroutine(MoveTo(lid, lid.localPosition, lid.localRotation * Quaternion.Euler(lidOpenAngle, 0f, 0f)));
        }
    }
}
