/*
 * Turns an outline GameObject on when the pointer enters this object and off when it leaves,
 * through EventSystem pointer callbacks. Every enabled instance sits in a shared static list, so
 * ClearAllOutlines can switch all outlines off at once. Disabling an instance removes it from the
 * list and hides its outline.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BrateRex.UI
{
    /// <summary>
    /// Включает/выключает outline-объект по наведению курсора.
    /// ClearAllOutlines() выключает outline у всех активных экземпляров.
    /// </summary>
    public class HoverOutlineToggle : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField, Tooltip("Outline-объект в сцене (обычно дочерний спрайт с обводкой).")]
        private GameObject _outlineObject;

        private static readonly List<HoverOutlineToggle> _instances = new List<HoverOutlineToggle>();

        private void Awake()
        {
            if (_outlineObject == null)
            {
                return;
            }

            if (_outlineObject.activeSelf)
            {
                _outlineObject.SetActive(false);
            }
        }

        private void OnEnable()
        {
            _instances.Add(this);
        }

        private void OnDisable()
        {
            _instances.Remove(this);
            SetOutlineActive(false);
        }

        public static void ClearAllOutlines()
        {
            for (int i = 0; i < _instances.Count; i++)
            {
                _instances[i].SetOutlineActive(false);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Hover is ignored while time is stopped, the pause menu is open or the ending
            // slideshow blocks interaction. Exit is not gated, so an outline can always be
            // switched off.
            if (Time.timeScale <= 0f || PauseMenu.IsMenuOpen || EndingSlideshowController.IsBlockingInteraction)
            {
                return;
            }

            SetOutlineActive(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            SetOutlineActive(false);
        }

        private void SetOutlineActive(bool isActive)
        {
            if (_outlineObject == null)
            {
                return;
            }

            // Skips SetActive when the object is already in the wanted state.
            if (_outlineObject.activeSelf == isActive)
            {
                return;
            }

            _outlineObject.SetActive(isActive);
        }
    }
}
