/*
 * Initialize must run before clicks count; until then pianoPuzzle is null and OnMouseDown does
 * nothing.
 */
using UnityEngine;

// Клавиша пианино: нажатие мышью передаёт ноту в PianoPuzzle
public class PianoKeyHandler : MonoBehaviour
{
    private PianoPuzzle pianoPuzzle;
    private int noteIndex;

    public void Initialize(PianoPuzzle puzzle, int index)
    {
        pianoPuzzle = puzzle;
        noteIndex = index;
    }

    void OnMouseDown()
    {
        if (pianoPuzzle != null)
        {
            pianoPuzzle.PressKey(noteIndex);
        }
    }
}
