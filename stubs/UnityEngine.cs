// Stand-in for the Unity 4 engine (UnityEngine): a plain scene of objects and components with only
// the members that src/, example/ and tests/ call. It renders, plays and sounds nothing; PlayerLoop
// beside it runs the frames that the engine would run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object o) { return (object)o!=null && !o.destroyed; }

		/// <summary>Takes the object out at the end of the frame that is t seconds away.</summary>
		public static void Destroy(Object o, float t=0.0f)
		{
			PlayerLoop.destroys.Add(new KeyValuePair<Object,double>(o, Time.now+t));
		}

		public static Object Instantiate(Object original)
		{
			return ((GameObject)original).Clone();
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject copy=((GameObject)original).Clone();
			copy.transform.position=position;
			copy.transform.rotation=rotation;
			return copy;
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> scene=new List<GameObject>();
		internal List<Component> components=new List<Component>();
		bool active=true;
		public string tag="Untagged";
		public readonly Transform transform;

		public GameObject(string name) : this(name, true) {}

		/// <summary>An object out of the scene is an asset: Find and Raycast do not see it.</summary>
		internal GameObject(string name, bool inScene)
		{
			this.name=name;
			transform=AddComponent<Transform>();
			if(inScene) scene.Add(this);
		}

		public bool activeInHierarchy { get { return active && (transform.parent==null || transform.parent.gameObject.activeInHierarchy); } }
		/// <summary>
		/// Only the flag changes here, with no OnEnable or OnDisable called at once as Unity does.
		/// PlayerLoop notices the change on the next frame.
		/// </summary>
		public void SetActive(bool value) { active=value; }

		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }

		/// <summary>
		/// Here no Awake or OnEnable runs at once, unlike Unity. PlayerLoop calls OnEnable on the
		/// next frame.
		/// </summary>
		public T AddComponent<T>() where T : Component, new() { return (T)Add(new T()); }

		/// <summary>Unity 4 adds a script by its class name.</summary>
		public Component AddComponent(string className) { return Add((Component)Activator.CreateInstance(Type.GetType(className))); }

		Component Add(Component component)
		{
			component.gameObject=this;
			components.Add(component);
			return component;
		}

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public static GameObject Find(string name) { return scene.FirstOrDefault(o => o.name==name && o.activeInHierarchy); }

		public static GameObject[] FindGameObjectsWithTag(string tag) { return scene.Where(o => o.tag==tag && o.activeInHierarchy).ToArray(); }

		/// <summary>
		/// Copies only this object's own components, shallowly, and not its children, unlike
		/// Unity's Instantiate, which copies the whole hierarchy.
		/// </summary>
		internal GameObject Clone()
		{
			GameObject copy=new GameObject(name+"(Clone)");
			copy.tag=tag;
			copy.active=active;
			foreach(Component component in components.Where(c => !(c is Transform)))
			{
				copy.Add(component.Copy());
			}
			copy.transform.localPosition=transform.localPosition;
			copy.transform.localRotation=transform.localRotation;
			copy.transform.localScale=transform.localScale;
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public Collider collider { get { return gameObject.collider; } }
		internal Component Copy() { return (Component)MemberwiseClone(); }
	}

	public class Behaviour : Component {}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal bool enabledSeen;

		/// <summary>Runs the routine to its first yield at once; PlayerLoop resumes it later.</summary>
		public void StartCoroutine(IEnumerator routine) { PlayerLoop.Resume(routine); }
	}

	/// <summary>Position and rotation follow the parent; scale is the object's own.</summary>
	public class Transform : Component
	{
		Transform parentTransform;
		internal List<Transform> children=new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation=Quaternion.identity;
		public Vector3 localScale=new Vector3(1, 1, 1);

		/// <summary>Setting the parent keeps the world position and rotation.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 worldPosition=position;
				Quaternion worldRotation=rotation;
				if(parentTransform!=null) parentTransform.children.Remove(this);
				parentTransform=value;
				if(value!=null) value.children.Add(this);
				position=worldPosition;
				rotation=worldRotation;
			}
		}

		public Vector3 position
		{
			get { return parentTransform==null ? localPosition : parentTransform.position+parentTransform.rotation*localPosition; }
			set { localPosition=parentTransform==null ? value : Quaternion.Inverse(parentTransform.rotation)*(value-parentTransform.position); }
		}

		public Quaternion rotation
		{
			get { return parentTransform==null ? localRotation : parentTransform.rotation*localRotation; }
			set { localRotation=parentTransform==null ? value : Quaternion.Inverse(parentTransform.rotation)*value; }
		}

		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation=Quaternion.Euler(value); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation=Quaternion.Euler(value); } }

		public Transform FindChild(string name) { return children.FirstOrDefault(c => c.gameObject.name==name); }
	}

	/// <summary>A box of the object's localScale around its position.</summary>
	public class Collider : Component
	{
		public bool enabled=true;
	}

	public class Renderer : Component
	{
		public Material material;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class Camera : Behaviour
	{
		/// <summary>A screen point is a world x, y; the ray starts at the camera's depth and runs along +z.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(new Vector3(position.x, position.y, transform.position.z), new Vector3(0, 0, 1));
		}
	}

	public class Light : Behaviour
	{
		public float intensity=1.0f;
		public Color color;
	}

	/// <summary>No clips exist here: Play only records the clip's name and nothing is ever playing.</summary>
	public class Animation : Behaviour
	{
		public string lastPlayed;
		public bool isPlaying { get { return false; } }
		public void Play(string animation) { lastPlayed=animation; }
	}

	public class AudioSource : Behaviour
	{
		public void Play() {}
	}

	public class Material : Object
	{
		Dictionary<int,Texture> textures=new Dictionary<int,Texture>();
		public void SetTexture(int nameID, Texture texture) { textures[nameID]=texture; }
		public Texture GetTexture(int nameID) { return textures.ContainsKey(nameID) ? textures[nameID] : null; }
	}

	public class Texture : Object {}

	public class Sprite : Object {}

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		static Dictionary<string,Object> loaded=new Dictionary<string,Object>();

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		/// <summary>A TextAsset is read from the Resources folder beside the program; anything else is a
		/// blank placeholder, one per path, kept out of the scene.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			if(!loaded.ContainsKey(path))
			{
				string name=Path.GetFileName(path);
				Object asset;
				if(systemTypeInstance==typeof(TextAsset))
				{
					string folder=Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
					string file=Directory.GetFiles(folder, name+".*").FirstOrDefault();
					if(file==null) return null;
					asset=new TextAsset { text=File.ReadAllText(file) };
				}
				else if(systemTypeInstance==typeof(GameObject))
				{
					asset=new GameObject(name, false);
				}
				else
				{
					asset=(Object)Activator.CreateInstance(systemTypeInstance);
				}
				asset.name=name;
				loaded[path]=asset;
			}
			return loaded[path];
		}

		internal static void Clear() { loaded.Clear(); }
	}

	public static class Physics
	{
		/// <summary>The nearest enabled collider of an active object under a ray that runs along +z.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo=new RaycastHit();
			foreach(GameObject o in GameObject.scene)
			{
				Collider collider=o.collider;
				if(collider==null || !collider.enabled || !o.activeInHierarchy) continue;
				Vector3 centre=o.transform.position;
				Vector3 half=o.transform.localScale*0.5f;
				float distance=centre.z-half.z-ray.origin.z;
				// The ray's direction and any rotation of the object are ignored, and the box uses
				// only the object's own scale. Unity tests the real collider shape along the given
				// direction.
				if(Math.Abs(ray.origin.x-centre.x)<=half.x && Math.Abs(ray.origin.y-centre.y)<=half.y && distance>=0 && (hitInfo.collider==null || distance<hitInfo.distance))
				{
					hitInfo.collider=collider;
					hitInfo.distance=distance;
				}
			}
			return hitInfo.collider!=null;
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin=origin; this.direction=direction; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
	}

	/// <summary>Plain state that the host sets for one frame; PlayerLoop clears it after the frame.</summary>
	public static class Input
	{
		public static List<Touch> touches=new List<Touch>();
		public static Vector3 mousePosition;
		public static bool mouseButtonDown;
		public static KeyCode keyDown;

		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		/// <summary>
		/// Only button 0 can read as pressed here. Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button==0 && mouseButtonDown; }
		public static bool GetKeyDown(KeyCode key) { return keyDown==key; }

		internal static void Clear()
		{
			touches.Clear();
			mouseButtonDown=false;
			keyDown=KeyCode.None;
		}
	}

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum TouchPhase { Began, Ended }

	public enum KeyCode { None, Escape }

	public static class Time
	{
		internal static double now;
		public static int frameCount;
		/// <summary>
		/// Counts from the last PlayerLoop.Clear, whereas Unity resets it whenever a scene loads.
		/// </summary>
		public static float timeSinceLevelLoad { get { return (float)now; } }
	}

	public static class Mathf
	{
		public const float Deg2Rad=(float)Math.PI/180.0f;
		public static float Floor(float f) { return (float)Math.Floor(f); }
	}

	public static class Random
	{
		static System.Random generator=new System.Random();
		public static void InitState(int seed) { generator=new System.Random(seed); }
		/// <summary>The integer form leaves out max.</summary>
		public static int Range(int min, int max) { return generator.Next(min, max); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Application
	{
		/// <summary>
		/// Prints the address instead of opening it, unlike Unity.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL "+url); }
	}

	/// <summary>Nothing is saved here: every key reads as unset.</summary>
	public static class PlayerPrefs
	{
		public static int GetInt(string key) { return 0; }
	}

	public static class Screen
	{
		public static int sleepTimeout;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep=-1;
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds=seconds; }
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x=x; this.y=y; }
		public float magnitude { get { return (float)Math.Sqrt(x*x+y*y); } }
		public static Vector2 operator-(Vector2 a, Vector2 b) { return new Vector2(a.x-b.x, a.y-b.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x=x; this.y=y; this.z=z; }
		public static Vector3 operator+(Vector3 a, Vector3 b) { return new Vector3(a.x+b.x, a.y+b.y, a.z+b.z); }
		public static Vector3 operator-(Vector3 a, Vector3 b) { return new Vector3(a.x-b.x, a.y-b.y, a.z-b.z); }
		public static Vector3 operator*(Vector3 a, float d) { return new Vector3(a.x*d, a.y*d, a.z*d); }
		public static Vector3 operator/(Vector3 a, float d) { return new Vector3(a.x/d, a.y/d, a.z/d); }
	}

	public struct Vector4
	{
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w) { this.x=x; this.y=y; this.z=z; this.w=w; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public static implicit operator Color(Vector4 v) { return new Color { r=v.x, g=v.y, b=v.z, a=v.w }; }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x=x; this.y=y; this.z=z; this.w=w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		/// <summary>Unity's order: z first, then x, then y.</summary>
		public static Quaternion Euler(Vector3 euler)
		{
			return Turn(euler.y, 0, 1, 0)*Turn(euler.x, 1, 0, 0)*Turn(euler.z, 0, 0, 1);
		}

		static Quaternion Turn(float degrees, float ax, float ay, float az)
		{
			float half=degrees*Mathf.Deg2Rad/2, sin=(float)Math.Sin(half);
			return new Quaternion(ax*sin, ay*sin, az*sin, (float)Math.Cos(half));
		}

		public Vector3 eulerAngles
		{
			get
			{
				double ex=Math.Asin(Math.Max(-1, Math.Min(1, 2*(w*x-y*z))));
				double ey=Math.Atan2(2*(w*y+x*z), 1-2*(x*x+y*y));
				double ez=Math.Atan2(2*(w*z+x*y), 1-2*(x*x+z*z));
				return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
			}
		}

		static float Degrees(double radians) { return (float)((radians*180/Math.PI%360+360)%360); }

		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		public static Quaternion operator*(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w*b.x+a.x*b.w+a.y*b.z-a.z*b.y,
				a.w*b.y-a.x*b.z+a.y*b.w+a.z*b.x,
				a.w*b.z+a.x*b.y-a.y*b.x+a.z*b.w,
				a.w*b.w-a.x*b.x-a.y*b.y-a.z*b.z);
		}

		public static Vector3 operator*(Quaternion rotation, Vector3 point)
		{
			Quaternion turned=rotation*new Quaternion(point.x, point.y, point.z, 0)*Inverse(rotation);
			return new Vector3(turned.x, turned.y, turned.z);
		}
	}

	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) {}
	}

	public class SpaceAttribute : Attribute
	{
		public SpaceAttribute(float height) {}
	}

	public class HideInInspectorAttribute : Attribute {}
}
