/*
 * At start, gives full weight to each animator layer named in parameters. It sets the float
 * parameter of the same name to a random value around 0.5.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class RandomDeformator : MonoBehaviour
{
	public Animator animator;
	public string[] parameters;
	public float standardDeviation = 0.1F;
	
	void Start()
	{
		var parametersSet = new HashSet<string>(this.parameters);
		
		var r = new System.Random();
		
		for (int i = 0; i < animator.layerCount; i++)
		{
			string name = animator.GetLayerName(i);
			
			if (!parametersSet.Contains(name))
				continue;
			
			animator.SetLayerWeight(i, 1);
			
			// Normal distribution function using Box-Muller transform
			float u1 = (float)r.NextDouble();
			float u2 = (float)r.NextDouble();
			
			float z0 = Mathf.Sqrt(-2.0f * Mathf.Log(u1)) * Mathf.Sin(2.0f * Mathf.PI * u2);
			
			// A Gaussian sample with mean 0.5 and the given deviation, clamped to 0..1; e.g. z0 of
			// 2 with deviation 0.1 gives 0.7.
			float possible_value = 0.5F + standardDeviation * z0;
			animator.SetFloat(name, Mathf.Clamp(possible_value, 0.0f, 1.0f));
		}
	}
}
