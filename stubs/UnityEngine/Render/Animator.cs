// Stand-in for Unity's UnityEngine.Animator (remembers the parameters it is given; plays nothing).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        List<string> boolNames = new List<string>();
        List<bool> boolValues = new List<bool>();

        public void SetBool(string name, bool value)
        {
            int i = boolNames.IndexOf(name);
            if (i < 0)
            {
                boolNames.Add(name);
                boolValues.Add(value);
            }
            else
            {
                boolValues[i] = value;
            }
        }
    }
}
