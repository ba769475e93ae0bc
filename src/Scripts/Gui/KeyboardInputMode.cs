/*
 * Drives UI navigation for an EventSystem from a joypad control and a keyboard control, both taken
 * from the InputControl singleton at Start, plus Escape, Return and the "A" button. Each frame,
 * Process offers the selected object an update event, then a move event, then submit and cancel,
 * stopping at the first one that is used. The direction reads share four lock flags. A move that
 * the selected object handles locks its direction, and that lock clears only when the direction is
 * read as released, so holding a direction gives one step.
 */
using Calretro.Game.Singleton;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Calretro.Game.Gui
{
    public class KeyboardInputMode : PointerInputModule
    {
        public bool allowActivationOnMobileDevice;
        public float inputActionsPerSecond = 10f;
        public MenuManager menuManager;

        /// <summary>
        /// Left wins over Right and Up over Down, so holding Left and Right together gives x = -1;
        /// each axis is -1, 0 or 1.
        /// </summary>
        private Vector2 RawMoveVector
        {
            get
            {
                Vector2 move = Vector2.zero;
                move.x = (InputLeft) ? -1f : (InputRight) ? 1f : 0f;
                move.y = (InputUp) ? 1f : (InputDown) ? -1f : 0f;
                return move;
            }
        }

        private bool InputCancel
        {
            get
            {
                return Input.GetKeyDown(KeyCode.Escape) || 
                    (controlJoy && controlJoy.IsBackPressDown) || 
                    (controlKey && controlKey.IsBackPressDown);
            }
        }

        private bool InputSubmit
        {
            get
            {
                return Input.GetKeyDown(KeyCode.Return) 
                    || Input.GetButtonDown("A") 
                    || (controlKey && controlKey.IsJumpPressDown);
            }
        }

        private bool InputLeft
        {
            get
            {
                bool canMove = (controlJoy && controlJoy.HorizontalDirection.x < 0f) || 
                    (controlKey && controlKey.HorizontalDirection.x < 0f);

                // While Left is held this returns the inverse of the lock, so after a handled left
                // move it stays false until a read sees the direction released, which clears the
                // lock below.
                if (canMove)
                    return !_inputLeftLock;

                _inputLeftLock = false;
                return false;
            }
        }

        private bool InputRight
        {
            get
            {
                bool canMove = (controlJoy && controlJoy.HorizontalDirection.x > 0f) ||
                    (controlKey && controlKey.HorizontalDirection.x > 0f);

                if (canMove)
                    return !_inputRightLock;

                _inputRightLock = false;
                return false;
            }
        }

        private bool InputUp
        {
            get
            {
                bool canMove = (controlJoy && controlJoy.IsUp) || (controlKey && controlKey.IsUp);

                if (canMove)
                    return !_inputUpLock;

                _inputUpLock = false;
                return false;
            }
        }

        private bool InputDown
        {
            get
            {
                bool canMove = (controlJoy && controlJoy.IsDown) || (controlKey && controlKey.IsDown);

                if (canMove)
                    return !_inputDownLock;

                _inputDownLock = false;
                return false;
            }
        }

        private float nextAction;
        private Calretro.Game.Inputs.PropertyControl controlJoy;
        private Calretro.Game.Inputs.PropertyControl controlKey;
        private bool _inputLeftLock;
        private bool _inputRightLock;
        private bool _inputUpLock;
        private bool _inputDownLock;

        public override bool IsModuleSupported()
        {
            return allowActivationOnMobileDevice || !Application.isMobilePlatform;
        }

        public override bool ShouldActivateModule()
        {
            if (!base.ShouldActivateModule())
                return false;

            // The non-short-circuit | and |= make every getter run, so released directions clear
            // their locks even when an earlier input already decided the result.
            var shouldActivate = InputSubmit;
            shouldActivate |= InputCancel;
            shouldActivate |= InputLeft | InputRight;
            shouldActivate |= InputUp | InputDown;
            return shouldActivate;
        }

        public override void ActivateModule()
        {
            base.ActivateModule();

            var toSelect = eventSystem.currentSelectedGameObject;
            if (toSelect == null)
                toSelect = eventSystem.firstSelectedGameObject;

            // Clearing and then setting the selection gives the target a fresh select event; when
            // nothing was selected, the EventSystem's first selected object is used instead.
            eventSystem.SetSelectedGameObject(null, GetBaseEventData());
            eventSystem.SetSelectedGameObject(toSelect, GetBaseEventData());
        }

        public override void DeactivateModule()
        {
            base.DeactivateModule();
            ClearSelection();
        }

        public override void Process()
        {
            bool usedEvent = SendUpdateEventToSelectedObject();

            // Move is tried only if the update event was not used, and submit and cancel only if
            // neither was.
            if (!usedEvent)
                usedEvent |= SendMoveEventToSelectedObject();

            if (!usedEvent)
                SendSubmitEventToSelectedObject();
        }

        protected override void Start()
        {
            base.Start();
            // Both controls are fetched once here, so later reads use these cached references.
            controlJoy = SingleDontDestroy<Calretro.Game.Inputs.InputControl>.instance.joypad;
            controlKey = SingleDontDestroy<Calretro.Game.Inputs.InputControl>.instance.keyboardFirst;
        }

        private bool SendSubmitEventToSelectedObject()
        {
            if (eventSystem.currentSelectedGameObject == null)
                return false;

            var data = GetBaseEventData();

            // The menu manager learns of the selected object before the submit handler runs on it.
            if (InputSubmit && eventSystem != null && eventSystem.currentSelectedGameObject != null)
            {
                if (menuManager != null)
                    menuManager.SelectedButton(eventSystem.currentSelectedGameObject);

                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.submitHandler);
            }

            // Cancel calls MenuManager.Back before the cancel handler runs; submit and cancel can
            // both fire in one frame, and only the shared data's used flag is returned.
            if (InputCancel && eventSystem != null && eventSystem.currentSelectedGameObject != null)
            {
                if (menuManager != null)
                    menuManager.Back();

                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.cancelHandler);
            }
            return data.used;
        }

        private bool AllowMoveEventProcessing(float time)
        {
            bool allow = InputLeft | InputRight;
            allow |= InputUp | InputDown;
            // Any unlocked direction allows processing. With none, the time check can still allow
            // it, but the move vector is then zero and no event is sent.
            allow |= (time > nextAction);
            return allow;
        }

        private bool SendMoveEventToSelectedObject()
        {
            float time = Time.unscaledTime;

            if (!AllowMoveEventProcessing(time))
                return false;

            Vector2 movement = RawMoveVector;
            var axisEventData = GetAxisEventData(movement.x, movement.y, 0.6f);

            if (!Mathf.Approximately(axisEventData.moveVector.x, 0f)
                    || !Mathf.Approximately(axisEventData.moveVector.y, 0f))
            {
                // Only a move the target handled sets a lock, and only for the one direction the
                // event resolved to. Holding Left and Up, for example, gives (-1, 1), so the
                // direction left unlocked can still fire on a later frame.
                if (ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, axisEventData, ExecuteEvents.moveHandler))
                {
                    switch (axisEventData.moveDir)
                    {
                        case MoveDirection.Left:
                            _inputLeftLock = true;
                            break;
                        case MoveDirection.Right:
                            _inputRightLock = true;
                            break;
                        case MoveDirection.Up:
                            _inputUpLock = true;
                            break;
                        case MoveDirection.Down:
                            _inputDownLock = true;
                            break;
                    }
                }
            }
            
            // The next time-based pass is allowed after 1 / inputActionsPerSecond seconds, e.g.
            // 0.1 s at the default of 10; this is set even when no event was sent.
            nextAction = time + 1f / inputActionsPerSecond;
            return axisEventData.used;
        }

        private bool ResetSelection()
        {
            var data = GetBaseEventData();
            eventSystem.SetSelectedGameObject(null, data);

            bool hasSelection = false;
            var selected = eventSystem.currentSelectedGameObject;
            hasSelection = true;
            eventSystem.SetSelectedGameObject(selected, data);
            return hasSelection;
        }

        private bool SendUpdateEventToSelectedObject()
        {
            if (eventSystem.currentSelectedGameObject == null)
                return false;

            var data = GetBaseEventData();
            ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.updateSelectedHandler);
            return data.used;
        }
    }
}
