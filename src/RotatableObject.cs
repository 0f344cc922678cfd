/*
 * Each Interact turns the object by rotationStep, 90 degrees about Y by default, so four uses
 * bring it back to where it started.
 */
using UnityEngine;

public class RotatableObject : Interactable
{
    [Header("Поворот")]
    public Vector3 rotationStep = new Vector3(0f, 90f, 0f);

    public string GetInteractionText()
    {
        return "[E] Повернуть";
    }

    public override void Interact()
    {
        transform.Rotate(rotationStep);
    }
}
