/*
 * Runs the player's look-and-interact loop. Each frame a ray from the player's camera picks the
 * nearest collider within interactionRange, and the first qualifying interactable component on it
 * is highlighted and described in the prompt label. Pressing the interact key then acts on
 * whatever is selected. Selections live in the current* fields: the Handle*Highlight methods set
 * them, ClearHighlight empties them and TryInteract reads them. Locked doors, chests and trapdoors
 * open by matching the inventory's selected key, and a left click on a ghost hands it the selected
 * item; short messages go through ShowNotification and are hidden by a countdown in Update.
 */
using UnityEngine;
using TMPro;

public class PlayerInteraction : MonoBehaviour
{
    [Header("Ссылки на UI")]
    public TextMeshProUGUI interactionText;
    public TextMeshProUGUI notificationText;

    [Header("Ссылки на другие системы")]
    public Inventory inventory;

    [Header("Настройки взаимодействия")]
    public float interactionRange = 3f;
    /// <summary>
    /// Polled with GetKeyDown, so holding the key acts once per press, not once per frame.
    /// </summary>
    public KeyCode interactKey = KeyCode.E;
    public KeyCode inventoryKey = KeyCode.I;
    /// <summary>
    /// Seconds a notification stays visible when ShowNotification gets a duration of zero or less.
    /// Every call in this class passes -1 or nothing, so all of them use this value.
    /// </summary>
    public float defaultNotificationDuration = 2f;

    private Camera playerCamera;
    /// <summary>
    /// Current selection, one field per interactable type. The Handle*Highlight methods set these,
    /// ClearHighlight nulls all of them, and TryInteract acts on the first non-null one in its own
    /// order.
    /// </summary>
    private Item currentItem;
    private Door currentDoor;
    /// <summary>
    /// Set while a ghost is under the crosshair; Update allows the left-click item use only while
    /// this is non-null.
    /// </summary>
    private Ghost currentGhost;
    private Chest currentChest;
    private Trapdoor currentTrapdoor;
    /// <summary>
    /// Seconds left before the notification label is hidden. It is positive only after
    /// ShowNotification has written to an assigned label.
    /// </summary>
    private float notificationTimer;
    private Drawer currentDrawer;

    private Note currentNote;

    private BookShelf currentBookShelf;

    private Safe currentSafe;

    private DoorNextLevel currentDoorNextLevel;

    private RotatableObject currentRotatable;

    private TriggerItemSpawner currentTriggerSpawner;

    private PianoPuzzle currentPiano;

    /// <summary>
    /// Collider hit on the most recent frame whose ray hit something; a change triggers
    /// ClearHighlight. It is left untouched on frames with no hit.
    /// </summary>
    private Collider lastHitCollider;

    void Start()
    {
        // GetComponentInChildren also checks this GameObject itself. The found camera's position
        // and forward define the interaction ray every frame, so a camera must be present before
        // the first Update.
        playerCamera = GetComponentInChildren<Camera>();

        if (inventory == null)
        {
            // An Inventory assigned in the Inspector wins; otherwise the first active one in the
            // scene is used. The pickup, key and ghost paths all dereference it.
            inventory = FindObjectOfType<Inventory>();
        }

        if (interactionText != null)
        {
            // Both labels start hidden; the handlers and ShowNotification enable them when needed.
            interactionText.enabled = false;
        }

        if (notificationText != null)
        {
            notificationText.enabled = false;
        }
    }

    void Update()
    {
        // Selection is refreshed before input is read, so a key press in this frame acts on what
        // the player is looking at now rather than in the previous frame.
        CheckForInteractable();

        if (Input.GetKeyDown(interactKey))
        {
            TryInteract();
        }

        // Кликнуть ЛКМ, пока смотришь на привидение – использовать на нём выделенный в инвентаре предмет.
        if (Input.GetMouseButtonDown(0) && currentGhost != null)
        {
            TryUseSelectedItemOnGhost();
        }

        // Notification countdown: with the default 2 seconds and a 60 fps frame time of about
        // 0.0167 s, the label hides after roughly 120 frames. The timer may end slightly negative,
        // which the > 0 test then ignores.
        if (notificationTimer > 0)
        {
            notificationTimer -= Time.deltaTime;
            if (notificationTimer <= 0 && notificationText != null)
            {
                notificationText.enabled = false;
            }
        }
    }

    void CheckForInteractable()
    {
        // The ray starts at the camera and points where it faces, so the target is whatever lies
        // straight ahead of the view.
        Ray ray = new Ray(playerCamera.transform.position, playerCamera.transform.forward);
        // Editor-only visual aid; it has no effect on the lookup.
        Debug.DrawRay(ray.origin, ray.direction * interactionRange, Color.green);

        RaycastHit hit;
        // Only the nearest collider within range is returned, so an interactable behind a wall or
        // another object is never found.
        if (Physics.Raycast(ray, out hit, interactionRange))
        {
            // Взгляд перешёл на другой объект – сбрасываем всё, что было выбрано раньше
            if (hit.collider != lastHitCollider)
            {
                // Dropping the old selection first means each newly looked-at collider starts from
                // empty fields, so after the switch only the component found on this collider is
                // selected.
                ClearHighlight();
                lastHitCollider = hit.collider;
            }

            // Components are looked up on the hit collider's own GameObject only, in a fixed
            // priority order, and the first match returns. For example, a collider carrying both
            // Door and Chest is always treated as a door.
            Item item = hit.collider.GetComponent<Item>();
            // An Item that cannot be picked up is not selected, and the search continues with the
            // later types.
            if (item != null && item.canBePickedUp)
            {
                HandleItemHighlight(item);
                return;
            }

            Door door = hit.collider.GetComponent<Door>();
            if (door != null)
            {
                HandleDoorHighlight(door);
                return;
            }

            Ghost ghost = hit.collider.GetComponent<Ghost>();
            if (ghost != null)
            {
                HandleGhostHighlight(ghost);
                return;
            }

            Chest chest = hit.collider.GetComponent<Chest>();
            if (chest != null)
            {
                HandleChestHighlight(chest);
                return;
            }

            Trapdoor trapdoor = hit.collider.GetComponent<Trapdoor>();
            if (trapdoor != null)
            {
                HandleTrapdoorHighlight(trapdoor);
                return;
            }

            Drawer drawer = hit.collider.GetComponent<Drawer>();
            if (drawer != null)
            {
                HandleDrawerHighlight(drawer);
                return;
            }

            Note note = hit.collider.GetComponent<Note>();
            if (note != null)
            {
                HandleNoteHighlight(note);
                return;
            }

            BookShelf bookShelf = hit.collider.GetComponent<BookShelf>();
            if (bookShelf != null)
            {
                HandleBookShelfHighlight(bookShelf);
                return;
            }

            Safe safe = hit.collider.GetComponent<Safe>();
            // A Safe whose CanInteract returns false is skipped, as are DoorNextLevel and
            // TriggerItemSpawner below under their own conditions. Such an object gets no prompt
            // unless a later type on the same object matches.
            if (safe != null && safe.CanInteract())
            {
                HandleSafeHighlight(safe);
                return;
            }

            DoorNextLevel doorNextLevel = hit.collider.GetComponent<DoorNextLevel>();
            if (doorNextLevel != null && doorNextLevel.CanInteract())
            {
                HandleDoorNextLevelHighlight(doorNextLevel);
                return;
            }

            RotatableObject rotatable = hit.collider.GetComponent<RotatableObject>();
            if (rotatable != null)
            {
                HandleRotatableHighlight(rotatable);
                return;
            }

            TriggerItemSpawner triggerSpawner = hit.collider.GetComponent<TriggerItemSpawner>();
            if (triggerSpawner != null && triggerSpawner.isInteractable)
            {
                HandleTriggerSpawnerHighlight(triggerSpawner);
                return;
            }

            PianoPuzzle piano = hit.collider.GetComponent<PianoPuzzle>();
            if (piano != null)
            {
                HandlePianoHighlight(piano);
                return;
            }
        }

        // Reached when nothing is within range or the hit object has no qualifying component. The
        // selection is cleared and the prompt hidden on each such frame.
        ClearHighlight();
    }

    /// <summary>
    /// Shared handler pattern: unhighlight a different object of the same type, drop some other
    /// selections, then select and describe the new target. The prompt is written only when the
    /// target changes, so it is not rebuilt on later frames while the view stays on the same
    /// object.
    /// </summary>
    void HandleItemHighlight(Item item)
    {
        if (currentItem != null && currentItem != item)
        {
            currentItem.Unhighlight();
        }
        if (currentDoor != null)
        {
            currentDoor.Unhighlight();
            currentDoor = null;
        }
        if (currentGhost != null)
        {
            currentGhost = null;
        }
        if (currentChest != null)
        {
            currentChest.Unhighlight();
            currentChest = null;
        }

        // This guard limits Highlight and the text update to once per new target, instead of every
        // frame the item stays in view.
        if (currentItem != item)
        {
            currentItem = item;
            currentItem.Highlight();

            if (interactionText != null)
            {
                interactionText.text = $"[E] Взять {item.itemName}";
                interactionText.enabled = true;
            }
        }
    }

    void HandleDoorHighlight(Door door)
    {
        if (currentDoor != null && currentDoor != door)
        {
            currentDoor.Unhighlight();
        }
        if (currentItem != null)
        {
            currentItem.Unhighlight();
            currentItem = null;
        }
        if (currentGhost != null)
        {
            currentGhost = null;
        }
        if (currentChest != null)
        {
            currentChest.Unhighlight();
            currentChest = null;
        }

        if (currentDoor != door)
        {
            currentDoor = door;
            currentDoor.Highlight();

            if (interactionText != null)
            {
                // Door state is read once here. After E toggles or unlocks the door, the prompt
                // keeps this wording until the view leaves and returns.
                if (door.isLocked)
                {
                    interactionText.text = "[E] Открыть (заперто)";
                }
                else
                {
                    string action = door.isOpen ? "Закрыть" : "Открыть";
                    interactionText.text = $"[E] {action} дверь";
                }
                interactionText.enabled = true;
            }
        }
    }

    /// <summary>
    /// Selecting a ghost switches the prompt to the left-click action, which Update handles
    /// separately from the interact key. E does nothing while only the ghost is selected.
    /// </summary>
    void HandleGhostHighlight(Ghost ghost)
    {
        if (currentItem != null)
        {
            currentItem.Unhighlight();
            currentItem = null;
        }
        if (currentDoor != null)
        {
            currentDoor.Unhighlight();
            currentDoor = null;
        }
        if (currentChest != null)
        {
            currentChest.Unhighlight();
            currentChest = null;
        }

        if (currentGhost != ghost)
        {
            currentGhost = ghost;
            currentGhost.Highlight();

            if (interactionText != null)
            {
                interactionText.text = "[ЛКМ] Использовать предмет";
                interactionText.enabled = true;
            }
        }
    }

    void HandleChestHighlight(Chest chest)
    {
        if (currentChest != null && currentChest != chest)
        {
            currentChest.Unhighlight();
        }
        if (currentItem != null)
        {
            currentItem.Unhighlight();
            currentItem = null;
        }
        if (currentDoor != null)
        {
            currentDoor.Unhighlight();
            currentDoor = null;
        }
        if (currentGhost != null)
        {
            currentGhost = null;
        }

        if (currentChest != chest)
        {
            currentChest = chest;
            currentChest.Highlight();

            if (interactionText != null)
            {
                // Three prompt states in priority order: locked first, then already open, then
                // closed and openable. The open state has no key hint because TryOpenChest does
                // nothing for an open chest.
                if (chest.isLocked)
                {
                    interactionText.text = "[E] Открыть (заперто)";
                }
                else if (chest.isOpen)
                {
                    interactionText.text = "Шкатулка открыта";
                }
                else
                {
                    interactionText.text = "[E] Открыть шкатулку";
                }
                interactionText.enabled = true;
            }
        }
    }

    void HandleTrapdoorHighlight(Trapdoor trapdoor)
    {
        // Сбрасываем подсветку с других объектов
        if (currentTrapdoor != null && currentTrapdoor != trapdoor)
        {
            currentTrapdoor.Unhighlight();
        }
        if (currentItem != null)
        {
            currentItem.Unhighlight();
            currentItem = null;
        }
        if (currentDoor != null)
        {
            currentDoor.Unhighlight();
            currentDoor = null;
        }
        if (currentGhost != null)
        {
            currentGhost = null;
        }
        if (currentChest != null)
        {
            currentChest.Unhighlight();
            currentChest = null;
        }
        if (currentDrawer != null)
        {
            currentDrawer.Unhighlight();
            currentDrawer = null;
        }

        if (currentTrapdoor != trapdoor)
        {
            currentTrapdoor = trapdoor;
            currentTrapdoor.Highlight();

            if (interactionText != null)
            {
                // Same three-state prompt as the chest: locked, open, or closed and unlocked.
                if (trapdoor.isLocked)
                {
                    interactionText.text = "[E] Открыть люк (нужен лом)";
                }
                else if (trapdoor.isOpen)
                {
                    interactionText.text = "Люк открыт";
                }
                else
                {
                    interactionText.text = "[E] Открыть люк";
                }
                interactionText.enabled = true;
            }
        }
    }

    void HandleDrawerHighlight(Drawer drawer)
    {
        // Сбрасываем подсветку с других объектов
        if (currentDrawer != null && currentDrawer != drawer)
        {
            currentDrawer.Unhighlight();
        }
        if (currentItem != null)
        {
            currentItem.Unhighlight();
            currentItem = null;
        }
        if (currentDoor != null)
        {
            currentDoor.Unhighlight();
            currentDoor = null;
        }
        if (currentGhost != null)
        {
            currentGhost = null;
        }
        if (currentChest != null)
        {
            currentChest.Unhighlight();
            currentChest = null;
        }

        if (currentDrawer != drawer)
        {
            currentDrawer = drawer;
            currentDrawer.Highlight();

            if (interactionText != null)
            {
                // The prompt verb follows the drawer's isOpen at the moment it is selected.
                string action = drawer.isOpen ? "Закрыть" : "Открыть";
                interactionText.text = $"[E] {action} ";
                interactionText.enabled = true;
            }
        }
    }

    /// <summary>
    /// Подсвечивание Note
    /// </summary>
    void HandleNoteHighlight(Note note)
    {
        // Reading the note is left to Note.Interact when E is pressed; this only selects it and
        // sets the prompt.
        if (currentNote != null && currentNote != note)
        {
            currentNote.Unhighlight();
        }
        if (currentItem != null)
        {
            currentItem.Unhighlight();
            currentItem = null;
        }
        if (currentDoor != null)
        {
            currentDoor.Unhighlight();
            currentDoor = null;
        }
        if (currentGhost != null)
        {
            currentGhost = null;
        }
        if (currentChest != null)
        {
            currentChest.Unhighlight();
            currentChest = null;
        }
        if (currentDrawer != null)
        {
            currentDrawer.Unhighlight();
            currentDrawer = null;
        }

        if (currentNote != note)
        {
            currentNote = note;
            currentNote.Highlight();

            if (interactionText != null)
            {
                interactionText.text = "[E] Прочитать";
                interactionText.enabled = true;
            }
        }
    }

    void HandleBookShelfHighlight(BookShelf bookShelf)
    {
        if (currentBookShelf != null && currentBookShelf != bookShelf) currentBookShelf.Unhighlight();
        if (currentItem != null) { currentItem.Unhighlight(); currentItem = null; }
        if (currentDoor != null) { currentDoor.Unhighlight(); currentDoor = null; }
        if (currentGhost != null) { currentGhost = null; }
        if (currentChest != null) { currentChest.Unhighlight(); currentChest = null; }
        if (currentDrawer != null) { currentDrawer.Unhighlight(); currentDrawer = null; }
        if (currentNote != null) { currentNote.Unhighlight(); currentNote = null; }

        if (currentBookShelf != bookShelf)
        {
            currentBookShelf = bookShelf;
            currentBookShelf.Highlight();

            if (interactionText != null)
            {
                // CanPlaceBook is evaluated once, when the shelf is selected. The E press still
                // calls BookShelf.Interact whichever prompt is shown.
                if (bookShelf.CanPlaceBook())
                {
                    interactionText.text = "[E] Поставить книгу на полку";
                }
                else
                {
                    interactionText.text = "Нужна книга для полки";
                }
                interactionText.enabled = true;
            }
        }
    }

    void HandleSafeHighlight(Safe safe)
    {
        // Reached only for safes whose CanInteract returned true this frame. The prompt is fixed,
        // and the opening itself is left to Safe.Interact.
        if (currentSafe != null && currentSafe != safe) currentSafe.Unhighlight();
        if (currentItem != null) { currentItem.Unhighlight(); currentItem = null; }
        if (currentDoor != null) { currentDoor.Unhighlight(); currentDoor = null; }
        if (currentGhost != null) { currentGhost = null; }
        if (currentChest != null) { currentChest.Unhighlight(); currentChest = null; }
        if (currentDrawer != null) { currentDrawer.Unhighlight(); currentDrawer = null; }
        if (currentNote != null) { currentNote.Unhighlight(); currentNote = null; }
        if (currentBookShelf != null) { currentBookShelf.Unhighlight(); currentBookShelf = null; }

        if (currentSafe != safe)
        {
            currentSafe = safe;
            currentSafe.Highlight();

            if (interactionText != null)
            {
                interactionText.text = "[E] Открыть сейф";
                interactionText.enabled = true;
            }
        }
    }

    void HandleDoorNextLevelHighlight(DoorNextLevel doorNextLevel)
    {
        if (currentDoorNextLevel != null && currentDoorNextLevel != doorNextLevel) currentDoorNextLevel.Unhighlight();
        if (currentItem != null) { currentItem.Unhighlight(); currentItem = null; }
        if (currentDoor != null) { currentDoor.Unhighlight(); currentDoor = null; }
        if (currentGhost != null) { currentGhost = null; }
        if (currentChest != null) { currentChest.Unhighlight(); currentChest = null; }
        if (currentDrawer != null) { currentDrawer.Unhighlight(); currentDrawer = null; }
        if (currentNote != null) { currentNote.Unhighlight(); currentNote = null; }
        if (currentBookShelf != null) { currentBookShelf.Unhighlight(); currentBookShelf = null; }
        if (currentSafe != null) { currentSafe.Unhighlight(); currentSafe = null; }

        if (currentDoorNextLevel != doorNextLevel)
        {
            currentDoorNextLevel = doorNextLevel;
            currentDoorNextLevel.Highlight();

            if (interactionText != null)
            {
                // Wording is supplied by the object's GetInteractionText and read once at
                // selection time; the rotatable and trigger spawner handlers below do the same.
                interactionText.text = currentDoorNextLevel.GetInteractionText();
                interactionText.enabled = true;
            }
        }
    }

    void HandleRotatableHighlight(RotatableObject rotatable)
    {
        if (currentRotatable != null && currentRotatable != rotatable) currentRotatable.Unhighlight();
        if (currentItem != null) { currentItem.Unhighlight(); currentItem = null; }
        if (currentDoor != null) { currentDoor.Unhighlight(); currentDoor = null; }
        if (currentGhost != null) { currentGhost = null; }
        if (currentChest != null) { currentChest.Unhighlight(); currentChest = null; }
        if (currentDrawer != null) { currentDrawer.Unhighlight(); currentDrawer = null; }
        if (currentNote != null) { currentNote.Unhighlight(); currentNote = null; }
        if (currentBookShelf != null) { currentBookShelf.Unhighlight(); currentBookShelf = null; }
        if (currentSafe != null) { currentSafe.Unhighlight(); currentSafe = null; }
        if (currentDoorNextLevel != null) { currentDoorNextLevel.Unhighlight(); currentDoorNextLevel = null; }

        if (currentRotatable != rotatable)
        {
            currentRotatable = rotatable;
            currentRotatable.Highlight();

            if (interactionText != null)
            {
                interactionText.text = rotatable.GetInteractionText();
                interactionText.enabled = true;
            }
        }
    }

    void HandleTriggerSpawnerHighlight(TriggerItemSpawner triggerSpawner)
    {
        if (currentTriggerSpawner != null && currentTriggerSpawner != triggerSpawner) currentTriggerSpawner.Unhighlight();
        if (currentItem != null) { currentItem.Unhighlight(); currentItem = null; }
        if (currentDoor != null) { currentDoor.Unhighlight(); currentDoor = null; }
        if (currentGhost != null) { currentGhost = null; }
        if (currentChest != null) { currentChest.Unhighlight(); currentChest = null; }
        if (currentDrawer != null) { currentDrawer.Unhighlight(); currentDrawer = null; }
        if (currentNote != null) { currentNote.Unhighlight(); currentNote = null; }
        if (currentBookShelf != null) { currentBookShelf.Unhighlight(); currentBookShelf = null; }
        if (currentSafe != null) { currentSafe.Unhighlight(); currentSafe = null; }
        if (currentDoorNextLevel != null) { currentDoorNextLevel.Unhighlight(); currentDoorNextLevel = null; }
        if (currentRotatable != null) { currentRotatable.Unhighlight(); currentRotatable = null; }

        if (currentTriggerSpawner != triggerSpawner)
        {
            currentTriggerSpawner = triggerSpawner;
            currentTriggerSpawner.Highlight();

            if (interactionText != null)
            {
                interactionText.text = currentTriggerSpawner.GetInteractionText();
                interactionText.enabled = true;
            }
        }
    }

    void HandlePianoHighlight(PianoPuzzle piano)
    {
        // Piano selection; E then calls PianoPuzzle.Interact through TryInteract.
        if (currentPiano != null && currentPiano != piano) currentPiano.Unhighlight();

        if (currentPiano != piano)
        {
            currentPiano = piano;
            currentPiano.Highlight();

            if (interactionText != null)
            {
                interactionText.text = "[E] Подойти к пианино";
                interactionText.enabled = true;
            }
        }
    }

    /// <summary>
    /// Empties every selection field and hides the prompt; each object except the ghost also gets
    /// Unhighlight. Called when the view moves to a new collider and on frames where nothing
    /// qualifies.
    /// </summary>
    void ClearHighlight()
    {
        if (currentItem != null)
        {
            currentItem.Unhighlight();
            currentItem = null;
        }
        if (currentDoor != null)
        {
            currentDoor.Unhighlight();
            currentDoor = null;
        }
        if (currentGhost != null)
        {
            currentGhost = null;
        }
        if (currentChest != null)
        {
            currentChest.Unhighlight();
            currentChest = null;
        }
        if (currentTrapdoor != null)
        {
            currentTrapdoor.Unhighlight();
            currentTrapdoor = null;
        }

        if (interactionText != null)
        {
            interactionText.enabled = false;
        }

        if (currentDrawer != null)
        {
            currentDrawer.Unhighlight();
            currentDrawer = null;
        }

        if (currentNote != null)
        {
            currentNote.Unhighlight();
            currentNote = null;
        }

        if (currentBookShelf != null)
        {
            currentBookShelf.Unhighlight();
            currentBookShelf = null;
        }

        if (currentSafe != null)
        {
            currentSafe.Unhighlight();
            currentSafe = null;
        }

        if (currentDoorNextLevel != null)
        {
            currentDoorNextLevel.Unhighlight();
            currentDoorNextLevel = null;
        }

        if (currentRotatable != null)
        {
            currentRotatable.Unhighlight();
            currentRotatable = null;
        }

        if (currentTriggerSpawner != null)
        {
            currentTriggerSpawner.Unhighlight();
            currentTriggerSpawner = null;
        }

        if (currentPiano != null)
        {
            currentPiano.Unhighlight();
            currentPiano = null;
        }
    }

    /// <summary>
    /// Acts on the first non-null selection in this order: Item, Door, Chest, Trapdoor, Drawer,
    /// Note, BookShelf, Safe, DoorNextLevel, RotatableObject, TriggerItemSpawner, PianoPuzzle. The
    /// ghost is not listed because it is used with the left mouse button instead.
    /// </summary>
    void TryInteract()
    {
        if (currentItem != null)
        {
            TryPickUpItem();
            return;
        }
        if (currentDoor != null)
        {
            TryOpenDoor();
            return;
        }
        if (currentChest != null)
        {
            TryOpenChest();
            return;
        }
        if (currentTrapdoor != null)
        {
            TryOpenTrapdoor();
            return;
        }
        if (currentDrawer != null)
        {
            currentDrawer.Interact();
            return;
        }
        if (currentNote != null)
        {
            currentNote.Interact();
            return;
        }
        if (currentBookShelf != null)
        {
            currentBookShelf.Interact();
            return;
        }
        if (currentSafe != null)
        {
            currentSafe.Interact();
            return;
        }
        if (currentDoorNextLevel != null)
        {
            currentDoorNextLevel.Interact();
            return;
        }
        if (currentRotatable != null)
        {
            currentRotatable.Interact();
            return;
        }
        if (currentTriggerSpawner != null)
        {
            currentTriggerSpawner.Interact();
            return;
        }
        if (currentPiano != null)
        {
            currentPiano.Interact();
        }
    }

    private void TryUseSelectedItemOnGhost()
    {
        // Repeats the check made in Update, so the method also returns quietly if it is called
        // without a ghost selected.
        if (currentGhost == null)
        {
            return;
        }

        // Whatever the inventory reports as selected is used. With nothing selected the player
        // gets a hint and the ghost is not called.
        Item selectedItem = inventory.GetSelectedItem();
        if (selectedItem == null)
        {
            // Выводим подсказку, что нужно выбрать предмет
            ShowNotification("Сначала выберите предмет в инвентаре (I)", -1f);
            return;
        }

        // Передаём предмет в скрипт Ghost
        currentGhost.UseItem(selectedItem);
    }

    /// <summary>
    /// Подбирает предмет, на который смотрит персонаж
    /// </summary>
    void TryPickUpItem()
    {
        if (currentItem == null)
        {
            return;
        }

        // AddItem reports success as a bool. On false the item stays in the world and stays
        // selected, and the full-inventory message is shown for any false result.
        if (inventory.AddItem(currentItem))
        {
            // The name is copied before currentItem is nulled, because the notification is built
            // afterwards.
            string itemName = currentItem.itemName;
            // Deactivating the GameObject removes the item from view and from raycasts, so the
            // next CheckForInteractable will not find it again. The object is not destroyed here.
            currentItem.gameObject.SetActive(false);
            currentItem.Unhighlight();
            currentItem = null;

            ShowNotification($"Предмет '{itemName}' добавлен в инвентарь", -1f);

            // Скрываем подсказку
            if (interactionText != null)
            {
                // The prompt is hidden at once because the selection was just cleared; otherwise
                // it would keep naming the picked item until the next frame's check.
                interactionText.enabled = false;
            }
        }
        else
        {
            ShowNotification("Инвентарь полон!", -1f);
        }
    }

    /// <summary>
    /// Открываем дверь, мотрим на неё
    /// </summary>
    void TryOpenDoor()
    {
        if (currentDoor == null)
        {
            return;
        }

        // For a locked door the press only tries to unlock it with the selected item and does not
        // call ToggleOpen. For an unlocked door the press toggles it between open and closed.
        if (currentDoor.isLocked)
        {
            // Проверяем, выбран ли ключ в инвентаре
            Item selectedItem = inventory.GetSelectedItem();
            // A key matches only if it is selected, flagged isKey and its itemID equals
            // requiredKeyID. For example, a key with itemID 2 on a door requiring 3 falls through
            // to the locked message. Keys carried in the inventory but not selected never count.
            if (selectedItem != null && selectedItem.isKey && selectedItem.itemID == currentDoor.requiredKeyID)
            {
                // Убираем ключ из инвентаря
                inventory.RemoveSelectedItem();

                // Отпираем дверь
                currentDoor.Unlock();

                // selectedItem still holds the reference taken before RemoveSelectedItem, so its
                // name is available for the message.
                ShowNotification($"Дверь отперта с помощью {selectedItem.itemName}", -1f);
            }
            else
            {
                ShowNotification("Дверь заперта! Выберите ключ в инвентаре (I) и нажмите E", -1f);
            }
        }
        else
        {
            // Просто открываем/закрываем
            currentDoor.ToggleOpen();
        }
    }

    /// <summary>
    /// Открываем Chest, мотрим на неё
    /// </summary>
    void TryOpenChest()
    {
        if (currentChest == null) return;

        // Uses the same selected-key check as the door; the matching key is removed from the
        // inventory before Unlock.
        if (currentChest.isLocked)
        {
            // Проверяем ключ в инвентаре
            Item selectedItem = inventory.GetSelectedItem();
            if (selectedItem != null && selectedItem.isKey && selectedItem.itemID == currentChest.requiredKeyID)
            {
                inventory.RemoveSelectedItem();
                currentChest.Unlock();
                ShowNotification($"Шкатулка отперта с помощью {selectedItem.itemName}", -1f);
            }
            else
            {
                ShowNotification("Шкатулка заперта! Выберите ключ в инвентаре (I) и нажмите E");
            }
        }
        else
        {
            // Просто открываем
            if (!currentChest.isOpen)
            {
                // An unlocked chest can only be opened; pressing E on an open chest does nothing,
                // since there is no close branch.
                currentChest.Open();
            }
        }
    }

    void TryOpenTrapdoor()
    {
        if (currentTrapdoor == null) return;

        // Uses the same selected-key rule as doors and chests: isKey set and itemID equal to
        // requiredKeyID.
        if (currentTrapdoor.isLocked)
        {
            Item selectedItem = inventory.GetSelectedItem();
            if (selectedItem != null && selectedItem.isKey && selectedItem.itemID == currentTrapdoor.requiredKeyID)
            {
                inventory.RemoveSelectedItem();
                currentTrapdoor.Unlock();
                ShowNotification($"Люк открыт с помощью {selectedItem.itemName}", -1f);
            }
            else
            {
                ShowNotification("Люк заперт! Нужен лом. Выберите лом в инвентаре (I) и нажмите E");
            }
        }
        else
        {
            // An unlocked, closed trapdoor opens on E, and an open one ignores the press.
            if (!currentTrapdoor.isOpen)
            {
                currentTrapdoor.Open();
            }
        }
    }

    /// <summary>
    /// Public entry point for messages. Each call replaces the previous text and restarts the
    /// countdown rather than queuing.
    /// </summary>
    public void ShowNotification(string message, float duration = -1f)
    {
        if (notificationText != null)
        {
            notificationText.text = message;
            notificationText.enabled = true;
            // Non-positive durations select the default. ShowNotification(msg, 5) shows for 5 s,
            // while ShowNotification(msg) or a duration of 0 shows for
            // defaultNotificationDuration, which is 2 s unless changed in the Inspector.
            notificationTimer = duration > 0 ? duration : defaultNotificationDuration;
        }
        else
        {
            // Without a label the message goes to the Unity console and the timer is left
            // unchanged.
            Debug.Log(message);
        }
    }
}
