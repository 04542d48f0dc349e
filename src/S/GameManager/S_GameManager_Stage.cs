/*
 * A State subclass that only tags itself GAMEMANAGER_STAGE; its Enter, Execute and Exit bodies are
 * empty.
 */
using UnityEngine;
using ZennoVia;
using static ZennoVia.EnumList;

namespace S.GameManager
{
    public class S_GameManager_Stage : State
    {
        private void Start()
        {
            // The tag is set in Start, not at construction, so it holds only after Start has run.
            this.stateType = STATE_TYPE.GAMEMANAGER_STAGE;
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
