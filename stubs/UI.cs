// Stand-in for Unity's UI package (UnityEngine.UI) and its events and drag handlers: the state
// the scripts read and write, with no drawing. Toggles of one group exclude each other, and a
// ScrollRect moves its content over the range by which it is larger than the view.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// This attribute has no effect here, since AddComponent never reads it; Unity adds the
        /// required component alongside.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private List<UnityAction> m_Calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { m_Calls.Add(call); }
        public void Invoke()
        {
            foreach (UnityAction call in m_Calls.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        private List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_Calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 delta;
    }

    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }

    public class EventSystem
    {
        public static EventSystem current = new EventSystem();
        /// <summary>
        /// This is a field that can be written here; in Unity, it is read-only and is changed
        /// through SetSelectedGameObject.
        /// </summary>
        public GameObject currentSelectedGameObject;
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Text : MonoBehaviour
    {
        public string text = string.Empty;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;
    }

    public class ToggleGroup : MonoBehaviour
    {
    }

    public class Toggle : MonoBehaviour
    {
        private bool m_IsOn;
        public ToggleGroup group;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        /// <summary>Turning one on turns the others of its group off; each change is raised.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                if (value && group != null)
                {
                    foreach (GameObject go in Engine.s_Objects.ToArray())
                    {
                        Toggle other = go.GetComponent<Toggle>();
                        if (other != null && other != this && other.group == group)
                        {
                            other.isOn = false;
                        }
                    }
                }
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public Transform content;
        public bool horizontal = true;
        public bool vertical = true;
        public bool inertia = true;
        public Vector2 velocity;

        private Vector2 Range
        {
            get
            {
                return new Vector2(Math.Max(0, content.sizeDelta.x - transform.sizeDelta.x), Math.Max(0, content.sizeDelta.y - transform.sizeDelta.y));
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return Range.x > 0 ? -content.localPosition.x / Range.x : 0; }
            set { content.localPosition = new Vector3(-value * Range.x, content.localPosition.y, content.localPosition.z); }
        }

        public float verticalNormalizedPosition
        {
            get { return Range.y > 0 ? 1 - content.localPosition.y / Range.y : 0; }
            set { content.localPosition = new Vector3(content.localPosition.x, (1 - value) * Range.y, content.localPosition.z); }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        /// <summary>
        /// The content moves by the full delta here, with no clamping, no elastic spring-back and
        /// no velocity or inertia, all of which Unity's ScrollRect applies according to its
        /// movement type.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            content.Translate(horizontal ? eventData.delta.x : 0, vertical ? eventData.delta.y : 0, 0);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
        }
    }

    /// <summary>
    /// This and the next two classes lay nothing out here, so every sizeDelta stays as the code
    /// sets it; Unity's versions arrange the children and resize the object.
    /// </summary>
    public class VerticalLayoutGroup : Behaviour
    {
    }

    public class HorizontalLayoutGroup : Behaviour
    {
    }

    public class ContentSizeFitter : Behaviour
    {
    }
}
