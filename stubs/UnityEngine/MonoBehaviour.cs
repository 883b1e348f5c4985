// Part of the headless stand-in for the Unity engine: MonoBehaviour (invokes, coroutines) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public static void print(object message)
        {
            Debug.Log(message);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, Math.Max(0f, repeatRate));
        }

        public void CancelInvoke()
        {
            Engine.invokes.RemoveAll(i => i.owner == (object)this);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName);
        }

        public bool IsInvoking()
        {
            return Engine.invokes.Exists(i => i.owner == (object)this);
        }

        public bool IsInvoking(string methodName)
        {
            return Engine.invokes.Exists(i => i.owner == (object)this && i.method == methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine, null);
        }

        /// <summary>
        /// Unity also has an overload that passes one argument to the named method, which this stub
        /// lacks.
        /// </summary>
        public Coroutine StartCoroutine(string methodName)
        {
            System.Reflection.MethodInfo m = Engine.FindMethod(GetType(), methodName, Type.EmptyTypes);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Engine.coroutines)
            {
                if (c.owner == (object)this && c.routine == routine)
                {
                    c.done = true;
                }
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Engine.coroutines)
            {
                if (c.owner == (object)this && c.methodName == methodName)
                {
                    c.done = true;
                }
            }
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal int waitFrame;
        internal int waitEndOfFrame;
        internal float waitUntil;
        internal bool done;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    /// <summary>
    /// Unity's class also has a settable waitTime property, which this stub lacks; here the end
    /// time is fixed once, at construction.
    /// </summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_Until;

        public WaitForSecondsRealtime(float time)
        {
            m_Until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < m_Until; }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int m_Steps;

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
    }
}
