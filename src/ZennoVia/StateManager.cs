/*
 * Keeps a list of State components and one current state, running the current state's Execute
 * every frame. The first state added becomes current without Enter. Each later ChangeState exits
 * the current state, records it as the previous one, and enters the new one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZennoVia {
    public class StateManager : MonoBehaviour {
        List<State> stateList;
        [SerializeField] State currentState;
        State beforeState;

        EnumList.STATE_TYPE currentStateType;
        public State CurrentState {
            get { return currentState; }
        }
        public EnumList.STATE_TYPE CurrentStateType {
            get { return currentStateType; }
        }

        EnumList.STATE_TYPE beforeStateType;
        public State BeforeState {
            get { return beforeState; }
        }
        public EnumList.STATE_TYPE BeforeStateType {
            get { return beforeStateType; }
        }

        public StateManager() {
            // The list is created in the constructor, so it exists as soon as the component is
            // added.
            stateList = new List<State>();
        }

        public void AddState(State state) {
            // 처음에 등록된 state로 시작한다
            if (stateList.Count == 0) {
                stateList.Add(state);
                currentState = state;
                currentStateType = state.StateType;
                return;
            }

            stateList.Add(state);
        }

        public void RemoveState(EnumList.STATE_TYPE type) {
            foreach (State state in stateList) {
                if (state.StateType == type) {
                    // Only the first state with a matching type is removed; returning at once also
                    // avoids enumerating the list after it changed.
                    stateList.Remove(state);
                    return;
                }
            }
            return;
        }

        /// <summary>
        /// The target need not be in stateList, and once the list is non-empty it is not added.
        /// Passing the current state runs its Exit and then its Enter.
        /// </summary>
        public void ChangeState(State state) {
            // 처음 시작할 때는 state만 설정하고
            if (stateList.Count == 0) {
                stateList.Add(state);
                currentState = state;
                currentStateType = state.StateType;
                return;
            }
            // 두 번째 호출부터는 상태를 전환한다
            beforeState = currentState;
            beforeStateType = currentState.StateType;
            beforeState.Exit();
            currentState = state;
            currentStateType = state.StateType;
            currentState.Enter();
        }

        public State ReturnState(int stateNum) {
            foreach (State state in stateList) {
                // Matches on the enum's integer value and returns null when no state has it.
                if (stateNum == (int)state.StateType) {
                    return state;
                }
            }
            // find failed
            return null;
        }

        void Update() {
            // Unity's object test is false for null or destroyed states, so Execute is skipped for
            // them.
            if (currentState) {
                currentState.Execute();
            }
        }


    }
}
