/*
 * A piano puzzle. Start gives each key a PianoKeyHandler, which reports its note index to
 * PressKey. PressKey animates and sounds the key, then compares it with the next entry of
 * correctSequence: a match is appended to currentProgress, and a mismatch clears it. When progress
 * reaches the sequence length, CompletePuzzle plays the melody, spawns the effect, activates the
 * reward and sets isSolved. After that, presses, highlighting and resets are ignored.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PianoPuzzle : Interactable
{

    [Header("Настройки спавна")]
    public GameObject itemToSpawn;
    public Transform EffectSpawnPosition;

    [Header("Настройки пианино")]
    public List<PianoKey> pianoKeys = new List<PianoKey>();
    public List<int> correctSequence = new List<int>();
    public float notePlayDuration = 0.5f;
    public float pressAnimationDuration = 0.2f;
    public float pressOffset = 0.05f;
    
    [Header("Звуки")]
    public AudioClip correctNoteSound;
    public AudioClip wrongNoteSound;
    public AudioClip successMelody;
    
    [Header("Визуальные эффекты")]
    public GameObject successEffect;
    public Material highlightMaterial;
    public Material pressedMaterial;
    
    [Header("Настройки подсветки всего пианино")]
    public Color highlightColor = Color.yellow;
    private Color originalColor;
    private Renderer pianoRenderer;
    
    /// <summary>
    /// These are the correct notes entered so far. Their count is the position in correctSequence
    /// expected next.
    /// </summary>
    private List<int> currentProgress = new List<int>();
    private bool isPlayingMelody = false;
    private bool isSolved = false;
    private AudioSource audioSource;
    private Coroutine pressCoroutine;

    void Start()
    {
        pianoRenderer = GetComponent<Renderer>();
        if (pianoRenderer != null)
        {
            originalColor = pianoRenderer.material.color;
        }
        
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
        
        InitializeKeys();
        
        if (correctSequence.Count == 0)
        {
            Debug.LogWarning("PianoPuzzle: correctSequence не задан!");
        }
        
        // An out-of-range step is only logged. PressKey rejects such indices, so that step can
        // never be matched.
        foreach (int noteIndex in correctSequence)
        {
            if (noteIndex < 0 || noteIndex >= pianoKeys.Count)
            {
                Debug.LogError($"PianoPuzzle: индекс ноты {noteIndex} вне диапазона (0-{pianoKeys.Count - 1})");
            }
        }
    }
    
    void InitializeKeys()
    {
        foreach (var key in pianoKeys)
        {
            if (key.keyObject != null)
            {
                // The rest position and material are captured once, so the animation and highlight
                // coroutines return to them.
                key.originalPosition = key.keyObject.transform.localPosition;
                key.originalMaterial = key.keyObject.GetComponent<Renderer>().material;
                
                Collider collider = key.keyObject.GetComponent<Collider>();
                if (collider == null)
                {
                    key.keyObject.AddComponent<BoxCollider>();
                }
                
                PianoKeyHandler handler = key.keyObject.GetComponent<PianoKeyHandler>();
                if (handler == null)
                {
                    handler = key.keyObject.AddComponent<PianoKeyHandler>();
                }
                // The handler gets the key's noteIndex field, but PressKey indexes pianoKeys by
                // it. So each noteIndex is expected to equal the key's position in the list.
                handler.Initialize(this, key.noteIndex);
            }
        }
    }
    
    public void PressKey(int noteIndex)
    {
        if (isPlayingMelody || isSolved) return;
        
        if (noteIndex < 0 || noteIndex >= pianoKeys.Count)
        {
            return;
        }
        
        PianoKey key = pianoKeys[noteIndex];
        StartCoroutine(AnimateKeyPress(key));
        
        if (key.noteSound != null)
        {
            audioSource.PlayOneShot(key.noteSound);
        }
        
        // The count is below the sequence length here. Reaching it starts CompletePuzzle, which
        // sets isPlayingMelody before its first yield and blocks later presses. Example: with
        // sequence [2,0,3] and progress [2,0], note 3 is expected.
        int expectedNote = correctSequence[currentProgress.Count];
        
        if (noteIndex == expectedNote)
        {
            if (correctNoteSound != null)
            {
                audioSource.PlayOneShot(correctNoteSound);
            }
            
            currentProgress.Add(noteIndex);
            
            StartCoroutine(HighlightKey(key, Color.green));
            
            if (currentProgress.Count == correctSequence.Count)
            {
                StartCoroutine(CompletePuzzle());
            }
        }
        else
        {
            if (wrongNoteSound != null)
            {
                audioSource.PlayOneShot(wrongNoteSound);
            }
            
            StartCoroutine(HighlightKey(key, Color.red));
            
            // A wrong note restarts from the first step. With [2,0,3], pressing 2 then 1 leaves
            // progress empty, and the 1 does not count as a new start.
            ResetProgress();
        }
    }
    
    IEnumerator AnimateKeyPress(PianoKey key)
    {
        Transform keyTransform = key.keyObject.transform;
        Vector3 originalPos = key.originalPosition;
        // The key dips by pressOffset on local Y for half the duration and rises for the other
        // half. With 0.2 s, each leg takes 0.1 s.
        Vector3 pressedPos = originalPos - new Vector3(0, pressOffset, 0);
        
        float elapsed = 0;
        
        while (elapsed < pressAnimationDuration / 2)
        {
            elapsed += Time.deltaTime;
            float progress = elapsed / (pressAnimationDuration / 2);
            // On the last frame progress can exceed 1. Lerp clamps it, and the final assignment
            // after the loops snaps the key exactly back.
            keyTransform.localPosition = Vector3.Lerp(originalPos, pressedPos, progress);
            yield return null;
        }
        
        elapsed = 0;
        while (elapsed < pressAnimationDuration / 2)
        {
            elapsed += Time.deltaTime;
            float progress = elapsed / (pressAnimationDuration / 2);
            keyTransform.localPosition = Vector3.Lerp(pressedPos, originalPos, progress);
            yield return null;
        }
        
        keyTransform.localPosition = originalPos;
    }
    
    IEnumerator HighlightKey(PianoKey key, Color color)
    {
        Renderer keyRenderer = key.keyObject.GetComponent<Renderer>();
        Material originalMat = key.originalMaterial;
        
        // A tinted copy is used so the original material stays unchanged. After 0.3 s the stored
        // original is put back.
        Material tempMat = new Material(originalMat);
        tempMat.color = color;
        keyRenderer.material = tempMat;
        
        yield return new WaitForSeconds(0.3f);
        
        keyRenderer.material = originalMat;
    }
    
    void ResetProgress()
    {
        currentProgress.Clear();
        StartCoroutine(FlashRed());
    }
    
    IEnumerator FlashRed()
    {
        if (pianoRenderer != null)
        {
            pianoRenderer.material.color = Color.red;
            yield return new WaitForSeconds(0.2f);
            pianoRenderer.material.color = originalColor;
        }
    }

    IEnumerator CompletePuzzle()
    {
        isPlayingMelody = true;
        if (successMelody != null)
        {
            audioSource.PlayOneShot(successMelody);
            // Waiting the clip's length keeps isPlayingMelody true, so no presses register during
            // the melody.
            yield return new WaitForSeconds(successMelody.length);
        }
        
        if (successEffect != null)
        {
            Instantiate(successEffect, EffectSpawnPosition.position, Quaternion.identity);
        }
        
        if (itemToSpawn != null)
        {
            // The reward is revealed by activating an existing object, not by instantiating one.
            itemToSpawn.SetActive(true);
        }
        
        isSolved = true;
        isPlayingMelody = false;
        
        // Меняем цвет пианино на успешный
        if (pianoRenderer != null)
        {
            // This green tint persists, since Highlight and Unhighlight skip solved puzzles.
            pianoRenderer.material.color = Color.green;
        }
    }
    
    public override void Interact()
    {
        if (!isInteractable || isSolved) return;
        
        // Показываем подсказку
        PlayerInteraction player = Object.FindObjectOfType<PlayerInteraction>();
        if (player != null)
        {
            player.ShowNotification("Нажмите на клавиши в правильной последовательности", -1f);
        }
    }
    
    public override void Highlight()
    {
        if (pianoRenderer != null && !isSolved)
        {
            pianoRenderer.material.color = highlightColor;
        }
    }
    
    public override void Unhighlight()
    {
        if (pianoRenderer != null && !isSolved)
        {
            pianoRenderer.material.color = originalColor;
        }
    }
    
    // Метод для сброса головоломки (можно вызвать из интеракции)
    public void ResetPuzzle()
    {
        // Only an unsolved puzzle resets: progress clears with a red flash, and the melody flag is
        // cleared too.
        if (!isSolved)
        {
            ResetProgress();
            isPlayingMelody = false;
        }
    }
}

/// <summary>
/// Serializable so keys can be set up as a list in the Inspector. InitializeKeys overwrites
/// originalPosition and originalMaterial.
/// </summary>
[System.Serializable]
public class PianoKey
{
    public GameObject keyObject;
    public int noteIndex = 0;
    public AudioClip noteSound;
    public Vector3 originalPosition = Vector3.zero;
    public Material originalMaterial;
}
