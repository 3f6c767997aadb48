// Stand-in for the Unity engine's UI: texts, images and buttons. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color;
        public float fillAmount = 1f;

        public void SetNativeSize()
        {
        }
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent
        {
            private List<Action> listeners = new List<Action>();

            public void AddListener(Action call)
            {
                listeners.Add(call);
            }

            public void Invoke()
            {
                foreach (Action call in listeners) call();
            }
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        // A tap reaches the handlers only while the button is enabled and on screen.
        public bool Click()
        {
            if (!enabled || !gameObject.activeInHierarchy) return false;
            onClick.Invoke();
            return true;
        }
    }
}
