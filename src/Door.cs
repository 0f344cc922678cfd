/*
 * Swings the object itself by openAngle about its local Y axis, starting from the rotation
 * captured in Start, and back on the next ToggleOpen. Unlock only clears isLocked, and ToggleOpen
 * does not check it.
 */
using UnityEngine;

public class Door : Interactable
{
    [Header("Настройки двери")]
    public bool isLocked = true;
    public int requiredKeyID;
    public bool isOpen = false;
    public float openAngle = 90f;

    private Quaternion closedRotation;

    void Start()
    {
        closedRotation = transform.localRotation;
    }

    public void Unlock()
    {
        isLocked = false;
    }

    // Распахивает или закрывает дверь
    public void ToggleOpen()
    {
        isOpen = !isOpen;
        Quaternion targetRotation = isOpen ? closedRotation * Quaternion.Euler(0f, openAngle, 0f) : closedRotation;
        StartCoroutine(MoveTo(transform, transform.localPosition, targetRotation));
    }
}
