using UnityEngine;

public class TransformUtils
{
	/// <summary>
	/// Instantiates the prefab as a child of parent. The prefab's local position, rotation and
	/// scale are kept under the new parent rather than its world placement.
	/// </summary>
	public static T Instantiate<T>(T prefab, Transform parent) where T : Component
	{
		T instance = Object.Instantiate(prefab) as T;
		Transform instanceTransform = instance.transform;
		instanceTransform.parent = parent;
		instanceTransform.localPosition = prefab.transform.localPosition;
		instanceTransform.localRotation = prefab.transform.localRotation;
		instanceTransform.localScale = prefab.transform.localScale;
		return instance;
	}
}
