/*
 * Checks the inventory for key requiredKeyID on every Interact and GetInteractionText call; when
 * the key is present, Interact loads the scene named nextSceneName without removing the key.
 * CanInteract just reports isInteractable.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

// Дверь на следующий уровень: открывается, если ключ есть в инвентаре
public class DoorNextLevel : Interactable
{
    [Header("Настройки выхода")]
    public int requiredKeyID;
    public string nextSceneName = "Level2";

    public bool CanInteract()
    {
        return isInteractable;
    }

    public string GetInteractionText()
    {
        return HasKey() ? "[E] Перейти на следующий уровень" : "Нужен ключ от выхода";
    }

    public override void Interact()
    {
        if (HasKey())
        {
            SceneManager.LoadScene(nextSceneName);
        }
        else
        {
            ShowNotification("Дверь заперта! Найдите ключ от выхода");
        }
    }

    private bool HasKey()
    {
        return FindObjectOfType<Inventory>().HasKey(requiredKeyID);
    }
}
