/*
 * Opens only when the inventory's selected item is a key whose ID equals requiredKeyID. The key is
 * then removed, isOpen is set and the door swings doorOpenAngle about its local Y axis through
 * MoveTo. Once the safe is open, Interact returns at once, and CanInteract reports whether it is
 * still closed.
 */
using UnityEngine;

public class Safe : Interactable
{
    [Header("Настройки сейфа")]
    public int requiredKeyID;
    public bool isOpen = false;

    [Header("Дверца сейфа")]
    public Transform safeDoor;
    public float doorOpenAngle = -90f;

    public bool CanInteract()
    {
        return !isOpen;
    }

    public override void Interact()
    {
        if (isOpen)
        {
            return;
        }

        Inventory inventory = FindObjectOfType<Inventory>();
        Item selectedItem = inventory.GetSelectedItem();
        // Requires isKey as well, so a non-key item with the same ID is refused.
        if (selectedItem != null && selectedItem.isKey && selectedItem.itemID == requiredKeyID)
        {
            // Ключ остаётся в замке
            inventory.RemoveSelectedItem();
            isOpen = true;
            if (safeDoor != null)
            {
                StartCoroutine(MoveTo(safeDoor, safeDoor.localPosition, safeDoor.localRotation * Quaternion.Euler(0f, doorOpenAngle, 0f)));
            }
            ShowNotification($"Сейф открыт с помощью {selectedItem.itemName}");
        }
        else
        {
            ShowNotification("Сейф заперт! Выберите ключ в инвентаре (I) и нажмите E");
        }
    }
}
