using UnityEngine;

namespace ZennoVia {
    public interface IEventListener {
        void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null);
    }

    // Marks an object that owns a StateManager; callers use no member of it.
    public interface IStateObject {
    }
}
