// Stand-in for the Unity engine: the UI classes (UnityEngine.UI), UnityEvent (UnityEngine.Events)
// and the pointer events (UnityEngine.EventSystems). Nothing is drawn; values are held.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        // Screen-space overlay: the screen point less the rect's world position, in its scale.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera argument is ignored and true is always returned. Unity projects through
            // the camera when one is given, and returns false when the point does not reach the
            // rect's plane.
            Vector3 p = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            localPoint = new Vector2(p.x, p.y);
            return true;
        }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color color;
        public Vector2 uv0;
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting;
        public int sortingOrder;
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
    }

    public class EventSystem : UIBehaviour { }

    public class BaseEventData
    {
        /// <summary>
        /// The event system is not kept, unlike Unity, which stores it on the event data.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public InputButton button;
        public Vector2 position;
        public Vector2 delta;
        public Vector2 scrollDelta;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }
    public interface IScrollHandler : IEventSystemHandler
    {
        void OnScroll(PointerEventData eventData);
    }
    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] List<UnityAction> calls;
        List<UnityAction> Calls => calls ??= new List<UnityAction>();
        public void AddListener(UnityAction call) => Calls.Add(call);
        public void Invoke()
        {
            foreach (var c in Calls.ToArray()) c();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] List<UnityAction<T0>> calls;
        List<UnityAction<T0>> Calls => calls ??= new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => Calls.Add(call);
        public void Invoke(T0 arg)
        {
            foreach (var c in Calls.ToArray()) c(arg);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
        public virtual Texture mainTexture => null;
        [NonSerialized] bool dirty;
        [NonSerialized] readonly VertexHelper vh = new VertexHelper();

        // Host part: the vertices, rebuilt through OnPopulateMesh when they are dirty.
        public List<UIVertex> vertices
        {
            get
            {
                if (dirty) OnPopulateMesh(vh);
                dirty = false;
                return vh.verts;
            }
        }

        public virtual void SetVerticesDirty() => dirty = true;
        public virtual void SetMaterialDirty() { }
        protected virtual void OnPopulateMesh(VertexHelper vh) { }
    }

    public class MaskableGraphic : Graphic { }

    public class VertexHelper
    {
        internal readonly List<UIVertex> verts = new List<UIVertex>();
        public void Clear() => verts.Clear();
        public void AddVert(UIVertex v) => verts.Add(v);
        /// <summary>
        /// The indices are dropped, so only the vertex list is kept. Unity's VertexHelper stores
        /// each triangle for the mesh.
        /// </summary>
        public void AddTriangle(int idx0, int idx1, int idx2) { }
    }

    public class Image : MaskableGraphic
    {
        public float fillAmount = 1f;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
        // One line of fontSize for each line of the text.
        public float preferredHeight => string.IsNullOrEmpty(text) ? 0 : text.Split('\n').Length * fontSize;
    }

    public class GraphicRaycaster : UIBehaviour { }

    public class Selectable : UIBehaviour { }

    // Show puts a copy of the template beside it, on its own canvas above the others, then the
    // blocker; Hide closes them.
    public class Dropdown : Selectable
    {
        [SerializeField] RectTransform m_Template;
        GameObject m_Dropdown, m_Blocker;

        public void Show()
        {
            if (m_Dropdown != null) return;
            Canvas root = null;
            for (var t = transform; t != null; t = t.parent) root = t.GetComponent<Canvas>() ?? root;
            if (m_Template.GetComponent<Canvas>() == null)
            {
                var c = m_Template.gameObject.AddComponent<Canvas>();
                c.overrideSorting = true;
                c.sortingOrder = 30000;
            }
            m_Dropdown = CreateDropdownList(m_Template.gameObject);
            m_Dropdown.transform.SetParent(m_Template.parent, false);
            m_Dropdown.SetActive(true);
            m_Blocker = CreateBlocker(root);
        }

        public void Hide()
        {
            if (m_Dropdown != null) DestroyDropdownList(m_Dropdown);
            if (m_Blocker != null) Destroy(m_Blocker);
            m_Blocker = null;
        }

        protected virtual GameObject CreateBlocker(Canvas rootCanvas)
        {
            var b = new GameObject("Blocker", typeof(RectTransform));
            b.transform.SetParent(rootCanvas.transform, false);
            return b;
        }

        protected virtual GameObject CreateDropdownList(GameObject template) => Instantiate(template);
        protected virtual void DestroyDropdownList(GameObject dropdownList) => Destroy(dropdownList);
    }
}
