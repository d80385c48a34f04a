// Stand-in for UnityEngine.Events (UnityEvent, UnityAction) and UnityEngine.EventSystems (pointer handler interfaces, PointerEventData).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Runtime listeners are not serialized, so a copy made by Instantiate starts without them. Persistent listeners (an
    // object and the name of its public method, as a scene sets them) are serialized: a copy calls the copied object.
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] List<UnityAction> calls;
        [SerializeField] List<Object> targets = new List<Object>();
        [SerializeField] List<string> methods = new List<string>();
        public void AddListener(UnityAction call) => (calls ??= new List<UnityAction>()).Add(call);
        public void AddPersistentListener(UnityAction call) { targets.Add((Object)call.Target); methods.Add(call.Method.Name); }
        public void Invoke()
        {
            for (int i = 0; i < targets.Count; i++) if (targets[i]) targets[i].GetType().GetMethod(methods[i], Type.EmptyTypes).Invoke(targets[i], null);
            if (calls != null) foreach (var c in calls.ToArray()) c();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] List<UnityAction<T0>> calls;
        public void AddListener(UnityAction<T0> call) => (calls ??= new List<UnityAction<T0>>()).Add(call);
        public void Invoke(T0 arg0) { if (calls != null) foreach (var c in calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
}
