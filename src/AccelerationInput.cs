/*
 * Each frame on devices reporting an accelerometer, sends the negated acceleration to those
 * targets gathered once in Awake that getActives currently returns.
 */
using UnityEngine;

public class AccelerationInput : InputSpecialization
{
  public interface IAccelerationInput
  {
    void acceleration(Vector3 direction);
  }
  protected IAccelerationInput[] accelerationInputs;

  protected void Awake()
  {
    accelerationInputs = getTargets<IAccelerationInput>();
  }

	public void Update()
	{
    if (SystemInfo.supportsAccelerometer)
    {
      Vector3 acceleration = - Input.acceleration;
			// Exact zero readings are dropped, so targets never receive a zero direction.
			if (acceleration == Vector3.zero)
				return;

      foreach (var accelerationInput in getActives<IAccelerationInput>(accelerationInputs))
        accelerationInput.acceleration(acceleration);
    }
	}
}
