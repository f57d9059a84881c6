// Stand-in only: the frame loop that the Unity engine runs. The host (example/, tests/) calls Frame
// once a frame after setting Input, and Clear before it builds a new scene.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal static List<KeyValuePair<IEnumerator,double>> coroutines=new List<KeyValuePair<IEnumerator,double>>();
		internal static List<KeyValuePair<Object,double>> destroys=new List<KeyValuePair<Object,double>>();

		/// <summary>Advances time, calls OnEnable (each time an object turns active), Start (once) and
		/// Update on the behaviours of active objects, resumes the coroutines that are due, runs the
		/// Destroys that are due and clears the frame's input.</summary>
		public static void Frame(float seconds)
		{
			Time.frameCount++;
			Time.now+=seconds;
			List<MonoBehaviour> behaviours=GameObject.scene.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
			foreach(MonoBehaviour behaviour in behaviours)
			{
				if(!behaviour.gameObject.activeInHierarchy)
				{
					behaviour.enabledSeen=false;
				}
				else if(!behaviour.enabledSeen)
				{
					behaviour.enabledSeen=true;
					Call(behaviour, "OnEnable");
				}
			}
			foreach(MonoBehaviour behaviour in behaviours.Where(b => b.enabledSeen && !b.started))
			{
				behaviour.started=true;
				IEnumerator routine=Call(behaviour, "Start") as IEnumerator;
				if(routine!=null) behaviour.StartCoroutine(routine);
			}
			foreach(MonoBehaviour behaviour in behaviours.Where(b => b.started && b.gameObject.activeInHierarchy && !b.destroyed))
			{
				Call(behaviour, "Update");
			}
			foreach(KeyValuePair<IEnumerator,double> coroutine in coroutines.Where(c => c.Value<=Time.now).ToList())
			{
				coroutines.Remove(coroutine);
				Resume(coroutine.Key);
			}
			foreach(KeyValuePair<Object,double> destroy in destroys.Where(d => d.Value<=Time.now).ToList())
			{
				destroys.Remove(destroy);
				Remove(destroy.Key);
			}
			Input.Clear();
		}

		/// <summary>Empties the scene, the loaded assets and the clock for a new run.</summary>
		public static void Clear()
		{
			GameObject.scene.Clear();
			coroutines.Clear();
			destroys.Clear();
			Resources.Clear();
			Input.Clear();
			Time.now=0;
			Time.frameCount=0;
		}

		internal static void Resume(IEnumerator routine)
		{
			if(routine.MoveNext())
			{
				WaitForSeconds wait=routine.Current as WaitForSeconds;
				coroutines.Add(new KeyValuePair<IEnumerator,double>(routine, Time.now+(wait==null ? 0 : wait.seconds)));
			}
		}

		static object Call(MonoBehaviour behaviour, string message)
		{
			MethodInfo method=behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return method==null ? null : method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		static void Remove(Object o)
		{
			o.destroyed=true;
			Component component=o as Component;
			if(component!=null)
			{
				component.gameObject.components.Remove(component);
				return;
			}
			GameObject gameObject=(GameObject)o;
			GameObject.scene.Remove(gameObject);
			foreach(Transform child in gameObject.transform.children.ToList())
			{
				Remove(child.gameObject);
			}
			if(gameObject.transform.parent!=null) gameObject.transform.parent.children.Remove(gameObject.transform);
		}
	}
}
