/*
 * Slides the object slideDistance along its own forward direction from the position saved in
 * Start, alternating between out and back on each Interact. With the default 0.4, each opening
 * moves it 0.4 units.
 */
using UnityEngine;

public class Drawer : Interactable
{
    [Header("Настройки ящика")]
    public bool isOpen = false;
    public float slideDistance = 0.4f;

    private Vector3 closedPosition;

    void Start()
    {
        closedPosition = transform.localPosition;
    }

    // Выдвигает ящик, в следующий раз задвигает обратно
    public override void Interact()
    {
        isOpen = !isOpen;
        Vector3 targetPosition = isOpen ? closedPosition + transform.localRotation * Vector3.forward * slideDistance : closedPosition;
        StartCoroutine(MoveTo(transform, targetPosition, transform.localRotation));
    }
}
