// Stand-in for Unity's UnityEngine.Animator (takes the parameters it is given; plays nothing).
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public void SetBool(string name, bool value)
        {
        }
    }
}
