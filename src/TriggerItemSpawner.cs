/*
 * The first Interact activates itemToSpawn, clears isInteractable and sends a notification; later
 * calls return at the isInteractable check. GetInteractionText returns the same text before and
 * after use.
 */
using UnityEngine;

// Рычаг или кнопка: один раз показывает спрятанный предмет
public class TriggerItemSpawner : Interactable
{
    [Header("Настройки спавна")]
    public GameObject itemToSpawn;
    public string interactionText = "[E] Потянуть рычаг";

    public string GetInteractionText()
    {
        return interactionText;
    }

    public override void Interact()
    {
        if (!isInteractable)
        {
            return;
        }

        if (itemToSpawn != null)
        {
            itemToSpawn.SetActive(true);
        }
        isInteractable = false;
        ShowNotification("Где-то рядом что-то появилось");
    }
}
