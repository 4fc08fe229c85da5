/*
 * Base component for UI modules, giving subclasses an overridable Init hook and a lookup of
 * components by child path.
 */
using UnityEngine;

public class ModuleBase : MonoBehaviour {

	public ModuleBase()
	{
	
	}
	public virtual void Init()
	{
		
	}
	
	public T GetChildComponent<T>(string path) where T : Component
	{
		Transform t = transform.Find(path);
		// A missing path returns null rather than throwing.
		if (t == null)
			return null;
		return t.GetComponent<T>();
	}
}
