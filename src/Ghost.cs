/*
 * The item whose ID is fearedItemID makes the ghost destroy its own object. It also removes
 * whatever item is selected in the inventory, not the passed item itself. Any other item only
 * produces a notification.
 */
using UnityEngine;

public class Ghost : Interactable
{
    [Header("Чего боится привидение")]
    public int fearedItemID;

    // Игрок кликнул по привидению выбранным предметом
    public void UseItem(Item item)
    {
        if (item.itemID == fearedItemID)
        {
            FindObjectOfType<Inventory>().RemoveSelectedItem();
            ShowNotification($"Привидение испугалось предмета '{item.itemName}' и исчезло!");
            Destroy(gameObject);
        }
        else
        {
            ShowNotification($"Предмет '{item.itemName}' не помогает против привидения");
        }
    }
}
