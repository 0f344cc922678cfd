/*
 * Holds an item's inventory data and hand-model settings. Highlight tints its own Renderer yellow,
 * and Unhighlight restores the color cached in Start.
 */
using UnityEngine;

public class Item : MonoBehaviour
{
    public int itemID;
    [Header("Информация о предмете")]
    public string itemName = "Предмет";
    public Sprite itemIcon;
    public bool canBePickedUp = true;
    
    [Header("Модель в руке")]
    public GameObject itemModel; // Модель предмета для показа в руке
    
    [Header("Для ключей")]
    public bool isKey;

    public Vector3 itemScale = Vector3.one;
    [Header("Настройки подсветки")]
    private Renderer itemRenderer;
    private Color originalColor;

    void Start()
    {
        itemRenderer = GetComponent<Renderer>();
        if (itemRenderer != null)
        {
            // Reading material gives this object its own instance, so tinting affects only this
            // item.
            originalColor = itemRenderer.material.color;
        }
    }
    
    public void Highlight()
    {
        if (itemRenderer != null)
        {
            itemRenderer.material.color = Color.yellow;
        }
    }

    public void Unhighlight()
    {
        if (itemRenderer != null)
        {
            itemRenderer.material.color = originalColor;
        }
    }
}
