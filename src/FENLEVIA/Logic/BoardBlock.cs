using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace FENLEVIA.Logic
{
    /// <summary>
    /// One cell of the board's background. It shows the shadow of a shape dragged over it, and a
    /// locked cell takes no block.
    /// </summary>
    public class BoardBlock : MonoBehaviour
    {
        [SerializeField] private Image bg;
        [SerializeField] private Image shadow;

        public bool isLocked;

        public RectTransform rectTrs => GetComponent<RectTransform>();

        public void InitBlock(Color color)
        {
            bg.color = color;
            isLocked = false;
            DisableShadow();
        }

        public void EnableShadow(Sprite shapeSprite)
        {
            shadow.sprite = shapeSprite;
            shadow.enabled = true;
        }

        public void DisableShadow()
        {
            shadow.enabled = false;
        }

        // Dims the cell to 0.2 alpha at game over, and back to full.
        public void ActivateBlock(bool isActivate, float changeTime)
        {
            bg.DOKill();
            bg.DOFade(isActivate ? 1f : 0.2f, changeTime);
        }
    }
}
