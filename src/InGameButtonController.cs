/*
 * Toggles the interactable flag on every button in the serialized ingameButtons array at once.
 */
using DG.Tweening;
using FENLEVIA.Sdb;
using FENLEVIA.UI;
using FENLEVIA.Util;
using UnityEngine;
using UnityEngine.UI;

public class InGameButtonController : MonoBehaviour
{
    [SerializeField]
    private Button[] ingameButtons;
    
    /// <summary>
    /// Each button gets the same value; an empty array changes nothing.
    /// </summary>
    public void SetInteratableButton(bool interactable)
    {
        for (int i = 0; i < ingameButtons.Length; i++)
        {
          ingameButtons[i].interactable = interactable;   
        }
    }
}
