/*
 * A State subclass tagged GAMEMANAGER_TITLE; none of its Enter, Execute or Exit overrides run any
 * code.
 */
using UnityEngine;
using ZennoVia;
using static ZennoVia.EnumList;

namespace S.GameManager
{
    public class S_GameManager_Title : State
    {
        private void Start()
        {
            // Like the other manager states, the tag is written in Start rather than a
            // constructor.
            this.stateType = STATE_TYPE.GAMEMANAGER_TITLE;
            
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
