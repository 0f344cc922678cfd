/*
 * Interact shows noteText as a notification, passing readDuration (5 by default) as its duration.
 */
using UnityEngine;

public class Note : Interactable
{
    [Header("Текст записки")]
    public string noteText = "";
    public float readDuration = 5f;

    public override void Interact()
    {
        ShowNotification(noteText, readDuration);
    }
}
