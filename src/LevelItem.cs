/*
 * Presents one level button: a child caption named Text, a Button and one click callback. The
 * setters cache the title, interactable state and listener in fields and touch the components only
 * once Start has found them. Callers can therefore configure the item right after Instantiate,
 * before its Start runs, and Start then applies the cached values.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LevelItem : MonoBehaviour
{

    private readonly String TextName = "Text";
    private readonly Color activeColor = Color.white;
    private readonly Color disabledColor = new Color(0.84f, 0.84f, 0.84f);

    private Text text;
    private Button button;

    private String title = String.Empty;
    private bool interactable = true;
    private UnityAction clickListener;

    void Start()
    {
        text = transform.Find(TextName).GetComponent<Text>();
        button = GetComponent<Button>();

        text.text = title;
        text.color = GetTextColor();

        button.interactable = interactable;
        // The wrapper reads clickListener at click time, so a listener set after Start still
        // fires, and with none set a click does nothing.
        button.onClick.AddListener(delegate
        {
            if (clickListener != null)
            {
                clickListener.Invoke();
            }
        });
    }

    public void SetTitle(String title)
    {
        this.title = title;

        if (text)
        {
            text.text = title;
        }
    }

    public void SetInteractable(bool interactable)
    {
        this.interactable = interactable;

        if (button)
        {
            button.interactable = interactable;
        }

        if (text)
        {
            text.color = GetTextColor();
        }
    }

    private Color GetTextColor()
    {
        return interactable ? activeColor : disabledColor;
    }

    public void SetOnClickListener(UnityAction listener)
    {
        clickListener = listener;
    }
}
