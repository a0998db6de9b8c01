// Stand-in for the Unity engine's own part, not its API: the scene's object list, the frame loop and the prefab table,
// with the API that reads them (Time, Resources, Physics).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public	static	readonly	List<Transform>	roots	=	new List<Transform>();
		internal	static	readonly	Dictionary<string, GameObject>	prefabs	=	new Dictionary<string, GameObject>();

		// A prefab stays out of the scene; Resources.Load finds it under its path.
		public static void AddPrefab(string path, GameObject prefab)
		{
			roots.Remove(prefab.transform);
			prefabs[path]	=	prefab;
		}

		// The active objects, each before its children; an inactive object hides its children.
		internal static IEnumerable<GameObject> Scene()	=>	Active(roots);

		static IEnumerable<GameObject> Active(IEnumerable<Transform> transforms)	=>
			transforms.Where(t => t.gameObject.active).SelectMany(t => Active(t.children).Prepend(t.gameObject));

		// Awake and Start run before a script's first Update; objects made during the frame join the next one.
		public static void Frame(float deltaTime)
		{
			Time.deltaTime	=	deltaTime;
			Time.time	+=	deltaTime;
			var	components	=	Scene().SelectMany(obj => obj.components).ToList();
			var	starting	=	components.Where(component => !component.started).ToList();
			foreach (var component in starting)
				Call(component, "Awake");
			foreach (var component in starting)
			{
				component.started	=	true;
				Call(component, "Start");
			}
			foreach (var component in components)
				Call(component, "Update");
		}

		internal static void Call(Component component, string methodName)	=>
			component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
	}

	public static class Time
	{
		public	static	float	time	{ get; internal set; }
		public	static	float	deltaTime	{ get; internal set; }
	}

	public static class Resources
	{
		public static Object Load(string path, System.Type type)	=>	Engine.prefabs.GetValueOrDefault(path);
	}

	public static class Physics
	{
		public static Collider[] OverlapSphere(Vector3 position, float radius)	=>
			Engine.Scene().Select(obj => obj.GetComponent<Collider>()).Where(collider => collider != null && Vector3.Distance(collider.transform.position, position) <= radius).ToArray();
	}
}
