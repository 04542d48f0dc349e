/*
 * Abstract base for states driven by StateManager: Enter on activation, Execute every frame while
 * current, and Exit when replaced. Subclasses assign stateType.
 */
using UnityEngine;

namespace ZennoVia {
    public abstract class State : MonoBehaviour {

        protected EnumList.STATE_TYPE stateType;
        public EnumList.STATE_TYPE StateType {
            get { return stateType; }
        }

        // abstract methods
        public abstract void Enter();
        public abstract void Execute();
        public abstract void Exit();
    }
}
