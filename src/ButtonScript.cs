/*
 * Makes a UI button take selection when the pointer enters it or it is selected, so mouse hover
 * and keyboard or gamepad focus highlight the same button.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonScript : EventTrigger, IPointerEnterHandler, ISelectHandler
{
    Menu menu;
    Button button;

    void Awake()
    {
        menu = FindObjectOfType<Menu>();
        button = GetComponent<Button>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        button.Select();
    }

    public override void OnPointerExit(PointerEventData data)
    {
    }

    public void OnSelect(BaseEventData eventData)
    {
        button.Select();
    }

    public void OnDeselect(BaseEventData eventData)
    {
    }
}
