using UnityEngine;

/// <summary>
/// Scene singleton of this type with only an empty constructor.
/// </summary>
public class IOSReplayKitController : SingletonBehaviour<IOSReplayKitController>
{
	public IOSReplayKitController()
	{
	}
}
