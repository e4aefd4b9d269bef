/*
 * Small UI Toolkit elements for the HUD. Each one exposes label text through properties and shows
 * state by toggling USS classes ("correct", "disabled", "selected") instead of setting styles
 * directly. The toolbar tracks only the elements added through its own method, so selection never
 * touches other children.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class TooltipElement : VisualElement
{
    public TooltipElement()
    {
        AddToClassList("tooltip");
    }
}

public class StatusElement : VisualElement
{
    readonly Label titleLabel = new Label(), statusLabel = new Label();
    public string title { get => titleLabel.text; set => titleLabel.text = value; }
    public string status { get => statusLabel.text; set => statusLabel.text = value; }

    public StatusElement()
    {
        Add(titleLabel);
        Add(statusLabel);
    }

    /// <summary>
    /// Toggles the "correct" class on or off, so how a right or wrong state looks is left to the
    /// stylesheet.
    /// </summary>
    public void SetCorrectness(bool correct) => EnableInClassList("correct", correct);
}

public class ConnectionPointStatusElement : VisualElement
{
    readonly Label directionLabel = new Label(), fluidLabel = new Label(), msgLabel = new Label();
    public string direction { get => directionLabel.text; set => directionLabel.text = value; }
    public string fluid { get => fluidLabel.text; set => fluidLabel.text = value; }
    public string msg { get => msgLabel.text; set => msgLabel.text = value; }

    public ConnectionPointStatusElement()
    {
        Add(directionLabel);
        Add(fluidLabel);
        Add(msgLabel);
    }

    public void SetCorrectness(bool correct) => EnableInClassList("correct", correct);
}

public class InteractionPromptElement : VisualElement
{
    readonly VisualElement iconElement = new VisualElement();
    readonly Label label = new Label();
    /// <summary>
    /// The getter reads the sprite back from the background style that the setter wrote.
    /// </summary>
    public Sprite icon { get => iconElement.style.backgroundImage.value.sprite; set => iconElement.style.backgroundImage = new StyleBackground(value); }

    public InteractionPromptElement()
    {
        Add(iconElement);
        Add(label);
        // Starts with empty text, so the prompt is hidden until an action is set.
        setAction("", true);
    }

    public void setAction(string text, bool enabled)
    {
        label.text = text;
        EnableInClassList("disabled", !enabled);
        // A null or empty text hides the whole prompt. Non-empty text shows it, and the "disabled"
        // class marks it as not usable.
        style.display = string.IsNullOrEmpty(text) ? DisplayStyle.None : DisplayStyle.Flex;
    }
}

namespace VisualElements
{
    public class ToolbarElement : VisualElement
    {
        /// <summary>
        /// Holds only elements added through AddSelectableElementToArray, in the order they were
        /// added.
        /// </summary>
        readonly List<VisualElement> selectable = new List<VisualElement>();

        public void AddSelectableElementToArray(VisualElement e)
        {
            Add(e);
            selectable.Add(e);
        }

        /// <summary>
        /// i indexes the selectable list. An out-of-range i clears "selected" from every element.
        /// </summary>
        public void SelectByIndex(int i)
        {
            for (int j = 0; j < selectable.Count; j++)
            {
                selectable[j].EnableInClassList("selected", j == i);
            }
        }
    }
}
