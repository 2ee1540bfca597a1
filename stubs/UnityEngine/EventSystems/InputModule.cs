// Stand-in for Unity's UnityEngine.EventSystems.BaseInputModule and StandaloneInputModule: each frame the EventSystem's module turns the Input state a host sets (mouse position, buttons, scroll wheel, Submit/Cancel/arrow keys) into pointer, drag, scroll, move, submit and cancel events, as Unity's does.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem
        {
            get { return GetComponent<EventSystem>(); }
        }

        public abstract void Process();
    }

    public class StandaloneInputModule : BaseInputModule
    {
        private readonly Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();
        private readonly List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();
        private Vector2 m_LastMoveVector;

        private PointerEventData GetPointerData(int id)
        {
            PointerEventData data;
            if (!m_PointerData.TryGetValue(id, out data))
            {
                data = new PointerEventData(eventSystem) { pointerId = id, position = Input.mousePosition };
                m_PointerData.Add(id, data);
            }
            data.Reset();
            return data;
        }

        public override void Process()
        {
            var selected = eventSystem.currentSelectedGameObject;
            if (selected != null)
            {
                ExecuteEvents.Execute(selected, new BaseEventData(eventSystem), ExecuteEvents.updateSelectedHandler);
            }
            if (eventSystem.sendNavigationEvents)
            {
                SendMoveEventToSelectedObject();
                SendSubmitEventToSelectedObject();
            }
            ProcessMouseEvent();
        }

        private void SendSubmitEventToSelectedObject()
        {
            var selected = eventSystem.currentSelectedGameObject;
            if (selected == null)
            {
                return;
            }
            if (Input.GetButtonDown("Submit"))
            {
                ExecuteEvents.Execute(selected, new BaseEventData(eventSystem), ExecuteEvents.submitHandler);
            }
            if (Input.GetButtonDown("Cancel"))
            {
                ExecuteEvents.Execute(selected, new BaseEventData(eventSystem), ExecuteEvents.cancelHandler);
            }
        }

        // One move event each time an arrow axis is newly pressed.
        private void SendMoveEventToSelectedObject()
        {
            var movement = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
            bool newPress = movement != Vector2.zero && m_LastMoveVector == Vector2.zero;
            m_LastMoveVector = movement;
            if (!newPress || eventSystem.currentSelectedGameObject == null)
            {
                return;
            }
            var axisData = new AxisEventData(eventSystem);
            if (Mathf.Abs(movement.x) > Mathf.Abs(movement.y))
            {
                axisData.moveDir = movement.x > 0 ? MoveDirection.Right : MoveDirection.Left;
            }
            else
            {
                axisData.moveDir = movement.y > 0 ? MoveDirection.Up : MoveDirection.Down;
            }
            ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, axisData, ExecuteEvents.moveHandler);
        }

        private void ProcessMouseEvent()
        {
            var leftData = GetPointerData(-1);
            Vector2 pos = Input.mousePosition;
            leftData.delta = pos - leftData.position;
            leftData.position = pos;
            leftData.scrollDelta = Input.mouseScrollDelta;
            leftData.button = PointerEventData.InputButton.Left;
            eventSystem.RaycastAll(leftData, m_RaycastResultCache);
            leftData.pointerCurrentRaycast = m_RaycastResultCache.Count > 0 ? m_RaycastResultCache[0] : new RaycastResult();
            m_RaycastResultCache.Clear();

            ProcessButton(leftData, 0);
            HandlePointerExitAndEnter(leftData, leftData.pointerCurrentRaycast.gameObject);
            ProcessDrag(leftData);
            for (int button = 1; button < 3; button++)
            {
                var data = GetPointerData(-1 - button);
                data.delta = leftData.delta;
                data.position = leftData.position;
                data.pointerCurrentRaycast = leftData.pointerCurrentRaycast;
                data.button = (PointerEventData.InputButton)button;
                ProcessButton(data, button);
                ProcessDrag(data);
            }
            if (leftData.scrollDelta.sqrMagnitude > 0)
            {
                ExecuteEvents.ExecuteHierarchy(leftData.pointerCurrentRaycast.gameObject, leftData, ExecuteEvents.scrollHandler);
            }
        }

        private void ProcessButton(PointerEventData pointerEvent, int button)
        {
            var currentOverGo = pointerEvent.pointerCurrentRaycast.gameObject;
            if (Input.GetMouseButtonDown(button))
            {
                pointerEvent.eligibleForClick = true;
                pointerEvent.delta = Vector2.zero;
                pointerEvent.dragging = false;
                pointerEvent.useDragThreshold = true;
                pointerEvent.pressPosition = pointerEvent.position;
                pointerEvent.pointerPressRaycast = pointerEvent.pointerCurrentRaycast;
                if (ExecuteEvents.GetEventHandler<ISelectHandler>(currentOverGo) != eventSystem.currentSelectedGameObject)
                {
                    eventSystem.SetSelectedGameObject(null, pointerEvent);
                }
                var newPressed = ExecuteEvents.ExecuteHierarchy(currentOverGo, pointerEvent, ExecuteEvents.pointerDownHandler);
                if (newPressed == null)
                {
                    newPressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
                }
                float time = Time.unscaledTime;
                if (newPressed == pointerEvent.lastPress && time - pointerEvent.clickTime < 0.3f)
                {
                    ++pointerEvent.clickCount;
                }
                else
                {
                    pointerEvent.clickCount = 1;
                }
                pointerEvent.pointerPress = newPressed;
                pointerEvent.clickTime = time;
                pointerEvent.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(currentOverGo);
                if (pointerEvent.pointerDrag != null)
                {
                    ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.initializePotentialDrag);
                }
            }
            if (Input.GetMouseButtonUp(button))
            {
                ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);
                var pointerClickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
                if (pointerEvent.pointerPress == pointerClickHandler && pointerEvent.eligibleForClick)
                {
                    ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerClickHandler);
                }
                else if (pointerEvent.pointerDrag != null && pointerEvent.dragging)
                {
                    ExecuteEvents.ExecuteHierarchy(currentOverGo, pointerEvent, ExecuteEvents.dropHandler);
                }
                pointerEvent.eligibleForClick = false;
                pointerEvent.pointerPress = null;
                if (pointerEvent.pointerDrag != null && pointerEvent.dragging)
                {
                    ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.endDragHandler);
                }
                pointerEvent.dragging = false;
                pointerEvent.pointerDrag = null;
            }
        }

        private void ProcessDrag(PointerEventData pointerEvent)
        {
            if (pointerEvent.delta.sqrMagnitude <= 0 || pointerEvent.pointerDrag == null)
            {
                return;
            }
            if (!pointerEvent.dragging)
            {
                float threshold = eventSystem.pixelDragThreshold;
                if (!pointerEvent.useDragThreshold || (pointerEvent.pressPosition - pointerEvent.position).sqrMagnitude >= threshold * threshold)
                {
                    ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.beginDragHandler);
                    pointerEvent.dragging = true;
                }
            }
            if (pointerEvent.dragging)
            {
                if (pointerEvent.pointerPress != pointerEvent.pointerDrag)
                {
                    ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);
                    pointerEvent.eligibleForClick = false;
                    pointerEvent.pointerPress = null;
                }
                ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.dragHandler);
            }
        }

        // Exit from the objects the pointer left and enter into the new ones, below their common parent.
        private void HandlePointerExitAndEnter(PointerEventData data, GameObject newEnterTarget)
        {
            if (data.pointerEnter == newEnterTarget)
            {
                return;
            }
            Transform commonRoot = null;
            for (var t = newEnterTarget == null ? null : newEnterTarget.transform; t != null && commonRoot == null; t = t.parent)
            {
                for (var u = data.pointerEnter == null ? null : data.pointerEnter.transform; u != null; u = u.parent)
                {
                    if (u == t)
                    {
                        commonRoot = t;
                        break;
                    }
                }
            }
            for (var t = data.pointerEnter == null ? null : data.pointerEnter.transform; t != null && t != commonRoot; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
            }
            data.pointerEnter = newEnterTarget;
            for (var t = newEnterTarget == null ? null : newEnterTarget.transform; t != null && t != commonRoot; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
            }
        }
    }
}
