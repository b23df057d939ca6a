// Stand-in for Unity's Animator, Animation and StateMachineBehaviour: a plain replacement so the game's scripts run outside the engine. Clips are not played; the state the game sets is kept for the host to read.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
    }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        internal StateMachineBehaviour Copy() => (StateMachineBehaviour)MemberwiseClone();
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, int> ints = new Dictionary<string, int>();
        List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        bool ran;

        public float speed { get; set; } = 1f;

        public bool isInitialized => awoken && gameObject.activeInHierarchy;

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetInteger(string name, int value) => ints[name] = value;
        public int GetInteger(string name) => ints.TryGetValue(name, out int v) ? v : 0;

        // A trigger reads as a bool that stays set (no state machine consumes it).
        public void SetTrigger(string name) => bools[name] = true;

        public void AddBehaviour(StateMachineBehaviour behaviour) => behaviours.Add(behaviour);

        // Called by the host's frame: the state machine enters its state the first time the Animator runs.
        internal void Run()
        {
            if (ran || !onEnabled)
            {
                return;
            }
            ran = true;
            foreach (StateMachineBehaviour b in behaviours.ToArray())
            {
                b.OnStateEnter(this, default, 0);
            }
        }

        internal override void AfterCopy()
        {
            bools = new Dictionary<string, bool>();
            floats = new Dictionary<string, float>();
            ints = new Dictionary<string, int>();
            List<StateMachineBehaviour> copies = new List<StateMachineBehaviour>();
            foreach (StateMachineBehaviour b in behaviours)
            {
                copies.Add(b.Copy());
            }
            behaviours = copies;
            ran = false;
        }
    }

    public class Animation : Behaviour
    {
        public string Playing { get; private set; }
        public bool isPlaying => Playing != null;

        public bool Play(string animation)
        {
            Playing = animation;
            return true;
        }
    }
}
