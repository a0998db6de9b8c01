// Stand-in for Unity's object model (Object, GameObject, Component, Transform and the components that the scripts use):
// only the members that they call.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public static implicit operator bool(Object obj)	=>	obj is not null;

		// Copies the object with its components and children into the scene.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var	copy	=	((GameObject)original).Copy();
			copy.transform.position	=	position;
			copy.transform.rotation	=	rotation;
			return	copy;
		}

		public static void Destroy(Object obj)
		{
			var	transform	=	((GameObject)obj).transform;
			transform.Siblings.Remove(transform);
		}
	}

	public class GameObject : Object
	{
		public	string	name;
		public	string	tag	=	"Untagged";
		// Unity's old API: an inactive object is hidden from Find, OverlapSphere and the frame loop.
		public	bool	active	=	true;
		public	readonly	Transform	transform;
		internal	readonly	List<Component>	components	=	new List<Component>();

		public GameObject(string name)
		{
			this.name	=	name;
			transform	=	new Transform { gameObject = this };
			Engine.roots.Add(transform);
		}

		public static GameObject Find(string name)	=>	Engine.Scene().FirstOrDefault(obj => obj.name == name);

		public T AddComponent<T>() where T : Component, new()
		{
			var	component	=	new T { gameObject = this };
			components.Add(component);
			return	component;
		}

		public T GetComponent<T>() where T : Component	=>	components.OfType<T>().FirstOrDefault();

		// The object itself first, then its children.
		public T GetComponentInChildren<T>() where T : Component	=>
			GetComponent<T>() ?? transform.children.Select(child => child.gameObject.GetComponentInChildren<T>()).FirstOrDefault(found => found != null);

		// Calls the method on each script of the object, private ones too.
		public void SendMessage(string methodName)
		{
			foreach (var component in components)
				Engine.Call(component, methodName);
		}

		internal GameObject Copy()
		{
			var	copy	=	new GameObject(name) { tag = tag, active = active };
			foreach (var child in transform.children)
				child.gameObject.Copy().transform.parent	=	copy.transform;
			copy.transform.localPosition	=	transform.localPosition;
			copy.transform.localRotation	=	transform.localRotation;
			copy.transform.localScale	=	transform.localScale;
			foreach (var component in components)
				component.CopyTo(copy);
			return	copy;
		}
	}

	public class Component : Object
	{
		public	GameObject	gameObject;
		internal	bool	started;

		public	Transform	transform	=>	gameObject.transform;
		public	string	tag	=>	gameObject.tag;
		public	Animation	animation	=>	GetComponent<Animation>();

		public T GetComponent<T>() where T : Component	=>	gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() where T : Component	=>	gameObject.GetComponentInChildren<T>();
		public void SendMessage(string methodName)	=>	gameObject.SendMessage(methodName);

		internal void CopyTo(GameObject copy)
		{
			var	component	=	(Component)MemberwiseClone();
			component.gameObject	=	copy;
			component.started	=	false;
			copy.components.Add(component);
		}
	}

	public class MonoBehaviour : Component
	{
	}

	// A child's position follows its parent's; rotation and scale do not compose, so the rotation is kept once.
	public class Transform : Component
	{
		public	Vector3	localPosition;
		public	Quaternion	localRotation	=	Quaternion.identity;
		public	Vector3	localScale	=	Vector3.one;
		internal	readonly	List<Transform>	children	=	new List<Transform>();
		Transform	parentTransform;

		public	Quaternion	rotation	{ get => localRotation; set => localRotation = value; }
		public	Vector3	forward	=>	rotation * Vector3.forward;
		public	int	childCount	=>	children.Count;
		internal	List<Transform>	Siblings	=>	parentTransform ? parentTransform.children : Engine.roots;

		public	Vector3	position
		{
			get	=>	parentTransform ? parentTransform.position + localPosition : localPosition;
			set	=>	localPosition	=	parentTransform ? value - parentTransform.position : value;
		}

		// Setting the parent keeps the world position.
		public	Transform	parent
		{
			get	=>	parentTransform;
			set
			{
				var	worldPosition	=	position;
				Siblings.Remove(this);
				parentTransform	=	value;
				Siblings.Add(this);
				position	=	worldPosition;
			}
		}

		public Transform GetChild(int index)	=>	children[index];

		// Direct children only.
		public Transform FindChild(string name)	=>	children.Find(child => child.gameObject.name == name);

		public void Translate(Vector3 translation)	=>	position	+=	rotation * translation;
	}

	public class Collider : Component
	{
	}

	public enum WrapMode
	{
		Loop,
	}

	public class Animation : Component
	{
		public	WrapMode	wrapMode;
	}

	public class GUIText : Component
	{
		public	string	text;
		public	Color	color;
	}

	// Drives its object toward the destination at its speed each frame, in a straight line.
	public class NavMeshAgent : Component
	{
		public	float	speed	=	3.5f;
		bool	hasPath;
		Vector3	destination;

		public bool SetDestination(Vector3 target)
		{
			destination	=	target;
			return	hasPath	=	true;
		}

		public void ResetPath()	=>	hasPath	=	false;

		void Update()
		{
			if (hasPath)
				transform.position	=	Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
		}
	}
}
