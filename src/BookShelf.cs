/*
 * Accepts the book selected in the inventory. When the shelf is empty and the selected item's ID
 * equals bookItemID, it removes that item, shows bookOnShelf and notifies the player. A filled
 * shelf ignores Interact, and a wrong or missing selection only gets a hint.
 */
using UnityEngine;

public class BookShelf : Interactable
{
    [Header("Книга для полки")]
    public int bookItemID;
    public GameObject bookOnShelf; // Книга на полке, появляется, когда её поставят

    private bool hasBook = false;

    // Можно поставить, пока в инвентаре выбрана нужная книга, а полка пуста
    public bool CanPlaceBook()
    {
        Item selectedItem = FindObjectOfType<Inventory>().GetSelectedItem();
        return !hasBook && selectedItem != null && selectedItem.itemID == bookItemID;
    }

    public override void Interact()
    {
        if (hasBook)
        {
            return;
        }

        if (!CanPlaceBook())
        {
            ShowNotification("Нужна книга для полки! Выберите её в инвентаре (I) и нажмите E");
            return;
        }

        FindObjectOfType<Inventory>().RemoveSelectedItem();
        hasBook = true;
        if (bookOnShelf != null)
        {
            bookOnShelf.SetActive(true);
        }
        ShowNotification("Книга поставлена на полку");
    }
}
