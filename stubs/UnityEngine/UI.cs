// Part of the stand-in for the Unity engine: the UI components (graphics, selectables, button, slider)
// that keep their values and answer the event system. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        // The screen rectangle: the RectTransform's position is its centre, sizeDelta its width and height.
        internal bool Contains(Vector2 point)
        {
            RectTransform rect = transform as RectTransform;
            if (rect == null)
                return false;

            // Pivot, rotation and scale play no part here; Unity's graphic raycast tests the real
            // rectangle, placed by its pivot and turned and scaled with the transform.
            Vector3 centre = rect.position;
            Vector2 size = rect.sizeDelta;
            return Mathf.Abs(point.x - centre.x) <= size.x * 0.5f && Mathf.Abs(point.y - centre.y) <= size.y * 0.5f;
        }
    }

    public class Text : Graphic
    {
        private string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    public class Image : Graphic
    {
        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    // Marks a canvas whose graphics EventSystem.RaycastAll can hit.
    public class GraphicRaycaster : UIBehaviour
    {
    }

    public class Selectable : UIBehaviour, IMoveHandler
    {
        public bool interactable { get; set; } = true;

        internal bool IsInteractable()
        {
            return interactable && GroupsAllow(false);
        }

        public virtual void Select()
        {
            EventSystem system = EventSystem.current;
            if (system != null && !system.alreadySelecting)
                system.SetSelectedGameObject(gameObject);
        }

        public virtual Selectable FindSelectableOnLeft()
        {
            return FindSelectable(Vector3.left);
        }

        public virtual Selectable FindSelectableOnRight()
        {
            return FindSelectable(Vector3.right);
        }

        public virtual Selectable FindSelectableOnUp()
        {
            return FindSelectable(Vector3.up);
        }

        public virtual Selectable FindSelectableOnDown()
        {
            return FindSelectable(Vector3.down);
        }

        public virtual void OnMove(AxisEventData eventData)
        {
            MoveDirection dir = eventData.moveDir;
            Selectable next = dir == MoveDirection.Left ? FindSelectableOnLeft()
                : dir == MoveDirection.Right ? FindSelectableOnRight()
                : dir == MoveDirection.Up ? FindSelectableOnUp()
                : dir == MoveDirection.Down ? FindSelectableOnDown() : null;
            if (next != null && next.isActiveAndEnabled)
                eventData.selectedObject = next.gameObject;
        }

        // Unity's automatic navigation: the best scored other selectable ahead in that direction,
        // the score favouring the ones near and straight ahead.
        private Selectable FindSelectable(Vector3 dir)
        {
            // Starts from the transform position here; Unity starts from the point on this
            // selectable's rectangle edge in the given direction, so scores can differ for large
            // or close controls.
            Vector3 from = transform.position;
            float bestScore = float.NegativeInfinity;
            Selectable best = null;
            foreach (Selectable candidate in FindObjectsOfType<Selectable>())
            {
                if (candidate == this || !candidate.isActiveAndEnabled || !candidate.IsInteractable())
                    continue;

                Vector3 toCandidate = candidate.transform.position - from;
                float dot = Vector3.Dot(dir, toCandidate);
                if (dot <= 0f)
                    continue;

                float score = dot / toCandidate.sqrMagnitude;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = candidate;
                }
            }
            return best;
        }
    }

    public class Button : Selectable, ISubmitHandler, IPointerClickHandler
    {
        public class ButtonClickedEvent
        {
            private List<System.Action> m_Calls = new List<System.Action>();

            public void AddListener(System.Action call)
            {
                m_Calls.Add(call);
            }

            public void RemoveAllListeners()
            {
                m_Calls.Clear();
            }

            public void Invoke()
            {
                foreach (System.Action call in m_Calls.ToArray())
                    call();
            }
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Press();
        }

        /// <summary>
        /// eventData is ignored, so any pointer button presses the button; Unity's Button reacts
        /// only to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Press();
        }

        private void Press()
        {
            if (isActiveAndEnabled && IsInteractable())
                onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent
        {
            private List<System.Action<float>> m_Calls = new List<System.Action<float>>();

            public void AddListener(System.Action<float> call)
            {
                m_Calls.Add(call);
            }

            public void Invoke(float value)
            {
                foreach (System.Action<float> call in m_Calls.ToArray())
                    call(value);
            }
        }

        private float m_MinValue = 0f;
        private float m_MaxValue = 1f;
        private bool m_WholeNumbers;
        private float m_Value;

        public float minValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; Set(m_Value); }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; Set(m_Value); }
        }

        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set { m_WholeNumbers = value; Set(m_Value); }
        }

        public virtual float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value); }
        }

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        // Left and right step the value (a tenth of the range, or 1 with whole numbers); up and down navigate.
        public override void OnMove(AxisEventData eventData)
        {
            float step = m_WholeNumbers ? 1f : (m_MaxValue - m_MinValue) * 0.1f;
            if (!isActiveAndEnabled || !IsInteractable())
                base.OnMove(eventData);
            else if (eventData.moveDir == MoveDirection.Left)
                Set(value - step);
            else if (eventData.moveDir == MoveDirection.Right)
                Set(value + step);
            else
                base.OnMove(eventData);
        }

        // Clamps (and rounds) the value; onValueChanged runs only when it changes, as in Unity.
        private void Set(float input)
        {
            float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers)
                newValue = Mathf.Round(newValue);
            if (m_Value == newValue)
                return;

            m_Value = newValue;
            onValueChanged.Invoke(newValue);
        }
    }
}
