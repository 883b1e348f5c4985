// Part of the headless stand-in for the Unity engine: Animator and Animation, which record what is asked of them.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int fullPathHash;
        public int shortNameHash;
        public float normalizedTime;
        public float length;

        /// <summary>
        /// IsName always answers false here, and GetCurrentAnimatorStateInfo gives an all-zero
        /// info, whereas Unity reports the state the controller is actually in.
        /// </summary>
        public bool IsName(string name)
        {
            return false;
        }
    }

    public class Animator : Behaviour
    {
        // Recorded for tests: every trigger set, in order; the triggers still pending; the parameter values; the last state played.
        public List<string> triggers = new List<string>();
        public List<string> pendingTriggers = new List<string>();
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public Dictionary<string, int> ints = new Dictionary<string, int>();
        public Dictionary<string, float> floats = new Dictionary<string, float>();
        public string lastPlayed;
        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        /// <summary>
        /// Nothing consumes a trigger here: it stays in pendingTriggers until ResetTrigger, whereas
        /// in Unity a transition that uses the trigger clears it.
        /// </summary>
        public void SetTrigger(string name)
        {
            triggers.Add(name);
            if (!pendingTriggers.Contains(name))
            {
                pendingTriggers.Add(name);
            }
        }

        public void ResetTrigger(string name)
        {
            pendingTriggers.Remove(name);
        }

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetInteger(string name, int value) => ints[name] = value;
        public int GetInteger(string name) => ints.TryGetValue(name, out int v) ? v : 0;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;

        /// <summary>
        /// Play only records the state name and no state changes, unlike Unity.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            lastPlayed = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return default(AnimatorStateInfo);
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
        {
        }

        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash)
        {
        }
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class Animation : Behaviour
    {
        // Recorded for tests: the clip names played, in order.
        public List<string> played = new List<string>();
        public AnimationClip clip;
        public bool isPlaying;
        public string lastPlayed;

        public bool Play()
        {
            return Play(clip != null ? clip.name : null);
        }

        /// <summary>
        /// Always returns true, even when no clip of that name exists, whereas Unity returns false
        /// when it can't play the animation.
        /// </summary>
        public bool Play(string animation)
        {
            played.Add(animation);
            lastPlayed = animation;
            isPlaying = true;
            return true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public bool IsPlaying(string name)
        {
            return isPlaying && lastPlayed == name;
        }
    }
}
