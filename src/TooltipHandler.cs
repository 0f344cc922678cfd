/*
 * Shows the slot's tooltip on mouse enter only when its text is non-empty, and hides it on exit.
 */
using UnityEngine;
using TMPro;

public class TooltipHandler : MonoBehaviour
{
    public GameObject tooltip;
    public TextMeshProUGUI tooltipText;

    void OnMouseEnter()
    {
        if (tooltip != null && !string.IsNullOrEmpty(tooltipText.text))
        {
            tooltip.SetActive(true);
        }
    }

    void OnMouseExit()
    {
        if (tooltip != null)
        {
            tooltip.SetActive(false);
        }
    }
}
