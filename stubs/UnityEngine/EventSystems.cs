// Part of the stand-in for the Unity engine: the event system that carries input to the UI
// (selection, submit, cancel, move, pointer raycasts) and the input modules that drive it.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        // False when a CanvasGroup on this object or a parent turns off interaction (or raycasts).
        internal bool GroupsAllow(bool raycasts)
        {
            // The walk always goes up to the root. Unity's CanvasGroup.ignoreParentGroups, which
            // stops the walk at that group, has no counterpart here.
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !(raycasts ? group.blocksRaycasts : group.interactable))
                    return false;
            }
            return true;
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    public interface ICancelHandler : IEventSystemHandler
    {
        void OnCancel(BaseEventData eventData);
    }

    public interface IMoveHandler : IEventSystemHandler
    {
        void OnMove(AxisEventData eventData);
    }

    public interface IUpdateSelectedHandler : IEventSystemHandler
    {
        void OnUpdateSelected(BaseEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public enum MoveDirection
    {
        Left,
        Up,
        Right,
        Down,
        None
    }

    public abstract class AbstractEventData
    {
        private bool m_Used;

        public virtual bool used
        {
            get { return m_Used; }
        }

        public virtual void Use()
        {
            m_Used = true;
        }

        public virtual void Reset()
        {
            m_Used = false;
        }
    }

    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }

        public GameObject selectedObject
        {
            get { return m_EventSystem.currentSelectedGameObject; }
            set { m_EventSystem.SetSelectedGameObject(value, this); }
        }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 moveVector { get; set; }
        public MoveDirection moveDir { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<ISubmitHandler> submitHandler { get; } = (handler, data) => handler.OnSubmit(data);
        public static EventFunction<ICancelHandler> cancelHandler { get; } = (handler, data) => handler.OnCancel(data);
        public static EventFunction<IMoveHandler> moveHandler { get; } = (handler, data) => handler.OnMove((AxisEventData)data);
        public static EventFunction<IUpdateSelectedHandler> updateSelectedHandler { get; } = (handler, data) => handler.OnUpdateSelected(data);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (handler, data) => handler.OnPointerClick((PointerEventData)data);
        public static EventFunction<ISelectHandler> selectHandler { get; } = (handler, data) => handler.OnSelect(data);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (handler, data) => handler.OnDeselect(data);

        // Calls the functor on every enabled component of the target that handles T; true if there was one.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy)
                return false;

            List<T> handlers = new List<T>();
            foreach (T handler in target.GetComponents<T>())
            {
                Behaviour behaviour = handler as Behaviour;
                if ((object)behaviour == null || behaviour.isActiveAndEnabled)
                    handlers.Add(handler);
            }
            // An exception from a handler propagates and skips the remaining handlers. Unity
            // catches each one, logs it with Debug.LogException and goes on to the next handler.
            foreach (T handler in handlers)
                functor(handler, eventData);
            return handlers.Count > 0;
        }
    }

    public class EventSystem : UIBehaviour
    {
        [System.NonSerialized] private BaseInputModule m_CurrentInputModule;

        public static EventSystem current { get; set; }
        public GameObject firstSelectedGameObject { get; set; }
        [field: System.NonSerialized] public GameObject currentSelectedGameObject { get; private set; }
        [field: System.NonSerialized] internal bool alreadySelecting { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A nested call made during select or deselect returns silently here. Unity logs an
            // error for it before returning.
            if (alreadySelecting || selected == currentSelectedGameObject)
                return;

            alreadySelecting = true;
            ExecuteEvents.Execute(currentSelectedGameObject, pointer, ExecuteEvents.deselectHandler);
            currentSelectedGameObject = selected;
            ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            alreadySelecting = false;
        }

        // The UI objects under the point, topmost (last created) first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            Graphic[] graphics = FindObjectsOfType<Graphic>();
            // Unity sorts the hits by raycaster priority, sorting layer, sorting order and depth.
            // Here the order comes only from walking the found graphics backwards.
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                Graphic graphic = graphics[i];
                if (!graphic.isActiveAndEnabled || !graphic.Contains(eventData.position) || !graphic.GroupsAllow(true))
                    continue;

                GraphicRaycaster raycaster = graphic.GetComponentInParent<GraphicRaycaster>();
                if (raycaster != null && raycaster.isActiveAndEnabled)
                    raycastResults.Add(new RaycastResult { gameObject = graphic.gameObject });
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (current == null)
                current = this;
        }

        protected override void OnDisable()
        {
            if (m_CurrentInputModule != null)
            {
                m_CurrentInputModule.DeactivateModule();
                m_CurrentInputModule = null;
            }
            // Current becomes null even when another EventSystem is still enabled. Unity keeps a
            // list of them and makes the next enabled one current.
            if (current == this)
                current = null;
            base.OnDisable();
        }

        private void Update()
        {
            if (current != this)
                return;

            List<BaseInputModule> modules = new List<BaseInputModule>();
            foreach (BaseInputModule module in GetComponents<BaseInputModule>())
            {
                if (module.isActiveAndEnabled)
                {
                    module.UpdateModule();
                    modules.Add(module);
                }
            }
            if (m_CurrentInputModule != null && !modules.Contains(m_CurrentInputModule))
                m_CurrentInputModule = null;

            bool changedModule = false;
            foreach (BaseInputModule module in modules)
            {
                if (module.IsModuleSupported() && module.ShouldActivateModule())
                {
                    changedModule = ChangeEventModule(module);
                    break;
                }
            }

            // No module wanted to take over and none is current: take the first one that can run here.
            if (m_CurrentInputModule == null)
            {
                foreach (BaseInputModule module in modules)
                {
                    if (module.IsModuleSupported())
                    {
                        changedModule = ChangeEventModule(module);
                        break;
                    }
                }
            }

            if (!changedModule && m_CurrentInputModule != null)
                m_CurrentInputModule.Process();
        }

        private bool ChangeEventModule(BaseInputModule module)
        {
            if (m_CurrentInputModule == module)
                return false;

            if (m_CurrentInputModule != null)
                m_CurrentInputModule.DeactivateModule();
            module.ActivateModule();
            m_CurrentInputModule = module;
            return true;
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem
        {
            get { return GetComponent<EventSystem>(); }
        }

        public abstract void Process();

        public virtual bool IsModuleSupported()
        {
            return true;
        }

        public virtual bool ShouldActivateModule()
        {
            return enabled && gameObject.activeInHierarchy;
        }

        public virtual void ActivateModule()
        {
        }

        public virtual void DeactivateModule()
        {
        }

        public virtual void UpdateModule()
        {
        }

        /// <summary>
        /// This and GetAxisEventData build a new object on each call. Unity reuses one cached
        /// object of each kind per module and resets it before each use, so callers there share it.
        /// </summary>
        protected virtual BaseEventData GetBaseEventData()
        {
            return new BaseEventData(eventSystem);
        }

        protected virtual AxisEventData GetAxisEventData(float x, float y, float moveDeadZone)
        {
            AxisEventData data = new AxisEventData(eventSystem);
            data.moveVector = new Vector2(x, y);
            data.moveDir = DetermineMoveDirection(x, y, moveDeadZone);
            return data;
        }

        private static MoveDirection DetermineMoveDirection(float x, float y, float deadZone)
        {
            if (new Vector2(x, y).sqrMagnitude < deadZone * deadZone)
                return MoveDirection.None;
            if (Mathf.Abs(x) > Mathf.Abs(y))
                return x > 0f ? MoveDirection.Right : MoveDirection.Left;
            return y > 0f ? MoveDirection.Up : MoveDirection.Down;
        }
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        protected void ClearSelection()
        {
            // Only the selection is cleared here. Unity's ClearSelection first sends pointer exit
            // for every tracked pointer and forgets them.
            eventSystem.SetSelectedGameObject(null, GetBaseEventData());
        }
    }
}
