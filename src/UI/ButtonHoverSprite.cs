/*
 * Swaps a UI Image between a normal sprite and a hover sprite as the EventSystem reports the
 * pointer entering and leaving. OnEnable resets the image to the normal sprite, so a button hidden
 * while hovered does not come back highlighted. If a sprite is left unassigned, that swap is
 * skipped and the current sprite stays.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BrateRex.UI
{
    public class ButtonHoverSprite : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Image _buttonImage;
        [SerializeField] private Sprite _normalSprite;
        [SerializeField] private Sprite _hoverSprite;

        private void Awake()
        {
            // This fallback lets the component sit on the same object as its Image.
            if (_buttonImage == null)
            {
                _buttonImage = GetComponent<Image>();
            }
        }

        private void OnEnable()
        {
            if (_buttonImage != null && _normalSprite != null)
            {
                _buttonImage.sprite = _normalSprite;
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (_buttonImage != null && _hoverSprite != null)
            {
                _buttonImage.sprite = _hoverSprite;
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (_buttonImage != null && _normalSprite != null)
            {
                _buttonImage.sprite = _normalSprite;
            }
        }
    }
}
