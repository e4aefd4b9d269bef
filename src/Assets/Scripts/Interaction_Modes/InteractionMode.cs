/*
 * Abstract base for player tools. Each mode owns a name label and left and right click prompts
 * inside a shared UI Toolkit root, and creates, finds and removes them by names built from its
 * uiID. SetupMode must run first to cache the root and the two containers. ActivateMode then
 * builds this mode's elements and enables the component, DeactivateMode removes them and disables
 * it, and ModeUpdate is the per-step hook that subclasses override. Whether a mode is unlocked
 * comes from the research data entry for requiredResearch.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public abstract class InteractionMode : MonoBehaviour
{
    public float interactDistance = 5f;
    public Transform interactorTransform;
    public Sprite toolbarSprite;
    protected VisualElement uiRoot;
    protected VisualElement toolNameElement;
    protected VisualElement interactionPromptElement;

    public abstract ResearchId requiredResearch { get; }

    /// <summary>
    /// Every UI element name derives from this, so two modes with the same ID would produce the
    /// same names, such as "finger-mode-left-click".
    /// </summary>
    public string uiID => GetUIID();
    public string englishModeName => GetEnglishName();

    // so tools don't need to remember to get the strings right
    public virtual string GetUIID()
    {
        return "default-mode";
    }
    public virtual string GetEnglishName()
    {
        return "Default Interaction mode";
    }

    public virtual void SetupMode(VisualElement root)
    {
        uiRoot = root;
        toolNameElement = root.Q<VisualElement>("bottom-center");
        interactionPromptElement = root.Q<VisualElement>("crosshair-left");
        // Clear removes every child of both containers, not only this mode's elements.
        toolNameElement.Clear();
        interactionPromptElement.Clear();
    }

    protected void ChangeModeText(string text)
    {
        // Finds the label by name, so it works only after BuildModeLabel has added it.
        Label textElement = toolNameElement.Q<Label>(uiID + "-label");
        textElement.text = text;
    }
    protected void ChangeLeftClickPrompt(string text = "", bool enabled = true)
    {
        // Looks up the prompt built by BuildModeLabel; calling this before ActivateMode finds no
        // element.
        InteractionPromptElement promptElement = interactionPromptElement.Q<InteractionPromptElement>(uiID + "-left-click");
        promptElement.setAction(text, enabled);
    }
    protected void ChangeRightClickPrompt(string text = "", bool enabled = true)
    {
        InteractionPromptElement promptElement = interactionPromptElement.Q<InteractionPromptElement>(uiID + "-right-click");
        promptElement.setAction(text, enabled);
    }


    public virtual void ActivateMode()
    {
        Debug.Log("Activate " + GetEnglishName());

        BuildModeLabel();
        ChangeModeText(englishModeName);

        // Enabling the component lets Unity run its per-frame callbacks; DeactivateMode disables
        // it again.
        this.enabled = true;
    }

    private void BuildModeLabel()
    {
        Label textElement = new Label();
        textElement.name = uiID + "-label";
        textElement.AddToClassList("hudtext");
        toolNameElement.Add(textElement);

        // Both mouse glyph sprites are loaded from Resources on each activation.
        var icon1 = Resources.Load<Sprite>("Glyphs/KeyboardMouse/mouse_left");
        var icon2 = Resources.Load<Sprite>("Glyphs/KeyboardMouse/mouse_right");

        InteractionPromptElement leftClickElement = new InteractionPromptElement();
        leftClickElement.name = uiID + "-left-click";
        leftClickElement.icon = icon1;
        interactionPromptElement.Add(leftClickElement);

        InteractionPromptElement rightClickElement = new InteractionPromptElement();
        rightClickElement.name = uiID + "-right-click";
        rightClickElement.icon = icon2;
        interactionPromptElement.Add(rightClickElement);
    }

    public virtual void DeactivateMode()
    {
        DestroyModeLabel();

        this.enabled = false;
    }

    public void DestroyModeLabel()
    {
        // Each element is found by name from the whole root and then detached from its own
        // container.
        Label modeLabel = uiRoot.Q<Label>(uiID + "-label");
        toolNameElement.Remove(modeLabel);

        VisualElement leftClickPromptElement = uiRoot.Q<InteractionPromptElement>(uiID + "-left-click");
        interactionPromptElement.Remove(leftClickPromptElement);

        VisualElement rightClickPromptElement = uiRoot.Q<InteractionPromptElement>(uiID + "-right-click");
        interactionPromptElement.Remove(rightClickPromptElement);
    }

    public virtual void ModeUpdate()
    {
    }

    public virtual bool IsUnlocked()
    {
        // Looks up this mode's required research in the world's research data.
        return SystemHolder.instance.world.data.researchData.getUnlocked(requiredResearch);
    }
}
