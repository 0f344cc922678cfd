using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class Inventory : MonoBehaviour
{
    [Header("Ссылки на UI")]
    public GameObject inventoryPanel;
    public GameObject slotPrefab;
    
    [Header("Настройки инвентаря")]
    public int maxSlots = 6;
    
    [Header("Система выбора предмета")]
    public GameObject selectedBorder;
    
    [Header("Предмет в руке")]
    public Transform handPoint; // Точка, где появляется предмет
    
    /// <summary>
    /// A value of -1 means no slot is selected. Every reader range-checks this index against items
    /// or slots before indexing.
    /// </summary>
    private int selectedSlotIndex = -1;
    /// <summary>
    /// Order matters: removing an item shifts each later item down one slot.
    /// </summary>
    private List<Item> items = new List<Item>();
    private List<GameObject> slots = new List<GameObject>();
    /// <summary>
    /// A clone owned by this component. RemoveHandItem destroys it before any replacement, so at
    /// most one hand model exists.
    /// </summary>
    private GameObject currentHandItem; // Текущий предмет в руке

    public List<Item> GetAllItems()
    {
        // Returns a copy, so callers can iterate or modify it without changing the inventory. The
        // Item references inside are shared.
        return new List<Item>(items);
    }

    // Метод для полной очистки инвентаря
    public void ClearInventory()
    {
        items.Clear();
        RemoveHandItem(); // Убираем предмет из руки
        // The selection is dropped so no stale index points past the now-empty list.
        selectedSlotIndex = -1;
        UpdateSelectedBorder();
        UpdateInventoryUI();
    }

    // Метод для добавления предмета по данным
    public void AddItemByData(ItemData itemData)
    {
        // Создаем временный объект предмета
        GameObject tempObject = new GameObject("TempItem");
        // Only the data fields are copied. itemIcon, itemModel and itemScale keep the component
        // defaults, so this item has no icon or hand model unless they are set later.
        Item newItem = tempObject.AddComponent<Item>();
        newItem.itemID = itemData.itemID;
        newItem.itemName = itemData.itemName;
        newItem.isKey = itemData.isKey;
        newItem.canBePickedUp = true;
        
        // On a full inventory AddItem returns false and the item is not stored.
        AddItem(newItem);
        
        // Прячем временный объект: на нём остаётся добавленный предмет
        tempObject.SetActive(false);
    }

    void Start()
    {
        // Slots are built first, so the UpdateInventoryUI call inside, and later border moves,
        // have targets. The panel then starts hidden.
        CreateInventorySlots();
        
        if (inventoryPanel != null)
        {
            inventoryPanel.SetActive(false);
        }
        
        // A border is generated in code only when none was assigned in the Inspector.
        if (selectedBorder == null)
        {
            CreateSelectedBorder();
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.I))
        {
            ToggleInventory();
        }
        
        // This runs every frame, whether or not the panel is open.
        HandleSlotSelection();
    }

    private void HandleSlotSelection()
    {
        // Выбор слота по клавишам 1-6
        for (int i = 1; i <= maxSlots; i++)
        {
            // Alpha1 to Alpha9 follow Alpha0 in order, so i = 3 maps to Alpha3 and selects index
            // 2. The return handles at most one key per frame, the lowest-numbered one pressed.
            if (Input.GetKeyDown(KeyCode.Alpha0 + i))
            {
                SelectSlot(i - 1);
                return;
            }
        }
    }

    /// <summary>
    /// Picking the already-selected slot deselects it. Picking a slot that holds an item selects
    /// it, spawns its model and closes the panel. Picking an empty slot clears the selection.
    /// Example: with 2 items, pressing 5 calls SelectSlot(4), which fails the range check and
    /// deselects.
    /// </summary>
    public void SelectSlot(int slotIndex)
    {
        if (selectedSlotIndex == slotIndex)
        {
            // Убираем выбор и предмет из руки
            selectedSlotIndex = -1;
            UpdateSelectedBorder();
            RemoveHandItem();
        }
        else
        {
            // Выбираем новый слот
            if (slotIndex >= 0 && slotIndex < items.Count)
            {
                selectedSlotIndex = slotIndex;
                UpdateSelectedBorder();
                
                // Показываем предмет в руке
                ShowItemInHand(items[selectedSlotIndex]);
                
                // This acts only if the panel is open, and it re-locks the cursor for play.
                CloseInventory();
            }
            else
            {
                selectedSlotIndex = -1;
                UpdateSelectedBorder();
                RemoveHandItem();
            }
        }
    }

    // Показ предмета в руке
    private void ShowItemInHand(Item item)
    {
        // Убираем старый предмет
        RemoveHandItem();
        
        // Создаем новый предмет в руке
        if (item.itemModel != null && handPoint != null)
        {
            // Parenting to handPoint with zero local position and rotation makes the model follow
            // the hand point exactly. Without a model or hand point nothing is shown, but the
            // selection still stands.
            currentHandItem = Instantiate(item.itemModel, handPoint);
            currentHandItem.transform.localPosition = Vector3.zero;
            currentHandItem.transform.localRotation = Quaternion.identity;
            
            // Активируем предмет
            currentHandItem.SetActive(true);
            
            // Настраиваем масштаб
            if (item.itemScale != Vector3.one)
            {
                // A scale of exactly one keeps the prefab's own scale; any other value replaces
                // it.
                currentHandItem.transform.localScale = item.itemScale;
            }
        }
    }

    // Убрать предмет из руки
    private void RemoveHandItem()
    {
        if (currentHandItem != null)
        {
            // Destroy happens at the end of the frame. Clearing the reference at once lets a new
            // model be assigned in the same frame.
            Destroy(currentHandItem);
            currentHandItem = null;
        }
    }

    // Метод для возврата выбранного предмета в инвентарь
    public void ReturnSelectedItemToInventory()
    {
        // Only the hand model and the selection are cleared; the item stays in its place in the
        // list.
        RemoveHandItem();
        selectedSlotIndex = -1;
        UpdateSelectedBorder();
    }

    // Метод для удаления выбранного предмета
    public void RemoveSelectedItem()
    {
        if (selectedSlotIndex >= 0 && selectedSlotIndex < items.Count)
        {
            // Every later item moves one slot left. The selection is cleared rather than shifted,
            // and the UI is redrawn to match.
            items.RemoveAt(selectedSlotIndex);
            RemoveHandItem();
            selectedSlotIndex = -1;
            UpdateSelectedBorder();
            UpdateInventoryUI();
        }
    }

    // Получить выбранный предмет
    public Item GetSelectedItem()
    {
        if (selectedSlotIndex >= 0 && selectedSlotIndex < items.Count)
        {
            return items[selectedSlotIndex];
        }
        return null;
    }

    private void UpdateSelectedBorder()
    {
        if (selectedBorder == null) return;
        
        // The border is reparented into the chosen slot so it follows that slot's layout. A zero
        // local position centres it on the slot's pivot.
        if (selectedSlotIndex >= 0 && selectedSlotIndex < slots.Count)
        {
            // Перемещаем границу к выбранному слоту
            selectedBorder.transform.SetParent(slots[selectedSlotIndex].transform);
            selectedBorder.transform.localPosition = Vector3.zero;
            selectedBorder.SetActive(true);
        }
        else
        {
            selectedBorder.SetActive(false);
        }
    }

    private void CreateSelectedBorder()
    {
        // This fallback border is a 90x90 semi-transparent yellow Image parented to this object.
        // It becomes visible only when UpdateSelectedBorder moves it under a slot.
        GameObject border = new GameObject("SelectedBorder");
        border.transform.SetParent(transform);
        
        Image borderImage = border.AddComponent<Image>();
        borderImage.color = new Color(1, 1, 0, 0.8f);
        
        RectTransform borderRect = border.GetComponent<RectTransform>();
        borderRect.sizeDelta = new Vector2(90, 90);
        
        selectedBorder = border;
        selectedBorder.SetActive(false);
    }

    private void CreateInventorySlots()
    {
        // Without a panel or prefab no slots exist, so later UI and border updates do nothing.
        if (inventoryPanel == null || slotPrefab == null)
        {
            Debug.LogError("InventoryPanel или SlotPrefab не назначены!");
            return;
        }

        // Очищаем старые слоты
        foreach (Transform child in inventoryPanel.transform)
        {
            // Existing children are destroyed so repeated calls don't stack slots.
            Destroy(child.gameObject);
        }
        slots.Clear();

        // Создаем новые слоты
        for (int i = 0; i < maxSlots; i++)
        {
            GameObject slot = Instantiate(slotPrefab, inventoryPanel.transform);
            slot.name = "Slot_" + i;
            
            Button slotButton = slot.GetComponent<Button>();
            if (slotButton == null)
            {
                slotButton = slot.AddComponent<Button>();
            }
            
            // Copying i into a local gives each closure its own index. Capturing the for variable
            // itself would leave every button with its final value.
            int slotIndex = i;
            slotButton.onClick.AddListener(() => 
            {
                SelectSlot(slotIndex);
            });
            
            AddTooltipToSlot(slot);
            
            slots.Add(slot);
        }
        
        UpdateInventoryUI();
    }

    private void AddTooltipToSlot(GameObject slot)
    {
        // The label sits above the slot: anchored to the top edge, pivot at its bottom, raised 10
        // units, sized 100x30.
        GameObject tooltip = new GameObject("Tooltip");
        tooltip.transform.SetParent(slot.transform);
        
        TextMeshProUGUI tooltipText = tooltip.AddComponent<TextMeshProUGUI>();
        tooltipText.fontSize = 14;
        tooltipText.color = Color.white;
        tooltipText.alignment = TextAlignmentOptions.Bottom;
        
        RectTransform tooltipRect = tooltip.GetComponent<RectTransform>();
        tooltipRect.anchorMin = new Vector2(0, 1);
        tooltipRect.anchorMax = new Vector2(1, 1);
        tooltipRect.pivot = new Vector2(0.5f, 0);
        tooltipRect.anchoredPosition = new Vector2(0, 10);
        tooltipRect.sizeDelta = new Vector2(100, 30);
        
        // It stays hidden until the slot's TooltipHandler shows it on hover.
        tooltip.SetActive(false);
        
        // Сохраняем tooltip и tooltipText отдельно
        TooltipHandler tooltipHandler = slot.AddComponent<TooltipHandler>();
        tooltipHandler.tooltip = tooltip;
        tooltipHandler.tooltipText = tooltipText;
    }

    public bool AddItem(Item newItem)
    {
        // Capacity counts items. With maxSlots 6, the seventh add returns false and changes
        // nothing.
        if (items.Count >= maxSlots)
        {
            Debug.Log("Инвентарь полон!");
            return false;
        }
        
        items.Add(newItem);
        UpdateInventoryUI();
        return true;
    }

    public bool HasItemByID(int itemID)
    {
        foreach (Item item in items)
        {
            if (item.itemID == itemID)
                return true;
        }
        return false;
    }

    public bool HasKey(int keyID)
    {
        foreach (Item item in items)
        {
            // Only items flagged as keys count, so a non-key with the same ID doesn't match.
            if (item.isKey && item.itemID == keyID)
                return true;
        }
        return false;
    }

    private void UpdateInventoryUI()
    {
        for (int i = 0; i < slots.Count; i++)
        {
            GameObject slot = slots[i];
            Image slotImage = slot.GetComponent<Image>();
            
            // A slot whose root has no Image is skipped entirely, including its tooltip text.
            if (slotImage == null) continue;
            
            // Находим TooltipHandler для слота
            TooltipHandler tooltipHandler = slot.GetComponent<TooltipHandler>();
            
            // Filled slots show their icon at full opacity. Empty slots get no sprite and 0.3
            // alpha, so after a removal the trailing slot fades.
            if (i < items.Count)
            {
                slotImage.sprite = items[i].itemIcon;
                slotImage.color = Color.white;
                
                // Обновляем текст в tooltipText
                if (tooltipHandler != null && tooltipHandler.tooltipText != null)
                {
                    tooltipHandler.tooltipText.text = items[i].itemName;
                }
            }
            else
            {
                slotImage.sprite = null;
                slotImage.color = new Color(1, 1, 1, 0.3f);
                
                // Очищаем текст
                if (tooltipHandler != null && tooltipHandler.tooltipText != null)
                {
                    tooltipHandler.tooltipText.text = "";
                }
            }
        }
    }

    private void ToggleInventory()
    {
        if (inventoryPanel != null)
        {
            bool isActive = inventoryPanel.activeSelf;
            inventoryPanel.SetActive(!isActive);
            
            // Opening frees and shows the cursor and refreshes the slots; closing locks and hides
            // it again.
            if (!isActive)
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
                UpdateInventoryUI(); // Обновляем при открытии
            }
            else
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
        }
    }

    private void CloseInventory()
    {
        if (inventoryPanel != null && inventoryPanel.activeSelf)
        {
            inventoryPanel.SetActive(false);
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }
}
