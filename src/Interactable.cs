/*
 * Awake caches the object's Renderer and its colour so that Unhighlight can restore what Highlight
 * turned yellow. ShowNotification hands text to the PlayerInteraction found in the scene and does
 * nothing if there is none. MoveTo is the coroutine that subclasses start to animate a transform.
 * An override of Awake must call base.Awake; otherwise objectRenderer stays null and highlighting
 * does nothing.
 */
using UnityEngine;
using System.Collections;

// Базовый класс объектов, с которыми взаимодействует игрок
public abstract class Interactable : MonoBehaviour
{
    [Header("Взаимодействие")]
    public bool isInteractable = true;

    [Header("Анимация")]
    public float animationDuration = 1f;

    private Renderer objectRenderer;
    private Color originalColor;

    protected virtual void Awake()
    {
        objectRenderer = GetComponent<Renderer>();
        if (objectRenderer != null)
        {
            originalColor = objectRenderer.material.color;
        }
    }

    public virtual void Interact()
    {
    }

    public virtual void Highlight()
    {
        if (objectRenderer != null)
        {
            objectRenderer.material.color = Color.yellow;
        }
    }

    public virtual void Unhighlight()
    {
        if (objectRenderer != null)
        {
            objectRenderer.material.color = originalColor;
        }
    }

    // Сообщение игроку через PlayerInteraction
    protected void ShowNotification(string message, float duration = -1f)
    {
        PlayerInteraction player = FindObjectOfType<PlayerInteraction>();
        if (player != null)
        {
            player.ShowNotification(message, duration);
        }
    }

    // Плавно переводит часть объекта (дверь, крышку, ящик) в новое положение
    protected IEnumerator MoveTo(Transform target, Vector3 position, Quaternion rotation)
    {
        Vector3 startPosition = target.localPosition;
        Quaternion startRotation = target.localRotation;
        float elapsed = 0;

        // Lerp clamps progress to 1, so the last frame lands on the target even though elapsed
        // overshoots. A duration of 0 or less skips the loop and leaves the target unmoved.
        while (elapsed < animationDuration)
        {
            elapsed += Time.deltaTime;
            float progress = elapsed / animationDuration;
            target.localPosition = Vector3.Lerp(startPosition, position, progress);
            target.localRotation = Quaternion.Lerp(startRotation, rotation, progress);
            yield return null;
        }
    }
}
