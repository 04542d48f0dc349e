/*
 * Same pattern as the stage state, tagged GAMEMANAGER_STORE, with empty Enter, Execute and Exit
 * overrides.
 */
using UnityEngine;
using ZennoVia;
using static ZennoVia.EnumList;

namespace S.GameManager
{
    public class S_GameManager_Store : State
    {
        private void Start()
        {
            // Assigned in Start, so code reading stateType before Start runs won't see STORE.
            this.stateType = STATE_TYPE.GAMEMANAGER_STORE;
        }

        public override void Enter()
        {
            
        }

        public override void Execute()
        {
            
        }

        public override void Exit()
     {
           
        }
    }
}
