// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform): only the members the scripts and the example call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// There is no == overload here, so a destroyed object still compares unequal to null, unlike
    /// Unity, where a destroyed object equals null.
    /// </summary>
    public class Object
    {
        private string m_Name = string.Empty;
        internal bool m_Destroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        /// <summary>
        /// Only a GameObject can be copied here: a component cast to GameObject throws, while Unity
        /// copies the component's whole GameObject and returns the copied component.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)(Object)((GameObject)(Object)original).Clone(null);
        }

        /// <summary>Takes effect at the end of the frame, as in Unity.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Engine.s_Destroys.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null || obj.m_Destroyed)
            {
                return;
            }
            obj.m_Destroyed = true;
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            if (go != null)
            {
                foreach (Transform child in go.transform)
                {
                    DestroyImmediate(child.gameObject);
                }
                go.transform.SetParent(null);
                Engine.s_Objects.Remove(go);
            }
            else if (c != null)
            {
                c.gameObject.m_Components.Remove(c);
            }
        }

        /// <summary>
        /// This does nothing here, as there are no scenes to load; Unity moves the object out of
        /// its scene so that it outlives a scene load.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        internal Object CloneShallow()
        {
            return (Object)MemberwiseClone();
        }
    }

    public class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();
        private bool m_Active = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.s_Objects.Add(this);
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy
        {
            get { return m_Active && !m_Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            m_Active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            m_Components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        /// <summary>
        /// This returns a List here, while Unity's GetComponents&lt;T&gt;() returns an array T[].
        /// </summary>
        public List<T> GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in m_Components.ToArray())
            {
                if (c is T)
                {
                    result.Add((T)(object)c);
                }
            }
            return result;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        /// <summary>A copy of this object, its components and its children, as Instantiate makes.</summary>
        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new GameObject(parent == null ? name + "(Clone)" : name);
            copy.m_Active = m_Active;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            copy.transform.sizeDelta = transform.sizeDelta;
            for (int i = 1; i < m_Components.Count; i++)
            {
                // MemberwiseClone copies the fields as they are, so a reference to an object
                // inside the original hierarchy still points there; Unity's Instantiate redirects
                // such references to the matching copies.
                Component c = (Component)m_Components[i].CloneShallow();
                c.gameObject = copy;
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    b.m_Awoken = b.m_Started = false;
                }
                copy.m_Components.Add(c);
            }
            copy.transform.SetParent(parent, false);
            foreach (Transform child in transform)
            {
                child.gameObject.Clone(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool m_Awoken, m_Started;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Starts the coroutine method of that name; it runs at once up to its first yield.</summary>
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var method = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
            Coroutine co = new Coroutine(this, methodName, (IEnumerator)method.Invoke(this, args));
            Engine.s_Coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in Engine.s_Coroutines)
            {
                if (co.m_Owner == this && co.m_Name == methodName)
                {
                    co.m_Done = true;
                }
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        private List<Transform> m_Children = new List<Transform>();

        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        /// <summary>The size a RectTransform gives a UI object; the scroll views read it.</summary>
        public Vector2 sizeDelta;

        /// <summary>
        /// Only positions are added here, so a parent's scale (and any rotation) is ignored, unlike
        /// Unity, which applies the parent's full transform.
        /// </summary>
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public int childCount { get { return m_Children.Count; } }

        /// <summary>
        /// worldPositionStays is ignored here: localPosition is kept, so the world position
        /// changes, while Unity by default adjusts localPosition to keep the world position.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (parent != null)
            {
                parent.m_Children.Remove(this);
            }
            parent = p;
            if (p != null)
            {
                p.m_Children.Add(this);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return m_Children.ToArray().GetEnumerator();
        }

        /// <summary>Finds a child by name or by a path of names such as "Panel/Image".</summary>
        public Transform FindChild(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.m_Children.Find(c => c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public void Translate(float x, float y, float z)
        {
            localPosition = localPosition + new Vector3(x, y, z);
        }
    }
}
