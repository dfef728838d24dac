/*
 * Collects the InputSpecialization components of an object, sorted by descending priority, and
 * enables or disables them together with the object unless skip flags stop it. The accessors and
 * handlers call Awake themselves, so the list is filled even before Unity runs it.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/*
 * An InputSpecialization is a component
 * that defines the InputController for an object.
 *
 * An InputObject is a component that defines a set of specializations,
 * and holds them for each object.
 */

public class InputObject: MonoBehaviour
{
	public float priority;


	public bool skipAllEnabling;
	public bool rescanInEnabling;

	[HideInInspector]
	public bool locked;

	public InputSpecialization[] specializations;
	public bool match;
	public bool skipAutoEnabling;
	public bool reorderSpecializations;

	protected InputSpecialization oldSpecialization;
	protected InputSpecialization currentSpecialization;

	public bool skipNextEnabling = true;

	public IEnumerable<InputSpecialization> elements
	{
		get
		{
			Awake();
			foreach (InputSpecialization s in specializations)
			{
				// Locked entries, or every entry when the object is locked, are yielded even if
				// inactive or disabled.
				if (((s.gameObject.activeInHierarchy && s.enabled) || (s.locked || locked)))
				{
					yield return s;
				}
			}
		}
	}

	public IEnumerable<InputSpecialization> getAllTheElements()
	{
		Awake();
		foreach (InputSpecialization s in specializations)
		{
			yield return s;
		}
	}

	protected void Awake()
	{
		if (specializations == null || specializations.Length == 0)
		{
			// Sorting on negated priority gives the highest priority first.
			specializations = GetComponents<InputSpecialization>().OrderBy(s => -s.priority).ToArray();
		}
		if (reorderSpecializations)
		{
			specializations = specializations.OrderBy(s => -s.priority).ToArray();
		}
	}

	protected void OnEnable()
	{
		Awake();
		if (rescanInEnabling)
		{
			SendMessageUpwards("rescanInputStack");
		}
		
		// skipNextEnabling starts true, so the first OnEnable leaves the specializations untouched
		// and only later enables switch them on.
		if (skipNextEnabling || skipAllEnabling)
		{
			skipNextEnabling = false;
			return;
		}
		foreach (InputSpecialization s in specializations)
		{
			s.enabled = true;
		}
	}

	protected void OnDisable()
	{
		Awake();
		if (skipAllEnabling)
		{
			return;
		}
		foreach (InputSpecialization s in specializations)
		{
			s.enabled = false;
		}
	}
}
