using UnityEngine;

public class SingletonBehaviourPhoton<T> : Photon.MonoBehaviour where T : SingletonBehaviourPhoton<T>
{
	public static T instance
	{
		get;
		protected set;
	}
	
	private void Awake()
	{
		// check for existing instances of this class
		if (instance != null && instance != this)
		{
			// This removes only this component, not its GameObject. The first instance stays.
			Destroy(this);
		}
		// and set it as appropriate
		else
		{
			instance = (T)this;
		}
	}
}
