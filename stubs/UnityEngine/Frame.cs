// A stand-in for Unity's player loop, time, input, coroutines, logging and quitting. Frame is the
// stand-in's own (Unity has no public one): the start program and the tests step frames with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Frame
    {
        internal static List<Object> pendingDestroy = new List<Object>();
        internal static bool mouseDown;
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static GameObject pointed, hovered;
        static bool clickNext;
        static int frameCount;
        static double time;

        public static bool QuitCalled { get; internal set; }

        // The object under the pointer from the next frame on.
        public static void Point(GameObject target) => pointed = target;

        // Presses the left button for the next frame.
        public static void Click() => clickNext = true;

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            time += deltaTime;
            frameCount++;
            mouseDown = clickNext;
            clickNext = false;
            var data = new PointerEventData();
            if (!ReferenceEquals(hovered, pointed))
            {
                // Enter and exit reach any pointed object here, with no collider or raycast, and
                // pointer events reach only the object's own components, not its parents as
                // Unity's event system does.
                Message(hovered, "OnMouseExit", c => (c as IPointerExitHandler)?.OnPointerExit(data));
                hovered = pointed;
                Message(hovered, "OnMouseEnter", c => (c as IPointerEnterHandler)?.OnPointerEnter(data));
            }
            // A click fires OnPointerClick in the frame the button goes down, while Unity waits
            // for the release over the same object; OnMouseDown and OnMouseUp are never sent here.
            Message(hovered, "OnMouseOver", c => { if (mouseDown) (c as IPointerClickHandler)?.OnPointerClick(data); });

            foreach (Component component in Live().Where(c => !c.started))
            {
                component.started = true;
                Send(component, "Start");
            }
            foreach (Component component in Live().Where(c => c.started)) Send(component, "Update");
            foreach (Coroutine routine in coroutines.ToList())
            {
                // Nothing here checks whether the owner's object is active, so its coroutines go
                // on after SetActive(false), while Unity stops them.
                if (routine.owner == null) coroutines.Remove(routine);
                else if (frameCount >= routine.frame && time >= routine.time - 1e-6) Resume(routine);
            }
            foreach (Component component in Live().Where(c => c.started)) Send(component, "LateUpdate");
            while (pendingDestroy.Count > 0)
            {
                List<Object> batch = pendingDestroy.ToList();
                pendingDestroy.Clear();
                batch.ForEach(DestroyNow);
            }
        }

        // Ends every object and coroutine, for tests.
        public static void DestroyAll()
        {
            foreach (GameObject obj in GameObject.all.Where(g => g.transform.parent is null).ToList()) DestroyNow(obj);
            coroutines.Clear();
            pendingDestroy.Clear();
            pointed = hovered = null;
            clickNext = mouseDown = QuitCalled = false;
        }

        static List<Component> Live() =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => c.awoken).ToList();

        static void Message(GameObject target, string message, Action<Component> handler)
        {
            if (target == null || !target.activeInHierarchy) return;
            foreach (Component component in target.components.ToList())
            {
                Send(component, message);
                Safe(() => handler(component));
            }
        }

        // Calls a script's message by name: private and inherited ones too.
        internal static void Send(Component component, string message)
        {
            Type type = component.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, message)] = method;
            }
            if (method != null) Safe(() => method.Invoke(component, null));
        }

        // An exception from a script is printed and the frame goes on.
        static void Safe(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception cause = e is TargetInvocationException ? e.InnerException : e;
                Console.WriteLine(cause.GetType().Name + ": " + cause.Message);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Resume(coroutine);
            return coroutine;
        }

        static void Resume(Coroutine coroutine)
        {
            bool more = false;
            Safe(() => more = coroutine.routine.MoveNext());
            if (!more)
            {
                coroutines.Remove(coroutine);
                return;
            }
            coroutine.frame = frameCount + 1;
            coroutine.time = coroutine.routine.Current is WaitForSeconds wait ? time + wait.seconds : 0;
        }

        // OnDestroy for awoken components; a game object takes its children with it.
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject gameObject)
            {
                foreach (GameObject part in gameObject.transform.Tree().ToList())
                {
                    part.components.ToList().ForEach(DestroyNow);
                    part.destroyed = part.transform.destroyed = true;
                    GameObject.all.Remove(part);
                }
                gameObject.transform.parent = null;
                return;
            }
            if (obj is Component component)
            {
                if (component.awoken) Send(component, "OnDestroy");
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal double time;
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        /// <summary>
        /// Only the left button can ever be down in this stub; Unity also reports the right and
        /// middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && Frame.mouseDown;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>
        /// Only sets QuitCalled; a Unity player would close.
        /// </summary>
        public static void Quit() => Frame.QuitCalled = true;
    }
}
