/*
 * Keeps lock and open flags: Unlock only clears isLocked, and Open sets isOpen and rotates the
 * hatch by hatchOpenAngle about its local Z axis through MoveTo. Interact is not overridden here.
 */
using UnityEngine;

// Люк в полу: вскрывается ломом, потом открывается крышка люка
public class Trapdoor : Interactable
{
    [Header("Настройки люка")]
    public bool isLocked = true;
    public int requiredKeyID; // ID лома
    public bool isOpen = false;

    [Header("Крышка люка")]
    public Transform hatch;
    public float hatchOpenAngle = 110f;

    public void Unlock()
    {
        isLocked = false;
    }

    public void Open()
    {
        isOpen = true;
        if (hatch != null)
        {
            StartCoroutine(MoveTo(hatch, hatch.localPosition, hatch.localRotation * Quaternion.Euler(0f, 0f, hatchOpenAngle)));
        }
    }
}
