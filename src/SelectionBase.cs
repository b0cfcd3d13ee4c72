using UnityEngine;

/// <summary>
/// Makes clicks in the scene view select this object instead of its children.
/// </summary>
[SelectionBaseAttribute]
public class SelectionBase : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}
}
