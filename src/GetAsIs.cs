using UnityEngine;

/// <summary>
/// Carries no behaviour; its empty Start and Update do nothing.
/// </summary>
public class GetAsIs : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
