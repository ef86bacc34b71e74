// Stand-in for the Unity engine: the UI components that the scripts look up. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        /// <summary>
        /// The stub returns the plain transform here, unlike Unity, whose rectTransform is the
        /// object's RectTransform.
        /// </summary>
        public Transform rectTransform => transform;
    }

    public class Image : Graphic
    {
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Button : Behaviour
    {
        public bool interactable { get; set; } = true;
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();

            public void AddListener(Action call) => listeners.Add(call);

            public void Invoke()
            {
                foreach (var call in listeners.ToArray()) call();
            }
        }
    }

    public class InputField : Behaviour
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        public string text { get; set; } = "";
        public OnValidateInput onValidateInput;

        /// <summary>Types one character: it goes through onValidateInput, and '\0' drops it.</summary>
        public void Append(char input)
        {
            if (onValidateInput != null) input = onValidateInput(text, text.Length, input);
            if (input != '\0') text += input;
        }
    }
}
